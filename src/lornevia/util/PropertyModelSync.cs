using System;
using EventListener = java.util.EventListener;
using lornevia.data.model;
using System.Collections;
using ArrayList = java.util.ArrayList;
using HashMap = java.util.HashMap;
using Iterator = java.util.Iterator;

namespace lornevia.util
{
	/// <summary>  Keeps the properties of a property model DataSet synchronized with the listeners registered by property name, supporting the LorneVia event delivery. </summary>
	
    public partial class PropertyModelSync : global::lornevia.core.Actor
	{
		
		/// <summary> Sets a qualifier on the property
		/// 
		/// </summary>
		/// <param name="property"> The name of the property.
		/// </param>
		/// <param name="qualifier"> The qualifier to apply.
		/// </param>
		public virtual void setQualifier(System.String property, DataDomainSentry.Qualifier qualifier)
		{
			// A qualifier creates the Property entry when none exists yet, binding the sentry to
			// the matching Property node of the current model, or to null with no model.
			Property p = (Property) sentries.get(property);
			if (p == null)
			{
				p = new Property();
				p.name = property;
				p.sentry = new DataDomainSentry(qualifier);
				p.sentry.setDataSet(findProperty(p.name));
				sentries.put(property, p);
			}
			else
			{
				// Replacing the sentry moves the listeners registered on the old one to the new
				// sentry and detaches the old one from its dataset.
				DataDomainSentry old = p.sentry;
				p.sentry = new DataDomainSentry(findProperty(property), qualifier);
				Iterator it = p.listeners.iterator();
				while (it.hasNext())
				{
					StateChangeListener l = (StateChangeListener) it.next();
					old.removeListener(l);
					p.sentry.addListener(l);
				}
				old.setDataSet(null);
			}
		}
		
		/// <summary> Adds a StateChangeListener to the specified point's listener list
		/// 
		/// </summary>
		/// <param name="property"> The name of the property to listen too.
		/// </param>
		/// <param name="listener"> The StateChangeListener that is to be added.
		/// </param>
		public virtual void  addListener(System.String property, StateChangeListener listener)
		{
			Property p = (Property) sentries.get(property);
			if (p == null)
			{
				p = new Property();
				p.name = property;
				p.sentry = new DataDomainSentry(findProperty(property), null);
				sentries.put(property, p);
			}
			// Duplicate registrations are ignored so each listener is attached to the sentry only
			// once.
			if (!p.listeners.contains(listener))
			{
				p.listeners.add(listener);
				p.sentry.addListener(listener);
			}
		}
		
		/// <summary> Removes a StateChangeListener from the specified point's listener list
		/// 
		/// </summary>
		public virtual void  removeListener(System.String property, StateChangeListener listener)
		{
			Property p = (Property) sentries.get(property);
			if (p == null)
			{
				return ;
			}
			if (p.listeners.contains(listener))
			{
				p.listeners.remove(listener);
				p.sentry.removeListener(listener);
				// When the last listener leaves, the sentry is detached from its dataset but the
				// entry stays in sentries, so it still takes part in reconfigure.
				if (p.listeners.size() == 0)
				{
					p.sentry.setDataSet(null);
				}
			}
		}
		
		public virtual void  addListener(Listener listener)
		{
			listeners.add(listener);
		}
		
		public virtual void  removeListener(Listener listener)
		{
			listeners.remove(listener);
		}
		
		/// <summary> Returns the <code>DataSet</code> that contains the library document that
		/// contains the point model properties.
		/// 
		/// </summary>
		/// <returns> The document.
		/// </returns>
		public virtual DataSet getModel()
		{
			return model;
		}
		
		private const int PROPERTY_LIST = 1074221063;
		private const int PROPERTY_NAME = 1074221056;
		
