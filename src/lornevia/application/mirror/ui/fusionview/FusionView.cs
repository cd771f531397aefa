/*
 * Fuses two input image viewers into one output viewer that shows both image sets side by side. A
 * model data set, a product supplying a mirror context, a sync scroller and several viewers
 * connect through named ports, and listener objects react to each connection. When an input data
 * view changes, the output viewlets are rebuilt in one of two ways. If both series are linked and
 * in sync they are merged by image location; otherwise each input is copied across. Offset changes
 * on the input indexers are then carried over to the output indexers so the output scrolls with
 * its inputs.
 */
using System;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using java.lang;
using java.util;
using lornevia.application.mirror.data;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.syncscroller;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.util;
using InfosetModel = lornevia.data.model.Infoset;
using InfosetDS = lornevia.data.model.DataSet;

namespace lornevia.application.mirror.ui.fusionview
{
    /// <summary>
    /// Acts as an actor with named ports; all behaviour is driven by the nested listener classes,
    /// which call back into the private methods of this class.
    /// </summary>
    [JavaInterfaces("3;lornevia/core/Actor;lornevia/core/Portal;lornevia/data/model/Context;")]
    public class FusionView : Actor, Portal, Context
    {
        // Ports
        public const string MODEL = "#ModelPort";
        /// <summary>
        /// VIEWER is collective, so several viewers hang off this one port and are told apart only
        /// by pin name, compared against the pin names stored in the model.
        /// </summary>
        public const string VIEWER = "#ViewerPort";
        public const string SYNCSCROLLER = "#SyncScrollerPort";
        /// <summary>
        /// MODEL and SYNCSCROLLER hold one wire each, VIEWER holds many, and "#ProductPort" holds
        /// the IResponseProduct that supplies the mirror context used for link checks.
        /// </summary>
        private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[] {
            new Port.Definition(MODEL, typeof(DataSet), Port.SINGULAR, 0),
            new Port.Definition(VIEWER, typeof(Viewer), Port.COLLECTIVE, 0),
            new Port.Definition(SYNCSCROLLER, typeof(SyncScroller), Port.SINGULAR, 0),
            new Port.Definition("#ProductPort", typeof(IResponseProduct), Port.SINGULAR, 0) };

        /// <summary>
        /// Every Portal method below delegates to this instance.
        /// </summary>
        private readonly PortalImpl portal;
        /// <summary>
        /// Set and cleared only by ProductPortListener; while it is null no series counts as linked
        /// and createOutputDataView leaves its output empty.
        /// </summary>
        private MirrorContext mirrorContext;

        /// <summary>
        /// viewer1 and viewer2 are the inputs and outputViewer the target; each is assigned when
        /// its pin name matches one of the model's pin strings.
        /// </summary>
        private Viewer viewer1, viewer2, outputViewer;
        private DataView dataView1, dataView2;
        /// <summary>
        /// Input indexers; their offset attribute is watched so the output can follow scrolling in
        /// either input.
        /// </summary>
        private InfosetDS indexer1, indexer2;
        private InfosetDS outputIndexer1, outputIndexer2;
        /// <summary>
        /// Created only when the output viewer connects, so outputViewer being non-null also means
        /// these viewlets exist.
        /// </summary>
        private DataViewlet outputDataView1, outputDataView2;
        private SyncScroller syncScroller;
        /// <summary>
        /// Series nodes of the first image in each input view; null while the matching view is
        /// empty.
        /// </summary>
        private DataNode series1, series2;

        /// <summary>
        /// Mode used by the last output rebuild; SeriesChangeListener compares against it so a
        /// rebuild happens only when the sync state flips.
        /// </summary>
        private bool syncScroll;
        /// <summary>
        /// Tolerance used by closeEnough; for example 1.0 and 1.0005 count as the same location,
        /// 1.0 and 1.002 do not.
        /// </summary>
        private const double EPSILON = 0.001;

        // Attribute and aspect tags
        private const int TAG_VIEWER_CONTEXT = 1074221312;
        /// <summary>
        /// Tags read from a viewer model: the context holds a list of indexer data sets, each with
        /// a qualifier naming its data pin, an integer offset, and a trail whose direction data set
        /// holds a start value.
        /// </summary>
        private const int TAG_VIEWER_INDEXER = 1074221574;
        private const int TAG_INDEXER_QUALIFIER = 1074221328;
        private const int TAG_INDEXER_OFFSET = 1074221330;
        private const int TAG_INDEXER_TRAIL = 1074221346;
        private const int TAG_TRAIL_DIRECTION = 1074221332;
        private const int TAG_DIRECTION_START = 1074221333;
        /// <summary>
        /// Both tags are removed from each copied presentation before it is put into an output
        /// viewlet.
        /// </summary>
        private const int TAG_LINK_SINK_PIN = 7340033;
        private const int TAG_FRAME_NUMBER = 7340128;
        /// <summary>
        /// These aspect tags are always read under a context object: TAG_LINK_INFO under the sync
        /// scroller, TAG_LINK under the mirror context, and TAG_IMAGE_LOCATION under this view, so
        /// the same number can stand for different aspects.
        /// </summary>
        private const int TAG_LINK_INFO = 6;
        private const int TAG_LINK = 0;
        private const int TAG_IMAGE_LOCATION = 0;

