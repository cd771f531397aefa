/*
 * Exposes a geometry's box clipping as a binary volume. bv copies the binary volume of the
 * box-clipping dataset bound under key 537350837, or an empty volume when none is bound. The
 * single listener rebinds that child when the Geometry dataset changes under that key, and the
 * constructor's invokeListeners call gives it its first chance to run. series walks from the
 * geometry through its first parent Image to the Series its stack transform refers to.
 */
using System;
using lornevia.data.model;
using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;

namespace lornevia.imaging.volume
{
    public class MeasurableGeometry : MeasurableAspect
    {
        public static readonly int[] attributeSensors = new int[] { };
        public static readonly int[] aspectSensors = new int[] { Geometry.aspectSensor_Box };

        #region Member variables
        /// <summary>
        /// Copy operation: bv mirrors its source, which is set only by BoxClippingChangeListener.
        /// </summary>
        private BinaryVolume bv;
        private bool disposed;

        // Listeners and dispatchers

        private Dispatcher eventDispatcher;
        private MeasurableBoxClipping clipping;
        private readonly StateChangeListener updateBoxClip;
        #endregion Member variables

        #region Constructors and destructors
        public MeasurableGeometry(lornevia.data.model.DataSet host, MeasurableVolumeContext factory) : base(host, factory)
        {
            bv = null;
            disposed = false;
            eventDispatcher = null;
            clipping = null;
            updateBoxClip = new BoxClippingChangeListener(this);

            bv = BinaryVolume.newInstance(connection());
            bv.setOperation(BinaryVolume.OperationType.Copy);
            bv.setIncrementalMode(BinaryVolume.Mode.Static);

            // The dispatcher and its listener must be in place before invokeListeners, which is
            // the only call in the constructor that can set bv's source.
            initializeDispatcher();
            eventDispatcher.invokeListeners(sentry(), aspectSensors, attributeSensors);
        }
        #endregion Constructors and destructors

        #region Methods related to MeasurableAspect lifecycle


        public override void dispose()
        {
            if (!disposed)
            {
                // Set first so repeated dispose calls do nothing.
                disposed = true;

                base.dispose();

                // destroy default binary volume
                bv.setSource(null);
                bv = null;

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

        private void initializeDispatcher()
        {
            if (eventDispatcher == null)
            {
                eventDispatcher = new Dispatcher(factory());
                eventDispatcher.addSentry(sentry());
                // BoxClippingChangeListener reads the child dataset under this same key.
                eventDispatcher.addListener("volume:Geometry", 537350837, updateBoxClip);
            }
        }
        #endregion Methods related to MeasurableAspect lifecycle

        #region Methods the correspond to the Measurable interface
        public override BinaryVolumeExporter getBinaryVolume()
        {
            return bv;
        }
        #endregion Methods that correspond to the Measurable interface

        #region Utility methods
        public override Series series()
        {
            // get Series from Geometry/BoxClipping's parent, which should be an Image,
            // then the Image/StackTransform's parent, which should be a Series

            Geometry geometry = (Geometry)ImagingAspect.seek(host(), renderContext());
            // Each step can end the walk with null: no Geometry, no parent, or a first parent that
            // does not seek to an Image. Any later parents are ignored.
            if (geometry != null && geometry.getParents().Length > 0)
            {
                Image image = (Image)ImagingAspect.seek(geometry.getParents()[0].host(), renderContext());
                if (image != null)
                {
                    // The Series comes from the Image's stack transform, not from the Geometry's
                    // own ancestry.
                    return (Series)ImagingAspect.seek(image.stackTransform().series(), renderContext());
                }
            }
            return null;
        }
        #endregion Utility methods
        public class BoxClippingChangeListener : StateChangeListener
        {
            private readonly MeasurableGeometry outerInstance;

            public BoxClippingChangeListener(MeasurableGeometry outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            // bv = box-clipping binary volume

            public virtual void occurred(Object source, lornevia.data.model.StateChangeEvent e)
            {
                // get box-clipping from dataset Geometry::spatialBoundaries
                MeasurableBoxClipping newBC = (MeasurableBoxClipping)outerInstance.factory().bind(outerInstance.host().getDataSetAt(537350837, 0, null));
                // The field holds what replaceChild returns, and that value becomes the previous
                // child on the next change.
                outerInstance.clipping = (MeasurableBoxClipping)outerInstance.replaceChild(newBC, outerInstance.clipping);
                // With no box clipping bound, an empty binary volume is copied instead of leaving
                // the old source attached.
                outerInstance.bv.setSource((outerInstance.clipping == null) ? outerInstance.createEmptyBinaryVolume() : outerInstance.clipping.getBinaryVolume());
            }
        }
    }
}
