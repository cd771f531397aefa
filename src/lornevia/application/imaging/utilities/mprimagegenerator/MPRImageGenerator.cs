/*
 * Acts as a multiplanar reformatting stage that wires six ports to an internal Renderer3D and
 * decides when its live and batch activation strategies may run. Each port listener records its
 * wire in a field, forwards input and plan wires to the renderer's own ports, and then re-checks
 * activation. Live activation needs the model, input and live ports connected and at least one
 * plan image; batch activation also needs the series port. Listeners start the live strategy
 * before the batch strategy and stop them in the reverse order. A change listener on the plan view
 * refreshes newly added images and re-checks both strategies whenever images are added or removed.
 */
namespace lornevia.application.imaging.utilities.mprimagegenerator
{
	using lornevia.application.core.exceptions;
	using lornevia.application.core.interfaces;
	using lornevia.application.core.utilities;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.imaging.volume;

	public partial class MPRImageGenerator : PortalImpl, Actor
	{
		public Logger logger = null;

		/// <summary>
		/// Holds the data set connected on the model port; getModel reads it from here, so it is
		/// null until a model connects.
		/// </summary>
		private DataSentry controlModel;
		/// <summary>
		/// Internal renderer that receives the input and plan wires; its own model is published
		/// into the control model's renderer3D attribute.
		/// </summary>
		private Renderer3D mpr = null;
		/// <summary>
		/// Wire of the LIVE port; canActivateLive reads its image count.
		/// </summary>
		private DataView plannerView = null;
		private DataView input = null;
		/// <summary>
		/// Created only by startReformat and cleared by invalidateOutput; the output port rejects
		/// outside connections.
		/// </summary>
		private DataViewlet output = null;
		private DataNode outputSeries = null;
		private DataNode outputPRSeries = null;
		private ActivationStrategy liveActivationStrategy;
		private	ActivationStrategy	batchActivationStrategy;
		private bool allowReadOnlyChange = false;

		private Portal.Listener modelPortSink;
		private Portal.Listener inputPortSink;
		private Portal.Listener planPortSink;
		private Portal.Listener seriesPortSink;
		private Portal.Listener prSeriesPortSink;
		private Portal.Listener outputPortSink;
		private readonly
		DataSource.ChangeListener plannerViewSink;

		public sealed partial class Model
		{
			public static readonly int action = tag("action");
			public static readonly int currentSlice = tag("currentSlice");
			public static readonly int numberLiveSlices = tag("numberLiveSlices");
			public static readonly int progress = tag("progress");
			public static readonly int renderer3D = tag("renderer3D");
			private static DataSet master;

			private static int tag(string name)
			{
				return Infoset.instance.getAttributeDefinition(name).getTag();
			}

			/// <summary>
			/// A copy of the empty MPRImageGenerator data set that completes a connected model, made once.
			/// </summary>
			public static DataSet template()
			{
				// Locking on the type lets concurrent first calls create the master only once;
				// every call returns master.copy().
				lock (typeof(Model))
				{
					if (master == null)
					{
						master = ContextBroker.infospace().createDataSet(Infoset.prefix + ":MPRImageGenerator");
					}
				}
				return (DataSet)master.copy();
			}

			public sealed class Actions
			{
				public const string none = "none";

				public const string start = "start";

				public const string pause = "pause";

				public const string stop = "stop";
			}
		}

