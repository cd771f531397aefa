/*
 * Drives mouse interaction with a planar planner's graphics. It exposes a series port and an
 * images port, finds the graphic under the pointer and the mode that applies to it, and turns drag
 * phases into planner changes. solicit classifies the pointer position through getMode, which also
 * records the grabbed graphic in m_graphic. action then feeds the start and continue phases
 * through doAction to planner.applyChange, keeping drag state in prevCoord, startPt, checkMode and
 * doNumber between calls. Nested listener classes relay port connections to the planner, block
 * outside changes to the images port, and refresh pixel spacing from model and data source events.
 */
using System;
using java.util;
using java.awt;

using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.imaging;
using lornevia.imaging.planner;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;



using lornevia.application.core.exceptions;


using Vector = lornevia.toolkit.utility.Vector;
using Event = lornevia.imaging.viewer.events.Event;


namespace lornevia.application.imaging.interactors
{
    public partial class Plan : KernelInteractor, Portal
    {

        /**
         * Local, private access to this object in order to provide
         * an anonymous listener class.
         */
        private readonly Portal.Listener seriesPortSink;
        /// <summary>
        /// Listener that throws on any connect or disconnect, so the images port can change only
        /// while allowImagesPortAccess has removed it.
        /// </summary>
        private readonly Portal.Listener imagesPortSink;
        /// <summary>
        /// Listener that mirrors a planner view onto this interactor's images port, briefly lifting
        /// the block that imagesPortSink imposes.
        /// </summary>
        private readonly Portal.Listener plannerImagesPortSink;


        /**
         * Constants that define the <code>Portal</code> roles.
         */
        public sealed class Ports
        {
            /// <summary>
            /// Role name of the port that accepts a single DataNode, which SeriesPortListener
            /// requires to be a Series.
            /// </summary>
            public const String SERIES = "#SeriesPort";
            /// <summary>
            /// Role name of the port that accepts a single DataView.
            /// </summary>
            public const String IMAGES = "#ImagesPort";
        }

        /// <summary>
        /// Pin name on a cross reference's "#InputPort" that tearDownXref disconnects.
        /// </summary>
        private const String REF_PIN = "ref";
        /// <summary>
        /// Name of the viewer port whose first pin holds the cross reference wired to that viewer.
        /// </summary>
        private const String XREF_PORT = "xrefPort";

        /**
         * Connection to the series data.
         */
        private static bool resourcesRegistered = false;
        /// <summary>
        /// Planner that receives every change; while it is null, solicit, action, doAction and
        /// getNumberOfSlices return early.
        /// </summary>
        private PlanarPlanner planner = null;
        /// <summary>
        /// Series set by SeriesPortListener on connect and cleared on disconnect.
        /// </summary>
        private DataNode series = null;
        /// <summary>
        /// Viewers that already have a cross reference set up. attached and detached use it to
        /// avoid doing the setup or teardown twice.
        /// </summary>
        private ArrayList viewers = new ArrayList();
        /// <summary>
        /// Cross references paired with the entries in viewers; switchXRefTemp walks this list.
        /// </summary>
        private ArrayList xRefs = new ArrayList();

        /**
      * The allowable margin around a graphic that will cause the
      * interactor to select it.
      */
        const int Tolerance = 5;
        /// <summary>
        /// Graphic grabbed by the last owner-checked getMode call. doAction and the resize test use
        /// it to find the reference image, so it must be set before a drag's continue phase.
        /// </summary>
        private DataSet m_graphic = null;



        public ContextAspectFactory context = null;
        /// <summary>
        /// Image coordinate of the previous drag event, used as the second vector of relative
        /// movements.
        /// </summary>
        private Vector prevCoord = null;

        /// <summary>
        /// Cursor name that solicit chose for the pointer's current position, or null when no mode
        /// applies.
        /// </summary>
        private String mCursor = null;
        private String flyCursor = null;
        private PortalImpl portal;


        /// <summary>
        /// The port listeners are built before the portal because the portal's ports get them
        /// attached right after it exists. The images port listener is attached here, so the images
        /// port is blocked from construction onward.
        /// </summary>
        public Plan()
        {
            seriesPortSink = new SeriesPortListener(this);
            imagesPortSink = new ImagesPortListener(this);
            plannerImagesPortSink = new PlannerImagesPortListener(this);

            portal = new PortalImpl(this, new Port.Definition[] {
                new Port.Definition(Ports.SERIES, true, 1,
                    new java.lang.Class[] { java.lang.Class.FromType(typeof(DataNode)) }),
                new Port.Definition(Ports.IMAGES, true, 1,
                    new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) })
            });