        /// <summary>
        /// Each listener wraps a back reference to this view and forwards events into its private
        /// methods.
        /// </summary>
        private Portal.Listener productPortSink;
        private Portal.Listener modelPortSink;
        private Portal.Listener viewerPortSink;
        private Portal.Listener viewerDataPortSink;
        private DataSource.ChangeListener dataViewChanged;
        private Portal.Listener syncScrollerPortSink;
        private readonly StateChangeListener indexerChangeListener;
        private readonly StateChangeListener seriesSink;


        /// <summary>
        /// Listeners are created before the portal so they can be attached right after it is built;
        /// syncScroll starts false, so the first series change that finds both series in sync
        /// triggers a rebuild.
        /// </summary>
        public FusionView()
            : base()
        {
            productPortSink = new ProductPortListener(this);
            modelPortSink = new ModelPortListener(this);
            viewerPortSink = new ViewerPortListener(this);
            viewerDataPortSink = new ViewerDataPortListener(this);
            dataViewChanged = new DataViewChangeListener(this);
            syncScrollerPortSink = new SyncScrollerPortListener(this);
            indexerChangeListener = new IndexerChangeListener(this);
            seriesSink = new SeriesChangeListener(this);

            // Setup portal and connect sinks

            portal = new PortalImpl(this, PORT_DEFINITIONS);

            // Each port gets its own listener; connections made later through port(...).connect
            // reach these listeners.
            portal.port(MODEL).addListener(modelPortSink);
            portal.port(VIEWER).addListener(viewerPortSink);
            portal.port(SYNCSCROLLER).addListener(syncScrollerPortSink);
            portal.port("#ProductPort").addListener(productPortSink);

            syncScroll = false;
        }

        /// <summary>
        /// Sorts a newly wired viewer by pin name. The pin getters read the model, so the model
        /// must be connected before any viewer connects. An input viewer is recorded and its data
        /// view looked up, while the output viewer gets two fresh viewlets wired to its data pins
        /// plus their indexers. A name matching none of the model's pins is ignored.
        /// </summary>
        private void viewerConnected(string name, Viewer viewer)
        {
            if (name.Equals(getViewerPin1()))
            {
                viewer1 = viewer;
                // Get DataView and Indexer
                getDataView(viewer, getDataPin1());
            }
            else if (name.Equals(getViewerPin2()))
            {
                viewer2 = viewer;
                // Get DataView and Indexer
                getDataView(viewer, getDataPin2());
            }
            else if (name.Equals(getOutputViewerPin()))
            {
                outputViewer = viewer;

                // Connect DataViewlets to output viewer
                outputDataView1 = new DataViewlet();
                outputDataView2 = new DataViewlet();
                string dataPin1 = getOutputDataPin1();
                string dataPin2 = getOutputDataPin2();
                // Both viewlets go on the output viewer's "#DataPort" under the output data pin
                // names taken from the model.
                viewer.port("#DataPort").connect(dataPin1, outputDataView1);
                viewer.port("#DataPort").connect(dataPin2, outputDataView2);

                // Get indexers
                outputIndexer1 = getIndexerDataSet(viewer, dataPin1);
                // Found by matching the indexer qualifier against the same pin names just used for
                // the viewlets.
                outputIndexer2 = getIndexerDataSet(viewer, dataPin2);
            }
        }

        #region Portal methods

        /// <summary>
        /// Portal members; each one forwards unchanged to the PortalImpl built in the constructor.
        /// </summary>
        public virtual Iterator ports()
        {
            Iterator iterator = portal.ports();
            return iterator;
        }

        public virtual Port port(string name)
        {
            Port port = portal.port(name);
            return port;
        }

        public virtual void addPort(Port.Definition defn)
        {
            portal.addPort(defn);
        }

        public virtual bool containsPort(string role)
        {
            bool containsPort = portal.containsPort(role);
            return containsPort;
        }

        public virtual void clear()
        {
            portal.clear();
        }

        public virtual void addListener(Portal.Listener listener)
        {
            portal.addListener(listener);
        }

        public virtual void removeListener(Portal.Listener listener)
        {
            portal.removeListener(listener);
        }
        #endregion

        #region Portal setters/getters

        public virtual DataSet getModel()
        {
            // With no pin on the model port the model is null; otherwise it is the object wired to
            // the first pin.
            DataSet model = (port(MODEL).count() <= 0) ? null : (DataSet)port(MODEL).pin(0).wire();
            return model;
        }

