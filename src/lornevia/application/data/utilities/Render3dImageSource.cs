/*
 * Tracks the source image behind a 3D render image and tells a listener when that source is
 * replaced or its attributes change. It follows a chain of links: the render image's
 * CID_IMAGE_RENDER_3D child, that child's CID_GEOMETRY_SERIES child, aspect 1 of that series in
 * the volume context (a DataView), and the image of the view's first content node. Each link has a
 * connect, a disconnect and a check method, and every connect or disconnect ends by checking the
 * next link, so one change cascades down the chain. Listeners on each link re-run that link's
 * check, and sourceChanged fires only when the final image is a different node.
 */
using java.util;
using lornevia.application.core.utilities;
using lornevia.data;
using lornevia.data.model;


namespace lornevia.application.data.utilities
{
    /// <summary>
    /// Instances are connected from construction until stop() is called; start() can connect them
    /// again.
    /// </summary>
    public sealed class Render3dImageSource
    {
        #region Listener.

        /// <summary>
        /// The sink passed to the constructor may be null, in which case neither method is called.
        /// </summary>
        public interface Listener
        {
            /// <summary>
            /// Called after the resolved source image becomes a different node, including a change
            /// to or from null.
            /// </summary>
            void sourceChanged(Render3dImageSource source);
            /// <summary>
            /// Called when an attribute change is reported on the current source image while the
            /// image itself stays the same node.
            /// </summary>
            void sourceUpdated(Render3dImageSource source);
        }

        #endregion

        #region Public access methods.
        /// <summary>
        /// The five listener objects are built first because start(), run at the end, registers
        /// them; a null render image throws after they are built but before anything is connected.
        /// </summary>
        public Render3dImageSource(DataNode render3dImage, Listener sink)
        {
            render3dImageSink = new Render3dImageChangeListener(this);
            render3dModelSink = new Render3dModelChangeListener(this);
            sourceSeriesSink = new SourceSeriesChangeListener(this);
            sourceDataViewSink = new SourceDataViewChangeListener(this);
            sourceImageSink = new SourceImageChangeListener(this);

            if (render3dImage == null)
            {
                throw new lornevia.application.core.exceptions.AppIllegalArgumentException("Render3dImageSource requires non-null image.");
            }
            this.render3dImage = render3dImage;
            this.sink = sink;

            // Connecting right away means getSourceDataView and getSourceImage are resolved when
            // the constructor returns, and sourceChanged can already fire during construction if a
            // source image exists.
            start();
        }

        /// <summary>
        /// The started flag keeps repeated calls from registering the render image listener twice.
        /// </summary>
        public void start()
        {
            if (!started)
            {
                connectRender3dImage();
                started = true;
            }
        }

        /// <summary>
        /// Tears the chain down from the top; the cascade clears every later link and, if a source
        /// image was held, sends sourceChanged with getSourceImage now returning null.
        /// </summary>
        public void stop()
        {
            if (started)
            {
                disconnectRender3dImage();
                started = false;
            }
        }

        public DataNode getRender3dImage()
        {
            return render3dImage;
        }

        /// <summary>
        /// Returns the view cached by the chain, which is null when stopped or when any link is
        /// missing.
        /// </summary>
        public DataView getSourceDataView()
        {
            return sourceDataView;
        }

        /// <summary>
        /// Resolved from the cached view on each call, so it returns the same node that
        /// checkSourceDataView compares against.
        /// </summary>
        public DataNode getSourceImage()
        {
            return getSourceImage(sourceDataView);
        }

        /// <summary>
        /// Walks the same path as the instance chain once, without listening: the image, its
        /// CID_IMAGE_RENDER_3D child at index 0, that child's CID_GEOMETRY_SERIES child at index 0,
        /// then aspect 1 in the volume context. A missing render or series child yields null.
        /// </summary>
        public static DataView getSourceDataView(DataNode render3dImage)
        {
            DataSet image = DataModelUtil.getImageFromImage(render3dImage);
            DataSet geometry = image.getDataSetAt(Render3dModel.CID_IMAGE_RENDER_3D, 0, null);
            DataSet series = geometry != null ? geometry.getDataSetAt(Render3dModel.CID_GEOMETRY_SERIES, 0, null) : null;
            DataView volumeSeries = series != null ? (DataView)series.aspects(Singletons.getVolumeContext()).get(1) : null;

            return volumeSeries;
        }

        public static DataNode getSourceImage(DataNode render3dImage)
        {
            return getSourceImage(getSourceDataView(render3dImage));
        }

        /// <summary>
        /// Returns the image of the first content node in the view, or null if the view is null or
        /// has no content; the loop returns on its first pass, so later nodes are never read.
        /// </summary>
        public static DataNode getSourceImage(DataView sourceDataView)
        {
            if (sourceDataView != null)
            {
                Iterator content = sourceDataView.content().iterator();

                while (content.hasNext())
                {
                    DataNode image = (DataNode) content.next();

                    return DataModelUtil.getImageFromImage(image);
                }
            }
            return null;
        }
        #endregion

