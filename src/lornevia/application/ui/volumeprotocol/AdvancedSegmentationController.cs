namespace lornevia.application.ui.volumeprotocol{

		using System;
		using SeedPoint = lornevia.application.imaging.utilities.SeedPoint;
		using DensityBasedSeedPoint = lornevia.application.imaging.utilities.DensityBasedSeedPoint;
		using CurrencyChange = lornevia.imaging.volume.CurrencyChange;
		using VolumeCurrencyChange = lornevia.imaging.volume.VolumeCurrencyChange;
		using VolumeCurrencyChangeEvent = lornevia.imaging.volume.VolumeCurrencyChangeEvent;
		using DataSet = lornevia.data.model.DataSet;
		using DataSentry = lornevia.data.model.DataSentry;
		using StateChange = lornevia.data.model.StateChange;
		using StateChangeEvent = lornevia.data.model.StateChangeEvent;
		using StateChangeListener = lornevia.data.model.StateChangeListener;
		using AttributeStateChange = lornevia.data.model.AttributeStateChange;

	/// <summary>
	/// The Class AdvancedSegmentationController.
	/// </summary>
	public partial class AdvancedSegmentationController : BinarySegmentationController, lornevia.application.ui.volumeprotocol.SegmentationController.Listener{
		
		/// <summary>
		/// The tag of the advanced binary segmentation.
		/// </summary>
		private const int AdvancedBinarySegmentationTag = 537350887;
		
		/// <summary>
		/// The Class Model.
		/// </summary>
		public sealed partial class Model{
			/// <summary>
			/// A copy of the model template that connected models are completed from; its defaults
			/// are those of the infoset's empty data set.
			/// </summary>
			public static lornevia.data.model.DataSet template()
			{
				if (cachedTemplate == null)
					cachedTemplate = new lornevia.data.model.DataSet(lornevia.core.ContextBroker.infospace().nullDataSet);
				return new lornevia.data.model.DataSet(cachedTemplate);
			}

			
			/// <summary>
			/// The cached template.
			/// </summary>
			private static DataSet cachedTemplate;
		}
		
		/// <summary>
		/// The fuzzy segmentation.
		/// </summary>
		private DataSet fuzzySegmentation;
		
		/// <summary>
		/// The current segmentation sentry.
		/// </summary>
		private DataSentry currentSegmentationSentry;
		
		/// <summary>
		/// The current image.
		/// </summary>
		public DataSet currentImage;
		
		/// <summary>
		/// The current volume.
		/// </summary>
		public DataSet currentVolume;
		
		/// <summary>
		/// The current tissue.
		/// </summary>
		public DataSet currentTissue;
		
		/// <summary>
		/// The fuzzy segmentation control.
		/// </summary>
		public SegmentationControl fuzzySegmentationControl;
		
		/// <summary>
		/// The current segmentation changed.
		/// </summary>
		private readonly StateChangeListener currentSegmentationChanged;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AdvancedSegmentationController"/> class.
		/// </summary>
		/// <param name="widget">The widget.</param>
		public AdvancedSegmentationController(SegmentationControl widget) : 
				base(widget){
			// The sentry tracks whichever segmentation is current, so the listener hears attribute
			// changes on it and can rebuild the fine-tuning seeds.
			currentSegmentationSentry = new DataSentry();
			currentSegmentationChanged = new SegmentationChangeListener(this);
			currentSegmentationSentry.addListener(currentSegmentationChanged);
		}
		
		/// <summary>
		/// Model template.
		/// </summary>
		/// <returns>The data set.</returns>
		public override DataSet modelTemplate(){
			return Model.template();
		}
		
		/// <summary>
		/// Occurred.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		public override void  occurred(System.Object sender, VolumeCurrencyChangeEvent e){
			// Each change updates only its own field, so an event carrying only the volume leaves
			// the cached image and tissue as they were.
			for (int i = 0; i < e.size(); i++){
				VolumeCurrencyChange vcc = e.get(i);
				CurrencyChange cc = vcc.change();
				if (cc == CurrencyChange.Image){
					this.currentImage = vcc.getDataSet();
				}
				if (cc == CurrencyChange.Volume){
					this.currentVolume = vcc.getDataSet();
				}
				if (cc == CurrencyChange.Tissue){
					this.currentTissue = vcc.getDataSet();
				}
			}
			// The fields are cached before the base class handles the event, so they hold the new
			// values while it runs.
			base.occurred(sender, e);
		}
		
		/// <summary>
		/// Setups the fuzzy.
		/// </summary>
		/// <param name="fuzzySegmentationControl">The fuzzy segmentation control.</param>
		public virtual void  setupFuzzy(SegmentationControl fuzzySegmentationControl){
			this.fuzzySegmentationControl = fuzzySegmentationControl;
			fuzzySegmentationControl.setModel(this.getModel());
			
			// The fine-tuning control is handed the cached image, volume and tissue in one event,
			// because it may attach after those changes were broadcast.
			fuzzySegmentationControl.occurred(null, new VolumeCurrencyChangeEvent(this, new VolumeCurrencyChange[]{new VolumeCurrencyChange(CurrencyChange.Image, currentImage), new VolumeCurrencyChange(CurrencyChange.Volume, currentVolume), new VolumeCurrencyChange(CurrencyChange.Tissue, currentTissue)}));
			// A fine-tuning result kept from an earlier round is restored before the seeds are
			// copied over.
			fuzzySegmentationControl.controller.setCurrentSegmentation(fuzzySegmentation);
			resetFuzzy();
			// Listening starts only once setup is done, so ready or cancelled callbacks never
			// arrive half-configured.
			fuzzySegmentationControl.getController().addListener(this);
		}
		
		/// <summary>
		/// Finisheds the.
		/// </summary>
		/// <param name="sender">The sender.</param>
		public virtual void  finished(SegmentationController sender){
			// Teardown runs in the opposite order to setup: first stop listening, then clear
			// seeds, then send null currencies and detach the model.
			fuzzySegmentationControl.getController().removeListener(this);
			fuzzySegmentationControl.resetSeeds();
			
			fuzzySegmentationControl.occurred(null, new VolumeCurrencyChangeEvent(this, new VolumeCurrencyChange[]{new VolumeCurrencyChange(CurrencyChange.Image, null), new VolumeCurrencyChange(CurrencyChange.Volume, null), new VolumeCurrencyChange(CurrencyChange.Tissue, null)}));
			fuzzySegmentationControl.setModel(null);
			// After this the field is null, so resetFuzzy and setCurrentSegmentation skip the
			// fine-tuning control.
			fuzzySegmentationControl = null;
			
			((AdvancedSegmentationControl) widget).hideFuzzyControl();
		}
		
		/// <summary>
		/// Readies the specified sender.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="fuzzySegmentation">The fuzzy segmentation.</param>
		public virtual void  ready(SegmentationController sender, DataSet fuzzySegmentation){
			this.fuzzySegmentation = fuzzySegmentation;
			// The fine-tuning result is stored under its own tag in the current segmentation, and
			// resetFuzzy removes it from there. With no current segmentation this line would fail.
			currentSegmentation.setAt(AdvancedBinarySegmentationTag, 0, fuzzySegmentation);
		}
		
		/// <summary>
		/// Cancelleds the specified sender.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="segmentation">The segmentation.</param>
		public virtual void  cancelled(SegmentationController sender, DataSet segmentation){
			// resetFuzzy still sees the control here, because finished clears it only afterwards.
			resetFuzzy();
			fuzzySegmentation = null;
			finished(sender);
		}
		
		/// <summary>
		/// Starts the anew.
		/// </summary>
		/// <param name="sender">The sender.</param>
		public virtual void  startingAnew(SegmentationController sender){
		}
		
		/// <summary>
		/// Sets the current segmentation.
		/// </summary>
		/// <param name="currentSegmentation">The current segmentation.</param>
		public override void  setCurrentSegmentation(DataSet currentSegmentation){
			// Clearing the segmentation closes any open fine-tuning session and drops its result,
			// so nothing stale is attached to the next one.
			if (currentSegmentation == null){
				if (fuzzySegmentationControl != null){
					fuzzySegmentationControl.controller.finish();
				}
				fuzzySegmentation = null;
			}
			base.setCurrentSegmentation(currentSegmentation);
			// The sentry is repointed after the base update, so attribute changes to the new
			// segmentation trigger resetFuzzy.
			currentSegmentationSentry.setDataSet(currentSegmentation);
		}
		
		/// <summary>
		/// Starts the specified add new.
		/// </summary>
		/// <param name="addNew">The add new.</param>
		public override void  start(bool addNew){
			if (addNew){
				// A new segmentation starts without a fine-tuning result. Modifying an existing
				// one keeps it.
				fuzzySegmentation = null;
			}
			base.start(addNew);
		}
		
		/// <summary>
		/// Resets the fuzzy.
		/// </summary>
		public virtual void  resetFuzzy(){
			// With no current segmentation there is no stored result to drop and no seeds to
			// mirror, so nothing happens.
			if (currentSegmentation != null){
				currentSegmentation.remove(AdvancedBinarySegmentationTag);
				if (fuzzySegmentationControl != null){
					fuzzySegmentationControl.controller.standby();
					fuzzySegmentationControl.controller.start(false);
					fuzzySegmentationControl.resetSeeds();
					// Index 0 is the fine-tuning controller's inclusive manager, going by the
					// order that seedManagers returns.
					SegmentationController.SeedManager sm = fuzzySegmentationControl.getController().seedManagers()[0];
					// The inclusive seeds are copied into the fine-tuning controller one by one.
					// Exclusive seeds are not copied.
					java.util.Iterator it = inclusiveSeedManager().getSeedPointIterator();
					while (it.hasNext()){
						SeedPoint src = (SeedPoint) it.next();
						SeedPoint point = sm.getNewSeedPoint(src.getViewer());
						point.setPoint(src.getPoint());
						// The density is carried over only when both points are density based.
						// Otherwise the new point keeps the range set when it was created.
						if (point is DensityBasedSeedPoint && src is DensityBasedSeedPoint){
							((DensityBasedSeedPoint) point).setDensity(((DensityBasedSeedPoint) src).getDensity());
						}
						sm.addSeedPoint(point);
					}
				}
			}
		}
		
		/// <summary>
		/// Listens for changes of the current segmentation.
		/// </summary>
		public class SegmentationChangeListener : StateChangeListener{

			/// <summary>
			/// Occurred.
			/// </summary>
			/// <param name="sender">The sender.</param>
			/// <param name="e">The e.</param>
			public virtual void  occurred(System.Object sender, StateChangeEvent e){
				for (int i = 0; i < e.size(); i++){
					StateChange sc = e.get(i);
					{
						// Only a change to the inclusive seed attribute resets fine-tuning. Other
						// attribute changes, such as bridge thickness, are ignored.
						if (sc is AttributeStateChange){
							AttributeStateChange asc = (AttributeStateChange) sc;
							if (asc.tag() == this.owner.inclusiveSeedManager().seedTag()){
								this.owner.resetFuzzy();
							}
						}
					}
				}
			}
			/// <summary>
			/// Initializes a new instance of the <see cref="AdvancedSegmentationController.SegmentationChangeListener"/> class.
			/// </summary>
			/// <param name="owner">The owning controller.</param>
			public SegmentationChangeListener(AdvancedSegmentationController owner){
				this.owner = owner;
			}
			
			/// <summary>
			/// The owning controller.
			/// </summary>
			private AdvancedSegmentationController owner;
		}
	}
}
