/*
 * Pans and zooms the displayed areas of image presentations in a viewer cell, using mouse drags,
 * wheel or key steps, a dragged rectangle, and the scale-to-fit, true-size and magnify modes.
 * complete merges the graft template into the model, and sync binds the configuration attributes
 * and per-mode wheel steps. Each gesture starts with a START phase in action, which rebuilds the
 * shared state: activeGT, columnRow, the zoom size limits and screen2ImageScale. Later CONTINUE
 * and STOP calls read that state through pan, zoom, addPoint and endDraw. attached and detached
 * keep one sentry and listener per viewer, and renderer changes refresh viewerPinMap through
 * onModelChanged and getPin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using java.util;
using java.awt.geom;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.toolkit.utility;
using lornevia.application.core.utilities;
using com.ms.vjsharp.lang;
using lornevia.application.imaging.utilities;
using lornevia.application.data.utilities;
using lornevia.data.dicom;
using java.awt;

namespace lornevia.application.imaging.interactors
{
    /// <summary>
    /// Kernel interactor whose working state is rebuilt at each START phase of action, so CONTINUE
    /// and STOP calls always act on what the latest START collected.
    /// </summary>
    public class DisplayedArea : KernelInteractor
    {
        /// <summary>
        /// GeomTrafo entries that pan, zoom and the size modes act on; setupPresentationAspects
        /// refills it, and action returns false while it is null or empty.
        /// </summary>
        public ArrayList activeGT;
        /// <summary>
        /// Cell coordinates of the previous mouse event; drag pans and drag zooms measure their
        /// delta against it, and action updates it whenever the event carries a mouse position.
        /// </summary>
        public Point2D.Float lastMousePoint;
        /// <summary>
        /// Set at each START and cleared after the first drag pan step.
        /// </summary>
        bool initialPan;

        /// <summary>
        /// Image point that lay under the pointer when a zoom or zoomAndPan drag started;
        /// zoomAndPan pans so that this point stays under the same cell position.
        /// </summary>
        public Point2D anchorZoomPanImagePoint;
        /// <summary>
        /// Cell position of the pointer at the start of a zoom drag, mapped again after each zoom
        /// step to see where the anchor image point has moved.
        /// </summary>
        public Point2D.Float anchorZoomPanScreenPoint;

        /// <summary>
        /// Cell size captured at each START.
        /// </summary>
        public Dimension cellDimension;
        /// <summary>
        /// Image units per cell pixel, the same on both axes, which multiplies pan deltas and zoom
        /// amounts; at 0.5 a 10 pixel drag pans by 5 image units.
        /// </summary>
        public Point2D.Float screen2ImageScale = new Point2D.Float(1f, 1f);

        /// <summary>
        /// Mode names are compared case-insensitively with the mode argument of action; sync looks
        /// up the directional pan names as interactor Mode entries to read their wheel steps.
        /// </summary>
        const string sModePan = "pan";
        const string sModePanLeft = "pan left";
        const string sModePanRight = "pan right";
        const string sModePanUp = "pan up";
        const string sModePanDown = "pan down";

        /// <summary>
        /// zoom and zoomAndPan act on every CONTINUE of a drag, while zoom in and zoom out apply
        /// one step per START.
        /// </summary>
        const string sModeZoom = "zoom";
        const string sModeZoomIn = "zoom in";
        const string sModeZoomOut = "zoom out";
        const string sModeZoomToROI = "zoomToROI";
        const string sModeZoomAndPan = "zoomAndPan";
        /// <summary>
        /// action writes these three names upper-cased into each displayed area it updates.
        /// </summary>
        const string sMagnify = "MAGNIFY";
        const string sScaleToFit = "SCALE TO FIT";
        const string sTrueSize = "TRUE SIZE";

        /// <summary>
        /// True while a pan gesture is under way, false after its STOP phase.
        /// </summary>
        bool drag;
        /// <summary>
        /// Zoom size limits in image pixels; they start unbounded and setupZoomParameters derives
        /// them from the image size and the zoom factors.
        /// </summary>
        private int minZoomSizeX = Int32.MinValue, maxZoomSizeX = Int32.MaxValue;
        private int minZoomSizeY = Int32.MinValue, maxZoomSizeY = Int32.MaxValue;
        /// <summary>
        /// Configuration attributes bound in sync and read through get(0) each time they are used.
        /// </summary>
        DoubleAttribute maxZoomFactor, minZoomFactor;
        /// <summary>
        /// Image columns at [0] and rows at [1], read in setupPresentationAspects and used for the
        /// zoom limits, the scale-to-fit corners, the ROI aspect ratio and the endDraw checks.
        /// </summary>
        short[] columnRow = new short[2];
        /// <summary>
        /// Common multiplier applied to every wheel step in the key and wheel pan and zoom modes.
        /// </summary>
        IntAttribute step;
        IntAttribute zoomPanOffset;
        /// <summary>
        /// Zero restricts zooming and panning to the current presentation; any other value includes
        /// every presentation paired with an image.
        /// </summary>
        IntAttribute zoomPanAllInFused;
        /// <summary>
        /// When it holds a value, zoomFactor returns it instead of the scale measured from the
        /// cell.
        /// </summary>
        DoubleAttribute zoomAccelerationFactor;

        /// <summary>
        /// Each step defaults to 5 and is replaced in sync when the model has a Mode of the
        /// matching name.
        /// </summary>
        int zoomInWheelStep = 5,
        zoomOutWheelStep = 5,
        panUpWheelStep = 5,
        panDownWheelStep = 5,
        panLeftWheelStep = 5,
        panRightWheelStep = 5;

        /// <summary>
        /// Used only by zoomToROI; graphic is non-null only while a rectangle is being drawn, from
        /// setUpAspects until endDraw.
        /// </summary>
        public DataSet annotation = null;
        public DataSet graphic = null;

        lornevia.application.core.interfaces.Logger bpLogger;

        /// <summary>
        /// viewerSentryMap maps viewer to sentry, viewerListenerMap maps sentry to listener, and
        /// viewerPinMap maps a viewer model to the data pin named after its renderer's panel.
        /// </summary>
        HashMap viewerSentryMap = new HashMap();
        HashMap viewerListenerMap = new HashMap();
        HashMap viewerPinMap = new HashMap();

        /// <summary>
        /// Template merged into the model by complete, loaded once for the type.
        /// </summary>
        private static readonly DataSet graft = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(DisplayedArea)), "DisplayedArea.model", "DisplayedArea.graft", "displayedarea.xml");
        /// <summary> One cell pixel along x from ZERO, the cell origin.</summary>
        private static readonly Point ONE = new Point(1, 0);
        /// <summary>
        /// ZERO and ONE are cell points one pixel apart; zoomFactor maps both into image space to
        /// measure the scale.
        /// </summary>
        private static readonly Point ZERO = new Point(0, 0);

        public DisplayedArea()
            : base()
        {
            // Logger obtained for this instance.
            bpLogger = lornevia.application.core.utilities.Log.getLogger(this);
        }

        /// <summary>
        /// Merges the graft into the model and then runs sync, which binds the attributes that
        /// action reads, so complete must run before any action.
        /// </summary>
        public override DataSet complete(DataSet model)
        {
            return sync(KernelInteractorExt.complete(model, graft));
        }

        DataSet sync(DataSet model)
        {
            // Each lookup takes element 0, so the merged model must contain every property; the
            // attribute objects themselves are kept, not copies of their values.
            minZoomFactor = (DoubleAttribute)model.select(".//config:Property[config:name='#minZoomFactor']/config:double")[0];
            maxZoomFactor = (DoubleAttribute)model.select(".//config:Property[config:name='#maxZoomFactor']/config:double")[0];
            step = (IntAttribute)model.select(".//config:Property[config:name='#step']/config:integer")[0];
            zoomPanOffset = (IntAttribute)model.select(".//config:Property[config:name='#zoomPanOffsetFromBorder']/config:integer")[0];
            zoomPanAllInFused = (IntAttribute)model.select(".//config:Property[config:name='#zoomPanAllInFused']/config:integer")[0];
            zoomAccelerationFactor = (DoubleAttribute)model.select(".//config:Property[config:name='#zoomAccelerationFactor']/config:double")[0];

            // Each of the six blocks overrides one wheel step when a Mode of that name exists,
            // passing 5 to getIntAt, the same value as the field default.
            DataEntity[] modeS = model.select(".//interactor:Mode[config:name='" + sModeZoomIn + "']");
            if (modeS.Length > 0)
            {
                DataSet mode = (DataSet)modeS[0];
                zoomInWheelStep = mode.getIntAt(KernelInteractor.Model.Mode.wheelStep, 0, 5);
            }

            modeS = model.select(".//interactor:Mode[config:name='" + sModeZoomOut + "']");
            if (modeS.Length > 0)
            {
                DataSet mode = (DataSet)modeS[0];
                zoomOutWheelStep = mode.getIntAt(KernelInteractor.Model.Mode.wheelStep, 0, 5);
            }

            modeS = model.select(".//interactor:Mode[config:name='" + sModePanUp + "']");
            if (modeS.Length > 0)
            {
                DataSet mode = (DataSet)modeS[0];
                panUpWheelStep = mode.getIntAt(KernelInteractor.Model.Mode.wheelStep, 0, 5);
            }

            modeS = model.select(".//interactor:Mode[config:name='" + sModePanDown + "']");
            if (modeS.Length > 0)
            {
                DataSet mode = (DataSet)modeS[0];
                panDownWheelStep = mode.getIntAt(KernelInteractor.Model.Mode.wheelStep, 0, 5);
            }

            modeS = model.select(".//interactor:Mode[config:name='" + sModePanLeft + "']");
            if (modeS.Length > 0)
            {
                DataSet mode = (DataSet)modeS[0];
                panLeftWheelStep = mode.getIntAt(KernelInteractor.Model.Mode.wheelStep, 0, 5);
            }

            modeS = model.select(".//interactor:Mode[config:name='" + sModePanRight + "']");
            if (modeS.Length > 0)
            {
                DataSet mode = (DataSet)modeS[0];
                panRightWheelStep = mode.getIntAt(KernelInteractor.Model.Mode.wheelStep, 0, 5);
            }
            // Returns the model it bound from, so complete can hand it on.
            return model;
        }

        /// <summary>
        /// Accepts the first candidate, or returns null when there are none or when a mouse event's
        /// position maps outside the image; events without a cell or without a mouse position pass.
        /// </summary>
        public override string solicit(string[] candidates)
        {

            if (candidates.Length <= 0)
            {
                return null;
            }
            String candidate = candidates[0];

            // This clause will disallow an action if the cursor is placed
            // outside of the image area of the cell.
            lornevia.imaging.viewer.events.Event evt = getEvent();
            Point2D p = null;
            if (evt != null)
            {
                lornevia.imaging.viewer.Viewer.Cell cell = evt.cell();
                if (cell != null)
                {
                    if (evt is MouseEvent)
                    {
                        // cellToImage yields null for a cell point outside the image, which vetoes
                        // the action.
                        p = cell.cellToImage(new Point(((MouseEvent)evt).getCellX(), ((MouseEvent)evt).getCellY()));
                        if (p == null)
                        {
                            return null;
                        }
                    }
                }
            }
            return candidate;
        }

        /// <summary>
        /// Pans and zooms the displayed areas of the current image (and of the images fused with
        /// it when #zoomPanAllInFused is set). Drags pan or zoom by the mouse movement scaled to
        /// image units; the wheel and key modes step by their wheel steps; zoomToROI fits the
        /// dragged rectangle; scale to fit, true size and magnify set the presentation size mode.
        /// </summary>
        public override bool action(string mode, string phase)
        {
            lornevia.imaging.viewer.events.Event evt = getEvent();
            lornevia.imaging.viewer.Viewer.Cell cell = evt == null ? null : evt.cell();
            // Without an event or a cell nothing changes and the action reports false.
            if (cell == null)
            {
                return false;
            }
            // mouse stays null for events that are not mouse events; drag branches then skip,
            // while START-only step modes still run.
            Point2D.Float mouse = null;
            if (evt is MouseEvent)
            {
                mouse = new Point2D.Float(((MouseEvent)evt).getCellX(), ((MouseEvent)evt).getCellY());
            }
            // START rebuilds the gesture state before any mode is handled, so later phases see the
            // active transformations and scale chosen here.
            if (StringImpl.equalsIgnoreCase(phase, START))
            {
                // Fails when the image is missing or lacks column or row values, leaving activeGT
                // empty.
                if (!setupPresentationAspects())
                {
                    return false;
                }
                // Needs columnRow filled by the previous call, so the order of these two calls
                // matters.
                setupZoomParameters();
                cellDimension = cell.getSize();
                float f = (float) zoomFactor(cell);
                screen2ImageScale = new Point2D.Float(f, f);
                lastMousePoint = mouse;
                initialPan = true;
            }
            // Later phases reuse activeGT from the last START; if that START collected nothing,
            // every phase returns false.
            if (activeGT == null || activeGT.size() == 0)
            {
                return false;
            }
            // The pan delta is the pointer movement in cell pixels since the last event; pan
            // converts it to image units.
            if (StringImpl.equalsIgnoreCase(mode, sModePan))
            {
                if (StringImpl.equalsIgnoreCase(phase, CONTINUE) && mouse != null && lastMousePoint != null)
                {
                    // The image follows the pointer.
                    pan(new Point2D.Float(mouse.x - lastMousePoint.x, mouse.y - lastMousePoint.y));
                    initialPan = false;
                }
                // Any phase other than STOP keeps the drag flag set.
                drag = !StringImpl.equalsIgnoreCase(phase, STOP);
            }
            else if (StringImpl.equalsIgnoreCase(phase, START) && StringImpl.equalsIgnoreCase(mode, sModePanLeft))
            {
                // Directional pans move by wheel step times step cell pixels; with 5 and a step of
                // 2, pan left passes -10 on x, which pan then scales.
                pan(new Point2D.Float(-panLeftWheelStep * step.get(0), 0));
            }
            else if (StringImpl.equalsIgnoreCase(phase, START) && StringImpl.equalsIgnoreCase(mode, sModePanRight))
            {
                pan(new Point2D.Float(panRightWheelStep * step.get(0), 0));
            }
            else if (StringImpl.equalsIgnoreCase(phase, START) && StringImpl.equalsIgnoreCase(mode, sModePanUp))
            {
                pan(new Point2D.Float(0, -panUpWheelStep * step.get(0)));
            }
            else if (StringImpl.equalsIgnoreCase(phase, START) && StringImpl.equalsIgnoreCase(mode, sModePanDown))
            {
                pan(new Point2D.Float(0, panDownWheelStep * step.get(0)));
            }
            else if (StringImpl.equalsIgnoreCase(mode, sModeZoom) || StringImpl.equalsIgnoreCase(mode, sModeZoomAndPan))
            {
                // zoom and zoomAndPan record their anchor at START and apply a zoom on every
                // CONTINUE.
                if (StringImpl.equalsIgnoreCase(phase, START) && mouse != null)
                {
                    anchorZoomPanScreenPoint = mouse;
                    anchorZoomPanImagePoint = cell.cellToImage(new Point((int) mouse.x, (int) mouse.y));
                }
                else if (StringImpl.equalsIgnoreCase(phase, CONTINUE) && mouse != null && lastMousePoint != null)
                {
                    // Dragging up zooms in, dragging down zooms out.
                    zoom((lastMousePoint.y - mouse.y) * screen2ImageScale.y);
                    if (StringImpl.equalsIgnoreCase(mode, sModeZoomAndPan) && anchorZoomPanImagePoint != null)
                    {
                        // The image point under the start of the drag stays under the pointer.
                        Point2D now = cell.cellToImage(new Point((int) anchorZoomPanScreenPoint.x, (int) anchorZoomPanScreenPoint.y));
                        if (now != null)
                        {
                            pan(new Point2D.Float((float) ((now.getX() - anchorZoomPanImagePoint.getX()) / screen2ImageScale.x),
                                                  (float) ((now.getY() - anchorZoomPanImagePoint.getY()) / screen2ImageScale.y)));
                        }
                    }
                }
            }
            else if (StringImpl.equalsIgnoreCase(phase, START) && StringImpl.equalsIgnoreCase(mode, sModeZoomIn))
            {
                // Zoom in passes a positive amount and zoom out a negative one, each step times
                // wheel step times the scale.
                zoom(zoomInWheelStep * step.get(0) * screen2ImageScale.y);
            }
            else if (StringImpl.equalsIgnoreCase(phase, START) && StringImpl.equalsIgnoreCase(mode, sModeZoomOut))
            {
                zoom(-zoomOutWheelStep * step.get(0) * screen2ImageScale.y);
            }
            else if (StringImpl.equalsIgnoreCase(mode, sModeZoomToROI))
            {
                // START needs the pointer inside the image and a graphic set up; CONTINUE and STOP
                // work only while graphic exists.
                Point2D pt = mouse == null ? null : cell.cellToImage(new Point((int) mouse.x, (int) mouse.y));
                if (StringImpl.equalsIgnoreCase(phase, START))
                {
                    if (pt == null || !setUpAspects())
                    {
                        return false;
                    }
                    // The first point makes a rectangle with both corners at the pointer.
                    addPoint(pt);
                }
                else if (graphic != null && pt != null && StringImpl.equalsIgnoreCase(phase, CONTINUE))
                {
                    addPoint(pt);
                }
                else if (graphic != null && StringImpl.equalsIgnoreCase(phase, STOP))
                {
                    if (pt != null)
                    {
                        addPoint(pt);
                    }
                    // STOP applies the rectangle to the displayed areas and removes the graphic.
                    endDraw();
                }
            }
            else if (StringImpl.equalsIgnoreCase(phase, START) && (StringImpl.equalsIgnoreCase(mode, sScaleToFit) || StringImpl.equalsIgnoreCase(mode, sTrueSize) || StringImpl.equalsIgnoreCase(mode, sMagnify)))
            {
                // Displayed areas that are null are skipped; the others get the mode name
                // upper-cased.
                for (int i = 0; i < activeGT.size(); i++)
                {
                    DataSet da = ((GeomTrafo)activeGT.get(i)).getDisplayedArea();
                    if (da == null)
                    {
                        continue;
                    }
                    da.beginUpdate();
                    da.setAt(7340288, 0, mode.ToUpper());
                    if (StringImpl.equalsIgnoreCase(mode, sScaleToFit))
                    {
                        // Scale to fit sets the corners to the whole image, from 1,1 to columns
                        // and rows; magnify writes the maximum zoom factor.
                        da.set(7340114, new int[] { 1, 1 });
                        da.set(7340115, new int[] { columnRow[0], columnRow[1] });
                    }
                    else if (StringImpl.equalsIgnoreCase(mode, sMagnify))
                    {
                        da.setAt(7340291, 0, (float) maxZoomFactor.get(0));
                    }
                    da.endUpdate();
                    // Recomputes the transformation after the update is closed.
                    GeomTrafo.correlate(da, ((GeomTrafo)activeGT.get(i)).getSpatialTransformation());
                }
            }
            // Stored last, so the next CONTINUE measures against this event.
            if (mouse != null)
            {
                lastMousePoint = mouse;
            }
            return true;
        }

        /// <summary>
        /// Zooms every active displayed area by the given image units per side, keeping its
        /// aspect ratio; a zoom past the minimum or maximum zoom factor is not applied.
        /// </summary>
        private void zoom(float delta)
        {
            // Applies the zoom to each active transformation; displayed areas that are null are
            // skipped.
            for (int i = 0; i < activeGT.size(); i++)
            {
                GeomTrafo gt = (GeomTrafo)activeGT.get(i);
                DataSet da = gt.getDisplayedArea();
                if (da == null)
                {
                    continue;
                }
                // Corners are saved before zooming so setCorners can restore them when the size
                // test after the zoom matches.
                Point2D tlhc = GeomTrafo.getTLHC(da);
                Point2D brhc = GeomTrafo.getBRHC(da);
                gt.zoom(delta);
                double width = Math.Abs(GeomTrafo.getBRHC(da).getX() - GeomTrafo.getTLHC(da).getX());
                double height = Math.Abs(GeomTrafo.getBRHC(da).getY() - GeomTrafo.getTLHC(da).getY());
                if (width < maxZoomSizeX || width > minZoomSizeX || height < maxZoomSizeY || height > minZoomSizeY)
                {
                    GeomTrafo.setCorners(da, tlhc, brhc);
                }
                // Recomputes the transformation for the displayed area after the zoom or the
                // restore.
                GeomTrafo.correlate(da, gt.getSpatialTransformation());
            }
        }

        // transforms the ZOOM factor on the screen to the ZOOM factor on the image
        private double zoomFactor(lornevia.imaging.viewer.Viewer.Cell cell)
        {
            // Returns the configured factor when present; otherwise the image-space distance
            // spanned by one cell pixel, so a pixel mapping from (10,10) to (10.5,10) gives 0.5.
            if (zoomAccelerationFactor.size() > 0)
            {
                return zoomAccelerationFactor.get(0);
            }
            Point2D p1 = cell.cellToImage(ZERO);
            Point2D p2 = cell.cellToImage(ONE);
            lornevia.toolkit.utility.Vector d1 = new lornevia.toolkit.utility.Vector(p1.getX(), p1.getY());
            lornevia.toolkit.utility.Vector d2 = new lornevia.toolkit.utility.Vector(p2.getX(), p2.getY());
            double f = d1.subtract(d2).magnitude();
            return f;
        }

        /// <summary>
        /// For viewer pins, records the current data pin and then watches the viewer's renderer
        /// through a sentry whose listener forwards changes to onModelChanged.
        /// </summary>
        public override void attached(Pin pin)
        {
            base.attached(pin);
            DataDomainSentry sentry;
            StateChangeListener listener;
            if (pin.port().actor is Viewer)
            {
                Viewer viewer = (Viewer)pin.port().actor;
                getPin(viewer);
                // Takes the first renderer of the viewer model.
                DataSet renderer = (DataSet)viewer.getModel().select(".//viewer:Renderer")[0];
                if (renderer != null)
                {
                    sentry = new DataDomainSentry(new AcceptAllQualifier(this));
                    sentry.setDataSet(renderer);
                    viewerSentryMap.put(viewer, sentry);
                    listener = new ModelChangeListener(this);
                    sentry.addListener(listener);
                    viewerListenerMap.put(sentry, listener);
                }

            }

        }
        /// <summary>
        /// Reverses attached: removes the listener, clears the sentry's data set and drops the
        /// viewer's entries from all three maps.
        /// </summary>
        public override void detached(Pin pin)
        {
            base.detached(pin);
            if (pin.port().actor is Viewer)
            {
                Viewer viewer = (Viewer)pin.port().actor;
                if (viewerSentryMap.containsKey(viewer))
                {
                    DataDomainSentry ddsTemp = (DataDomainSentry)viewerSentryMap.get(viewer);
                    if (viewerListenerMap.containsKey(ddsTemp))
                    {
                        StateChangeListener sclTemp = (StateChangeListener)viewerListenerMap.get(ddsTemp);
                        ddsTemp.removeListener(sclTemp);
                        ddsTemp.setDataSet(null);
                    }
                    viewerSentryMap.remove(viewer);
                    viewerListenerMap.remove(ddsTemp);
                }
                viewerPinMap.remove(viewer.getModel());
            }
        }

        /// <summary>
        /// Reacts only to attribute changes with the same tag that getPin reads as the panel name;
        /// finds the viewer whose sentry sent the event and refreshes its pin entry.
        /// </summary>
        private void onModelChanged(DataDomainSentry sender, StateChangeEvent e)
        {
            for (int i = 0; i < e.size(); i++)
            {
                StateChange change = e.get(i);
                if (change is AttributeStateChange)
                {
                    if (((AttributeStateChange)change).tag() == 1074221570)
                    {
                        Set set = viewerSentryMap.keySet();
                        bool ifFound = false;
                        lornevia.imaging.viewer.Viewer objectTemp = null;
                        java.util.Iterator iterator = set.iterator();
                        // Iteration stops at the first viewer whose sentry equals the sender.
                        while (iterator.hasNext() && !ifFound)
                        {
                            objectTemp = (lornevia.imaging.viewer.Viewer)iterator.next();
                            DataDomainSentry ddsTemp = (DataDomainSentry)viewerSentryMap.get(objectTemp);
                            if (ddsTemp.Equals(sender)) ifFound = true;
                        }
                        getPin(objectTemp);
                    }
                }
            }
        }

        /// <summary>
        /// Converts a cell-pixel delta to image units per axis and pans each active transformation
        /// by it; every entry gets the same delta.
        /// </summary>
        public virtual void pan(Point2D.Float delta)
        {
            Point2D.Float fDelta = new Point2D.Float(delta.x * screen2ImageScale.x, delta.y * screen2ImageScale.y);
            for (var i = 0; i < activeGT.size(); i++)
            {
                GeomTrafo gt = (GeomTrafo)activeGT.get(i);
                gt.pan(fDelta);
            }
        }


        /// <summary>
        /// Divides image size by the zoom factors; with 512 columns, a maximum of 8 and a minimum
        /// of 0.5, maxZoomSizeX is 64 and minZoomSizeX is 1024.
        /// </summary>
        public virtual void setupZoomParameters()
        {
            maxZoomSizeX = com.ms.vjsharp.util.Utilities.doubleToInt(columnRow[0] / maxZoomFactor.get(0));
            minZoomSizeX = com.ms.vjsharp.util.Utilities.doubleToInt(columnRow[0] / minZoomFactor.get(0));
            maxZoomSizeY = com.ms.vjsharp.util.Utilities.doubleToInt(columnRow[1] / maxZoomFactor.get(0));
            minZoomSizeY = com.ms.vjsharp.util.Utilities.doubleToInt(columnRow[1] / minZoomFactor.get(0));
        }

        /// <summary>
        /// activeGT is replaced before any check, so a false return leaves it empty rather than
        /// holding the previous gesture's entries.
        /// </summary>
        public virtual bool setupPresentationAspects()
        {
            DataSet imageFromImage = DataModelUtil.getImageFromImage(image());
            activeGT = new ArrayList();

            if (imageFromImage == null)
                return false;

            // Both columns and rows must be present and non-null, otherwise the gesture is
            // refused.
            if ((imageFromImage.contains(2621457)) && (imageFromImage.contains(2621456)) && !imageFromImage.isDBNull(2621457) && !imageFromImage.isDBNull(2621456))
            {
                columnRow[0] = ((short)imageFromImage.getIntAt(2621457, 0));
                columnRow[1] = ((short)imageFromImage.getIntAt(2621456, 0));
            }
            else
                return false;

            DataSet[] presentations = this.presentations();
            DataSet[] images = this.images();
            // The loop runs over the shorter of the presentation and image arrays; with
            // zoomPanAllInFused at zero, each pass uses the current presentation and image, and
            // the duplicate check keeps a single entry.
            for (int i = 0; (i < presentations.Length) && (i < images.Length); i++)
            {
                DataSet localPresentation = null;
                DataSet localImage = null;
                if (zoomPanAllInFused.get(0) == 0)
                {
                    localPresentation = presentation();
                    localImage = DataModelUtil.getImageFromImage(image());
                }
                else
                {
                    localPresentation = presentations[i];
                    localImage = images[i];
                }

                if ((localImage == null) || (localPresentation == null))
                {
                    continue;
                }

                // A presentation without displayed areas gets one that shows the whole image
                // scaled to fit.
                if (localPresentation.contains(7340122) == false)
                {
                    DataSet displayedarea = ContextBroker.infospace().createDataSet(Dicom.DisplayedAreaSelection);
                    displayedarea.set(7340288, sScaleToFit);
                    displayedarea.set(7340114, new int[] { 1, 1 });
                    displayedarea.set(7340115, columnRow);
                    localPresentation.set(7340122, displayedarea);
                }

                // The j-th displayed area is paired with the j-th spatial transformation when the
                // presentation has that sequence.
                for (int j = 0; j < ((SequenceAttribute)localPresentation.get(7340122)).size(); j++)
                {
                    DataSet displayed_area = ((SequenceAttribute)localPresentation.get(7340122)).get(j);
                    DataSet sp_tran = null;
                    if (localPresentation.contains(536940650))
                        sp_tran = ((SequenceAttribute)localPresentation.get(536940650)).get(j);

                    GeomTrafoExt GT = new GeomTrafoExt(displayed_area, sp_tran);
                    bool bFound = false;
                    GeomTrafo temp = null;
                    // An entry is skipped when an existing one holds the same spatial
                    // transformation or the same displayed area by reference, so fused images
                    // sharing them are not panned twice.
                    for (var ii = 0; ii < activeGT.size(); ii++)
                    {
                        temp = (GeomTrafo)activeGT.get(ii);
                        if ((temp.getSpatialTransformation() != null && temp.getSpatialTransformation() == sp_tran) ||
                            (temp.getDisplayedArea() != null && temp.getDisplayedArea() == displayed_area))
                        {
                            bFound = true;
                            break;
                        }

                    }
                    if (!bFound)
                    {
                        activeGT.add(GT);
                    }

                    // do not sync all images
                    if (zoomPanAllInFused.get(0) == 0)
                    {
                        break;
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Prepares the rectangle for zoomToROI: gets the graphic annotation, creates a graphic
        /// with its type values and adds it, returning false if either step yields null.
        /// </summary>
        bool setUpAspects()
        {
            annotation = setUpGraphicAnnotation();

            if (annotation == null)
                return false;

            graphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
            if (graphic == null)
                return false;

            graphic.setAt(7340067, 0, "POLYGON");
            graphic.setAt(536940657, 0, "RECTANGLE");
            annotation.add(7340041, graphic);

            return true;
        }

        /// <summary>
        /// Returns the presentation's first graphic annotation, creating and adding one when none
        /// exists; returns null without a presentation or image.
        /// </summary>
        private DataSet setUpGraphicAnnotation()
        {
            DataSet local = null;
            DataSet localpresentation = presentation();
            if ((localpresentation == null) || (DataModelUtil.getImageFromImage(image()) == null))
                return null;


            if (localpresentation.contains(7340033) && (localpresentation.sizeOf(7340033) > 0))
                local = (DataSet)localpresentation.getAt(7340033, 0);
            else
            {
                local = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
                localpresentation.add(7340033, local);
            }

            return local;
        }
        /// <summary>
        /// Extends the rectangle being drawn to the given point, keeping the aspect ratio of the image.
        /// </summary>
        /// <param name="pt"></param>
        private void addPoint(Point2D pt)
        {
            // Reads the existing points; when there are none, both corners start at the given
            // point.
            var current = new float[] { };

            if (graphic.contains(7340066))
                current = (float[])graphic.get(7340066).toArray(current);

            if (current.Length == 0)
                //dimensions of the rectangle
                current = new float[] { (float)pt.getX(), (float)pt.getY(), (float)pt.getX(), (float)pt.getY() };

            int last = current.Length;
            // Columns over rows; equal sizes take the portrait branch with ratio 1.
            float ratio = (float)columnRow[0] / (float)columnRow[1];

            //previous point
            float fx = current[last - 4];
            float fy = current[last - 3];

            //abs
            float dx = Math.Abs((float)pt.getX() - fx);
            float dy = Math.Abs((float)pt.getY() - fy);

            // Landscape derives x from the vertical extent; for 512 by 256 (ratio 2), anchor
            // (100,100) and pointer (130,120), dy is 20, so the corner is (140,120).
            if (columnRow[0] > columnRow[1])
            { //landscape
                if (pt.getX() >= fx)
                    current[last - 2] = fx + dy * ratio;
                else
                    current[last - 2] = fx - dy * ratio;
                current[last - 1] = (float)pt.getY();
            }

            else //portait
            {
                if (pt.getY() >= fy)
                    current[last - 1] = fy + dx / ratio;
                else
                    current[last - 1] = fy - dx / ratio;
                current[last - 2] = (float)pt.getX();
            }

            // Writes the updated corners back to the graphic.
            graphic.set(7340066, current);
        }

        /// <summary>
        /// Applies the drawn rectangle as the displayed area of the active geometric transformations.
        /// </summary>
        private void endDraw()
        {
            // Nothing is applied and the graphic is kept when there is no presentation or no
            // graphic.
            DataSet localpresentation = presentation();
            if (localpresentation == null)
                return;

            if (graphic == null)
                return;
            GeomTrafo gt = null;
            for (int j = 0; j < activeGT.size(); j++)
            {
                gt = (GeomTrafo)activeGT.get(j);
                if (gt.getDisplayedArea() == null)
                    continue;
                var corners = new float[] { };
                corners = (float[])graphic.get(7340066).toArray(corners);
                // Anything other than two corners returns at once, leaving the graphic in the
                // annotation.
                if (corners.Length != 4)
                    return;

                // Corners are rounded and ordered so the rectangle is valid whichever way it was
                // dragged.
                int minx = java.lang.Math.round(Math.Min(corners[0], corners[2]));
                int maxx = java.lang.Math.round(Math.Max(corners[0], corners[2]));
                int miny = java.lang.Math.round(Math.Min(corners[1], corners[3]));
                int maxy = java.lang.Math.round(Math.Max(corners[1], corners[3]));

                // Sizes count both edge pixels: corners at 100 and 139 give a width of 40.
                int width = maxx - minx + 1;
                int height = maxy - miny + 1;

                // Applies the rectangle only when the zoom on both axes lies strictly between the
                // factors; these divisions are integer, so 512 columns over a width of 40 gives
                // 12.
                if (((columnRow[0] / width) < maxZoomFactor.get(0)) && (columnRow[0] / width > minZoomFactor.get(0)) &&
                    ((columnRow[1] / height) < maxZoomFactor.get(0)) && (columnRow[1] / height > minZoomFactor.get(0)))
                {
                    gt.getDisplayedArea().setAt(7340288, 0, sScaleToFit);
                    GeomTrafo.setCorners(gt.getDisplayedArea(), new Point2D.Float(minx, miny), new Point2D.Float(maxx, maxy));
                    GeomTrafo.correlate(gt.getDisplayedArea(), gt.getSpatialTransformation());
                }
            }

            // Removes the graphic and clears it so the next zoomToROI starts a new rectangle.
            annotation.remove(7340041, graphic);
            graphic = null;

        }

        /// <summary>
        /// True when both coordinates differ by less than 0.05.
        /// </summary>
        private bool closeEnough(Point2D.Float point1, Point2D.Float point2)
        {
            float delta = (float)0.05;

            if ((Math.Abs(point1.x - point2.x) < delta) && (Math.Abs(point1.y - point2.y) < delta))
                return true;
            else return false;
        }

        /// <summary>
        /// Reads the renderer's panel name and stores the #DataPort pin with that name, matched
        /// ignoring case, under the viewer model; without a name nothing is stored.
        /// </summary>
        private void getPin(lornevia.imaging.viewer.Viewer viewer)
        {
            if (viewer == null)
                return;
            String panelName = null;
            DataSet renderer = (DataSet)viewer.getModel().select(".//viewer:Renderer")[0];
            if (renderer != null)
            {
                if (renderer.contains(1074221570) && renderer.sizeOf(1074221570) > 0)
                {
                    panelName = renderer.getStringAt(1074221570, 0);
                }
            }

            if (panelName == null)
                return;

            java.util.List pins = viewer.port("#DataPort").pins();
            Pin pinTemp = null;
            bool ifFound = false;
            // Stops at the first match, so pinTemp then holds the matching pin.
            for (var i = 0; i < pins.size() && !ifFound; i++)
            {
                pinTemp = (Pin)pins.get(i);
                if (StringImpl.equalsIgnoreCase(pinTemp.name(), panelName))
                    ifFound = true; ;
            }

            if (ifFound && pinTemp != null)
            {
                viewerPinMap.put(viewer.getModel(), pinTemp);
            }
        }

        /// <summary>
        /// Qualifier whose belongs returns true, so the sentry accepts every data set under the
        /// renderer.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
        public class AcceptAllQualifier : DataDomainSentry.Qualifier
        {
            private DisplayedArea owner;

            public AcceptAllQualifier(DisplayedArea owner)
            {
                this.owner = owner;
            }

            // implements the interface method
            public virtual bool belongs(DataSet dataset,
                           DataSet parent)
            {
                return true;
            }

        }


        /// <summary>
        /// Forwards change events to the owner's onModelChanged when they come from a
        /// DataDomainSentry, and ignores any other source.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class ModelChangeListener : StateChangeListener
        {
            private DisplayedArea owner;

            public ModelChangeListener(DisplayedArea owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent @event)
            {
                if (!(source is DataDomainSentry)) return;
                owner.onModelChanged((DataDomainSentry)source, @event);
            }
        }
    }
}