		public const string MODEL = "#ModelPort";
		public const string INPUT = "#InputPort";
		public const string LIVE = "#LivePort";
		public const string SERIES = "#SeriesPort";
		public const string PRESENTATIONSERIES = "#PRSeriesPort";
		public const string OUTPUT = "#OutputPort";
		/// <summary>
		/// Each port accepts one wire type: a DataSet on the model port, DataView on the input,
		/// live and output ports, and DataNode on the two series ports.
		/// </summary>
		private static Port.Definition[] portDefinitions = new Port.Definition[] {
			new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
			new Port.Definition(INPUT, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }),
			new Port.Definition(LIVE, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }),
			new Port.Definition(SERIES, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataNode)) }),
			new Port.Definition(PRESENTATIONSERIES, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataNode)) }),
			new Port.Definition(OUTPUT, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }) };

		public MPRImageGenerator(): base(portDefinitions)
		{
			// All listeners exist before any port registration below, so no port holds a null
			// listener.
			this.modelPortSink = new ModelPortListener(this);
			this.inputPortSink = new InputPortListener(this);
			this.planPortSink = new PlanPortListener(this);
			this.seriesPortSink = new SeriesPortListener(this);
			this.prSeriesPortSink = new PRSeriesPortListener(this);
			this.outputPortSink = new OutputPortListener(this);
			this.plannerViewSink = new PlannerViewListener(this);
			this.logger = Log.getLogger(this);
			this.controlModel = new DataSentry();

			this.mpr = null;
			this.input = null;
			this.output = null;
			this.outputSeries = null;
			this.outputPRSeries = null;

			this.mpr = new Renderer3D();
			((PortalImpl)this.mpr).port(MODEL).connect(ContextBroker.infospace().createDataSet(Config.Element));
			this.mpr.getModel().@remove(1074221088);
			this.port(MODEL).addListener(this.modelPortSink);
			this.port(INPUT).addListener(this.inputPortSink);
			this.port(LIVE).addListener(this.planPortSink);
			this.port(SERIES).addListener(this.seriesPortSink);
			this.port(PRESENTATIONSERIES).addListener(this.prSeriesPortSink);
			this.port(OUTPUT).addListener(this.outputPortSink);
			Infoset.init();
			// The strategies are created last, after every port listener is in place.
			this.liveActivationStrategy = new MPRLiveActivationStrategy(this);
			this.batchActivationStrategy = new MPRSequentialActivationStrategy(this);
		}

		public virtual Renderer3D getRenderer3D()
		{
			Renderer3D renderer = this.mpr;
			return renderer;
		}

		public virtual DataView getPlan()
		{
			DataView plan = this.plannerView;
			return plan;
		}

		public virtual DataViewlet getOutput()
		{
			return this.output;
		}

		public virtual DataNode getOutputSeries()
		{
			DataNode series = this.outputSeries;
			return series;
		}

		public virtual DataNode getOutputPRSeries()
		{
			DataNode series = this.outputPRSeries;
			return series;
		}

		public virtual DataSet getModel()
		{
			DataSet model = this.controlModel.getDataSet();
			return model;
		}

		/// <summary>
		/// Compares by reference, so setting the current model again does nothing; a null argument
		/// only disconnects. The model port listener updates controlModel.
		/// </summary>
		public virtual void setModel(DataSet model)
		{
			DataSet current = this.getModel();
			if(current == model)
				return;
			if(current != null)
			{
				this.port(MODEL).disconnect(current);
			}
			if(model != null)
			{
				this.port(MODEL).connect(model);
			}
		}

		/// <summary>
		/// The output listener throws on any connect or disconnect, so it is removed while this
		/// object rewires the port itself and added back afterwards to keep rejecting outside
		/// changes.
		/// </summary>
		public virtual void startReformat()
		{
			this.port(OUTPUT).removeListener(this.outputPortSink);
			if(this.port(OUTPUT).pin(0) != null)
			{
				this.port(OUTPUT).disconnect(this.output);
			}
			this.output = new DataViewlet();
			this.port(OUTPUT).connect(this.output);
			this.port(OUTPUT).addListener(this.outputPortSink);
		}

		/// <summary>
		/// Same listener handling as startReformat, but the port is left unconnected and getOutput
		/// returns null afterwards.
		/// </summary>
		public virtual void invalidateOutput()
		{
			this.port(OUTPUT).removeListener(this.outputPortSink);
			if(this.port(OUTPUT).pin(0) != null)
			{
				this.port(OUTPUT).disconnect(this.output);
			}
			this.output = null;
			this.port(OUTPUT).addListener(this.outputPortSink);
		}

		/// <summary>
		/// Runs when the input or the plan connects, so every plan image from index 0 to
		/// length(0)-1 is completed against whichever input is present at that moment.
		/// </summary>
		private void updatePlan()
		{
			if(this.plannerView == null)
				return;
			int index;
			for(index = 0; index < this.plannerView.length(0); index++)
				this.updateImage(this.plannerView.image(new DataPoint(index)));
		}

		/// <summary>
		/// Removes tag 524310 from the image, then completes it from the input's first image; with
		/// no input, null is passed to complete.
		/// </summary>
		private void updateImage(DataNode image)
		{
			DataNode inputImage = null;
			if(this.input != null)
				inputImage = this.input.image(new DataPoint(0));
			image.@remove(524310);
			((DataSet)image).complete((DataSet)inputImage);
		}

		/// <summary>
		/// The presentation series port is not part of either condition. Example: model, input and
		/// live connected with a three-image plan gives true; the same with an empty plan gives
		/// false.
		/// </summary>
		private bool canActivateLive()
		{
			return this.port(MODEL).pin(0) != null && 
				this.port(INPUT).pin(0) != null && 
				this.port(LIVE).pin(0) != null && 
				this.plannerView.length(0) > 0;
		}

		private bool canActivateBatch()
		{
			return this.canActivateLive() && 
				this.port(SERIES).pin(0) != null;
		}

		public sealed class Infoset
		{
			public const string prefix = "mprimagegenerator";
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(MPRImageGenerator)), prefix, "MPRImageGeneratorInfoset.xml");

			public static void init()
			{
			}
		}

		public class ModelPortListener : Portal.Listener
		{
			private MPRImageGenerator owner;

			/// <summary>
			/// The wire is completed from a copy of the template before being stored, so the stored
			/// model carries the generator's attributes. Activation is tried before the renderer's
			/// model is set into index 0 of renderer3D.
			/// </summary>
			public virtual void connected(Pin pin)
			{
				lornevia.data.model.DataSet dataSet;
				this.owner.logger.info("Model set.");
				dataSet = (DataSet)pin.wire();
				dataSet.complete(MPRImageGenerator.Model.template());
				this.owner.controlModel.setDataSet(dataSet);
				if(this.owner.canActivateLive())
					this.owner.liveActivationStrategy.activate();
				if(this.owner.canActivateBatch())
					this.owner.batchActivationStrategy.activate();
				this.owner.controlModel.getDataSet().setAt(Model.renderer3D, 0, this.owner.mpr.getModel());
			}

			public virtual void disconnected(Pin pin)
			{
				// Batch is stopped before live, the reverse of start order, before the model is
				// dropped.
				this.owner.logger.info("Model unset.");
				this.owner.batchActivationStrategy.deactivate();
				this.owner.liveActivationStrategy.deactivate();
				this.owner.controlModel.setDataSet(null);
			}

			public ModelPortListener(MPRImageGenerator owner)
			{
				this.owner = owner;
			}
		}

		public class InputPortListener : Portal.Listener
		{
			private MPRImageGenerator owner;

			public virtual void connected(Pin pin)
			{
				this.owner.logger.info("Input set.");
				// The field is set before updatePlan so plan images complete against the new input
				// rather than the old one.
				this.owner.input = (DataView)pin.wire();
				this.owner.updatePlan();
				((PortalImpl)this.owner.mpr).port(INPUT).connect("input", this.owner.input);
				if(this.owner.canActivateLive())
					this.owner.liveActivationStrategy.activate();
				if(this.owner.canActivateBatch())
					this.owner.batchActivationStrategy.activate();
			}

			public virtual void disconnected(Pin pin)
			{
				this.owner.logger.info("Input unset.");
				this.owner.batchActivationStrategy.deactivate();
				this.owner.liveActivationStrategy.deactivate();
				((PortalImpl)this.owner.mpr).port(INPUT).disconnect(this.owner.input);
				this.owner.input = null;
			}

			public InputPortListener(MPRImageGenerator owner)
			{
				this.owner = owner;
			}
		}

		public class PlanPortListener : Portal.Listener
		{
			private MPRImageGenerator owner;

			public virtual void connected(Pin pin)
			{
				this.owner.logger.info("Plan set.");
				// Stored before updatePlan and before the renderer's render port is connected
				// under the name "plan", since both read this field.
				this.owner.plannerView = (DataView)pin.wire();
				this.owner.updatePlan();
				((PortalImpl)this.owner.mpr).port("#RenderPort").connect("plan", this.owner.plannerView);
				((DataSource)this.owner.plannerView).addListener(this.owner.plannerViewSink);
				if(this.owner.canActivateLive())
					this.owner.liveActivationStrategy.activate();
				if(this.owner.canActivateBatch())
					this.owner.batchActivationStrategy.activate();
			}

			public virtual void disconnected(Pin pin)
			{
				this.owner.logger.info("Plan unset.");
				this.owner.batchActivationStrategy.deactivate();
				this.owner.liveActivationStrategy.deactivate();
				((DataSource)this.owner.plannerView).removeListener(this.owner.plannerViewSink);
				((PortalImpl)this.owner.mpr).port("#RenderPort").disconnect(this.owner.plannerView);
				this.owner.plannerView = null;
			}

			public PlanPortListener(MPRImageGenerator owner)
			{
				this.owner = owner;
			}
		}

		public class SeriesPortListener : Portal.Listener
		{
			private MPRImageGenerator owner;

			public virtual void connected(Pin pin)
			{
				this.owner.logger.info("Output series set.");
				this.owner.outputSeries = (DataNode)pin.wire();
				if(this.owner.canActivateBatch())
					this.owner.batchActivationStrategy.activate();
			}

			public virtual void disconnected(Pin pin)
			{
				this.owner.logger.info("Output series unset.");
				this.owner.batchActivationStrategy.deactivate();
				// Batch needs the series port, so any produced output is dropped along with the
				// series.
				this.owner.invalidateOutput();
				this.owner.outputSeries = null;
			}

			public SeriesPortListener(MPRImageGenerator owner)
			{
				this.owner = owner;
			}
		}

		public class PRSeriesPortListener : Portal.Listener
		{
			private MPRImageGenerator owner;

			public virtual void connected(Pin pin)
			{
				this.owner.logger.info("Output series set.");
				// This wire only feeds getOutputPRSeries; no activation condition checks it, so
				// connecting it starts nothing.
				this.owner.outputPRSeries = (DataNode)pin.wire();
			}

			public virtual void disconnected(Pin pin)
			{
				this.owner.logger.info("Output series unset.");
				this.owner.outputPRSeries = null;
			}

			public PRSeriesPortListener(MPRImageGenerator owner)
			{
				this.owner = owner;
			}
		}

		public class OutputPortListener : Portal.Listener
		{
			private MPRImageGenerator owner;

			public virtual void connected(Pin pin)
			{
				throw new AppIllegalStateException("Setting output not allowed.");
			}

			public virtual void disconnected(Pin pin)
			{
				throw new AppIllegalStateException("Unsetting output not allowed.");
			}

			public OutputPortListener(MPRImageGenerator owner)
			{
				this.owner = owner;
			}
		}

		public class PlannerViewListener : DataSource.ChangeListener
		{
			private MPRImageGenerator owner;

			public virtual void occurred(DataSource sender, DataSource.ChangeEvent e)
			{
				bool changed;
				int index;
				// Events from any source other than the current plan view are ignored.
				if(sender != this.owner.plannerView)
					return;
				changed = false;
				for(index = 0; index < e.size(); index++)
				{
					// Added images are completed against the input; removed images only mark the
					// plan as changed.
					if(e.@get(index).transition() == StateTransition.Added)
					{
						changed = true;
						this.owner.updateImage(e.@get(index).node());
					}
					else if(e.@get(index).transition() == StateTransition.Removed)
					{
						changed = true;
					}
				}
				if(!changed)
					return;
				// Each strategy is switched only when its state disagrees with its condition.
				// Example: removing the last plan image makes both conditions false, so any active
				// strategy is deactivated.
				if(this.owner.batchActivationStrategy.isActivated() && !this.owner.canActivateBatch())
					this.owner.batchActivationStrategy.deactivate();
				else if(!this.owner.batchActivationStrategy.isActivated() && this.owner.canActivateBatch())
					this.owner.batchActivationStrategy.activate();
				if(this.owner.liveActivationStrategy.isActivated() && !this.owner.canActivateLive())
					this.owner.liveActivationStrategy.deactivate();
				else if(!this.owner.liveActivationStrategy.isActivated() && this.owner.canActivateLive())
					this.owner.liveActivationStrategy.activate();
			}

			public PlannerViewListener(MPRImageGenerator owner)
			{
				this.owner = owner;
			}
		}
	}
}
