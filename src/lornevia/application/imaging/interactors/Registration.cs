/*
 * Lets the user place, drag or delete registration points on a viewer cell with the mouse. The
 * registration manager comes from an attached pin whose actor is a RegistrationManager, and it is
 * cleared again on detach. `solicit` accepts the event unless the image holds a Render3D set whose
 * viewer name differs from "REFORMAT". `action` sends "#start" to `setup` and then `movePoint`,
 * sends "#continue" to `movePoint`, and sends "#stop" to `cleanup`. `currentPoint`, the moved
 * distances, the last position and `offEdge` carry state from one phase to the next.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.application.core.utilities;
using lornevia.application.imaging.utilities;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using Math = java.lang.Math;
using Object = System.Object;

namespace lornevia.application.imaging.interactors
{
    [JavaInterfaces("1;lornevia/core/Attachable;")]
    public class Registration : KernelInteractor, Attachable
    {
        /// <summary>
        /// Set and cleared only through `attached` and `detached`; while it is null, `setup`
        /// refuses every drag.
        /// </summary>
        [JavaFlags(4)]
        public RegistrationManager registrationManager = null;

        /// <summary>
        /// The point being dragged, held from `setup` until `cleanup`.
        /// </summary>
        private RegistrationPoint currentPoint = null;
        private bool isNewPoint = false;
        private java.awt.geom.Point2D imgpoint;
        /// <summary>
        /// Cell pixels moved in total on each axis since `setup`, added up as absolute steps, so a
        /// drag out and back still counts.
        /// </summary>
        private int distanceMovedX = 0;
        private int distanceMovedY = 0;
        private int lastX = 0;
        private int lastY = 0;
        /// <summary>
        /// Only the position from the latest move counts, so dragging off the cell and back in
        /// before release keeps the point.
        /// </summary>
        private bool offEdge = false;
        /// <summary>
        /// The result of `setup` for the current gesture; "#continue" and "#stop" do nothing while
        /// it is false.
        /// </summary>
        private bool approved = false;
        private const int minimumDistanceMovedToDelete = 2;
        private static lornevia.application.core.interfaces.Logger logger=null;


        public Registration()
        {
            logger = Log.getLogger(this); // logger must be attained after callers of this constructor are completed
        }

        [JavaFlags(4)]
        override public string solicit(string[] candidates)
        {
            if (image() == null)
                return null;

            // Only work on reformats...
            DataEntity[] selected = image().select(".//volume:Render3D");
            
            if (selected != null && selected.Length > 0)
            {
                DataSet render3D = (DataSet) image().select(".//volume:Render3D")[0];
                if (render3D != null)
                {
                    // A missing value reads as "", which does not equal "REFORMAT", so the
                    // interactor declines.
                    String viewername = render3D.getStringAt(537350473, 0, "");
                    return String.Equals(viewername, "REFORMAT",
                        StringComparison.CurrentCultureIgnoreCase)
                        ? candidates[0]
                        : null;
                }
            }
            // An image with no Render3D set accepts the first candidate.
            return candidates[0];
        }

        [JavaFlags(4)]
        override public bool action(string mode, string phase)
        {
            Event e = getEvent();
            if (e == null)
                return false;

            if (image() == null)
            {
                return false;
            }

            if (e is MouseEvent)
            {
                int x = ((MouseEvent)e).getCellX();
                int y = ((MouseEvent)e).getCellY();
                
                if (String.Equals(phase, "#start", StringComparison.CurrentCultureIgnoreCase))
                {
                    approved = setup((MouseEvent)e, x, y);
                    if (approved)
                        movePoint(x, y);
                }
                else if (String.Equals(phase, "#continue", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (approved)
                        movePoint(x, y);
                }
                else if (String.Equals(phase, "#stop", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (approved)
                        cleanup();
                }
            }
            // Returns false in every phase, whether or not a point was handled.
            return false;
        }


        private bool setup(MouseEvent e, int x, int y)
        {
            currentPoint = null;
            if (registrationManager == null || presentation() == null || image() == null)
            {
                return false;
            }
            // An existing point under the click takes priority; a new point is made only when no
            // point is hit.
            currentPoint = findPointNear(e, x, y);
            if (currentPoint == null)
            {
                int numPoints = registrationManager.getNumberOfPoints(getViewer());
                // The manager's per-viewer capacity caps new points; with a capacity of 4 and 4
                // points placed, the press starts no drag.
                if (numPoints >= registrationManager.getnumRegPoints())
                    return false;
                currentPoint = registrationManager.getNewPoint(getViewer());
                if (currentPoint == null)
                    return false;
                isNewPoint = true;
            }
            else
                isNewPoint = false;

            // The tracking fields are reset here, so each gesture starts from the press position
            // with zero distance.
            currentPoint.activate();
            lastX = x;
            lastY = y;
            distanceMovedX = 0;
            distanceMovedY = 0;
            offEdge = false;
            return true;
        }

        private RegistrationPoint findPointNear(MouseEvent e, int x, int y)
        {
            // Probes within a tolerance of 10 around the click. Probed datasets are tried in
            // order, and the first one that is the graphic of any registration point selects that
            // point.
            DataSet[] cells = e.cell().probe(null, new java.awt.Point(x, y), Viewer.Cell.ProbePolicy.Tolerant, 10);
            for (int i = 0; i < cells.Length; i++)
            {
                foreach (RegistrationPoint regpt in registrationManager.getRegistrationPoints(getViewer()))
                {
                    if (regpt.hasGraphic(cells[i]))
                        return regpt;
                }
            }
            return null;
        }

        private void movePoint(int x, int y)
        {
            if (currentPoint == null || registrationManager == null)
                return;

            java.awt.Dimension cellSize = getEvent().cell().getSize();
            offEdge = false;

            // Clamps to the cell bounds 0 through size minus 1; for a 512-wide cell, x = 530
            // becomes 511 and marks the move off edge.
            if (x < 0)
            {
                offEdge = true;
                x = 0;
            }
            else if (x >= cellSize.width)
            {
                offEdge = true;
                x = cellSize.width - 1;
            }
            if (y < 0)
            {
                offEdge = true;
                y = 0;
            }
            else if (y >= cellSize.height)
            {
                offEdge = true;
                y = cellSize.height - 1;
            }

            imgpoint = getEvent().cell().cellToImage(new java.awt.Point(x, y));
            
            currentPoint.setPoint(image(), imgpoint);
            // The distance uses the clamped coordinates, so motion beyond the edge adds nothing.
            distanceMovedX += Math.abs(lastX - x);
            distanceMovedY += Math.abs(lastY - y);
            lastX = x;
            lastY = y;
        }

        
        private void cleanup()
        {
            if (currentPoint == null || registrationManager == null)
                return;

            // A point released off the cell is removed, even a new one. An existing point moved
            // less than 2 pixels on both axes is also removed, so a plain click deletes it; a move
            // of 1 in x and 0 in y is one example. Any other release commits the position.
            if (offEdge || (!isNewPoint && distanceMovedX < minimumDistanceMovedToDelete && distanceMovedY < minimumDistanceMovedToDelete))
                registrationManager.removePoint(currentPoint);
            else
                registrationManager.updatePoint(currentPoint);

            currentPoint.deactivate();
            currentPoint = null;
        }


        override public void attached(Pin pin)
        {
            base.attached(pin);

            Portal other = pin.port().actor;
            // Any pin whose actor is a RegistrationManager replaces the current manager.
            if (other is RegistrationManager)
                registrationManager = (RegistrationManager)other;
                                                                  
        }

        override public void detached(Pin pin)
        {
            base.detached(pin);

            Portal other = pin.port().actor;
            // Clears the manager only when the detached actor is the same instance, so detaching
            // some other manager keeps the current one.
            if (other is RegistrationManager && other == registrationManager)
                registrationManager = null;
        }
    }
}