        /// <summary>
        /// Does nothing when the same model is already connected; otherwise the old model is
        /// disconnected before the new one is connected, so the singular port never holds two.
        /// </summary>
        public virtual void setModel(DataSet model)
        {
            DataSet currModel = getModel();
            if (currModel == model ) return;
            if (currModel != null) port(MODEL).disconnect(currModel);
            if (model != null) port(MODEL).connect(model);
        }
        #endregion

        /// <summary>
        /// Binds an input viewer's data view and indexer to slot 1 when the viewer is viewer1 and
        /// slot 2 otherwise. If the data pin is not wired yet, ViewerDataPortListener is registered
        /// on the data port and calls back here once the matching pin connects.
        /// </summary>
        private void getDataView(Viewer viewer, string dataPin)
        {
            // Get data view and indexer
            if (viewer.port("#DataPort").contains(dataPin))
            {
                DataView newView = (DataView)viewer.port("#DataPort").pin(dataPin).wire();
                InfosetDS indexer = getIndexerDataSet(viewer, dataPin);
                if (viewer == viewer1)
                {
                    dataView1 = newView;
                    indexer1 = indexer;
                }
                else
                {
                    dataView2 = newView;
                    indexer2 = indexer;
                }
                // From here on, data changes rebuild the output and offset changes on the indexer
                // scroll it.
                newView.addListener(dataViewChanged);
                indexer.addListener(indexerChangeListener);
            }
            // Data pin not connected yet, wait for it to connect
            else
            {
                viewer.port("#DataPort").addListener(viewerDataPortSink);
            }
        }

        private string getViewerPin1()
        {
            // The pin getters all read the first string value of one model attribute, defaulting
            // to "", and they require a connected model.
            string viewerPin1 = getModel().getStringAt(Model.viewerPin1, 0, "");
            return viewerPin1;
        }

        private string getViewerPin2()
        {
            string viewerPin2 = getModel().getStringAt(Model.viewerPin2, 0, "");
            return viewerPin2;
        }

        private string getDataPin1()
        {
            string dataPin1 = getModel().getStringAt(Model.dataPin1, 0, "");
            return dataPin1;
        }

        private string getDataPin2()
        {
            string dataPin2 = getModel().getStringAt(Model.dataPin2, 0, "");
            return dataPin2;
        }

        private string getOutputViewerPin()
        {
            string outputViewerPin = getModel().getStringAt(Model.outputViewerPin, 0, "");
            return outputViewerPin;
        }

        private string getOutputDataPin1()
        {
            string outputDataPin1 = getModel().getStringAt(Model.outputDataPin1, 0, "");
            return outputDataPin1;
        }

        private string getOutputDataPin2()
        {
            string outputDataPin2 = getModel().getStringAt(Model.outputDataPin2, 0, "");
            return outputDataPin2;
        }

