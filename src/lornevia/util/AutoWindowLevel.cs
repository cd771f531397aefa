/*
 * Computes an automatic window center and width for an image and writes them into the first item
 * of tag 0x283110 in a presentation node. `correct` picks a path from the photometric
 * interpretation. For monochrome images, `MeasureReply` asks the `Measurer` for a pixel histogram
 * asynchronously and retries when a reply is invalid. For other images, `BulkHistogramResult`
 * waits for the bulk pixel memory, and `calculateHistogram` builds a 256-bin intensity histogram.
 * Both paths feed the shared `IntervalEvaluator` and end in `updateVOIGl`, which shifts the
 * clipped bin range by the pixel offset and calls `setAutoWL`. `reset` restores stored settings
 * from the image header and falls back to `apply` when the header holds none.
 */
using System;
using lornevia.imaging;
using Tags = lornevia.data.dicom.Dicom;
using System.Collections;
using lornevia.toolkit.utility;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.util
{
    public partial class AutoWindowLevel
    {
        /// <summary>
        /// Preference key read by `reset`; when it is true (the default), the header's smallest and
        /// largest pixel values are used before falling back to a histogram.
        /// </summary>
        private const string AUTOWL_USE_PIXEL_VALUES = "AutoWlUsePixelValues";


        /// <summary>
        /// Retry budget for invalid histogram replies: `count++ &lt; 4` allows four reposts, and
        /// the fifth invalid reply puts the reply into an exception state.
        /// </summary>
        public const int request = 4;
        /// <summary>
        /// Built from the same context id as `context`; it supplies bin counts, pixel offsets,
        /// histogram requests and the association map that holds request tokens.
        /// </summary>
        readonly lornevia.imaging.Measurer measurer;

        readonly ContextAspectFactory context;

        private static readonly Logger logger = Logger.getLogger("log4j.logger.lornevia.util.AutoWindowLevel");

        /// <summary>
        /// Passed by reference into every `DataPoint` this instance creates, so concurrent
        /// corrections on one instance all write into the same evaluator state.
        /// </summary>
        IntervalEvaluator intervalEvaluator;

        /// <summary>
        /// Delegates to the string constructor with the context id "#ImagingContext".
        /// </summary>
        public AutoWindowLevel()
            : this("#ImagingContext")
        {
            // do nothing.  default contextid
        }

        public AutoWindowLevel(string context)
        {
            // Starts with a `Histogram` that clips 1% of the kept bins at each end and keeps bins
            // with a count of at least 1.
            intervalEvaluator = new Histogram(this);
            // The broker result is cast to `ContextAspectFactory`, so the id must resolve to that
            // type or construction throws.
            this.context = (ContextAspectFactory)ContextBroker.bindToObject(context);
            measurer = new Measurer(context);
        }

        /// <summary>
        /// Sets the interval evaluator implementation.
        /// </summary>
        /// <param name="intervalEvaluator"></param>
        public virtual void setIntervalEvaluator(IntervalEvaluator intervalEvaluator)
        {
            // Only points created after this call get the new evaluator; points already in flight
            // keep the one they captured.
            this.intervalEvaluator = intervalEvaluator;
        }


        /// <summary>
        /// Writes center and width for the range [min, max]. For example, min 10 and max 250 give
        /// center (250+10)/2 = 130 and width |250-10+1| = 241. The +1 counts both ends of the range
        /// as inclusive.
        /// </summary>
        private static void setAutoWL(double min, double max, DataNode ps)
        {
            double Xmin = min;
            double Xmax = max;
            // When the presentation has item 0x20011068, its first data set converts both ends
            // through `ModalityTransform` before the center and width are derived.
            if (ps.contains(0x20011068))
            {
                DataSet ds = ps.getDataSetAt(0x20011068, 0);
                Xmin = ModalityTransform.toModalityValue(ds, min);
                Xmax = ModalityTransform.toModalityValue(ds, max);
            }

            double windowCenter = (Xmax + Xmin) / 2;
            double windowWidth = System.Math.Abs(Xmax - Xmin + 1.0);
            // If the presentation lacks this item, the method changes nothing and reports nothing.
            DataSet vods = ps.getDataSetAt(0x283110, 0, null);

            if (vods != null)
            {
                // The two values are set inside one begin/end update pair so that both change
                // together.
                vods.beginUpdate();
                vods.setAt(Tags.WindowCenter, 0, windowCenter);
                vods.setAt(Tags.WindowWidth, 0, windowWidth);
                vods.endUpdate();
            }
        }


        /// <summary>
        /// Receives the evaluator's minimum and maximum as histogram bin indexes. Adding the
        /// measurer's pixel offset for the image, or for its parent when the image carries
        /// 0x2001107C, moves them into pixel-value terms before they are written.
        /// </summary>
        private void updateVOIGl(DataPoint point)
        {
            double min = point.getIntervalEvaluator().minimum();
            double max = point.getIntervalEvaluator().maximum();
            DataNode image = point.getImage();

            // check if this image is a frame of cine image.  
            // If it is, then it needs to query to the frame level.
            if (image.contains(0x2001107C))
            {
                image = image.getParent();
            }
            // Query the measurer to find out the pixel offset
            double offset = measurer.getPixelOffset(image);
            min += offset;
            max += offset;

            DataNode p = point.getPresentation();
            setAutoWL(min, max, p);
        }


        public partial class ListenerData
        {
            /// <summary>
            /// Association Tag.
            /// </summary>
            public readonly string associationKey;

            /// <summary>
            /// Lets `completed` recover which image and presentation a histogram reply belongs to.
            /// </summary>
            internal readonly DataPoint point;

            /// <summary>
            /// Calling `GetType` on a null parent raises a `NullReferenceException`, so a null
            /// parent is rejected here; the same pattern recurs in the other nested constructors.
            /// </summary>
            internal ListenerData(AutoWindowLevel parent, DataPoint point, string associationKey)
            {
                if (parent == null)
                {
                    parent.GetType();
                }
                // The instance travels as the token of a histogram request; `associationKey` is
                // the map key that `completed` removes.
                this.point = point;
                this.associationKey = associationKey;
            }
        }


        /// <summary>
        /// Carries one correction request's image, presentation and evaluator between the
        /// asynchronous stages; the three references never change after construction.
        /// </summary>
        internal class DataPoint : DataTuple
        {
            private readonly DataNode imageNode;
            private readonly DataNode presentationNode;
            private readonly IntervalEvaluator intervalEvaluator;

            /// <summary>
            /// Builds a point with null image, presentation and evaluator.
            /// </summary>
            public DataPoint(AutoWindowLevel parent) :
                this(parent, null, null, null)
            {
                if (parent == null)
                {
                    parent.GetType();
                }

            }

            public DataPoint(
                AutoWindowLevel parent,
                DataNode image,
                DataNode presentation,
                IntervalEvaluator intervalEvaluator)
            {
                if (parent == null)
                    parent.GetType();

                this.imageNode = image;
                this.presentationNode = presentation;
                this.intervalEvaluator = intervalEvaluator;
            }

            public virtual DataNode getImage()
            {
                var result0 = imageNode;
                return result0;
            }

            public virtual DataNode getPresentation()
            {
                var result0 = presentationNode;
                return result0;
            }

            public virtual IntervalEvaluator getIntervalEvaluator()
            {
                var result0 = intervalEvaluator;
                return result0;
            }

            /// <summary>
            /// `image()` and `presentation()` satisfy `DataTuple` and return the same references as
            /// `getImage()` and `getPresentation()`.
            /// </summary>
            public override DataNode image()
            {
                var result0 = imageNode;
                return result0;
            }

            public override DataNode presentation()
            {
                var result0 = presentationNode;
                return result0;
            }


        }


        /// <summary>
        /// Keeps the indexes of non-empty bins and reports clipped lower and upper bounds from
        /// them.
        /// </summary>
        private class Histogram : IntervalEvaluator
        {
            /// <summary>
            /// Fraction of the kept bin count skipped at each end.
            /// </summary>
            public double percentageClip;
            /// <summary>
            /// A bin is kept only if its count is at least this value.
            /// </summary>
            public int cutOff;
            private ArrayList bins;

            /// <summary>
            /// Each call replaces the kept indexes in ascending order. For example, counts
            /// {0,3,0,5} keep [1,3]. A null array returns early and leaves the previous list in
            /// place.
            /// </summary>
            public virtual void setHistogram(int[] hists)
            {
                if (hists == null)
                {
                    return;
                }

                bins = new ArrayList();

                for (int i = 0; i < hists.Length; i++)
                {
                    if (hists[i] >= cutOff)
                    {
                        bins.Add(i);
                    }
                }

            }

            /// <summary>
            /// Requires at least one kept bin and a prior non-null `setHistogram` call. With 200
            /// kept bins, round(200*0.01) = 2, so the result is the third-lowest kept index.
            /// </summary>
            public virtual int minimum()
            {
                int min = (int)java.lang.Math.round((double)bins.Count * percentageClip);
                return (int)((int)bins[min]);
            }

            public virtual int maximum()
            {
                // With 200 kept bins, max = 200-2 = 198, and `bins[197]` is the third-highest kept
                // index, mirroring the clip in `minimum`.
                int max = bins.Count - (int)java.lang.Math.round((double)bins.Count * percentageClip);
                return (int)((int)bins[max - 1]);
            }

            public Histogram(AutoWindowLevel parent)
            {
                if (parent == null)
                {
                    parent.GetType();
                }

                percentageClip = 0.01;
                cutOff = 1;
            }
        }

        /// <summary>
        /// Drives the monochrome path. `run` issues a histogram request, and `completed` either
        /// applies the result or reposts itself until the retry budget runs out.
        /// </summary>
        private class MeasureReply : AsyncReply, java.lang.Runnable, AsyncResult.Listener
        {
            public virtual void run()
            {
                // The identity is the `DataPoint` passed to the base constructor.
                DataPoint point = (DataPoint)this.identity();

                if (point == null)
                {
                    throw new java.lang.NullPointerException("Measurer.HistogramResult failed - invalid data point");
                }

                // Bin count and pixel offset are read from the parent node when the image carries
                // 0x2001107C. The histogram itself is still requested for the image.
                DataNode toThisScope = point.getImage();
                // check if this image is a frame of cine image.  
                // If it is, then it needs to query to the frame level.
                if (point.getImage().contains(0x2001107C))
                {
                    toThisScope = point.getImage().getParent();
                }

                int Nbin = parent.measurer.getNumBins(toThisScope);
                double pixelOffset = parent.measurer.getPixelOffset(toThisScope);
                double pixelScale = 1.0;

                // The static counter makes each request's key distinct within the process; every
                // retry through `run` creates a new key.
                string token = "..oereserved.auto-window-level." + ++AutoWindowLevel.generator;
                // The measurer is registered in the connection's association map under the key
                // until `completed` removes it.
                parent.measurer.connection().getAssociation().put(token, parent.measurer);
                ListenerData data = new ListenerData(parent, point, token);

                // Pixel scale stays 1.0, so only the offset separates bin indexes from pixel
                // values, which `updateVOIGl` relies on.
                Measurer.HistogramResult r = parent.measurer.pixelHistogramData(
                    point.getImage(),
                    null,
                    Nbin,
                    pixelOffset,
                    pixelScale,
                    data);

                // Registers this object so that `completed` runs when the histogram reply arrives.
                r.notify(this);

            }

            public virtual void completed(AsyncResult result)
            {

                if (result is Measurer.HistogramResult)
                {
                    Measurer.HistogramResult reply = (Measurer.HistogramResult)result;

                    // The token is the `ListenerData` passed in `run`; anything else is an error
                    // state.
                    object token = reply.token();
                    if (token is ListenerData)
                    {
                        ListenerData data = (ListenerData)token;

                        // The association entry is removed before validity is checked, so valid
                        // and invalid replies both release it.
                        parent.measurer.connection().getAssociation().remove
                            (data.associationKey);

                        if (reply.isValid())
                        {
                            // `Bins` from the reply feeds the evaluator, which `updateVOIGl` then
                            // reads.
                            data.point.getIntervalEvaluator().setHistogram(reply.value().Bins);

                            parent.updateVOIGl(data.point);

                            // Done.
                            complete();
                        }
                        else
                        {
                            // On a busy system some of the reads may get
                            // starved
                            if (count++ < AutoWindowLevel.request)
                            {
                                // Reposts this `Runnable` with argument 200. `count` is not reset,
                                // so the budget spans every retry of this reply.
                                parent.measurer.connection().postmaster.post(this, 200);
                            }
                            else
                            {
                                state(new java.lang.IllegalStateException("Measurer.HistogramResult failed on repeated request"));
                            }
                        }
                    }
                    else
                    {
                        state(new java.lang.IllegalStateException("Invalid listener parameters?"));
                    }

                }
                else
                {
                    state(new java.lang.IllegalStateException("Reply is not an instance of Measurer.HistogramResult"));
                }


                // Each error branch above stores an exception as the state; this completes the
                // reply once so that waiters see the failure.
                if (state() is java.lang.Exception)
                {
                    // Error in process.
                    complete();
                }

            }

            /// <summary>
            /// Number of reposts so far, compared against `AutoWindowLevel.request`.
            /// </summary>
            public int count;

            private readonly AutoWindowLevel parent;

            public MeasureReply(AutoWindowLevel parent, DataPoint point) :
                base(point)
            {
                this.parent = parent;
                if (parent == null)
                {
                    parent.GetType();
                }

            }

        }


        public partial class BulkHistogramResult : AbstractAsyncResult
        {
            /// <summary>
            /// Reports the inner result's state, which holds the bulk mapping once it is obtained.
            /// </summary>
            public override object state()
            {
                return _inner.state();
            }

            /// <summary>
            /// Returns the point being corrected, not the inner result's identity.
            /// </summary>
            public override object identity()
            {
                var result0 = point;
                return result0;
            }

            /// <summary>
            /// Must be called before the result is used; it wires `_notify` to the inner result so
            /// that the histogram runs when the mapping arrives. It returns this object for
            /// chaining.
            /// </summary>
            public virtual AsyncResult init(AsyncResult inner)
            {
                _inner = inner;
                _inner.notify(_notify);
                var result1 = this;
                return result1;
            }

            public AsyncResult _inner;

            private readonly DataPoint point;

            public AsyncResult.Listener _notify;

            private readonly AutoWindowLevel parent;

            /// <summary>
            /// Bridges the completion of the inner mapping request to the histogram calculation and
            /// the completion of the outer result.
            /// </summary>
            public class MappingListener : AsyncResult.Listener
            {
                private readonly AutoWindowLevel.BulkHistogramResult parent;

                public virtual void completed(AsyncResult result)
                {
                    // The inner result's state must be a `BulkMapping`; this cast relies on that.
                    BulkMapping mapping = (BulkMapping)result.state();

                    parent.parent.calculateHistogram(parent.point, mapping);
                    // Completion happens even when `calculateHistogram` returns early because the
                    // pixel data is short.
                    parent.complete();
                }

                public MappingListener(AutoWindowLevel.BulkHistogramResult parent)
                {
                    this.parent = parent;
                    if (parent == null)
                    {
                        parent.GetType();
                    }

                }
            }

            internal BulkHistogramResult(AutoWindowLevel parent, DataPoint point)
            {
                this.parent = parent;
                if (parent == null)
                    parent.GetType();

                this.point = point;
                // The listener is created here but attached only in `init`.
                _notify = new AutoWindowLevel.BulkHistogramResult.MappingListener(this);
            }

        }

        /// <summary>
        /// Returns null, after a warning, when either node is null or the photometric
        /// interpretation is missing. Otherwise it returns the result that completes after the
        /// window has been written.
        /// </summary>
        public virtual AsyncResult correct(DataNode image, DataNode presentation)
        {
            if (image == null || presentation == null)
            {
                logger.warn("No image or presentation state.");
                return null;
            }

            DataNode toThisScope = image;

            // check if this image is a frame of cine image.  
            // If it is, then it needs to query to the frame level.
            if (image.contains(0x2001107C))
            {
                toThisScope = image.getParent();
            }


            // The value is upper-cased, so the "MONO" prefix test below ignores case.
            string description = toThisScope.getStringAt(Tags.PhotometricInterpretation, 0,
                "UNKNOWN").ToUpper();

            DataPoint point = new DataPoint(this, image, presentation, intervalEvaluator);



            // A missing interpretation defaults to "UNKNOWN" and is treated as no interpretation;
            // the warning names the value of tag 0x80018.
            if (description.Equals("UNKNOWN"))
            {
                logger.warn(new System.Text.StringBuilder().
                    Append("Photometric Interpretation is not defined for the Image [").
                    Append(toThisScope.getStringAt(0x80018, 0, "")).
                    Append("].").ToString());

                return null;
            }
            else if (description.StartsWith("MONO"))
            {
                // `run` is called synchronously, so the request is issued before the reply is
                // returned to the caller.
                MeasureReply reply = new MeasureReply(this, point);
                reply.run();
                return reply;
            }
            else
            {
                // Non-monochrome images go through the bulk pixel memory and a 256-bin
                // average-intensity histogram.
                return getBulkMapping(point);
            }


        }

        /// <summary>
        /// Performs the auto window level.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="presentation">The presentation.</param>
        /// <returns>
        /// Asynchronous results of the processing.
        /// </returns>
        public static AsyncResult apply(DataNode image, DataNode presentation)
        {
            // A fresh instance per call uses the default context and its own `Histogram`, so
            // separate `apply` calls share no evaluator state.
            AutoWindowLevel awl = new AutoWindowLevel();
            AsyncResult result = awl.correct(image, presentation);

            return result;
        }


        /// <summary>
        /// Reset the auto window level settings to the stored settings defined in the header.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="presentation">The presentation.</param>
        /// <returns>
        /// Asynchronous results of the processing.
        /// </returns>
        public static AsyncResult reset(DataNode image, 
            DataNode presentation)
        {

            // `image` is dereferenced without a null check, unlike in `correct`.
            DataNode toThisScope = image;

            // check if this image is a frame of cine image.  
            // If it is, then it needs to query to the frame level.
            if (image.contains(0x2001107C))
            {
                toThisScope = image.getParent();
            }

            // Load from Voi Lut Sequence
            if (hasValidVoiLutSequence(toThisScope))
            {
                // The first branch copies the image's VOI LUT sequence into the presentation item.
                // It removes any window center and width there first, so only the LUT remains.
                SequenceAttribute seqAttr = (SequenceAttribute)toThisScope.get(Tags.VOILUTSequence);
                DataSet vods = presentation.getDataSetAt(0x283110, 0, null);

                if (vods != null)
                {
                    vods.beginUpdate();

                    if (vods.contains(Tags.WindowCenter))
                    {
                        vods.remove(Tags.WindowCenter);
                    }

                    if (vods.contains(Tags.WindowWidth))
                    {
                        vods.remove(Tags.WindowWidth);
                    }

                    vods.set(seqAttr);
                    vods.endUpdate();
                }
            }
            else if (hasValidWidthCenter(toThisScope))
            {
                // The second branch copies only the first center and width values into the
                // presentation.
                double diw = toThisScope.getDoubleAt(Tags.WindowCenter, 0);
                double win = toThisScope.getDoubleAt(Tags.WindowWidth, 0);
                DataSet vods = presentation.getDataSetAt(0x283110, 0, null);

                if (vods != null)
                {
                    vods.beginUpdate();
                    vods.setAt(Tags.WindowCenter, 0, diw);
                    vods.setAt(Tags.WindowWidth, 0, win);
                    vods.endUpdate();
                }

            }
            else if ((toThisScope.sizeOf(0x280106, 0) > 0) &&
                (toThisScope.sizeOf(0x280107, 0) > 0)
                && Preference.getBoolean(java.lang.Class.FromType(typeof(AutoWindowLevel)), AUTOWL_USE_PIXEL_VALUES, true))
            {
                // The third branch uses the header's stored smallest and largest pixel values.
                // When min >= max, nothing is written and null is still returned.
                int min = toThisScope.getIntAt(0x280106, 0);
                int max = toThisScope.getIntAt(0x280107, 0);
                if (min < max)
                {
                    setAutoWL(min, max, presentation);
                }
            }
            // For something that does not have Voi Lut Sequence or 
            // Window Width and Center
            else
            {
                // Only this branch returns a pending result; the other branches finish
                // synchronously and return null.
                return apply(image, presentation);
            }

            return null;
        }




        /// <summary>
        /// An item fails the check when tag 0x283002 is missing or has a count other than 3, or
        /// when tag 0x283006 is missing or empty. A sequence with zero items passes.
        /// </summary>
        private static bool hasValidVoiLutSequence(DataNode source)
        {
            // This is invalid
            if (!source.contains(Tags.VOILUTSequence))
            {
                return false;
            }

            SequenceAttribute voilut = (SequenceAttribute)source.get(Tags.VOILUTSequence);

            for (int n = 0; n < voilut.size(); n++)
            {
                DataSet vods = voilut.get(n);
                DataAttribute descriptor = vods.get(0x283002);
                if (descriptor == null || descriptor.size() != 3)
                {
                    return false;
                }

                DataAttribute lutData = vods.get(0x283006);
                if (lutData == null || lutData.size() == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Valid means center and width are both present with equal, non-zero counts, the
        /// interpretation starts with "MONOCHROME", and the first width is at least 1. The prefix
        /// test is case-sensitive, unlike in `correct`.
        /// </summary>
        private static bool hasValidWidthCenter(DataNode source)
        {
            DoubleAttribute diw = (DoubleAttribute)source.get(Tags.WindowCenter);
            DoubleAttribute win = (DoubleAttribute)source.get(Tags.WindowWidth);

            if (diw == null || win == null)
            {
                return false;
            }
            else
            {
                int ndiw = diw.size();
                int nwin = win.size();

                if (ndiw <= 0 || nwin <= 0 || ndiw != nwin)
                {
                    return false;
                }
                else
                {
                    String tag = source.getStringAt
                        (Tags.PhotometricInterpretation, 0, "UNKNOWN");

                    if (!tag.StartsWith("MONOCHROME"))
                    {
                        return false;
                    }
                    else
                    {
                        return win.get(0) >= 1;
                    }
                }
            }
        }


        /// <summary>
        /// Binds the image through the context to a `MemoryBulk` and wraps its obtain request in
        /// `BulkHistogramResult`, which runs `calculateHistogram` once the mapping is ready.
        /// </summary>
        private AsyncResult getBulkMapping(DataPoint point)
        {
            DataSet image = point.getImage();
            MemoryBulk mapping = (MemoryBulk)context.bind(image);

            AsyncResult result = new BulkHistogramResult(this, point).
                init(mapping.obtain(null, true));

            return result;
        }

        /// <summary>
        /// Builds a 256-bin histogram of per-pixel RGB averages, then hands it to the evaluator and
        /// `updateVOIGl`.
        /// </summary>
        private void calculateHistogram(DataPoint point, BulkMapping mapping)
        {
            // Generates samples
            int[] bin = new int[256];
            // Rows, columns and planar configuration come from the parent node when the image
            // carries 0x2001107C.
            DataNode toThisScope = point.getImage();

            // check if this image is a frame of cine image.  
            // If it is, then it needs to query to the frame level.
            if (point.getImage().contains(0x2001107C))
            {
                toThisScope = point.getImage().getParent();
            }

            int columns = toThisScope.getIntAt(Tags.Columns, 0);
            int rows = toThisScope.getIntAt(Tags.Rows, 0);

            // mapped data is sbyte array
            sbyte[] data = new sbyte[mapping.getLength()];
            // The mapped bytes are copied before `releaseAddress`, so the loop below reads only
            // the managed copy.
            LocalMarshal.copy(mapping.obtainAddress(), mapping.getLength(), 0, data, 0);
            mapping.releaseAddress();

            // Gets the configuration of how image data is stored in MemObj.
            int mode = toThisScope.getIntAt(Tags.PlanarConfiguration, 0, 0);

            // Three samples per pixel are read for every row and column.
            long required = (long)System.Math.Max(rows, 0) * System.Math.Max(columns, 0) * 3L;
            // When the buffer holds fewer than rows*columns*3 bytes, the method warns and returns
            // without touching the histogram or the window. Negative dimensions count as zero.
            if (required > data.Length)
            {
                logger.warn(new System.Text.StringBuilder().
                    Append("Pixel data is smaller than the image dimensions for the Image [").
                    Append(toThisScope.getStringAt(0x80018, 0, "")).
                    Append("].").ToString());
                return;
            }

            // The pixel index is row + col*rows. With mode 0, each pixel's three samples sit
            // together at index*3. With any other mode, they sit in three planes, each
            // rows*columns bytes long.
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    sbyte r = 0;
                    sbyte g = 0;
                    sbyte b = 0;
                    if (mode == 0)
                    {
                        r = data[(row + col * rows) * 3 + 0];
                        g = data[(row + col * rows) * 3 + 1];
                        b = data[(row + col * rows) * 3 + 2];
                    }
                    else
                    {
                        r = data[row + col * rows + 0 * rows * columns];
                        g = data[row + col * rows + 1 * rows * columns];
                        b = data[row + col * rows + 2 * rows * columns];
                    }

                    // Masking maps signed bytes onto 0..255; for example, -1 becomes 255.
                    int ired = r & 0xFF;
                    int igreen = g & 0xFF;
                    int iblue = b & 0xFF;
                    // Integer division keeps the index in 0..255; for example, (255+0+128)/3 =
                    // 383/3 = 127.
                    int index = (ired + igreen + iblue) / 3;

                    bin[index] += 1;
                }
            }

            point.getIntervalEvaluator().setHistogram(bin);
            updateVOIGl(point);
        }


        /// <summary>
        /// `setHistogram` must run before `minimum` and `maximum`, which return bin indexes that
        /// `updateVOIGl` offsets into pixel values.
        /// </summary>
        public interface IntervalEvaluator
        {
            void setHistogram(int[] hists);

            int minimum();

            int maximum();
        }
        /// <summary>
        /// Source of the request key suffixes in `MeasureReply.run`; it is incremented before use,
        /// so the first key ends in 1.
        /// </summary>
        public static int generator = 0;
    }

}
