/*
 * Abstract core of a page stack with three ports: a model port that takes one DataSet, a page port
 * that collects Viewable pages, and an optional parent port. Listeners registered in the
 * constructor turn connections on these ports, and state changes in the model, into calls to the
 * abstract reconfigure, addPage and removePage, which a subclass implements. When a model is
 * connected, it is completed from the template and placed in a data sentry, and changes reported
 * by that sentry also lead to reconfigure.
 */
using System;
using lornevia.core;
using lornevia.data.model;
namespace lornevia.application.ui.pagestacker
{
	public abstract class PageStacker : PortalImpl, Actor, Viewable
	{
		public const String MODEL = "#ModelPort";
		public const String PAGE = "#PagePort";
		public const String PARENT = "#ParentPort";

		/// <summary>
		/// The port listeners are added after the port definitions in DEFN have been passed to the
		/// base constructor. The sentry gets its change listener here, before any model has been
		/// handed to it.
		/// </summary>
		public PageStacker(Portal owner):base(owner, DEFN)
		{
			modelPortSink = new PageStacker.ModelPortListener(this);
			pagePortSink = new PageStacker.PagePortListener(this);
			model = new DataDomainSentry(new PageStacker.ModelQualifier(this));
			modelSink = new PageStacker.ModelChangeListener(this);
			this.port(MODEL).addListener(this.modelPortSink);
			this.port(PAGE).addListener(this.pagePortSink);
			this.model.addListener(this.modelSink);
			Infoset.init();
		}

		private static readonly Port.Definition[] DEFN = new Port.Definition[]{new 
        Port.Definition(PARENT, java.lang.Class.FromType(typeof(Actor)), Port.OPTIONAL), new 
        Port.Definition(MODEL, java.lang.Class.FromType(typeof(DataSet)), Port.CONTROLLED).with(Port.SINGULAR), 
        new Port.Definition(PAGE, java.lang.Class.FromType(typeof(Viewable)), Port.REQUIRED).with(Port.COLLECTIVE)};

		protected internal abstract void  reconfigure();

		public override DataSet getModel()
		{
			Port model = this.port(MODEL);
			// The model is whatever is wired to the first pin of the model port, or null when that
			// port has no pin.
			return (model.count() > 0)?(DataSet) model.pin(0).wire():null;
		}

		public override void  setModel(DataSet model)
		{
			DataSet old = this.getModel();

			// Setting the same reference does nothing. Otherwise the old model is disconnected
			// before the new one is connected, and passing null only disconnects.
			if (old == model)
				return ;

			if (old != null)
				this.port(MODEL).disconnect(old);
			if (model != null)
				this.port(MODEL).connect(model);
		}




		protected internal abstract bool addPage(System.Object page);

		protected internal abstract void  removePage(System.Object page);

		private Portal.Listener modelPortSink;
		
		// *********************************************************************
		// Page Model values
		// *********************************************************************
		public sealed class Model
		{
			private static DataSet mi;

			/// <summary>
			/// A copy of the model template that connected models are completed from; its defaults
			/// are those of the infoset's empty data set.
			/// </summary>
			public static DataSet template()
			{
				// The template is built on the first call and cached in mi for later calls.
				if (mi == null)
					mi = new DataSet(ContextBroker.infospace().nullDataSet);
				return new DataSet(mi);
			}
			
			/// <summary>The name of the page shown on top.</summary>
			public static readonly int selected = Infoset.tag("selected");
		}
		private Portal.Listener pagePortSink;
		private readonly DataSentry model;

		private readonly StateChangeListener modelSink;

		// *********************************************************************
		// This will define all the DICOM tags that our class uses
		// *********************************************************************
		public sealed class Infoset
		{
			public static readonly lornevia.data.model.Infoset instance = ContextBroker.infospace().getInfosetByPrefix(prefix());
			
			public static String prefix()
			{
				return "pagestacker";
			}
			
			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(PageStacker.Infoset));
			}
			
			public static void  init()
			{
			}
			
			public static int tag(System.String name)
			{
				// Resolves an attribute name to its tag through the infoset with prefix
				// "pagestacker". Model.selected gets its value this way.
				return Infoset.instance.getAttributeDefinition(name).getTag();
			}
		}
		
		public class ModelPortListener : lornevia.core.Portal.Listener
		{
			public ModelPortListener(PageStacker enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  connected(Pin pin)
			{
				DataSet newConfig = (DataSet) pin.wire();
				
				if (newConfig == null)
					return ;
				
				// The incoming model is completed from the template before the sentry takes it
				// over, and then the subclass reconfigures.
				newConfig.complete(Model.template());
				enclosingInstance.model.setDataSet(newConfig);
				this.enclosingInstance.reconfigure();
			}
			
			public virtual void  disconnected(Pin pin)
			{
				// On disconnect, the sentry is emptied and the subclass is asked to reconfigure.
				this.enclosingInstance.model.setDataSet(null);
				this.enclosingInstance.reconfigure();
			}
			private PageStacker enclosingInstance;
		}
		public class PagePortListener : lornevia.core.Portal.Listener
		{
			public PagePortListener(PageStacker enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  connected(Pin pin)
			{
				// reconfigure runs whether or not addPage accepted the page.
				if (enclosingInstance.addPage(pin.wire()))
				{
					/* Successfully added a page */
				}
				
				this.enclosingInstance.reconfigure();
			}
			
			public virtual void  disconnected(Pin pin)
			{
				// removePage receives the wire of the disconnecting pin before reconfigure runs.
				enclosingInstance.removePage(pin.wire());
				this.enclosingInstance.reconfigure();
			}
			private PageStacker enclosingInstance;
		}
		public class ModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			public ModelQualifier(PageStacker enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				// Accepts every candidate, so the sentry treats any data set as belonging to the
				// model.
				return true;
			}
			private PageStacker enclosingInstance;
		}
		public class ModelChangeListener : StateChangeListener
		{
			public ModelChangeListener(PageStacker enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  occurred(System.Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						AttributeStateChange change = (AttributeStateChange) e.get(i);
						int tag = change.tag();
					}
					else if (e.get(i) is AspectStateChange)
					{
						AspectStateChange change = (AspectStateChange) e.get(i);
						int tag = change.tag();
					}
				}
				
				// Reconfigure runs once for each event, after the loop, whatever kinds of change
				// the event holds.
				this.enclosingInstance.reconfigure();
			}
			
			private PageStacker enclosingInstance;
		}
	}
}
