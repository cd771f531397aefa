using System;
using System.Collections.Generic;
using lornevia.data.model;
using lornevia.core;
using lornevia.util;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;

namespace lornevia.imaging.volume {

/** 
 * @ingroup lorneviavolumerenderer 
 * @brief This class uses a static dataset context to store and provide shared information
 * for the volume measurements.
 */

public partial class VolumeMeasurerUtility : Context {

    /**
     * @brief Provides integer constant to lookup volume context specific meta-data
     */

    public sealed class ContextTag {
        /// <summary>
        /// Key under which the sorted raster array is cached in a series' aspects for the
        /// "#VolumeMeasurerUtilityContext" context.
        /// </summary>
        public const int rasters = 0;  /*< used to label rasters arrays saved inside the context */
        /// <summary>
        /// Key of the boxed Boolean stale flag. When it is missing, the series is treated as stale,
        /// and the listeners re-measure only when it turns true.
        /// </summary>
        public const int stale = 1;    /*< used to label stale flag saved inside the context */
    }

    /**
     * @brief Contains the context's aspect factory
     */
    private static ContextAspectFactory volumeContext =
      (ContextAspectFactory)ContextBroker.bindToObject ("#VolumeContext");

    /**
     * @brief Compares to rasters according to their position state
     */

    private sealed class SliceComparator : IComparer<Raster> {
        /// <summary>
        /// Orders rasters by ascending distance(), so index 0 is the slice with the smallest signed
        /// distance. Equal distances compare as 0, and their relative order after sorting is not
        /// fixed.
        /// </summary>
        public int Compare (Raster o1, Raster o2) {
            double d1 = distance (o1);
            double d2 = distance (o2);

            return d1 == d2 ? 0 :
              d1 < d2 ? -1 : 1;
        }
    }

    /**
     * @brief It collects the density range (DRC) of a volume converted into pixel values.
     * @return double an array of doubles containing doubles for the DRC's start and stop densities,
     * <b>null</b> if no volume is given
     * @param volume
     */

    private static double[] drc (DataSet volume) {
        if (volume == null)
            return null;
        if (!volume.name ().Equals ("volume:Volume")) {
            throw new InvalidOperationException ("DataSet is not a volume");
        }

        // Uses the volume's own density range attribute when it is present, otherwise the
        // renderer's default for this context. The result is written into a two-element array, so
        // a range with more than two entries would overflow it.
        int[] drc =
          !volume.contains (tagDRC) ?
          (int[]) Renderer3D.defaultValue (volume, tagDRC, volumeContext) :
          (int[]) volume.get (tagDRC).toArray ();

        double[] range = new double[2];
        for (int c = 0; c < drc.Length; c++)
        {
            // Converts each density into the pixel value domain of the series' modality, which is
            // the domain the histogram bins use.
            range[c] =
              ModalityTransform.toPixelValue (
                Renderer3D.modalityGLFromSeries (Renderer3D.series (volume)), drc[c]);
        }
        return range;
    }

    /**
     * @brief It returns the {@link Stack} of this {@link DataSet} series.
     * @param series
     * @return the series {@link Stack}
     */

    public static Stack sliceStack (DataSet series) {
        if (series == null)
            return null;
        if (!series.name ().Equals ("volume:Series")) {
            throw new ArgumentException ("DataSet is not a series");
        }
        // The series must bind to a Measurable3D in the measurable volume context, otherwise it
        // cannot be measured and this throws.
        ContextAspectFactory context =
          (ContextAspectFactory)ContextBroker.bindToObject("#MeasurableVolumeContext");
        Measurable3D series3D = (Measurable3D)context.bind(series);
        if (series3D == null) {
            throw new InvalidOperationException ("Series cannot be measured");
        }
        return (Stack)series3D.getStack();
    }

    /**
     * @brief It collects the distance between a {@link Raster} and the viewer's world origin
     * @param raster
     * @return distance between the raster <b>raster</b> and viewer's world origin
     */

    public static double distance (Raster raster) {
        Vector [] frame = raster.getFrame ();
        // Scalar triple product (frame[1] x frame[2]) . frame[0]. It is the origin projected onto
        // the plane normal, scaled by the axes' lengths. Its sign depends on the frame's
        // handedness, so it is a signed position and not a length.
        return frame [1].vectorproduct (frame [2]).scalarproduct (frame [0]);
    }

    /**
     * @brief Returns a raster array sorted according to its position from viewer's world origin
     * @param series
     * @return a sorted raster array
     */

    private static Raster[] sortRasters (DataSet series) {
        if (series == null)
            return null;
        Stack rasterStack = sliceStack (series);
        if (rasterStack == null)
            return null;
        Raster [] inputs = rasterStack.getInputs ();
        if (inputs == null)
            return null;

        // Sorts the array returned by the stack in place.
        Array.Sort (inputs, new SliceComparator ());
        
        return inputs;
    }

    /**
     * @brief Sorted returns a raster array sorted according to its position from viewer's world origin
     * @param series
     * @return a raster array sorted according to its position from viewer's world origin.
     */

    private static Raster[] sortedRasters (DataSet series) {
        // The context is bound before the null check, so a null series still performs this lookup.
        Context context = (Context) ContextBroker.bindToObject ("#VolumeMeasurerUtilityContext");

        if (series == null)
            return null;
        if (!series.name ().Equals ("volume:Series")) {
            throw new InvalidOperationException ("DataSet is not a series");
        }
        DataSet.ContextAspects aspect = series.aspects (context);
        // A missing flag counts as stale, so the first call for a series always sorts and caches.
        bool stale = true;
        if (aspect.contains (VolumeMeasurerUtility.ContextTag.stale)) {
            stale = ((java.lang.Boolean) aspect.get (VolumeMeasurerUtility.ContextTag.stale)).booleanValue ();
        }
        // A flag saying "not stale" without a cached array is an inconsistent aspect state, and it
        // is reported rather than re-sorted.
        if (!stale) {
            if (!aspect.contains (VolumeMeasurerUtility.ContextTag.rasters)) {
                throw new InvalidOperationException ("ContextTag.rasters tag is empty");
            }
            return (Raster[]) aspect.get (VolumeMeasurerUtility.ContextTag.rasters);
        }
        // Sorting runs before the update bracket, so a failure while sorting leaves the aspects
        // untouched.
        Raster[] sortedRasters = sortRasters (series);
        // The two aspect writes are bracketed by beginUpdate/endUpdate, and finally guarantees
        // endUpdate even when a write throws. The array is stored before the flag is cleared, so
        // "not stale" is never set without rasters.
        series.beginUpdate ();
        try {
            aspect.set (VolumeMeasurerUtility.ContextTag.rasters, sortedRasters);
            aspect.set (VolumeMeasurerUtility.ContextTag.stale, new java.lang.Boolean (false));
        }
        finally {
            series.endUpdate ();
        }
        return sortedRasters;
    }

    /**
     * @brief It calculates the minimum gap between any two neighbouring slices in 3D space
     * @param series
     * @return minimum gap between any two neighbouring slices found in the slice stack
     */

    private static double sliceGap (DataSet series) {
        if (series == null)
            return 1;
        if (!series.name ().Equals ("volume:Series")) {
            throw new ArgumentException ("DataSet is not a series");
        }
        Raster[] rasters = sortedRasters (series);
        // With zero or one slice there is no gap to measure, and 1 is used as a neutral slice
        // thickness.
        if (rasters == null || rasters.Length <= 1) {
            return 1;
        }
        double first = distance (rasters [0]);
        double second = distance (rasters [1]);
        // The first gap seeds the minimum. Because the rasters are sorted ascending it cannot be
        // negative, so a negative value means the cached order no longer matches the frames.
        double minGap = second - first;
        if (minGap < 0.0) {
            throw new ArgumentException ("Slice Stack is not sorted correctly - the minimal gap between slices is negative. Measurement is disabled.");
        }
        double prev = first;
        // Starting at 1 with prev = first re-examines the first gap once, which leaves the minimum
        // unchanged. Later gaps use Math.Abs, so only the first pair is checked for order.
        for (int r = 1; r < rasters.Length; r++) {
            double now = distance (rasters [r]);
            double gap = Math.Abs (now - prev);
            if (minGap > gap) {
                minGap = gap;
            }
            prev = now;
        }
        return minGap;
    }

