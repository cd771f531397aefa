/*
 * Turns mouse drags over a 3D-rendered volume into rotation, tilt and opacity-curve changes on one
 * target dataset, the actor. solicit accepts a requested mode only when an image with a Render3D
 * node exists and either the mode's volume-only setting is "n" or the render mode is VOLUME.
 * action is called once per phase: "#start" picks the actor and stores the image, the continue
 * phases send pointer deltas to rotate, tilt or the two opacity adjusters, and "#stop" clears
 * both. Deltas come from lastX/lastY, which every mouse event updates and nothing resets at
 * "#start". Subclasses supply the tissue lookup and the drawing of the opacity curve.
 */
using System;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.imaging.volume;
using lornevia.data.model;
using lornevia.core;
using lornevia.imaging.viewer;
using lornevia.toolkit.utility;
using lornevia.application.data.utilities;

namespace lornevia.application.imaging.interactors
{
	/// <summary> BaseVolume
	/// 
	/// Base abstract class for handling all volume manipulation controls
	/// such as volume rotation, tilt, opacity, etc. It serves as a base
	/// class to both 3D and 2D context volumes.
	/// </summary>
	public abstract class BaseVolume:KernelInteractor
	{
		/// <summary>
		/// Mode and phase names that action and solicit compare case-insensitively against incoming
		/// strings.
		/// </summary>
		private const System.String VOLUME_ONLY = "volumeOnly";
		/// <summary>
		/// Tag read from an interactor Mode dataset; its value is compared against "n" to decide
		/// whether the mode also applies outside VOLUME render mode.
		/// </summary>
		private const int volumeOnly = 0x40075399;
		private const System.String ROTATE = "rotate";
		private const System.String TILT = "tilt";
		private const System.String ADJUSTOPACITY = "adjustOpacity";
		private const System.String OPACITY_POINTS = "#continue.constrainedOpacityPoints";
		private const System.String OPACITY_HEIGHT = "#continue.constrainedOpacityHeight";
		private const System.String VOLUME = "VOLUME";
		
		/// <summary>
		/// Tags read from the Render3D node and from the actor; the flip tags are read from the
		/// presentation dataset by getTransformations.
		/// </summary>
		private const int TAG_RENDER_MODE = 0x20075149;
		private const int TAG_POSITION = 0x20075118;
		private const int TAG_NORMAL = 0x20075117;
		private const int TAG_OPACITY_POINTS = 0x20075283;
		private const int TAG_POSITION_OF_SWITCH = 0x20075280;
		private const int TAG_SHARP_AREA = 0x20075281;
		private const int TAG_FACTOR_OF_INTENSITY = 0x20075282;
		private const int TAG_FLIP_TRANSFORMATION = 0x2001106A;
		private const int TAG_FLIP = 0x00700041;
		private const int TAG_ROTATION = 0x00700042;
		/// <summary>
		/// Aspect keys passed to the series aspects in both opacity adjusters; each value is an int
		/// array whose first element is used.
		/// </summary>
		private const int ASPECT_MIN = 12;
		private const int ASPECT_MAX = 13;
		
		/// <summary>
		/// Image captured at "#start" and cleared at "#stop".
		/// </summary>
		public DataSet activeImage;
		/// <summary>
		/// Dataset the continue phases modify; every helper returns without effect while it is
		/// null.
		/// </summary>
		public DataSet actor;
		/// <summary>
		/// Cell coordinates of the previous mouse event, used to compute per-event deltas.
		/// </summary>
		private int lastX;
		private int lastY;
		/// <summary>
		/// Axis lock for the constrained opacity-points phase: undefined until the first non-zero
		/// movement picks X or Y.
		/// </summary>
		private const int C_DIR_UNDEFINED = - 1;
		private const int C_DIR_X = 0;
		private const int C_DIR_Y = 1;
		
		public DataSet inset;
		private int dir;
		
		/// <summary>
		/// Bound once in the constructor to the broker object named "#ImagingContext".
		/// </summary>
		public readonly ContextAspectFactory context;
		
