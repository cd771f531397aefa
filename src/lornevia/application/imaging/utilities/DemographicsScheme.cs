/*
 * Keeps one demographic overlay in step with a chosen context and plugs that overlay into each
 * viewer attached to the scheme. The scheme's own model data set is held by a sentry and carries
 * the context attribute. It arrives either through setModel or through the model port, and both
 * paths complete it from the template before the overlay is refreshed. Models for all contexts
 * come from the demographics manager and are cached in contextToModel, and the overlay is given
 * copies of cached entries rather than the entries themselves. The manager must be set before any
 * list, name or update method runs, because the field starts unset.
 */
namespace lornevia.application.imaging.utilities
{
	using System;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.imaging.activator;
	using lornevia.imaging.viewer;
	using lornevia.util;
	using java.security;
	using System.ComponentModel;
	
	public class DemographicsScheme : PortalImpl, Actor, Attachable, lornevia.imaging.Shadowable
	{
		
		
		/// <summary>
		/// Source of context lists, display names and per-context models; it stays unset until
		/// setDemographicsManager is called.
		/// </summary>
		private lornevia.application.services.demographicsmgr.DemographicsMgr demographicsMgr;
		
		/// <summary>
		/// The single overlay shared by all attached viewers; later calls replace its model, never
		/// the object.
		/// </summary>
		private Demographic demographic;
		
		/// <summary>
		/// Viewers this scheme connected the overlay to; detach disconnects only these.
		/// </summary>
		private java.util.List viewers;
		
		/// <summary>
		/// Cache from context string to the manager's model for that context, refilled in
		/// setDemographicsManager and in updateDemographics(string, DataSet).
		/// </summary>
		private java.util.Map contextToModel;
		
		public const string MODEL = "#ModelPort";
		
		private lornevia.core.Portal.Listener modelPortSink;
		
		/// <summary>
		/// Holds the scheme's own model; its qualifier accepts any data set and its listener
		/// watches the context attribute.
		/// </summary>
		private readonly DataSentry modelSentry;
		
		private readonly lornevia.data.model.StateChangeListener modelSink;

