/*
 * Keeps a client-side mirror of a 3D threshold object and turns server traffic into typed objects.
 * The three inputs are attached through base.setInput, each under its own slot number. The three
 * scalar settings are each stored locally and then sent as a one-int Specific request. Incoming
 * replies, events and errors are decoded by matching their codes against the nested constant
 * holders. The add/remove listener methods register under those same event codes. Getters return
 * only the local copies and never query the server, and nothing here copies an InfoReply back into
 * those fields.
 */
using System;
using System.ComponentModel;
namespace lornevia.toolkit.imaging
{
	/// <summary>
	/// Client proxy for the server's 3D threshold object of type 900; its message, reply, event and
	/// error codes are all offsets from bases in the 900xxx range.
	/// </summary>
	public class Threshold3:Proxy, Topology.BinaryVolumeExporter
	{
		/// <summary>
		/// Each call builds a new proxy by forwarding to the constructor.
		/// </summary>
		public static Threshold3 newInstance(ImagingConnection connection)
		{
			return new Threshold3(connection);
		}

		/// <summary>
		/// Holds whatever base.setInput returned on the last accepted call, or null before any
		/// call.
		/// </summary>
		private Topology.StackExporter ss = null;

		private Topology.PixelTableExporter pvx = null;

		private Topology.ConstraintExporter lim3 = null;

		/// <summary>
		/// These defaults exist only on the client and are never sent, so until a setter runs, the
		/// getters report them regardless of the server's actual state.
		/// </summary>
		private int deltaPriority = 0;

		private Threshold3.InterpolationPolicy interpPolicy = Threshold3.InterpolationPolicy.NearestNeighbour;

		private int edge = 0;

		/// <summary>
		/// Passes only the object type to the base; the input and setting fields keep their
		/// initialisers.
		/// </summary>
		public Threshold3(Connection connection):base(connection, 900)
		{
		}

		public virtual void setSliceStack(Topology.StackExporter val)
		{
			// Skips the server round trip when the same exporter is set again.
			if (val == this.ss)
				return ;
			// The slot numbers passed to setInput (14 here, 4 and 16 below) identify the input on
			// the server and must match its layout.
			this.ss = (Topology.StackExporter) base.setInput((Proxy) this.ss, (Proxy) val, 14);
		}

		/// <summary>
		/// Returns the cached exporter without a round trip, so it can lag behind changes made on
		/// the server.
		/// </summary>
		public virtual Topology.StackExporter getSliceStack()
		{
			return this.ss;
		}

		public virtual void setPixelValueTransformer(Topology.PixelTableExporter val)
		{
			// The check compares references, so passing null when nothing is attached is skipped
			// as well.
			if (val == this.pvx)
				return ;
			this.pvx = (Topology.PixelTableExporter) base.setInput((Proxy) this.pvx, (Proxy) val, 4);
		}

		public virtual Topology.PixelTableExporter getPixelValueTransformer()
		{
			return this.pvx;
		}

		public virtual void setConstrainer(Topology.ConstraintExporter val)
		{
			if (val == this.lim3)
				return ;
			// Slot 16 attaches the constraint input; it is replaced the same way as the other two
			// inputs.
			this.lim3 = (Topology.ConstraintExporter) base.setInput((Proxy) this.lim3, (Proxy) val, 16);
		}

		public virtual Topology.ConstraintExporter getConstrainer()
		{
			return this.lim3;
		}
		
		public virtual void setDeltaPriority(int deltaPriority)
		{
			// The local copy is stored before sending, so the getter reflects the request even if
			// the server has not applied it yet.
			this.deltaPriority = deltaPriority;
			// Sends one int under request code 900101; nothing here waits for a reply or confirms
			// that the server accepted the value.
			new Threshold3.Specific(this, ToServerMessages.DELTA_PRIORITY).pack(deltaPriority).send();
		}

		public virtual int getDeltaPriority()
		{
			return this.deltaPriority;
		}

