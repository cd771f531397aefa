/*
 * Client-side proxy of type 138 that combines a raster input with a binary mask over a connection.
 * Setters either rewire inputs through the base setInput slots or build a type-specific message
 * with Specific and send it at once. unionMerge instead sets a property whose atom ids Names
 * resolves lazily per connection. Finish notifications of type 155 are decoded into FinishEvent
 * with a Policy, and listeners register under that same type.
 */
using lornevia.toolkit.utility;
namespace lornevia.toolkit.imaging {
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/imaging/Topology+RasterExporter;")]
	public sealed class Masker : Proxy, Topology.RasterExporter {
		/// <summary>
		/// Per instance, so each Masker caches the property ids of its own connection.
		/// </summary>
		private Masker.Names cachedNames;
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public Topology.RasterExporter input;
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public Topology.BinaryExporter mask;
		private const int MASK2_DELTA_PRIORITY = 872;
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public int delta;
		private const int MASK2_SET_BACKGROUND = 873;
		private const int MASK2_SET_MASKTYPE = 874;
		private const int PRE_MASK2_FINISH = 155;

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		private class Specific : Proxy.Specific {
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Masker owner;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public Specific(Masker a, int type)
				: base(a.me(), type) {
				owner = a;
			}
		}

		/// <summary>
		/// Holds the connection's numeric ids for the two property names, stored in the
		/// connection's association table under KEY.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(42)]
		private class Names : Atoms {
			private static readonly string[] names = { "Masker.bitUnionPolicy", "IAP_INTEGER" };
			public int BIT_UNION_POLICY;
			public int INTEGER;
			private const string KEY = "..oereserved.Masker.Names";
			private static readonly Association.Factory FACTORY = new Masker.Names.NamesFactory();

			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaFlags(32)]
			[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Association+Factory;")]
			public class NamesFactory : Association.Factory {
				public virtual object newInstance(string key, object args) {
					// args must be the Connection that getInstance passes, or the cast throws.
					return new Masker.Names((Connection)args);
				}


				public NamesFactory() {

				}

				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public virtual object MemberwiseClone() {
					com.ms.vjsharp.lang.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}


				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override string ToString() {
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				}
			}


			private Names(Connection connection)
				: base(connection) {
				preload(names);
			}


			public virtual void init() {
				// Zero means the id has not been fetched yet, so init only queries missing ids and
				// is cheap to repeat.
				if (BIT_UNION_POLICY == 0) {
					BIT_UNION_POLICY = @get("Masker.bitUnionPolicy");
				}
				if (INTEGER == 0) {
					INTEGER = @get("IAP_INTEGER");
				}
			}


			[com.ms.vjsharp.cor.JavaFlags(8)]
			public static Masker.Names getInstance(Connection connection) {
				// Looked up by KEY in the connection's association, with FACTORY and the
				// connection supplied for creating it.
				return (Masker.Names)connection.getAssociation().@get(KEY, FACTORY, connection);
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class OperationType : Ordinal {
			/// <summary>
			/// Static initializers run in textual order, so this vector must stay above the
			/// constants that register themselves in it.
			/// </summary>
			private static java.util.Vector ordinals = new java.util.Vector();
			public static readonly Masker.OperationType Add = new OperationType("Add", 0);
			public static readonly Masker.OperationType Complement = new OperationType("Complement", 1);
			public static readonly Masker.OperationType Intersect = new OperationType("Intersect", 2);

			private OperationType(string name, int value)
				: base(name, value, ordinals) {

			}

			[com.ms.vjsharp.cor.JavaFlags(24)]
			public static Masker.OperationType lookup(int value) {
				return (Masker.OperationType)Ordinal.lookup(value, ordinals);
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public override object MemberwiseClone() {
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Policy : Ordinal {
			public static readonly Masker.Policy Exclude = new Policy("Exclude", 0);
			public static readonly Masker.Policy Include = new Policy("Include", 1);

			private Policy(string name, int value)
				: base(name, value) {

			}

			[com.ms.vjsharp.cor.JavaFlags(8)]
			public static Masker.Policy lookup(int value) {
				// Any nonzero value maps to Include; for example 5 gives Include and 0 gives
				// Exclude.
				return value != 0 ? Include : Exclude;
			}


			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public override object MemberwiseClone() {
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class FinishEvent : Proxy.Event {
			public readonly Masker.Policy policy;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public FinishEvent(Proxy source, ReadBuffer message)
				: base(source, message) {
				// Reads one int from the message and turns it into the policy.
				policy = Masker.Policy.lookup(message.getInt());
			}
		}

		public static Masker newInstance(ImagingConnection connection) {
			return new Masker(connection);
		}


		[com.ms.vjsharp.cor.JavaFlags(0)]
		public Masker(Connection connection)
			: base(connection, 138) {
			delta = 0;
		}


		public override int getType() {
			// Same type number that the constructor passes to the base.
			return 138;
		}


		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override Proxy.Event constructEvent(int type, ReadBuffer message) {
			Proxy.Event _;
			// Only finish messages produce an event; every other type yields null.
			if (type == PRE_MASK2_FINISH) {
				_ = new Masker.FinishEvent(this, message);
			}
			else {
				_ = null;
			}
			return _;
		}


		public void setInput(Topology.RasterExporter input) {
			// The raster input goes into slot 1. The base setInput returns the proxy to keep, and
			// that proxy is stored back.
			this.input = (Topology.RasterExporter)setInput((Proxy)this.input, (Proxy)input, 1);
		}


		public Topology.RasterExporter getInput() {
			return input;
		}


		public void setShutter(Topology.BinaryExporter mask) {
			// The mask goes into slot 17, separate from the raster input.
			this.mask = (Topology.BinaryExporter)setInput((Proxy)this.mask, (Proxy)mask, 17);
		}


		public Topology.BinaryExporter getShutter() {
			return mask;
		}


		public void setDeltaPriority(int delta) {
			// Stored locally before sending, so getDeltaPriority reports the last value set here
			// without asking the connection.
			this.delta = delta;
			new Masker.Specific(this, MASK2_DELTA_PRIORITY).pack(delta).send();
		}


		public int getDeltaPriority() {
			return delta;
		}


		public void setBackground(int background) {
			// A leading 0 marks the int overload, and the double overload sends 1. Both overloads
			// send an int form and a double form of the value, so the message layout is the same.
			new Masker.Specific(this, MASK2_SET_BACKGROUND).pack(0).pack(background).pack((double)background).send();
		}


		public void setBackground(double background) {
			new Masker.Specific(this, MASK2_SET_BACKGROUND).pack(1).pack(com.ms.vjsharp.util.Utilities.doubleToInt(background)).pack(background).send();
		}


		public void setPolicy(Masker.Policy policy) {
			// Sends the policy's value: 0 for Exclude, 1 for Include.
			new Masker.Specific(this, MASK2_SET_MASKTYPE).pack(policy.value).send();
		}


		private Masker.Names names() {
			// Resolved on first use, then cached for the life of this Masker.
			if (cachedNames == null) {
				cachedNames = Masker.Names.getInstance(connection);
				cachedNames.init();
			}
			return cachedNames;
		}


		public void unionMerge(Masker.OperationType type) {
			int property = names().BIT_UNION_POLICY;
			int format = names().INTEGER;
			// A one-element integer array holding the operation value; for example, Intersect
			// sends [2].
			int[] values = new int[1];
			values[0] = type.value;
			setProperty(property, format, values);
		}


		public void addFinishListener(Proxy.Listener listener) {
			// Listeners register under the same event type that constructEvent decodes into
			// FinishEvent.
			addEventListener(PRE_MASK2_FINISH, listener);
		}


		public void removeFinishListener(Proxy.Listener listener) {
			removeEventListener(PRE_MASK2_FINISH, listener);
		}
	}
}