		private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(PropertyModelSync)));
		private DataSet model = null;
		private readonly HashMap sentries;
		
		private EventMulticaster listeners;
		
		private readonly StateChangeListener modelListener;
		
		/// <summary> Sets the the model document for the   point model. </summary>
		
		public virtual void  setModel(DataSet model)
		{
			PropertyModelSync sync = this;
			// The old model's listener is removed first so events from a replaced model no longer
			// trigger reconfigure; reconfigure runs again after the new model is attached.
			if (this.model != null)
			{
				this.model.removeListener(modelListener);
                sync.reconfigure();
			}
			this.model = model;
			if (this.model != null)
			{
				this.model.addListener(modelListener);
                sync.reconfigure();
			}
		}
		
        /// <summary> Reconfigure the point model
        /// </summary>
        public class ModelChangeListener: StateChangeListener
        {
            private PropertyModelSync enclosingInstance;
            public virtual void occurred(object source, StateChangeEvent @event)
            {
                this.enclosingInstance.reconfigure();
            }
            
            
            public ModelChangeListener(PropertyModelSync enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
        }
            
		/// <summary> Find the &lt;config:Property&gt; node containing the config:name=PropertyName</summary>
		
		private DataSet findProperty(System.String property)
		{
			if (model == null)
				return null;
			// The property name is inserted verbatim into the select path, so a name containing a
			// quote changes the expression.
			DataEntity[] result = model.select("config:property/config:Property[config:name='" + property + "']");
			if (result.Length > 0)
				return (DataSet) result[0];
			else
				return null;
		}
		
		/// <summary> Attach a &lt;Property&gt; dataset to the DataDomainSentry.</summary>
		
		private void  addProperty(DataSet prop)
		{
			System.String p_name = prop.getStringAt(PROPERTY_NAME, 0, null);
			Property p = (Property) sentries.get(p_name);
			// Only properties that already have an entry from setQualifier or addListener are
			// bound; nodes for unknown names are ignored.
			if (p == null)
				return ;
			p.sentry.setDataSet(prop);
		}
		
		/// <summary> Removes a &lt;Property&gt; dataset to the DataDomainSentry.</summary>
		
		private void  removeProperty(System.String name)
		{
			Property p = (Property) sentries.get(name);
			if (p == null)
				return ;
			p.sentry.setDataSet(null);
		}
		
		private void  reconfigure()
		{
			PropertyModelSync parent = this;
			DataSet model = getModel();
			if (model == null)
			{
				// With no model every tracked property is detached and reported as removed,
				// whether or not it was bound.
				Iterator iter = sentries.keySet().iterator();
				while (iter.hasNext())
				{
					System.String name = (System.String) iter.next();
					parent.removeProperty(name);
					parent.fireRemoved(name);
				}
			}
			else
			{
				ArrayList models = new ArrayList();
				int count = model.sizeOf(PROPERTY_LIST, 0);
				for (int i = 0; i < count; i++)
				{
					DataSet prop = model.getDataSetAt(PROPERTY_LIST, i);
					System.String name = prop.getStringAt(PROPERTY_NAME, 0, null);
					Property p = (Property) sentries.get(name);
					// An unknown name still fires added, although addProperty binds nothing for
					// it.
					if (p == null)
					{
						parent.addProperty(prop);
						models.add(name);
						parent.fireAdded(name);
					}
					else if (p.sentry.getDataSet() != prop)
					{
						parent.removeProperty(name);
						parent.fireRemoved(name);
						parent.addProperty(prop);
						parent.fireAdded(name);
						models.add(name);
					}
					else
						models.add(name);
				}
				Iterator iter = sentries.keySet().iterator();
				while (iter.hasNext())
				{
					System.String name = (System.String) iter.next();
					// Entries whose name no longer appears among the model's Property nodes are
					// detached and reported removed.
					if (!models.contains(name))
					{
						parent.removeProperty(name);
						parent.fireRemoved(name);
					}
				}
			}
		}
		
		private sealed class Property
		{
			public System.String name;
			public DataDomainSentry sentry;
			public ArrayList listeners;
			internal Property()
			{
				name = null;
				sentry = null;
				listeners = new ArrayList();
			}
		}
		public interface Listener : EventListener
		{
			void  propertyAdded(System.String name);
			void  propertyRemoved(System.String name);
		}
		public PropertyModelSync() 
		{
			model = null;
			sentries = new HashMap();
			listeners = new EventMulticaster();
			modelListener = new ModelChangeListener(this);
		}
	}
}