		public virtual void setInterpolationPolicy(Threshold3.InterpolationPolicy ip)
		{
			// The field is assigned before ip.value is read, so a null policy is stored first and
			// then fails when the value is read.
			this.interpPolicy = ip;
			// The policy's ordinal value goes on the wire, e.g. Cubic sends 1.
			new Threshold3.Specific(this, ToServerMessages.SET_INTERPOLATION).pack(ip.value).send();
		}

		public virtual Threshold3.InterpolationPolicy getInterpolationPolicy()
		{
			return this.interpPolicy;
		}

		public virtual void setEdge(int e)
		{
			// Unlike the input setters there is no equality check, so every call sends a request
			// even when the value is unchanged.
			this.edge = e;
			new Threshold3.Specific(this, ToServerMessages.SET_EDGE).pack(e).send();
		}

		public virtual int getEdge()
		{
			return this.edge;
		}

		public override Proxy.Reply constructReply(int type, ReadBuffer message)
		{
			// Only the info reply is decoded; other reply types give null.
			switch (type)
			{
				
				case FromServerReply.REPLY_INFO: 
					{
						// The same proxy is passed as both owner and source; the base records the
						// source and the reply keeps the owner.
						return new Threshold3.InfoReply(this, this, message);
					}
				
				default: 
					{
						return null;
					}
				
			}
		}

		public override Proxy.Event constructEvent(int type, ReadBuffer message)
		{
			switch (type)
			{
				
				// Code 900301 is the same code that addChangeInterpolationListener registers
				// under, so listeners and decoding stay paired.
				case FromServerEvent.CHANGE_INTERPOLATION: 
					{
						return new Threshold3.ChangeInterpolationEvent(this, this, message);
					}
				
				case FromServerEvent.COMPUTE_FINISHED: 
					{
						// Code 900302 yields a ComputeEvent, which reads its progress fields from
						// the message.
						return new Threshold3.ComputeEvent(this, this, message);
					}
				
				default: 
					{
						return null;
					}
				
			}
		}

		/// <summary>
		/// Listeners are keyed by event code; a listener added here only receives events that
		/// constructEvent decodes for code 900301.
		/// </summary>
		public virtual void addChangeInterpolationListener(Proxy.Listener listener)
		{
			addEventListener(FromServerEvent.CHANGE_INTERPOLATION, listener);
		}

		public virtual void removeChangeInterpolationListener(Proxy.Listener listener)
		{
			removeEventListener(FromServerEvent.CHANGE_INTERPOLATION, listener);
		}

		public virtual void addComputeListener(Proxy.Listener listener)
		{
			addEventListener(FromServerEvent.COMPUTE_FINISHED, listener);
		}

		public virtual void removeComputeListener(Proxy.Listener listener)
		{
			removeEventListener(FromServerEvent.COMPUTE_FINISHED, listener);
		}

		public override Proxy.Error constructError(int major, int minor, ReadBuffer message)
		{
			// Unknown error codes are deferred to the base proxy.
			if (major == AsyncError.THR3_ERR_BAD_SLICES)
			{
				// Each of the three error codes gets its own class, and each carries a fixed
				// ToString text.
				return new Threshold3.BadSlicesError(this, this, message);
			}
			else if (major == AsyncError.THR3_ERR_BAD_STACK)
			{
				return new Threshold3.BadStackError(this, this, message);
			}
			else if (major == AsyncError.THR3_ERR_BAD_FORMAT)
			{
				return new Threshold3.BadFormatError(this, this, message);
			}
			else
			{
				return base.constructError(major, minor, message);
			}
		}

		private class Specific:Proxy.Specific
		{
			[EditorBrowsableAttribute(EditorBrowsableState.Never)]
			private Threshold3 owner;
			/// <summary>
			/// Requests are addressed through owner.me(); callers chain pack then send, as the
			/// setters do.
			/// </summary>
			public Specific(Threshold3 owner, int type):base(owner.me(), type)
			{
				this.owner = owner;
			}

		}
		/// <summary>
		/// Outgoing request codes 900101 to 900104; QUERY_INFO has no sender among the shown
		/// methods.
		/// </summary>
		private sealed class ToServerMessages
		{
			/// <summary>
			/// Request codes are this base plus 1 to 4, giving 900101 to 900104.
			/// </summary>
			private const int TO_SERVER_BASE = 900100;
			