        #region Connection and disconnection of our underlying data.

        private readonly StateChangeListener render3dImageSink;
        private readonly StateChangeListener render3dModelSink;
        private readonly StateChangeListener sourceSeriesSink;
        private readonly DataSource.ChangeListener sourceDataViewSink;
        private readonly StateChangeListener sourceImageSink;

        /// <summary>
        /// Every connect method uses the same order: point the sentry at the data set, register the
        /// listener, then check the next link down.
        /// </summary>
        private void connectRender3dImage()
        {

            sentryRender3dImage.setDataSet(render3dImage);
            sentryRender3dImage.addListener(render3dImageSink);
            checkRender3dImage();
        }

        /// <summary>
        /// Removes the listener before clearing the data set, then rechecks; the check finds no
        /// child and so unwinds every later link.
        /// </summary>
        private void disconnectRender3dImage()
        {

            sentryRender3dImage.removeListener(render3dImageSink);
            sentryRender3dImage.setDataSet(null);
            checkRender3dImage();
        }

        /// <summary>
        /// Compares the model the sentry holds with the watched image's CID_IMAGE_RENDER_3D child
        /// at index 0, by reference, and only a different object causes a connect or disconnect.
        /// For example, if the image gains that child, current is null and update is not, so
        /// connectRender3dModel runs.
        /// </summary>
        private void checkRender3dImage()
        {
            DataSet current = sentryRender3dModel.getDataSet();
            DataSet update = sentryRender3dImage.getDataSet() != null ? sentryRender3dImage.getDataSet().getDataSetAt(Render3dModel.CID_IMAGE_RENDER_3D, 0, null) : null;

            if (current != update)
            {
                if (update == null)
                {
                    disconnectRender3dModel();
                }
                else
                {
                    connectRender3dModel();
                }
            }
        }

        private void connectRender3dModel()
        {

            sentryRender3dModel.setDataSet(sentryRender3dImage.getDataSet().getDataSetAt(Render3dModel.CID_IMAGE_RENDER_3D, 0, null));
            sentryRender3dModel.addListener(render3dModelSink);
            checkRender3dModel();
        }

        private void disconnectRender3dModel()
        {

            sentryRender3dModel.removeListener(render3dModelSink);
            sentryRender3dModel.setDataSet(null);
            checkRender3dModel();
        }

        /// <summary>
        /// The same reference comparison one level down, for the model's CID_GEOMETRY_SERIES child
        /// at index 0.
        /// </summary>
        private void checkRender3dModel()
        {
            DataSet current = sentrySourceSeries.getDataSet();
            DataSet update = sentryRender3dModel.getDataSet() != null ? sentryRender3dModel.getDataSet().getDataSetAt(Render3dModel.CID_GEOMETRY_SERIES, 0, null) : null;

            if (current != update)
            {
                if (update == null)
                {
                    disconnectSourceSeries();
                }
                else
                {
                    connectSourceSeries();
                }
            }
        }

        private void connectSourceSeries()
        {

            sentrySourceSeries.setDataSet(sentryRender3dModel.getDataSet().getDataSetAt(Render3dModel.CID_GEOMETRY_SERIES, 0, null));
            sentrySourceSeries.addListener(sourceSeriesSink);
            checkSourceSeries();
        }

        private void disconnectSourceSeries()
        {

            sentrySourceSeries.removeListener(sourceSeriesSink);
            sentrySourceSeries.setDataSet(null);
            checkSourceSeries();
        }

        /// <summary>
        /// Aspect 1 of the volume context must be a DataView or the cast throws; it is compared by
        /// reference with the cached sourceDataView.
        /// </summary>
        private void checkSourceSeries()
        {
            DataView current = sourceDataView;
            DataView update = sentrySourceSeries.getDataSet() != null ? (DataView)sentrySourceSeries.getDataSet().aspects(Singletons.getVolumeContext()).get(1) : null;

            if (current != update)
            {
                if (update == null)
                {
                    disconnectSourceDataView();
                }
                else
                {
                    connectSourceDataView();
                }
            }
        }

        private void connectSourceDataView()
        {

            // The view is kept in a plain field rather than a sentry and is watched through
            // DataSource change events instead of state changes.
            sourceDataView = (DataView)sentrySourceSeries.getDataSet().aspects(Singletons.getVolumeContext()).get(1);
            sourceDataView.addListener(sourceDataViewSink);
            checkSourceDataView();
        }

        private void disconnectSourceDataView()
        {

            // The listener must be removed before the field is cleared, because the field is the
            // only reference to the view being detached.
            sourceDataView.removeListener(sourceDataViewSink);
            sourceDataView = null;
            checkSourceDataView();
        }

