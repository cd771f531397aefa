/*
 * Drives a fuzzy region-grow segmentation step. Its parameters are read from and written to the
 * current segmentation DataSet under integer tags, and fall back to constant defaults when no
 * segmentation is set or a tag is missing. A nested SeedManager tracks seed points and keeps the
 * widget's Next button enabled only while at least one density-based seed is valid. next()
 * switches to the selection view and starts the computation by writing 1 under the halt tag, and
 * setBusy registers error and finish listeners on the segmentation's event aspect. previous(),
 * finish(), cancel() and those listeners end the run.
 */
using System;
using System.Windows.Forms;
using lornevia.imaging.volume;
using lornevia.data.model;
using lornevia.application.imaging.utilities;
using FuzzyRegionGrowClippingEventInterface = lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface;

namespace lornevia.application.ui.volumeprotocol
{
public partial class FuzzySegmentationController : SegmentationController
{
    /// <summary>
    /// Sole seed manager, created in the constructor and handed out by seedManagers() and, through
    /// it, by MPRSeeder.
    /// </summary>
    private SeedManager seedManager;
    /// <summary>
    /// Scale between stored membership/size values and the percentages shown to the user: shown =
    /// floor(stored * -100 / 255 + 100 + 0.5), so stored 0 shows as 100 and stored 255 as 0; the
    /// setters apply the inverse.
    /// </summary>
    private const int segmentSizeAdd = 100;
    private const int segmentSizeMult = -100;
    private const int segmentSizeDiv = 255;
    private const int defaultMinimumMembership = 240;
    private const int defaultSolutionSize = 100;
    private const int defaultMaximumSize = 10;
    private const string defaultDistanceWeightType = "NONE";
    /// <summary>
    /// getEuclideanWeight returns this very static array, not a new one, whenever no valid
    /// three-element weight is stored.
    /// </summary>
    private static readonly double[] defaultEuclideanWeight = { 1.0, 1.0, 1.0 };
    private const double defaultPathLengthWeight = 0;
    /// <summary>
    /// Keys into the segmentation DataSet; each getter/setter pair below reads and writes index 0
    /// of one key, except the Euclidean weight and opacity map, which store whole arrays.
    /// </summary>
    private const int seedTagValue = 537350848;
    private const int maximumSizeTag = 537350849;
    private const int distanceWeightTypeTag = 537350850;
    private const int pathLengthWeightTag = 537350851;
    private const int euclideanWeightTag = 537350852;
    private const int densityRangeStartTag = 537350853;
    private const int minimumMembershipTag = 537350854;
    private const int solutionSizeTag = 537350855;
    private const int densityRangeDataTag = 537350858;
    private const int haltComputationTag = 537350859;
    private const int opacityMapTag = 537350860;
    private const int dataTag = 1074221062;
    /// <summary>
    /// Tracks whether listeners are registered; setBusy compares against it so listeners are added
    /// and removed once per run.
    /// </summary>
    private bool busy;
    private readonly FuzzyRegionGrowClippingEventInterface.ErrorListener fuzzyErrorListener;

    public readonly FuzzyRegionGrowClippingEventInterface.FinishListener fuzzyFinishListener;

    public override String segmentationType()
    {
        return "volume:FuzzyRegionGrowClip";
    }

    public override int densityRangeTag()
    {
        return densityRangeDataTag;
    }

    /// <summary>
    /// Builds a new one-element array on each call; MPRSeeder takes index 0 as this controller's
    /// manager.
    /// </summary>
    public override SegmentationController.SeedManager[] seedManagers()
    {
        SegmentationController.SeedManager[] seedManagers = new SegmentationController.SeedManager[1];
        seedManagers[0] = seedManager;
        return seedManagers;
    }

    public FuzzySegmentationController(FuzzySegmentationControl widget)
        : base(widget)
    {
        seedManager = new SeedManager(this);
        busy = false;
        fuzzyErrorListener = new SegmentationErrorListener(this);
        fuzzyFinishListener = new SegmentationFinishListener(this);
    }

