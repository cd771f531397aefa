/*
 * Builds a chain of binary-volume stages that turns a series' slice stack into a thresholded mask,
 * passes it through an Erode stage and then a Dilate stage with box modifiers, and publishes the
 * result at full size in slot 2 and halved in slot 3. Three listeners keep the chain current.
 * Attribute changes re-read the density window and the interpolation mode, and series rescale
 * events rebuild the window. Disposal unlinks the stages and removes both slots in one batched
 * host update.
 */
using System;

using lornevia;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;

namespace lornevia.imaging.volume
{
	public class ThresholdClip : Clip
	{
		/// <summary>
		/// Guards dispose so the teardown runs once; a second call does nothing.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Edge length of the box modifiers; createBox turns 8 into extents from -4 to 5 on each
		/// axis.
		/// </summary>
		private const int defaultDilationMagnitude = 8;
		private const int defaultErosionMagnitude = 8;
		/// <summary>
		/// Used when the interpolation attribute is absent, and also one of the two spellings
		/// matched for nearest-neighbour.
		/// </summary>
		private const string defaultInterpolation = "NEAREST_NEIGHBOR";
		/// <summary>
		/// Half-size copy of bvQuality, published in slot 3.
		/// </summary>
		private BinaryVolume bvAgility;
		/// <summary>
		/// Full-resolution mask after the Erode and Dilate stages, published in slot 2 and the
		/// source of bvAgility.
		/// </summary>
		private BinaryVolume bvQuality;
        private Threshold3 thresholder;
		/// <summary>
		/// Holds the density profile built by DensityRangeListener, which the thresholder reads
		/// through setPixelValueTransformer.
		/// </summary>
		private PixelValueTransformer thresholdLevel;
		private BinaryVolume erosionVolume;
		private BinaryVolume eroder; 
		private BinaryVolume dilationVolume;
		/// <summary>
		/// Created first in the constructor because it calls two of them directly before any event
		/// arrives, and initializeDispatcher registers all three.
		/// </summary>
		private readonly StateChangeListener updateDensityRange;
		private readonly StateChangeListener updateInterpolation;
		private readonly StateChangeListener updatePixelRescale;

		/// <summary>
		/// Stages are built in dependency order (thresholder, erosion box, eroder, dilation box,
		/// bvQuality, bvAgility), so each setSource receives a stage that already exists.
		/// </summary>
		public ThresholdClip(Clipping clipping) : base(clipping)
		{
			updateDensityRange = new DensityRangeListener(this);
			updateInterpolation = new InterpolationListener(this);
			updatePixelRescale = new PixelRescaleListener(this);
			thresholdLevel = PixelValueTransformer.newInstance(connection());
			thresholder = Threshold3.newInstance(connection());
			thresholder.setPixelValueTransformer(thresholdLevel);
			// A clipping without a series gets a null slice stack, and newSeries supplies one
			// later.
			thresholder.setSliceStack(this.clipping().series() == null ? null : this.clipping().series().stack());
			
			erosionVolume = BinaryVolume.newInstance(connection());
			erosionVolume.setIncrementalMode(BinaryVolume.Mode.Static);
			erosionVolume.setOperation(BinaryVolume.OperationType.Complement);
			erosionVolume.setBoundingBox(this.createBox(defaultErosionMagnitude));
			
			eroder = BinaryVolume.newInstance(connection());
			eroder.setOperation(BinaryVolume.OperationType.Erode);
			eroder.setIncrementalMode(BinaryVolume.Mode.Modify);
			eroder.setSource(thresholder);
			eroder.setModifier(erosionVolume);
			
			dilationVolume = BinaryVolume.newInstance(connection());
			dilationVolume.setIncrementalMode(BinaryVolume.Mode.Static);
			dilationVolume.setOperation(BinaryVolume.OperationType.Complement);
			dilationVolume.setBoundingBox(this.createBox(defaultDilationMagnitude));
			
			bvQuality = BinaryVolume.newInstance(connection());
			bvQuality.setOperation(BinaryVolume.OperationType.Dilate);
			bvQuality.setIncrementalMode(BinaryVolume.Mode.Modify);
			bvQuality.setSource(eroder);
			bvQuality.setModifier(dilationVolume);
			
			bvAgility = BinaryVolume.newInstance(connection());
			bvAgility.setOperation(BinaryVolume.OperationType.Copy);
			bvAgility.setIncrementalMode(BinaryVolume.Mode.Static);
			bvAgility.setFactor(BinaryVolume.Shrink.ByHalf);
			bvAgility.setSource(bvQuality);
			
			// Running both listeners by hand makes the threshold window and the interpolation
			// match the current attributes before any change event fires.
			updateDensityRange.occurred(null, null);
			updateInterpolation.occurred(null, null);

			// Both slot assignments share one begin/end update pair so the host sees a single
			// change, and the finally block keeps the pair balanced if set throws.
			host().beginUpdate();
			try
			{
				set(2, bvQuality);
				set(3, bvAgility);
			}
			finally
			{
				host().endUpdate();
			}

			sync();
		}
		
