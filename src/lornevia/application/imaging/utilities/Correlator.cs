using System;
using com.ms.vjsharp.lang;
using lornevia.application.data.utilities;
using lornevia.application.imaging.viewer;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.toolkit.utility;
namespace lornevia.application.imaging.utilities
{
    /// <summary>
    /// This code is used to interact with a <code>Viewer</code> attached to a
    /// <code>Interactor</code>.  <p>A state change listener is added to the
    /// sentry which listens for <code>Viewer</code> location change events. If the
    /// event occurs it attempts to determine if the user has clicked on the
    /// navigation tool. If they have then find the location of the
    /// <code>ReferenceFrame</code> and use this to update the
    /// <code>Viewer</code>'s location.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/core/Actor;lornevia/core/Portal;")]
    public partial class Correlator : Actor, Portal
    {
        public const string MODEL = "#ModelPort";
        public const string DATA = "#DataPort";
        public const string INTERACTOR = "#InteractorPort";
        public const string VIEWER = "#ViewerPort";
        DataSentry sentry;
        /// <summary>
        /// Used to track the child <code>Viewer</code> and <code>Interactor</code>
        /// sentry.
        /// </summary>
        java.util.Map interactorToSentry;
        java.util.Map pinToDataView;
        java.util.Map pinToViewer;
        PortalImpl portal;
        Portal.Listener modelPortSink;
        StateChangeListener interactorModelSink;
        Portal.Listener interactorPortSink;
        Portal.Listener dataPortSink;
        Portal.Listener viewerPortSink;
        private const string RENDER_TYPE_VOLUME = "VOLUME";
        private const string RENDER_TYPE_REFORMAT = "REFORMAT";
        private const string RENDER_TYPE_2D = "2D";
        private static string[] activePins(Viewer viewer)
        {
            return ViewerInfo.getActivePins(viewer);
        }