    /**
     * @brief checks whether the raster slices of this {@link DataSet} series are equally spaced.
     * @param series
     * @return <b>true</b> if the raster slices are equally spaced, <b>false</b> otherwise
     */

    private static bool hasEqualSpacedSlices (DataSet series) {
        // A null series or a stack of fewer than two slices counts as equally spaced, so callers
        // keep using the original stack.
        if (series == null)
            return true;
        if (!series.name ().Equals ("volume:Series")) {
            throw new ArgumentException ("DataSet is not a series");
        }
        Raster[] rasters = sortedRasters (series);
        if (rasters == null || rasters.Length <= 1) {
            return true;
        }
        // The first gap is the reference spacing. Each later gap must match it within
        // MINIMUM_SPACING_VARIANCE.
        double first = distance (rasters [1]) - distance (rasters [0]);
        if (first < 0.0) {
            throw new ArgumentException ("Slice Stack is not sorted correctly - the minimal gap between slices is negative. Measurement is disabled.");
        }
        for (int r = 1; r < rasters.Length - 1; r++) {
            double current = Math.Abs (distance (rasters [r + 1]) - distance (rasters [r]));
            if (Math.Abs (first - current) > MINIMUM_SPACING_VARIANCE)
                return false;
        }
        return true;
    }

    /**
     * @brief It creates an interpolated transform slice stack for the original slice stack
     * @param series
     * @return an interpolated slice stack
     */

    public static Stack interpolatedSliceStack (DataSet series) {
        if (series == null)
            return null;
        if (!series.name ().Equals ("volume:Series")) {
            throw new ArgumentException ("DataSet is not a series");
        }
        Raster[] rasters = sortedRasters (series);
        // If sorting yields nothing, no stack is produced. Equally spaced input reuses the
        // original stack without resampling.
        if (rasters == null)
            return null;
        else if (hasEqualSpacedSlices (series))
            return sliceStack (series);
        else {
            double delta = sliceGap (series);
            // A minimum gap at or below the tolerance would make the slice count below divide by
            // (near) zero, so measurement is abandoned with a null stack.
            if (delta <= MINIMUM_SPACING_VARIANCE) {
                Measurer3D.logger.error ("The minimal gap between slices in the Slice Stack is zero. Measurement is disabled.");
                return null;
            }
            Vector first = rasters [0].getFrame () [0];
            double shortLength = distance (rasters [0]), longLength = distance (rasters [rasters.Length - 1]);
            // Number of resampled slices covering the span at spacing delta, truncated toward
            // zero. For example, distances 0 to 10 with delta 2.5 give 10 / 2.5 + 1 = 5 slices at
            // 0, 2.5, 5, 7.5 and 10.
            int currentPosition = 0, nRasters = (int)((longLength - shortLength) / delta + 1);
            // The toolkit connection comes from the static volume context, which must already hold
            // "#Toolkit".
            ImagingConnection imagingConnection = (ImagingConnection)volumeContext.get ("#Toolkit");
            Stack stack = Stack.newInstance (imagingConnection);
            // For each target position shortLength + rIndex * delta, the nearest source raster is
            // tracked in currentPosition. That index only moves forward, because targets increase
            // along the sorted order.
            for (int rIndex = 0; rIndex < nRasters; rIndex++) {
                double gap = Math.Abs (distance (rasters [currentPosition]) - shortLength - rIndex * delta);
                // Moves to the first later raster that is closer than the current one, then stops
                // scanning. The index advances by at most the first improving raster per target.
                for (int r = currentPosition + 1; r < rasters.Length; r++) {
                    double next = Math.Abs (distance (rasters [r]) - shortLength - rIndex * delta);
                    if (next < gap) {
                        currentPosition = r;
                        gap = next;
                        break;
                    }
                }
                Raster result = null;
                // An exact hit reuses the source raster's frame unchanged. Any other offset gets a
                // shifted origin.
                if (gap == 0) {
                    result = Raster.newInstance (imagingConnection);
                    // Every resampled slice takes its pixel input from the chosen source raster.
                    // Only the frame differs between an exact hit and a shifted slice.
                    result.setInput (rasters [currentPosition]);

                    Vector[] frame = (Vector[]) rasters[currentPosition].getFrame ().Clone ();
                    result.setFrame(frame[0], frame[1], frame[2]);
                }
                else
                {
                    result = Raster.newInstance (imagingConnection);
                    result.setInput (rasters [currentPosition]);
                    
                    Vector[] frame = (Vector[]) rasters[currentPosition].getFrame ().Clone ();

                    Vector origin = frame[0], normal = frame[1], up = frame[2];
                    
                    // The origin becomes the first raster's origin moved rIndex * delta along the
                    // slice normal (normal x up, the axis distance measures on). For example,
                    // rIndex 2 with delta 2.5 moves it 5 along that axis. The normal and up vectors
                    // are kept from the source raster.
                    Vector step = normal.vectorproduct (up).scale (rIndex * delta);
                    origin.set (0, step.x() + first.x());
                    origin.set (1, step.y() + first.y());
                    origin.set (2, step.z() + first.z());

                    result.setFrame(origin, normal, up);
                }
                // Slices are appended in ascending target order, so the returned stack is sorted
                // like the input.
                stack.addInput (result);
            }
            return stack;
        }
    }

    /**
     * @brief It returns x, y and z sizes of a pixel of {@link DataSet} series in 3D space
     * @param series
     * @return an array of size three containing the information for x, y and z directions.
     */

    private static double[] pixelSize (DataSet series) {
        // A null series is passed on to StackTransform.stackPixelSize. Only a non-null dataset of
        // the wrong kind is rejected.
        if (series != null && !series.name ().Equals ("volume:Series")) {
            throw new InvalidOperationException ("DataSet is not a series");
        }
        return StackTransform.stackPixelSize (series, volumeContext);
    }

    /**
     * @brief It converts voxels to mm<sup>3</sup> using the information of series {@link DataSet}
     * @param series provides the information for x, y and z directions
     * @param voxels represents the voxel count
     * @return the voxel count converted into mm<sup>3</sup>
     */

    public static double voxelsToMMCubed (DataSet series, double voxels) {
        // Without a series, no spacing is known and the count is returned unchanged as its own
        // volume.
        if (series == null)
            return voxels;
        double[] size = pixelSize (series);
        // The minimum slice gap serves as the slice thickness, so unevenly spaced stacks are sized
        // by their tightest spacing.
        double gap = sliceGap (series);

        return voxels * size[0] * size[1] * gap * size[0];
    }

    /**
     * @brief It converts mm<sup>3</sup> to voxel using the information of series {@link DataSet}
     * @param series provides the information for x, y and z directions
     * @param mm<sup>3</sup> represents the volume in <b>mm<sup>3</sup></b>
     * @return mm<sup>3</sup> converted into voxels
     */

    public static double mmCubedToVoxels (DataSet series, double mmCubed) {
        // Without a series, the value passes through unchanged, mirroring voxelsToMMCubed.
        if (series == null)
            return mmCubed;
        double[] size = pixelSize (series);
        double gap = sliceGap (series);
        // The inverse of voxelsToMMCubed, using the same pixel sizes and gap, so a round trip
        // returns the input. A zero pixel size or gap yields infinity or NaN.
        return mmCubed / (size [0] * size [1] * gap * size [0]);
    }