		/// <summary>
		/// Tolerance used by closeEnough to treat a near-zero delta as no movement.
		/// </summary>
		private const double Epsilon = 0.0001;
		
		/// <summary>Creates a new instance of BaseVolume </summary>
        public BaseVolume()
        {
            // Start with no axis lock so the first constrained drag chooses its own axis.
            dir = C_DIR_UNDEFINED;
            context = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
        }

        /// <summary>
        /// Hooks: displayOpacityCurve runs at "#start" of adjustOpacity once an actor is found,
        /// hideOpacityCurve at its "#stop", and reDrawControl after every opacity change.
        /// </summary>
        abstract public void displayOpacityCurve();
        abstract public void hideOpacityCurve();
        abstract public void reDrawControl();

        /// <summary>
        /// Preferred actor for opacity editing; when it returns null, the first Classification
        /// under the image is used instead.
        /// </summary>
        abstract public DataSet getActiveTissue();

        /// <summary>
        /// Returns candidates[0] when it passes every check and null otherwise; only the first
        /// candidate is ever considered.
        /// </summary>
        public override System.String solicit(System.String[] candidates)
        {
            System.String candidate;
            DataSet localActivation;
            DataEntity[] displayedImages;
            System.String volumeOnlySetting;
            System.String renderMode;

            if (image() != null)
            {
                if (candidates.Length > 0)
                {
                    // Finds the first interactor Mode whose config name equals the candidate.
                    DataEntity[] modes = getModel().select(".//interactor:Mode[config:name='" + candidates[0] + "'][1]");
                    localActivation = modes.Length > 0 ? (DataSet)modes[0] : null;
                    if (localActivation != null)
                    {
                        displayedImages = image().select("volume:render3D/volume:Render3D[1]");
                        if (displayedImages != null && displayedImages.Length > 0)
                        {
                            // A missing setting reads as "", so such a mode passes only when the
                            // render mode is VOLUME.
                            volumeOnlySetting = localActivation.getStringAt(volumeOnly, 0, "");
                            renderMode = ((DataSet)displayedImages[0]).getStringAt(TAG_RENDER_MODE, 0, "");
                            // Example: setting "N" with render mode "SURFACE" is accepted; setting
                            // "y" with "volume" is accepted; setting "y" with "SURFACE" yields
                            // null.
                            if (volumeOnlySetting.Equals("n", StringComparison.OrdinalIgnoreCase) || renderMode.Equals(VOLUME, StringComparison.OrdinalIgnoreCase))
                            {
                                candidate = candidates[0];
                            }
                            else
                            {
                                candidate = null;
                            }
                        }
                        else
                        {
                            candidate = null;
                        }
                    }
                    else
                    {
                        candidate = null;
                    }
                }
                else
                {
                    candidate = null;
                }
            }
            else
            {
                candidate = null;
            }
            return candidate;
        }