    /// <summary>
    /// While the segment selection view is shown, range changes are ignored. Otherwise Next is
    /// turned off after the base update and switched back on if any seed of any manager reports
    /// itself valid.
    /// </summary>
    public override void updateDensityRange()
    {
        if (((FuzzySegmentationControl)widget).inSegmentSelection())
            return;
        base.updateDensityRange();
        ((FuzzySegmentationControl)widget).setNextEnabled(false);
        foreach (SeedManager seedManager in seedManagers())
        {
            java.util.Iterator iterator = seedManager.getSeedPointIterator();
            while (iterator.hasNext())
            {
                DensityBasedSeedPoint dbSP = (DensityBasedSeedPoint)iterator.next();
                if (dbSP.getValid())
                {
                    ((FuzzySegmentationControl)widget).setNextEnabled(true);
                }
            }
        }
    }

    /// <summary>
    /// Besides returning the base range, records its lower bound (element 0) under
    /// densityRangeStartTag; returns null when there is no range, and also when there is no current
    /// segmentation even if a range exists.
    /// </summary>
    public override int[] getDensityRange()
    {
        int[] densityRange = base.getDensityRange();
        if (densityRange == null)
            return null;
        if (currentSegmentation == null)
            return null;
        currentSegmentation.setAt(densityRangeStartTag, 0, densityRange[0]);
        return densityRange;
    }

    /// <summary>
    /// Takes the first config element named #FuzzyDefault from the model and returns the DataSet
    /// nested under dataTag; without a model the result is null.
    /// </summary>
    public override DataSet getDefaultSegmentation()
    {
        if (getModel() == null)
        {
            return null;
        }
        DataSet defaultsDataSet = (DataSet)getModel().select(".//config:Element[config:name='#FuzzyDefault'][1]")[0];
        return defaultsDataSet.getDataSetAt(dataTag, 0, null);
    }

    public virtual int getVolumePercent()
    {
        int volumePercent = defaultMaximumSize;
        if (currentSegmentation != null)
        {
            volumePercent = currentSegmentation.getIntAt(maximumSizeTag, 0, volumePercent);
        }
        return volumePercent;
    }

    /// <summary>
    /// Reads the value under minimumMembershipTag and maps it to a percentage; the default 240
    /// gives floor(-24000 / 255 + 100 + 0.5) = floor(6.38) = 6. The multiplication is done in
    /// integers before the float division.
    /// </summary>
    public virtual int getMaxSegmentSize()
    {
        int maxSegmentSize = defaultMinimumMembership;
        if (currentSegmentation != null)
        {
            maxSegmentSize = currentSegmentation.getIntAt(minimumMembershipTag, 0, maxSegmentSize);
        }
        return Convert.ToInt32(Math.Floor(maxSegmentSize * segmentSizeMult / (float)segmentSizeDiv + segmentSizeAdd + 0.5));
    }

    /// <summary>
    /// Same mapping as getMaxSegmentSize applied to solutionSizeTag; the default 100 gives
    /// floor(-39.22 + 100 + 0.5) = 61.
    /// </summary>
    public virtual int getSegmentSize()
    {
        int segmentSize = defaultSolutionSize;
        if (currentSegmentation != null)
        {
            segmentSize = currentSegmentation.getIntAt(solutionSizeTag, 0, segmentSize);
        }
        return Convert.ToInt32(Math.Floor(segmentSize * segmentSizeMult / (float)segmentSizeDiv + segmentSizeAdd + 0.5));
    }

    public virtual String getDistanceWeightType()
    {
        String distanceWeightType = defaultDistanceWeightType;
        if (currentSegmentation != null)
        {
            distanceWeightType = currentSegmentation.getStringAt(distanceWeightTypeTag, 0, distanceWeightType);
        }
        return distanceWeightType;
    }

    /// <summary>
    /// A stored weight is used only when the tag holds exactly three values, one per axis;
    /// otherwise the shared default array is returned.
    /// </summary>
    public virtual double[] getEuclideanWeight()
    {
        double[] euclideanWeight = defaultEuclideanWeight;
        if ((currentSegmentation != null) && currentSegmentation.contains(euclideanWeightTag) && (currentSegmentation.sizeOf(euclideanWeightTag) == 3))
        {
            euclideanWeight = (double[])currentSegmentation.get(euclideanWeightTag).toArray();
        }
        return euclideanWeight;
    }