			public const int DELTA_PRIORITY = TO_SERVER_BASE + 1;
			
			public const int SET_INTERPOLATION = TO_SERVER_BASE + 2;
			
			public const int SET_EDGE = TO_SERVER_BASE + 3;
			
			public const int QUERY_INFO = TO_SERVER_BASE + 4;
			
			[EditorBrowsableAttribute(EditorBrowsableState.Never)]
			private Threshold3 owner;
			
			private ToServerMessages(Threshold3 owner)
			{
				this.owner = owner;
			}
			
			public new Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		/// <summary>
		/// Ordinal values double as wire codes: NearestNeighbour is 0 and Cubic is 1.
		/// </summary>
		public sealed class InterpolationPolicy:lornevia.toolkit.utility.Ordinal
		{
			/// <summary>
			/// This field must stay above the two instances below, because C# runs static
			/// initialisers in textual order and each constructor passes this vector to the base.
			/// Moved lower, it would still be null at that point.
			/// </summary>
			private static java.util.Vector ordinals = new java.util.Vector();
			
			public static readonly InterpolationPolicy NearestNeighbour = new InterpolationPolicy("NearestNeighbour", 0);
			
			public static readonly InterpolationPolicy Cubic = new InterpolationPolicy("Cubic", 1);
			
			private InterpolationPolicy(System.String name, int value):base(name, value, ordinals)
			{
			}
			
			public static InterpolationPolicy lookup(int value)
			{
				// Ordinal.lookup searches the shared vector; a match that is not an
				// InterpolationPolicy is handled the same as no match.
				Object o = lornevia.toolkit.utility.Ordinal.lookup(value, ordinals);
				// Any unknown wire value falls back to NearestNeighbour instead of failing, e.g. a
				// reply carrying 7 reads as NearestNeighbour.
				return (o is InterpolationPolicy)?(InterpolationPolicy) o:NearestNeighbour;
			}
			
			public override Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}
		private sealed class FromServerReply
		{
			private const int REPLY_BASE = 900200;
			
			/// <summary>
			/// Reply code 900201 is the only reply constructReply decodes.
			/// </summary>
			public const int REPLY_INFO = REPLY_BASE + 1;
			
			private FromServerReply()
			{
			}
			
			public new Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		public sealed class InfoReply:Proxy.Reply
		{
			public readonly int ss;
			
			public readonly int pvx;
			
			public readonly int lim3;
			
			public readonly Threshold3.InterpolationPolicy interpolation;
			
			public readonly int thresh;
			
			[EditorBrowsableAttribute(EditorBrowsableState.Never)]
			private Threshold3 owner;
			public InfoReply(Threshold3 owner, Proxy source, ReadBuffer message):base(source, message)
			{
			    this.owner = owner;
				// The first int of the reply is skipped; the five fields then follow in this fixed
				// order.
				message.skipInt();
				// These three inputs arrive as raw ints, unlike the proxy-typed fields of the
				// outer class, and are not written back into them.
				this.ss = message.getInt();
				this.pvx = message.getInt();
				this.lim3 = message.getInt();
				// Decoded through lookup, so an out-of-range value reads as NearestNeighbour
				// rather than throwing.
				this.interpolation = Threshold3.InterpolationPolicy.lookup(message.getInt());
				this.thresh = message.getInt();
			}
		}
		private sealed class FromServerEvent
		{
			private const int EVENT_BASE = 900300;
			
			/// <summary>
			/// Event codes are 900301 and 900302, the values constructEvent and the listener
			/// methods switch on.
			/// </summary>
			public const int CHANGE_INTERPOLATION = EVENT_BASE + 1;
			
