/*
 * Places, drags and deletes seed points on the current image, working through the SeedManager
 * reached over an attached pin. solicit accepts an image that has no Render3D, or one whose
 * Render3D plugin is REFORMAT. In action, #start calls setup, which reuses the seed under the
 * cursor or asks the manager for a new one. #start and #continue both call moveSeed, which clamps
 * the cursor to the cell, converts it to image space, repositions the seed and adds up the
 * distance moved. #stop calls cleanup, which deletes the seed after an off-edge drop or a
 * near-motionless click on an existing seed; otherwise it measures density for density-based seeds
 * and updates the manager. A processing flag keeps setup and cleanup from re-entering.
 */
using System;
using lornevia.core;
using lornevia.imaging.viewer;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.toolkit.utility;
using events = lornevia.imaging.viewer.events;

namespace lornevia.application.imaging.interactors
{
    /// <summary>
    /// MPR Seeder
    /// </summary>
	public class MPRSeeder : KernelInteractor, lornevia.core.Attachable
	{
		/* Cross Reference */
        public utilities.SeedManager seedManager = null;

		/// <summary>
		/// The seed being edited in the current gesture; null between gestures, and cleanup's
		/// finally block always clears it.
		/// </summary>
		private utilities.SeedPoint currentSeed = null;
		/// <summary>
		/// Picks absolute placement in moveSeed and exempts new seeds from click-to-delete in
		/// cleanup.
		/// </summary>
		private bool isNewSeed = false;
		/// <summary>
		/// Last image-space position given to the seed; cleanup reads it to measure density.
		/// </summary>
		private java.awt.geom.Point2D imgpoint;
		/// <summary>
		/// Sums of absolute per-event cell steps on each axis since setup, compared with
		/// minimumDistanceMovedToDelete at release.
		/// </summary>
		private int distanceMovedX = 0;
        private int distanceMovedY = 0;
        private int lastX = 0, lastY = 0;
		/// <summary>
		/// Recomputed on every moveSeed, so only the final event's clamping decides deletion.
		/// </summary>
		private bool offEdge = false;
		private static int minimumDistanceMovedToDelete = 5;
		/// <summary>
		/// Pixel tolerance passed to the cell probe when looking for a seed near the cursor.
		/// </summary>
		private static int tolerance = 3;
		/// <summary>
		/// Static but reassigned by every constructor, so all instances share the logger created
		/// last.
		/// </summary>
		private static lornevia.application.core.interfaces.Logger logger = null;
        private bool processing = false;

		public MPRSeeder()
		{
            logger = lornevia.application.core.utilities.Log.getLogger(this);
		}

