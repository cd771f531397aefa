/*
 * Builds and runs a seed-based region-growing segmentation that clips a volume series, and
 * publishes its result as a full-size and a half-size binary volume on the host. Seeds and
 * parameters come from host attributes and feed a chain of toolkit objects made from the clip's
 * connection: Segment3 with an opacity profile, then Threshold3, then a dilating BinaryVolume,
 * then bvQuality and bvAgility. Listener objects registered with the dispatcher push changed
 * attribute and series values into that chain and mark that new output is expected. The chain is
 * built only when computing is requested, through a ticket booth shared per connection. It is torn
 * down when the series disappears, when computing is switched off and output has settled, or on
 * dispose. Segment progress, finish and new-output notifications move a small set of flags that
 * raise start, progress, compute-finish, finish and error events.
 */
namespace lornevia.imaging.volume {
    using System;
    using System.ComponentModel;
    using java.lang;
    using System = global::System;
    using java.util;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    
    /// <summary> <p>Segments data in a pattern similar or homologous to the input data by starting at seed
    /// voxels and growing outward based on various criteria within the data.</p>
    /// </summary>
    [JavaFlags(32)]
    [JavaInterfaces("1;lornevia/imaging/volume/Renderer3D+FuzzyRegionGrowClippingEventInterface;")]
    public class FuzzyRegionGrowClip : Clip, lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface {
        
        /// <summary>
        /// Tears down only once: disposed is set before any other step, so a second or re-entrant
        /// call returns at once. The dispatcher is cleared before the pipeline is destroyed, so
        /// attribute or series changes raised during teardown no longer reach the update methods.
        /// </summary>
        [JavaFlags(0)]
        public override void dispose() {
            FuzzyRegionGrowClip fuzzyRegionGrowClip = this;
            if (!this.disposed) {
                this.disposed = true;
                base.dispose();
                // Clearing the dispatcher drops every listener added by initializeDispatcher, so
                // none of the update methods run on a half-disposed clip.
                this.dispatcher().clear();
                fuzzyRegionGrowClip.destroyPipeline();
                // bvAgility and bvQuality outlive every pipeline, so destroyPipeline leaves them
                // alone; they are unhooked here, source and modifier first, before their
                // references are dropped.
                this.bvAgility.setSource(null);
                this.bvAgility.setModifier(null);
                this.bvAgility = null;
                this.bvQuality.setSource(null);
                this.bvQuality.setModifier(null);
                this.bvQuality = null;
                // Slots 2 and 3 hold bvQuality and bvAgility, as set by the constructor. Removing
                // both inside one beginUpdate/endUpdate pair lets the host treat the two removals
                // as a single update.
                this.host().beginUpdate();
                try {
                    this.remove(2);
                    this.remove(3);
                }
                finally {
                    // The finally block pairs endUpdate with beginUpdate even when a remove
                    // throws, so the host is not left inside an open update.
                    this.host().endUpdate();
                }
            }
        }
        