    /**
     * @class VolumeMeasurerUtility.Reply
     * @brief Provides required information to build the reports.
     * The Reply class provides an encapsulation of pixel statics and result location information
     * for a measurement resulting from a 3D query
     * @see Procedure.Measurer3D
     */

    public sealed class Reply {
        /**
         * @class VolumeMeasurerUtility.Reply.Statistics
         * @brief provides the measurement resulting from the volume measurement
         */

        public sealed class Statistics {
            private DataSet shape;
            /// <summary>
            /// In TissueVolumeMeasurer this is an opacity-weighted sum, so it can be fractional.
            /// </summary>
            private double count;       // count originated from the number of voxels provided by pixel statistics
            /// <summary>
            /// Only TissueVolumeMeasurer sets this: the part of the count contributed at opacities
            /// strictly between 0 and 1. Otherwise it stays 0.
            /// </summary>
            private double countError;  // count calculated in a slightly different way.
            private double mean;
            private double standardDeviation;
            private bool interpolated = false;
            private bool equalSpaced = false;

            /**
             * @brief Default constructor - construct an empty statistics reply
             * */

            public Statistics () {
            }

            /**
             * @brief Constructs a statistics reply
             * @param reply a statistics reply produced by pixel statistics
             * @param shape the shape analyzed to provide this reply.
             */
            public Statistics (lornevia.toolkit.imaging.Measure3.Reply.StatisticsReply reply, DataSet shape) {
                if (reply != null) {
                    // A null reply leaves count, mean and deviation at 0 and only records the
                    // shape.
                    count = reply.getValue (lornevia.toolkit.imaging.Measure3.PixelStatistics.Count);
                    mean = reply.getValue (lornevia.toolkit.imaging.Measure3.PixelStatistics.Mean);
                    standardDeviation = reply.getValue (lornevia.toolkit.imaging.Measure3.PixelStatistics.StandardDeviation);
                }
                this.shape = shape;
            }

            /**
             * @brief Returns the shape analyzed to provide this reply
             * @return shape analyzed to provide this reply
             */

            public DataSet getShape () {
                return shape;
            }

            /**
             * @brief Returns true if the measurement is interpolated slice stack
             * @return true if the measurement is interpolated slice stack
             */

            public bool getInterpolated () {
                return interpolated;
            }

            /**
             * @brief Returns true if the measurement has equal size slices
             * @return true if the measurement has equal size slices.
             */

            public bool getEqualSpaced () {
                return equalSpaced;
            }

            /**
             * @brief Returns the voxels in the 3D volume
             * @return the voxel count
             */

            public double getCount () {
                return count;
            }

            /**
             * @brief Returns the voxel count in the special case where partially-covered voxel count is useful for volume calculation. (e.g., partial voxel ~ 0.5 in opacity ~ totalCountError)
             * @return voxelCount including partially covered voxels
             */

            public double getCountError () {
                return countError;
            }

            /**
             * @brief Returns the mean density in the 3D volume
             * @return the mean density of the volume
             */

            public double getMean () {
                return mean;
            }

            /**
             * @brief Returns the standard deviation in the 3D volume
             * @return the Standard deviation of the 3D volume's density
             */

            public double getStandardDeviation () {
                return standardDeviation;
            }

            /**
             * @brief Sets the shape that we need to measure
             * @param shape the shape to be measured
             */

            public void setShape (DataSet shape) {
                this.shape = shape;
            }

            /**
             * @brief Determines whether a measurement will take place on interpolated slice stack
             * @param interpolated a flag determining whether the measured slice stack is interpolated or not
             */

            public void setInterpolated (bool interpolated) {
                this.interpolated = interpolated;
            }

            /**
             * @brief Determines whether a measurement will take place on equal spaced slice stack or not
             * @param equalSpaced
             */

            public void setEqualSpaced (bool equalSpaced) {
                this.equalSpaced = equalSpaced;
            }

            /**
             * @brief Sets the total count of the measured 3D volume
             * @param count
             */

            public void setCount (double count) {
                this.count = count;
            }

            /**
             * @brief Sets the partial total count of the measured 3D volume considering the partial relevance of each voxel
             * @param countError
             */

            public void setCountError (double countError) {
                this.countError = countError;
            }

            /**
             * @brief Sets the mean of the measured 3D volume
             * @param mean
             */

            public void setMean (double mean) {
                this.mean = mean;
            }

            /**
             * @brief Sets the stansard deviation of 3D volume's densities
             * @param standardDeviation
             */

            public void setStandardDeviation (double standardDeviation) {
                this.standardDeviation = standardDeviation;
            }

            /**
             * @brief It compares this {@link Statistics} with another statistics.
             * @param other {@link Statistics}
             * @return <b>true</b> if they are equal otherwise <b>false</b>
             */

            public override bool Equals (Object other) {
                Statistics stats = (Statistics)other;
                // Shapes are compared by reference. Doubles are compared exactly, so statistics
                // recomputed with any rounding difference are not equal.
                bool result = shape == stats.getShape () &&
                    this.interpolated == stats.getInterpolated () &&
                  count == stats.getCount () &&
                  countError == stats.getCountError () &&
                  standardDeviation == stats.getStandardDeviation () &&
                  mean == stats.getMean () &&
                  equalSpaced == stats.getEqualSpaced ();
                return result;
            }
        }
    }

    /**
     * @class VolumeMeasurer
     * @brief Base class for classes wanting to measure over 3D volume of a voxel dataset
     * 
     */

    public class VolumeMeasurer {

        /**
        * @class VolumeMeasurer.ChangeListener
        * @brief Listens to measurement changes of a {@link VolumeMeasurer}. 
        */

        public interface ChangeListener : java.util.EventListener {

            // <summary>
            // It is called with the change in the measurer.  If the
            // measurement parameter is null, it indicates that there was an error
            // in accumulating the measurements, and the objects listening should
            // try to determine what the problem is.  This is intended to be used
            // when showing information on a view in the GUI, where updated information
            // should be written
            // </summary>
            // <param name="source">the source that raised the change</param>
            // <param name="measurement">a map of the measurements occurring as a result of the evaluation</param>

            void occurred (VolumeMeasurer source, Reply.Statistics[] measurement);
        }

        /**
         * @class VolumeMeasurer.QueryToken
         * @brief Contains information for a volume query
         * 
         */

        public class QueryToken {
            /**
             * measurer that will create this query 
             */
            public VolumeMeasurer sourceMeasurer;
            /**
             * the volume or series for which the computation will be performed 
             **/
            public DataSet shape;
            /**
             * This tells whether we have to apply unequally spaced slice stack or not 
             */
            public bool equalSpaced;
            /**
             * This tells whether we need to compare density contents with interpolated slices or original slices 
             **/
            public bool interpolated;
            /**
             * contains the min max densities 
             */
            public double[] drc;
            /**
             * Provides an opacity map to take account of the classification information associated to a volume 
             */
            public OpacityMap opacityMap;

            /// <summary>
            /// Leaves the measurer, range and opacity map null. They must be assigned before the
            /// token reaches calculate(), which returns null without a range.
            /// </summary>
            public QueryToken (DataSet shape) {
                this.shape = shape;
            }

            // <summary>
            // Construct an initial :QueryToken:, used by the token structure
            // to avoid overhead of allocating bits
            // </summary>
            // <param name="source">the source for the measurer</param>
            // <param name="shape">the shape analyzed at this procedure</param>
            // <param name="drc">density range configured at the volume the shape is part of</param>
            // <param name="equalSpaced">if the slice stack is equal spaced</param>
            private void initialize (VolumeMeasurer source,
              DataSet shape, double[] drc, OpacityMap opacityMap, bool equalSpaced) {
                this.sourceMeasurer = source;
                this.shape = shape;
                this.drc = drc;
                this.opacityMap = opacityMap;
                this.equalSpaced = equalSpaced;
            }