        /// <summary>
        /// Always returns false. Deltas are computed before the phase dispatch, so every phase sees
        /// current movement; e.g. last point (100,50) and event at (104,47) give dX=4, dY=-3.
        /// </summary>
        public override bool action(System.String strMode, System.String strPhase)
        {
            double dX = 0;
            double dY = 0;

            Event currentEvent = getEvent();
            if (currentEvent is MouseEvent)
            {
                MouseEvent mEvent = (MouseEvent)currentEvent;
                dX = mEvent.getCellX() - lastX;
                dY = mEvent.getCellY() - lastY;
                lastX = mEvent.getCellX();
                lastY = mEvent.getCellY();
            }

            if (strPhase.Equals("#start", StringComparison.OrdinalIgnoreCase))
            {
                // Each drag starts with a cleared axis lock and no actor.
                this.dir = C_DIR_UNDEFINED;
                actor = null;
                activeImage = image();
                if (activeImage == null)
                {
                    return false;
                }

                // If the user chose opacityPoints or height mode ...
                if (strMode.Equals(ADJUSTOPACITY, StringComparison.OrdinalIgnoreCase))
                {

                    // Render3D dataset can be found under image dataset
                    if (activeImage != null)
                    {
                        // The opacity actor is only chosen in VOLUME render mode; otherwise actor
                        // stays null and the method returns false without showing the curve.
                        DataSet localActivation = (DataSet) activeImage.select(".//volume:Render3D")[0];
                        // display render mode
                        if (localActivation != null)
                        {
                            System.String renderMode = localActivation.getStringAt(TAG_RENDER_MODE, 0, "");
                            // this means it's in Volume Only mode
                            if (renderMode.Equals(VOLUME, StringComparison.OrdinalIgnoreCase))
                            {
                                DataSet tissue = getActiveTissue();
                                actor = tissue != null ? tissue : (DataSet) activeImage.select(".//volume:Classification")[0];
                            }
                        }
                        if (actor == null)
                        {
                            return false;
                        }
                        displayOpacityCurve();
                    }
                }

                // If the user chose rotate or tilt ...
                if (strMode.Equals(ROTATE, StringComparison.OrdinalIgnoreCase) || strMode.Equals(TILT, StringComparison.OrdinalIgnoreCase))
                {
                    // The mode name is lowercased before the lookup.
                    DataSet mode = (DataSet) getModel().select(".//interactor:Mode[config:name='"+strMode.ToLower()+"']")[0];
                    if (mode != null)
                    {
                        // get renderer3D. Render3D dataset can be found under image dataset
                        DataSet localActivation = Render3dModel.getRender3D(activeImage);
                        if (localActivation != null)
                        {
                            // Same rule as solicit: when it holds, the base plane of the image
                            // becomes the actor for rotate and tilt.
                            String clickedMode = mode.getStringAt(volumeOnly, 0, "");
                            String renderMode = localActivation.getStringAt(TAG_RENDER_MODE, 0, "");

                            // this means it's in Volume Only mode and 'rotate' is clicked
                            if (clickedMode.Equals("n", StringComparison.OrdinalIgnoreCase) || renderMode.Equals(VOLUME, StringComparison.OrdinalIgnoreCase))
                            {
                                actor = Render3dModel.getBasePlane(activeImage);
                            }
                        }
                    }
                }
            }

            else if (strPhase.Equals("#continue", StringComparison.OrdinalIgnoreCase))
            {
                if (strMode.Equals(ROTATE, StringComparison.OrdinalIgnoreCase))
                {
                    rotate(dX, dY);
                }
                else if (strMode.Equals(TILT, StringComparison.OrdinalIgnoreCase))
                {
                    tilt(dX, dY);
                }
                else if (strMode.Equals(ADJUSTOPACITY, StringComparison.OrdinalIgnoreCase))
                {
                    // A plain "#continue" opacity drag clears the lock, so both axes move freely.
                    dir = C_DIR_UNDEFINED;
                    adjustOpacityPoints(dX, dY);
                }
            }

            else if (strPhase.Equals(OPACITY_POINTS, StringComparison.OrdinalIgnoreCase))
            {
                // The axis is locked at the first non-zero movement and kept until a start, stop,
                // height or plain continue phase clears it; e.g. dX=5, dY=-2 locks X and every
                // later dY is zeroed.
                if (dir == C_DIR_UNDEFINED)
                {
                    // if direction is undefined
                    // assign x direction if change in x is more significant than change in y and vice-versa
                    if (dX != 0.0 || dY != 0.0)
                    {
                        // Ties go to Y: dX=3, dY=-3 locks the Y axis.
                        this.dir = (System.Math.Abs(dX) > System.Math.Abs(dY) ? C_DIR_X : C_DIR_Y);
                    }
                }

                if (dir == C_DIR_X)
                {
                    dY = 0.0;
                }
                else if (dir == C_DIR_Y)
                {
                    dX = 0.0;
                }

                adjustOpacityPoints(dX, dY);
            }

            else if (strPhase.Equals(OPACITY_HEIGHT, StringComparison.OrdinalIgnoreCase))
            {
                // Height adjustment clears the axis lock and ignores any earlier choice.
                this.dir = C_DIR_UNDEFINED;
                adjustOpacityValues(dX, dY);
            }

            else if (strPhase.Equals("#stop", StringComparison.OrdinalIgnoreCase))
            {
                // Hides the curve only for the opacity mode, then drops the image and actor so
                // later continue phases do nothing.
                this.dir = C_DIR_UNDEFINED;
                if (strMode.Equals(ADJUSTOPACITY, StringComparison.OrdinalIgnoreCase))
                {
                    hideOpacityCurve();
                }
                activeImage = null;
                actor = null;
            }

            return false;
        }

