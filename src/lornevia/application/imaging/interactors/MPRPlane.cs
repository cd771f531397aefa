/*
 * Moves the multi-planar reformat plane of the current image in response to mouse gestures, but
 * only while the image's volume:Render3D dataset names the REFORMAT plugin. solicit accepts the
 * first candidate when that mode holds and any mouse position maps into the image. action then
 * runs through the #start, #continue and #stop phases: start raises the Render3D priority and
 * either records the cursor's y or steps the plane one increment, continue steps the plane by the
 * direction of vertical drag, and stop restores priority 0 and clears the stored y. Every plane
 * step goes through movePlane, which asks MPRPlaneMgr for a new centre, fits it to the stack and
 * applies it.
 */
using System;
using lornevia.imaging.viewer;
using lornevia.data.model;
using lornevia.toolkit.utility;
using events = lornevia.imaging.viewer.events;

namespace lornevia.application.imaging.interactors
{
	public class MPRPlane : KernelInteractor
	{
        private const String REFORMAT = "REFORMAT";
        private const String CLICK_AND_DRAG = "mprPlaneClickAndDrag";

		private utilities.MPRPlaneMgr mprPlaneMgr;
        private lornevia.application.core.interfaces.Logger bpLogger;
        /// <summary>
        /// Cell y of the previous event in a drag; Int32.MinValue means no gesture is in progress.
        /// It is set at start for event type 5, updated on each continue move and reset at stop.
        /// </summary>
        private int lastMouseYCoord;
        /// <summary>
        /// Distance handed to movePlane for one step; only its sign changes with the direction of
        /// the gesture.
        /// </summary>
        private double planeIncrement = 1;
        /// <summary>
        /// Priority written into Render3D when a gesture starts; #stop always writes 0.
        /// </summary>
        private double gesturePriority = 0;

		public MPRPlane() 
        {
			mprPlaneMgr = new utilities.MPRPlaneMgr();
            lastMouseYCoord = Int32.MinValue;
            bpLogger = lornevia.application.core.utilities.Log.getLogger(this);
		}

		/* @see ohif.Interactor#solicit */
		public override String solicit(String[] candidates)
		{
			// An empty array returns null here, so the candidates[0] read below always has an
			// element.
			if (candidates.Length <= 0) 
			{
				return null;
			}

            if (!isMPR()) 
            {
                return null;
            }

			String candidate = candidates[0];

			// Make sure x, y coordinates are in cell space and inside image.
			events.Event evt = getEvent();
            java.awt.geom.Point2D imgPoint = null;
            if (evt != null)
            {
                Viewer.Cell cell = evt.cell();
                // Only mouse events that carry a cell are checked; any other event falls through
                // and still returns the first candidate. A null from cellToImage declines the
                // gesture.
                if (cell != null && evt is events.MouseEvent)
                {
                    imgPoint = cell.cellToImage(new java.awt.Point(
                                                    ((events.MouseEvent)evt).getCellX(),
                                                    ((events.MouseEvent)evt).getCellY()));
                    if (imgPoint == null) 
                        return null;
                }
            }
            
			return candidate;
		}

        /* @see ohif.Interactor#action */
        public override bool action(String mode, String phase)
        {
            // Exclusivity is cleared on every call and set again only on the start and continue
            // paths that return true; stop and non-mouse events leave it false.
            setExclusive(false);	// allow sharing
            events.Event evt = getEvent();
            if (evt == null)
                return false;
            if (evt is events.MouseEvent)
            {
                if (phase.Equals("#start", StringComparison.OrdinalIgnoreCase))
                {
                    if (!isMPR())
                    {
                        return false;
                    }

                    planePriority(gesturePriority);

                    if (((events.MouseEvent)evt).getType() == 5)
                    {
                        lastMouseYCoord = ((events.MouseEvent)evt).getCellY();
                    }
                            // TransverseUpDown functionality
                    else if (((events.MouseEvent)evt).getType() == 9)
                    {
                            // A wheel step moves the plane by one increment.
                            movePlane(-planeIncrement);
                    }
                    else if (((events.MouseEvent)evt).getType() == 8)
                    {
                            movePlane(planeIncrement); 
                    }

                    setExclusive(true);
                    return true;
                }
                else if (phase.Equals("#continue", StringComparison.OrdinalIgnoreCase))
                {
                    // Each move of type 1 shifts the plane by exactly one increment, whatever the
                    // pixel distance. With lastMouseYCoord 100, y 104 gives -1, y 96 gives +1 and
                    // y 100 gives 0.
                    if (((events.MouseEvent)evt).getType() == 1)
                    {
                        if (String.Equals(mode, CLICK_AND_DRAG, StringComparison.OrdinalIgnoreCase))
                        {
                            int y = ((events.MouseEvent)evt).getCellY();
                            double distanceToMove = planeIncrement;

                            if (y == lastMouseYCoord) 
                                distanceToMove = 0;
                            else if (y > lastMouseYCoord) 
                                distanceToMove *= -1;

                            movePlane(distanceToMove);
                            // Saved after moving so the next event compares against this position,
                            // not the gesture's starting point.
                            lastMouseYCoord = y;
                        }
                    } 
                    setExclusive(true);
                    return true;
                }
                else if (phase.Equals("#stop", StringComparison.OrdinalIgnoreCase))
                {
                    // Priority goes back to 0 and movePlane runs with a zero offset before the
                    // stored y is cleared; the phase returns false.
                    planePriority(0);
                    movePlane(0);
                    lastMouseYCoord = Int32.MinValue;
                    return false;
                }
            }

            return false;
        }

        private void movePlane(double t)
        {
            // Without an image nothing moves. Otherwise the offset is turned into a new centre,
            // clamped by fitToStack, then applied to the node.
            DataNode node = image();
            if (node != null)
            {
                Vector pt = mprPlaneMgr.calBasePlaneCenter(node, t);
                pt = mprPlaneMgr.fitToStack(pt);
                mprPlaneMgr.movePlane(node, pt);
            }
        }

        /// <summary>
        /// Sets the render priority of the image's Render3D, which the reformat renderer reads.
        /// </summary>
        private void planePriority(double priority)
        {
            DataNode node = image();
            // Nothing is written unless the image node contains that element and the selected
            // Render3D is non-null.
            if (node != null && node.contains(537350401))
            {
                DataSet r3d = (DataSet)node.select(".//volume:Render3D")[0];
                if (r3d != null)
                    r3d.setAt(537350822, 0, priority);
            }
        }

        private bool isMPR()
        {
            // True only when the Render3D plugin string equals REFORMAT, ignoring case; a missing
            // string defaults to empty and gives false.
            bool mprMode = false;
            DataNode node = image();
            if (node != null && node.contains(537350401))
            {
                DataSet r3d = (DataSet)node.select(".//volume:Render3D")[0];
                if (r3d != null)
                    {
                    String plugin = r3d.getStringAt(537350473, 0, "");
                    if (String.Equals(plugin, REFORMAT, StringComparison.OrdinalIgnoreCase))
                    {
                        mprMode = true;
                    }
                }
            }
            
            
            return mprMode;
        }

        public override String ToString()
        {
            return GetType().FullName + "@" + GetHashCode().ToString("x");
        }
	} // end class MPRPlane
}// end package
