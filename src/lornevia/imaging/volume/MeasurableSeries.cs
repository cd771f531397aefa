/*
 * Builds a series' binary volume with the Complement operation, shaped by the series' own aspects.
 * The orientation listener sets the two direction vectors, and the extents listener sets the
 * bounding box after converting it from patient to stack coordinates. Both read aspect arrays from
 * the host in the render context. The input listener instead writes true to aspect 1 in a separate
 * utility context. It is registered after the initial invokeListeners round, called directly with
 * series() as source, and removed explicitly in dispose.
 */
using System;
using lornevia.data.model;
using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;
using lornevia.toolkit.utility;

namespace lornevia.imaging.volume
{
    public class MeasurableSeries : MeasurableAspect
    {
        public static readonly int[] attributeSensors = new int[] { };
        public static readonly int[] aspectSensors = new int[] { Series.aspectSensor_Orientation, Series.aspectSensor_Size3D, Series.aspectSensor_PixelSpacing };

        #region Member variables
        private BinaryVolume bv;
        private bool disposed;

        // Listeners and dispatchers

        private Dispatcher eventDispatcher;
        /// <summary>
        /// Three listeners created once; updateExtents is registered under three keys.
        /// </summary>
        private readonly StateChangeListener updateOrientation;
        private readonly StateChangeListener updateExtents;
        private readonly StateChangeListener updateInput;
        #endregion Member variables

        #region Constructors and destructors
        public MeasurableSeries(lornevia.data.model.DataSet host, MeasurableVolumeContext factory) : base(host, factory)
        {
            bv = null;
            disposed = false;
            eventDispatcher = null;
            updateOrientation = new OrientationChangeListener(this);
            updateExtents = new ExtentsChangeListener(this);
            updateInput = new InputChangeListener(this);

            bv = BinaryVolume.newInstance(connection());
            // Complement operation; this class sets no source on bv, only vectors and a bounding
            // box.
            bv.setOperation(BinaryVolume.OperationType.Complement);
            bv.setIncrementalMode(BinaryVolume.Mode.Static);

            initializeDispatcher();
            // Initial round of listener calls over the orientation, size and pixel-spacing
            // sensors, made before updateInput is added.
            eventDispatcher.invokeListeners(sentry(), aspectSensors, attributeSensors);

            // Added outside initializeDispatcher and fired once by hand; dispose removes it under
            // the same name and key.
            eventDispatcher.addListener("volume:Series", 26, updateInput);
            updateInput.occurred(series(), null);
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
                bv = null;

                // destroy listeners
                eventDispatcher.removeListener("volume:Series", 26, updateInput);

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
                // Keys 11, 2 and 3 all rerun the extents calculation. Key 2 also reruns
                // orientation, so a change there updates both the vectors and the bounding box.
                eventDispatcher.addListener("volume:Series", 11, updateExtents);
                eventDispatcher.addListener("volume:Series", 2, updateExtents);
                eventDispatcher.addListener("volume:Series", 3, updateExtents);
                eventDispatcher.addListener("volume:Series", 2, updateOrientation);
            }
        }
        #endregion Methods related to MeasurableAspect lifecycle

        #region Methods the correspond to the Measurable interface
        public override BinaryVolumeExporter getBinaryVolume()
        {
            return bv;
        }
        #endregion Methods that correspond to the Measurable interface

        public class OrientationChangeListener : StateChangeListener
        {
            private readonly MeasurableSeries outerInstance;

            public OrientationChangeListener(MeasurableSeries outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            // input-volume.vector

            public virtual void occurred(Object source, lornevia.data.model.StateChangeEvent e)
            {
                // get vector from dataset Series::rowsDirection, Series::columnsDirection
                double[] vector = (double[])outerInstance.host().aspects(outerInstance.renderContext()).get(2);
                // The aspect array must hold at least six doubles. Elements 0–2 form the first
                // Vector and 3–5 the second; for example, {1,0,0, 0,1,0} gives (1,0,0) and
                // (0,1,0).
                outerInstance.bv.setVector(new Vector(vector[0], vector[1], vector[2]), new Vector(vector[3], vector[4], vector[5]));
            }
        }

        public class ExtentsChangeListener : StateChangeListener
        {
            private readonly MeasurableSeries outerInstance;

            public ExtentsChangeListener(MeasurableSeries outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public virtual void occurred(Object source, lornevia.data.model.StateChangeEvent e)
            {
                // get extents from dataset Series::bodyFrameExtent, and convert to stackFrame
                double[] extents = (double[])outerInstance.host().aspects(outerInstance.renderContext()).get(11);
                // A new StackTransform is built on each call from the current host and render
                // context.
                StackTransform stackTransform = new StackTransform(outerInstance.renderContext(), outerInstance.host());
                // Corners are converted separately from elements 0–2 and 3–5. For example, {0,0,0,
                // 100,200,50} gives patient corners (0,0,0) and (100,200,50), each passed through
                // patientToStack before forming Extents.
                outerInstance.bv.setBoundingBox(new Extents(new Vector(stackTransform.patientToStack(new Vector(extents[0], extents[1], extents[2]))), new Vector(stackTransform.patientToStack(new Vector(extents[3], extents[4], extents[5])))));
            }
        }

        public class InputChangeListener : StateChangeListener
        {
            private readonly MeasurableSeries outerInstance;

            public InputChangeListener(MeasurableSeries outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// Ignores its source and event arguments; it only looks up the context bound under
            /// "#VolumeMeasurerUtilityContext" and writes to the host's aspects there.
            /// </summary>
            public virtual void occurred(Object source, lornevia.data.model.StateChangeEvent e)
            {
                // get volume-setting
                lornevia.data.model.Context volumeContext = (lornevia.data.model.Context)lornevia.core.ContextBroker.bindToObject("#VolumeMeasurerUtilityContext");

                // set unknown bit so volume gets recomputed
                outerInstance.host().aspects(volumeContext).set(1, new java.lang.Boolean(true));
            }
        }
    }
}