		// @see ohif.Interactor#solicit
		public override String solicit(String[] candidates)
		{
            if (image() == null)
            {
                return null;
            }

            // An image without Render3D is accepted outright; one with Render3D is accepted only
            // for the REFORMAT plugin.
            DataSet pr3d = (DataSet)lornevia.application.data.utilities.Repository.selectFirst(image(), ".//volume:Render3D");
            if (pr3d != null)
            {
                String plugin = pr3d.getStringAt(537350473, 0, "");
                if (String.Equals(plugin, "REFORMAT", StringComparison.OrdinalIgnoreCase))
                {
                    return candidates[0];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return candidates[0];
            }
		}

        // @see ohif.Interactor#action
        public override bool action(String mode, String phase)
        {
            // seedManager stays null until attached receives a SeedManager actor, and every
            // gesture before that is ignored.
            if (seedManager == null)
                return false;

            events.Event evt = getEvent();
            if (evt == null)
                return false;
            if (image() == null)
                return false;

            if (evt is events.MouseEvent)
            {
                int x = ((events.MouseEvent)evt).getCellX();
                int y = ((events.MouseEvent)evt).getCellY();

                if (phase.Equals("#start", StringComparison.OrdinalIgnoreCase))
                {
                    setup((events.MouseEvent)evt, x, y);
                    moveSeed(x, y);
                }
                else if (phase.Equals("#continue", StringComparison.OrdinalIgnoreCase))
                {
                    moveSeed(x, y);
                }
                else if (phase.Equals("#stop", StringComparison.OrdinalIgnoreCase))
                {
                    cleanup();
                }
            }

            // Returns false on every path, whatever phase ran.
            return false;
        }

        private void setup(events.MouseEvent e, int x, int y)
        {
            if (processing)
            {
                return;
            }
            processing = true;

            // On this early return currentSeed stays as it was, normally null after the last
            // cleanup.
            if (presentation() == null || image() == null)
            {
                // Leaves no current seed, so the rest of this gesture does nothing.
                processing = false;
                return;
            }

            // A seed already near the cursor is reused and dragged; otherwise the manager supplies
            // a new one.
            currentSeed = findSeedNear(e, x, y);
            if (currentSeed == null)
            {
                currentSeed = seedManager.getNewSeedPoint(getViewer());
                isNewSeed = true;
            }
            else
            {
                isNewSeed = false;
            }

            lastX = x;
            lastY = y;
            distanceMovedX = 0;
            distanceMovedY = 0;
            offEdge = false;
            processing = false;
        }

        private utilities.SeedPoint findSeedNear(events.MouseEvent e, int x, int y)
        {
            // Hits are checked in the order the probe returns them, each against every managed
            // seed; the first seed owning a graphic for the earliest hit wins.
            DataSet[] hits = (e.cell()).probe((DataSet)null, new java.awt.Point(x, y), Viewer.Cell.ProbePolicy.Tolerant, tolerance);
            for (int i = 0; i < hits.Length; i++)
            {
                java.util.Iterator itr = seedManager.getSeedPointIterator();
                while (itr.hasNext())
                {
                    utilities.SeedPoint sp = (utilities.SeedPoint)itr.next();
                    if (sp.hasGraphic(hits[i]))
                    {
                        return sp;
                    }
                }
            }
            return null;
        }

        private void moveSeed(int x, int y)
        {
            if (currentSeed == null)
            {
                return;
            }
            // Positions outside the cell are clamped and flagged: with a width of 512, x = 520
            // becomes 511 and offEdge is set.
            java.awt.Dimension dim = getEvent().cell().getSize();

            offEdge = false;
            if (x < 0)
            {
                offEdge = true;
                x = 0;
            }
            else if (x >= dim.width)
            {
                offEdge = true;
                x = dim.width - 1;
            }
            
            if (y < 0)
            {
                offEdge = true;
                y = 0;
            }
            else if (y >= dim.height)
            {
                offEdge = true;
                y = dim.height - 1;
            }
            
            java.awt.geom.Point2D curPoint = getEvent().cell().cellToImage(new java.awt.Point(x, y));
            if(isNewSeed)
            {
                imgpoint = curPoint;
            }
            else
            {
                // An existing seed moves by the cursor's image-space delta instead of snapping to
                // the cursor. For a seed at (200,150), with the last cursor at (100,100) and the
                // current at (103,98), the seed goes to (203,148).
                Vector lastV = lornevia.imaging.ImageTransform.patientToImage(image(), currentSeed.getPoint(), true);
                java.awt.geom.Point2D lastPoint = getEvent().cell().cellToImage(new java.awt.Point(lastX, lastY));
                imgpoint = new java.awt.geom.Point2D.Double(lastV.x() + (curPoint.getX() - lastPoint.getX()), lastV.y() + (curPoint.getY() - lastPoint.getY()));
            }
            currentSeed.setPoint(image(), imgpoint);

            // Distances use the clamped coordinates. Two moves of 2 pixels on x total 4, below the
            // threshold of 5, so an existing seed would be deleted on release.
            distanceMovedX += System.Math.Abs(lastX - x);
            distanceMovedY += System.Math.Abs(lastY - y); 
            lastX = x;
            lastY = y;
        }

        private void cleanup()
        {
            // Without a current seed, as after a failed setup, the stop phase does nothing.
            if (processing || currentSeed == null)
            {
                return;
            }
            processing = true;

            try
            {
                // A new seed is kept even with no movement unless it was dropped off the edge; an
                // existing seed moved less than 5 pixels on both axes counts as a click and is
                // removed.
                if (offEdge || (!isNewSeed && distanceMovedX < minimumDistanceMovedToDelete 
                                            && distanceMovedY < minimumDistanceMovedToDelete))
                {
                    seedManager.removeSeedPoint(currentSeed);
                    currentSeed.dispose();
                }
                else
                {
                    // Density-based seeds get their density measured at the final imgpoint;
                    // getDensityAt returns -1 when it cannot measure.
                    if (currentSeed is utilities.DensityBasedSeedPoint)
                    {
                        ((utilities.DensityBasedSeedPoint)currentSeed).setDensityUnknown();
                        ((utilities.DensityBasedSeedPoint)currentSeed).setDensity(getDensityAt(imgpoint));
                    }
                    seedManager.updateSeedPoint(currentSeed);

                }

            }
            catch (java.lang.IllegalStateException ex)
            {
                // Only ShapeOutOfBounds is handled: the seed is removed from the manager if
                // registered, otherwise disposed. Any other IllegalStateException is rethrown
                // after the finally block resets state.
                if (ex.getMessage().Equals(lornevia.toolkit.imaging.Measure2.Reply.Status.ShapeOutOfBounds.name))
                {
                    KernelInteractor.logger().info("Seed is outside image boundaries.");
                    if (seedManager.hasSeedPoint(currentSeed))
                    {
                        seedManager.removeSeedPoint(currentSeed);
                    }
                    else
                    {
                        currentSeed.dispose();
                    }
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                currentSeed = null;
                processing = false;
            }
        }
		/*
		* This interactor establishes connections with SeedManager which is pasive when needed.
		*/
		public override void attached(Pin pin)
		{
            base.attached(pin);
			Portal actor = pin.port().actor;
			if (actor is utilities.SeedManager) 
			{
				seedManager = (utilities.SeedManager) actor;
			}
		}

        public override void detached(Pin pin)
        {
            base.detached(pin);
            Portal actor = pin.port().actor;
            // Only the manager currently held is cleared, so detaching some other SeedManager
            // leaves the reference intact.
            if (actor is utilities.SeedManager && actor == seedManager)
            {
                seedManager = null;
            }
        }

        private int getDensityAt(java.awt.geom.Point2D point)
        {
            if (point == null)
            {
                return -1;
            }

            //modality units
            //will not return pixel value

            lornevia.imaging.Measurer measure = new lornevia.imaging.Measurer();
            measure.setBlocking(true);

            DataSet presentation = this.presentation();
            DataSet gsps;
            // The presentation's existing annotation is reused; otherwise a new GraphicAnnotation
            // is created and added to the presentation, where it stays after the measurement.
            if (presentation.contains(7340033))
            {
                gsps = (DataSet)presentation.getAt(7340033, 0);
            }
            else
            {
                gsps = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
                presentation.add(7340033, gsps);
            }
            if (gsps == null)
            {
                logger.warning("Seeder interactor: Could not get annotation object");
                return -1;
            }

            DataSet gid = ContextBroker.infospace().createDataSet(Dicom.Graphic);
            if (gid == null)
            {
                logger.warning("Seeder interactor: Failed to create density measurement graphic");
                return -1;
            }

            // A temporary POINT graphic at the image coordinates is what the measurer samples; the
            // finally block detaches it even if measuring throws.
            gid.setAt(7340067, 0, "POINT");
            gsps.add(7340041, gid);
            gid.set(7340066, (float[])new float[]{ (float)point.getX(), (float)point.getY()});

            int res = -1;
            try
            {
                res = toModalityUnits(measure.pixelValue(image(), gid), presentation);
            }
            finally
            {
                gsps.remove(7340041, gid);
            }

            return res;
        }

        private int toModalityUnits(double pixelValue, DataSet ps)
        {
            // With no presentation, the raw pixel value is only truncated to int; otherwise it is
            // converted through ModalityTransform using the presentation's dataset at 536940648.
            if (ps == null)
            {
                return ((int)global::com.ms.vjsharp.util.Utilities.doubleToInt(pixelValue));
            }
            return (int) global::com.ms.vjsharp.util.Utilities.doubleToInt(lornevia.imaging.ModalityTransform.toModalityValue(ps.getDataSetAt(536940648, 0), pixelValue));
        }

        public override String ToString()
        {
            return GetType().FullName + "@" + GetHashCode().ToString("x");
        }
	} // end class MPRSeeder
}// end package
