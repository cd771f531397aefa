/*
 * Builds a classification's binary volume as a chain of two intersections. bvIntermediate takes
 * the box-clipping volume as source and the binary-clipping volume as modifier. bv takes
 * bvIntermediate as source and the parent volume's binary volume as modifier. Three nested
 * listeners each rebind one input dataset through the factory, swap it in with replaceChild and
 * plug its binary volume, or an empty one when it is absent, into the matching slot. The
 * dispatcher must exist before the volume listener first runs, because that listener forwards the
 * parent volume's events into this object's listenerHub. dispose unhooks both binary volumes and
 * that forwarding.
 */
using System;
using lornevia.data.model;
using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;

namespace lornevia.imaging.volume
{
    public class MeasurableClassification : MeasurableAspect
    {
        public static readonly int[] attributeSensors = new int[] { };
        /// <summary>
        /// Passed with the empty attributeSensors list to invokeListeners in the constructor.
        /// </summary>
        public static readonly int[] aspectSensors = new int[] { Classification.aspectSensor_Parents, Classification.aspectSensor_Children };

        #region Member variables
        /// <summary>
        /// Final output returned by getBinaryVolume; its source is bvIntermediate and its modifier
        /// is the parent volume's binary volume.
        /// </summary>
        private BinaryVolume bv;
        /// <summary>
        /// Clipping stage fed by box clipping as source and binary clipping as modifier; it is used
        /// only as bv's source.
        /// </summary>
        private BinaryVolume bvIntermediate;
        private bool disposed;

        // Listeners and dispatchers

        private Dispatcher eventDispatcher;
        /// <summary>
        /// Current children; each field keeps whatever replaceChild returned, so the next swap can
        /// hand it back as the previous child.
        /// </summary>
        private MeasurableBoxClipping boxClipping;
        private readonly StateChangeListener updateBoxClipping;
        private MeasurableBinaryClipping binaryClipping;
        private readonly StateChangeListener updateBinaryClipping;
        private MeasurableVolume volume;
        /// <summary>
        /// Listener objects are created once and kept readonly, so the same instances registered in
        /// initializeDispatcher are the ones called directly.
        /// </summary>
        private readonly StateChangeListener updateVolume;
        #endregion Member variables

        #region Constructors and destructors
        public MeasurableClassification(lornevia.data.model.DataSet host, MeasurableVolumeContext factory) : base(host, factory)
        {
            bv = null;
            bvIntermediate = null;
            disposed = false;
            eventDispatcher = null;
            boxClipping = null;
            updateBoxClipping = new BoxClippingChangeListener(this);
            binaryClipping = null;
            updateBinaryClipping = new BinaryClippingChangeListener(this);
            volume = null;
            updateVolume = new VolumeChangeListener(this);

            // bvIntermediate is built first because bv takes it as source further down. Both must
            // exist before any listener runs and calls setSource or setModifier on them.
            bvIntermediate = BinaryVolume.newInstance(connection());
            bvIntermediate.setOperation(BinaryVolume.OperationType.Intersect);
            bvIntermediate.setIncrementalMode(BinaryVolume.Mode.Static);

            bv = BinaryVolume.newInstance(connection());
            bv.setOperation(BinaryVolume.OperationType.Intersect);
            bv.setIncrementalMode(BinaryVolume.Mode.Static);
            bv.setSource(bvIntermediate);

            // Must come before the direct volume update, since VolumeChangeListener reads
            // eventDispatcher.listenerHub when it attaches to a parent volume.
            initializeDispatcher();
            // Hands the sentry and both sensor lists to the dispatcher for an initial round of
            // listener calls; the volume listener is then also called directly.
            eventDispatcher.invokeListeners(sentry(), aspectSensors, attributeSensors);

            // Perform an initial clipping calculation

            updateVolume.occurred(null, null);
        }
        #endregion Constructors and destructors

        #region Methods related to MeasurableAspect lifecycle


        public override void dispose()
        {
            // disposed is set before any teardown, so a second call returns at once.
            if (!disposed)
            {
                disposed = true;

                base.dispose();

                // destroy default binary volume
                if (bv != null)
                {
                    // Clearing the source and modifier drops the links to child binary volumes
                    // before the reference itself is dropped.
                    bv.setSource(null);
                    bv.setModifier(null);
                }
                bv = null;

                // destroy intermediate binary volume
                if (bvIntermediate != null)
                {
                    bvIntermediate.setSource(null);
                    bvIntermediate.setModifier(null);
                }
                bvIntermediate = null;

                // stop forwarding events from the parent volume
                if (volume != null)
                {
                    // Undoes the addListener made in VolumeChangeListener; otherwise the parent
                    // volume would keep forwarding events into a dispatcher that is about to be
                    // cleared.
                    volume.dispatcher().removeListener("volume:Volume", eventDispatcher.listenerHub);
                }

                // destroy dispatcher
                eventDispatcher.clear();
                // Reverses the addSentry made in initializeDispatcher.
                eventDispatcher.removeSentry(sentry());
            }
        }

        public virtual Dispatcher dispatcher()
        {
            return eventDispatcher;
        }