            InteractorResources.register();
            context = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");

            portal.port(Ports.SERIES).addListener(seriesPortSink);
            portal.port(Ports.IMAGES).addListener(imagesPortSink);

            // The sentry's qualifier accepts every candidate, and its change events reach
            // onModelChanged through ModelChangeListener.
            model = new DataDomainSentry(new ReferenceQualifier(this));
            model.addListener(new ModelChangeListener(this));
        }


        /**
        * Return the ports supported by this interactor.
        *
        * @return an iterator over a collection of <code>Port</code>s
        */
        public virtual java.util.Iterator ports()
        {
            // Each Portal member below delegates to the PortalImpl built in the constructor, which
            // holds the port definitions.
            return portal.ports();
        } //-- java.util.Iterator interactors();


        /**
             * Return the port of the given name.
             *
             * @param name the name of the port being requested
             * @return the port whose name corresponds with the <code>String</code>
             *         specified
             *
             * @see Port
             */
        public virtual Port port(String name)
        {
            return portal.port(name);
        } //-- Port interactor(String);


        /**
             * Add a <code>Port</code> of the given definition to the set
             * supported by this interactor.
             *
             * @param defn the definition of the <code>Port</code> being added
             *
             * @see Port#Definition
             */
        public virtual void addPort(Port.Definition defn)
        {
            portal.addPort(defn);
        } //-- void addPort(Port.Definition);


        /**
             * Return a <code>boolean</code> indicating whether the role
             * provided is supported by this interactor.
             *
             * @return a <code>boolean</code> that is true if this interactor
             *         supports the role provided
             *
             * @see Portal#containsPort(String)
             */
        public virtual bool containsPort(String role)
        {
            return portal.containsPort(role);
        } //-- boolean contains(String role)


        /**
             * Remove all ports that exist on this interactor.
             */
        public virtual void clear()
        {
            portal.clear();
        } //-- void clear()


        /**
             * Add the given portal listener to this <code>Agent</code>.
             *
             * @param listener the <code>Portal.Listener</code> to add
             *
             * @see Portal.Listener
             */
        public virtual void addListener(Portal.Listener listener)
        {
            portal.addListener(listener);
        } //-- void addListener(Agent.Listener);


        /**
             * Remove the given portal listener from this
             * <code>AbstractCore</code>.
             *
             * @param listener the <code>Listener</code> to remove
             *
             * @see Portal.Listener
             */
        public virtual void removeListener(Portal.Listener listener)
        {
            portal.removeListener(listener);
        } //-- void removeListener(Agent.Listener);


        /// <summary>
        /// When a pin attaches to a Viewer that has no cross reference yet, one is set up for it.
        /// The viewers check keeps reattachment from adding a second.
        /// </summary>
        public override void attached(Pin pin)
        {

            base.attached(pin);
            Portal actor = pin.port().actor;
            if (actor is Viewer && !viewers.contains(actor))
            {
                setupXrefAnnotator((Viewer)actor);
            }
        }


        /// <summary>
        /// Undoes attached: only viewers already listed in viewers are torn down.
        /// </summary>
        public override void detached(Pin pin)
        {

            base.detached(pin);
            Portal actor = pin.port().actor;
            if (actor is Viewer && viewers.contains(actor))
            {
                tearDownXref((Viewer)actor);
            }

        }


        /// <summary>
        /// Disconnects the cross reference on the viewer's first XREF_PORT pin, first from its
        /// "#InputPort" reference pin and then from the viewer, and drops both from the tracking
        /// lists. It returns without changes if the viewer has no such port or the port has no
        /// connection.
        /// </summary>
        private void tearDownXref(Viewer viewer)
        {
            if (!viewer.containsPort(XREF_PORT) || viewer.port(XREF_PORT).count() == 0) return;


            lornevia.imaging.viewer.CrossReference xRef = (lornevia.imaging.viewer.CrossReference)viewer.port(XREF_PORT).pin(0).wire();
            xRef.port("#InputPort").disconnect(REF_PIN);

            viewer.port(XREF_PORT).disconnect(xRef);

            viewers.remove(viewer);
            xRefs.remove(xRef);

        }




        /// <summary>
        /// Probes the event's cell at the mouse position for graphics within Tolerance pixels. The
        /// event is cast to MouseEvent, so callers must pass only mouse events.
        /// </summary>
        private DataSet[] getGraphics(Event e)
        {
            Viewer.Cell cell = e.cell();
            return cell.probe(null, new Point(((MouseEvent)e).getCellX(), ((MouseEvent)e).getCellY()), Viewer.Cell.ProbePolicy.Within, Tolerance);
        }


        /// <summary>
        /// A graphic counts as a marker purely by the presence of the single attribute tested here.
        /// getMode and isValidGraphic split markers from plane marker parts on this test.
        /// </summary>
        private bool isMarker(DataSet graphic)
        {
            // first check if graphic belongs to Marker or DistanceMarker
            if (graphic.contains(0x20011050))
            { // note this is different from where distance maker belongs to
                return true;
            }
            else
            {
                return false;
            }
        }



        /// <summary>
        /// Decides whether a graphic may be acted on in the given mode, with modes compared
        /// case-insensitively. For a marker, the value of its type attribute decides: Number and
        /// Distance modes accept DISTANCE markers, Translate and Rotate accept RESIZE or DISTANCE,
        /// and Resize accepts only RESIZE. A marker without that attribute is rejected. Any other
        /// graphic is accepted only in Current, Translate or Rotate mode.
        /// </summary>
        private bool isValidGraphic(DataSet graphic, String mode)
        {
            if (isMarker(graphic))
            {
                String graphicType;
                if (!graphic.contains(0x40075011)) return false;
                else graphicType = graphic.getStringAt(0x40075011, 0, "");

                if (mode.Equals(MODE.Number, StringComparison.OrdinalIgnoreCase) || mode.Equals(MODE.Distance, StringComparison.OrdinalIgnoreCase))
                {
                    if (String.Equals(graphicType, MARKER.DISTANCE)) return true;
                }
                if (mode.Equals(MODE.Translate, StringComparison.OrdinalIgnoreCase) || mode.Equals(MODE.Rotate, StringComparison.OrdinalIgnoreCase))
                {
                    if (String.Equals(graphicType, MARKER.RESIZE) || String.Equals(graphicType, MARKER.DISTANCE))
                        return true;
                }
                if (mode.Equals(MODE.Resize, StringComparison.OrdinalIgnoreCase))
                {
                    if (String.Equals(graphicType, MARKER.RESIZE)) return true;
                }
                return false;

            }
            else
            {
                // distance or planeMarker not interactable for aortixleftRef
                if (mode.Equals(MODE.Current, StringComparison.OrdinalIgnoreCase) || mode.Equals(MODE.Translate, StringComparison.OrdinalIgnoreCase) ||
                     mode.Equals(MODE.Rotate, StringComparison.OrdinalIgnoreCase)) return true;
                return false;
            }

        }

        /// <summary>
        /// Returns the slice count read from the first item of the planner model's sequence
        /// attribute. It returns -1 when there is no planner, no model, no sequence or no count in
        /// that item.
        /// </summary>
        private int getNumberOfSlices()
        {
            if (planner == null) return -1;
            int numOfSlices = -1;

            DataSet planarModel = planner.getModel();
            if (planarModel == null) return -1;

            if (!planarModel.contains(0x40075620)) return -1;

            DataSet referedImage = planarModel.getDataSetAt(0x40075620, 0);
            if (referedImage != null && referedImage.contains(0x4007562A))
            {
                numOfSlices = referedImage.getIntAt(0x4007562A, 0);
            }
            return numOfSlices;


        }

        /// <summary>
        /// Follows graphic to its imaging aspect, then to the host of the first parent aspect, then
        /// to that host's first aspect in the same context. It returns null if the context, the
        /// aspect or any parent is missing.
        /// </summary>
        private DataSet getReferenceImage(DataSet graphic)
        {
            //The data node of referenceImage:  aspect, parentDataEntity and then the referenceImage

            ImagingContext ctx = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
            if (ctx == null) return null;
            ImagingAspect aspect = (ImagingAspect)ctx.bind(graphic);
            if (aspect == null) return null;

            ImagingAspect[] parents = aspect.getParents();
            if (parents == null || parents.Length == 0) return null;
            DataSet managedEntity = parents[0].host();
            // This assumes the managed entity has at least one aspect in the context; get(0) is
            // not guarded.
            DataSet referenceImage = (DataSet)managedEntity.aspects(ctx).get(0);
            return referenceImage;

        }




        /// <summary>
        /// True only when the graphic's reference image carries, among its aspects for this
        /// planner, a planner object equal to this.planner. A missing reference image or aspect
        /// gives false.
        /// </summary>
        private bool belongsToPlanner(DataSet graphic)
        {


            DataSet referenceImage = getReferenceImage(graphic);
            if (referenceImage == null) return false;

            DataSet.ContextAspects contextAspects = referenceImage.aspects(planner);

            if (contextAspects == null || !contextAspects.contains(0x400D10E1))
                return false;

            BasePlanner thePlanner = (BasePlanner)contextAspects.get(0x400D10E1);
            if (thePlanner != null && thePlanner.Equals(planner)) return true;
            else return false;
        }

        /// <summary>
        /// Reads the graphic's slice index from the reference image's planner aspects as a boxed
        /// Integer, giving -1 when the image, the aspect or the value is absent.
        /// </summary>
        private int getSliceIndex(DataSet graphic)
        {
            DataSet referenceImage = getReferenceImage(graphic);

            if (referenceImage == null) return -1;

            DataSet.ContextAspects contextAspects = referenceImage.aspects(planner);

            if (contextAspects == null || !contextAspects.contains(0x400D10E0)) return -1;

            java.lang.Integer slice = (java.lang.Integer)contextAspects.get(0x400D10E0);
            return slice == null ? -1 : slice.intValue();
        }

        /// <summary>
        /// Returns the first probed entry whose name is Dicom.Graphic and that passes
        /// isValidGraphic for the mode, or null. When graphics is null it probes the event itself.
        /// </summary>
        private DataSet getValidGraphic(Event e, DataSet[] graphics, String mode)
        {
            if (graphics == null) graphics = getGraphics(e);

            for (int i = 0; i < graphics.Length; i++)
            {
                DataSet graphic = graphics[i];
                if (graphic.name().Equals(lornevia.data.dicom.Dicom.Graphic) && isValidGraphic(graphic, mode))
                    return graphic;
            }
            return null;
        }



        ///<summary>
        ///return the mode of the active graphic if the user's action is on it
        ///</summary>
        private String getMode(MouseEvent e, bool checkOwner)
        {
            // Markers take priority. The first loop looks only at markers and stops at the first
            // rotate, translate or "resize.number" type. When checkOwner is set, a marker owned by
            // another planner makes the whole call return null.
            String result = null;
            DataSet[] graphics;

            graphics = getGraphics(e);

            if (graphics != null)
            {

                for (int i = 0; i < graphics.Length; ++i)
                {
                    if (isMarker(graphics[i]))
                    {
                        if (checkOwner)
                        {
                            if (belongsToPlanner(graphics[i]))
                            {
                                String mode = graphics[i].getStringAt(0x40075011, 0, "");
                                // getStringAt is given an empty default here, so a marker without
                                // this attribute matches no mode. isValidGraphic checks
                                // contains first for this reason.
                                if (mode.Equals(Plan.MODE.Rotate, StringComparison.OrdinalIgnoreCase))
                                {
                                    result = MODE.Rotate;
                                    m_graphic = graphics[i];
                                    break;
                                }
                                else if (mode.Equals(Plan.MODE.Translate, StringComparison.OrdinalIgnoreCase))
                                {
                                    result = MODE.Translate;
                                    m_graphic = graphics[i];
                                    break;
                                }
                                else if (mode.Equals(Plan.MODE.Resize + "." + Plan.MODE.Number, StringComparison.OrdinalIgnoreCase))
                                {
                                    result = MODE.Resize;
                                    m_graphic = graphics[i];
                                    break;
                                }

                            }
                            else return null;
                        }
                        else
                        {
                            String theMode = graphics[i].getStringAt(0x40075011, 0, "");
                            if (theMode.Equals(Plan.MODE.Rotate, StringComparison.OrdinalIgnoreCase))
                            {
                                result = Plan.MODE.Rotate;
                                break;
                            }
                            else if (theMode.Equals(Plan.MODE.Translate, StringComparison.OrdinalIgnoreCase))
                            {
                                result = Plan.MODE.Translate;
                                break;
                            }
                            else if (theMode.Equals(Plan.MODE.Resize + "." + Plan.MODE.Number, StringComparison.OrdinalIgnoreCase))
                            {
                                result = Plan.MODE.Resize;
                                break;
                            }
                        }
                    }
                }
                // Falls back to plane marker parts, meaning graphics that have a reference image.
                // Example with 5 slices: index 0 or 4 gives Distance and stops the loop, while 1
                // to 3 gives Current but keeps scanning, so a later end slice still wins.
                if (result == null)
                { // not the resizeMarker neither rotate nor translate
                    for (int i = 0; i < graphics.Length; ++i)
                    {
                        if (getReferenceImage(graphics[i]) != null)
                        { // it is PlaneMarker part
                            if (checkOwner)
                            {
                                if (belongsToPlanner(graphics[i]))
                                {
                                    int sliceIndex = getSliceIndex(graphics[i]);
                                    int numOfSlices = getNumberOfSlices();
                                    if (sliceIndex == 0 || sliceIndex == numOfSlices - 1)
                                    {
                                        result = MODE.Distance;
                                        m_graphic = graphics[i];
                                        break;
                                    }
                                    else if (sliceIndex > 0 && sliceIndex < numOfSlices - 1)
                                    {
                                        result = MODE.Current;
                                        m_graphic = graphics[i];
                                    }
                                }
                                else return null;
                            }
                            else
                            {

                                int sliceIndex = getSliceIndex(graphics[i]);
                                int numOfSlices = getNumberOfSlices();
                                if (sliceIndex == 0 || sliceIndex == numOfSlices - 1)
                                {
                                    result = MODE.Distance;
                                    break;
                                }
                                else if (sliceIndex > 0 && sliceIndex < numOfSlices - 1)
                                {
                                    result = MODE.Current;
                                }
                            }

                        }

                    }

                }
            }
            return result;
        }


        /// <summary>
        /// Returns the mode this interactor accepts for the current mouse event. A single "cursor"
        /// candidate returns "cursor" and updates the fly cursor from an unowned hover lookup; the
        /// cursor is reset to null when nothing applies. More than one candidate returns the owned
        /// graphic's mode, which also sets m_graphic. A single other candidate, a non-mouse event
        /// or a missing planner gives null.
        /// </summary>
        public override String solicit(String[] candidates)
        {
            String mode = null;

            if (planner == null || candidates.Length == 0) return null;

            lornevia.imaging.viewer.events.Event ev = getEvent();
            if (!(ev is MouseEvent)) return null;


            // Cleared first so a hover over empty space passes null to changeFlyCursor.
            mCursor = null;
            if (candidates.Length == 1 &&
               candidates[0].Equals("cursor", StringComparison.OrdinalIgnoreCase))
            {
                mode = candidates[0];
                String cursor = getMode((MouseEvent)ev, false);
                if (cursor != null)
                {
                    mCursor = getCursorNameForMode(cursor);
                }
                changeFlyCursor(mCursor);
            }
            else if (candidates.Length > 1)
            {
                mode = getMode((MouseEvent)ev, true);

            }

            return mode;
        }


        /// <summary>
        /// Packs the movement for the planner as [current] for an absolute position or [current,
        /// previous] for a relative step. It passes the current image, the grabbed graphic and its
        /// reference image along with it.
        /// </summary>
        private void doAction(Vector prevCoord, Vector currentCoord, String mode)
        {
            if (planner == null) return;
            Vector[] movement;
            if (prevCoord == null) movement = new Vector[] { currentCoord };
            else movement = new Vector[] { currentCoord, prevCoord };


            planner.applyChange(movement, image(), getReferenceImage(m_graphic),
                               m_graphic, mode);
        }

        /// <summary>
        /// True from the start of a resize drag until enoughEvidence first passes and the
        /// resize-or-number decision is made.
        /// </summary>
        private bool checkMode = false;
        /// <summary>
        /// Set when that decision picks numbering, so the rest of the drag sends relative Number
        /// steps instead of absolute resize positions.
        /// </summary>
        private bool doNumber = false;
        /// <summary>
        /// Cell-space point where the drag started; enoughEvidence measures against it.
        /// </summary>
        private Point startPt = null;

        /// <summary>
        /// Handles one drag phase and always returns false. The mouse position is converted from
        /// cell to image coordinates first. On "#start" it stores the drag origin. On "#continue",
        /// Number, Distance, Translate and Rotate send relative steps, while Resize follows the
        /// checkMode and doNumber state. "#stop" does nothing.
        /// </summary>
        public override bool action(String strMode, String strPhase)
        {
            if (planner == null) return false;
            lornevia.imaging.viewer.events.Event ev = getEvent();
            //need to convert from screen coordinate to image coordinate using event

            Point cellPt = null;
            java.awt.geom.Point2D transformdPoint = null;
            Vector currentCoord = null;
            if (ev != null)
            {
                Viewer.Cell cell = ev.cell();
                if (cell == null) return false;
                if (!(ev is MouseEvent)) return false;
                cellPt = new Point(((MouseEvent)ev).getCellX(), ((MouseEvent)ev).getCellY());
                transformdPoint = cell.cellToImage(cellPt);
                currentCoord = new Vector(transformdPoint.getX(), transformdPoint.getY());
            }

            if (strPhase.Equals("#start", StringComparison.OrdinalIgnoreCase))
            {
                // A cursor-only solicitation never starts a drag.
                if (strMode.Equals("cursor", StringComparison.OrdinalIgnoreCase)) return false;

                activateStack(1);
                prevCoord = currentCoord;
                startPt = cellPt;
                if (strMode.Equals(MODE.Resize, StringComparison.OrdinalIgnoreCase))
                {
                    // A resize drag opens with an absolute InitNumber action at the press point,
                    // before the drag is known to be a resize or a numbering.
                    doAction(null, currentCoord, MODE.InitNumber);
                    checkMode = true;
                    doNumber = false;
                }
            }
            else if (strPhase.Equals("#continue", StringComparison.OrdinalIgnoreCase))
            {
                if (strMode.Equals(MODE.Number, StringComparison.OrdinalIgnoreCase) || strMode.Equals(MODE.Distance, StringComparison.OrdinalIgnoreCase) ||
                   strMode.Equals(MODE.Translate, StringComparison.OrdinalIgnoreCase) || strMode.Equals(MODE.Rotate, StringComparison.OrdinalIgnoreCase))
                {
                    // prevCoord is advanced after each step so each action carries only the
                    // movement since the last event.
                    doAction(prevCoord, currentCoord, strMode);
                    prevCoord = currentCoord;
                }
                else if (strMode.Equals(MODE.Resize, StringComparison.OrdinalIgnoreCase))
                {
                    if (checkMode)
                    {
                        // Until the pointer leaves the small dead zone around startPt, nothing is
                        // sent.
                        if (enoughEvidence(cellPt, startPt))
                        {
                            // prevCoord still holds the press position here, so change is the
                            // whole movement so far in image coordinates.
                            Vector change = currentCoord.subtract(prevCoord);
                            if (resizeOrNumber(image(), getReferenceImage(m_graphic), change))
                            {

                                // Resize takes the absolute current point, so prevCoord is not
                                // advanced on this path.
                                doAction(null, currentCoord, strMode);
                            }
                            else
                            {

                                doAction(prevCoord, currentCoord, MODE.Number);
                                doNumber = true;
                                prevCoord = currentCoord;
                            }
                            checkMode = false;
                        }
                    }
                    else if (doNumber)
                    {
                        doAction(prevCoord, currentCoord, MODE.Number);
                        prevCoord = currentCoord;
                    }
                    else
                    {
                        doAction(null, currentCoord, strMode);
                    }
                }
            }
            else if (strPhase.Equals("#stop", StringComparison.OrdinalIgnoreCase))
            {
            }

            return false;
        }


        private bool enoughEvidence(Point current, Point start)
        {
            double dist = Math.Sqrt((current.x - start.x) * (current.x - start.x) + (current.y - start.y) * (current.y - start.y));
            if (dist > 2.236)
            {
            	return true;
            }
            else return false;

        }

        double[] pixelSpacing = new double[] { 1.0, 1.0 };

        /// <summary>
        /// Replaces the spacing used for new nodes only when the data set carries the spacing
        /// attribute; otherwise the previous value, initially {1.0, 1.0}, stays.
        /// </summary>
        private void getPixelSpacingSetting(DataSet ds)
        {
            
            if (ds.contains(0x00280030))
            {
                pixelSpacing = ImagingUtility.getPixelSpacing(ds, null);
            }
        }


        private void getStackID(DataSet ds)
        {
        }

        private void activateStack(int active)
        {
        }


        /// <summary>
        /// Applies the per-item switchXRefTemp overload to every tracked cross reference with the
        /// same flag.
        /// </summary>
        private void switchXRefTemp(bool active)
        {

            for (int i = 0; i < xRefs.size(); i++)
            {
                lornevia.imaging.viewer.CrossReference item = (lornevia.imaging.viewer.CrossReference)xRefs.get(i);
                switchXRefTemp(item, active);
            }
        }

        DataSentry model;

        /// <summary>
        /// Mode strings exchanged with the planner and the interaction framework. The comparisons
        /// in this class ignore case.
        /// </summary>
        public sealed class MODE
        {

            public const String InitNumber = "init number";
            public const String Number = "number";
            public const String Current = "current";
            public const String Distance = "distance";
            public const String Translate = "translate";
            public const String Rotate = "rotate";
            public const String Resize = "resize";

        }


        public sealed class MARKER
        {
            private const String POINT = "point";
            /// <summary>
            /// Marker type values read from a marker's type attribute in isValidGraphic.
            /// </summary>
            public const String DISTANCE = "distance";
            public const String RESIZE = "resize";
            private const String ROTATE = "rotate";
        }


        private bool hasCurrentSlice = false;
        /// <summary>
        /// Reacts to model attribute changes. A change to the spacing tag reloads pixelSpacing from
        /// the model's data set. A change to the other watched tag calls updateCurrency only when
        /// the source's command attribute reads "#updateCurrency", and stores the result in
        /// hasCurrentSlice.
        /// </summary>
        private void onModelChanged(DataSet source, lornevia.data.model.StateChangeEvent @event)
        {
            for (int i = 0; i < @event.size(); i++)
            {
                lornevia.data.model.StateChange change = @event.get(i);
                if (change is lornevia.data.model.AttributeStateChange)
                {
                    if (((lornevia.data.model.AttributeStateChange)change).tag() == 0x00280030)
                    {
                        getPixelSpacingSetting(model.getDataSet());
                    }
                    else if (((lornevia.data.model.AttributeStateChange)change).tag() == 0x40075004)
                    {
                        String mode = source.getStringAt(0x40075000, 0, "");
                        if (mode.Equals("#updateCurrency", StringComparison.OrdinalIgnoreCase))
                        {
                            hasCurrentSlice = updateCurrency();
                        }
                    }
                }
            }
        }


        /**
      * @param baseImage the image in which changes take place
      * @param refImage the reference image of the changes
      * @param change the movement of the interactor
      *
      * @return wether the movemont can be interpreted as resize
         * or number operation.
      * true: resize the image;
      * false: just number the image.
      *  Reason: it has some limitaion of representing three-dimensional
         * change in cross plane
      */
        public virtual bool resizeOrNumber(DataSet baseImage, DataSet refImage, Vector change)
        {

            // The drag vector is mapped into patient space using the base image's transform, with
            // false passed as the second argument of imageToPatient.
            ImageTransform transform = new ImageTransform(baseImage);
            Vector movingImageCoord = transform.imageToPatient(change, false);
            Plane movingPlane = new Plane(transform.imageOrigin(), transform.imageNormal(), transform.imageColumn());
            transform = new ImageTransform(refImage);
            Plane refPlane = new Plane(transform.imageOrigin(), transform.imageNormal(), transform.imageColumn());
            // The planes' intersection line gives the direction to test. When there is no
            // intersection, the drag counts as a resize.
            Vector[] x = movingPlane.intersectPlane(refPlane);
            if (x.Length == 0) return true;
            // Example: a patient-space movement of length 10 whose projection onto the
            // intersection line is 8 exceeds 7.07, so it resizes. A projection of 5 makes it a
            // numbering.
            double temp = movingImageCoord.scalarproduct(x[0].unit());
            if (Math.Abs(temp) > movingImageCoord.magnitude() * 0.707107) return true; //cos(45) refernec plane is within 45 degree of the moved image
            else return false;
        }



        /// <summary>
        /// Looks up the view wired to the planner's images port and visits each image along its
        /// first axis. It returns at once if there is no planner or no view.
        /// </summary>
        private void setImageStackID()
        {
            if (planner == null) return;

            DataView imageView = (DataView)planner.port(Ports.IMAGES).pin(0).wire();

            if (imageView == null) return;

            for (int i = 0; i < imageView.length(0); ++i)
            {
                DataSet item = imageView.image(new DataPoint(i));
                if (item != null)
                {
                }
            }
        }


        /// <summary>
        /// Passing true removes the blocking images port listener so a connect or clear can go
        /// through; passing false attaches it again. Callers must pair the two calls, or a second
        /// listener is added.
        /// </summary>
        private void allowImagesPortAccess(bool allow)
        {
            if (allow)
            {
                port(Ports.IMAGES).removeListener(imagesPortSink);
            }
            else
            {
                port(Ports.IMAGES).addListener(imagesPortSink);
            }
        }


        private class SeriesPortListener : lornevia.core.Portal.Listener
        {
            private readonly Plan plan;

            public SeriesPortListener(Plan plan)
            {
                this.plan = plan;
            }

            /// <summary>
            /// Stores the wired node as the series and rejects anything that is not a Series with
            /// an exception. A planner, if present, is then connected to it under the "series" pin.
            /// </summary>
            public virtual void connected(lornevia.core.Pin pin)
            {

                plan.series = (DataNode)pin.wire();

                // the connected dataset must be a Series
                if (plan.series == null || !plan.series.name().Equals(Dicom.Series))
                    throw new java.lang.IllegalStateException("Illegal Series connection");

                if (plan.planner != null)
                    plan.planner.port(Ports.SERIES).connect("series", plan.series);

            }


            /// <summary>
            /// The planner is disconnected before the series field is cleared, so the planner still
            /// sees the pin's wire.
            /// </summary>
            public virtual void disconnected(lornevia.core.Pin pin)
            {

                if (plan.planner != null)
                    plan.planner.port(Ports.SERIES).disconnect(pin.wire());
                plan.series = null;

            }
        }


        private class ImagesPortListener : lornevia.core.Portal.Listener
        {
            private readonly Plan plan;

            public ImagesPortListener(Plan plan)
            {
                this.plan = plan;
            }

            public virtual void connected(lornevia.core.Pin pin)
            {
                throw new AppIllegalStateException("Cannot change connection on Images port.");
            }


            public virtual void disconnected(lornevia.core.Pin pin)
            {
                throw new AppIllegalStateException("Cannot change connection on Images port.");
            }
        }

        private class PlannerImagesPortListener : lornevia.core.Portal.Listener
        {
            private readonly Plan plan;

            public PlannerImagesPortListener(Plan plan)
            {
                this.plan = plan;
            }

            /// <summary>
            /// A null view is ignored. Otherwise the view is connected to this interactor's images
            /// port inside an unblock and reblock pair.
            /// </summary>
            public virtual void connected(lornevia.core.Pin pin)
            {
                DataView view = (DataView)pin.wire();

                if (view != null)
                {
                    plan.allowImagesPortAccess(true);
                    plan.port(Ports.IMAGES).connect(view);
                    plan.allowImagesPortAccess(false);
                }
            }


            /// <summary>
            /// Clears every connection on the images port, using the same unblock and reblock pair.
            /// </summary>
            public virtual void disconnected(lornevia.core.Pin pin)
            {
                plan.allowImagesPortAccess(true);
                plan.port(Ports.IMAGES).clear();
                plan.allowImagesPortAccess(false);
            }
        }

        private class ReferenceQualifier : DataDomainSentry.Qualifier
        {
            private readonly Plan plan;

            public ReferenceQualifier(Plan plan)
            {
                this.plan = plan;
            }

            /// <summary>
            /// Accepts every candidate, so the sentry's domain is not narrowed by this qualifier.
            /// </summary>
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;

            }
        }


        private class ModelChangeListener : StateChangeListener
        {
            private readonly Plan plan;

            public ModelChangeListener(Plan plan)
            {
                this.plan = plan;
            }

            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent @event)
            {
                // The event source is taken to be a DataSentry, and its origin is passed on as the
                // data set that changed.
                plan.onModelChanged(((DataSentry)source).origin(), @event);
            }
        }


        private class NodeAddedListener : DataSource.ChangeListener
        {
            private readonly Plan plan;

            public NodeAddedListener(Plan plan)
            {
                this.plan = plan;
            }

            /// <summary>
            /// For each node reported as added that lacks the spacing attribute, writes the
            /// interactor's current pixelSpacing into it. Null nodes and other transitions are
            /// skipped.
            /// </summary>
            public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
            {
                for (int i = 0; i < @event.size(); i++)
                {
                    DataSource.Change change = @event.get(i);
                    DataSet ds = change.node();
                    if (ds == null) continue;
                    if (change.transition() == StateTransition.Added)
                    {
                        if (!ds.contains(0x00280030))
                        {
                            ds.set(0x00280030, plan.pixelSpacing); //set detail variabe like pixelSpacing after adding
                        }
                    }
                }
            }
        }
    }

}