        /// <summary>
        /// Rotates the actor's position vector about its normal by a fixed 1.5 whose sign depends
        /// on which way the cursor circles the cell centre; drag length does not change the step.
        /// </summary>
        private void rotate(double dx, double dy)
        {
            if (actor == null)
            {
                return;
            }

            Viewer.Cell cell = getEvent().cell();
            // Cursor and centre are both converted to screen coordinates so their offsets are
            // measured in one space.
            java.awt.Point _mouseOfs = cell.cellToScreen(new java.awt.Point(lastX, lastY));
            java.awt.Dimension _viewSize = cell.getSize();
            java.awt.Point _centreOfs = cell.cellToScreen(new java.awt.Point(_viewSize.width / 2, _viewSize.height / 2));
            double _oXDifference = _mouseOfs.x - _centreOfs.x;
            double _oYDifference = _mouseOfs.y - _centreOfs.y;
            // the ratio needs to be accounted for
            double xyRatio = (_oXDifference * dy - _oYDifference * dx < 0) ? 1.5 : -1.5;
            Vector position = new Vector((double[])actor.get(TAG_POSITION).toArray());
            Vector normal = new Vector((double[])actor.get(TAG_NORMAL).toArray());

            normal.normalize();
            Matrix transX = new Matrix(normal, xyRatio);
            position = Vector.multiply(transX, position);
            position.normalize();
            actor.set(TAG_POSITION, Vector.toArray(position));
        }

        /// <summary>
        /// Returns {flip, rotation} as boxed bool and int; without a flip model the defaults false
        /// and 0 are returned.
        /// </summary>
        private object[] getTransformations()
        {
            object[] transformations = new Object[2];
            bool flip = false;
            int _rotation = 0;

            // get the client's settings
            DataSet presentation = ((InteractorService)this).presentation();
            // get the client's settings for flip transformation
            DataSet _flipModel = (DataSet)presentation.getDataSetAt(TAG_FLIP_TRANSFORMATION, 0, (DataSet)null);

            if (_flipModel != null)
            {
                // get the flip setting
                String _setting = _flipModel.getStringAt(TAG_FLIP, 0, "N");
                // The flip setting defaults to "N" and matches "Y" in either case.
                flip = Object.Equals(_setting.ToUpper(), "Y");
                // get rotation
                _rotation = _flipModel.getIntAt(TAG_ROTATION, 0, 0);
            }
            transformations[0] = (System.Boolean)flip;
            transformations[1] = (System.Int32)_rotation;

            return transformations;
        }

