/*
 * Asks the peer to map an array of points from one proxy's coordinate frame to another's, and
 * decodes the answer. queryTransform registers the listener and token. It then packs the id that
 * registration returns, the source and destination handles, the point count and the points. When a
 * message arrives, constructReply builds a TransformReply only for type 100701 and returns null
 * for any other type. That reply reads the frame identifiers, a Status and the transformed vectors
 * in a fixed order. It wraps each vector as a Coordinate in the destination frame.
 */
using System;
using lornevia.toolkit;
using lornevia.toolkit.utility;
namespace lornevia.toolkit.imaging
{
	public sealed  class CoordinateTransformer : Proxy
	{
		private const int QUERY = 100700;
		private const int REPLY = 100701;
		public static CoordinateTransformer getInstance(ImagingConnection connection)
		{
			return new CoordinateTransformer(connection);
		}
		public CoordinateTransformer(Connection connection):base(connection, 1007)
		{
		}
		public override Proxy.Reply constructReply(int type, ReadBuffer message)
		{
			Proxy.Reply reply;
			switch (type)
			{
				
				case REPLY:  {
					reply = new CoordinateTransformer.TransformReply(this, message);
					break;
				}
				
				default:  {
					reply = null;
					break;
				}
				
			}
			return reply;
		}
		public void  queryTransform(Proxy.Listener listener, System.Object token, Proxy source, Proxy destination, Vector[] points)
		{
			// The count is packed before the points so the receiver knows how many vectors follow.
			new Proxy.Specific(this, QUERY).pack(addListener(listener, token)).pack(source.handle).pack(destination.handle).pack(points.Length).pack(points).send();
		}
		sealed public class Status : Ordinal
		{
			private static readonly java.util.Vector ordinals = new java.util.Vector(8);
			public static readonly CoordinateTransformer.Status Okay = new Status("Okay");
			public static readonly CoordinateTransformer.Status MallocError = new Status("MallocError");
			public static readonly CoordinateTransformer.Status BadDestination = new Status("BadDestination");
			public static readonly CoordinateTransformer.Status BadSource = new Status("BadSource");
			public static readonly CoordinateTransformer.Status NoPath = new Status("NoPath");
			public static readonly CoordinateTransformer.Status NullPath = new Status("NullPath");
			public static readonly CoordinateTransformer.Status Unresolved = new Status("Unresolved");
			public static readonly CoordinateTransformer.Status Unknown = new Status("Unknown");
			private Status(System.String name):base(name, ordinals)
			{
			}
			public static CoordinateTransformer.Status lookup(int value)
			{
				// The cast assumes every entry in ordinals is a Status, which holds because only
				// this class's constructor adds to it.
				return (CoordinateTransformer.Status) Ordinal.lookup(value, ordinals);
			}
		}
		sealed public class TransformReply : Proxy.Reply
		{
			private int from;
			private int ftype;
			private int to;
			private int ttype;
			public CoordinateTransformer.Status status;
			public Coordinate[] points;
			public TransformReply(Proxy source, ReadBuffer message):base(source, message)
			{
				// Reply layout after the base header: one skipped int, source id and type,
				// destination id and type, point count, status code, one more skipped int, then
				// the vectors.
				message.skipInt();
				from = message.getInt();
				ftype = message.getInt();
				to = message.getInt();
				ttype = message.getInt();
				int count = message.getInt();
				status = CoordinateTransformer.Status.lookup(message.getInt());
				message.skipInt();
				System.Collections.ArrayList received = new System.Collections.ArrayList();
				// A count of zero or less reads no vectors and leaves points as an empty array.
				for (int i = 0; i < count; i++)
					received.Add(new Coordinate(to, Vector.unpack(message)));
				points = (Coordinate[]) received.ToArray(typeof(Coordinate));
			}
		}
	}
}