			public const int COMPUTE_FINISHED = EVENT_BASE + 2;
			
			private FromServerEvent()
			{
			}
			
			public new Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		public sealed class ChangeInterpolationEvent:Proxy.Event
		{
			[EditorBrowsableAttribute(EditorBrowsableState.Never)]
			private Threshold3 owner;
			/// <summary>
			/// Reads nothing past what the base constructor consumes, so listeners learn only that
			/// the policy changed; getInterpolationPolicy still reports the local copy.
			/// </summary>
			public ChangeInterpolationEvent(Threshold3 owner, Proxy source, ReadBuffer message):base(source, message)
			{
			    this.owner = owner;
			}
		}
		public sealed class ComputeEvent:Proxy.Event
		{
			public readonly int edge;
			
			public readonly Threshold3.InterpolationPolicy interpolation;
			
			public readonly int trial;
			
			public readonly int num;
			
			public readonly int last;
			
			public readonly int total;
			
			[EditorBrowsableAttribute(EditorBrowsableState.Never)]
			private Threshold3 owner;
			public ComputeEvent(Threshold3 owner, Proxy source, ReadBuffer message):base(source, message)
			{
			    this.owner = owner;
				// Unlike InfoReply, no leading int is skipped; the six fields are read straight
				// from the current position in this order.
				this.edge = message.getInt();
				this.interpolation = Threshold3.InterpolationPolicy.lookup(message.getInt());
				// The trial, num and total values are stored as received, with no range check.
				this.trial = message.getInt();
				this.num = message.getInt();
				this.last = message.getInt();
				this.total = message.getInt();
			}
			
			public bool isComplete()
			{
				// A nonzero last field marks the final progress event of a computation.
				return this.last != 0?true:false;
			}
		}
		private sealed class AsyncError
		{
			/// <summary>
			/// Asynchronous error codes are 900401 to 900403.
			/// </summary>
			private const int THR3_ERR_BASE = 900400;
			
			/// <summary>
			/// Error codes run 900401 to 900403, and constructError matches them in this order.
			/// </summary>
			public const int THR3_ERR_BAD_SLICES = THR3_ERR_BASE + 1;
			
			public const int THR3_ERR_BAD_STACK = THR3_ERR_BASE + 2;
			
			public const int THR3_ERR_BAD_FORMAT = THR3_ERR_BASE + 3;
			
			private AsyncError()
			{
			}
			
			public new Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		public sealed class BadSlicesError:Proxy.Error
		{
			[EditorBrowsableAttribute(EditorBrowsableState.Never)]
			private Threshold3 owner;
			
			/// <summary>
			/// These error classes read no payload beyond the base constructor; the owner field is
			/// the only extra state each one keeps.
			/// </summary>
			public BadSlicesError(Threshold3 owner, Proxy source, ReadBuffer message):base(source, message)
			{
			    this.owner = owner;
			}
			
			public override String ToString()
			{
				// This fixed text does not include the major or minor code.
				return "Bad slices error";
			}
		}
		public sealed class BadStackError:Proxy.Error
		{
			[EditorBrowsableAttribute(EditorBrowsableState.Never)]
			private Threshold3 owner;
			
			public BadStackError(Threshold3 owner, Proxy source, ReadBuffer message):base(source, message)
			{
			    this.owner = owner;
			}
			
			public override String ToString()
			{
				// Like the other two error classes, it returns a constant string whatever the
				// message held.
				return "Bad stack error";
			}
		}
		public sealed class BadFormatError:Proxy.Error
		{
			[EditorBrowsableAttribute(EditorBrowsableState.Never)]
			private Threshold3 owner;
			
			public BadFormatError(Threshold3 owner, Proxy source, ReadBuffer message):base(source, message)
			{
			    // The owner is stored but no method of this class reads it.
			    this.owner = owner;
			}
			
			public override String ToString()
			{
				return "Bad format error";
			}
		}
	}
}
