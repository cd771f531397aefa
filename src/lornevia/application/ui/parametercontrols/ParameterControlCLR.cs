/*
 * Base for Windows Forms views over a ParameterControl. It listens to the core's sentry, passes
 * attribute changes to updateTag, and lets a subclass show the core's value through updateValue.
 * The valueUpdated flag is reset at the start of each event, which limits that refresh to once per
 * event. The public accessors forward to core().
 */
using System;

namespace lornevia.application.ui.parametercontrols
{
	
	public abstract class ParameterControlCLR:System.Windows.Forms.UserControl
	{
		public class ModelChangedListener : lornevia.data.model.StateChangeListener
		{
			private ParameterControlCLR owner;
			
			public ModelChangedListener(ParameterControlCLR owner)
			{
				this.owner = owner;
			}
			
			public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e)
			{
				// The source is taken to be the core's DataSentry, so the current data set is read
				// from it rather than from the event.
				lornevia.data.model.DataSet model = ((lornevia.data.model.DataSentry) source).getDataSet();
				
				owner.valueUpdated = false;
				
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is lornevia.data.model.AttributeStateChange)
					{
						lornevia.data.model.AttributeStateChange attributeChange = (lornevia.data.model.AttributeStateChange) e.get(i);
						{
							if (attributeChange.tag() == ParameterControl.NameTag)
							{
								// Name changes set the control's Name here and never reach
								// updateTag.
								owner.Name = model.getStringAt(ParameterControl.NameTag, 0, "");
							}
							else
							{
								owner.updateTag(model, attributeChange.tag());
							}
						}
					}
				}
			}
		}
		
		private System.ComponentModel.Container components = null;
		
		public bool valueUpdated = false;
		
		private lornevia.data.model.StateChangeListener modelChanged;
		
		public ParameterControlCLR()
		{
			modelChanged = new ParameterControlCLR.ModelChangedListener(this);
			// core() is called from this constructor; a subclass field initializer such as
			// ListBoxControlCLR's control has already run, because C# runs field initializers
			// before the base constructor.
			core().addListener(modelChanged);
			
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			
			// Init comes last so a subclass can hook events on the controls InitializeComponent
			// created.
			Init();
		}
		
		
		public abstract ParameterControl core();
		
		public abstract void  Init();
		
		public abstract void  updateValue();
		
		protected override void  Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removing the listener stops the core from calling into a disposed view.
				core().removeListener(modelChanged);
				
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		public virtual void  InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		
		public virtual void  addListener(lornevia.data.model.StateChangeListener listener)
		{
			core().addListener(listener);
		}
		
		public virtual void  removeListener(lornevia.data.model.StateChangeListener listener)
		{
			core().removeListener(listener);
		}

		public virtual void setName(System.String name)
		{
			core().setName(name);
		}

		public virtual System.String getName()
		{
			return core().getName();
		}
		
		public virtual void  setModel(lornevia.data.model.DataSet model)
		{
			core().setModel(model);
		}
		
		public virtual lornevia.data.model.DataSet getModel()
		{
			return core().getModel();
		}
		
		public virtual void  updateTag(lornevia.data.model.DataSet model, int tag)
		{
			// The bound tag refreshes the value once per event, wherever it stands in the event;
			// a later change of it in the same event skips the refresh.
			if (!valueUpdated)
			{
				if (tag == core().activeTag)
				{
					valueUpdated = true;
					// updateValue runs only for the bound tag, so changes to other attributes do
					// not move the shown value.
					updateValue();
				}
			}
		}
	}
}
