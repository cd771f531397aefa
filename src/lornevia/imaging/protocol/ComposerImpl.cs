/*
 * Base for composers: a portal actor whose presentation engine builds the composites of a data set
 * into the parent portal, keeps fore and back colours in step with that data set, and binds wires
 * arriving on the input port to the engine's named component controls. Colour changes reach it
 * through a data sentry and ColorListener. Pin connections and new models both charge one
 * Absorber, which posts a single deferred InputBinder run however many charges come first. The
 * nested Relay keeps a process-wide, reference-counted registry of named readers that cache data
 * sets and share one macro table.
 */
using System;
namespace lornevia.imaging.protocol
{
	
	abstract public class ComposerImpl:lornevia.core.PortalImpl, lornevia.core.Actor
	{
		/// <summary>
		/// Reader context handed to Preference.getDataEntity: each named relay caches data sets in
		/// its map and reports klass as its root, while the macro table is shared by every relay.
		/// </summary>
		private class Relay:lornevia.data.model.DataReader.Relay
		{
			virtual public java.lang.Class root()
			{
				return this.klass;
			}
			virtual public java.util.Map scope()
			{
				return this.map;
			}
			virtual public lornevia.data.model.DataSet graft(System.String token)
			{
				// A token already in the map is returned from it; otherwise the data set is loaded
				// through Preference with this relay as context, and the result is not stored in
				// the map.
				return scope().containsKey(token)?(lornevia.data.model.DataSet) scope().get(token):(lornevia.data.model.DataSet) lornevia.util.Preference.getDataEntity(this, null, token);
			}
			virtual public System.String expand(lornevia.data.model.AttributeDefinition dad, System.String value)
			{
				// A macros attribute is not substituted; its text is split into key/value pairs
				// that go into the shared macro table, so attributes read later through any relay
				// can use them.
				if (dad.getTag() == lornevia.imaging.protocol.PresentationEngine.Model.macros)
				{
					// Pairs come back flattened as key, value, key, value; with five elements the
					// loop runs twice and the odd last element is ignored. Keys and values are
					// trimmed.
					System.String[] pairs = lornevia.data.model.DataReader.fromXmlString(value, value.Length / 2);
					for (int p = 0; p < pairs.Length / 2; p++)
						Relay.macros.put(pairs[2 * p].Trim(), pairs[2 * p + 1].Trim());
					return value;
				}
				// A properties attribute is split the same way, but each pair becomes a system
				// property instead of a macro; the raw text is still returned.
				if (dad.getTag() == lornevia.imaging.protocol.PresentationEngine.Model.properties)
				{
					System.String[] pairs = lornevia.data.model.DataReader.fromXmlString(value, value.Length / 2);
					for (int p = 0; p < pairs.Length / 2; p++)
						lornevia.util.Platform.setSystemProperty(pairs[2 * p].Trim(), pairs[2 * p + 1].Trim());
					return value;
				}
				// Every other attribute has the shared macros substituted in, with root() passed
				// as the class.
				return lornevia.util.Preference.substitute(root(), value, Relay.macros);
			}
			private bool matches(System.String name)
			{
				// Null-safe comparison: a null name matches only another null.
				return this.name == null?this.name == name:this.name.Equals(name);
			}
			/// <summary>
			/// Linear search of the registry; callers such as obtain already hold the same lock,
			/// which C# lets the same thread take again.
			/// </summary>
			private static Relay seek(System.String name)
			{
				lock (typeof(Relay))
				{
					for (int r = 0; r < Relay.relays.Length; r++)
						if (Relay.relays[r].matches(name))
							return Relay.relays[r];
				}
				return null;
			}
			/// <summary>
			/// Returns the relay registered under name, creating and appending it if needed, and
			/// counts one more user; each obtain is meant to be paired with release. A null name
			/// returns null without counting. Example: on an empty registry obtain("a", K) grows
			/// the array to one slot and returns a relay with count 1 and klass K.
			/// </summary>
			public static Relay obtain(System.String name, java.lang.Class klass)
			{
				if (name == null)
					return null;
				lock (typeof(Relay))
				{
					Relay p = Relay.seek(name);
					if (p == null)
					{
						p = new Relay(name);
						// The registry array is replaced by a copy one slot longer rather than
						// grown in place.
						Relay[] tmp = new Relay[Relay.relays.Length + 1];
						Array.Copy(Relay.relays, 0, tmp, 0, Relay.relays.Length);
						tmp[Relay.relays.Length] = p;
						Relay.relays = tmp;
					}
					// A relay whose map was dropped by clear gets a fresh cache when it is
					// obtained again.
					if (p.map == null)
						p.map = new java.util.HashMap();
					// Each obtain overwrites klass, so root() reports the class of the latest
					// caller.
					p.klass = klass;
					p.count++;
					return p;
				}
			}
			/// <summary>
			/// Only decrements; the relay stays registered until clear runs. Null is ignored,
			/// matching obtain's null result.
			/// </summary>
			public static void  release(Relay r)
			{
				if (r != null)
					r.count--;
			}
			/// <summary>
			/// Drops the cache of every relay nobody holds; only when the counts of all relays add
			/// up to zero is the whole registry emptied and the shared macros cleared. Example:
			/// counts 0 and 2 null one map and total 2, so both relays stay registered.
			/// </summary>
			public static void  clear()
			{
				lock (typeof(Relay))
				{
					int alms = 0;
					for (int r = 0; r < Relay.relays.Length; r++)
					{
						if (Relay.relays[r].count == 0)
							Relay.relays[r].map = null;
						alms += Relay.relays[r].count;
					}
					if (alms == 0)
					{
						Relay.relays = new Relay[0];
						Relay.macros.clear();
					}
				}
			}
			public override System.String ToString()
			{
				return base.ToString() + " [" + this.name + ']';
			}
			private Relay(System.String name)
			{
				this.count = 0;
				this.name = name;
				this.map = name != null?new java.util.HashMap():null;
			}
			
