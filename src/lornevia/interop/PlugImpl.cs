/*
 * Builds a portal with one "#Data" port that accepts a DataSource, and pairs it with a model set
 * held by a DataDomainSentry and a DataViewActor. Both constructors create the view and the sentry
 * first, then call setup, which fills the model, hooks up the listeners and gives the view its
 * starting set. The four inner classes each keep a back-reference to the owner and forward
 * callbacks to it: qualification goes to qualify, model changes to onModelChanged, port wiring to
 * the view's scope port, and view changes to onDataChanged. The default hooks accept every set and
 * ignore changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.interop {
	[JavaInterfaces("1;lornevia/interop/Plug;")]
	public class PlugImpl : PortalImpl, Plug {
		/// <summary>
		/// The port declared in portDefs uses this name, but setup and DataPortListener spell
		/// "#Data" out literally, so renaming it here alone would leave them out of step.
		/// </summary>
		public const string DATA = "#Data";
		private readonly DataViewActor dataView;
		private readonly DataDomainSentry modelSentry;
		/// <summary>
		/// Static and shared by every instance, and handed to the base constructor; its one
		/// definition names DATA and lists DataSource as the accepted type.
		/// </summary>
		private static Port.Definition[] portDefs = new Port.Definition[] {
			new Port.Definition(DATA, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSource)) })
		};

		[JavaFlags(4)]
		public PlugImpl() : base(PlugImpl.portDefs) {
			PlugImpl plugImpl = this;
			// Both fields must be assigned before setup runs, because setup uses each of them;
			// ModelQualifier gets this before construction ends but only stores the reference.
			this.dataView = new DataViewActor();
			this.modelSentry = new DataDomainSentry(new ModelQualifier(this));
			// Runs last, so every field it touches already exists.
			plugImpl.setup();
		}

		[JavaFlags(4)]
		public PlugImpl(Portal portal) : base(portal, PlugImpl.portDefs) {
			PlugImpl plugImpl = this;
			this.dataView = new DataViewActor();
			this.modelSentry = new DataDomainSentry(new ModelQualifier(this));
			plugImpl.setup();
		}

		private void setup() {
			// Field 1074221065 equals Plug.Model.port, so the model names "#Data" as its port;
			// capacity 1 sits at index 0.
			DataSet set = ContextBroker.infospace().createDataSet(Config.Set);
			set.setAt(1074221065, 0, "#Data");
			set.setAt(Plug.Model.capacity, 0, 1);
			this.modelSentry.setDataSet(set);
			this.modelSentry.addListener(new ModelListener(this));
			// Wiring on the "#Data" port is mirrored onto the view's "#DataScopePort" through
			// DataPortListener, so connecting there feeds the data view.
			port("#Data").addListener(new DataPortListener(this));
			// The view starts from a null set with one added dimension: three keys, one bound of
			// -1 and one of 1.
			this.dataView.setModel(DataViewActor.addDimension(null,
				new int[3] {2097166, 2097171, 536940668}, new int[1] {-1}, new int[1] {1}));
			this.dataView.addListener(new DataChangeListener(this));
		}

		public virtual DataSet getModel() {
			// Reads through the sentry on each call, so it returns whatever set the sentry holds
			// now.
			return this.modelSentry.getDataSet();
		}

		/// <summary>
		/// The model is owned by modelSentry and cannot be swapped; getModel gives the set built in
		/// setup, and any replacement throws.
		/// </summary>
		public virtual void setModel(DataSet model) {
			throw new java.lang.UnsupportedOperationException();
		}

		[JavaFlags(4)]
		public virtual DataDomainSentry model() {
			// Exposes the sentry itself, so callers can attach listeners beyond the one added in
			// setup.
			return this.modelSentry;
		}

		[JavaFlags(4)]
		public virtual bool qualify(DataSet set, DataSet parent) {
			// The default accepts every set, so ModelQualifier.belongs returns true unless a
			// subclass overrides this.
			return true;
		}

		[JavaFlags(4)]
		public virtual void onModelChanged(StateChangeEvent e) {
		}

		[JavaFlags(4)]
		public virtual DataViewActor data() {
			return this.dataView;
		}

		[JavaFlags(4)]
		public virtual void onDataChanged(DataSource.ChangeEvent e) {
		}

		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override object MemberwiseClone() {
			// The clone check runs first, so an object that must not be cloned throws before the
			// shallow copy is made.
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}


		[JavaFlags(32)]
		[InnerAttribute]
		[JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		public class ModelQualifier : DataDomainSentry.Qualifier {
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private PlugImpl owner;

			public virtual bool belongs(DataSet set, DataSet parent) {
				// The sentry's membership checks go through the virtual qualify hook, so a
				// subclass can change them.
				return this.owner.qualify(set, parent);
			}

			public ModelQualifier(PlugImpl owner) {
				this.owner = owner;
				// With a null owner, getClass(null) throws, so these inner classes fail at
				// construction rather than on first use.
				if (owner == null) {
					ObjectImpl.getClass(owner);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone() {
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString() {
				return ObjectImpl.jloToString(this);
			}
		}


		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[InnerAttribute]
		public class ModelListener : StateChangeListener {
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private PlugImpl owner;

			public virtual void occurred(object sender, StateChangeEvent e) {
				// Only the event is forwarded; the sender is dropped, so onModelChanged cannot
				// tell which source raised it.
				this.owner.onModelChanged(e);
			}

			public ModelListener(PlugImpl owner) {
				this.owner = owner;
				if (owner == null) {
					ObjectImpl.getClass(owner);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone() {
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString() {
				return ObjectImpl.jloToString(this);
			}
		}


		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[InnerAttribute]
		public class DataPortListener : Portal.Listener {
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private PlugImpl owner;

			public virtual void connected(Pin pin) {
				// Connect and disconnect pass the same pin's wire, so each disconnect reverses the
				// matching connect.
				this.owner.dataView.port("#DataScopePort").connect(pin.wire());
			}

			public virtual void disconnected(Pin pin) {
				// Uses the pin's wire to find and remove the wire that connected attached.
				this.owner.dataView.port("#DataScopePort").disconnect(pin.wire());
			}

			public DataPortListener(PlugImpl owner) {
				this.owner = owner;
				if (owner == null) {
					ObjectImpl.getClass(owner);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone() {
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString() {
				return ObjectImpl.jloToString(this);
			}
		}


		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
		[InnerAttribute]
		public class DataChangeListener : DataSource.ChangeListener {
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private PlugImpl owner;

			public virtual void occurred(DataSource sender, DataSource.ChangeEvent e) {
				// The sender is dropped here as well, so onDataChanged sees only the change event
				// from the view.
				this.owner.onDataChanged(e);
			}

			public DataChangeListener(PlugImpl owner) {
				this.owner = owner;
				if (owner == null) {
					// Same construction-time null check as in ModelQualifier.
					ObjectImpl.getClass(owner);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone() {
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString() {
				return ObjectImpl.jloToString(this);
			}
		}
	}
}