            public QueryToken (VolumeMeasurer source,
              DataSet shape, double[] drc, bool equalSpaced) {
                initialize (source, shape, drc, null, equalSpaced);
            }

            public QueryToken (VolumeMeasurer source,
              DataSet shape, double[] drc, OpacityMap opacityMap, bool equalSpaced) {
                initialize (source, shape, drc, opacityMap, equalSpaced);
            }

            public virtual QueryToken copy () {
                // The copy shares the same shape, range array and opacity map instances.
                return new QueryToken (sourceMeasurer, shape, drc, opacityMap, equalSpaced);
            }
        }

        /**
         * @brief Receives the asynchronously computed histograms and calculates the statistics
         */

        private sealed class HistogramListener : AsyncResult.Listener {
            private readonly VolumeMeasurer owner;

            public HistogramListener (VolumeMeasurer owner) {
                this.owner = owner;
            }

            public void completed (AsyncResult result) {
                // The histogram and the token are both recovered from the completed result. The
                // token is the one passed to pixelHistogram in measure().
                Measurer3D.Reply.Histogram reply = owner.measurer.histogram (result);
                QueryToken query = (QueryToken) owner.measurer.getQueryToken (result);

                // A missing token is reported to listeners as a null measurement, which they treat
                // as an error.
                if (query == null)
                    owner.raiseChange (null);
                else {
                    // The histogram is cached under the stack it was computed from. This keeps
                    // original and interpolated results apart for later measure() calls.
                    if (query.interpolated) {
                        owner.histogramInterpolatedCache = reply;
                    }
                    else {
                        owner.histogramCache = reply;
                    }
                    owner.calculateStatistics (reply, query);
                }
            }
        }

        private Measurer3D measurer;
        
        /// <summary>
        /// Bound once per instance at construction. Subclasses use it in their setters, which run
        /// from their constructors.
        /// </summary>
        public MeasurableVolumeContext measurableContext =
          (MeasurableVolumeContext)ContextBroker.bindToObject ("#MeasurableVolumeContext");

        public Measurer3D.Reply.Histogram histogramCache = null;
        public Measurer3D.Reply.Histogram histogramInterpolatedCache = null;

        private AsyncResult.Listener histogramListener;

        private EventMulticaster multicaster = null;

        /** 
         * @brief Creates an instance using a new {@link Measurer3D}
         */
        public VolumeMeasurer () : this (new Measurer3D ()) {
        }

        /**
         * @brief Creates an instance of {@link VolumeMeasurer} given a {@link Measurer3D}
         * @param measurer 
         */
        public VolumeMeasurer (Measurer3D measurer) {
            histogramListener = new HistogramListener (this);
            this.measurer = measurer;
        }

        /**
         * @brief Return the measurer object associated
         * @return The measurer object associated with this volume measurer
         */

        public virtual Measurer3D getMeasurer () {
            return measurer;
        }

        /**
         * @brief Resets the histogram stored in the memory to calculate measurements
         */

        public virtual void resetHistogramCaches () {
            histogramCache = null;
            histogramInterpolatedCache = null;
        }

        /**
         * @brief It computes the statistics of the volume data
         * @param histogram used to calculate the statistics
         * @param token holds the query information
         */
        private void calculateStatistics (Measurer3D.Reply.Histogram histogram, QueryToken token) {
            // A null token is reported as a null measurement, the same signal listeners use for
            // errors.
            if (token == null) {
                raiseChange (null);
                return;
            }
            VolumeMeasurer source = token.sourceMeasurer;
            Reply.Statistics single = null;
            // Dispatch is by the token's source measurer, not by this instance, so a token made by
            // another measurer is computed by that measurer. Any other source type yields a
            // one-element array holding null.
            if (source is TotalVolumeMeasurer) {
                single = ((TotalVolumeMeasurer) source).calculate (histogram, token);
            }
            else if (source is TissueVolumeMeasurer) {
                single = ((TissueVolumeMeasurer) source).calculate (histogram, token);
            }

            raiseChange (new Reply.Statistics[] { single });
        }

        /**
         * @brief Retrieve the pixel histogram associated with the query
         * @param token holds the query information
         */

        public virtual void measure (QueryToken token) {
            // With no cached histogram, computation is asynchronous and the statistics arrive
            // later through HistogramListener, which also fills the cache. A cache hit computes
            // synchronously before returning.
            if (!token.interpolated) {
                if (histogramCache == null) {
                    AsyncResult ar = getMeasurer ().pixelHistogram (token.shape, token);               
                    ar.notify (histogramListener);                  
                }
                else {
                    calculateStatistics (histogramCache, token);
                }
            }
            else {
                if (histogramInterpolatedCache == null) {
                    // The interpolated stack is rebuilt from the series of the token's shape. A
                    // null stack means resampling was abandoned and is reported as a null
                    // measurement.
                    DataSet series = Renderer3D.series (token.shape);
                    Stack stack = interpolatedSliceStack (series);
                    if (stack == null) {
                        raiseChange (null);
                        return;
                    }
                    AsyncResult ar = getMeasurer().pixelHistogram (stack, token.shape, token);
                    ar.notify (histogramListener);
                }
                else {
                    calculateStatistics (histogramInterpolatedCache, token);
                }
            }
        }

        /**
         * @brief returns the raster slices histogram
         * @param shape
         * @param interpolate
         * @return the histogram of the {@link DataSet} series
         */

        public virtual Measurer3D.Reply.Histogram getHistogram (DataSet shape, bool interpolate) {
            // Synchronous counterpart of measure(). It fills the same two caches, so either path
            // can serve the other's later calls.
            if (shape == null)
                return null;
            DataSet series = Renderer3D.series (shape);
            if (series == null)
                return null;

            Measurer3D.Reply.Histogram reply = null;
            // Equally spaced stacks always use the original histogram, whatever interpolate is set
            // to.
            if (hasEqualSpacedSlices (series)) {
                if (histogramCache == null) histogramCache = getMeasurer ().pixelHistogram (shape);
                reply = histogramCache;
            }
            else {
                Measurer3D.logger.warn ("The original Slice Stack is unequal spaced. ");
                if (!interpolate) {
                    Measurer3D.logger.warn ("Measurement performed on the unequally-spaced slice stack.");
                    if (histogramCache == null) histogramCache = getMeasurer ().pixelHistogram (shape);
                    reply = histogramCache;
                }
                else {
                    Measurer3D.logger.warn ("Measurement performed on the interpolated slice stack with equally-spaced slices.");
                    if (histogramInterpolatedCache == null) {
                        Stack stack = interpolatedSliceStack (series);
                        if (stack == null)
                            return null;
                        histogramInterpolatedCache = getMeasurer ().pixelHistogram (stack, shape);
                    }
                    reply = histogramInterpolatedCache;
                }
            }
            return reply;
        }

        // Add a listener to changes that require measurement update
        
        public virtual void addListener (ChangeListener listener) {
            if (listener == null)
                return;
            // The multicaster is created lazily, and raiseChange does nothing while there are no
            // listeners.
            if (multicaster == null)
                multicaster = new EventMulticaster ();
            multicaster.add (listener);
        }

        // Remove a listener to changes that require measurement update

        public virtual void removeListener (ChangeListener listener) {
            if (listener == null || multicaster == null)
                return;
            multicaster.remove (listener);
            // The multicaster is dropped once empty, so raiseChange returns early again.
            if (multicaster.isEmpty ())
                multicaster = null;
        }
        
        /**
         * @brief Method to indicate a change to any volume measurer observing this measurer.
         * @param measurement is the set of measurements to process
         */

        public virtual void raiseChange (Reply.Statistics[] measurement) {
            if (multicaster == null)
                return;

            // Listeners are called synchronously, in the multicaster's order, on the thread that
            // raised the change.
            foreach (java.util.EventListener invocation in multicaster.invocations ()) 
                ((ChangeListener)invocation).occurred (this, measurement);
        }
    }

