/*
 * Keeps a volume renderer's activation list in step with an MPR image generator's live-slice
 * settings. activate sets the flag, rebuilds once through reconfigure, then registers two nested
 * listeners: one on the generator model and one on the data view wired to the render port's plan
 * pin. Either listener calls update, which rebuilds again. Each rebuild renames plan display
 * schemes and inserts to "input", drops every activation whose strategy string matches the live
 * marker, and adds one live activation per live slice starting at the current slice. deactivate
 * removes the live activations and both listeners.
 */
using System;
using com.ms.vjsharp.cor;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.volume;
using lornevia.imaging;
namespace lornevia.application.imaging.utilities.mprimagegenerator
{
	[JavaInterfaces("1;lornevia/application/imaging/utilities/mprimagegenerator/ActivationStrategy;")]
	public class MPRLiveActivationStrategy : lornevia.application.imaging.utilities.mprimagegenerator.ActivationStrategy
	{
		/// <summary>
		/// Listener registered on the generator model while the strategy is active; it forwards
		/// relevant changes to the owning strategy.
		/// </summary>
		public class ModelChangeSink : StateChangeListener
		{
			private lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy owner;
			/// <summary>
			/// Walks every change in the event and calls update once for each attribute change
			/// tagged currentSlice or numberLiveSlices, so an event carrying both tags rebuilds
			/// twice; other change kinds are skipped.
			/// </summary>
			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				int num = 0;
				
				while (num < e.size())
				{
					System.Object stateChange = e.get(num);
					
					if (stateChange is AttributeStateChange)
					{
						AttributeStateChange attributeStateChange = (AttributeStateChange) stateChange;
						
						if (attributeStateChange.tag() == lornevia.application.imaging.utilities.mprimagegenerator.MPRImageGenerator.Model.currentSlice || attributeStateChange.tag() == lornevia.application.imaging.utilities.mprimagegenerator.MPRImageGenerator.Model.numberLiveSlices)
						{
							this.owner.update();
						}
					}
					
					num++;
				}
			}
			public ModelChangeSink(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy strategy)
			{
				this.owner = strategy;
				if (strategy == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass((System.Object) strategy);
				}
			}
		}
		/// <summary>
		/// Listener on the data view wired to the render port's plan pin; only additions and
		/// removals of plan entries trigger a rebuild.
		/// </summary>
		public class PlanDataViewChangeSink : DataSource.ChangeListener
		{
			private lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy owner;
			public virtual void occurred(DataSource sender, DataSource.ChangeEvent e)
			{
				bool flag = false;
				
				// The flag ends the scan at the first Added or Removed transition, so one event
				// causes at most one update however many entries it carries.
				for (int i = 0; !flag && i < e.size(); i++)
				{
					if (e.get(i).transition() == StateTransition.Added || e.get(i).transition() == StateTransition.Removed)
					{
						flag = true;
					}
				}
				
				if (flag)
				{
					this.owner.update();
				}
			}
			public PlanDataViewChangeSink(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy strategy)
			{
				this.owner = strategy;
				if (strategy == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass((System.Object) strategy);
				}
			}
		}
		private lornevia.application.imaging.utilities.mprimagegenerator.MPRImageGenerator imageGenerator;
		
		private readonly StateChangeListener modelSink;
		
		private readonly DataSource.ChangeListener planDataViewSink;
		
		/// <summary>
		/// Set by activate and cleared by deactivate; update and the listeners do not consult it.
		/// </summary>
		private bool activated;
		
		/// <summary>
		/// Strategy marker written on each activation this class creates and matched
		/// case-insensitively when removing, so activations carrying another strategy string are
		/// left in place.
		/// </summary>
		private const System.String LIVE = "#generator.live";
		
		private const System.String PLAN_PIN = "plan";
		
		private const System.String RENDER_PORT = "#RenderPort";
		
		/// <summary>
		/// Attribute tags used on activation datasets in the renderer model; the DISPLAY tags below
		/// are used on plan image datasets.
		/// </summary>
		private const int ACTIVATION_STRATEGY = 1074221056;
		
		private const int ACTIVATION_INPUT_PIN = 1074221066;
		
		private const int ACTIVATION_SLICE = 1074221067;
		
		private const int ACTIVATION_TAG = 1074221088;
		
		private const int DISPLAY_SCHEME = 537350400;
		
		private const int DISPLAY_SCHEMES = 537350401;
		
		private const int DISPLAY_INSERT = 537350403;
		
		private const int DISPLAY_NAME = 537350471;
		