        /// <summary>
        /// Runs only while eventDispatcher is null, so listeners are never registered twice.
        /// </summary>
        private void initializeDispatcher()
        {
            if (eventDispatcher == null)
            {
                eventDispatcher = new Dispatcher(factory());
                eventDispatcher.addSentry(sentry());
                // The two clipping listeners react to volume:Classification changes under their
                // dataset keys. updateVolume reacts to volume:Volume, which reaches this
                // dispatcher through the listenerHub attached to the parent volume.
                eventDispatcher.addListener("volume:Classification", 537350790, updateBoxClipping);
                eventDispatcher.addListener("volume:Classification", 537350791, updateBinaryClipping);
                eventDispatcher.addListener("volume:Volume", 537350757, updateVolume);
            }
        }
        #endregion Methods related to MeasurableAspect lifecycle

        #region Methods the correspond to the Measurable interface
        /// <summary>
        /// Returns the live bv object, which later listener calls keep rewiring; it is null after
        /// dispose.
        /// </summary>
        public override BinaryVolumeExporter getBinaryVolume()
        {
            return bv;
        }
        #endregion Methods that correspond to the Measurable interface

        /// <summary>
        /// Feeds bvIntermediate's source, the first operand of its intersection.
        /// </summary>
        public class BoxClippingChangeListener : StateChangeListener
        {
            private readonly MeasurableClassification outerInstance;

            public BoxClippingChangeListener(MeasurableClassification outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual void occurred(Object source, lornevia.data.model.StateChangeEvent e)
            {
                // get box-clipping from dataset Classification::boxClipping
                MeasurableBoxClipping newBC = (MeasurableBoxClipping)outerInstance.factory().bind(outerInstance.host().getDataSetAt(537350790, 0, null));
                // replaceChild receives the previous child so it can swap it out; the field then
                // holds the returned value.
                outerInstance.boxClipping = (MeasurableBoxClipping)outerInstance.replaceChild(newBC, outerInstance.boxClipping);
                // An empty binary volume stands in when no box clipping is bound, so the old child
                // is not left attached as source.
                outerInstance.bvIntermediate.setSource((outerInstance.boxClipping == null) ? outerInstance.createEmptyBinaryVolume() : outerInstance.boxClipping.getBinaryVolume());
            }
        }

        /// <summary>
        /// Feeds bvIntermediate's modifier, the second operand of its intersection.
        /// </summary>
        public class BinaryClippingChangeListener : StateChangeListener
        {
            private readonly MeasurableClassification outerInstance;

            public BinaryClippingChangeListener(MeasurableClassification outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual void occurred(Object source, lornevia.data.model.StateChangeEvent e)
            {
                // get binary-clipping from dataset Classification::binaryClipping
                MeasurableBinaryClipping newBC = (MeasurableBinaryClipping)outerInstance.factory().bind(outerInstance.host().getDataSetAt(537350791, 0, null));
                outerInstance.binaryClipping = (MeasurableBinaryClipping)outerInstance.replaceChild(newBC, outerInstance.binaryClipping);
                // Uses the same empty-volume fallback as the box-clipping listener, applied to the
                // modifier slot.
                outerInstance.bvIntermediate.setModifier((outerInstance.binaryClipping == null) ? outerInstance.createEmptyBinaryVolume() : outerInstance.binaryClipping.getBinaryVolume());
            }
        }

        /// <summary>
        /// Keeps bv's modifier and the event forwarding in step with the classification's first
        /// parent.
        /// </summary>
        public class VolumeChangeListener : StateChangeListener
        {
            private readonly MeasurableClassification outerInstance;

            public VolumeChangeListener(MeasurableClassification outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual void occurred(Object source, lornevia.data.model.StateChangeEvent e)
            {
                // get volume from dataset Classification::parents[0]
                Classification classification = (Classification)ImagingAspect.seek(outerInstance.host(), outerInstance.renderContext());
                // Only the first parent counts. A missing Classification or an empty parent list
                // takes the else branch and clears the volume.
                if (classification != null && classification.getParents().Length > 0)
                {
                    MeasurableVolume newVol = (MeasurableVolume)outerInstance.factory().bind(classification.getParents()[0].host());
                    // When the bound volume is unchanged, the forwarding stays as it is and only
                    // bv's modifier is refreshed below.
                    if (newVol != outerInstance.volume)
                    {
                        // remove any listeners on the previous volume
                        if (outerInstance.volume != null)
                        {
                            // The old forwarding is removed before the new one is added, so the
                            // listenerHub hangs on at most one parent volume at a time.
                            outerInstance.volume.dispatcher().removeListener("volume:Volume", outerInstance.eventDispatcher.listenerHub);
                        }

                        // set the new volume
                        if (newVol != null)
                        {
                            newVol.dispatcher().addListener("volume:Volume", outerInstance.eventDispatcher.listenerHub);
                        }
                        outerInstance.volume = (MeasurableVolume)outerInstance.replaceChild(newVol, outerInstance.volume);
                    }
                }
                else
                {
                    // remove any listeners on the previous volume
                    if (outerInstance.volume != null)
                    {
                        outerInstance.volume.dispatcher().removeListener("volume:Volume", outerInstance.eventDispatcher.listenerHub);
                    }

                    // clear the volume
                    outerInstance.volume = (MeasurableVolume)outerInstance.replaceChild(null, outerInstance.volume);
                }
                // Runs on every path, so bv's modifier follows the current volume, or an empty
                // volume when there is none.
                outerInstance.bv.setModifier((outerInstance.volume == null) ? outerInstance.createEmptyBinaryVolume() : outerInstance.volume.getBinaryVolume());
            }
        }
    }
}