    /**
     * @brief A class for calculating statistics of the total volume
     * */

    public partial class TotalVolumeMeasurer : VolumeMeasurer {
        private DataSentry volumeSentry = new DataSentry ();
        private DataSentry seriesSentry = new DataSentry ();
        private BinaryVolume volumeBv = null;

        private readonly Proxy.Listener bvListener;

        private readonly StateChangeListener volumeListener;

        private readonly StateChangeListener seriesListener;

        /**
         * @brief Restarts the measurement when the binary volume changes
         */

        private sealed class BinaryVolumeListener : Proxy.Listener {
            private readonly TotalVolumeMeasurer owner;

            public BinaryVolumeListener (TotalVolumeMeasurer owner) {
                this.owner = owner;
            }

            public void occurred (Proxy.Message message) {
                // A change in the binary volume alters which voxels are counted, so both cached
                // histograms are dropped before re-measuring.
                owner.resetHistogramCaches ();
                owner.getMeasurement (false);
            }
        }

        /**
         * @brief Restarts the measurement when the volume's density range changes
         */

        private sealed class VolumeListener : StateChangeListener {
            private readonly TotalVolumeMeasurer owner;

            public VolumeListener (TotalVolumeMeasurer owner) {
                this.owner = owner;
            }

            public void occurred (Object source, StateChangeEvent e) {
                // Only a change of the density range triggers a measurement. The caches are kept,
                // because the range only selects which bins of the existing histogram are summed.
                for (int sc = 0; sc < e.size (); sc++) {
                    StateChange change = e.get (sc);
                    if (!(change is AttributeStateChange))
                        continue;
                    AttributeStateChange attributeChange = (AttributeStateChange)change;
                    if (attributeChange.tag () != tagDRC)
                        continue;
                    owner.getMeasurement (false);
                }
            }
        }

        /**
         * @brief Restarts the measurement when the series' slices become stale
         */

        private sealed class SeriesListener : StateChangeListener {
            private readonly TotalVolumeMeasurer owner;

            public SeriesListener (TotalVolumeMeasurer owner) {
                this.owner = owner;
            }

            public void occurred (Object source, StateChangeEvent e) {
                Context context =
                  (Context) ContextBroker.bindToObject ("#VolumeMeasurerUtilityContext");
                for (int sc = 0; sc < e.size (); sc++) {
                    StateChange change = e.get (sc);
                    if (!(change is AspectStateChange))
                        continue;
                    AspectStateChange aspectChange = (AspectStateChange)change;
                    // Reacts only to the stale flag in the utility context. Other contexts and
                    // aspect tags are ignored.
                    if (aspectChange.context () != context)
                        continue;
                    if (aspectChange.tag () !=
                      VolumeMeasurerUtility.ContextTag.stale) {
                        continue;
                    }
                    // Re-measures only when the flag became true, that is, when the sorted rasters
                    // were invalidated. Clearing it during a refresh is ignored.
                    if (((java.lang.Boolean) owner.seriesSentry.getDataSet ().aspects (context).get (aspectChange.tag ())).booleanValue ()) {
                        owner.getMeasurement (false);
                    }
                }
            }
        }

        public TotalVolumeMeasurer (DataSet volume) {
            bvListener = new BinaryVolumeListener (this);
            volumeListener = new VolumeListener (this);
            seriesListener = new SeriesListener (this);
            // Listeners are attached to the sentries before setVolume, so they follow the datasets
            // the sentries are set to.
            volumeSentry.addListener (volumeListener);
            seriesSentry.addListener (seriesListener);
            setVolume (volume);
        }

        public TotalVolumeMeasurer (DataSet volume, Measurer3D measurer) : base (measurer) {
            bvListener = new BinaryVolumeListener (this);
            volumeListener = new VolumeListener (this);
            seriesListener = new SeriesListener (this);
            volumeSentry.addListener (volumeListener);
            seriesSentry.addListener (seriesListener);
            setVolume (volume);
        }

        /**
         * @brief Returns the current volume in context which is measured
         * @return the volume {@link DataSet} being measured 
         * */

        public virtual DataSet volume () {
            return volumeSentry.getDataSet ();
        }

        /**
         * @brief Sets the volume under work which needs to be measured
         * @param volume the volume which needs to be measured
         * */

        public virtual void setVolume (DataSet volume) {
            if (volume != null && !volume.name ().Equals ("volume:Volume")) {
                throw new ArgumentException ("DataSet is not a volume");
            }
            // The series sentry follows the volume, so a change of volume also moves the
            // stale-flag listener.
            volumeSentry.setDataSet (volume);
            seriesSentry.setDataSet (Renderer3D.series (volume));
            // The listener is detached from the previous binary volume before a new one is looked
            // up, so an old volume never triggers this measurer.
            if (volumeBv != null) {
                volumeBv.removeNewListener (bvListener);
                volumeBv = null;
            }
            Measurable3D measurable = (Measurable3D)measurableContext.bind (volume);
            if (measurable != null) {
                volumeBv = (BinaryVolume)measurable.getBinaryVolume ();
                if (volumeBv != null)
                    volumeBv.addNewListener (bvListener);
            }
            // Caches are reset before measuring, so the new volume never reuses the previous
            // volume's histogram.
            resetHistogramCaches ();
            getMeasurement (false);
        }

        /**
         * @brief Measures the volume over the original slices, or over the interpolated, equally
         * spaced slices; slices that are not equally spaced are measured both ways
         * @param interpolated whether the interpolated slices are measured
         */
        public virtual void getMeasurement (bool interpolated) {
            DataSet volume = this.volume ();
            DataSet series = Renderer3D.series (volume);
            if (series == null)
                return;
            bool equalSpaced = hasEqualSpacedSlices (series);
            QueryToken token = new QueryToken (this, volume, drc (volume), equalSpaced);
            token.interpolated = interpolated;
            measure (token);
            if (!interpolated && !equalSpaced)
                getMeasurement (true);
        }

        /**
         * @brief It calculates the total volume of the data for which the respective histogram is available
         * @param histogram using which the measurement is calculated
         * @param token provides the query information
         * @return a {@link Statistics} reply representing the total volume calculated
         */
        public virtual Reply.Statistics calculate (Measurer3D.Reply.Histogram histogram, QueryToken token) 
        {
            if (token == null)
                return null;
            double[] drc = token.drc;
            if (histogram == null || drc == null)
                return null;

            double count = 0;
            double totalVal = 0;
            // First bin inside the range. For example, histogram start -1000, granularity 1 and
            // drc[0] -200 give bin 800. A range below the histogram clamps to 0. The offset is not
            // divided by the granularity.
            int start = (int)(drc[0] - histogram.getStart ());
            if (start < 0) start = 0;
            // Last bin inside the range. For example, 4096 bins, stop 3095 and drc[1] 500 give
            // 4096 - 2595 = 1501, clamped to the last bin index.
            int stop = (int)(histogram.getCount () - (histogram.getStop () - drc[1]));
            if (stop > histogram.getCount () - 1) stop = histogram.getCount () - 1;

            for (int bin = start; bin <= stop; bin++) {
                count += histogram.getBins()[bin];
                // Each bin is represented by its lower density, bin * granularity + start, in
                // pixel values.
                totalVal += histogram.getBins()[bin] * (bin * histogram.getGranularity () + histogram.getStart ());
            }
            DataSet volume = this.volume ();
            double mean = 0;
            // The mean is computed in pixel values and then converted to the modality value. An
            // empty selection leaves it at 0.
            if (count > 0) {
                mean = ModalityTransform.toModalityValue (
                  Renderer3D.modalityGLFromSeries (Renderer3D.series (volume)), totalVal / count);
            }
            double deviation = 0;
            // Sample deviation with the (count - 1) divisor, so at most one voxel gives 0.
            if (count > 1) {
                double meanValue = 0;
                for (int bin = start; bin <= stop; bin++) {
                    meanValue =
                      ModalityTransform.toModalityValue (
                        Renderer3D.modalityGLFromSeries (Renderer3D.series (volume)),
                        bin * histogram.getGranularity () + histogram.getStart ());
                    deviation += histogram.getBins ()[bin] * (meanValue - mean) * (meanValue - mean);
                }
                deviation = deviation / (count - 1);
                deviation = Math.Sqrt (deviation);
            }

            Reply.Statistics singleCount = new Reply.Statistics ();
            singleCount.setShape (token.shape);
            singleCount.setInterpolated (token.interpolated);
            singleCount.setEqualSpaced (token.equalSpaced);
            singleCount.setCount (count);
            singleCount.setMean (mean);
            singleCount.setStandardDeviation (deviation);

            return singleCount;
        }
    }