    public virtual double getPathLengthWeight()
    {
        double pathLengthWeight = defaultPathLengthWeight;
        if (currentSegmentation != null)
        {
            pathLengthWeight = currentSegmentation.getDoubleAt(pathLengthWeightTag, 0, pathLengthWeight);
        }
        return pathLengthWeight;
    }

    public virtual void setVolumePercent(int val)
    {
        if (currentSegmentation != null)
        {
            currentSegmentation.setAt(maximumSizeTag, 0, val);
        }
    }

    /// <summary>
    /// Inverse of getMaxSegmentSize: shown 6 stores floor((6 - 100) * 255 / -100 + 0.5) =
    /// floor(240.2) = 240. Values are not clamped.
    /// </summary>
    public virtual void setMaxSegmentSize(int val)
    {
        if (currentSegmentation != null)
        {
            currentSegmentation.setAt(minimumMembershipTag, 0, Convert.ToInt32(Math.Floor(((val - segmentSizeAdd) * segmentSizeDiv / (float)segmentSizeMult) + 0.5)));
        }
    }

    public virtual void setSegmentSize(int val)
    {
        if (currentSegmentation != null)
        {
            currentSegmentation.setAt(solutionSizeTag, 0, Convert.ToInt32(Math.Floor(((val - segmentSizeAdd) * segmentSizeDiv / (float)segmentSizeMult) + 0.5)));
        }
    }

    public virtual void setDistanceWeightType(String type)
    {
        if (currentSegmentation != null)
        {
            currentSegmentation.setAt(distanceWeightTypeTag, 0, type);
        }
    }

    /// <summary>
    /// Stores the array as given with no length check; getEuclideanWeight ignores anything that is
    /// not of length three.
    /// </summary>
    public virtual void setEuclideanWeight(double[] weight)
    {
        if (currentSegmentation != null)
        {
            currentSegmentation.set(euclideanWeightTag, weight);
        }
    }

    public virtual void setPathLengthWeight(double weight)
    {
        if (currentSegmentation != null)
        {
            currentSegmentation.setAt(pathLengthWeightTag, 0, weight);
        }
    }

    /// <summary>
    /// The presence of the opacity map entry is the flag; its contents are not examined.
    /// </summary>
    public virtual bool isOpacityMapUsed()
    {
        bool opacityMapUsed = false;
        if (currentSegmentation != null)
        {
            opacityMapUsed = currentSegmentation.contains(opacityMapTag);
        }
        return (opacityMapUsed);
    }

    /// <summary>
    /// Turning on copies the current classification's opacity map into the segmentation; with no
    /// classification nothing is stored and any earlier map stays. Turning off removes the entry.
    /// </summary>
    public virtual void setOpacityMapUse(bool use)
    {
        if (currentSegmentation != null)
        {
            if (use)
            {
                DataSet classification = getClassification();
                if (classification != null)
                {
                    ClassificationProxy classificationProxy = new ClassificationProxy(classification);
                    double[] opacityMap = classificationProxy.getOpacityMap();
                    currentSegmentation.set(opacityMapTag, opacityMap);
                }
            }
            else
            {
                currentSegmentation.remove(opacityMapTag);
            }
        }
    }

    /// <summary>
    /// Writes 0 under the halt tag on the incoming segmentation before it becomes current, so it
    /// does not carry the 1 that startComputation writes.
    /// </summary>
    public override void setCurrentSegmentation(DataSet currentSegmentation)
    {
        if (currentSegmentation != null)
        {
            currentSegmentation.setAt(haltComputationTag, 0, 0);
        }
        base.setCurrentSegmentation(currentSegmentation);
    }

    /// <summary>
    /// Clears the busy state, unregistering listeners if they were registered, then writes 0 under
    /// the halt tag; when already idle only the 0 is rewritten.
    /// </summary>
    public virtual void haltComputation()
    {
        setBusy(false);
        if (currentSegmentation != null)
        {
            currentSegmentation.setAt(haltComputationTag, 0, 0);
        }
    }

