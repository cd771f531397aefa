/*
 * Sets clipping bounds on the proxied object created with tag 127 by sending one message of type
 * 704: a leading 0, then the input box, then the output box. The one-argument overload uses a box
 * covering -32768 to 32767 on every axis as the output box. A private helper wraps Proxy.Specific
 * and packs each box as integers, one axis at a time.
 */
using lornevia.toolkit;
using lornevia.toolkit.utility;
namespace lornevia.toolkit.imaging
{
	public sealed  class Constraint : Proxy , Topology.ConstraintExporter
	{
		private const int LIM3_SET = 704;
		public static Constraint newInstance(ImagingConnection connection)
		{
			return new Constraint(connection);
		}
		public Constraint(Connection connection):base(connection, 127)
		{
		}
		public void  setExtents(Extents inputClip)
		{
			// These limits are the full signed 16-bit range, so the output side does not clip.
			Extents unbounded = new Extents(new Vector(- 32768, - 32768, - 32768), new Vector(32767, 32767, 32767));
			setExtents(inputClip, unbounded);
		}
		public void  setExtents(Extents inputClip, Extents outputClip)
		{
			// The message holds 13 integers in this order: the 0, six for the input box, and six
			// for the output box.
			new Constraint.Specific(this, LIM3_SET).pack(0).pack(inputClip.getCorner(), inputClip.getOtherCorner()).pack(outputClip.getCorner(), outputClip.getOtherCorner()).send();
		}
		private class Specific
		{
			private Proxy.Specific inner;
			private Constraint owner;
			public Specific(Constraint constraint, int type)
			{
				owner = constraint;
				inner = new Proxy.Specific(constraint.me(), type);
			}
			virtual public void  send()
			{
				inner.send();
			}
			virtual public Constraint.Specific pack(int value)
			{
				inner.pack(value);
				return this;
			}
			virtual public Constraint.Specific pack(Vector v1, Vector v2)
			{
				// Corners are interleaved by axis, so the box (1,2,3)-(4,5,6) is packed as
				// 1,4,2,5,3,6. Casting to int drops any fractional part.
				inner.pack((int) v1.x()).pack((int) v2.x()).pack((int) v1.y()).pack((int) v2.y()).pack((int) v1.z()).pack((int) v2.z());
				return this;
			}
		}
	}
}