        /// <summary>
        /// Builds the dispatcher lazily and only once, then maps each watched attribute id of this
        /// clip and each watched series event id to one of the listener objects made in the
        /// constructor. Ids 537350858 and 537350860 both lead to updateOpacityMap because
        /// setOpacityValues reads both. Series events 2 and 3 re-run newSeries, 11 also rebounds
        /// the output, and 6, 7 and 8 refresh the opacity and segment values.
        /// </summary>
        [JavaFlags(4)]
        public override void initializeDispatcher() {
            if (this.eventDispatcher == null) {
                // The dispatcher is built from this clip's factory; the listener objects it
                // receives already exist because the constructor creates them.
                this.eventDispatcher = new Dispatcher(this.factory());
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350848, this.updateSeeds);
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350849, this.updateMaximumSize);
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350850, this.updateDistanceWeightType);
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350851, this.updatePathLengthWeight);
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350852, this.updateEuclideanWeight);
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350853, this.updateMinimumDensity);
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350854, this.updateMinimumMembership);
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350855, this.updateMembershipThreshold);
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350856, this.updateDilationMagnitude);
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350857, this.updateInterpolation);
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350858, this.updateOpacityMap);
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350860, this.updateOpacityMap);
                this.eventDispatcher.addListener("volume:FuzzyRegionGrowClip", 537350859, this.updateComputable);
                // Series handlers ignore the event payload and re-read the series through
                // clipping(), so they always act on the current series.
                this.eventDispatcher.addListener("volume:Series", 2, this.updateStackTransform);
                this.eventDispatcher.addListener("volume:Series", 3, this.updateStackTransform);
                this.eventDispatcher.addListener("volume:Series", 11, this.updateExtents);
                this.eventDispatcher.addListener("volume:Series", 6, this.updatePixelRescale);
                this.eventDispatcher.addListener("volume:Series", 7, this.updatePixelRescale);
                this.eventDispatcher.addListener("volume:Series", 8, this.updatePixelRescale);
            }
        }
        
        /// <summary> <p>This method is invoked when the series this object is supposed to clip has changed.</p>
        /// </summary>
        public virtual void newSeries() {
            // Three cases. With no series the pipeline is released. With computing requested and
            // no pipeline yet, one is requested through the ticket booth. With a pipeline already
            // built, the new stack is wired into the segment and every value that depends on the
            // series transform or pixel rescale is re-derived. When computable is false and no
            // pipeline exists, nothing happens.
            FuzzyRegionGrowClip fuzzyRegionGrowClip = this;
            if (this.clipping().series() == null) {
                fuzzyRegionGrowClip.destroyPipeline();
            }
            else if (this.computable && this.segment == null) {
                fuzzyRegionGrowClip.initiateCompute();
            }
            else if (this.segment != null) {
                // The stack goes in first so the setters below work against the new series.
                // setDilateControlValues re-divides the dilation by the new pixel size, and
                // setSegmentValues re-maps seeds and weights through the new stack transform.
                this.segment.setSliceStack(this.clipping().series().stack());
                fuzzyRegionGrowClip.setDilateControlValues();
                fuzzyRegionGrowClip.setSegmentValues();
                fuzzyRegionGrowClip.setOpacityValues();
            }
        }
        
        /// <summary>
        /// Reads the series extents as six values, the minimum corner x, y, z then the maximum
        /// corner, and maps both corners from patient space into stack space so the quality volume
        /// is bounded to the series. A series without extents (no slices yet) leaves the box as it is.
        /// </summary>
        private void fullOutput() {
            // The bounds are read at indices 0 to 5, so the aspect must hold at least six values.
            // The StackTransform is built from the same series host, so the box and the seeds
            // share one mapping into stack space.
            if (this.clipping().series() != null && this.clipping().series().host() != null && this.clipping().series().host().aspects(this.factory()).contains(11)) {
                double[] bounds = (double[])(object)this.clipping().series().host().aspects(this.factory()).get(11);
                lornevia.imaging.volume.StackTransform _st = new lornevia.imaging.volume.StackTransform(this.factory(), this.clipping().series().host());
                // Each corner is mapped on its own; the resulting Extents takes the mapped minimum
                // corner first and the mapped maximum corner second.
                this.bvQuality.setBoundingBox(new lornevia.toolkit.utility.Extents(new lornevia.toolkit.utility.Vector(_st.patientToStack(new lornevia.toolkit.utility.Vector(bounds[0], bounds[1], bounds[2]))), new lornevia.toolkit.utility.Vector(_st.patientToStack(new lornevia.toolkit.utility.Vector(bounds[3], bounds[4], bounds[5])))));
            }
        }
        
        /// <summary>
        /// Subscribers are kept in a multicaster that is created on the first add. A null listener
        /// is ignored. The same add, remove and raise pattern repeats for every event kind below.
        /// </summary>
        public virtual void addStartListener(lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.StartListener listener) {
            if (listener != null) {
                if (this.startListeners == null) {
                    this.startListeners = new lornevia.util.EventMulticaster();
                }
                this.startListeners.add(((java.util.EventListener)(object)listener));
            }
        }
        
        /// <summary>
        /// The multicaster is dropped once it becomes empty, so the raise method can use a null
        /// check as the no-subscribers test. Removing when nothing was ever added does nothing.
        /// </summary>
        public virtual void removeStartListener(lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.StartListener listener) {
            if (listener != null && this.startListeners != null) {
                this.startListeners.remove(((java.util.EventListener)(object)listener));
                if (this.startListeners.isEmpty()) {
                    this.startListeners = null;
                }
            }
        }
        
        /// <summary>
        /// Called from segmentProgressOccurred and segmentFinishOccurred, and only while computing
        /// is false, so subscribers see one start per run.
        /// </summary>
        private void raiseStart() {
            if (this.startListeners != null) {
                {
                    // Listeners are called one after another on the calling thread, in the order
                    // invocations() returns them, and each is cast back to the start listener
                    // type.
                    java.util.EventListener[] stepArray5 = this.startListeners.invocations();
                    for (int index = 0; index < stepArray5.Length; index++) {
                        java.util.EventListener listener = stepArray5[index];
                        ((lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.StartListener)(object)listener).occurred(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// Progress subscribers are stored in computeListeners. The field name differs from the
        /// event name, but the add, remove and raise trio works as it does for start.
        /// </summary>
        public virtual void addProgressListener(lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ProgressListener listener) {
            if (listener != null) {
                if (this.computeListeners == null) {
                    this.computeListeners = new lornevia.util.EventMulticaster();
                }
                this.computeListeners.add(((java.util.EventListener)(object)listener));
            }
        }
        
        public virtual void removeProgressListener(lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ProgressListener listener) {
            if (listener != null && this.computeListeners != null) {
                this.computeListeners.remove(((java.util.EventListener)(object)listener));
                if (this.computeListeners.isEmpty()) {
                    this.computeListeners = null;
                }
            }
        }
        
        /// <summary>
        /// Passes the segment's counters straight through. For example, pass 2 of 3 at 40 percent
        /// reaches listeners as (2, 40, 3), with no conversion to an overall percentage.
        /// </summary>
        private void raiseProgress(int currentPass, int percentageVoxelsProcessed, int totalPasses) {
            if (this.computeListeners != null) {
                {
                    java.util.EventListener[] stepArray6 = this.computeListeners.invocations();
                    for (int index = 0; index < stepArray6.Length; index++) {
                        java.util.EventListener listener = stepArray6[index];
                        ((lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ProgressListener)(object)listener).occurred(this, currentPass, percentageVoxelsProcessed, totalPasses);
                    }
                }
            }
        }
        
        /// <summary>
        /// Finish subscribers are raised from newOutputOccurred on each new output of bvQuality
        /// once the pipeline is no longer fresh, not only after a compute run.
        /// </summary>
        public virtual void addFinishListener(lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.FinishListener listener) {
            if (listener != null) {
                if (this.finishListeners == null) {
                    this.finishListeners = new lornevia.util.EventMulticaster();
                }
                this.finishListeners.add(((java.util.EventListener)(object)listener));
            }
        }
        
        public virtual void removeFinishListener(lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.FinishListener listener) {
            if (listener != null && this.finishListeners != null) {
                this.finishListeners.remove(((java.util.EventListener)(object)listener));
                if (this.finishListeners.isEmpty()) {
                    this.finishListeners = null;
                }
            }
        }
        
        /// <summary>
        /// Runs after raiseComputeFinish and after the teardown check in newOutputOccurred. A
        /// finish listener may therefore find the pipeline already destroyed when computing was
        /// switched off.
        /// </summary>
        private void raiseFinish() {
            if (this.finishListeners != null) {
                {
                    java.util.EventListener[] stepArray7 = this.finishListeners.invocations();
                    for (int index = 0; index < stepArray7.Length; index++) {
                        java.util.EventListener listener = stepArray7[index];
                        ((lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.FinishListener)(object)listener).occurred(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// Compute-finish subscribers hear once per completed segment run: segmentFinishOccurred
        /// arms computingFinished, and the next new output consumes it.
        /// </summary>
        public virtual void addComputeFinishListener(lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ComputeFinishListener listener) {
            if (listener != null) {
                if (this.computeFinishListeners == null) {
                    this.computeFinishListeners = new lornevia.util.EventMulticaster();
                }
                this.computeFinishListeners.add(((java.util.EventListener)(object)listener));
            }
        }
        
        public virtual void removeComputeFinishListener(lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ComputeFinishListener listener) {
            if (listener != null && this.computeFinishListeners != null) {
                this.computeFinishListeners.remove(((java.util.EventListener)(object)listener));
                if (this.computeFinishListeners.isEmpty()) {
                    this.computeFinishListeners = null;
                }
            }
        }
        
        private void raiseComputeFinish() {
            if (this.computeFinishListeners != null) {
                {
                    java.util.EventListener[] stepArray8 = this.computeFinishListeners.invocations();
                    for (int index = 0; index < stepArray8.Length; index++) {
                        java.util.EventListener listener = stepArray8[index];
                        ((lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ComputeFinishListener)(object)listener).occurred(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// Error subscribers receive an ErrorDetail built by ErrorDetailImpl inside
        /// segmentErrorOccurred.
        /// </summary>
        public virtual void addErrorListener(lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ErrorListener listener) {
            if (listener != null) {
                if (this.errorListeners == null) {
                    this.errorListeners = new lornevia.util.EventMulticaster();
                }
                this.errorListeners.add(((java.util.EventListener)(object)listener));
            }
        }
        
        public virtual void removeErrorListener(lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ErrorListener listener) {
            if (listener != null && this.errorListeners != null) {
                this.errorListeners.remove(((java.util.EventListener)(object)listener));
                if (this.errorListeners.isEmpty()) {
                    this.errorListeners = null;
                }
            }
        }
        
        /// <summary>
        /// newOutputExpected is cleared before listeners run, so a failed run does not hold the
        /// pipeline open. ComputableListener can then destroy the pipeline at once when computing
        /// is switched off. newOutputOccurred does not enter its teardown branch unless a
        /// compute-finish sets the flag again.
        /// </summary>
        private void raiseErrorEvent(lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ErrorDetail detail) {
            this.newOutputExpected = false;
            if (this.errorListeners != null) {
                {
                    java.util.EventListener[] stepArray9 = this.errorListeners.invocations();
                    for (int index = 0; index < stepArray9.Length; index++) {
                        java.util.EventListener listener = stepArray9[index];
                        ((lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ErrorListener)(object)listener).occurred(this, detail);
                    }
                }
            }
        }
        
        /// <summary>
        /// The first progress message marks the pipeline as no longer fresh, so new outputs from
        /// then on are reported. Only the first progress of a run, with computing still false,
        /// raises start; later messages only forward the counters.
        /// </summary>
        private void segmentProgressOccurred(lornevia.toolkit.imaging.Segment3.ComputeProgressEvent progress) {
            FuzzyRegionGrowClip fuzzyRegionGrowClip = this;
            this.freshPipeline = false;
            if (!this.computing) {
                fuzzyRegionGrowClip.raiseStart();
            }
            this.computing = true;
            // Clearing computingFinished stops a finish from an earlier run, which no new output
            // has yet consumed, from producing a compute-finish event in the middle of this run.
            this.computingFinished = false;
            fuzzyRegionGrowClip.raiseProgress(progress.currentPass, progress.percentageVoxelsProcessed, progress.totalPasses);
        }
        
        /// <summary>
        /// A run that ends without any progress message still raises start here, so subscribers see
        /// start before compute-finish. Setting computingFinished and newOutputExpected arms
        /// newOutputOccurred. The next output from bvQuality then raises compute-finish and lets
        /// the pipeline be released if computing is no longer requested.
        /// </summary>
        private void segmentFinishOccurred() {
            FuzzyRegionGrowClip fuzzyRegionGrowClip = this;
            this.freshPipeline = false;
            if (!this.computing) {
                fuzzyRegionGrowClip.raiseStart();
            }
            this.newOutputExpected = true;
            this.computing = false;
            this.computingFinished = true;
        }
        
        /// <summary>
        /// Outputs that arrive while freshPipeline is set, from construction until the first
        /// progress or finish message, are ignored, so wiring a new pipeline raises no finish
        /// events. Trace after a run: computingFinished is true, so compute-finish is raised and
        /// newOutputExpected is set. Computing is false, so the flag is cleared and, if computable
        /// is false, the pipeline is destroyed. Finish is raised last.
        /// </summary>
        private void newOutputOccurred() {
            FuzzyRegionGrowClip fuzzyRegionGrowClip = this;
            if (!this.freshPipeline) {
                if (this.computingFinished) {
                    this.computingFinished = false;
                    fuzzyRegionGrowClip.raiseComputeFinish();
                    // Re-arming newOutputExpected makes the teardown check below run in the same
                    // call that reports compute-finish.
                    this.newOutputExpected = true;
                }
                // Teardown is deferred to this point because ComputableListener will not
                // destroy the pipeline while a run is in progress or output is still expected.
                // Once the last expected output has arrived and computing is no longer requested,
                // the pipeline is released here.
                if (this.newOutputExpected && !this.computing) {
                    this.newOutputExpected = false;
                    if (!this.computable) {
                        fuzzyRegionGrowClip.destroyPipeline();
                    }
                }
                fuzzyRegionGrowClip.raiseFinish();
            }
        }
        
        /// <summary>
        /// Shared by the segment and threshold error handlers; returning true tells the proxy that
        /// the error was handled. A segment internal error with minor code 203 becomes a
        /// no-valid-seeds event, and any other minor code is left unhandled. A memory error becomes
        /// an out-of-memory event. A threshold bad-slices error is absorbed. Everything else
        /// returns false.
        /// </summary>
        public virtual bool segmentErrorOccurred(lornevia.toolkit.Proxy.Error error) {
            FuzzyRegionGrowClip fuzzyRegionGrowClip = this;
            if (error is lornevia.toolkit.imaging.Segment3.InternalError) {
                {
                    {
                        lornevia.toolkit.imaging.Segment3.InternalError internalError = (lornevia.toolkit.imaging.Segment3.InternalError)(object)error;
                        if (internalError.getMinor() == 203) {
                            // raiseErrorEvent clears newOutputExpected before notifying, so the
                            // run is treated as over for teardown purposes.
                            fuzzyRegionGrowClip.raiseErrorEvent(ErrorDetailImpl.newNoValidSeedsError());
                            return true;
                        }
                    }
                }
            }
            else {
                if (error is lornevia.toolkit.Proxy.MemoryError) {
                    fuzzyRegionGrowClip.raiseErrorEvent(ErrorDetailImpl.newOutOfMemoryError());
                    return true;
                }
                else {
                    // Bad-slices errors are accepted without an event, and newOutputExpected is
                    // left as it was.
                    if (error is lornevia.toolkit.imaging.Threshold3.BadSlicesError) {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Builds the opacity profile that the segment uses as its pixel value transformer. Profile
        /// positions are stored values multiplied by the rescale scale, so attribute values given
        /// in modality units go through storedFromModality before scaling. The method runs only
        /// once the opacity transformer and the series both exist; otherwise it returns without
        /// touching any flag.
        /// </summary>
        private void setOpacityValues() {
            if (this.opacity != null && this.clipping().series() != null) {
                lornevia.toolkit.utility.Profile profile = null;
                lornevia.data.model.DataAttribute dataAttribute = this.host().get(537350860);
                lornevia.imaging.volume.PixelRescale _pr = this.clipping().series().pixelRescale();
                double[] values = null;
                // Attribute 537350860 holds (modality value, profile value) pairs laid out flat.
                // At least four numbers, which is two points, are needed; fewer fall back to the
                // two-point ramp below. Example: {-100, 0, 300, 1} gives points at
                // storedFromModality(-100) times scale with value 0 and storedFromModality(300)
                // times scale with value 1.
                if (dataAttribute != null) {
                    values = ((double[])((double[])dataAttribute.toArray()));
                }
                if (values != null && values.Length >= 4) {
                    profile = new lornevia.toolkit.utility.Profile(lornevia.toolkit.utility.Profile.ShapePolicy.Ramp, lornevia.toolkit.utility.Profile.BoundaryPolicy.Zero, values.Length / 2);
                    int _i = 0;
                    for (; _i < values.Length; _i += 2) {
                        // Each modality value is converted to an int before storedFromModality,
                        // and each paired value is narrowed to float for the profile.
                        profile.append(_pr.storedFromModality(com.ms.vjsharp.util.Utilities.doubleToInt(values[_i])) * _pr.scale(), (float)values[_i + 1]);
                    }
                }
                // Fallback ramp from 0 at the low bound to 1 at the high bound. The bounds come
                // from attribute 537350858 when it holds exactly two ints; otherwise they are the
                // series' lowest and highest stored values mapped to modality, so by default the
                // whole range ramps from 0 to 1.
                if (profile == null) {
                    int[] mapRange = null;
                    dataAttribute = this.host().get(537350858);
                    if (dataAttribute != null) {
                        mapRange = ((int[])((int[])dataAttribute.toArray()));
                    }
                    if (mapRange == null || mapRange.Length != 2) {
                        // Both bounds are converted to modality here and back to stored values
                        // below, so the default and an attribute-supplied range go through the
                        // same path.
                        mapRange = new int[]{_pr.modalityFromStored(_pr.minStoredValue()), _pr.modalityFromStored(_pr.maxStoredValue())};
                    }
                    profile = new lornevia.toolkit.utility.Profile(lornevia.toolkit.utility.Profile.ShapePolicy.Ramp, lornevia.toolkit.utility.Profile.BoundaryPolicy.Zero, 2);
                    profile.append(_pr.storedFromModality(mapRange[0]) * _pr.scale(), 0.0F);
                    profile.append(_pr.storedFromModality(mapRange[1]) * _pr.scale(), 1.0F);
                }
                // Unlike the other setters, this one flags new output on every call, even when the
                // profile is unchanged.
                this.newOutputExpected = true;
                this.opacity.set(profile);
            }
        }
        
        /// <summary>
        /// Attribute 537350848 holds seeds as flat x, y, z triples in patient space, and each is
        /// mapped into stack space before it reaches the segment. A missing attribute clears the
        /// seeds, but only when the segment still holds some, so an empty seed list is not reset
        /// again.
        /// </summary>
        private void setSeeds() {
            if (this.segment != null) {
                lornevia.data.model.DataAttribute dataAttribute = this.host().get(537350848);
                double[] values = null;
                if (dataAttribute != null) {
                    values = ((double[])((double[])dataAttribute.toArray()));
                }
                if (values == null) {
                    if (this.segment.getSeeds().Length != 0) {
                        this.segment.setSeeds(new lornevia.toolkit.utility.Vector[0]);
                    }
                }
                else {
                    // The count uses integer division: seven numbers give two seeds, and the
                    // seventh is ignored.
                    int numberOfSeeds = values.Length / 3;
                    lornevia.toolkit.utility.Vector[] seeds = new lornevia.toolkit.utility.Vector[numberOfSeeds];
                    // The same StackTransform construction appears in setSegmentValues and
                    // setDilateControlValues, so seeds, weights and dilation size all follow one
                    // series geometry.
                    lornevia.imaging.volume.StackTransform _st = new lornevia.imaging.volume.StackTransform(this.factory(), (this.clipping().series() == null) ? null : this.clipping().series().host());
                    int index = 0;
                    for (; index < numberOfSeeds; ++index) {
                        seeds[index] = _st.patientToStack(new lornevia.toolkit.utility.Vector(values[index * 3], values[index * 3 + 1], values[index * 3 + 2]));
                    }
                    // Seeds are replaced, and new output flagged, only when the comparison with
                    // the segment's current seeds reports a difference.
                    if (!com.ms.vjsharp.lang.ObjectMethods.equals((object)this.segment.getSeeds(), (object)seeds)) {
                        this.newOutputExpected = true;
                        this.segment.setSeeds(seeds);
                    }
                }
            }
        }
        
        /// <summary>
        /// Change-only setter called from setSegmentValues. It uses segment without a null check
        /// because its caller has already made one.
        /// </summary>
        private void setDistanceMeasurement(lornevia.toolkit.imaging.Segment3.DistanceMeasurement type) {
            if (!this.segment.getDistanceMeasurement().Equals(type)) {
                this.newOutputExpected = true;
                this.segment.setDistanceMeasurement(type);
            }
        }
        
        /// <summary>
        /// Pushes every segment parameter read from host attributes and re-reads all of them on
        /// each call; this is why most attribute listeners simply call this method. Each value is
        /// compared with what the segment holds and is written, with newOutputExpected set, only
        /// when it differs. Before the pipeline exists the method does nothing.
        /// </summary>
        private void setSegmentValues() {
            FuzzyRegionGrowClip fuzzyRegionGrowClip = this;
            if (this.segment != null) {
                fuzzyRegionGrowClip.setSeeds();
                // Maximum size is stored as a whole percentage and handed over as a fraction: the
                // default 10 becomes 0.1, and 25 becomes 0.25. Dividing by 100.0 keeps the result
                // in floating point.
                int maximumSize = this.host().getIntAt(537350849, 0, 10);
                if (this.segment.getMaximumVolume() != maximumSize / 100.0) {
                    this.newOutputExpected = true;
                    this.segment.setMaximumVolume(maximumSize / 100.0);
                }
                // The type is upper-cased first, so "euclidean" and "Euclidean" both match. A
                // string other than the three known names leaves the segment's current measurement
                // unchanged.
                string distType = StringImpl.toUpperCase(this.host().getStringAt(537350850, 0, "NONE"));
                if (StringImpl.equals(distType, "NONE")) {
                    fuzzyRegionGrowClip.setDistanceMeasurement(lornevia.toolkit.imaging.Segment3.DistanceMeasurement.None);
                }
                else if (StringImpl.equals(distType, "EUCLIDEAN")) {
                    fuzzyRegionGrowClip.setDistanceMeasurement(lornevia.toolkit.imaging.Segment3.DistanceMeasurement.Euclidean);
                }
                else if (StringImpl.equals(distType, "PATH_LENGTH")) {
                    fuzzyRegionGrowClip.setDistanceMeasurement(lornevia.toolkit.imaging.Segment3.DistanceMeasurement.PathLength);
                }
                lornevia.data.model.DataAttribute dataAttribute = this.host().get(537350852);
                double[] euclideanWeight = null;
                if (dataAttribute != null) {
                    euclideanWeight = ((double[])((double[])dataAttribute.toArray()));
                }
                // The weight needs exactly three numbers, one per patient axis; anything else
                // falls back to the zero default. The vector is then multiplied by the
                // patient-to-stack matrix, so its components line up with the stack axes the
                // segment works in.
                if (euclideanWeight == null || euclideanWeight.Length != 3) {
                    euclideanWeight = this.defaultEuclideanWeight;
                }
                lornevia.imaging.volume.StackTransform _st = new lornevia.imaging.volume.StackTransform(this.factory(), (this.clipping().series() == null) ? null : this.clipping().series().host());
                lornevia.toolkit.utility.Vector ew = lornevia.toolkit.utility.Vector.multiply(_st.patientToStackMatrix(), new lornevia.toolkit.utility.Vector(euclideanWeight[0], euclideanWeight[1], euclideanWeight[2]));
                if (!this.segment.getEuclideanWeight().equals(ew)) {
                    this.newOutputExpected = true;
                    this.segment.setEuclideanWeight(ew);
                }
                // Minimum density is given in modality units. Its default is the modality value of
                // the series' lowest stored value, and it is converted to a stored value before it
                // is set.
                lornevia.imaging.volume.PixelRescale _pr = this.clipping().series().pixelRescale();
                int minStored = _pr.modalityFromStored(_pr.minStoredValue());
                int minDensity = this.host().getIntAt(537350853, 0, minStored);
                if (this.segment.getMinIntensity() != minDensity) {
                    this.newOutputExpected = true;
                    this.segment.setMinIntensity(_pr.storedFromModality(minDensity));
                }
                // The defaults 240 for minimum membership and 0.0 for path length weight are
                // literals here. They are separate from the constants of the same names below, so
                // a change of default must be made in both places.
                int minMembership = this.host().getIntAt(537350854, 0, 240);
                if (this.segment.getMinMembership() != minMembership) {
                    this.newOutputExpected = true;
                    this.segment.setMinMembership(minMembership);
                }
                double pathLengthWeight = this.host().getDoubleAt(537350851, 0, 0.0);
                if (this.segment.getPathLengthWeight() != pathLengthWeight) {
                    this.newOutputExpected = true;
                    this.segment.setPathLengthWeight(pathLengthWeight);
                }
                // The neighbourhood is not configurable: any other value found on the segment is
                // replaced with FiveEightFive.
                if (this.segment.getNeighbourhood() != lornevia.toolkit.imaging.Segment3.Neighbours.FiveEightFive) {
                    this.newOutputExpected = true;
                    this.segment.setNeighbourhood(lornevia.toolkit.imaging.Segment3.Neighbours.FiveEightFive);
                }
            }
        }
        
        /// <summary>
        /// The membership threshold defaults to 100. It is written to the threshold stage's pixel
        /// value transformer without comparing it with the current value and without flagging new
        /// output.
        /// </summary>
        private void setThresholdControlValues() {
            if (this.thresholdControl != null) {
                int membershipThreshold = this.host().getIntAt(537350855, 0, 100);
                this.thresholdControl.set(membershipThreshold, 0);
            }
        }
        
        /// <summary>
        /// Change-only setter for the threshold stage; callers must ensure that threshold is not
        /// null.
        /// </summary>
        private void setInterpolationPolicy(lornevia.toolkit.imaging.Threshold3.InterpolationPolicy policy) {
            if (!this.threshold.getInterpolationPolicy().Equals(policy)) {
                this.newOutputExpected = true;
                this.threshold.setInterpolationPolicy(policy);
            }
        }
        
        /// <summary>
        /// The recognised values, after upper-casing, are CUBIC, NEAREST_NEIGHBOR and the
        /// NEAREST_NEIGHBOUR spelling. Any other string keeps the current policy. When the
        /// attribute is absent, the default NEAREST_NEIGHBOR selects nearest-neighbour
        /// interpolation.
        /// </summary>
        private void setThresholdValues() {
            FuzzyRegionGrowClip fuzzyRegionGrowClip = this;
            if (this.threshold != null) {
                string interpolationType = StringImpl.toUpperCase(this.host().getStringAt(537350857, 0, "NEAREST_NEIGHBOR"));
                if (StringImpl.equals(interpolationType, "CUBIC")) {
                    fuzzyRegionGrowClip.setInterpolationPolicy(lornevia.toolkit.imaging.Threshold3.InterpolationPolicy.Cubic);
                }
                else if (StringImpl.equals(interpolationType, "NEAREST_NEIGHBOR") || StringImpl.equalsIgnoreCase(interpolationType, "NEAREST_NEIGHBOUR")) {
                    fuzzyRegionGrowClip.setInterpolationPolicy(lornevia.toolkit.imaging.Threshold3.InterpolationPolicy.NearestNeighbour);
                }
            }
        }
        
        /// <summary>
        /// Converts the dilation magnitude, default 8.0, into voxels by dividing by the stack pixel
        /// size on the first axis only, then picks the dilate operation. Example: 8.0 with pixel
        /// size 0.5 gives 16 voxels, so the box runs from -8 to 9 on every axis. With pixel size 10
        /// the result is 0.8 voxels, below 1, so dilate falls back to Copy and the box is left as
        /// it was.
        /// </summary>
        private void setDilateControlValues() {
            if (this.dilateControl != null) {
                double dilateVoxels = this.host().getDoubleAt(537350856, 0, 8.0);
                lornevia.imaging.volume.StackTransform _st = new lornevia.imaging.volume.StackTransform(this.factory(), (this.clipping().series() == null) ? null : this.clipping().series().host());
                // dilate is used without its own null check: constructPipeline creates it right
                // after dilateControl, and destroyPipeline drops it before dilateControl.
                dilateVoxels /= _st.stackPixelSize()[0];
                if (dilateVoxels < 1.0) {
                    // The switch to Copy does not set newOutputExpected, whereas the Dilate branch
                    // sets it when the box changes.
                    this.dilate.setOperation(lornevia.toolkit.imaging.BinaryVolume.OperationType.Copy);
                }
                else {
                    this.dilate.setOperation(lornevia.toolkit.imaging.BinaryVolume.OperationType.Dilate);
                    lornevia.toolkit.utility.Extents box = new lornevia.toolkit.utility.Extents(new lornevia.toolkit.utility.Vector(-dilateVoxels / 2.0, -dilateVoxels / 2.0, -dilateVoxels / 2.0), new lornevia.toolkit.utility.Vector(dilateVoxels / 2.0 + 1.0, dilateVoxels / 2.0 + 1.0, dilateVoxels / 2.0 + 1.0));
                    if (!this.dilateControl.getBoundingBox().equals(box)) {
                        this.newOutputExpected = true;
                        this.dilateControl.setBoundingBox(box);
                    }
                }
            }
        }
        
        /// <summary>
        /// The ticket booth is stored in the connection's association map under one fixed key and
        /// created on first use. Every FuzzyRegionGrowClip on the same connection therefore
        /// purchases from, and remits to, the same booth.
        /// </summary>
        private lornevia.util.TicketVendor venue() {
            if (!this.connection().getAssociation().containsKey(COMPUTE_TICKET_BOOTH)) {
                this.connection().getAssociation().put(COMPUTE_TICKET_BOOTH, new lornevia.util.TicketBooth());
            }
            return (lornevia.util.TicketVendor)this.connection().getAssociation().get(COMPUTE_TICKET_BOOTH);
        }
        
        /// <summary>
        /// Requests a pipeline only when none exists and the series has a stack. The holder's admit
        /// callback records the ticket and builds the pipeline; this method does not build it
        /// directly, so construction happens whenever the booth admits the holder.
        /// </summary>
        private void initiateCompute() {
            FuzzyRegionGrowClip fuzzyRegionGrowClip = this;
            if (this.segment == null && this.clipping().series() != null && this.clipping().series().stack() != null) {
                fuzzyRegionGrowClip.venue().purchase(new FuzzyRegionGrowClip.PipelineTicketHolder(this), 2147483647, this);
            }
        }
        
        /// <summary>
        /// Builds the chain stack, then segment, then threshold, then dilate, then bvQuality, with
        /// opacity, thresholdControl and dilateControl as side inputs. Order matters: opacity
        /// exists before setOpacityValues, which returns early while opacity is null, and each
        /// stage's values are set only after that stage exists. freshPipeline is raised first so
        /// that outputs produced while wiring are not reported as finish.
        /// </summary>
        private void constructPipeline() {
            FuzzyRegionGrowClip fuzzyRegionGrowClip = this;
            this.freshPipeline = true;
            this.newOutputExpected = true;
            this.opacity = lornevia.toolkit.imaging.PixelValueTransformer.newInstance(this.connection());
            fuzzyRegionGrowClip.setOpacityValues();
            // The error, progress and finish handlers are attached before the segment is
            // configured or given a stack.
            this.segment = lornevia.toolkit.imaging.Segment3.newInstance(this.connection());
            ((lornevia.toolkit.Proxy)(object)this.segment).addErrorHandler(new FuzzyRegionGrowClip.SegmentErrorHandler(this));
            this.segment.addComputeProgressListener(new FuzzyRegionGrowClip.SegmentProgressListener(this));
            this.segment.addFinishListener(new FuzzyRegionGrowClip.SegmentFinishListener(this));
            fuzzyRegionGrowClip.setSegmentValues();
            if (this.clipping().series() != null && this.clipping().series().stack() != null) {
                this.segment.setSliceStack(this.clipping().series().stack());
            }
            this.segment.setPixelValueTransformer(((lornevia.toolkit.imaging.Topology.PixelTableExporter)(object)this.opacity));
            this.thresholdControl = lornevia.toolkit.imaging.PixelValueTransformer.newInstance(this.connection());
            fuzzyRegionGrowClip.setThresholdControlValues();
            this.threshold = lornevia.toolkit.imaging.Threshold3.newInstance(this.connection());
            ((lornevia.toolkit.Proxy)(object)this.threshold).addErrorHandler(new FuzzyRegionGrowClip.ThresholdErrorHandler(this));
            fuzzyRegionGrowClip.setThresholdValues();
            // The threshold takes the segment's output as its slice stack and thresholdControl as
            // its transformer, so it works on the segment's result rather than on the series.
            this.threshold.setSliceStack(((lornevia.toolkit.imaging.Topology.StackExporter)(object)this.segment));
            this.threshold.setPixelValueTransformer(((lornevia.toolkit.imaging.Topology.PixelTableExporter)(object)this.thresholdControl));
            this.dilateControl = lornevia.toolkit.imaging.BinaryVolume.newInstance(this.connection());
            // dilateControl is a static volume. Its bounding box, set by setDilateControlValues,
            // is the modifier that dilate combines with its threshold source.
            this.dilateControl.setIncrementalMode(lornevia.toolkit.imaging.BinaryVolume.Mode.Static);
            this.dilateControl.setOperation(lornevia.toolkit.imaging.BinaryVolume.OperationType.Complement);
            this.dilate = lornevia.toolkit.imaging.BinaryVolume.newInstance(this.connection());
            this.dilate.setSource(((lornevia.toolkit.imaging.Topology.BinaryVolumeExporter)(object)this.threshold));
            this.dilate.setModifier(((lornevia.toolkit.imaging.Topology.BinaryVolumeExporter)(object)this.dilateControl));
            this.dilate.setOperation(lornevia.toolkit.imaging.BinaryVolume.OperationType.Dilate);
            // setDilateControlValues may switch dilate to Copy, overriding the Dilate set just
            // above, when the magnitude is under one voxel.
            fuzzyRegionGrowClip.setDilateControlValues();
            // Only now does bvQuality, and through it bvAgility, receive the new output.
            // destroyPipeline clears this link first.
            this.bvQuality.setSource(((lornevia.toolkit.imaging.Topology.BinaryVolumeExporter)(object)this.dilate));
        }
        
        /// <summary>
        /// Releases stages from the output end backwards: bvQuality stops reading dilate before
        /// dilate loses its inputs, and so on back to the segment. Every step is null-checked, so
        /// newSeries and dispose can call this when no pipeline exists. All run flags are reset for
        /// the next pipeline, and a held ticket is remitted to the booth.
        /// </summary>
        private void destroyPipeline() {
            FuzzyRegionGrowClip fuzzyRegionGrowClip = this;
            if (this.dilate != null) {
                this.bvQuality.setSource(null);
                this.dilate.setSource(null);
                this.dilate.setModifier(null);
                this.dilate = null;
            }
            if (this.dilateControl != null) {
                this.dilateControl = null;
            }
            if (this.threshold != null) {
                this.threshold.setSliceStack(null);
                this.threshold.setPixelValueTransformer(null);
                this.threshold = null;
            }
            if (this.thresholdControl != null) {
                this.thresholdControl = null;
            }
            if (this.segment != null) {
                // The segment's inputs are detached before it is disposed. An exception from
                // dispose is handed to ThrowableWrapper, and the reference is cleared after that.
                this.segment.setSliceStack(null);
                this.segment.setPixelValueTransformer(null);
                try {
                    ((lornevia.toolkit.Proxy)(object)this.segment).dispose();
                }
                catch (System.Exception exception) {
                    com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(exception);
                }
                this.segment = null;
            }
            if (this.opacity != null) {
                this.opacity = null;
            }
            // freshPipeline ends false, so outputs that bvQuality raises after teardown are
            // reported as finish.
            this.newOutputExpected = false;
            this.freshPipeline = false;
            this.computing = false;
            this.computingFinished = false;
            // int.MinValue marks that no ticket is held. The constructor starts with it, and admit
            // overwrites it with the booth's stub.
            if (this.ticket != -2147483648) {
                fuzzyRegionGrowClip.venue().remit(this.ticket);
                this.ticket = -2147483648;
            }
        }
        /// <summary> <p>Holds information about error conditions and events.</p>
        /// </summary>
        [JavaInterfaces("1;lornevia/imaging/volume/Renderer3D+FuzzyRegionGrowClippingEventInterface+ErrorDetail;")]
        [JavaFlags(42)]
        private class ErrorDetailImpl : lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ErrorDetail {
            
            /// <summary>
            /// Factory for the detail reported when the segment's internal error has minor code
            /// 203.
            /// </summary>
            public static lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ErrorDetail newNoValidSeedsError() {
                return new lornevia.imaging.volume.FuzzyRegionGrowClip.ErrorDetailImpl(FuzzyRegionGrowClip.ErrorDetailImpl.NO_VALID_SEEDS);
            }
            
            /// <summary>
            /// Factory for the detail reported on a memory error from either pipeline stage.
            /// </summary>
            public static lornevia.imaging.volume.Renderer3D.FuzzyRegionGrowClippingEventInterface.ErrorDetail newOutOfMemoryError() {
                return new lornevia.imaging.volume.FuzzyRegionGrowClip.ErrorDetailImpl(FuzzyRegionGrowClip.ErrorDetailImpl.OUT_OF_MEMORY);
            }
            
            /// <summary>
            /// Private, so details come only from the two factories, each with one of the two codes
            /// below.
            /// </summary>
            private ErrorDetailImpl(int type) {
                this.type = type;
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            /// <summary>
            /// Each query compares the stored code, so for any detail built here exactly one of
            /// isNoValidSeeds and isOutOfMemory is true.
            /// </summary>
            public virtual bool isNoValidSeeds() {
                return this.type == FuzzyRegionGrowClip.ErrorDetailImpl.NO_VALID_SEEDS;
            }
            
            public virtual bool isOutOfMemory() {
                return this.type == FuzzyRegionGrowClip.ErrorDetailImpl.OUT_OF_MEMORY;
            }
            
            private int type;
            private static int NO_VALID_SEEDS = 1;
            private static int OUT_OF_MEMORY = 2;
        }
        
        /// <summary>
        /// Reacts to attribute 537350859, where any non-zero value requests computing. Only a
        /// change against computable has an effect. A request starts a ticket purchase. A
        /// withdrawal destroys the pipeline at once only when no run is active and no output is
        /// pending; otherwise teardown is left to newOutputOccurred.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class ComputableListener : lornevia.data.model.StateChangeListener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public ComputableListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                int value = this.clip.host().getIntAt(537350859, 0, 0);
                bool requested = value != 0 ? true : false;
                if (this.clip.computable != requested) {
                    if (requested) {
                        this.clip.initiateCompute();
                    }
                    else if (!this.clip.computing && !this.clip.newOutputExpected) {
                        this.clip.destroyPipeline();
                    }
                    // computable is updated after acting, so initiateCompute and destroyPipeline
                    // run while the old value is still stored. newOutputOccurred reads the new
                    // value when later outputs arrive.
                    this.clip.computable = requested;
                }
            }
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Registered for series events 6, 7 and 8. Both the opacity positions and the minimum
        /// density default depend on the series pixel rescale, so both are re-derived. Neither
        /// setter does anything before the pipeline exists.
        /// </summary>
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [InnerAttribute]
        public class PixelRescaleListener : lornevia.data.model.StateChangeListener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public PixelRescaleListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.setOpacityValues();
                this.clip.setSegmentValues();
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Registered for series events 2 and 3. It re-runs newSeries, which re-wires the stack and
        /// re-maps seeds, weights and dilation through the current transform.
        /// </summary>
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [InnerAttribute]
        [JavaFlags(32)]
        public class StackTransformListener : lornevia.data.model.StateChangeListener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public StackTransformListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.newSeries();
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Registered for series event 11. After newSeries it also rebounds bvQuality through
        /// fullOutput, which needs no pipeline and so runs even when computing is off.
        /// </summary>
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [JavaFlags(32)]
        [InnerAttribute]
        public class ExtentsListener : lornevia.data.model.StateChangeListener {
            [JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private FuzzyRegionGrowClip clip;
            public ExtentsListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.newSeries();
                this.clip.fullOutput();
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Handles attribute 537350848 and re-maps only the seeds, leaving the other segment values
        /// untouched.
        /// </summary>
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [InnerAttribute]
        [JavaFlags(32)]
        public class SeedsListener : lornevia.data.model.StateChangeListener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public SeedsListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.setSeeds();
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Handles attribute 537350849. Like the distance, weight, density and membership listeners
        /// below, it re-runs all of setSegmentValues, where unchanged values are skipped by
        /// comparison.
        /// </summary>
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [JavaFlags(32)]
        [InnerAttribute]
        public class MaximumSizeListener : lornevia.data.model.StateChangeListener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public MaximumSizeListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.setSegmentValues();
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Handles attribute 537350850; the string is matched against the three known types in
        /// setSegmentValues.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class DistanceWeightTypeListener : lornevia.data.model.StateChangeListener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public DistanceWeightTypeListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.setSegmentValues();
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Handles attribute 537350851, the path length weight read by setSegmentValues with a
        /// default of 0.0.
        /// </summary>
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [InnerAttribute]
        public class PathLengthWeightListener : lornevia.data.model.StateChangeListener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public PathLengthWeightListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.setSegmentValues();
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Handles attribute 537350852. The three-value check and the patient-to-stack mapping both
        /// happen in setSegmentValues.
        /// </summary>
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [JavaFlags(32)]
        [InnerAttribute]
        public class EuclideanWeightListener : lornevia.data.model.StateChangeListener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public EuclideanWeightListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.setSegmentValues();
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Handles attribute 537350853. The value is read in modality units and converted to a
        /// stored value by setSegmentValues.
        /// </summary>
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [InnerAttribute]
        public class MinimumDensityListener : lornevia.data.model.StateChangeListener {
            [JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private FuzzyRegionGrowClip clip;
            public MinimumDensityListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.setSegmentValues();
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Handles attribute 537350854, read by setSegmentValues with a default of 240.
        /// </summary>
        [InnerAttribute]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [JavaFlags(32)]
        public class MinimumMembershipListener : lornevia.data.model.StateChangeListener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public MinimumMembershipListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.setSegmentValues();
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Handles attribute 537350855. It touches only thresholdControl, so the segment is not
        /// reconfigured.
        /// </summary>
        [InnerAttribute]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [JavaFlags(32)]
        public class MembershipThresholdListener : lornevia.data.model.StateChangeListener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public MembershipThresholdListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.setThresholdControlValues();
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Handles attribute 537350856 and re-derives the dilation box from the current pixel size.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class DilationMagnitudeListener : lornevia.data.model.StateChangeListener {
            [JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private FuzzyRegionGrowClip clip;
            public DilationMagnitudeListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.setDilateControlValues();
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Handles attribute 537350857 and changes only the threshold stage's interpolation policy.
        /// </summary>
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [InnerAttribute]
        public class InterpolationListener : lornevia.data.model.StateChangeListener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public InterpolationListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.setThresholdValues();
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Registered for both 537350858 and 537350860, so a change to either the map range or the
        /// profile points rebuilds the whole profile.
        /// </summary>
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [JavaFlags(32)]
        [InnerAttribute]
        public class OpacityMapListener : lornevia.data.model.StateChangeListener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public OpacityMapListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                this.clip.setOpacityValues();
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Attached to bvQuality in the constructor rather than to any pipeline stage, so it stays
        /// attached across pipeline rebuilds. It drives the compute-finish, teardown and finish
        /// logic in newOutputOccurred.
        /// </summary>
        [InnerAttribute]
        [JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
        [JavaFlags(32)]
        public class NewOutputListener : lornevia.toolkit.Proxy.Listener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public NewOutputListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(lornevia.toolkit.Proxy.Message message) {
                this.clip.newOutputOccurred();
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// admit stores the booth's stub before building the pipeline, so destroyPipeline can later
        /// remit it. eject is treated as an invalid state and throws IllegalStateException.
        /// </summary>
        [JavaInterfaces("1;lornevia/util/TicketHolder;")]
        [InnerAttribute]
        [JavaFlags(32)]
        public class PipelineTicketHolder : lornevia.util.TicketHolder {
            [JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private FuzzyRegionGrowClip clip;
            public PipelineTicketHolder(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void admit(lornevia.util.TicketVendor venue, int stub, object data) {
                this.clip.ticket = stub;
                this.clip.constructPipeline();
            }
            
            public virtual void eject(lornevia.util.TicketVendor venue, int stub, object data) {
                throw new java.lang.IllegalStateException("ticket should never expire");
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Delegates to segmentErrorOccurred, whose result decides whether the segment's error
        /// counts as handled.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/toolkit/Proxy+ErrorHandler;")]
        public class SegmentErrorHandler : lornevia.toolkit.Proxy.ErrorHandler {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public SegmentErrorHandler(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual bool handled(lornevia.toolkit.Proxy.Error error) {
                return this.clip.segmentErrorOccurred(error);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Each message is cast to a compute-progress event; this listener is attached only through
        /// the segment's addComputeProgressListener.
        /// </summary>
        [JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
        [JavaFlags(32)]
        [InnerAttribute]
        public class SegmentProgressListener : lornevia.toolkit.Proxy.Listener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public SegmentProgressListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(lornevia.toolkit.Proxy.Message message) {
                this.clip.segmentProgressOccurred((lornevia.toolkit.imaging.Segment3.ComputeProgressEvent)(object)message);
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Forwards the segment's finish message, which arms compute-finish for the next new
        /// output.
        /// </summary>
        [JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
        [JavaFlags(32)]
        [InnerAttribute]
        public class SegmentFinishListener : lornevia.toolkit.Proxy.Listener {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public SegmentFinishListener(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual void occurred(lornevia.toolkit.Proxy.Message message) {
                this.clip.segmentFinishOccurred();
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        /// <summary>
        /// Shares segmentErrorOccurred with the segment handler, so a memory error from
        /// thresholding raises the same out-of-memory event.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/toolkit/Proxy+ErrorHandler;")]
        public class ThresholdErrorHandler : lornevia.toolkit.Proxy.ErrorHandler {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private FuzzyRegionGrowClip clip;
            public ThresholdErrorHandler(FuzzyRegionGrowClip clip) {
                this.clip = clip;
                if (clip == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(clip);
                }
            }
            
            public virtual bool handled(lornevia.toolkit.Proxy.Error error) {
                return this.clip.segmentErrorOccurred(error);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


        }
        
        /// <summary>
        /// Set once by dispose, which returns at once on later calls.
        /// </summary>
        private bool disposed;
        
        private const int defaultComputable = 0;
        
        /// <summary> The percentage of the volume size beyond which the segmentation ceases.</summary>
        private const int defaultMaximumSize = 10;
        
        /// <summary> The distance weighting to apply when determining the segmentation.</summary>
        private const string defaultDistanceWeightType = "NONE";
        
        /// <summary> A factor by which voxels that are a certain path length from the seed voxels have their membership values weighted.
        /// </summary>
        private const double defaultPathLengthWeight = 0.0;
        
        /// <summary> A vector of three factors, one for each axis, by which voxels that are a certain Euclidean distance from the seed
        /// voxels have their membership values weighted.
        /// </summary>
        private readonly double[] defaultEuclideanWeight;
        
        /// <summary> The minimum density which voxels must have to be included in the segmentation.</summary>
        private const int defaultMinimumDensity = -32768;
        
        /// <summary> The minimum membership value which voxels must have to be included in the segmentation.</summary>
        private const int defaultMinimumMembership = 240;
        
        /// <summary> The membership value above which voxels are assumed to belong to the segmentation.</summary>
        private const int defaultMembershipThreshold = 100;
        
        /// <summary> The amount of dilation to by applied to the segmentation. If this value is less that
        /// <code>1.0</code>, no dilation is performed.
        /// </summary>
        private const double defaultDilationMagnitude = 8.0;
        
        /// <summary> Whether to use nearest neighbor interpolation or cubic interpolation in the volume.</summary>
        private const string defaultInterpolation = "NEAREST_NEIGHBOR";
        
        /// <summary>
        /// Null whenever no pipeline exists; newSeries, initiateCompute and the setters use it as
        /// the test for a built pipeline.
        /// </summary>
        private lornevia.toolkit.imaging.Segment3 segment;
        
        /// <summary>
        /// Profile transformer that feeds the segment; it is created and dropped with the pipeline.
        /// </summary>
        private lornevia.toolkit.imaging.PixelValueTransformer opacity;
        
        /// <summary>
        /// Reads the segment's output and is the source for dilate.
        /// </summary>
        private lornevia.toolkit.imaging.Threshold3 threshold;
        
        /// <summary>
        /// Carries the membership threshold into the threshold stage.
        /// </summary>
        private lornevia.toolkit.imaging.PixelValueTransformer thresholdControl;
        
        /// <summary>
        /// Final pipeline stage; bvQuality reads from it while the pipeline exists.
        /// </summary>
        private lornevia.toolkit.imaging.BinaryVolume dilate;
        
        /// <summary>
        /// Holds the dilation box used as dilate's modifier.
        /// </summary>
        private lornevia.toolkit.imaging.BinaryVolume dilateControl;
        
        /// <summary>
        /// Half-size copy of bvQuality, created in the constructor, kept for the clip's life and
        /// published in host slot 3.
        /// </summary>
        private lornevia.toolkit.imaging.BinaryVolume bvAgility;
        
        /// <summary>
        /// Full-size output published in slot 2; its source is set to dilate while a pipeline
        /// exists and cleared otherwise.
        /// </summary>
        private lornevia.toolkit.imaging.BinaryVolume bvQuality;
        
        /// <summary>
        /// Last compute request seen by ComputableListener; it starts false.
        /// </summary>
        private bool computable;
        
        /// <summary>
        /// Key in the connection's association map under which venue keeps the shared booth.
        /// </summary>
        private const string COMPUTE_TICKET_BOOTH = "..oereserved.fuzzyregiongrowclip.ticketbooth.compute";
        
        private int ticket;
        
        /// <summary>
        /// True between a run's first progress message and its finish; it gates raiseStart and
        /// blocks immediate teardown.
        /// </summary>
        private bool computing;
        
        /// <summary>
        /// Set by segmentFinishOccurred and consumed by the next new output, which raises
        /// compute-finish.
        /// </summary>
        private bool computingFinished;
        
        /// <summary>
        /// Set whenever a setter changes a pipeline input. While it or computing is set,
        /// ComputableListener does not destroy the pipeline.
        /// </summary>
        private bool newOutputExpected;
        
        /// <summary>
        /// True from construction until the first progress or finish message; while set, new
        /// outputs raise no events.
        /// </summary>
        private bool freshPipeline;
        
        /// <summary>
        /// Each multicaster below is null while it has no subscribers.
        /// </summary>
        private lornevia.util.EventMulticaster startListeners;
        
        private lornevia.util.EventMulticaster computeListeners;
        
        private lornevia.util.EventMulticaster finishListeners;
        
        private lornevia.util.EventMulticaster computeFinishListeners;
        
        private lornevia.util.EventMulticaster errorListeners;
        
        /// <summary>
        /// The listener objects are created once in the constructor and registered by
        /// initializeDispatcher, and the same instances serve for the clip's life.
        /// </summary>
        private readonly lornevia.data.model.StateChangeListener updateComputable;
        
        private readonly lornevia.data.model.StateChangeListener updatePixelRescale;
        
        private readonly lornevia.data.model.StateChangeListener updateStackTransform;
        
        private readonly lornevia.data.model.StateChangeListener updateExtents;
        
        private readonly lornevia.data.model.StateChangeListener updateSeeds;
        
        private readonly lornevia.data.model.StateChangeListener updateMaximumSize;
        
        private readonly lornevia.data.model.StateChangeListener updateDistanceWeightType;
        
        private readonly lornevia.data.model.StateChangeListener updatePathLengthWeight;
        
        private readonly lornevia.data.model.StateChangeListener updateEuclideanWeight;
        
        private readonly lornevia.data.model.StateChangeListener updateMinimumDensity;
        
        private readonly lornevia.data.model.StateChangeListener updateMinimumMembership;
        
        private readonly lornevia.data.model.StateChangeListener updateMembershipThreshold;
        
        private readonly lornevia.data.model.StateChangeListener updateDilationMagnitude;
        
        private readonly lornevia.data.model.StateChangeListener updateInterpolation;
        
        private readonly lornevia.data.model.StateChangeListener updateOpacityMap;
        
        /// <summary>
        /// Creates the two long-lived output volumes and all listener objects; the segmentation
        /// pipeline itself is not built here. bvQuality copies its source in Modify mode and
        /// reports new outputs. bvAgility is a static copy of bvQuality shrunk by half. The volumes
        /// and the clip are published on the host in one update, and sync() runs afterwards.
        /// </summary>
        public FuzzyRegionGrowClip(lornevia.imaging.volume.Clipping clipping) 
            : base(clipping) {
            this.disposed = false;
            // The default Euclidean weight is zero on every axis; setSegmentValues uses this array
            // whenever the attribute lacks exactly three values.
            double[] weight = new double[3];
            
            weight[0] = 0.0;
            weight[1] = 0.0;
            weight[2] = 0.0;
            
            this.defaultEuclideanWeight = weight;
            this.computable = false;
            this.ticket = -2147483648;
            this.computing = false;
            this.computingFinished = false;
            this.newOutputExpected = false;
            // freshPipeline starts true, so outputs bvQuality reports before any run are not
            // turned into finish events.
            this.freshPipeline = true;
            this.startListeners = null;
            this.computeListeners = null;
            this.finishListeners = null;
            this.computeFinishListeners = null;
            this.errorListeners = null;
            this.updateComputable = new FuzzyRegionGrowClip.ComputableListener(this);
            this.updatePixelRescale = new FuzzyRegionGrowClip.PixelRescaleListener(this);
            this.updateStackTransform = new FuzzyRegionGrowClip.StackTransformListener(this);
            this.updateExtents = new FuzzyRegionGrowClip.ExtentsListener(this);
            this.updateSeeds = new FuzzyRegionGrowClip.SeedsListener(this);
            this.updateMaximumSize = new FuzzyRegionGrowClip.MaximumSizeListener(this);
            this.updateDistanceWeightType = new FuzzyRegionGrowClip.DistanceWeightTypeListener(this);
            this.updatePathLengthWeight = new FuzzyRegionGrowClip.PathLengthWeightListener(this);
            this.updateEuclideanWeight = new FuzzyRegionGrowClip.EuclideanWeightListener(this);
            this.updateMinimumDensity = new FuzzyRegionGrowClip.MinimumDensityListener(this);
            this.updateMinimumMembership = new FuzzyRegionGrowClip.MinimumMembershipListener(this);
            this.updateMembershipThreshold = new FuzzyRegionGrowClip.MembershipThresholdListener(this);
            this.updateDilationMagnitude = new FuzzyRegionGrowClip.DilationMagnitudeListener(this);
            this.updateInterpolation = new FuzzyRegionGrowClip.InterpolationListener(this);
            this.updateOpacityMap = new FuzzyRegionGrowClip.OpacityMapListener(this);
            this.bvQuality = lornevia.toolkit.imaging.BinaryVolume.newInstance(this.connection());
            this.bvQuality.setOperation(lornevia.toolkit.imaging.BinaryVolume.OperationType.Copy);
            this.bvQuality.setIncrementalMode(lornevia.toolkit.imaging.BinaryVolume.Mode.Modify);
            // The new-output listener is attached once, to the volume that outlives every
            // pipeline.
            this.bvQuality.addNewListener(new FuzzyRegionGrowClip.NewOutputListener(this));
            this.bvAgility = lornevia.toolkit.imaging.BinaryVolume.newInstance(this.connection());
            this.bvAgility.setOperation(lornevia.toolkit.imaging.BinaryVolume.OperationType.Copy);
            this.bvAgility.setIncrementalMode(lornevia.toolkit.imaging.BinaryVolume.Mode.Static);
            this.bvAgility.setFactor(lornevia.toolkit.imaging.BinaryVolume.Shrink.ByHalf);
            // bvAgility reads from bvQuality rather than from a pipeline stage, so it needs no
            // rewiring when the pipeline is rebuilt.
            this.bvAgility.setSource(((lornevia.toolkit.imaging.Topology.BinaryVolumeExporter)(object)this.bvQuality));
            this.host().beginUpdate();
            try {
                // These slot numbers match those that dispose removes, and slot 1 holds the clip
                // itself. All three are set inside one update.
                this.set(2, this.bvQuality);
                this.set(3, this.bvAgility);
                this.set(1, this);
            }
            finally {
                this.host().endUpdate();
            }
            // sync() runs only after endUpdate, once all three slots are set.
            this.sync();
        }
    }
}
