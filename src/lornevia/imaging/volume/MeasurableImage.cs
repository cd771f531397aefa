/*
 * Exposes an image's geometry as a binary volume. bv copies the binary volume of a
 * MeasurableGeometry bound from a dataset nested two levels under the image, or an empty volume
 * when that chain is incomplete. Change events under the image host name and key 537350402 rebind
 * the geometry, and invokeListeners in the constructor gives the listener its first run. The
 * sentry is a DataDomainSentry whose ImageQualifier admits datasets by name alone. series returns
 * the Series linked from the image's stack transform.
 */
using System;
using lornevia.data.model;
using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;

namespace lornevia.imaging.volume
{
    public class MeasurableImage : MeasurableAspect
    {
        public static readonly int[] attributeSensors = new int[] { };
        /// <summary>
        /// Sensors passed to invokeListeners at construction. The dispatcher itself registers only
        /// one listener, under key 537350402.
        /// </summary>
        public static readonly int[] aspectSensors = new int[] { Image.aspectSensor_Geometry, Image.aspectSensor_Reconstruction3D, Image.aspectSensor_StackTransform, Image.aspectSensor_PixelGroup };

        #region Member variables
        private BinaryVolume bv;
        private bool disposed;

        // Listeners and dispatchers

        private Dispatcher eventDispatcher;
        /// <summary>
        /// Child whose bv feeds this object's bv as source; replaced on each geometry change.
        /// </summary>
        private MeasurableGeometry geometry;
        private readonly StateChangeListener updateGeometry;
        #endregion Member variables

        #region Constructors and destructors
        public MeasurableImage(lornevia.data.model.DataSet host, MeasurableVolumeContext factory) : base(host, factory)
        {
            bv = null;
            disposed = false;
            eventDispatcher = null;
            geometry = null;
            updateGeometry = new GeometryChangeListener(this);

            bv = BinaryVolume.newInstance(connection());
            bv.setOperation(BinaryVolume.OperationType.Copy);
            bv.setIncrementalMode(BinaryVolume.Mode.Static);

            // The dispatcher is created first, then invokeListeners runs, so the geometry listener
            // is registered before the initial round that can bind the geometry.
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
                eventDispatcher.removeSentry(sentry());
            }
        }

        /// <summary>
        /// Overrides the base sentry so that ImageQualifier decides which datasets belong to this
        /// aspect's domain.
        /// </summary>
        public override lornevia.data.model.DataSentry initSentry()
        {
            return new lornevia.data.model.DataDomainSentry(host(), new ImageQualifier(this));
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
                // Keyed by Image.hostName rather than a literal string, which is the same name
                // ImageQualifier accepts.
                eventDispatcher.addListener(Image.hostName, 537350402, updateGeometry);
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
            // get Series from Image/StackTransform's parent, which should be a Series

            Image image = (Image)ImagingAspect.seek(host(), renderContext());
            // No Image gives null; otherwise the result is whatever seek finds for the stack
            // transform's series.
            if (image != null)
            {
                return (Series)ImagingAspect.seek(image.stackTransform().series(), renderContext());
            }
            return null;
        }
        #endregion Utility methods
        public class GeometryChangeListener : StateChangeListener
        {
            private readonly MeasurableImage outerInstance;

            public GeometryChangeListener(MeasurableImage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            // bv = geometry.bv

            public virtual void occurred(Object source, lornevia.data.model.StateChangeEvent e)
            {
                // get Geometry dataset nested under the Image
                lornevia.data.model.DataSet parentHost = outerInstance.host().getDataSetAt(537350401, 0, null);
                // The geometry sits under the dataset at key 537350401. When that intermediate
                // dataset is absent, null is passed on to bind.
                lornevia.data.model.DataSet geometryHost = parentHost == null ? null : parentHost.getDataSetAt(537350402, 0, null);

                MeasurableGeometry newGeom = (MeasurableGeometry)outerInstance.factory().bind(geometryHost);
                outerInstance.geometry = (MeasurableGeometry)outerInstance.replaceChild(newGeom, outerInstance.geometry);
                // Without a bound geometry, an empty binary volume becomes the source.
                outerInstance.bv.setSource((outerInstance.geometry == null) ? outerInstance.createEmptyBinaryVolume() : outerInstance.geometry.getBinaryVolume());
            }
        }

        /// <summary>
        /// Qualifier used by initSentry; it judges a candidate by its dataset name alone.
        /// </summary>
        public class ImageQualifier : lornevia.data.model.DataDomainSentry.Qualifier
        {
            private readonly MeasurableImage outerInstance;

            public ImageQualifier(MeasurableImage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
            {
                // The parent argument is never consulted. For example, a candidate named
                // "volume:Render3D" belongs under any parent, and any name other than the two
                // checked returns false.
                if (candidate.name().Equals(Image.hostName))
                {
                    return true;
                }
                else
                {
                    if (candidate.name().Equals("volume:Render3D"))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
    }
}
