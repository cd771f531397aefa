/*
 * Handles a mouse drag on a volume image. On "#start" it caches the current image and its 3D base
 * plane, on each "#continue" it either scales the image's cell zoom by the vertical movement or
 * shifts the base plane's origin by the movement, and on "#stop" it drops the cached state. Both
 * actions measure each move against lastPoint, which is kept across calls. The zoom is also copied
 * into the presentation's layout state when that entry is present.
 */
namespace lornevia.application.imaging.interactors{
	using System;
	using lornevia.application.core.utilities;
	using lornevia.application.core.interfaces;
	using lornevia.imaging.viewer;
	using lornevia.imaging.viewer.events;
	using lornevia.data.model;
	using lornevia.application.data.utilities;
	using lornevia.imaging;
	using lornevia.toolkit.utility;
	public class VolumePanZoom:KernelInteractor {
		public VolumePanZoom() {
			logger = lornevia.application.core.utilities.Log.getLogger(this);
		}

		/// <summary> Performs the volume zoom and pan actions. </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override bool action(System.String strMode, System.String strPhase) {
			// An event that is not a MouseEvent leaves this point at (0,0), and that point is
			// still passed to zoom or pan and stored as the last point.
			java.awt.Point currentPoint = new java.awt.Point();
			Event evt = getEvent();
			if (evt is lornevia.imaging.viewer.events.MouseEvent) {
				lornevia.imaging.viewer.events.MouseEvent tempMouseEvent1 = (lornevia.imaging.viewer.events.MouseEvent) evt;
				currentPoint.x = tempMouseEvent1.getCellX();
				currentPoint.y = tempMouseEvent1.getCellY();
			}
			if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(strPhase, "#start")) {
				this.activeImage = image();
				if (this.activeImage == null) {
					// Returning here skips the last-point update, and the null image makes later
					// zoom calls return early.
					return false;
				}
				this.basePlane = Render3dModel.getBasePlane(this.activeImage);
			} else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(strPhase, "#continue")) {
				if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(strMode, ZOOM)) {
					this.zoom(currentPoint, this.lastPoint);
				} else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(strMode, PAN)) {
					this.pan(currentPoint, this.lastPoint);
				}
			} else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(strPhase, "#stop")) {
				// Clearing both makes zoom and pan calls outside a drag do nothing.
				this.activeImage = null;
				this.basePlane = null;
			}
			// The last point is updated on every phase, so the first "#continue" measures from the
			// "#start" point.
			this.lastPoint.x = currentPoint.x;
			this.lastPoint.y = currentPoint.y;
			return false;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public virtual void zoom(java.awt.Point currentPoint, java.awt.Point lastPoint) {
			if (this.activeImage == null) {
				return ;
			}
			lornevia.data.model.DataSet tempDataSet;
			double zoom = this.activeImage.getDoubleAt(CELLZOOM, 0);
			// Each pixel of downward movement raises the zoom by one percent of its current value.
			// For example, zoom 2.0 and a 10 pixel drop give 2.0 + 10/100 × 2.0 = 2.2. Dividing by
			// a float keeps small moves from truncating to zero.
			zoom += (currentPoint.y - lastPoint.y) / 100f * zoom;
			this.activeImage.set(CELLZOOM, new System.Double[]{((System.Double) zoom), ((System.Double) zoom)});
			if (presentation().includes(PRESENTATION_LAYOUTSTATE)) {
				tempDataSet = presentation().getDataSetAt(PRESENTATION_LAYOUTSTATE, 0);
				
				// The zoom is mirrored into the layout state only when the presentation includes
				// one.
				tempDataSet.set(VOLHOLDERZOOM, new System.Double[]{((System.Double) zoom), ((System.Double) zoom)});
			}
		}

		/// <summary>
		/// Mouse movement is converted to image coordinates before being mapped to patient space.
		/// Unlike VolumePanRotate, the origin is updated incrementally on every move.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public virtual void pan(java.awt.Point currentPoint, java.awt.Point lastPoint) {
			if (this.basePlane == null) {
				return ;
			}
			lornevia.imaging.viewer.Viewer.Cell cell = getEvent().cell();
			java.awt.geom.Point2D currentImagePoint = cell.cellToImage(currentPoint);
			java.awt.geom.Point2D lastImagePoint = cell.cellToImage(lastPoint);
			
			//--- calculate displacement in Image space and transform it to Patient space
			lornevia.toolkit.utility.Vector imoverlap = new Vector(lastImagePoint.getX() - currentImagePoint.getX(), lastImagePoint.getY() - currentImagePoint.getY(), 0);
			Vector overlap = lornevia.imaging.ImageTransform.imageToPatient(this.activeImage, imoverlap, false);

			// The origin is read fresh on each move, so the total shift is the sum of all steps in
			// the drag.
			Vector origin = new Vector((double[]) this.basePlane.get(RENDER3D_ORIGIN).toArray());
			origin = Vector.add(origin, overlap);
			
			this.basePlane.set(RENDER3D_ORIGIN, Vector.toArray(origin));
		}
		
		private const System.String ZOOM = "zoom";
		private const System.String PAN = "pan";
		private const int CELLZOOM = 2621488;
		private const int PRESENTATION_LAYOUTSTATE = 7340122;
		private const int VOLHOLDERZOOM = 7340289;
		private const int RENDER3D_ORIGIN = 537350422;
		/// <summary>
		/// Set on "#start" and cleared on "#stop". Zoom depends on activeImage and pan on
		/// basePlane.
		/// </summary>
		private lornevia.data.model.DataSet activeImage;
		private lornevia.data.model.DataSet basePlane;
		private java.awt.Point lastPoint = new java.awt.Point(0, 0);
		private static lornevia.application.core.interfaces.Logger logger;
	}
}