        /// <summary>
        /// Maps the drag into the client's orientation, scales it, then turns the normal about the
        /// position and about their cross product, rebuilding the position so the two stay
        /// perpendicular.
        /// </summary>
        private void tilt(double dx, double dy)
        {
            if (actor == null)
            {
                return;
            }

            bool flip = false;
            int _rotation = 0;

            object[] transformations = getTransformations();
            flip = (bool)transformations[0];
            _rotation = (int)transformations[1];

            // A flipped display mirrors horizontal movement.
            if (flip)
            {
                dx = -dx;
            }

            // check the client's orientation and manipulate dx, dy
            // based on that
            switch (_rotation)
            {
                case 90:
                    double temp = dx;
                    dx = dy;
                    dy = -temp;
                    break;
                case 180:
                    dx = -dx;
                    dy = -dy;
                    break;
                case 270:
                    temp = dx;
                    dx = -dy;
                    dy = temp;
                    break;
            }

            // Scaling keeps tilt gentle: a 10-pixel drag becomes 3.
            dx *= 0.3;
            dy *= 0.3;

            Vector position = new Vector((double[])actor.get(TAG_POSITION).toArray());
            Vector normal = new Vector((double[])actor.get(TAG_NORMAL).toArray());

            position.normalize();
            normal.normalize();

            Matrix transX = new Matrix(position, dx);
            normal = Vector.multiply(transX, normal);
            // v is perpendicular to both position and normal and serves as the axis for vertical
            // movement.
            Vector v = position.vectorproduct(normal);
            Matrix transY = new Matrix(v, -dy);
            normal = Vector.multiply(transY, normal);
            // Rebuilding position from normal and v keeps it at right angles to the new normal.
            position = normal.vectorproduct(v);
            normal.normalize();
            position.normalize();

            // Both tags are written inside one update bracket on the actor.
            actor.beginUpdate();
            actor.set(TAG_NORMAL, Vector.toArray(normal));
            actor.set(TAG_POSITION, Vector.toArray(position));
            actor.endUpdate();

        }

        /// <summary>
        /// Moves the x values at even indices of the opacity point pairs; the matching companion
        /// arrays follow the first and last x.
        /// </summary>
        public virtual void adjustOpacityPoints(double dx, double dy)
        {
            // actor is volume/tissue or classification
            if (actor == null)
            {
                return;
            }

            // Each delta is reduced to its sign: 7 becomes 1, -0.00005 becomes 0.
            dx = (closeEnough(dx, 0.0) ? 0.0 : (dx > 0.0 ? 1 : -1));
            dy = (closeEnough(dy, 0.0) ? 0.0 : (dy > 0.0 ? 1 : -1));
            VolumeContext _context = (VolumeContext)ContextBroker.bindToObject("#VolumeContext");
            DataSet series = Renderer3D.series(actor, _context);
            if (series == null)
            {
                return;
            }
            int min = ((int[])series.aspects(_context).get(ASPECT_MIN))[0];
            int max = ((int[])series.aspects(_context).get(ASPECT_MAX))[0];

            // Steps scale with the series value range; e.g. min 0 and max 4095 give 4096/511≈8.02,
            // and the int casts below make the step 8. Ranges of 511 values or fewer keep a step
            // of 1.
            double factor = (max - min + 1) / 511.0;
            // adjust the opacity per x per y to adjust for the Window level/width
            if (factor > 1)
            {
                dx *= factor;
                dy *= factor;
            }

            // Arrays missing from the actor are taken from the Renderer3D defaults for that tag.
            double[] opacityPoints = (!actor.contains(TAG_OPACITY_POINTS)) ? (double[])Renderer3D.defaultValue(actor, TAG_OPACITY_POINTS, _context) : (double[])actor.get(TAG_OPACITY_POINTS).toArray();
            double[] pointOfSwitch = (!actor.contains(TAG_POSITION_OF_SWITCH)) ? (double[])Renderer3D.defaultValue(actor, TAG_POSITION_OF_SWITCH, _context) : (double[])actor.get(TAG_POSITION_OF_SWITCH).toArray();
            double[] sharpArea = (!actor.contains(TAG_SHARP_AREA)) ? (double[])Renderer3D.defaultValue(actor, TAG_SHARP_AREA, _context) : (double[])actor.get(TAG_SHARP_AREA).toArray();
            double[] intensity = (!actor.contains(TAG_FACTOR_OF_INTENSITY)) ? (double[])Renderer3D.defaultValue(actor, TAG_FACTOR_OF_INTENSITY, _context) : (double[])actor.get(TAG_FACTOR_OF_INTENSITY).toArray();

            // The dy term spreads or squeezes points around the middle: with 8 entries Length/4 is
            // 2, so x at i=0 moves by -2dy, i=2 by 0, i=4 by 2dy and i=6 by 4dy. Clamping to the
            // left neighbour keeps x values non-decreasing.
            for (int i = 0; i < opacityPoints.Length; i += 2)
            {
                // adjust the opacity just horizontally
                opacityPoints[i] = opacityPoints[i] + (int)dx;
                // adjust the slope - if dy higher, make slope higher by making opacity points pull apart
                opacityPoints[i] = opacityPoints[i] + (i - (opacityPoints.Length / 4)) * (int)dy;
                //if new opacity point x is lower than its left neighbour, set it to its neighbour
                opacityPoints[i] = (i > 0 && opacityPoints[i] < opacityPoints[i - 2]) ? opacityPoints[i - 2] : opacityPoints[i];
            }
            //volume_actor will stay black if 1st x of shirp_area and intensity don't match 1st x in opacity_points
            pointOfSwitch[0] = sharpArea[0] = intensity[0] = opacityPoints[0];
            // The last opacity x is also copied into the second-to-last entry of each companion
            // array.
            pointOfSwitch[pointOfSwitch.Length - 2] = sharpArea[sharpArea.Length - 2] = intensity[intensity.Length - 2] = opacityPoints[opacityPoints.Length - 2];
            // All four arrays are written back before the control is redrawn.
            actor.set(TAG_OPACITY_POINTS, opacityPoints);
            actor.set(TAG_POSITION_OF_SWITCH, pointOfSwitch);
            actor.set(TAG_SHARP_AREA, sharpArea);
            actor.set(TAG_FACTOR_OF_INTENSITY, intensity);
            reDrawControl();
        }

