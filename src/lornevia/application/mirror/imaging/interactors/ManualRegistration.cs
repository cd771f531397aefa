/*
 * Lets a mouse drag pan or rotate the base plane of the current image, and on release applies the
 * same change to every other slice of the first data view. The start phase records the screen
 * point and snapshots the image's base plane center, up vector and normal. Each continue phase
 * rebuilds the plane from that snapshot plus the whole drag so far, so successive events replace
 * each other instead of adding up. The first real movement writes STARTREGISTRATION to the
 * registration flag property and the stop phase writes STOPREGISTRATION, which relies on phases
 * arriving as start, continue, then stop. The start point, snapshot vectors and scale are fields
 * overwritten at each start, so a new drag discards the previous one.
 */
namespace lornevia.application.mirror.imaging.interactors
{

	using System;
	using java.awt.geom;
	using lornevia.application.core.interfaces;
	using lornevia.application.core.utilities;
	using lornevia.application.data.utilities;
	using lornevia.application.mirror.imaging.utilities;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.imaging;
	using lornevia.imaging.viewer;
	using lornevia.imaging.viewer.events;
	using lornevia.toolkit.utility;
	using lornevia.util;
	using BasePlane = lornevia.imaging.volume.Renderer3D.Render.BasePlane;
	
	/// <summary>
	/// Interactor that pans or rotates the base plane of the image. When the drag ends the change
	/// is applied to all other slices as well.
	/// </summary>
	public class ManualRegistration : KernelInteractor
	{
		/// <summary>
		/// Reference plane filled by getSourceBaseplaneParams at each drag start: rotate turns the
		/// current image from these up and normal vectors, and pan offsets from this origin, never
		/// from the plane as last written.
		/// </summary>
		public Vector sourceUpVect = new Vector(0, 0, 0);
		public Vector sourceNormal = new Vector(0, 0, 0);
		public Vector sourceOrigin = new Vector(0, 0, 0);
		
		/// <summary>
		/// rotate converts the acos result from radians with this factor before building the
		/// rotation Matrix.
		/// </summary>
		private double convertToDegrees = 180 / Math.PI;
		
		private int startX = 0;
		private int startY = 0;
		/// <summary>
		/// Image units per screen pixel along x and y, measured at the start of a pan drag; it
		/// stays (1,1) until the first pan, and a rotate drag leaves whatever the last pan set.
		/// </summary>
		public Point2D.Float screen2ImageScale = new Point2D.Float(1f, 1f);
		
		public const string REGISTRATION = "#registration";
		
		/// <summary>
		/// Values written into the #registration property: 0 on the first movement of a drag, 1
		/// when a moved drag is released.
		/// </summary>
		public const int STARTREGISTRATION = 0; //starting position - set false
		public const int STOPREGISTRATION = 1; //stop position - set to true
		public const string DATAPOINT = "#dataPoint";
		/// <summary>
		/// Becomes true only once the pointer has left the start point during a drag; the stop
		/// phase checks it, so a click without movement neither changes other slices nor writes the
		/// stop flag.
		/// </summary>
		private bool registrationStarted = false;
		private const string sModePan = "pan";
		private const string sModeRotate = "rotate";
		private lornevia.application.core.interfaces.Logger bpLogger;

		/// <summary>
		/// One-element array that serves both as the lock object and as the lazily filled cache for
		/// the template.
		/// </summary>
		private static readonly DataSet[] _template = {null};

        public ManualRegistration()
        {
            bpLogger = Log.getLogger(this);
        }
		
        /// <summary>
        /// Loads the preference template under the lock on the first call only; later calls reuse
        /// the cached DataSet and return its copy().
        /// </summary>
        public static DataSet template()
        {
            lock (_template)
            {
                if (_template[0] == null)
                    _template[0] = Preference.getTemplate(java.lang.Class.FromType(typeof(ManualRegistration)), "ManualRegistration.model", "ManualRegistration.graft", "resources/ManualRegistration.xml");
            }
            return (DataSet) _template[0].copy();
        }

        /// <summary>
        /// Completes the interactor model from the template (its modes and config properties).
        /// </summary>
        public override DataSet complete(DataSet model)
        {
            model.complete(template());
            return model;
        }

        /// <summary>
        /// Takes the first candidate unless there is none, or the event is a mouse event in a cell
        /// whose cellToImage gives null for the pointer, in which case it returns null; events
        /// without a cell or not from the mouse also take the first candidate.
        /// </summary>
        public override string solicit(string[] candidates)
        {
            if (candidates.Length <= 0)
                return null;
            String candidate = candidates[0];
            Event newEvent = getEvent();
            Point2D imageLocation = null;
            if (newEvent != null)
            {
                Viewer.Cell cell = newEvent.cell();
                if(cell != null && newEvent is MouseEvent)
                {
                    //find the point
                    imageLocation = cell.cellToImage(new java.awt.Point(((MouseEvent) newEvent).getCellX(), ((MouseEvent) newEvent).getCellY()));
                    if(imageLocation == null)
                        return null;
                }

            }
            return candidate;
        }