        public Correlator()
        {
            Port.Definition[] p = new Port.Definition[4];
            // The model port is required and takes exactly one data set; the data, viewer and
            // interactor ports accept any number of wires.
            p[0] = new Port.Definition(MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSet))});
            p[1] = new Port.Definition(DATA, false, System.Int32.MaxValue, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataView))});
            p[2] = new Port.Definition(VIEWER, false, System.Int32.MaxValue, new java.lang.Class[]{java.lang.Class.FromType(typeof(Viewer))});
            p[3] = new Port.Definition(INTERACTOR, false, System.Int32.MaxValue, new java.lang.Class[]{java.lang.Class.FromType(typeof(Interactor))});
            portal = new PortalImpl(this, p);
            modelPortSink = new Correlator.ModelPortListener(this);
            interactorModelSink = new Correlator.InteractorModelListener(this);
            interactorPortSink = new Correlator.InteractorPortListener(this);
            dataPortSink = new Correlator.DataPortListener(this);
            viewerPortSink = new Correlator.ViewerPortListener(this);
            sentry = new DataSentry();
            interactorToSentry = new java.util.HashMap();
            pinToDataView = new java.util.HashMap();
            pinToViewer = new java.util.HashMap();
            // Listeners are attached only after all maps and the sentry exist, because a connect
            // event writes into them.
            portal.port(MODEL).addListener(modelPortSink);
            portal.port(DATA).addListener(dataPortSink);
            portal.port(VIEWER).addListener(viewerPortSink);
            portal.port(INTERACTOR).addListener(interactorPortSink);
            Correlator.Infoset.init();
        }
        
        public virtual java.util.Iterator ports()
        {
            return portal.ports();
        }
        
        public virtual Port port(string name)
        {
            return portal.port(name);
        }
        
        public virtual void addPort(Port.Definition defn)
        {
            portal.addPort(defn);
        }
        
        public virtual bool containsPort(string role)
        {
            return portal.containsPort(role);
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
        
        public virtual DataSet getModel()
        {
            Port p = port(MODEL);
            // An empty model port gives null rather than an error.
            return p.count() <= 0 ? null : (DataSet) p.pin(0).wire();
        }
        
        public virtual void setModel(DataSet model)
        {
            DataSet curr = getModel();
            // The check uses reference identity, so reconnecting the same instance does nothing.
            if (curr == model)
            {
                return ;
            }
            // The old model is disconnected before the new one is connected, because the model
            // port accepts at most one wire.
            if (curr != null)
            {
                port(MODEL).disconnect(curr);
            }
            if (model != null)
            {
                port(MODEL).connect(model);
            }
        }
        
        static DataSet master;
        
        static DataSet template()
        {
            // A copy is returned so that completing a model never changes the shared master.
            return (DataSet) master.copy();
        }
        
        void onInteractorModelChanged(DataSentry source, StateChangeEvent @event)
        {
            string name;
            DataSet origin = source.origin();
            for (int i = 0; i < @event.size(); i++)
            {
                StateChange sc = @event.@get(i);
                if (sc is AttributeStateChange)
                {
                    AttributeStateChange asc = (AttributeStateChange) sc;
                    switch (asc.tag())
                    {
                        
                        case unchecked((int) (0x40075004)): 
                            name = origin.getStringAt(unchecked((int) (0x40075000)), 0, "");
                            // The stop is acted on only when the property is named "#stop" and its
                            // value reads "Y", compared without regard to case.
                            if (StringImpl.equalsIgnoreCase(name, "#stop") && StringImpl.equalsIgnoreCase(origin.getStringAt(unchecked((int) (0x40075004)), 0, ""), "Y"))
                            {
                                queryStopped();
                            }
                            break;
                        
                        case unchecked((int) (0x40075017)): 
                            name = origin.getStringAt(unchecked((int) (0x40075000)), 0, "");
                            // Coordinates are forwarded only for the property named
                            // "#coordinates"; its value is cast to a double array of {x, y, z}.
                            if (StringImpl.equalsIgnoreCase(name, "#coordinates"))
                            {
                                InteractorService interactor = (InteractorService) getInteractorbyDataSentry(source);
                                if (interactor == null)
                                {
                                    // This return leaves the whole event, so any later changes in
                                    // the same event are not handled.
                                    return ;
                                }
                                Viewer viewer = interactor.getViewer();
                                updateLocation(viewer, (double[]) origin.@get(unchecked((int) (0x40075017))).toArray());
                            }
                            break;
                        
                        default: 
                            // Any other attribute change counts only when the changed set is the
                            // base plane; its whole data set is then propagated.
                            if (StringImpl.equals(origin.name(), "volume:BasePlane"))
                            {
                                // base plane
                                InteractorService planeInteractor = (InteractorService) getInteractorbyDataSentry(source);
                                if (planeInteractor == null)
                                {
                                    // As above, an unknown sentry ends handling of the entire
                                    // event.
                                    return ;
                                }
                                Viewer planeViewer = planeInteractor.getViewer();
                                updateLocation(planeViewer, origin);
                            }
                            break;
                        
                    }
                }
            }
        }

        /// <summary>
        /// Sets the location of the including and coincident with the coordinates on
        /// the indicated viewer.  This has the effect of causing the indicated
        /// viewer to render itself around the specified coordinates.
        /// </summary>
        /// <param name="viewer">
        /// = the viewer to set the location on;
        /// </param>
        /// <param name="coords">
        /// = the coordinates at which to set the location,
        /// formatted as a double array of the form {x, y, z} representing an image 
        /// coordinate in 3D patient space;
        /// units are in millimetres.
        /// </param>
        void updateLocation(Viewer viewer, double[] coords)
        {
            if (viewer == null)
            {
                return ;
            }
            // "2D Correlation" is a single preference setting which affects
            // the behavior of this method when multiple data points are available.
            bool correlate2D = correlate2DEnabled();
            // With 2D correlation off, a viewer bound to a viewer pin is never moved by
            // coordinates.
            if (!correlate2D && pinToViewer.containsValue(viewer))
            {
                // but outside of a group, ignore any attempt to update a viewer
                // that is already initialized on 2d data
                return ;
            }
            DataView dv = getDataView(viewer);
            if (dv == null)
            {
                return ;
            }
            // The owning pin is found by reference identity, so the view must be the same instance
            // that was stored on connect.
            string pinname = getPinbyDataView(dv);
            if (pinname == null)
            {
                return ;
            }
            // The source view's own pin is in this list too, so it is updated along with its
            // peers.
            java.util.ArrayList pinnames = getAffectedPins(pinname);
            // Determine which data points on the current view are correlatable to
            // the 'current' data point.
            bool correlateAll;
            // Scrollbars are moved only when 2D correlation is on and the source viewer is not
            // itself bound to a viewer pin. Otherwise only the base planes are shifted.
            if (correlate2D && !(pinToViewer.containsValue(viewer)))
            {
                correlateAll = true;
            }
            else
            {
                correlateAll = false;
            }
            for (int i = 0; i < pinnames.size(); i++)
            {
                string tempName = (string) pinnames.@get(i);
                // Pins listed in a group but not currently connected to a data view are skipped.
                if (pinToDataView.containsKey(tempName))
                {
                    DataView tempView = (DataView) pinToDataView.@get(tempName);
                    // update imaging-viewer location
                    updateIntersection(tempView, coords);
                    // update on-screen location (scrollbar)
                    if (correlateAll && pinToViewer.containsKey(tempName))
                    {
                        Viewer tempViewer = (Viewer) pinToViewer.@get(tempName);
                        updateScroll(tempViewer, tempView, coords);
                    }
                }
            }
        }

        /// <summary>
        /// For each MPR image on the current active data view (a set of images, including at least 
        /// one MPR), set the the position of the image to the specified coordinates by shifting
        /// the image plane parallel to itself.
        /// 
        /// The real purpose of this method is to position a sub-set of 3D images to a certain cross-
        /// section.
        /// </summary>
        /// <param name="dataView"/>
        /// <param name="coords"/>
        void updateIntersection(DataView dataView, double[] coords)
        {
            if (dataView != null)
            {
                // The target point is built once and shared by every image in the view.
                Vector pointpatpos = new Vector(coords);
                DataSet datapoint = null;
                for (int i = 0; i < dataView.length(0); i++)
                {
                    datapoint = dataView.image(new DataPoint(i));
                    DataSet datamodel = Render3dModel.getRender3D(datapoint);
                    // Check to see if it has a base plane so yo can ignore 
                    // the volume active points
                    if (datamodel != null)
                    {
                        DataSet baseplane = Render3dModel.getBasePlane(datapoint);
                        // Get the current slice's render type
                        string rtype = datamodel.getStringAt(unchecked((int) (0x20075149)), 0, "");
                        // only handle if it is not a volume render type
                        // translate the baseplane by the scroll distance
                        // it in the normal direction 
                        if (StringImpl.equalsIgnoreCase(rtype, RENDER_TYPE_REFORMAT) || StringImpl.equalsIgnoreCase(rtype, RENDER_TYPE_2D))
                        {
                            // the correct patient position is that already encapsulated by the 
                            // reference frame in every dataset
                            Vector refpatpos = new Vector((double[])baseplane.@get(unchecked((int) (0x20075116))).toArray());
                            // The motion vector is therefore the difference between
                            // the indicated point and the current reference point
                            Vector movepat = Vector.subtract(pointpatpos, refpatpos);
                            // How much of this move has occurred in the normal direction
                            Vector rcurrent = new Vector((double[])baseplane.@get(unchecked((int) (0x20075117))).toArray());
                            // Normalizing first makes the dot product a length in millimetres;
                            // without it the shift would be scaled by the stored normal's length.
                            rcurrent.normalize();
                            // The plane moves only along its own normal, by the part of the move
                            // that lies on that normal. Example: reference (0,0,0), normal (0,0,2)
                            // normalized to (0,0,1), point (5,3,10): the move is (5,3,10), its dot
                            // product with the normal is 10, so the new reference is (0,0,10). The
                            // in-plane part (5,3) is dropped, so the plane shifts parallel to
                            // itself and keeps its orientation.
                            Vector normmove = Vector.scale(rcurrent, Vector.scalarproduct(movepat, rcurrent));
                            baseplane.@set(unchecked((int) (0x20075116)), Vector.toArray(Vector.@add(refpatpos, normmove)));
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Attempt to update the display of the indicated viewer, such that it displays
        /// an appropriate cross-section, using the information from the referenceFrame
        /// contained in the current dataView. 
        /// </summary>
        /// <param name="viewer"/>
        void updateLocation(Viewer viewer, DataSet basePlane)
        {
            if (viewer == null)
            {
                return ;
            }
            DataView dv = getDataView(viewer);
            if (dv == null)
            {
                return ;
            }
            string pinname = getPinbyDataView(dv);
            if (pinname == null)
            {
                return ;
            }
            java.util.ArrayList pinnames = getAffectedPins(pinname);
            for (int i = 0; i < pinnames.size(); i++)
            {
                string tempname = (string) pinnames.@get(i);
                if (pinToDataView.containsKey(tempname))
                {
                    DataView tempview = (DataView) pinToDataView.@get(tempname);
                    updateBasePlane(tempview, basePlane);
                }
            }
        }
        
        /// <summary>
        /// Update the referenceFrame instance contained in the current data view if
        /// it is sufficiently similar to the one contained in the indicated
        /// dataSet.
        /// </summary>
        /// <param name="basePlane">
        /// = DataSet whose top-level attributes are as
        /// defined in the wedge model.
        /// </param>
        /// <param name="dataView">
        /// = the current DataView to update the
        /// referenceFrame's patient positions for.
        /// </param>
        void updateBasePlane(DataView dataView, DataSet basePlane)
        {
            //make sure that the data is the same
            string name = basePlane.getStringAt(unchecked((int) (0x40075000)), 0, "");
            // A base plane without a name cannot be matched to any image, so nothing is copied.
            if (StringImpl.equals(name, ""))
            {
                return ;
            }
            for (int i = 0; i < dataView.length(0); i++)
            {
                DataSet partofview = dataView.image(new DataPoint(i));
                string rfname = partofview.getStringAt(unchecked((int) (0x40075000)), 0, "");
                // Only images whose name matches exactly, with case counting, receive the new
                // plane values.
                if (StringImpl.equals(rfname, name))
                {
                    DataSet baseplane = Render3dModel.getBasePlane(partofview);
                    DataAttribute newatt = basePlane.@get(unchecked((int) (0x20075116)));
                    // Each vector is copied only when present with exactly three components;
                    // anything else leaves the existing value in place.
                    if (newatt != null && newatt.size() == 3)
                    {
                        baseplane.@set(unchecked((int) (0x20075116)), newatt.toArray());
                    }
                    newatt = basePlane.@get(unchecked((int) (0x20075117)));
                    if (newatt != null && newatt.size() == 3)
                    {
                        baseplane.@set(unchecked((int) (0x20075117)), newatt.toArray());
                    }
                    newatt = basePlane.@get(unchecked((int) (0x20075118)));
                    if (newatt != null && newatt.size() == 3)
                    {
                        baseplane.@set(unchecked((int) (0x20075118)), newatt.toArray());
                    }
                }
            }
        }
        
        void updateScroll(Viewer viewer, DataView dataView, double[] coords)
        {
            // This loop polls each image in the current data view to find the one
            // most closely matching the one which defines the viewer for which the
            // update is being attempted.
            // Once we we have found this index and the sub-range we can actually
            // display, we do the update.  The update will cause only those images which
            // correlate with the initial one to be displayed.
            double closest = java.lang.Double.MAX_VALUE;
            // The image whose plane lies nearest the target point is picked as the scroll target.
            int bestIndex = -1;
            DataIndexer indexer = new DataIndexer(viewer);
            for (int i = 0; i < dataView.length(0); i++)
            {
                DataNode dataPoint = dataView.image(new DataPoint(i));
                double curr = getDistance(coords, dataPoint);
                // The strict comparison keeps the first image on a tie.
                if (curr < closest)
                {
                    closest = curr;
                    bestIndex = i;
                }
            }
            // check if image has been found
            if (bestIndex >= 0)
            {
                // check the latest offset is in range
                int maxOffest = java.lang.Math.max(0, indexer.getNumPoints() - viewer.cellCount());
                indexer.setOffset(java.lang.Math.min(bestIndex, maxOffest));
            }
        }

        /// <summary>
        /// Called when a query operation stops which will indicate to the volume
        /// query tool that it should either clear the wedge or update its
        /// position.
        /// </summary>
        void queryStopped()
        {
            // The pin count is read again on each pass, and every connected data view is visited.
            for (int i = 0; i < portal.port(DATA).pins().size(); i++)
            {
                DataView dataView = (DataView) portal.port(DATA).pin(i).wire();
                queryStopped(dataView);
            }
        }
        
        void queryStopped(DataView dataView)
        {
            // This reads element [0] of the select result directly, so the auto-remove property is
            // expected to exist in the configured model.
            DataSet remove = (DataSet)sentry.getDataSet().select(".//config:Property[config:name='#autoRemoveWedge']")[0];
            if (remove != null && StringImpl.equalsIgnoreCase(remove.getStringAt(unchecked((int) (0x40075004)), 0, ""), "Y") && dataView != null)
            {
                DataSet model = null;
                // have to remove the query data from the model as query tool
                // will not be able to determine if model has changed if it
                // moved back to the state prior to setting the general volume
                for (int j = 0; j < dataView.length(0); j++)
                {
                    model = dataView.image(new DataPoint(j));
                    // Only the first Render3D node of each image is examined.
                    DataEntity[] ents = model.select(".//volume:Render3D");
                    if (ents != null && ents.Length > 0)
                    {
                        DataSet render3d = (DataSet) ents[0];
                        string currType = render3d.getStringAt(unchecked((int) (0x20075149)), 0, "");
                        // Query data is removed only from images rendered as a volume; reformat
                        // and 2D images keep theirs.
                        if (StringImpl.equalsIgnoreCase(currType, RENDER_TYPE_VOLUME))
                        {
                            DataSet volume = (DataSet)model.select(".//volume:Volume")[0];
                            volume.remove(unchecked((int) (0x20075269)));
                        }
                    }
                }
            }
        }
        
        private static DataView getDataView(Viewer viewer)
        {
            DataView dataView = null;
            if (viewer == null)
            {
                return dataView;
            }
            string[] pinNames = null;
            pinNames = activePins(viewer);
            // The first active pin that the viewer's data port contains decides the view; any
            // later pins are ignored.
            for (int i = 0; i < pinNames.Length; i++)
            {
                if (viewer.port(DATA).contains(pinNames[i]))
                {
                    Port port = viewer.port(DATA);
                    if (port == null)
                    {
                        // A missing port or pin gives null, which callers treat as "nothing to
                        // update".
                        return dataView;
                    }
                    Pin pin = port.pin(pinNames[i]);
                    if (pin == null)
                    {
                        return dataView;
                    }
                    dataView = (DataView) pin.wire();
                    break;
                }
            }
            return dataView;
        }
        
        /// <summary>
        /// Returns the list of currently defined MPR PinPod slot pins sharing the
        /// same PinPod group.
        /// </summary>
        private java.util.ArrayList getAffectedPins(string curpinname)
        {
            java.util.ArrayList result = new java.util.ArrayList();
            if (getModel() == null || !(getModel().contains(Model.group)))
            {
                // With no model or no group attribute, every connected data pin counts as
                // affected.
                result.addAll(pinToDataView.keySet());
            }
            else
            {
                DataAttribute tmp = getModel().@get(Model.group);
                java.util.Iterator iter = tmp.iterator();
                while (iter.hasNext())
                {
                    DataSet group = (DataSet) iter.next();
                    result.addAll(java.util.Arrays.asList((string[])group.@get(Model.Group.pin).toArray()));
                    // Groups are scanned in order and the first one that lists the current pin
                    // wins. Each group that does not match is cleared, so a pin found in no group
                    // yields an empty list and nothing is updated.
                    if (result.contains(curpinname))
                    {
                        break;
                    }
                    result.clear();
                }
            }
            return result;
        }

        /// <summary>
        /// Searches the in the list of interactors for the one with the corresponding
        /// data sentry
        /// </summary>
        private Interactor getInteractorbyDataSentry(DataSentry ds)
        {
            java.util.Iterator iter = interactorToSentry.entrySet().iterator();
            while (iter.hasNext())
            {
                java.util.Map.Entry en = (java.util.Map.Entry) iter.next();
                // Entries are matched by reference, not by equals, and the search is linear in the
                // number of connected interactors.
                if (en.getValue() == ds)
                {
                    return (Interactor) en.getKey();
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the in the list of pin names for the one with the corresponding
        /// dataview
        /// </summary>
        private string getPinbyDataView(DataView dv)
        {
            java.util.Iterator iter = pinToDataView.entrySet().iterator();
            while (iter.hasNext())
            {
                java.util.Map.Entry en = (java.util.Map.Entry) iter.next();
                // Matched by reference; if a view were stored under several pins, whichever the
                // map iterates first is returned.
                if (en.getValue() == dv)
                {
                    return (string) en.getKey();
                }
            }
            return null;
        }
        /// <summary>
        /// Read the preferences (wedge model
        /// 2D correlation flag)
        /// and return true if enabled, false otherwise. 
        /// </summary>
        private bool correlate2DEnabled()
        {
            bool correlate2D = false;
            DataEntity[] confs = sentry.getDataSet().select(".//config:Property[config:name='#correlate2D']");
            if (confs != null && confs.Length > 0)
            {
                DataSet correlateconf = (DataSet) confs[0];
                // A missing value defaults to "N", and a missing property also gives false, so 2D
                // correlation is off unless it is explicitly set to "Y".
                string currType = correlateconf.getStringAt(unchecked((int) (0x40075004)), 0, "N");
                correlate2D = StringImpl.equalsIgnoreCase(currType, "Y");
            }
            return correlate2D;
        }

        /// <summary>
        /// Calculate the perpendicular distance between a point and a geocentric
        /// plane in space.
        /// </summary>
        /// <param name="coords">
        /// The coordinates of the point as a double[3].
        /// </param>
        /// <param name="image">
        /// The DataSet defining the plane.
        /// </param>
        private double getDistance(double[] coords, DataNode image)
        {
            // Only the first three coordinates are read; coords must hold at least three values.
            Vector point = new Vector(coords[0], coords[1], coords[2]);
            ImageCalculator ic = new ImageCalculator(image);
            Vector[] pp = ic.patientposition();
            // The order pp[1] × pp[2] fixes the sign of n, but the absolute value below makes the
            // sign irrelevant.
            Vector n = (pp[1]).vectorproduct(pp[2]);
            Vector v = (pp[0]).subtract(point);
            // The result is |(pp[0] - point) · n|, where n is the cross product of the two
            // in-plane direction vectors. It equals the perpendicular distance when n has unit
            // length. Example: pp[0] = (0,0,5), directions (1,0,0) and (0,1,0) give n = (0,0,1);
            // point (2,3,1) gives |(−2,−3,4)·(0,0,1)| = 4.
            return java.lang.Math.abs(v.scalarproduct(n));
        }
        
        /// <summary>Accessor for the group attribute of the model data set. </summary>
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Model
        {
            /// <summary>The group attribute tag. </summary>
            public const int group = 1695093060;
            
            /// <summary>The Group class defines the group element of the model. </summary>
            [com.ms.vjsharp.cor.JavaFlags(57)]
            public sealed class Group
            {
                /// <summary>The group name value. </summary>
                public const string Name = "correlator:Group";
                /// <summary>The name attribute tag. </summary>
                public const int name = 1695093061;
                /// <summary>The pin attribute tag. </summary>
                public const int pin = 1695093062;
            }
        }


        /// <summary>
        /// Accessor for the Infoset class the package.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Infoset
        {
            /// <summary>
            /// The prefix for registering the Infoset Item and Element prototypes.
            /// </summary>
            public const string prefix = "correlator";

            /// <summary>
            /// Defines the Correlator schema with the DataModel.
            /// </summary>
            public static void init() { }
        }
        /// <summary>
        /// Define the callback which is activated whenever
        /// connection and disconnection events happen to the
        /// model port.  The handlers merely ensure that
        /// the model used to configure the behavior of the
        /// actor is contained and propagated by the source
        /// port.
        /// </summary>
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class ModelPortListener : Portal.Listener
        {
            public virtual void connected(Pin pin)
            {
                DataSet model = (DataSet) pin.wire();
                if (model == null)
                {
                    // be tolerant
                    return ;
                }
                // Generalize the passed model with the template
                int[] a = {unchecked((int) (0x40075000))};
                // The connected model is filled out from the template, using only the listed tag,
                // before it is handed to the sentry.
                model.complete(Correlator.template(), a);
                // Sentry the model for configuration details.
                // The sentry should by definition never be null, but
                // even if it was we still preserve the model
                owner.sentry.setDataSet(model);
            }

            public virtual void disconnected(Pin pin)
            {
                // Clearing the sentry means the preference lookups no longer see the disconnected
                // model.
                owner.sentry.setDataSet(null);
            }
            public ModelPortListener(Correlator owner)
            {
                this.owner = owner;
            }
            private Correlator owner;
        }

        /// <summary>
        /// The listener which is called whenever the model which drives this
        /// actor generates any state changes.
        /// </summary>
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class InteractorModelListener : StateChangeListener
        {
            public virtual void occurred(object source, StateChangeEvent @event)
            {
                owner.onInteractorModelChanged((DataSentry) source, @event);
            }
            public InteractorModelListener(Correlator owner)
            {
                this.owner = owner;
            }
            private Correlator owner;
        }

        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class InteractorPortListener : Portal.Listener
        {
            public virtual void connected(Pin pin)
            {
                Interactor interactor = (Interactor) pin.wire();
                if (interactor != null)
                {
                    DataSet model = ((Actor) interactor).getModel();
                    // add a data domain and state change listener for this pin-wire link
                    if (model != null)
                    {
                        // Every change within the interactor model's domain is passed to the
                        // listener; the qualifier filters nothing.
                        DataDomainSentry sentry = new DataDomainSentry(new Correlator.InteractorPortListener.AcceptAllQualifier(this));
                        sentry.setDataSet(model);
                        sentry.addListener(owner.interactorModelSink);
                        owner.interactorToSentry.put(interactor, sentry);
                    }
                }
            }

            public virtual void disconnected(Pin pin)
            {
                Interactor interactor = (Interactor) pin.wire();
                // Only interactors that were registered on connect are torn down here.
                if (owner.interactorToSentry.keySet().contains(interactor))
                {
                    DataDomainSentry sentry = (DataDomainSentry) owner.interactorToSentry.@get(interactor);
                    // The data set is detached before the listener is removed, and the map entry
                    // goes last, so lookups find the sentry until teardown is complete.
                    sentry.setDataSet(null);
                    sentry.removeListener(owner.interactorModelSink);
                    owner.interactorToSentry.remove(interactor);
                }
            }
            public InteractorPortListener(Correlator owner)
            {
                this.owner = owner;
            }
            private Correlator owner;
            [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
            [com.ms.vjsharp.cor.JavaFlags(32)]
            [com.ms.vjsharp.cor.InnerAttribute]
            public class AcceptAllQualifier : DataDomainSentry.Qualifier
            {
                public virtual bool belongs(DataSet candidate, DataSet parent)
                {
                    // all changes are accepted
                    return true;
                }
                public AcceptAllQualifier(Correlator.InteractorPortListener owner)
                {
                    this.owner = owner;
                }
                private Correlator.InteractorPortListener owner;
            }
        }
        /// <summary>
        /// Define the listener which maintains the active data book with a mapping
        /// of pin names to data views (<code>QueryBook</code>).
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class DataPortListener : Portal.Listener
        {
            public virtual void connected(Pin pin)
            {
                DataView dataView = (DataView) pin.wire();
                if (dataView == null)
                {
                    // be tolerant
                    return ;
                }
                // Data views are keyed by pin name; reconnecting the same name replaces the
                // earlier view.
                owner.pinToDataView.put(pin.name(), dataView);
            }

            public virtual void disconnected(Pin pin)
            {
                owner.pinToDataView.remove(pin.name());
            }
            public DataPortListener(Correlator owner)
            {
                this.owner = owner;
            }
            private Correlator owner;
        }

        /// <summary>
        /// Listener responsible for keeping track of the viewer bound to a specific
        /// pin.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class ViewerPortListener : Portal.Listener
        {
            public virtual void connected(Pin pin)
            {
                Viewer viewer = (Viewer) pin.wire();
                // A pin connected without a viewer is ignored rather than stored as null.
                if (viewer == null)
                {
                    /* tolerant of idle pin */
                    return ;
                }
                // Viewers are keyed by pin name, the same key used for data views, which is how a
                // view and its viewer are paired.
                owner.pinToViewer.put(pin.name(), viewer);
            }

            // end connected
            public virtual void disconnected(Pin pin)
            {
                owner.pinToViewer.remove(pin.name());
            }
            public ViewerPortListener(Correlator owner)
            {
                this.owner = owner;
            }
            private Correlator owner;
        }
    }
}