    /**
     * @brief A class for calculating the statistics of the volume's tissue
     * */

    public partial class TissueVolumeMeasurer : VolumeMeasurer {
        private DataSentry classificationSentry = new DataSentry ();
        private DataSentry volumeSentry = new DataSentry ();
        private DataSentry seriesSentry = new DataSentry ();
        private BinaryVolume classificationBv = null;

        private OpacityMap.OpacityWeightMode weightingMode = OpacityMap.OpacityWeightMode.NormalizedOpacity;

        private readonly Proxy.Listener bvListener;

        private readonly StateChangeListener classificationListener;

        private readonly StateChangeListener volumeListener;

        private readonly StateChangeListener seriesListener;

        /**
         * @brief Restarts the measurement when the binary volume changes
         */

        private sealed class BinaryVolumeListener : Proxy.Listener {
            private readonly TissueVolumeMeasurer owner;

            public BinaryVolumeListener (TissueVolumeMeasurer owner) {
                this.owner = owner;
            }

            public void occurred (Proxy.Message message) {
                owner.resetHistogramCaches ();
                owner.getMeasurement (false);
            }
        }

        /**
         * @brief Restarts the measurement when the classification settings change
         */

        private sealed class ClassificationListener : StateChangeListener {
            private readonly TissueVolumeMeasurer owner;

            public ClassificationListener (TissueVolumeMeasurer owner) {
                this.owner = owner;
            }