		public override void dispose()
		{
			// The flag is set before any teardown, so a reentrant call during base.dispose or slot
			// removal returns at once.
			if (!this.disposed)
			{
				this.disposed = true;
				base.dispose();
				// Clearing the dispatcher first stops the listeners from reaching stages that are
				// about to be nulled.
				dispatcher().clear();
				this.thresholdLevel = null;
				this.thresholder.setSliceStack(null);
				this.thresholder.setPixelValueTransformer(null);
				this.thresholder = null;
                this.erosionVolume = null;
				// The source and modifier of each stage are cleared before its reference is
				// dropped, which cuts the links between stages.
				this.eroder.setSource(null);
				this.eroder.setModifier(null);
				this.eroder = null;
				this.bvAgility.setSource(null);
				this.bvAgility.setModifier(null);
				this.bvAgility = null;
				this.bvQuality.setSource(null);
				this.bvQuality.setModifier(null);
				this.bvQuality = null;
				// Slots are removed inside one batched update, the same way the constructor set
				// them.
				host().beginUpdate();
				try
				{
					remove(2);
					remove(3);
				}
				finally
				{
					host().endUpdate();
				}
			}
		}

		/// <summary>
		/// Creates the dispatcher only once. The two clip attributes go to their own listeners,
		/// while series events 6, 7 and 8 all go to the rescale listener.
		/// </summary>
		public override void initializeDispatcher()
		{
			if (eventDispatcher == null)
			{
				eventDispatcher = new Dispatcher(factory());
				eventDispatcher.addListener("volume:ThresholdClip", 537350864, updateDensityRange);
				eventDispatcher.addListener("volume:ThresholdClip", 537350865, updateInterpolation);
				eventDispatcher.addListener("volume:Series", 6, updatePixelRescale);
				eventDispatcher.addListener("volume:Series", 7, updatePixelRescale);
				eventDispatcher.addListener("volume:Series", 8, updatePixelRescale);
			}
		}

		/// <summary>
		/// Rebuilds the density window from the new series' rescale, then points the thresholder at
		/// that series' slice stack, or at null when there is none.
		/// </summary>
		public virtual void newSeries()
		{
			updateDensityRange.occurred(null, null);
			thresholder.setSliceStack(clipping().series() == null ? null : clipping().series().stack());
		}

		/// <summary>
		/// Integer division happens before the cast, so size 8 gives -4 to 5 and size 7 gives -3 to
		/// 4 on each axis; the upper bound is always the half plus one.
		/// </summary>
		private Extents createBox(int size)
		{
			return new Extents(new Vector((double)(-size / 2), (double)(-size / 2), (double)(-size / 2)), new Vector((double)(size / 2 + 1), (double)(size / 2 + 1), (double)(size / 2 + 1)));
		}

		public class DensityRangeListener : StateChangeListener
		{
			private ThresholdClip owner;

			public DensityRangeListener(ThresholdClip owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Does nothing without a series, so the previous profile stays in place.
			/// </summary>
			public virtual void occurred(Object source, StateChangeEvent e)
			{
                if (owner.clipping().series() != null)
                {
                    DataAttribute attribute = owner.host().get(537350864);
                    PixelRescale rescale = owner.clipping().series().pixelRescale();
                    int[] range = null;
                    if (attribute != null)
                    {
                        // The attribute must hold an int array; any other array type makes this
                        // cast throw.
                        range = (int[])(object)attribute.toArray();
                    }
                    // A missing attribute, or one without exactly two entries, falls back to the
                    // series' full stored range converted to modality units.
                    if (range == null || range.Length != 2)
                    {
                        int min = rescale.modalityFromStored(rescale.minStoredValue());
                        int max = rescale.modalityFromStored(rescale.maxStoredValue());
                        int[] vals = new int[2];
                        vals[0] = min;
                        vals[1] = max;
                        range = vals;
                    }
                    // Builds a two-point ramp that is zero outside. Its points are the window ends
                    // converted back to stored values and multiplied by the rescale scale, each
                    // with weight 1.
                    Profile profile = new Profile(Profile.ShapePolicy.Ramp, Profile.BoundaryPolicy.Zero, 2);
                    profile.append(rescale.storedFromModality(range[0]) * rescale.scale(), 1F);
                    profile.append(rescale.storedFromModality(range[1]) * rescale.scale(), 1F);
                    owner.thresholdLevel.set(profile);
                }
			}
		}
		
		public class InterpolationListener : StateChangeListener
		{
			private ThresholdClip owner;

			public InterpolationListener(ThresholdClip owner)
			{
				this.owner = owner;
			}

			public virtual void occurred(Object source, StateChangeEvent e)
			{
				// Upper-casing makes the match case-insensitive, and the default applies when the
				// attribute is missing.
				String interp = owner.host().getStringAt(537350865, 0, defaultInterpolation).ToUpper();
				// Any value other than CUBIC or the two nearest-neighbour spellings leaves the
				// current policy unchanged.
				if (interp.Equals("CUBIC"))
				{
					owner.thresholder.setInterpolationPolicy(Threshold3.InterpolationPolicy.Cubic);
				}
				else if (interp.Equals(defaultInterpolation) || interp.Equals("NEAREST_NEIGHBOUR"))
				{
					owner.thresholder.setInterpolationPolicy(Threshold3.InterpolationPolicy.NearestNeighbour);
				}
			}
		}


		public class PixelRescaleListener : StateChangeListener
		{
			private ThresholdClip owner;

			public PixelRescaleListener(ThresholdClip owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// A rescale change alters the modality-to-stored conversion, so the density profile is
			/// rebuilt exactly as for an attribute change.
			/// </summary>
			public virtual void occurred(Object source, StateChangeEvent e)
			{
				owner.updateDensityRange.occurred(source, e);
			}
		}
	}
}