        /// <summary>
        /// Vertical drag raises or lowers opacity heights at odd indices; dx is not used.
        /// </summary>
        public virtual void adjustOpacityValues(double dx, double dy)
        {
            if (actor == null)
            {
                return;
            }

            // Screen y grows downward, so dragging up raises opacity: dy=-20 becomes +0.1.
            dy *= (- 0.005);

            VolumeContext context = (VolumeContext) ContextBroker.bindToObject("#VolumeContext");

            DataSet series = Renderer3D.series(actor, context);

            if (series == null)
            {
                return ;
            }

            int min = ((int[]) series.aspects(context).get(ASPECT_MIN))[0];
            int max = ((int[]) series.aspects(context).get(ASPECT_MAX))[0];
            // default values for OPACITY_POINTS
            double[] temp_actor = new double[]{(int) min, 0, (int) max, 1};
            double[] opacityHeights = (!actor.contains(TAG_OPACITY_POINTS)) ? (double[])temp_actor.Clone() : (double[]) actor.get(TAG_OPACITY_POINTS).toArray();

            bool allZeros = false;
            // Heights above zero shift by dy and are clamped to [0,1]; zero heights stay zero.
            // allZeros becomes true once any height was non-zero before the shift.
            for (int i = 1; i < opacityHeights.Length; i += 2)
            {
                allZeros = (opacityHeights[i] == 0.0 ? allZeros : true);
                opacityHeights[i] = (opacityHeights[i] > 0 ? opacityHeights[i] + dy : 0);
                opacityHeights[i] = (opacityHeights[i] < 0 ? 0 : opacityHeights[i]);
                opacityHeights[i] = (opacityHeights[i] > 1 ? 1 : opacityHeights[i]);
            }

            // When every height was zero, only interior heights from index 3 up to Length-4 are
            // shifted, so the end points stay at zero; with 10 entries these are indices 3 and 5.
            if (!allZeros)
            {
                for (int i = 3; i < opacityHeights.Length - 3; i += 2)
                {
                    opacityHeights[i] = opacityHeights[i] + dy;
                    opacityHeights[i] = (opacityHeights[i] < 0 ? 0 : opacityHeights[i]);
                    opacityHeights[i] = (opacityHeights[i] > 1 ? 1 : opacityHeights[i]);
                }
            }

            actor.set(TAG_OPACITY_POINTS, opacityHeights);
            reDrawControl();
        }
		
		/// <summary>
		/// True when the two values differ by at most Epsilon, inclusive.
		/// </summary>
		private static bool closeEnough(double v1, double v2)
		{
			return (System.Math.Abs(v2 - v1) <= Epsilon);
		}
	}
}