            public void occurred (Object source, StateChangeEvent e) {
                for (int sc = 0; sc < e.size (); sc++) {
                    StateChange change = e.get (sc);
                    if (!(change is AttributeStateChange))
                        continue;
                    AttributeStateChange attributeChange = (AttributeStateChange)change;
                    switch (attributeChange.tag ()) {
                        case tagClassificationEnabled:
                        case tagClassificationTransferFunction:
                            owner.getMeasurement (false);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /**
         * @brief Restarts the measurement when the volume changes
         */

        private sealed class VolumeListener : StateChangeListener {
            private readonly TissueVolumeMeasurer owner;

            public VolumeListener (TissueVolumeMeasurer owner) {
                this.owner = owner;
            }

            public void occurred (Object source, StateChangeEvent e) {
                for (int sc = 0; sc < e.size (); sc++) {
                    StateChange change = e.get (sc);
                    if (!(change is AttributeStateChange))
                        continue;
                    AttributeStateChange attributeChange = (AttributeStateChange)change;
                    switch (attributeChange.tag ()) {
                        case tagDRC:
                            owner.getMeasurement (false);
                            break;
                        case tagVolumeVersion:
                            // A volume version change re-applies the same classification, which
                            // refreshes the volume, series and binary volume it depends on and
                            // resets the caches.
                            owner.setClassification (owner.classification ());
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /**
         * @brief Restarts the measurement when the series' slices become stale
         */

        private sealed class SeriesListener : StateChangeListener {
            private readonly TissueVolumeMeasurer owner;

            public SeriesListener (TissueVolumeMeasurer owner) {
                this.owner = owner;
            }

            public void occurred (Object source, StateChangeEvent e) {
                Context context =
                  (Context)ContextBroker.bindToObject ("#VolumeMeasurerUtilityContext");
                for (int sc = 0; sc < e.size (); sc++) {
                    StateChange change = e.get (sc);
                    if (!(change is AspectStateChange))
                        continue;
                    AspectStateChange aspectChange = (AspectStateChange)change;
                    if (aspectChange.context () != context)
                        continue;
                    if (aspectChange.tag () !=
                      VolumeMeasurerUtility.ContextTag.stale) {
                        continue;
                    }
                    if (((java.lang.Boolean) owner.seriesSentry.getDataSet ().aspects (context).get (aspectChange.tag ())).booleanValue ()) {
                        owner.getMeasurement (false);
                    }
                }
            }
        }

        public TissueVolumeMeasurer (DataSet classification) {
            bvListener = new BinaryVolumeListener (this);
            classificationListener = new ClassificationListener (this);
            volumeListener = new VolumeListener (this);
            seriesListener = new SeriesListener (this);
            classificationSentry.addListener (classificationListener);
            volumeSentry.addListener (volumeListener);
            seriesSentry.addListener (seriesListener);
            setClassification (classification);
        }

        public TissueVolumeMeasurer (DataSet classification, Measurer3D measurer) : base (measurer) {
            bvListener = new BinaryVolumeListener (this);
            classificationListener = new ClassificationListener (this);
            volumeListener = new VolumeListener (this);
            seriesListener = new SeriesListener (this);
            classificationSentry.addListener (classificationListener);
            volumeSentry.addListener (volumeListener);
            seriesSentry.addListener (seriesListener);
            setClassification (classification);
        }

        /**
         * @brief Sets the opacity weight mode to be used making any calculations using the opacity weight mode
         * 
         * @param weightingMode the opacity weight mode
         */

        public virtual void setOpacityWeightingMode (OpacityMap.OpacityWeightMode weightingMode) {
            this.weightingMode = weightingMode;
        }

        /**
         * @brief It returns the opacity weight mode used
         * @return opacity weight mode
         */

        public virtual OpacityMap.OpacityWeightMode getOpacityWeightingMode () {
            return weightingMode;
        }

        /**
         * @brief It returns the classification ({@link DataSet}) used
         * @return classification
         */

        public virtual DataSet classification () {
            return classificationSentry.getDataSet ();
        }

        /**
         * @brief It returns the volume ({@link DataSet}) being used
         * @return volume
         */
        
        public virtual DataSet volume () {
            return volumeSentry.getDataSet ();
        }

        /**
         * @brief It sets the specific classification to be used and sets the sentries accordingly 
         * @param classification data sentry
         * */

        public virtual void setClassification (DataSet classification) {
            if (classification != null && !classification.name ().Equals ("volume:Classification")) {
                throw new ArgumentException ("DataSet is not a classification");
            }
            classificationSentry.setDataSet (classification);
            seriesSentry.setDataSet (Renderer3D.series (classification));
            // The volume is derived from the classification's imaging aspect. This throws if the
            // classification is not being rendered.
            volumeSentry.setDataSet (volume (classification));
            if (classificationBv != null) {
                classificationBv.removeNewListener (bvListener);
                classificationBv = null;
            }
            Measurable3D measurable = (Measurable3D)measurableContext.bind (classification);
            if (measurable != null) {
                classificationBv = (BinaryVolume)measurable.getBinaryVolume ();
                if (classificationBv != null)
                    classificationBv.addNewListener (bvListener);
            }
            resetHistogramCaches ();
            getMeasurement (false);
        }

        /**
         * @brief Measures the tissue, weighted by its opacity, over the original slices, or over
         * the interpolated, equally spaced slices; slices that are not equally spaced are
         * measured both ways
         * @param interpolated whether the interpolated slices are measured
         */
        public virtual void getMeasurement (bool interpolated) {
            DataSet classification = this.classification ();
            DataSet series = Renderer3D.series (classification);
            if (series == null || volume () == null)
                return;
            bool equalSpaced = hasEqualSpacedSlices (series);
            QueryToken token = new QueryToken (this, classification, drc (volume ()),
              new OpacityMap (classification, weightingMode), equalSpaced);
            token.interpolated = interpolated;
            measure (token);
            if (!interpolated && !equalSpaced)
                getMeasurement (true);
        }

        // <summary>
        // It retrives the volume associated with the classification by retrieving
        // it from the ImagingAspect attached to the classification
        // <param name="classification">the selected classification to be measured</param>
        // <returns>volume</returns>
        // </summary>

        private DataSet volume (DataSet classification) {
            if (classification == null)
                return null;
            if (!classification.name ().Equals ("volume:Classification")) {
                throw new ArgumentException ("DataSet is not a classification");
            }
            DataSet volume = null;
            ImagingAspect classificationImaging =
              (ImagingAspect) ImagingAspect.seek (classification, volumeContext);
            if (classificationImaging == null) {
                throw new InvalidOperationException ("Classification is not being rendered.  It cannot be measured.");
            }
            // The first imaging parent's host is taken as the volume. With no parents the volume
            // sentry is cleared.
            volume = classificationImaging.getParents().Length > 0 ? classificationImaging.getParents()[0].host() : null;
          
            return volume;
        }

        /**
         * @brief It calculates the statistics for the tissue (or classification) measurement
         * 
         * @param histogram the volume histogram
         * @param token query token
         * @return reply for the query
         * */

        public virtual Reply.Statistics calculate (Measurer3D.Reply.Histogram histogram, QueryToken token) {
            if (token == null)
                return null;
            double[] drc = token.drc;
            OpacityMap opacityMap = token.opacityMap;

            // A null token map ends the calculation, but the token's opacityMap itself must be
            // non-null here.
            if (histogram == null || drc == null || opacityMap.map == null)
                return null;

            double count = 0;
            double count2 = 0;
            double totalVal = 0;
            double count3 = 0;

            int start = (int)(drc[0] - histogram.getStart ());
            if (start < 0)
                start = 0;
            int stop = (int)(histogram.getCount () - (histogram.getStop () - drc[1]));
            if (stop > histogram.getCount () - 1)
                stop = histogram.getCount () - 1;

            // Number of integer densities one bin spans, computed from the first bin. For example,
            // start 0 and granularity 4 give hStart 0 and hStop 3, so r = 4. A granularity under 1
            // is clamped to r = 1.
            int hStart = (int)Math.Floor (histogram.getStart () + 0.5);
            int hStop = (int)Math.Floor (histogram.getStart () + histogram.getGranularity () + 0.5) - 1;
            if (hStop < hStart)
                hStop = hStart;
            int r = (hStop - hStart + 1);
            for (int bin = start; bin <= stop; bin++) {
                double density = bin * histogram.getGranularity () + histogram.getStart ();
                // Rounded lower density of this bin. The r integer densities from here are the
                // ones sampled in the opacity map.
                hStart = (int)Math.Floor (density + 0.5);
                int bVal = histogram.getBins()[bin];

                if (bVal == 0)
                    continue;
                for (int hval = 0; hval < r; hval++) {
                    double a = opacityMap.getOpacityAt (hval + hStart);
                    // Each bin's voxels are spread evenly over its r densities and weighted by the
                    // opacity there. For example, 8 voxels, r 4 and opacity 0.5 give 1 per
                    // density.
                    count2 = a * bVal / (double)r;
                    count += count2;
                    // Weighted by the bin's lower density, matching how TotalVolumeMeasurer values
                    // a bin.
                    totalVal += count2 * density;
                    // Opacities strictly between 0 and 1 mark partially covered voxels. Their
                    // weighted share becomes the count error, which is only meaningful with
                    // normalized opacity.
                    if (a > 0 && a < 1)
                        count3 += count2;
                }
            }

            DataSet classification = this.classification ();

            double mean = 0;
            if (count > 0) {
                mean = ModalityTransform.toModalityValue (
                  Renderer3D.modalityGLFromSeries (Renderer3D.series (classification)), totalVal / count);
            }
            double deviation = 0;
            if (count > 1) {
                double meanValue = 0;
                for (int bin = start; bin <= stop; bin++) {
                    double hval = bin * histogram.getGranularity () + histogram.getStart ();
                    hStart = (int)Math.Floor (hval + 0.5);
                    int bVal = histogram.getBins()[bin];

                    if (bVal == 0)
                        continue;
                    meanValue = ModalityTransform.toModalityValue (
                      Renderer3D.modalityGLFromSeries (Renderer3D.series (classification)), hval);
                    // The same opacity weights as the count pass, so the deviation is taken over
                    // the same weighted population.
                    for (int hIter = 0; hIter < r; hIter++) {
                        double a = opacityMap.getOpacityAt (hIter + hStart);
                        count2 = a * bVal / (double)r;
                        deviation += count2 * (meanValue - mean) * (meanValue - mean);
                    }
                }
                deviation = deviation / (count - 1);
                deviation = Math.Sqrt (deviation);
            }

            Reply.Statistics tissueCount = new Reply.Statistics ();
            tissueCount.setShape (token.shape);
            tissueCount.setInterpolated (token.interpolated);
            tissueCount.setEqualSpaced (token.equalSpaced);
            tissueCount.setCount (count);
            tissueCount.setCountError (count3);
            tissueCount.setMean (mean);
            tissueCount.setStandardDeviation (deviation);
            
            return tissueCount;
        }
    }

    /**
     * @brief Stores the opacity map information in the memory
     * */

    public partial class OpacityMap {
        /**
         * @brief Specifies different modes to apply opacity. The choices are step function and normalized opacity,
         * 
         * Note that not all calculations can be performed in either of the mode, for e.g. count error
         * exploits the fact that one or more voxels are partially covered and this needs normalized opacity.
         */

        public sealed class OpacityWeightMode : Ordinal {
            /// <summary>
            /// Registry shared by all modes, filled by the static fields below, and searched by
            /// lookup().
            /// </summary>
            private static java.util.Vector ordinals = new java.util.Vector ();
            private OpacityWeightMode (String name, int value)
                : base(name, value, ordinals) {
            }
            // <summary>
            // Looks up the opcity weight mode corresponding to the value 
            // </summary>

            // <param name="value">
            // an <c>int</c> value representing the identifier for the needed opacity weight mode
            // </param>

            // <returns>
            // the <c>OpacityWeightMode</c> corresponding to <c>value</c>
            // </returns>

            public static OpacityWeightMode lookup (int value) {
                return (OpacityWeightMode)Ordinal.lookup (value, ordinals);
            }
            public static readonly OpacityWeightMode Step = new OpacityWeightMode ("Step", 0);
            public static readonly OpacityWeightMode NormalizedOpacity = new OpacityWeightMode ("Normalized Opacity", 1);
            /// <summary>
            /// Count of real modes, not a mode to select.
            /// </summary>
            public static readonly OpacityWeightMode NumWeightModes = new OpacityWeightMode ("Number of weight modes", 2); 
        }

        private OpacityWeightMode weightingMode;                   /**< the opacity weight mode to be used for any calculation **/
        public double[] map;                                       /**< the opacity map provided for a particular volume **/
        private DataSet classification;                            /**< the classification which will be associated **/

        /**
         * @brief constructs an opacity map which will return opacity with in the range 0-1
         * @param classification
         */

        public OpacityMap (DataSet classification) 
            : this (classification, OpacityWeightMode.NormalizedOpacity) {
        }

        /**
         * @brief It constructs an opacity map given a classification and the opacity weight mode to use
         * @param classification
         * @param weightingMode
         */

        public OpacityMap (DataSet classification, OpacityWeightMode weightingMode) {
            this.classification = classification;

            // The mode is set before the map is built, so any map construction that reads the mode
            // sees the requested one.
            setWeightingMode (weightingMode);
            map = opacityMap (classification);
        }

        /**
         * @brief It sets the opacity weight mode which will be used for making any further calculations
         * @param weightingMode
         */

        public virtual void setWeightingMode (OpacityWeightMode weightingMode) {
            this.weightingMode = weightingMode;
        }

        /**
         * @brief It returns the opacity weight mode which is being used for any calculation
         * @return the opacity weight mode
         */

        public virtual OpacityWeightMode getWeightingMode () {
            return weightingMode;
        }

        /**
         * @brief It normalizes opacity in the map
         * @param opacityMap array which needs to be normalized
         */
        private void normalize (double[] opacityMap) {
            if (opacityMap == null)
                return;
            int mapLength = opacityMap.Length;
            if (mapLength == 0 || mapLength % 2 != 0)
                throw new ArgumentException ("Invalid Opacity Map");
            // Odd indices hold opacities. Each run of consecutive positive opacities is scaled by
            // its own maximum, and zeros separate the runs. For example, 0.2, 0.4, 0, 0.5 become
            // 0.5, 1, 0, 1.
            for (int pos = 1; pos < mapLength; pos += 2) {
                if (opacityMap[pos] == 0)
                    continue;
                double max = opacityMap[pos];
                int index;
                for (index = pos + 2; index < mapLength && opacityMap[index] > 0; index += 2) {
                    max = max > opacityMap[index] ? max : opacityMap[index];
                }
                if (max == 0)
                    throw new ArgumentException ("MaxOpac is zero");
                for (index = pos; index < mapLength && opacityMap[index] > 0; index += 2) {
                    opacityMap[index] /= max;
                }
                // Steps back one pair, so the loop increment lands on the zero that ended the run
                // (or past the end), and the next run is found from there.
                pos = index - 2;
            }
        }

        /**
         * @brief Builds the {density, opacity} map of the classification, from its vertices
         * ("colour density opacity"), else its opacity map, else the renderer's default ramp;
         * opacities are normalized for the normalized mode, densities turned into pixel values
         * @param classification
         * @return the map, or null without a classification
         */
        private double[] opacityMap (DataSet classification) {
            if (classification == null)
                return null;
            double[] map;
            if (classification.contains (tagClassificationTransferFunction) && classification.sizeOf (tagClassificationTransferFunction) > 0) {
                String[] nodes = (String[]) classification.get (tagClassificationTransferFunction).toArray ();
                map = new double[nodes.Length * 2];
                for (int i = 0; i < nodes.Length; i++) {
                    java.util.StringTokenizer tokens = new java.util.StringTokenizer (nodes[i]);
                    tokens.nextToken ();
                    map[i * 2] = java.lang.Double.parseDouble (tokens.nextToken ());
                    map[i * 2 + 1] = java.lang.Double.parseDouble (tokens.nextToken ());
                }
            }
            else if (classification.contains (tagClassificationEnabled) && classification.sizeOf (tagClassificationEnabled) > 0) {
                map = (double[]) classification.get (tagClassificationEnabled).toArray ();
            }
            else {
                map = (double[]) Renderer3D.defaultValue (classification, tagClassificationEnabled, volumeContext);
            }
            if (weightingMode == OpacityWeightMode.NormalizedOpacity)
                normalize (map);
            toPixelValues (map);
            return map;
        }

        /**
         * @brief It converts the density values in the map to pixel values
         * @param opacityMap containing density and opacity values
         */

        private void toPixelValues (double[] opacityMap) {
            if (opacityMap == null)
                return;
            int mapLength = opacityMap.Length;
            if (mapLength == 0 || mapLength % 2 != 0)
                throw new ArgumentException ("Invalid Opacity Map");
            // Even indices hold densities. They are converted in place to pixel values of the
            // classification's series, the domain getOpacityAt is queried in.
            for (int pos = 0; pos < mapLength; pos += 2) {
                opacityMap[pos] =
                  ModalityTransform.toPixelValue (Renderer3D.modalityGLFromSeries (Renderer3D.series (classification)), opacityMap[pos]);
            }
        }

        /**
         * @brief It picks only densities in the opacity map
         * @param opacityMap containing {density, opacity} in sequence.
         * @return map containing only densities.
         */

        private double[] densities (double[] opacityMap) {
            if (opacityMap == null)
                return null;
            int mapLength = opacityMap.Length;
            if (mapLength == 0 || mapLength % 2 != 0)
                throw new ArgumentException ("Invalid Opacity Map");
            mapLength = mapLength / 2;
            double[] density = new double[mapLength];
            for (int pos = 0; pos < mapLength; pos++) {
                // Pairs are laid out as {density, opacity}, so densities sit at even indices.
                density[pos] = opacityMap[pos * 2];
            }
            return density;
        }

        /**
         * @brief It returns the opacity of a density
         * @param density
         * @return opacity at the specified density
         */

        public virtual double getOpacityAt (double density) {
            int mapLength = map.Length;
            if (mapLength == 0 || mapLength % 2 != 0)
                throw new ArgumentException ("Invalid Opacity Map");
            mapLength = mapLength / 2;
            // The density list is rebuilt on every call.
            double[] densities = this.densities (map);
            // Densities outside the map take the opacity of the nearest end pair, without the Step
            // conversion.
            if (density < densities[0]) {
                return map[1];
            }
            else if (density > densities[mapLength - 1]) {
                return map[map.Length - 1];
            }
            else {
                for (int pos = 0; pos < mapLength; pos++) {
                    if (density == densities[pos]) {
                        double opac = map[pos * 2 + 1];
                        // Repeated equal densities mark a step in the transfer function, and the
                        // highest opacity among them is used.
                        for (int ind = pos + 1; ind < mapLength && density == densities[ind]; ind++) {
                            double opacity = map[ind * 2 + 1];
                            opac = opacity > opac ? opacity : opac;
                        }
                        // Step mode turns any positive opacity into full weight and zero into
                        // none.
                        if (weightingMode == OpacityMap.OpacityWeightMode.Step) {
                            return opac > 0 ? 1 : 0;
                        }
                        else {
                            return opac;
                        }
                    }
                    else if (density < densities[pos] && pos != 0) {
                        double c2 = densities[pos];
                        double c1 = densities[pos - 1];
                        if (density <= c1)
                            throw new ArgumentException ("Density values not increasing");
                        // Linear interpolation between neighbouring pairs. For example, densities
                        // 100 and 200 with opacities 0.2 and 0.6 give 0.4 at 150.
                        double t = (density - c1) / (c2 - c1);
                        if (t < 0 || t > 1)
                            throw new ArgumentException ("t out of range");
                        double opac = map[pos * 2 - 1] + t * (map[pos * 2 + 1] - map[pos * 2 - 1]);

                        if (weightingMode == OpacityMap.OpacityWeightMode.Step) {
                            return opac > 0 ? 1 : 0;
                        }
                        else {
                            return opac;
                        }
                    }
                }
                throw new ArgumentException ("Unable to find opacity");
            }
        }
    }

    /// <summary>
    /// Tolerance in frame-distance units. It is used both to compare gaps for equal spacing and as
    /// the smallest usable slice gap.
    /// </summary>
    private const double MINIMUM_SPACING_VARIANCE = 0.00005;              /**< it represents the minimum gap between two neighbour slices **/

    private const int tagDRC = 537350752;                                 /**< attribute tag of a volume's density range **/
    private const int tagVolumeVersion = 537350757;                       /**< attribute tag of a volume's version **/
    private const int tagClassificationEnabled = 537350787;               /**< attribute tag of a classification's enabled state **/
    private const int tagClassificationTransferFunction = 537350788;      /**< attribute tag of a classification's transfer function **/
}
}
