/*
 * Lets a mouse drag pan or rotate the base plane of the current image and, when the drag ends,
 * copies the change to the base planes of related images in other attached viewers. The start
 * phase snapshots the plane's origin, up and normal vectors and the press point. Each continue
 * works out the whole move again from that snapshot instead of adding steps. The stop phase does
 * the same and then applies the result to the planes that the update policy picks. Viewers that
 * attach are kept in containers, which the policy search walks to find unfused viewers of the same
 * type that hold matching images.
 */
namespace lornevia.application.imaging.interactors{
	using System;
	using System.Collections;
	using lornevia.application.core.interfaces;
	using lornevia.application.core.utilities;
	using lornevia.imaging;
	using lornevia.imaging.viewer.events;
	using lornevia.data.model;
	using lornevia.application.data.utilities;
	using lornevia.imaging.viewer;
	using lornevia.data;
	using lornevia.core;
	using lornevia.toolkit.utility;
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Attachable;")]
	public partial class VolumePanRotate:KernelInteractor, Attachable {
		public VolumePanRotate() {
			bpLogger = lornevia.application.core.utilities.Log.getLogger(this);
		}

		/// <summary>
		/// Only pins whose port belongs to a Viewer count, and the contains check keeps a viewer
		/// from being listed twice when it attaches through more than one pin.
		/// </summary>
		public override void attached(Pin pin) {
			if (pin.port().actor is Viewer) {
				Viewer container = (Viewer) pin.port().actor;
				if (!this.containers.contains(container)) {
					this.containers.add(container);
				}
			}
		}
		/// <summary>
		/// A viewer is dropped when the first of its pins detaches, because containers keeps a
		/// single entry per viewer.
		/// </summary>
		public override void detached(Pin pin) {
			if (pin.port().actor is Viewer) {
				Viewer container = (Viewer) pin.port().actor;
				if (this.containers.contains(container)) {
					this.containers.remove(container);
				}
			}
		}

	#region Interactor Implementation

		/// <summary>
		/// Accepts the first candidate unless the current event is a mouse event in a cell whose
		/// position has no image point, in which case it declines with null. Non-mouse events,
		/// events without a cell and a missing event still accept, and an empty candidate list
		/// always declines.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override System.String solicit(System.String[] candidates) {
            lornevia.imaging.viewer.events.Event evt;
			lornevia.imaging.viewer.Viewer.Cell cell;
			if (candidates.Length <= 0) {
				return null;
			} else {
				System.String candidate;
				candidate = candidates[0];

				//--- Check to see whether event is over the image
				evt = getEvent();
				java.awt.geom.Point2D point = null;
				if (evt != null) {
					cell = evt.cell();
					if (cell != null && evt is lornevia.imaging.viewer.events.MouseEvent) {
						point = cell.cellToImage(new java.awt.Point(((lornevia.imaging.viewer.events.MouseEvent) evt).getCellX(), ((lornevia.imaging.viewer.events.MouseEvent) evt).getCellY()));
						if (point != null) {
							return candidate;
						} else {
							return null;
						}
					}
				}
				return candidate;
			}
		}

