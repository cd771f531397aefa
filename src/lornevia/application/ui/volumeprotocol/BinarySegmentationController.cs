namespace lornevia.application.ui.volumeprotocol{

		using System;
		using SeedPoint = lornevia.application.imaging.utilities.SeedPoint;
		using DensityBasedSeedPoint = lornevia.application.imaging.utilities.DensityBasedSeedPoint;
		using Viewer = lornevia.imaging.viewer.Viewer;
		using DataSet = lornevia.data.model.DataSet;
		using DataEntity = lornevia.data.model.DataEntity;

	/// <summary>
	/// The Class BinarySegmentationController.
	/// </summary>
	public partial class BinarySegmentationController : SegmentationController{
		/// <summary>
		/// The tag of the binary density range.
		/// </summary>
		private const int BinaryDensityRangeTag = 537350880;
		/// <summary>
		/// The tag of the inclusive binary seeds.
		/// </summary>
		private const int InBinarySeedTag = 537350882;
		/// <summary>
		/// The tag of the exclusive binary seeds.
		/// </summary>
		private const int OutBinarySeedTag = 537350883;
		/// <summary>
		/// The tag of the bridge thickness.
		/// </summary>
		private const int BridgeThicknessTag = 537350884;
		/// <summary>
		/// The tag of the binary segmentation parameters.
		/// </summary>
		private const int BinarySegmentationParamsTag = 1074221062;

		/// <summary>
		/// Segmentation type.
		/// </summary>
		/// <returns>The string.</returns>
		public override System.String segmentationType(){
			// This type string identifies the segmentation and must match what the processing side
			// expects.
			return "volume:BinaryRegionGrowClip";
		}
		/// <summary>
		/// Density range tag.
		/// </summary>
		/// <returns>The int.</returns>
		public override int densityRangeTag(){
			return BinaryDensityRangeTag;
		}
		
		/// <summary>
		/// The in seed manager.
		/// </summary>
		private SeedManager inSeedManager;
		
		/// <summary>
		/// The out seed manager.
		/// </summary>
		private SeedManager outSeedManager;
		
		/// <summary>
		/// Gets the inclusive seed manager.
		/// </summary>
		/// <returns>The inclusive seed manager.</returns>
		public virtual SegmentationController.SeedManager inclusiveSeedManager(){
			return inSeedManager;
		}
		/// <summary>
		/// Gets the exclusive seed manager.
		/// </summary>
		/// <returns>The exclusive seed manager.</returns>
		public virtual SegmentationController.SeedManager exclusiveSeedManager(){
			return outSeedManager;
		}
		/// <summary>
		/// Gets the seed managers.
		/// </summary>
		/// <returns>The inclusive and the exclusive seed manager.</returns>
		public override SegmentationController.SeedManager[] seedManagers(){
			// The order is fixed: inclusive first, then exclusive. Callers index into this array.
			return new SegmentationController.SeedManager[]{inclusiveSeedManager(), exclusiveSeedManager()};
		}

		/// <summary>
		/// The Class SeedManager.
		/// </summary>
		public class SeedManager : lornevia.application.ui.volumeprotocol.SegmentationController.SeedManager{
			
			
			/// <summary>
			/// Seeds the tag.
			/// </summary>
			/// <returns>The int.</returns>
			public override int seedTag(){
				return this.tag;
			}
			
			/// <summary>
			/// The seed tag.
			/// </summary>
			private readonly int tag;
			
			/// <summary>
			/// The marker image.
			/// </summary>
			private readonly System.String markerImage;
			
			/// <summary>
			/// The owning controller.
			/// </summary>
			private BinarySegmentationController owner;
			
			/// <summary>
			/// Initializes a new instance of the <see cref="SeedManager"/> class.
			/// </summary>
			/// <param name="owner">The owning controller.</param>
			/// <param name="seedTag">The seed tag.</param>
			/// <param name="markerImage">The marker image.</param>
			public SeedManager(BinarySegmentationController owner, int seedTag, System.String markerImage) : 
					base(owner){
				this.owner = owner;
				this.tag = seedTag;
				this.markerImage = markerImage;
			}
			
			/// <summary>
			/// Gets the new seed point.
			/// </summary>
			/// <param name="viewer">The viewer.</param>
			/// <returns>The seed point.</returns>
			public override SeedPoint getNewSeedPoint(Viewer viewer){
				// Each manager creates points with its own marker image, so inclusive and
				// exclusive seeds look different.
				DensityBasedSeedPoint sp = new DensityBasedSeedPoint(viewer, markerImage);

				// Set range
				int[] range = this.owner.getDensityRange();
				// With no density range available, the point keeps its default range.
				if (range != null){
					sp.setDensityRange(range[0], range[1]);
				}
				return sp;
			}
			
			/// <summary>
			/// Adds the seed point.
			/// </summary>
			/// <param name="point">The point.</param>
			public override void  addSeedPoint(SeedPoint point){
				// Every change to the seeds is written straight into the segmentation data, which
				// is what fires the attribute change that AdvancedSegmentationController listens
				// for.
				base.addSeedPoint(point);
				writeSeeds();
			}
			/// <summary>
			/// Updates the seed point.
			/// </summary>
			/// <param name="point">The point.</param>
			public override void  updateSeedPoint(SeedPoint point){
				base.updateSeedPoint(point);
				writeSeeds();
			}
			/// <summary>
			/// Removes the seed point.
			/// </summary>
			/// <param name="point">The point.</param>
			public override void  removeSeedPoint(SeedPoint point){
				base.removeSeedPoint(point);
				writeSeeds();
			}
			/// <summary>
			/// Clears the seed points.
			/// </summary>
			public override void  clearSeedPoints(){
				base.clearSeedPoints();
				writeSeeds();
			}
		}
		
		/// <summary>
		/// The default bridge thickness.
		/// </summary>
		private const double defaultBridgeThickness = 1.0;
		/// <summary>
		/// Initializes a new instance of the <see cref="BinarySegmentationController"/> class.
		/// </summary>
		/// <param name="widget">The widget.</param>
		public BinarySegmentationController(SegmentationControl widget) : 
				base(widget){
			// Each manager gets a distinct tag, so inclusive and exclusive seeds are stored apart
			// in the segmentation.
			inSeedManager = new SeedManager(this, InBinarySeedTag, "seedMarkerIn.png");
			outSeedManager = new SeedManager(this, OutBinarySeedTag, "seedMarkerOut.png");
		}
		
		/// <summary>
		/// Gets the default segmentation.
		/// </summary>
		/// <returns>The data set.</returns>
		public override DataSet getDefaultSegmentation(){
			// With no model this returns null. Otherwise it takes the first '#BinaryDefault'
			// element and reads the parameters stored under the tag.
			return getModel() == null?null:((DataSet)getModel().select(".//config:Element[config:name='#BinaryDefault']")[0]).getDataSetAt(BinarySegmentationParamsTag, 0, null);
		}

		/// <summary>
		/// Gets the bridge thickness.
		/// </summary>
		/// <returns>The bridge thickness.</returns>
		public virtual double getBridgeThickness(){
			// With no current segmentation, or no stored value, the result is 1.0 mm.
			double bridgeThickness = defaultBridgeThickness;
			if (currentSegmentation != null){
				bridgeThickness = currentSegmentation.getDoubleAt(BridgeThicknessTag, 0, bridgeThickness);
			}
			return bridgeThickness;
		}
		
		/// <summary>
		/// Sets the bridge thickness.
		/// </summary>
		/// <param name="val">The thickness.</param>
		public virtual void  setBridgeThickness(double val){
			// With no current segmentation the value is dropped silently, so slider moves made at
			// that point are lost.
			if (currentSegmentation != null){
				currentSegmentation.setAt(BridgeThicknessTag, 0, val);
			}
		}

		/// <summary>
		/// Starts the specified add new.
		/// </summary>
		/// <param name="addNew">The add new.</param>
		public override void  start(bool addNew){
			base.start(addNew);
			// Computation starts as soon as the base start has finished, on every start, whether
			// new or modified.
			startComputation();
		}
		
		/// <summary>
		/// Model template.
		/// </summary>
		/// <returns>The data set.</returns>
		public override DataSet modelTemplate(){
			return Model.template();
		}
		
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
		/// The Class InclusiveMPRSeeder.
		/// </summary>
		public class InclusiveMPRSeeder : lornevia.application.ui.volumeprotocol.SegmentationController.MPRSeeder{
			/// <summary>
			/// Looks up seed manager.
			/// </summary>
			/// <param name="segmentationControl">The segmentation control.</param>
			/// <returns>The seed manager.</returns>
			public override lornevia.application.imaging.utilities.SeedManager lookUpSeedManager(SegmentationControl segmentationControl){
				// the inclusive seed manager of the binary controller
				return ((BinarySegmentationController) segmentationControl.getController()).inclusiveSeedManager();
			}
		}
		
		/// <summary>
		/// The Class ExclusiveMPRSeeder.
		/// </summary>
		public class ExclusiveMPRSeeder : lornevia.application.ui.volumeprotocol.SegmentationController.MPRSeeder{
			/// <summary>
			/// Looks up seed manager.
			/// </summary>
			/// <param name="segmentationControl">The segmentation control.</param>
			/// <returns>The seed manager.</returns>
			public override lornevia.application.imaging.utilities.SeedManager lookUpSeedManager(SegmentationControl segmentationControl){
				// the exclusive seed manager of the binary controller
				return ((BinarySegmentationController) segmentationControl.getController()).exclusiveSeedManager();
			}
		}
	}
}