		public MPRLiveActivationStrategy(lornevia.application.imaging.utilities.mprimagegenerator.MPRImageGenerator inIG) : base()
		{
			modelSink = new lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.ModelChangeSink(this);
			planDataViewSink = new lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.PlanDataViewChangeSink(this);
			activated = false;
			imageGenerator = inIG;
		}
		public virtual bool isActivated()
		{
			bool flag = activated;
			return flag;
		}
		/// <summary>
		/// The first rebuild runs before either listener is registered.
		/// </summary>
		public virtual void activate()
		{
			this.activated = true;
			this.reconfigure();
			this.imageGenerator.getModel().addListener(this.modelSink);
			((DataView)this.imageGenerator.getRenderer3D().port(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.RENDER_PORT).pin(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.PLAN_PIN).wire()).addListener(this.planDataViewSink);
		}
		/// <summary>
		/// Called by both sinks; it rebuilds whether or not the strategy is activated.
		/// </summary>
		public virtual void update()
		{
			this.reconfigure();
		}
		/// <summary>
		/// Undoes activate: clears the flag, strips every live activation from the renderer model
		/// inside one beginUpdate/endUpdate pair, then unregisters both sinks.
		/// </summary>
		public virtual void deactivate()
		{
			this.activated = false;
			lornevia.imaging.volume.Renderer3D renderer3D = this.imageGenerator.getRenderer3D();
			lornevia.data.model.DataSet model = renderer3D.getModel();
			lornevia.data.model.DataAttribute dataAttribute = model.get(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.ACTIVATION_TAG);
			model.beginUpdate();
			
			if (dataAttribute != null)
			{
				lornevia.data.model.DataSet[] dataSetArray = (lornevia.data.model.DataSet[]) dataAttribute.toArray();
				
				for (int i = 0; i < dataSetArray.Length; i++)
				{
					if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(dataSetArray[i].getStringAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.ACTIVATION_STRATEGY, 0, ""), lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.LIVE))
					{
						model.remove(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.ACTIVATION_TAG, dataSetArray[i]);
					}
				}
			}
			
			model.endUpdate();
			// The plan view is fetched again through the render port and plan pin rather than
			// stored, so the listener is removed from whatever view is wired there now.
			this.imageGenerator.getModel().removeListener(this.modelSink);
			((DataView)renderer3D.port(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.RENDER_PORT).pin(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.PLAN_PIN).wire()).removeListener(this.planDataViewSink);
		}
		/// <summary>
		/// Rebuilds the live activations from scratch rather than adjusting them: it first
		/// normalizes plan display names, then, between beginUpdate and endUpdate on the renderer
		/// model, removes old live activations and adds new ones.
		/// </summary>
		private void  reconfigure()
		{
			// Despite its name, slices holds the current slice index, the first slice of the live
			// run; both values default to 0 when unset.
			int slices = this.imageGenerator.getModel().getIntAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRImageGenerator.Model.currentSlice, 0, 0);
			int nLive = this.imageGenerator.getModel().getIntAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRImageGenerator.Model.numberLiveSlices, 0, 0);
			lornevia.imaging.volume.Renderer3D renderer3D = this.imageGenerator.getRenderer3D();
			lornevia.data.DataView plan = this.imageGenerator.getPlan();
			System.String text = "input";
			
			// Each plan image is treated as a DataSet; images without a display-schemes set are
			// skipped, as are missing scheme or insert entries.
			for (int i = 0; i < plan.length(0); i++)
			{
				lornevia.data.model.DataNode dataNode = plan.image(new lornevia.data.DataPoint(i));
				lornevia.data.model.DataSet dataSetAt = ((lornevia.data.model.DataSet) dataNode).getDataSetAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.DISPLAY_SCHEMES, 0, (lornevia.data.model.DataSet) null);
				
				if (dataSetAt != null)
				{
					lornevia.data.model.DataSet dataSetAt2 = dataSetAt.getDataSetAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.DISPLAY_SCHEME, 0, (lornevia.data.model.DataSet) null);
					
					if (dataSetAt2 != null)
					{
						// The name is written only when it differs, so an already normalized plan
						// is left untouched on each rebuild.
						if (!com.ms.vjsharp.lang.StringImpl.equals(dataSetAt2.getStringAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.DISPLAY_NAME, 0, ""), text))
						{
							dataSetAt2.setAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.DISPLAY_NAME, 0, "input");
						}
					}
					
					lornevia.data.model.DataSet dataSetAt3 = dataSetAt.getDataSetAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.DISPLAY_INSERT, 0, (lornevia.data.model.DataSet) null);
					
					if (dataSetAt3 != null)
					{
						if (!com.ms.vjsharp.lang.StringImpl.equals(dataSetAt3.getStringAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.DISPLAY_NAME, 0, ""), text))
						{
							dataSetAt3.setAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.DISPLAY_NAME, 0, "input");
						}
					}
				}
			}
			
			lornevia.data.model.DataSet model = renderer3D.getModel();
			model.beginUpdate();
			// Removing old live activations before adding keeps their count equal to nLive after
			// every rebuild instead of growing with each change.
			lornevia.data.model.DataAttribute dataAttribute = model.get(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.ACTIVATION_TAG);
			
			if (dataAttribute != null)
			{
				lornevia.data.model.DataSet[] dataSetArray = (lornevia.data.model.DataSet[]) dataAttribute.toArray();
				
				for (int i = 0; i < dataSetArray.Length; i++)
				{
					if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(dataSetArray[i].getStringAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.ACTIVATION_STRATEGY, 0, ""), lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.LIVE))
					{
						model.remove(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.ACTIVATION_TAG, dataSetArray[i]);
					}
				}
			}
			
			// One activation per live slice; with nLive 0 the old ones are removed and none are
			// added, leaving the renderer with no live activations.
			lornevia.data.model.DataSet[] liveActivations = new lornevia.data.model.DataSet[nLive];
			
			for (int j = 0; j < nLive; j++)
			{
				liveActivations[j] = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.imaging.volume.Renderer3D.Model.Activation.Name);
				liveActivations[j].setAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.ACTIVATION_STRATEGY, 0, lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.LIVE);
				liveActivations[j].setAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.ACTIVATION_INPUT_PIN, 0, lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.PLAN_PIN);
				// Slices run consecutively from the current slice: currentSlice 10 with 3 live
				// slices yields activations for 10, 11 and 12, each reading the plan pin.
				liveActivations[j].setAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.ACTIVATION_SLICE, 0, slices + j);
				model.add(lornevia.application.imaging.utilities.mprimagegenerator.MPRLiveActivationStrategy.ACTIVATION_TAG, liveActivations[j]);
			}
			
			model.endUpdate();
		}
	}
}