        /// <summary>
        /// sourceChanged is sent only from here, after the image sentry has been switched, so
        /// updates for the new image are already being listened for when the sink is told.
        /// </summary>
        private void checkSourceDataView()
        {
            DataNode current = (DataNode)sentrySourceImage.getDataSet();
            // Any DataSource change on the view re-runs this check, but only a different
            // first-content image passes the reference test.
            DataNode update = getSourceImage();

            if (current != update)
            {
                if (update == null)
                {
                    disconnectSourceImage();
                }
                else
                {
                    connectSourceImage();
                }
                if (sink != null)
                {
                    sink.sourceChanged(this);
                }
            }
        }

        private void connectSourceImage()
        {

            // Calls getSourceImage again rather than reusing the checked value; both read the same
            // cached view.
            sentrySourceImage.setDataSet(getSourceImage());
            sentrySourceImage.addListener(sourceImageSink);
            // Passes false so that switching images sends no sourceUpdated; checkSourceDataView
            // sends sourceChanged for the switch instead.
            checkSourceImage(false);
        }

        private void disconnectSourceImage()
        {

            sentrySourceImage.removeListener(sourceImageSink);
            sentrySourceImage.setDataSet(null);
            checkSourceImage(false);
        }

        /// <summary>
        /// Only attribute changes on the current image pass true; with false the method does
        /// nothing.
        /// </summary>
        private void checkSourceImage(bool notify)
        {
            if (notify && sink != null)
            {
                sink.sourceUpdated(this);
            }
        }
        #endregion

        #region Change listeners.

        private sealed class Render3dImageChangeListener : StateChangeListener
        {
            public Render3dImageChangeListener(Render3dImageSource owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// One event can carry several changes, so the check may run more than once; a repeated
            /// run does nothing, because the sentry already holds the matching child.
            /// </summary>
            public void occurred(object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    AttributeStateChange change = e.get(i) as AttributeStateChange;

                    if (change != null && change.tag() == Render3dModel.CID_IMAGE_RENDER_3D)
                    {
                        owner.checkRender3dImage();
                    }
                }
            }

            private readonly Render3dImageSource owner;
        }

        private sealed class Render3dModelChangeListener : StateChangeListener
        {
            public Render3dModelChangeListener(Render3dImageSource owner)
            {
                this.owner = owner;
            }

            public void occurred(object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    AttributeStateChange change = e.get(i) as AttributeStateChange;

                    if (change != null && change.tag() == Render3dModel.CID_GEOMETRY_SERIES)
                    {
                        owner.checkRender3dModel();
                    }
                }
            }

            private readonly Render3dImageSource owner;
        }

        private sealed class SourceSeriesChangeListener : StateChangeListener
        {
            public SourceSeriesChangeListener(Render3dImageSource owner)
            {
                this.owner = owner;
            }

            public void occurred(object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    AspectStateChange change = e.get(i) as AspectStateChange;

                    // Tag 1 is the same aspect index that checkSourceSeries reads, so changes to
                    // other aspects are ignored.
                    if (change != null && change.tag() == 1)
                    {
                        owner.checkSourceSeries();
                    }
                }
            }

            private readonly Render3dImageSource owner;
        }

        private sealed class SourceDataViewChangeListener : DataSource.ChangeListener
        {
            public SourceDataViewChangeListener(Render3dImageSource owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Every change event is passed on; checkSourceDataView decides by reference whether
            /// the first image differs.
            /// </summary>
            public void occurred(DataSource dataSource, DataSource.ChangeEvent changeEvent)
            {
                owner.checkSourceDataView();
            }

            private readonly Render3dImageSource owner;
        }

        private sealed class SourceImageChangeListener : StateChangeListener
        {
            public SourceImageChangeListener(Render3dImageSource owner)
            {
                this.owner = owner;
            }

            public void occurred(object source, StateChangeEvent e)
            {
                // Folds any number of attribute changes in one event into a single sourceUpdated
                // call; other kinds of change are ignored.
                bool attributeChanged = false;

                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        attributeChanged = true;
                    }
                }
                if (attributeChanged)
                {
                    owner.checkSourceImage(true);
                }
            }

            private readonly Render3dImageSource owner;
        }
        #endregion

        #region Actual instance member variable(s).

        /// <summary>
        /// The watched render image; set once in the constructor and never null.
        /// </summary>
        private DataNode render3dImage;
        private Listener sink;
        /// <summary>
        /// Sentries for the render image, its 3D child and the series; each holds null while its
        /// link is disconnected.
        /// </summary>
        private DataSentry sentryRender3dImage = new DataSentry();
        private DataSentry sentryRender3dModel = new DataSentry();
        private DataSentry sentrySourceSeries = new DataSentry();
        /// <summary>
        /// Cached view at the end of the chain, read by getSourceImage and getSourceDataView and
        /// kept in step with its listener by connectSourceDataView and disconnectSourceDataView.
        /// </summary>
        private DataView sourceDataView = null;
        /// <summary>
        /// Holds the current source image; its data set is what checkSourceDataView compares
        /// against.
        /// </summary>
        private DataSentry sentrySourceImage = new DataSentry();
        private bool started = false;
        #endregion
    }
}
