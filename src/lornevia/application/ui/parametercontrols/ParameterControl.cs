/*
 * Base for controls that edit one parameter held in a shared data set, watched through a
 * DataSentry. Each attribute change the sentry reports is passed by tag to the subclass's
 * updateTag. setModel attaches a data set, completes it from the subclass's template and announces
 * its attributes as added, so the subclass and outside listeners load their state from those same
 * events. activeTag names the attribute the control reads and writes, and 0 means none is bound.
 */
using System;

namespace lornevia.application.ui.parametercontrols
{
	
	public abstract class ParameterControl : lornevia.core.Actor
	{
		// tags of the shared name and label attributes
		internal const int NameTag = 1074221056;
		internal const int LabelTag = 1074221071;
		
		public class ModelChangedListener : lornevia.data.model.StateChangeListener
		{
			private ParameterControl owner;
			
			public ModelChangedListener(ParameterControl owner)
			{
				this.owner = owner;
			}
			
			public virtual void occurred(System.Object source, lornevia.data.model.StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					// Only attribute changes are passed on; other kinds of change in the event are
					// skipped.
					if (e.get(i) is lornevia.data.model.AttributeStateChange)
					{
						lornevia.data.model.AttributeStateChange attributeChange = (lornevia.data.model.AttributeStateChange) e.get(i);
						{
							owner.updateTag(attributeChange.tag());
						}
					}
				}
			}
		}
		
		public lornevia.data.model.DataSentry modelSentry;
		private lornevia.data.model.StateChangeListener modelChanged;
		
		private readonly int[] baseSupportTags;
		
		public int activeTag;

		public abstract void  updateTag(int tag);
		
		public abstract void  updateActiveTag();

		public abstract lornevia.data.model.DataSet getModelTemplate();

		public ParameterControl(int[] tags)
		{
			modelSentry = null;
			modelChanged = new ParameterControl.ModelChangedListener(this);
			activeTag = 0;
			
			modelSentry = new lornevia.data.model.DataSentry();
			// Registered at construction, so the control follows every data set later placed in
			// this sentry.
			modelSentry.addListener(modelChanged);
			
			// Kept so setModel can announce each supported attribute when a model is attached.
			baseSupportTags = tags;
		}
		
		
		// public functions
		
		
		public virtual void  addListener(lornevia.data.model.StateChangeListener listener)
		{
			modelSentry.addListener(listener);
		}
		
		public virtual void  removeListener(lornevia.data.model.StateChangeListener listener)
		{
			modelSentry.removeListener(listener);
		}
		
		public virtual void  setName(System.String name)
		{
			modelSentry.getDataSet().setAt(NameTag, 0, name);
		}
		
		public virtual System.String getName()
		{
			return modelSentry.getDataSet().getStringAt(NameTag, 0, "");
		}
		
		public virtual lornevia.data.model.DataSet getModel()
		{
			return modelSentry.getDataSet();
		}
		
		public virtual void  setModel(lornevia.data.model.DataSet model)
		{
			
			// A different model detaches the current one first. Passing null leaves the control
			// detached, and passing the same model completes and announces it again.
			if (modelSentry.getDataSet() != model)
			{
				modelSentry.setDataSet(null);
			}
			
			if (model == null)
			{
				return ;
			}
			
			// merge models
			
			model.complete(getModelTemplate());
			
			// The model is completed before it is attached, so template attributes exist by the
			// time listeners react to the announcements below.
			modelSentry.setDataSet(model);
			
			// generate added states
			
			{
				// Announcements go in this order: the supported tags, then the binding attribute,
				// then the bound attribute itself.
				lornevia.data.model.StateChange[] changes = new lornevia.data.model.StateChange[baseSupportTags.Length];
				for (int i = 0; i < changes.Length; i++)
				{
					lornevia.data.model.AttributeDefinition definition = lornevia.core.ContextBroker.infospace().getAttributeDefinition(baseSupportTags[i]);
					changes[i] = new lornevia.data.model.AttributeStateChange(lornevia.data.model.StateTransition.Added, definition);
				}
				modelSentry.relay(changes);
			}
			{
				lornevia.data.model.StateChange[] changes = new lornevia.data.model.StateChange[]{new lornevia.data.model.AttributeStateChange(lornevia.data.model.StateTransition.Added, Infoset.instance.getAttributeDefinition(Model.activeTag))};
				
				modelSentry.relay(changes);
			}
			
			// During the relay above the field still held the earlier binding; it is set here so
			// the next relay's tag equals activeTag and subclasses reload their value from it. A
			// missing binding reads as 0.
			activeTag = model.getIntAt(Model.activeTag, 0, 0);
			{
				lornevia.data.model.StateChange[] changes = new lornevia.data.model.StateChange[]{new lornevia.data.model.AttributeStateChange(lornevia.data.model.StateTransition.Added, lornevia.core.ContextBroker.infospace().getAttributeDefinition(activeTag))};
				
				modelSentry.relay(changes);
			}
		}
		
		
		public sealed class Model
		{
			public static readonly int activeTag;
		}
		
		
		public sealed class Infoset
		{
			public static readonly lornevia.data.model.Infoset instance;
			
			public static System.String prefix()
			{
				return "parametercontrol";
			}

			public static void  init()
			{
				
			}
		}
	}
}