		/// <summary>
		/// The scheme owns one demographic overlay, which it plugs into each attached viewer.
		/// </summary>
		public DemographicsScheme() : base(new lornevia.core.Port.Definition[] {
			new lornevia.core.Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }) })
		{
			demographic = new Demographic();
			viewers = new java.util.ArrayList();
			contextToModel = new java.util.HashMap();
			modelSentry = new DataDomainSentry(new ModelQualifier(this));
			modelSink = new ModelChangeListener(this);
			// Subscribing here means any later change of the context attribute in the held model
			// refreshes the overlay.
			modelSentry.addListener(modelSink);
			modelPortSink = new ModelPortListener(this);
			// Data sets wired to the model port go through ModelPortListener, which completes and
			// installs them much as setModel does.
			port(MODEL).addListener(modelPortSink);
		}
		
		public virtual DataSet getModel()
		{
			return modelSentry.getDataSet();
		}
		
		public virtual void setModel(DataSet model)
		{
			// A null model skips completion and clears the sentry; setCurrentModel then finds no
			// context and the overlay keeps its model.
			if (model != null)
			{
				// Completes the incoming set against a fresh template copy before the sentry sees
				// it.
				model.complete(Model.template());
			}
			modelSentry.setDataSet(model);
			modelSentry.relay((lornevia.data.model.Context) null);
			setCurrentModel();
		}
		
		private void setCurrentModel()
		{
			string context = getCurrentContext();
			// Nothing happens when there is no context or it was never cached; a context cached as
			// null clears the overlay, e.g. "A" mapped to null gives demographic.setModel(null).
			if (context != null && contextToModel.containsKey(context))
			{
				DataSet src = (DataSet) contextToModel.get(context);
				demographic.setModel(src == null ? null : (DataSet) src.copy());
			}
		}
		
		public virtual void attached(lornevia.core.Pin pin)
		{
			lornevia.core.Portal a = pin.port().actor;
			// Only viewer actors take part; any other actor on the pin is ignored.
			if (a != null && a is Viewer)
			{
				Viewer v = (Viewer) a;
				if (v != null && viewers.contains(v) == false)
				{
					// A viewer that already has a "Demographic" activator keeps it and is not
					// recorded, so detached leaves it alone.
					if (v.port("#ActivatorPort").contains("Demographic") == false)
					{
						v.port("#ActivatorPort").connect("Demographic", demographic);
						viewers.add(v);
					}
				}
			}
		}
		
		public virtual void detached(lornevia.core.Pin pin)
		{
			lornevia.core.Portal a = pin.port().actor;
			if (a != null && a is Viewer)
			{
				Viewer v = (Viewer) a;
				if (v != null && viewers.contains(v))
				{
					v.port("#ActivatorPort").disconnect(demographic);
					viewers.remove(v);
				}
			}
		}
		
		public virtual java.lang.Class getActorClass()
		{
			// Returns the nested ShadowActor type, whose model getter returns null and whose
			// setter and attach hooks do nothing.
			return java.lang.Class.FromType(typeof(lornevia.application.imaging.utilities.DemographicsScheme.ShadowActor));
		}
		
		public virtual DataSet getModel(Viewer.Activation activation)
		{
			// Always null, whatever the activation.
			return null;
		}
		
		private void updateDemographics(string context)
		{
			// Reads only the cache; a context that is absent or maps to null leaves the overlay
			// unchanged.
			DataSet src = (lornevia.data.model.DataSet) contextToModel.get(context);
			if (src != null)
			{
				DataSet ds = (lornevia.data.model.DataSet) src.copy();
				demographic.setModel(ds);
			}
		}
		
		public virtual void updateDemographics(string context, DataSet ds)
		{
			// Stores the model with the manager first, then re-reads every context's model so the
			// cache matches the manager, and only then pushes the given context to the overlay,
			// even if it is not the current one.
			demographicsMgr.setDemographicModel(context, ds);
			string[] names = getDemographics();
			for (int i = 0; i < names.Length; i++)
			{
				contextToModel.put(names[i], demographicsMgr.getDemographicModel(names[i]));
			}
			
			updateDemographics(context);
		}
		
		public virtual string[] getDemographics()
		{
			return demographicsMgr.getDemographicList();
		}
		
		public virtual string[] getDemographicNames()
		{
			string[] functionReturnValue = null;
			string[] names = getDemographics();
			string[] result = new string[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				string context = names[i];
				string name = getDemographicName(context);
				// A context with an empty display name is listed by its context string, so the
				// result keeps the length and order of getDemographics(); e.g. contexts {"a","b"}
				// with names {"Alpha",""} give {"Alpha","b"}.
				if (name.Length == 0)
				{
					name = context;
				}
				result[i] = name;
			} // for
			functionReturnValue = result;
			return functionReturnValue;
		}
		
		public virtual string getDemographicName(string context)
		{
			return demographicsMgr.getDemographicName(context);
		}
		
		public virtual string getDemographicContext(string name)
		{
			return demographicsMgr.getDemographicContext(name);
		}
		
		public virtual lornevia.application.services.demographicsmgr.DemographicsMgr getDemographicsManager()
		{
			return demographicsMgr;
		}
		
		public virtual void setDemographicsManager(lornevia.application.services.demographicsmgr.DemographicsMgr demographicsMgr)
		{
			this.demographicsMgr = demographicsMgr;
			// An empty context skips the early overlay update; the cache refill and
			// setCurrentModel below run either way.
			string context = getModel().getStringAt(Model.DemographicsSchemeAttribute.context, 0, "");
			if (context.Length > 0)
			{
				updateDemographics(context);
			}
			string[] names = getDemographics();
			for (int i = 0; i < names.Length; i++)
			{
				contextToModel.put(names[i], this.demographicsMgr.getDemographicModel(names[i]));
			}
			
			setCurrentModel();
		}
		
		public virtual string getCurrentContext()
		{
			string functionReturnValue = null;
			// Null when there is no model or it lacks the context attribute; otherwise the first
			// value of that attribute.
			if (getModel() != null)
			{
				if (getModel().contains(Model.DemographicsSchemeAttribute.context))
				{
					functionReturnValue = getModel().getStringAt(Model.DemographicsSchemeAttribute.context, 0);
				}
			}
			return functionReturnValue;
		}
		
		public virtual Demographic getDemographic()
		{
			return demographic;
		}
		
		public class ModelPortListener : lornevia.core.Portal.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private lornevia.application.imaging.utilities.DemographicsScheme outerInstance;
			
			public virtual void connected(lornevia.core.Pin pin)
			{
				// The wire is cast to DataSet; a null wire leaves the held model as it was.
				DataSet ds = (lornevia.data.model.DataSet) pin.wire();
				if (ds == null)
				{
					return ;
				}
				// Completes and installs the set like setModel, but without the null relay.
				ds.complete(DemographicsScheme.Model.template());
				outerInstance.modelSentry.setDataSet(ds);
				outerInstance.setCurrentModel();
			}
			
			public virtual void disconnected(lornevia.core.Pin pin)
			{
				// Clears only the held model; the overlay keeps its last model and stays connected
				// to viewers.
				outerInstance.modelSentry.setDataSet(null);
			}
			public ModelPortListener(DemographicsScheme a)
			{
				outerInstance = a;
				if (a == null)
				{
					throw new System.NullReferenceException();
				}
			}
		}
		
		public class ModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private lornevia.application.imaging.utilities.DemographicsScheme outerInstance;
			
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				// Accepts every candidate, so the sentry filters nothing out.
				return true;
			}
			public ModelQualifier(DemographicsScheme a)
			{
				outerInstance = a;
				if (a == null)
				{
					throw new System.NullReferenceException();
				}
			}
		}
		
		public class ModelChangeListener : lornevia.data.model.StateChangeListener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private lornevia.application.imaging.utilities.DemographicsScheme outerInstance;
			
			public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				// Walks every change in the event; each attribute change whose tag is the context
				// tag re-reads the context from the sentry's origin.
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						AttributeStateChange div = (AttributeStateChange) e.get(i);
						if (div == null)
						{
							continue;
						}
						if (div.tag() == Model.DemographicsSchemeAttribute.context)
						{
							var context = ((DataSentry) source).origin().getStringAt(Model.DemographicsSchemeAttribute.context, 0, "");
							// An empty or missing context is ignored; otherwise the overlay takes
							// the cached model, without asking the manager.
							if (context.Length > 0)
							{
								outerInstance.updateDemographics(context);
							}
						}
					}
				}
			}
			public ModelChangeListener(DemographicsScheme a)
			{
				outerInstance = a;
				if (a == null)
				{
					throw new System.NullReferenceException();
				}
			}
		}

        public sealed class Infoset
        {
            public const string prefix = "demographicsscheme";
            /// <summary>
            /// Loaded once, when the class is first used, from DemographicsSchemeInfoset.xml
            /// located via klass() under the given prefix.
            /// </summary>
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix, "DemographicsSchemeInfoset.xml");
            public static java.lang.Class klass()
            {
                return java.lang.Class.FromType(typeof(DemographicsScheme.Infoset));
            }

            public static void init()
            {
            }

            public static int tag(string name)
            {
                // Resolves an attribute name in the loaded infoset to its numeric tag.
                return instance.getAttributeDefinition(name).getTag();
            }
        }

        public sealed class Model
        {
            /// <summary>
            /// Built once from the infospace by the prefixed type name.
            /// </summary>
            private static readonly lornevia.data.model.DataSet prototype = lornevia.core.ContextBroker.infospace().createDataSet(Infoset.prefix + ":DemographicsScheme");
            public static lornevia.data.model.DataSet template()
            {
                // Each caller gets its own copy of the prototype, which is never handed out
                // itself.
                return (lornevia.data.model.DataSet) prototype.copy();
            }

            public sealed class DemographicsSchemeAttribute
            {
                /// <summary>
                /// Tag of the context attribute, looked up through Infoset when this class is
                /// initialised.
                /// </summary>
                public static readonly int context = Infoset.tag("context");
            }
        }
        
		/// <summary>
		/// Actor type returned by getActorClass; every member here does nothing, and getModel
		/// returns null.
		/// </summary>
		public class ShadowActor : lornevia.imaging.ShadowActor, Actor, Attachable
		{
			public override DataSet getModel()
			{
				return null;
			}
			
			public override void setModel(DataSet model)
			{
			}
			
			public virtual void attached(lornevia.core.Pin pin)
			{
			}
			
			public virtual void detached(lornevia.core.Pin pin)
			{
			}
		}
	}
}