    /// <summary>
    /// After the base start, writes 1 under the halt tag and registers listeners via setBusy; with
    /// no current segmentation only the base call happens.
    /// </summary>
    public override void startComputation()
    {
        base.startComputation();
        if (currentSegmentation != null)
        {
            currentSegmentation.setAt(haltComputationTag, 0, 1);
            setBusy(true);
        }
    }

    /// <summary>
    /// Returns early when the state is unchanged, so listeners are never registered twice. Both
    /// paths take the event interface from aspect index 1 of the current segmentation for
    /// volumeContext, so removal reaches the object used for registration only if the segmentation
    /// was not replaced while busy.
    /// </summary>
    private void setBusy(bool busy)
    {
        if (this.busy == busy)
            return;
        this.busy = busy;
        ((FuzzySegmentationControl)widget).setBusy(busy);
        if (busy)
        {
            FuzzyRegionGrowClippingEventInterface fuzzyEvents = (FuzzyRegionGrowClippingEventInterface)currentSegmentation.aspects(volumeContext).get(1);
            fuzzyEvents.addErrorListener(fuzzyErrorListener);
            fuzzyEvents.addFinishListener(fuzzyFinishListener);
        }
        else
        {
            FuzzyRegionGrowClippingEventInterface fuzzyEvents = (FuzzyRegionGrowClippingEventInterface)currentSegmentation.aspects(volumeContext).get(1);
            fuzzyEvents.removeErrorListener(fuzzyErrorListener);
            fuzzyEvents.removeFinishListener(fuzzyFinishListener);
        }
    }

    public override DataSet modelTemplate()
    {
        return Model.template();
    }

    public override void standby()
    {
        base.standby();
        ((FuzzySegmentationControl)widget).showSegmentSelectionGUI(false);
    }

    /// <summary>
    /// Every start ends idle, with the halt tag at 0 and no listeners registered.
    /// </summary>
    public override void start(bool addNew)
    {
        base.start(addNew);
        haltComputation();
    }

    /// <summary>
    /// Moves from seed placement to result selection; seeds cannot be edited while the computation
    /// runs.
    /// </summary>
    public virtual void next()
    {
        widget.showSegmentGUI(false);
        ((FuzzySegmentationControl)widget).showSegmentSelectionGUI(true);
        enableSeedInteractor(false);
        startComputation();
    }

    /// <summary>
    /// Reverses next(): restores seed editing and stops the computation.
    /// </summary>
    public virtual void previous()
    {
        ((FuzzySegmentationControl)widget).showSegmentSelectionGUI(false);
        ((FuzzySegmentationControl)widget).showSegmentGUI(true);
        enableSeedInteractor(true);
        haltComputation();
    }

    /// <summary>
    /// Halts before delegating, while the current segmentation is still the one setBusy registered
    /// listeners on.
    /// </summary>
    public override void finish()
    {
        ((FuzzySegmentationControl)widget).showSegmentSelectionGUI(false);
        haltComputation();
        base.finish();
    }

    public override void cancel()
    {
        ((FuzzySegmentationControl)widget).showSegmentSelectionGUI(false);
        haltComputation();
        base.cancel();
    }

        /// <summary>
        /// Seed manager whose edits also drive the widget's Next button.
        /// </summary>
        public class SeedManager : SegmentationController.SeedManager
        {
            private FuzzySegmentationController owner;

            override public int seedTag()
            {
                return seedTagValue;
            }

            /// <summary>
            /// Adding a valid seed enables Next; adding an invalid one leaves the button unchanged,
            /// since other seeds may already be valid.
            /// </summary>
            override public void addSeedPoint(SeedPoint point)
            {
                base.addSeedPoint(point);
                if (((DensityBasedSeedPoint)point).getValid())
                {
                    ((FuzzySegmentationControl)owner.widget).setNextEnabled(true);
                }
            }