		/// <summary> Performs the manipulation. </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override bool action(System.String mode, System.String phase) {
			// The result is always false, whatever the phase or mode. Phase and mode strings are
			// matched ignoring case, and a phase other than the three named ones does nothing.
			lornevia.imaging.viewer.events.Event evt = getEvent();
			lornevia.imaging.viewer.Viewer.Cell cell;
			lornevia.imaging.viewer.events.MouseEvent mouseEvent;
			if (evt == null) {
				return false;
			} else {
				cell = evt.cell();
				// The conversion gives null for an event that is not a MouseEvent, and such an
				// event is skipped below.
				mouseEvent = evt as lornevia.imaging.viewer.events.MouseEvent;

				if (evt is lornevia.imaging.viewer.events.MouseEvent) {
					// Positions are taken in screen coordinates, the same space rotate uses for
					// the cell's centre, so the angle is measured around the cell's centre on
					// screen.
					java.awt.Point point = cell.cellToScreen(new java.awt.Point(mouseEvent.getCellX(), mouseEvent.getCellY()));
					java.awt.geom.Point2D.Float mousePoint = new java.awt.geom.Point2D.Float(point.x, point.y);
					if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#start")) {
                        // Taken once per drag: continue and stop read sourceOrigin, sourceUpVect
                        // and sourceNormal from here, so the whole drag is measured against the
                        // plane as it was at the press.
                        this.getSourceBaseplaneParams();
						if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, sModeRotate)) {
							// lastX and lastY are written only here, so each rotate measures the
							// angle from the press point, not from the previous move.
							lastX = point.x;
							lastY = point.y;
						}
						if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, sModePan)) {
							lastMousePoint = new java.awt.geom.Point2D.Float(point.x, point.y);
						}
					} else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#continue")) {
						if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, sModeRotate)) {
							// Continue moves only this image's plane, and related planes wait for
							// stop, so they take the full move once.
							this.rotate(point.x, point.y, false);
						}
						if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, sModePan)) {
							this.pan(mousePoint, false);
						}
					} else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#stop")) {
						if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, sModeRotate)) {
							this.rotate(point.x, point.y, true);
						}
						if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, sModePan)) {
							this.pan(mousePoint, true);
						}
					}
				}
				return false;
			}
		}

	#endregion Interactor Implementation

		/// <summary>
		/// Reads the policy from the first config property named '#updatePolicy', taking the value
		/// stored under MODALITY at index 0, and falls back to the modality policy when none is
		/// stored.
		/// </summary>
		private string policy() {
			DataSet policyNode = (DataSet)getModel().select(".//config:Property[config:name='#updatePolicy']")[0];
			System.String policy = policyNode.getStringAt(MODALITY, 0, UpdatePolicy.Modality);
			return policy;
		}

		private void  rotate(int curX, int curY, bool usePolicy)
		{
			Matrix rotationTransform;
			
			Viewer.Cell cell = getEvent().cell();
			java.awt.Dimension size = cell.getSize();
			// The cell's centre in screen space, from which both direction vectors run; for a 200
			// by 100 cell it is cell point (100, 50).
			java.awt.Point midPoint = cell.cellToScreen(new java.awt.Point(size.width / 2, size.height / 2));
			Vector oldmousedir = new Vector(((System.Int32) lastX) - midPoint.x, ((System.Int32) lastY) - midPoint.y);
			Vector curmousedir = new Vector(((System.Int32) curX) - midPoint.x, ((System.Int32) curY) - midPoint.y);
			
			double rotationAngle = 0.0;
			// Equal directions skip acos, leaving a zero angle. A point exactly on the centre
			// gives a zero magnitude and a zero angle.
			double magnitudes = oldmousedir.magnitude() * curmousedir.magnitude();
			if (!oldmousedir.equals(curmousedir) && magnitudes > 0) {
				// Example: press direction (10, 0) and current direction (0, 10) give a scalar
				// product of 0 and magnitudes of 100, so acos(0) is π/2 and the angle is 90
				// degrees. Clamping to [-1, 1] keeps rounding from pushing the ratio outside
				// acos's domain.
				rotationAngle = System.Math.Abs(System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, ((System.Double) oldmousedir.scalarproduct(curmousedir)) / magnitudes))) * ((System.Double) convertToDegrees));
			}
			
			// Abs has dropped the turn direction, so the sign comes from the z component of the
			// vector product of the press direction with the movement, and a positive z makes the
			// angle negative.
			Vector test = oldmousedir.vectorproduct(curmousedir.subtract(oldmousedir));
			if (test.z() > 0.0) {
				rotationAngle = - rotationAngle;
			}
			
			DataSet basePlane = Render3dModel.getBasePlane(image());
			
			// The matrix turns about the snapshot normal by rotationAngle, which is in degrees
			// here. Applying it to the snapshot vectors, not the plane's current ones, makes each
			// continue replace the one before it.
			rotationTransform = new Matrix(sourceNormal, rotationAngle);
			applyRotation(basePlane, sourceUpVect, sourceNormal, rotationTransform);
			
			if (usePolicy) {
				java.util.Iterator iter     = getMatchingBaseplanes().iterator();

                while (iter.hasNext())
                {
                    DataSet matchingBaseplane = (DataSet) iter.next();

                    // This interactor leaves matching planes alone during continue, so their
                    // current vectors are read here and turned by the same full transform at stop.
                    Vector otherUp     = new Vector((double[]) matchingBaseplane.get(RENDER3D_TRANSVERSE).toArray());
                    Vector otherNormal = new Vector((double[]) matchingBaseplane.get(RENDER3D_CORONAL).toArray());
                    otherNormal.normalize();
                    otherUp.normalize();

                    applyRotation(matchingBaseplane, otherUp, otherNormal, rotationTransform);
                }
			}
		}
		
		/// <summary>
		/// Turns a base plane's up and normal vectors by the rotation, in one update.
		/// </summary>
		private void  applyRotation(DataSet basePlane, Vector up, Vector normal, Matrix rotationTransform)
		{
			if (basePlane == null) {
				return;
			}
			basePlane.beginUpdate();
			basePlane.set(RENDER3D_TRANSVERSE, Vector.toArray(Vector.multiply(rotationTransform, up)));
			basePlane.set(RENDER3D_CORONAL, Vector.toArray(Vector.multiply(rotationTransform, normal)));
			basePlane.endUpdate();
		}

		private static System.String[] activePins(lornevia.imaging.viewer.Viewer viewer)
		{
			return lornevia.application.imaging.utilities.ViewerInfo.getActivePins(viewer);
		}

		/// <summary>
		/// The up and normal vectors are normalized after reading, so rotations work on unit
		/// vectors; the origin is kept as stored.
		/// </summary>
		private void  getSourceBaseplaneParams()
		{
			DataSet basePlane = Render3dModel.getBasePlane(image());
			sourceOrigin = new Vector((double[]) basePlane.get(RENDER3D_ORIGIN).toArray());
			sourceUpVect = new Vector((double[]) basePlane.get(RENDER3D_TRANSVERSE).toArray());
			sourceNormal = new Vector((double[]) basePlane.get(RENDER3D_CORONAL).toArray());
			sourceNormal.normalize();
			sourceUpVect.normalize();
		}

		private void pan(java.awt.geom.Point2D.Float currentPoint, bool usePolicy)
		{
			// The displacement is the press point minus the current point. Moving from (100, 50)
			// to (110, 55) gives (-10, -5) before conversion to patient space.
			java.awt.geom.Point2D.Float mousemovement = new java.awt.geom.Point2D.Float(lastMousePoint.x - currentPoint.x, lastMousePoint.y - currentPoint.y);

			//--- calculate displacement in Image space and transform it to Patient space
			lornevia.toolkit.utility.Vector displacement = new Vector(mousemovement.x, mousemovement.y, 0);

			//--- Modified to pan in source image space
			displacement = lornevia.imaging.ImageTransform.imageToPatient(image(), displacement, false);

			DataSet basePlane = Render3dModel.getBasePlane(image());

			// The new origin always starts from the press-time origin, so repeated continues do
			// not add up.
			Vector newOrigin = sourceOrigin.add(displacement);
			basePlane.set((int) RENDER3D_ORIGIN, Vector.toArray(newOrigin));

			if (usePolicy) {
				java.util.Iterator iter = this.getMatchingBaseplanes().iterator();
				while (iter.hasNext()) {
					lornevia.data.model.DataSet matchingBaseplane = (DataSet) iter.next();
					matchingBaseplane.beginUpdate();
					// Every matching plane gets the same new origin as this plane, not its own
					// origin shifted by the displacement.
					matchingBaseplane.set((int) RENDER3D_ORIGIN, Vector.toArray(newOrigin));
					matchingBaseplane.endUpdate();
				}
			}
		}
		
		private java.util.List getMatchingBaseplanes()
		{			
			System.String updatePolicy = this.policy();
			
			java.util.List otherBaseplanes = new java.util.ArrayList();

			//--- the source image's modality
			System.String modality = this.getModality(image());

			//--- the source image's series view
			lornevia.data.DataView sourceView = this.getSourceDataView(image());

			// With the individual policy ('none') the list stays empty. Any other string that is
			// neither series nor modality also matches nothing, since the inner test requires one
			// of those two.
			if (!(com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(updatePolicy, UpdatePolicy.Individual))) {
				java.util.Iterator viewerIterator = this.containers.iterator();
				while (viewerIterator.hasNext()) {
					lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) viewerIterator.next();

					//--- Look for other unfused viewers of the same type
					if (viewer != this.getViewer() && VolumePanRotate.getViewerType(this.getViewer()) == VolumePanRotate.getViewerType(viewer) && !(VolumePanRotate.isFused(viewer))) {
						lornevia.data.model.DataNode[] images = this.getImages(viewer);
						for (int index = 0; index < images.Length; index++) {
							lornevia.data.model.DataNode viewerImage = images[index];
							if (viewerImage != null && viewerImage != this.image()) {
								// Series matching compares the source DataView references.
								// Modality matching compares the modality strings
								// case-sensitively, whereas policy names are compared ignoring
								// case.
								if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(updatePolicy, UpdatePolicy.Series) && sourceView == this.getSourceDataView(viewerImage) || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(updatePolicy, UpdatePolicy.Modality) && com.ms.vjsharp.lang.StringImpl.equals(modality, this.getModality(viewerImage))) {
									lornevia.data.model.DataSet matchingBaseplane = lornevia.application.data.utilities.Render3dModel.getBasePlane(viewerImage);
									otherBaseplanes.add(matchingBaseplane);
								}
							}
						}
					}
				}
			}
			return otherBaseplanes;
		}

		private lornevia.data.model.DataNode[] getImages(lornevia.imaging.viewer.Viewer viewer)
		{
			Pin[] tempPins = new Pin[0];
			lornevia.data.model.DataNode[] images;
			lornevia.data.DataView view;
			lornevia.data.model.DataNode image;
			// There is one slot per data pin, in pin order. Slots for pins without a wire stay
			// null, and the caller skips them.
			images = new lornevia.data.model.DataNode[3];
			tempPins = (Pin[])viewer.port("#DataPort").pins().toArray(tempPins);
			for (int i = 0; i < tempPins.Length; i++) {
				view = (lornevia.data.DataView) tempPins[i].wire();
				if (view != null) {
					image = view.image(new DataPoint(0));
					images[i] = image;
				}
			}
			return images;
		}

		private System.String getModality(lornevia.data.model.DataNode image)
		{
			// Stays empty when the image or its series is missing, and also when the series holds
			// no modality value.
			System.String modality = "";
			if (image != null) {
				lornevia.data.model.DataNode series = lornevia.application.data.utilities.DataModelUtil.getSeriesFromImage(image);
				if (series != null) {
					modality = ((DataSet) series).getStringAt((int) IMAGESTART_MODALITY, 0, "");
				}
			}
			return modality;
		}

		/// <summary>
		/// Example: a cell-0 image whose Render3D type is 'reformat' gives Reformatter, and an
		/// image without the RENDER_RENDER3D entry gives Viewer2D. Any other Render3D type, or a
		/// missing cell, view or image, leaves NoViewer.
		/// </summary>
		public static int getViewerType(lornevia.imaging.viewer.Viewer viewer)
		{
			int viewerType = ViewerType.NoViewer;
			lornevia.imaging.viewer.Viewer.Cell cell = viewer.cell(0);
			if (cell != null) {
				lornevia.data.DataView dataView = VolumePanRotate.getDataView(viewer);
				if (dataView != null) {
					lornevia.data.model.DataNode image = dataView.image(cell.getDataPoint());
					if (image != null) {
						if (image.contains(RENDER_RENDER3D)) {
							lornevia.data.model.DataSet render3D = (lornevia.data.model.DataSet)image.select(".//volume:Render3D")[0];
							if (render3D != null) {
								System.String type = render3D.getStringAt(RENDER3D_TYPE, 0, "");
								if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(type, VOLUME)) {
									viewerType = ViewerType.Volume;
								} else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(type, REFORMAT)) {
									viewerType = ViewerType.Reformatter;
								}
							}
						} else {
							viewerType = ViewerType.Viewer2D;
						}
					}
				}
			}
			return viewerType;
		}

		/// <summary>
		/// Walks the viewer's active pin names in order and returns the wire of the first one on
		/// the data port. It returns null for a null viewer or when no active pin is on that port.
		/// </summary>
		public static lornevia.data.DataView getDataView(lornevia.imaging.viewer.Viewer viewer)
		{
			lornevia.data.DataView view = null;
			if (viewer == null) {
				return view;
			}
			System.String[] pins = null;
			pins = VolumePanRotate.activePins(viewer);
			for (int i = 0; i < pins.Length; i++) {
				if (!viewer.port("#DataPort").contains(pins[i]))
					continue;
				lornevia.core.Port port = viewer.port("#DataPort");
				if (port == null)
					return view;
				lornevia.core.Pin pin = port.pin(pins[i]);
				if (pin == null)
					return view;
				view = (lornevia.data.DataView) pin.wire();
				return view;
			}
			return view;
		}

		/// <summary>
		/// More than one pin on the data port counts as fused; zero or one does not.
		/// </summary>
		public static bool isFused(lornevia.imaging.viewer.Viewer viewer)
		{
			Pin[] tempPins = new Pin[0];
			tempPins = (Pin[])viewer.port("#DataPort").pins().toArray(tempPins);
			bool fused = false;

            if (tempPins != null && tempPins.Length > 1)
            {
                fused = true;
            }
			return fused;
		}

		/// <summary>
		/// Takes the aspect at index 1 of the image's series in the volume context, or null when
		/// the image has no series. Callers compare the result by reference.
		/// </summary>
		private lornevia.data.DataView getSourceDataView(lornevia.data.model.DataNode image)
		{
			lornevia.data.model.DataSet series = lornevia.application.data.utilities.Render3dModel.getSeries(image);

			if (series != null) {
				return (lornevia.data.DataView) series.aspects(volumeContext).get(1);
			}
			return null;
		}

		/// <summary>
		/// Render3D type names, compared ignoring case.
		/// </summary>
		private const string VOLUME = "VOLUME";
		private const string REFORMAT = "REFORMAT";

		/// <summary>
		/// Mode names expected by action, compared ignoring case.
		/// </summary>
		private const string sModePan = "pan";
		private const string sModeRotate = "rotate";

		private const int RENDER_RENDER3D = 537350401;
		private const int RENDER3D_ORIGIN = 537350422;
		private const int RENDER3D_CORONAL = 537350423;
		private const int RENDER3D_TRANSVERSE = 537350424;
		private const int RENDER3D_TYPE = 537350473;
		private const int IMAGESTART_MODALITY = 524384;
		private const int MODALITY = 1074221060;
		
		private static readonly lornevia.core.ContextAspectFactory volumeContext = lornevia.application.core.utilities.Singletons.getVolumeContext();

		
		/// <summary> define various update policies </summary>
		[com.ms.vjsharp.cor.JavaFlags(58)]
		private sealed class UpdatePolicy {
			/// <summary> only update the current image </summary>
			[com.ms.vjsharp.cor.JavaFlags(26)]
			public const System.String Individual = "none";
			
			/// <summary> update other images in the same series </summary>
			[com.ms.vjsharp.cor.JavaFlags(26)]
			public const System.String Series = "series";
			
			/// <summary> update other images with same modality </summary>
			[com.ms.vjsharp.cor.JavaFlags(26)]
			public const System.String Modality = "modality";
		}
	
		/// <summary> viewertype definition </summary>
		[com.ms.vjsharp.cor.JavaFlags(58)]
		private sealed class ViewerType {
			public const int NoViewer = 0;
			public const int Viewer2D = 1;
			public const int Reformatter = 2;
			public const int Volume = 3;
		}

		/// <summary>
		/// The snapshot of the source plane, written by getSourceBaseplaneParams at each start and
		/// read by rotate and pan until the next start.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public Vector sourceUpVect = new Vector(0.0, 0.0, 0.0);
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public Vector sourceNormal = new Vector(0.0, 0.0, 0.0);
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public Vector sourceOrigin = new Vector(0.0, 0.0, 0.0);
		
		/// <summary>
		/// Converts radians to degrees (about 57.2958) and is applied to the acos result.
		/// </summary>
		private double convertToDegrees = 180 / System.Math.PI;
		private int lastX;
		private int lastY;
		/// <summary>
		/// The press point for pan, set only at start and used as the fixed reference for every
		/// later move.
		/// </summary>
		private java.awt.geom.Point2D.Float lastMousePoint;

		/// <summary>
		/// Viewers attached through pins, one entry each; getMatchingBaseplanes searches only
		/// these.
		/// </summary>
		private java.util.List containers = new java.util.ArrayList();
		
		private lornevia.application.core.interfaces.Logger bpLogger;
	}
}