			/// <summary>
			/// Data sets cached by token; null after clear while the relay is unused.
			/// </summary>
			private java.util.Map map;
			private readonly System.String name;
			private java.lang.Class klass;
			/// <summary>
			/// Number of obtain calls not yet released.
			/// </summary>
			private int count;
			/// <summary>
			/// Shared by all relays, filled from macros attributes and cleared only when the
			/// registry empties.
			/// </summary>
			static private readonly java.util.Map macros = new java.util.HashMap();
			static private Relay[] relays = new Relay[0];
		}
		// Methods
		abstract public void  updateForeColor(java.awt.Color fore);
		abstract public void  updateBackColor(java.awt.Color back);
		abstract public bool isDisposed();
		public ComposerImpl():this(null)
		{
		}
		/// <summary>
		/// Colours start from the Composer preferences, defaulting to Container (no explicit
		/// colour) for the foreground and Black for the background; they are not applied until
		/// init.
		/// </summary>
		public ComposerImpl(lornevia.core.Portal parent):base(parent, CONFORMANCE)
		{
			this.engine = new PresentationEngine();
			this.modelSentry = null;
			this.modelListener = new ColorListener(this);
			this.foreColor = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(lornevia.imaging.protocol.Composer)), FORE_COLOR, CONTAINER_COLOR);
			this.backColor = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(lornevia.imaging.protocol.Composer)), BACK_COLOR, BLACK_COLOR);
			this.admitter = new Absorber(new InputBinder(this));
			engine.setFastDispose(true);
			// Pin connections charge the input binder; disconnections clear the matching component
			// control.
			addListener(new PinListener(this));
			// from the non-dynamic constructor
			modelSentry = new lornevia.data.model.DataSentry();
			modelSentry.addListener(modelListener);
			this.site = parent;
		}
		/// <summary>
		/// Applies the stored colours through the subclass setters. It stays out of the constructor
		/// because a subclass such as FormsComposerImpl sets its own fields only after the base
		/// constructor returns, so calling the setters there would reach those fields unset.
		/// </summary>
		public virtual ComposerImpl init()
		{
			updateBackColor(colorFromName(this.backColor));
			updateForeColor(colorFromName(this.foreColor));
			return this;
		}
		public override lornevia.data.model.DataSet getModel()
		{
			return engine.getModel();
		}
		/// <summary>
		/// The engine builds the composition of the model's description, whose composites are
		/// shown in the composer's own control (its parent portal); the sentry follows the model's
		/// colours, and the input pins are bound to the new parts.
		/// </summary>
		public override void  setModel(lornevia.data.model.DataSet model)
		{
			engine.setModel(model);
			modelSentry.setDataSet(model);
			// Every composite the engine built is placed in the parent portal.
			java.util.Iterator names = engine.getCompositeNames().iterator();
			while (names.hasNext())
				engine.setWindowControl((System.String) names.next(), site);
			// Input binding is posted rather than run here, so it happens once after the new parts
			// exist.
			admitter.charge();
		}
		/// <summary>
		/// Holds one relay named name for this composer, releasing the previous one first so that
		/// clear can drop its cache when nobody else holds it; a null name leaves no anchor.
		/// </summary>
		public virtual void  anchor(System.String name)
		{
			Relay.release(this.anchorRelay);
			this.anchorRelay = Relay.obtain(name, null);
			Relay.clear();
		}
		public static lornevia.data.model.DataSet readDataSet(java.lang.Class klass, System.String key, System.String res)
		{
			// A temporary hold on the reserved default relay with klass as its root, released
			// right after loading; clear is not called, so the relay stays registered.
			Relay tmp = Relay.obtain("..oereserved.ComposerImpl.default", klass);
			lornevia.data.model.DataSet ds = (lornevia.data.model.DataSet) lornevia.util.Preference.getDataEntity(tmp, key, res);
			Relay.release(tmp);
			return ds;
		}
		private void  updateBaseColors()
		{
			// The current colour is passed as the default, so it is kept when the model gives
			// none.
			this.foreColor = getModel().getStringAt(PresentationEngine.Model.foregroundColor, 0, this.foreColor);
			updateForeColor(colorFromName(this.foreColor));
			this.backColor = getModel().getStringAt(PresentationEngine.Model.backgroundColor, 0, this.backColor);
			updateBackColor(colorFromName(this.backColor));
		}
		private java.awt.Color colorFromName(System.String name)
		{
			// Null, empty or Container mean no explicit colour and yield null, which the subclass
			// setters receive as such.
			return name != null && !name.Equals("") && !name.Equals(CONTAINER_COLOR)?ImagingUtility.toColor(name):null;
		}
		public virtual object component(System.String name)
		{
			// Null until a model is set.
			return this.engine.getModel() == null?null:this.engine.getComponentControl(name);
		}
		private System.String backColor;
		private ComposerImpl.Absorber admitter;
		private readonly lornevia.core.Portal site;
		public readonly PresentationEngine engine;
		private System.String foreColor;
		public const System.String BACK_COLOR = "BackColor";
		private ComposerImpl.Relay anchorRelay;
		private lornevia.data.model.DataSentry modelSentry;
		private lornevia.data.model.StateChangeListener modelListener;
		public const System.String FORE_COLOR = "ForeColor";
		/// <summary>
		/// Declares the single #Input port with the Unlimited and Anything limits; InputBinder
		/// matches its pins to components by pin name.
		/// </summary>
		public static readonly lornevia.core.Port.Definition[] CONFORMANCE = new lornevia.core.Port.Definition[] { new lornevia.core.Port.Definition(INPUT, false, lornevia.core.Port.Definition.Unlimited, lornevia.core.Port.Definition.Anything) };
        public const System.String BLACK_COLOR = "Black";
		public const System.String CONTAINER_COLOR = "Container";
		public const System.String INPUT = "#Input";
		
		/// <summary>
		/// Coalesces requests: charge posts itself to the postmaster only when no run is pending,
		/// so any number of charges before the post runs lead to one call of action.
		/// </summary>
		public class Absorber:java.lang.Runnable
		{
			virtual public void  charge()
			{
				if (charged)
					return;
				charged = true;
				postmaster.post(this);
			}
			public void  run()
			{
				// Cleared before action runs, so a charge made during the action posts a fresh
				// run.
				charged = false;
				action.run();
			}
			public Absorber(java.lang.Runnable action)
			{
				this.postmaster = (lornevia.toolkit.Postmaster) lornevia.core.ContextBroker.bindToObject("#Postmaster");
				this.action = action;
			}
			public readonly java.lang.Runnable action;
			private bool charged = false;
			public readonly lornevia.toolkit.Postmaster postmaster;
		}
		public class ColorListener:lornevia.data.model.StateChangeListener
		{
			public virtual void  occurred(System.Object sender, lornevia.data.model.StateChangeEvent event_Renamed)
			{
				for (int i = 0; i < event_Renamed.size(); i++)
				{
					if (event_Renamed.get(i) is lornevia.data.model.AttributeStateChange)
					{
						lornevia.data.model.AttributeStateChange sc = (lornevia.data.model.AttributeStateChange) event_Renamed.get(i);
						int tag = sc.tag();
						// The first colour change in the event refreshes both colours and stops,
						// so one event causes at most one refresh.
						if (tag == PresentationEngine.Model.foregroundColor || tag == PresentationEngine.Model.backgroundColor)
						{
							enclosing_instance.updateBaseColors();
							break;
						}
					}
				}
			}
			public ColorListener(ComposerImpl enclosing_instance)
			{
				this.enclosing_instance = enclosing_instance;
			}
			private ComposerImpl enclosing_instance;
		}
		public class InputBinder:java.lang.Runnable
		{
			/// <summary>
			/// Sets each input pin's wire as the engine component control bearing the pin's name;
			/// does nothing after disposal or before a model is set.
			/// </summary>
			public virtual void  run()
			{
				if (enclosing_instance.isDisposed())
					return ;
				if (enclosing_instance.engine.getModel() == null)
					return ;
				java.util.Iterator portIterator = enclosing_instance.port(INPUT).pins().iterator();
				while (portIterator.hasNext())
				{
					lornevia.core.Pin p = (lornevia.core.Pin)portIterator.next();
					// set the component control to the pin's wire
					object comp = enclosing_instance.engine.getComponentControl(p.name());
					// Only controls that differ from the wire are set again.
					if (comp != p.wire())
					{
						enclosing_instance.engine.setComponentControl(p.name(), p.wire());
					}
				}
			}
			public InputBinder(ComposerImpl enclosing_instance)
			{
				this.enclosing_instance = enclosing_instance;
			}
			private ComposerImpl enclosing_instance;
		}
		public class PinListener:lornevia.core.Portal.Listener
		{
			public virtual void  connected(lornevia.core.Pin pin)
			{
				enclosing_instance.admitter.charge();
			}
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				// Unlike connect, disconnect clears the control at once instead of posting a
				// binding run.
				if (enclosing_instance.engine.getModel() == null)
					return ;
				enclosing_instance.engine.setComponentControl(pin.name(), null);
			}
			public PinListener(ComposerImpl enclosing_instance)
			{
				this.enclosing_instance = enclosing_instance;
			}
			private ComposerImpl enclosing_instance;
		}
	}
}