            /// <summary>
            /// Rescans every seed after the update, since the changed point may have been the only
            /// valid one.
            /// </summary>
            override public void updateSeedPoint(SeedPoint point)
            {
                base.updateSeedPoint(point);
                bool enable = false;
                java.util.Iterator iterator = getSeedPointIterator();
                while (iterator.hasNext())
                {
                    DensityBasedSeedPoint seed = (DensityBasedSeedPoint)iterator.next();
                    if (seed.getValid())
                        enable = true;
                }
                ((FuzzySegmentationControl)owner.widget).setNextEnabled(enable);
            }

            /// <summary>
            /// Same full rescan as updateSeedPoint; removing the last valid seed disables Next.
            /// </summary>
            override public void removeSeedPoint(SeedPoint point)
            {
                base.removeSeedPoint(point);
                bool enable = false;
                java.util.Iterator iterator = getSeedPointIterator();
                while (iterator.hasNext())
                {
                    DensityBasedSeedPoint seed = (DensityBasedSeedPoint)iterator.next();
                    if (seed.getValid())
                        enable = true;
                }
                ((FuzzySegmentationControl)owner.widget).setNextEnabled(enable);
            }

            override public void clearSeedPoints()
            {
                base.clearSeedPoints();
                ((FuzzySegmentationControl)owner.widget).setNextEnabled(false);
            }

            public SeedManager(FuzzySegmentationController enclosingInstance)
                : base(enclosingInstance)
            {
                owner = enclosingInstance;
            }
        }

        public sealed partial class Model
        {
			/// <summary>
			/// A copy of the model template that connected models are completed from; its defaults
			/// are those of the infoset's empty data set.
			/// </summary>
			public static lornevia.data.model.DataSet template()
			{
				// Built from the infospace's null data set on the first call and kept for all
				// later calls; each call returns a new DataSet constructed from it.
				if (model == null)
					model = new lornevia.data.model.DataSet(lornevia.core.ContextBroker.infospace().nullDataSet);
				return new lornevia.data.model.DataSet(model);
			}

            private static DataSet model;

            public Model()
            {
            }
        }

    /// <summary>
    /// Resolves the seed manager for an MPR view; the cast requires the control's controller to be
    /// a FuzzySegmentationController.
    /// </summary>
    public class MPRSeeder : SegmentationController.MPRSeeder
    {
        public override lornevia.application.imaging.utilities.SeedManager lookUpSeedManager(SegmentationControl segmentationControl)
        {
            lornevia.application.imaging.utilities.SeedManager seedManager =
                ((FuzzySegmentationController)segmentationControl.getController()).seedManagers()[0];
            return seedManager;
        }
    }

        public class SegmentationErrorListener : FuzzyRegionGrowClippingEventInterface.ErrorListener
        {
            private FuzzySegmentationController enclosingInstance;

            public virtual void occurred(FuzzyRegionGrowClippingEventInterface source, FuzzyRegionGrowClippingEventInterface.ErrorDetail detail)
            {
                // Cancels first, which halts and unregisters this listener, then reports no valid
                // seeds, out of memory, or the detail text for any other error.
                enclosingInstance.cancel();
                if (detail.isNoValidSeeds())
                {
                    ((FuzzySegmentationControl)enclosingInstance.widget).noValidSeedsMessage();
                }
                else if (detail.isOutOfMemory())
                {
                    ((FuzzySegmentationControl)enclosingInstance.widget).outOfMemoryMessage();
                }
                else
                {
                    ((FuzzySegmentationControl)enclosingInstance.widget).genericErrorMessage(detail.ToString());
                }
            }

            public SegmentationErrorListener(FuzzySegmentationController enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
        }

        public class SegmentationFinishListener : FuzzyRegionGrowClippingEventInterface.FinishListener
        {
            private FuzzySegmentationController enclosingInstance;

            public virtual void occurred(FuzzyRegionGrowClippingEventInterface source)
            {
                // Completion only clears the busy state and unregisters listeners; the halt tag
                // keeps the 1 written by startComputation and the selection view stays open.
                enclosingInstance.setBusy(false);
            }

            public SegmentationFinishListener(FuzzySegmentationController enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
        }
    }
}