        /// <summary>
        /// Dispatches the drag phases by case-insensitive name; any other phase or any non-mouse
        /// event does nothing, and the result is false in every case.
        /// </summary>
        public override bool action(String mode, String phase)
        {
            Event newEvent = getEvent();
            if (newEvent == null)
                return false;
            Viewer.Cell cell = newEvent.cell();
            MouseEvent me = newEvent as MouseEvent;
            if (newEvent is MouseEvent)
            {
                //find the point
                java.awt.Point p = cell.cellToScreen(new java.awt.Point(me.getCellX(), me.getCellY()));
                Point2D.Float curPoint = new Point2D.Float(p.x, p.y);
                if (string.Equals(phase, "#start", StringComparison.OrdinalIgnoreCase))
                {
                    startX = p.x;
                    startY = p.y;
                    getSourceBaseplaneParams();
                    
                    //now we need to calculate a scale for the movement
                    if (string.Equals(mode, sModePan, StringComparison.OrdinalIgnoreCase))
                    {
                        // Example: if cell pixels (1,0) and (0,1) each map 0.5 image units from
                        // (0,0), the scale is (0.5, 0.5) and a 10 pixel drag moves the plane 5
                        // image units.
                        Point2D pointZero = cell.cellToImage(new java.awt.Point(0,0));
                        Point2D pointX = cell.cellToImage(new java.awt.Point(1,0));
                        Point2D pointY = cell.cellToImage(new java.awt.Point(0, 1));

                        screen2ImageScale = new Point2D.Float((float)pointZero.distance(pointX), (float)pointZero.distance(pointY));
                    }

                    // Cleared at every start so a drag counts as registration only after it moves.
                    registrationStarted = false;

                }
                else if (string.Equals(phase, "#continue", StringComparison.OrdinalIgnoreCase))
                {
                    //first time - we need to set start
                    if (!registrationStarted)
                    {
                        // A continue at exactly the start point leaves the flag untouched; rotate
                        // or pan still run below but then give a zero angle or the original
                        // center.
                        if (startX != p.x || startY != p.y)
                        {
                            registrationStarted = true;
                            DataSet regFlag = (DataSet) getModel().select(".//config:Property[config:name='" + REGISTRATION + "']")[0];
                            regFlag.setAt(Config._int, 0, STARTREGISTRATION);
                        }
                    }
                    if (string.Equals(mode, sModeRotate, StringComparison.OrdinalIgnoreCase))
                        rotate(p.x, p.y, false);
                    if (string.Equals(mode, sModePan, StringComparison.OrdinalIgnoreCase))
                    {
                        pan(curPoint, false);
                    }
                }
                else if (string.Equals(phase, "#stop", StringComparison.OrdinalIgnoreCase))
                {
                    // Only a drag that actually moved applies its final change to all slices and
                    // writes the stop flag.
                    if (registrationStarted)
                    {
                        registrationStarted = false;
                        if (string.Equals(mode, sModeRotate, StringComparison.OrdinalIgnoreCase))
                            rotate(p.x, p.y, true);
                        if (string.Equals(mode, sModePan, StringComparison.OrdinalIgnoreCase))
                        {
                            pan(curPoint, true);
                        }
                        DataSet regFlag = (DataSet)getModel().select(".//config:Property[config:name='" + REGISTRATION + "']")[0];
                        regFlag.setAt(Config._int, 0, STOPREGISTRATION);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Normalizing both directions makes the rotation act on unit vectors even if the stored
        /// plane holds longer ones.
        /// </summary>
        private void getSourceBaseplaneParams()
        {
            DataSet baseplaneInfo = Render3dModel.getBasePlane(image());
            sourceOrigin = new Vector((double[]) baseplaneInfo.get(BasePlane.center).toArray());
            sourceUpVect = new Vector((double[]) baseplaneInfo.get(BasePlane.upvect).toArray());
            sourceNormal = new Vector((double[]) baseplaneInfo.get(BasePlane.normal).toArray());
            
            sourceNormal.normalize();  //should already be 
            sourceUpVect.normalize();  //should already be
            
        }

        /// <summary>
        /// Turns the plane by the angle the pointer has swept around the cell center since drag
        /// start; for example start 10 px right of center and current 10 px below give a dot
        /// product of 0, so acos yields 90 degrees.
        /// </summary>
        private void rotate(int curX, int curY, bool updateAll)
        {
            Viewer.Cell cell = getEvent().cell();
            //Setup up the center of the cell relative its top left.
            java.awt.Dimension size = cell.getSize();
            java.awt.Point center = cell.cellToScreen(new java.awt.Point(size.width / 2, size.height / 2));
            lornevia.toolkit.utility.Vector startVec = new lornevia.toolkit.utility.Vector(startX - center.x, startY - center.y);
            lornevia.toolkit.utility.Vector curVec = new lornevia.toolkit.utility.Vector(curX - center.x, curY - center.y);

            //Find the angle we have rotated in the plane of the cell
            double theta = 0;
            // Equal vectors give a zero angle and skip acos. A point at the exact center gives a
            // zero magnitude and a zero angle.
            if (!startVec.equals(curVec))
            {
                double mags = startVec.magnitude() * curVec.magnitude();
                if (mags > 0)
                    theta = Math.Abs(Math.Acos(Math.Max(-1.0, Math.Min(1.0, startVec.scalarproduct(curVec) / mags)))) * convertToDegrees;
            }
            //Work out direction of rotation   
            lornevia.toolkit.utility.Vector crossProd = startVec.vectorproduct(curVec.subtract(startVec));
            // Sign from the cross product of start with (current minus start): with start (10,0)
            // and current (0,10), z is 10*10 - 0*(-10) = 100, so the 90 degrees above becomes -90.
            if (crossProd.z() > 0)
                theta = -theta;

            DataSet basePlane = Render3dModel.getBasePlane(image());

            // One matrix about the drag-start normal is shared by the current image and, on
            // release, by every other slice.
            Matrix rot = new Matrix(sourceNormal, theta);

            // The current image is turned from its drag-start vectors, so each continue replaces
            // the previous rotation rather than stacking on it.
            applyRotation(basePlane, sourceUpVect, sourceNormal, rot);
            if (updateAll)
            { //for all slices!!!
                int currentImage = 0;
                DataView firstView = ImageUtils.getFirstDataView(getViewer());
                //loop through all the slices and get it to apply the rotation as well
                for (int i1 = 0; i1 < firstView.length(0); i1++)
                {
                    lornevia.data.model.DataNode sliceImage = firstView.image(new DataPoint(i1));
                    if ((object) sliceImage == (object) image())
                        currentImage = i1;
                    else
                    {
                        DataSet bP = Render3dModel.getBasePlane(sliceImage);
                        Vector upVect = new Vector((double[]) bP.get(BasePlane.upvect).toArray());
                        Vector norm = new Vector((double[]) bP.get(BasePlane.normal).toArray());
                        norm.normalize();
                        upVect.normalize();
                        applyRotation(bP, upVect, norm, rot);
                    }
                }
                // Stores the current image's index in the #dataPoint property; it stays 0 if no
                // slice in the view is the current image.
                DataSet dataPoints = (DataSet)getModel().select(".//config:Property[config:name='" + DATAPOINT + "']")[0];
                dataPoints.setAt(Config._int, 0, currentImage);
            }
         }

        /// <summary>
        /// Turns a base plane by rot: its up vector and normal (as taken at drag start) are
        /// rotated and written back in one update.
        /// </summary>
        private void applyRotation(DataSet basePlane, Vector upVect, Vector normal, Matrix rot)
        {
            basePlane.beginUpdate();
            basePlane.set(BasePlane.upvect, Vector.toArray(Vector.multiply(rot, upVect)));
            basePlane.set(BasePlane.normal, Vector.toArray(Vector.multiply(rot, normal)));
            basePlane.endUpdate();
        }

        /// <summary>
        /// The offset is start minus current, so the plane center moves against the drag: dragging
        /// 10 px right with scale 0.5 gives an x offset of -5 image units before conversion to
        /// patient space.
        /// </summary>
        private void pan(Point2D.Float currentPoint, bool updateAll)
        {
            Point2D.Float start = new Point2D.Float(startX, startY);
            float differenceX = start.x - currentPoint.x;
            float differenceY = start.y - currentPoint.y;

            lornevia.toolkit.utility.Vector delta = new lornevia.toolkit.utility.Vector(differenceX * screen2ImageScale.x, differenceY * screen2ImageScale.y, 0);

            lornevia.toolkit.utility.Vector newDelta = ImageTransform.imageToPatient(image(), delta, false);
            DataSet basePlane = Render3dModel.getBasePlane(image());
            // The current image's center is always recomputed from the drag-start origin, so
            // repeated continues do not accumulate.
            lornevia.toolkit.utility.Vector newPoint = sourceOrigin.add(newDelta);
            basePlane.set(BasePlane.center, Vector.toArray(newPoint));
            if (updateAll)
            { //for all slices!!!
                int currentImage = 0;
                DataView firstView = ImageUtils.getFirstDataView(getViewer());
                //loop through all the slices and get it to apply the translation as well
                for (int i1 = 0; i1 < firstView.length(0); i1++)
                {
                    lornevia.data.model.DataNode sliceImage = firstView.image(new DataPoint(i1));
                    if ((object) sliceImage == (object) image())
                        currentImage = i1;
                    else
                    {
                        DataSet bP = Render3dModel.getBasePlane(sliceImage);
                        Vector translateVect = new Vector((double[]) bP.get(BasePlane.center).toArray());
                        // On release each other slice gets the same patient-space offset added to
                        // its present center.
                        translateVect = translateVect.add(newDelta);
                        bP.set(BasePlane.center, Vector.toArray(translateVect));
                    }
                }
                DataSet dataPoints = (DataSet)getModel().select(".//config:Property[config:name='" + DATAPOINT + "']")[0];
                dataPoints.setAt(Config._int, 0, currentImage);
            }
        }
    }

 }