        /// <summary>
        /// Searches the viewer model's context for the indexer whose qualifier equals the given pin
        /// name and returns the first match. Null comes back when the viewer has no model or no
        /// indexer matches.
        /// </summary>
        private InfosetDS getIndexerDataSet(Viewer viewer, string indexerPin)
        {
            if (viewer.getModel() != null)
            {
                DataSet vModel = (DataSet)viewer.getModel().getAt(TAG_VIEWER_CONTEXT, 0);
                for (int i = 0; i < vModel.sizeOf(TAG_VIEWER_INDEXER, 0); i++)
                {
                    DataSet indexer = vModel.getDataSetAt(TAG_VIEWER_INDEXER, i);
                    if (indexer.getStringAt(TAG_INDEXER_QUALIFIER, 0, "").Equals(indexerPin))
                    {
                        return indexer;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sync holds only when the scroller, both data views and both series are present and each
        /// view has at least two images. Neither first image may be a frame, and both series must
        /// be linked in the mirror context with link infos in the same group.
        /// createAlignedDataViews relies on these checks, including the two-image minimum.
        /// </summary>
        private bool seriesInSync()
        {
            if (syncScroller == null || dataView1 == null || dataView2 == null ||
                series1 == null || series2 == null)
            {
                return false;
            }
            else if (dataView1.length(0) <= 1 || dataView2.length(0) <= 1)            
            {
                return false;
            }

            DataNode d1 = dataView1.image(new DataPoint(0));
            DataNode d2 = dataView2.image(new DataPoint(0));
            // A frame in either view's first image rules out sync.
            if (ImageUtils.isFrame(d1) || ImageUtils.isFrame(d2)) return false;
            LinkInfo a1 = (LinkInfo)series1.getAspect(syncScroller, TAG_LINK_INFO);
            LinkInfo a2 = (LinkInfo)series2.getAspect(syncScroller, TAG_LINK_INFO);
            if ((isLinked(series1)) && (isLinked(series2))
                && (a1 != null && a2 != null) && ( a1.getGroupIndex() == a2.getGroupIndex()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the link aspect under the mirror context; only the integer 1 counts as linked. A
        /// missing context or a missing aspect gives false.
        /// </summary>
        private bool isLinked(DataNode series)
        {
            if (mirrorContext == null) return false;
            java.lang.Integer i = (java.lang.Integer)series.getAspect(mirrorContext, TAG_LINK);
            if (i != null)
            {
                return (i.intValue() == 1) ? true : false;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds both output viewlets in the given mode, then re-applies both input offsets. It
        /// returns early until the output viewer, scroller and both input views are all present.
        /// The begin/end update pairs bracket all puts so each viewlet is refilled in one batch.
        /// </summary>
        private void updateOutputDataViews(bool sync)
        {
            // must have output and data pins connected (not nec. in that order)
            if (outputViewer == null || syncScroller == null || dataView1 == null || dataView2 == null)
            {
                return;
            }
            // Recorded before rebuilding because scrollOutput picks its mapping from this field.
            syncScroll = sync;
            outputDataView1.beginUpdate();
            outputDataView2.beginUpdate();
            // If series sync'ed then create aligned DataViews
            if (sync)
            {
                createAlignedDataViews();
            }
            else
            {
                createOutputDataView(dataView1, outputDataView1);
                createOutputDataView(dataView2, outputDataView2);
            }
            outputDataView1.endUpdate();
            outputDataView2.endUpdate();
            // Realigns the output with both inputs' current positions, since the rebuild cleared
            // the viewlets.
            scrollOutput(indexer1);
            scrollOutput(indexer2);
        }

        /// <summary>
        /// Unsynced mode: clears the viewlet, then copies every input image with a trimmed
        /// presentation. The viewlet stays empty when there is no mirror context or its source has
        /// no content.
        /// </summary>
        private void createOutputDataView(DataView inputDataView, DataViewlet outputDataView)
        {
            outputDataView.clear();
            if (mirrorContext != null && mirrorContext.getSource().content().size() > 0)
            {
                for (int i = 0; i < inputDataView.length(0); i++)
                {
                    DataNode image = inputDataView.image(new DataPoint(i));
                    DataNode presentation = inputDataView.presentation(image);
                    // strip the sinkport and framenumber from the presentation in order to 
                    // prevent intf.input plugin from displaying the frames
                    DataNode presClone = (DataNode)presentation.copy();
                    presClone.remove(TAG_LINK_SINK_PIN);
                    presClone.remove(TAG_FRAME_NUMBER);
                    outputDataView.put(image, presClone);
                }
            }
        }

        /// <summary>
        /// Maps an input indexer's offset onto the output indexers. When synced, the input image's
        /// location is found and both output indexers jump to the output row nearest that location,
        /// with trail starts reset to 0. When not synced, output offsets stay 0 and only the
        /// matching output indexer's trail start follows the input offset.
        /// </summary>
        private void scrollOutput(InfosetDS indexer)
        {
            // Defaults to 0 when the offset attribute is missing.
            int offset = indexer.getIntAt(TAG_INDEXER_OFFSET, 0, 0);

            if (syncScroll)
            {
                setTrailStart(outputIndexer1, 0);
                setTrailStart(outputIndexer2, 0);

                double imageLocation;
                // Any indexer other than indexer1 is handled as view 2.
                if (indexer == indexer1)
                {
                    // An empty view has no image to locate, so the method stops after the trail
                    // starts were reset.
                    if (dataView1.length(0) == 0) return;
                    DataNode i1 = dataView1.image(new DataPoint(offset));
                    LinkInfo a = (LinkInfo)series1.getAspect(syncScroller, TAG_LINK_INFO);
                    imageLocation = a.getImageLocation(i1);
                }
                else
                {
                    if (dataView2.length(0) == 0) return;
                    DataNode i2 = dataView2.image(new DataPoint(offset));
                    LinkInfo a = (LinkInfo)series2.getAspect(syncScroller, TAG_LINK_INFO);
                    imageLocation = a.getImageLocation(i2);
                }
                // Both outputs get the same offset because aligned rows share one location across
                // the two viewlets.
                int outputOffset = getOutputImageOffset(imageLocation);
                setIndexerOffset(outputIndexer1, outputOffset);
                setIndexerOffset(outputIndexer2, outputOffset);
            }
            else
            {
                setIndexerOffset(outputIndexer1, 0);
                setIndexerOffset(outputIndexer2, 0);
                // Only the output half belonging to the scrolled input moves; the other keeps its
                // own trail start.
                InfosetDS outIndexer = (indexer == indexer1) ? outputIndexer1 : outputIndexer2;
                setTrailStart(outIndexer, offset);
            }
        }

        /// <summary>
        /// Tracks the series of a view's images: an empty view drops its series and unregisters the
        /// series listener. Otherwise ImageUtils.getSeries supplies the node, which is listened to
        /// so link changes can toggle sync.
        /// </summary>
        private void getSeries(DataView dataView)
        {
            // Any view other than dataView1 updates slot 2.
            if (dataView.length(0) == 0)
            {
                if (dataView == dataView1)
                {
                    if (series1 != null) series1.removeListener(seriesSink);
                    series1 = null;
                }
                else
                {
                    if (series2 != null) series2.removeListener(seriesSink);
                    series2 = null;
                }
            }
            else
            {
                DataNode dn = ImageUtils.getSeries(dataView);
                dn.addListener(seriesSink);
                if (dataView == dataView1)
                {
                    series1 = dn;
                }
                else
                {
                    series2 = dn;
                }
            }
        }

        private bool closeEnough(double a, double b)
        {
            return (java.lang.Math.abs(a - b) < EPSILON) ? true : false;
        }

        /// <summary>
        /// Writes the direction start only when it differs, and does nothing when the trail or its
        /// direction is missing.
        /// </summary>
        private void setTrailStart(InfosetDS indexer, int offset)
        {
            InfosetDS trail = indexer.getDataSetAt(TAG_INDEXER_TRAIL, 0, null);
            if (trail != null)
            {
                InfosetDS direction = trail.getDataSetAt(TAG_TRAIL_DIRECTION, 0, null);
                if (direction != null)
                {
                    if (direction.getIntAt(TAG_DIRECTION_START, 0, 0) != offset)
                    {
                        direction.set(TAG_DIRECTION_START, new int[]{offset});
                    }
                }
            }
        }

        /// <summary>
        /// Writes only when the offset actually changes, so repeated calls with the same offset
        /// leave the indexer untouched.
        /// </summary>
        private void setIndexerOffset(InfosetDS indexer, int offset)
        {
            int indexerOffset = indexer.getIntAt(TAG_INDEXER_OFFSET, 0, 0);
            if (offset != indexerOffset)
            {
                indexer.setAt(TAG_INDEXER_OFFSET, 0, offset);
            }
        }

        /// <summary>
        /// Finds the row of output viewlet 1 whose stored location is nearest the given one. The
        /// scan stops once the distance stops shrinking, so it assumes the locations run in one
        /// direction. Example with rows at 0, 2, 3 and 4 and a target of 2.6: the distances are
        /// 2.6, 0.6, 0.4 and then 1.4, so it returns 2. On a tie the earlier row wins.
        /// </summary>
        private int getOutputImageOffset(double location)
        {
            DataNode image = outputDataView1.image(new DataPoint(0));
            double imageLocation = ((java.lang.Double)image.getAspect(this, TAG_IMAGE_LOCATION)).doubleValue();
            double diff = java.lang.Math.abs(location - imageLocation);
            for (int i = 1; i < outputDataView1.length(0); i++)
            {
                image = outputDataView1.image(new DataPoint(i));
                imageLocation = ((java.lang.Double)image.getAspect(this, TAG_IMAGE_LOCATION)).doubleValue();
                double newDiff = java.lang.Math.abs(location - imageLocation);
                if (diff <= newDiff) return i - 1;
                else diff = newDiff;
            }
            // Reached when distances kept shrinking to the last row, which is then the nearest.
            return outputDataView1.length(0) - 1;
        }

        /// <summary>
        /// Synced mode: merges both views into rows of equal location, walking them like a merge of
        /// two sorted lists. Each row gives the same location aspect to one image in each viewlet,
        /// so index i in viewlet 1 and viewlet 2 always correspond. The caller's seriesInSync check
        /// guarantees both series, both link infos and at least two images per view.
        /// </summary>
        private void createAlignedDataViews()
        {
            ContextAspectFactory imagingContext = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");            
            // Get SyncScrollerContext from series so we can get locations
            LinkInfo a1 = (LinkInfo)series1.getAspect(syncScroller, TAG_LINK_INFO);
            LinkInfo a2 = (LinkInfo)series2.getAspect(syncScroller, TAG_LINK_INFO);
            outputDataView1.clear();
            outputDataView2.clear();

            // We clone the series because otherwise changing the indices of the image parents will cause acks when we remove the cloned images from the 
            // output viewlets
            DataNode oldStudy1 = series1.getParent();
            DataNode pat1 = oldStudy1.getParent();
            DataNode newPatient1 = (DataNode)pat1.MemberwiseClone();
            DataNode newStudy1 = (DataNode)oldStudy1.MemberwiseClone();
            DataNode newSeries1 = (DataNode)series1.MemberwiseClone();
            // Each side gets its own patient/study/series chain; the output images are re-parented
            // under newSeries1 or newSeries2.
            newSeries1.setParent(newStudy1);
            newStudy1.setParent(newPatient1);
            DataNode oldStudy2 = series2.getParent();
            DataNode pat2 = oldStudy2.getParent();
            DataNode newPatient2 = (DataNode)pat2.MemberwiseClone();
            DataNode newStudy2 = (DataNode)oldStudy2.MemberwiseClone();
            DataNode newSeries2 = (DataNode)series2.MemberwiseClone();
            newSeries2.setParent(newStudy2);
            newStudy2.setParent(newPatient2);

            // Sort direction comes from the first two images of view 1, read through a1, and is
            // applied to both views.
            DataNode i1 = dataView1.image(new DataPoint(0));
            DataNode i2 = dataView1.image(new DataPoint(1));
            double l1 = a1.getImageLocation(i1);
            double l2 = a1.getImageLocation(i2);
            bool ordered = (l1 < l2) ? true : false;
            int j = 0, k = 0;
            double lastl1 = 0, lastl2 = 0;
            // Example with ascending locations, view 1 at 0, 2, 4 and view 2 at 0, 3, 4: the pairs
            // 0/0 match, 2 trails 3 and gives a row at 2 with view 2's image at 3, and 3 trails 4
            // and gives a row at 3 with view 1's image at 4. Finally 4/4 match, giving four rows
            // at 0, 2, 3 and 4.
            while (j < dataView1.length(0) && k < dataView2.length(0))
            {
                i1 = dataView1.image(new DataPoint(j));
                i2 = dataView2.image(new DataPoint(k));
                l1 = a1.getImageLocation(i1);
                l2 = a2.getImageLocation(i2);                
                // Matching locations emit one row and advance both views.
                if (closeEnough(l1, l2))
                {
                    java.lang.Double loc = new java.lang.Double(l1);
                    createOutputImage(imagingContext, dataView1, i1, newSeries1, loc, outputDataView1);
                    createOutputImage(imagingContext, dataView2, i2, newSeries2, loc, outputDataView2);
                    j++;
                    k++;
                }
                else if ((ordered && l1 < l2) || (!ordered && l1 > l2))
                {
                    java.lang.Double loc = new java.lang.Double(l1);                    
                    // Check if the prev image in the second dataview is closer to the location. If so, align with that one

                    if (k > 0)
                    {
                        DataNode i2Alt = dataView2.image(new DataPoint(k - 1));
                        double l2Alt = a2.getImageLocation(i2Alt);
                        // The nearer neighbour wins; on equal distance the current view 2 image is
                        // kept.
                        if (java.lang.Math.abs(l1 - l2Alt) < java.lang.Math.abs(l1 - l2))
                        {
                            i2 = i2Alt;
                            l2 = l2Alt;
                            // If the pairing equals the row just emitted, view 1 advances without
                            // a duplicate row.
                            if (closeEnough(l1, lastl1) && closeEnough(l2, lastl2))
                            {
                                j++;
                                continue;
                            }
                        }
                    }
                    
                    
                    createOutputImage(imagingContext, dataView1, i1, newSeries1, loc, outputDataView1);
                    createOutputImage(imagingContext, dataView2, i2, newSeries2, loc, outputDataView2);
                    j++;
                }
                else
                {
                    java.lang.Double loc = new java.lang.Double(l2);
                    // Check if the prev image in the first dataview is closer to the location. If so, align with that one
                    if (j > 0)
                    {
                        DataNode i1Alt = dataView1.image(new DataPoint(j - 1));
                        double l1Alt = a1.getImageLocation(i1Alt);
                        if (java.lang.Math.abs(l2 - l1Alt) < java.lang.Math.abs(l2 - l1))
                        {
                            i1 = i1Alt;
                            l1 = l1Alt;
                            if (closeEnough(l1, lastl1) && closeEnough(l2, lastl2))
                            {
                                k++;
                                continue;
                            }
                        }
                    }

                    createOutputImage(imagingContext, dataView1, i1, newSeries1, loc, outputDataView1);
                    createOutputImage(imagingContext, dataView2, i2, newSeries2, loc, outputDataView2);
                    k++;
                }
                // Remembered so the next iteration and the padding loops can spot a repeat of the
                // last emitted pair.
                lastl1 = l1;
                lastl2 = l2;
            }
            // One of the 2 DataViews has run out of images. Pad out the rest with the series that ran out using the
            // last image from the series that didn't finish
            i2 = dataView2.image(new DataPoint(dataView2.length(0) - 1));
            for (; j < dataView1.length(0); j++)
            {
                i1 = dataView1.image(new DataPoint(j));
                l1 = a1.getImageLocation(i1);
                if (!closeEnough(l1, lastl1))
                {
                    java.lang.Double loc = new java.lang.Double(l1);
                    createOutputImage(imagingContext, dataView1, i1, newSeries1, loc, outputDataView1);
                    createOutputImage(imagingContext, dataView2, i2, newSeries2, loc, outputDataView2);
                }
            }
            i1 = dataView1.image(new DataPoint(dataView1.length(0) - 1));
            for (; k < dataView2.length(0); k++)
            {
                i2 = dataView2.image(new DataPoint(k));
                l2 = a2.getImageLocation(i2);
                if (!closeEnough(l2, lastl2))
                {
                    java.lang.Double loc = new java.lang.Double(l2);
                    createOutputImage(imagingContext, dataView1, i1, newSeries1, loc, outputDataView1);
                    createOutputImage(imagingContext, dataView2, i2, newSeries2, loc, outputDataView2);
                }
            }
        }

        /// <summary>
        /// Puts one row into an output viewlet. The image, or a clone of it parented under the
        /// series clone, carries the shared location as an aspect under this view. The presentation
        /// is a trimmed copy of the input one. getOutputImageOffset later reads that location
        /// aspect.
        /// </summary>
        private void createOutputImage(ContextAspectFactory imagingContext, DataView inputDataView,
            DataNode image, DataNode seriesClone, java.lang.Double location, DataViewlet outputDataView)
        {
            DataNode imageClone = null;
            // Only want to create a clone of each image once per viewlet, so subsequent references to the image
            // have the same parent data structure
            if (outputDataView.contains(image))
            {
                // The clone takes over every aspect the image holds in the imaging context, tag by
                // tag.
                imagingContext.bind(image);
                imageClone = (DataNode)image.MemberwiseClone();
                int[] tags = image.aspects(imagingContext).tags();
                for (int i = 0; i < tags.Length; i++)
                {
                    imageClone.aspects(imagingContext).set(tags[i], image.aspects(imagingContext).get(tags[i]));
                }
                imageClone.setParent(seriesClone);
            }
            else
            {
                imageClone = image;
            }
            DataNode presentation = inputDataView.presentation(image);
            // strip the sinkport and framenumber from the presentation in order to 
            // prevent intf.input plugin from displaying the frames
            DataNode presClone = (DataNode)presentation.copy();
            presClone.remove(TAG_LINK_SINK_PIN);
            presClone.remove(TAG_FRAME_NUMBER);
            // Set location to same for both viewlets
            imageClone.setAspect(this, TAG_IMAGE_LOCATION, location);
            outputDataView.put(imageClone, presClone);
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public new virtual object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }

        /********************************************************************
        * INNER CLASSES
        ********************************************************************/
        [JavaFlags(57)]
        public sealed class Infoset
        {
            [JavaFlags(25)]
            public static string prefix()
            {
                string prefix = "fusionview";
                return prefix;
            }
        
            public static Class klass()
            {
                Class klass = Class.FromType(typeof(FusionView.Infoset));
                return klass;
            }
        
            /// <summary>
            /// Loaded together with the class, so a missing or bad resource surfaces the first time
            /// any tag is looked up.
            /// </summary>
            public static readonly InfosetModel instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "FusionViewInfoset.xml");
        
            /// <summary>
            /// Looks the name up in the loaded definitions and returns its tag; Model uses it for
            /// every pin attribute.
            /// </summary>
            public static int tag(string name)
            {
                int tag = instance.getAttributeDefinition(name).getTag();
                return tag;
            }
        
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [JavaFlags(57)]
        public sealed class Model
        {
            public static readonly string Name;
            public static readonly int viewerPin1 = FusionView.Infoset.tag("viewerPin1");
            public static readonly int viewerPin2 = FusionView.Infoset.tag("viewerPin2");
            public static readonly int outputViewerPin = FusionView.Infoset.tag("outputViewerPin");
            public static readonly int dataPin1 = FusionView.Infoset.tag("dataPin1");
            public static readonly int dataPin2 = FusionView.Infoset.tag("dataPin2");
            public static readonly int outputDataPin1 = FusionView.Infoset.tag("outputDataPin1");
            public static readonly int outputDataPin2 = FusionView.Infoset.tag("outputDataPin2");
            [JavaFlags(25)]
            public static DataSet template()
            {
                // Locking the one-element array lets exactly one thread load the template; later
                // calls reuse the cached instance.
                lock (_template)
                {
                    if (_template[0] == null)
                        _template[0] = Preference.getTemplate(FusionView.Infoset.klass(), "FusionView.template", "FusionView.graft", "fusionview.xml");
                }
                // Callers receive copy() of the cached template rather than the cached instance.
                return (DataSet)_template[0].copy();
            }
        
            private static readonly DataSet[] _template = new DataSet[1];
        
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [JavaFlags(32)]
        [InnerAttribute()]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class ProductPortListener : Portal.Listener
        {
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private FusionView fusionView;

            /// <summary>
            /// The connected product supplies the mirror context; disconnecting clears it, which
            /// turns off linking and empties unsynced output.
            /// </summary>
            public virtual void connected(Pin pin)
            {
                IResponseProduct rp = (IResponseProduct)pin.wire();
                fusionView.mirrorContext = rp.getMirrorContext();
            }

            public virtual void disconnected(Pin pin)
            {
                fusionView.mirrorContext = null;
            }

            public ProductPortListener(FusionView fusionView)
                : base()
            {
                this.fusionView = fusionView;
                if (fusionView == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(fusionView);
                }
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [JavaFlags(32)]
        [InnerAttribute()]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class ModelPortListener : Portal.Listener
        {
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private FusionView fusionView;

            public virtual void connected(Pin pin)
            {
                // A null wire is ignored; otherwise the model is passed a fresh template through
                // complete.
                DataSet model = (DataSet)pin.wire();
                if (model == null) return;
                model.complete(FusionView.Model.template());
            }

            public virtual void disconnected(Pin pin)
            {
            }

            public ModelPortListener(FusionView fusionView)
                : base()
            {
                this.fusionView = fusionView;
                if (fusionView == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(fusionView);
                }
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [JavaFlags(32)]
        [InnerAttribute()]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class ViewerPortListener : Portal.Listener
        {
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private FusionView fusionView;

            public virtual void connected(Pin pin)
            {
                // The pin name decides which role the viewer takes in viewerConnected.
                fusionView.viewerConnected(pin.name(), (Viewer)pin.wire());
            }
        
            public virtual void disconnected(Pin pin)
            {
            }

            public ViewerPortListener(FusionView fusionView)
                : base()
            {
                this.fusionView = fusionView;
                if (fusionView == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(fusionView);
                }
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [JavaFlags(32)]
        [InnerAttribute()]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class ViewerDataPortListener : Portal.Listener
        {
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private FusionView fusionView;

            public virtual void connected(Pin pin)
            {
                // The pin's port belongs to the viewer whose data port this listener was added to;
                // the expected data pin depends on whether that viewer is viewer1.
                Viewer viewer = (Viewer)pin.port().actor;
                string dataPin = (viewer == fusionView.viewer1) ? fusionView.getDataPin1() : fusionView.getDataPin2();
                // Pins with other names on the same data port are ignored.
                if (!pin.name().Equals(dataPin)) return;
                fusionView.getDataView(viewer, pin.name());
            }

            public virtual void disconnected(Pin pin)
            {
            }

            public ViewerDataPortListener(FusionView fusionView)
                : base()
            {
                this.fusionView = fusionView;
                if (fusionView == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(fusionView);
                }
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [JavaFlags(32)]
        [InnerAttribute()]
        [JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
        public class DataViewChangeListener : DataSource.ChangeListener
        {
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private FusionView fusionView;

            /// <summary>
            /// Refreshes the series for the changed view first, because seriesInSync reads series1
            /// and series2.
            /// </summary>
            public virtual void occurred(DataSource sender, DataSource.ChangeEvent @event)
            {
                DataView view = (DataView)sender;
                fusionView.getSeries(view);
                // Only sync if both views exist
                if (view.length(0) > 0)
                {
                    fusionView.updateOutputDataViews(fusionView.seriesInSync());
                }
                else
                {
                    fusionView.updateOutputDataViews(false);
                }
            }

            public DataViewChangeListener(FusionView fusionView)
                : base()
            {
                this.fusionView = fusionView;
                if (fusionView == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(fusionView);
                }
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [JavaFlags(32)]
        [InnerAttribute()]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class SyncScrollerPortListener : Portal.Listener
        {
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private FusionView fusionView;

            public virtual void connected(Pin pin)
            {
                // Without a scroller, updateOutputDataViews returns early and seriesInSync reports
                // false.
                fusionView.syncScroller = (SyncScroller)pin.wire();
            }

            public virtual void disconnected(Pin pin)
            {
                fusionView.syncScroller = null;
            }

            public SyncScrollerPortListener(FusionView fusionView)
                : base()
            {
                this.fusionView = fusionView;
                if (fusionView == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(fusionView);
                }
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [JavaFlags(32)]
        [InnerAttribute()]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class IndexerChangeListener : StateChangeListener
        {
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private FusionView fusionView;

            /// <summary>
            /// Scans the change list for an offset change and scrolls the output once for the
            /// source indexer. The break stops further changes in the same event from scrolling it
            /// again.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        int tag = ((AttributeStateChange)e.get(i)).tag();
                        if (tag == FusionView.TAG_INDEXER_OFFSET)
                        {
                            fusionView.scrollOutput((DataSet)source);
                            break;
                        }
                    }
                }
            }

            public IndexerChangeListener(FusionView fusionView)
                : base()
            {
                this.fusionView = fusionView;
                if (fusionView == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(fusionView);
                }
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [InnerAttribute()]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [JavaFlags(32)]
        public class SeriesChangeListener : StateChangeListener
        {
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private FusionView fusionView;

            /// <summary>
            /// Only a change to the link aspect under the current mirror context matters. The view
            /// is rebuilt only when the recomputed sync state differs from syncScroll, so link
            /// changes that leave sync as it was cause no rebuild.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AspectStateChange)
                    {
                        AspectStateChange asc = (AspectStateChange)e.get(i);
                        if (asc.context() == fusionView.mirrorContext &&
                            asc.tag() == FusionView.TAG_LINK)
                        {
                            bool sync = fusionView.seriesInSync();
                            if (sync != fusionView.syncScroll)
                            {
                                fusionView.updateOutputDataViews(sync);
                            }
                        } // if
                    } // if
                } // for                
            }

            public SeriesChangeListener(FusionView fusionView)
                : base()
            {
                this.fusionView = fusionView;
                if (fusionView == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(fusionView);
                }
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
    }
}
