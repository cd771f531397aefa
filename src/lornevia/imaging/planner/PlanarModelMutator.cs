/*
 * Turns pointer gestures on a planar stack into edits of the planner's data. applyChange lets the
 * base class record the gesture, and then the hint picks one handler. Translate and rotate move or
 * turn the base plane held in basePlaneSet. Init rotate stores the pivot that a later rotate uses
 * when auto-centring is off. Resize writes a square image size into geometrySet. validateAction
 * decides whether the current mode and points allow the gesture at all.
 */
namespace lornevia.imaging.planner
{
	using System;
	using DataNode = lornevia.data.model.DataNode;
	using DataSet = lornevia.data.model.DataSet;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using Matrix = lornevia.toolkit.utility.Matrix;
	using Vector = lornevia.toolkit.utility.Vector;
	
	
	public abstract class PlanarModelMutator:BaseModelMutator
	{
		/// <summary>
		/// Pivot in patient space, set by init rotate; rotateStack reads it only when
		/// rotateAutoCentre returns false.
		/// </summary>
		private Vector rotateCentre;
		
		public PlanarModelMutator(PlanarPlanner planarPlanner):base(planarPlanner)
		{
			rotateCentre = Vector.Zero;
		}
		
		public override void  applyChange(Vector[] points, DataSet @base, DataSet reference, DataSet graphic, System.String hint)
		{
			// The base call runs first so points and baseImage match this gesture before a handler
			// reads them; hints match the Mode constants ignoring case, and an unknown hint does
			// nothing more.
			base.applyChange(points, @base, reference, graphic, hint);
			if (System.String.Compare(hint, Mode.InitRotate, true) == 0)
				rotationCentre();
			else if (System.String.Compare(hint, Mode.Translate, true) == 0)
				translateStack();
			else if (System.String.Compare(hint, Mode.Rotate, true) == 0)
				rotateStack();
			else if (System.String.Compare(hint, Mode.Resize, true) == 0)
				resize();
		}
		
		private void  rotationCentre()
		{
			rotateCentre = ImageTransform.imageToPatient(baseImage, points[0], true);
		}
		
		private void  rotateStack()
		{
			if (points.Length != 2)
				return ;
            
			ImageTransform imageTransform = new ImageTransform(baseImage);
			Plane imagePlane = new Plane(imageTransform.imageOrigin(), imageTransform.imageNormal(), imageTransform.imageColumn());
			PlanarPlanner aPlanner = (PlanarPlanner) planner;
			Plane basePlane = aPlanner.getBasePlane();
			Vector aCentre;
			// With auto-centring the pivot is the base plane's centre projected onto the shown
			// image.
			if (aPlanner.rotateAutoCentre())
				aCentre = imagePlane.projection(basePlane.centre, true);
			else 
				aCentre = rotateCentre;
			
			Vector clickVector = imageTransform.imageToPatient(points[1], true).subtract(aCentre);
			Vector dragVector = imageTransform.imageToPatient(points[0], true).subtract(aCentre);
			// The matrix is applied to normal, upvect and the centre's offset from the pivot, and
			// then the pivot is added back, so the plane moves about aCentre rather than the
			// patient origin.
			Matrix matrix = getMatrix(clickVector, dragVector);
			Vector normal = Vector.multiply(matrix, basePlane.normal);
			Vector upvect = Vector.multiply(matrix, basePlane.upvect);
			Vector vect = Vector.multiply(matrix, basePlane.centre.subtract(aCentre));
			Vector centre = aCentre.add(vect);
			
			aPlanner.beginUpdate();
			aPlanner.basePlaneSet.set(537350422, Vector.toArray(centre));
			aPlanner.basePlaneSet.set(537350423, Vector.toArray(normal));
			aPlanner.basePlaneSet.set(537350424, Vector.toArray(upvect));
			aPlanner.endUpdate();
		}
		
		public virtual bool sliceSeparationAffectedByRotation()
		{
			return false;
		}
		
		private void  translateStack()
		{
			if (points.Length != 2)
				return ;
			
			// The drag is converted as a displacement (false), not a position, so the stack shifts
			// by the pointer's movement.
			Vector patientDelta = ImageTransform.imageToPatient(baseImage, points[0].subtract(points[1]), false);
			PlanarPlanner aPlanner = (PlanarPlanner) planner;
			Plane basePlane = aPlanner.getBasePlane();
			Vector centre = basePlane.centre.add(patientDelta);
			aPlanner.basePlaneSet.set(537350422, Vector.toArray(centre));
		}
		
		private void  resize()
		{
			Vector tab = points[0];
			double[] doubles = getPixelSpacing(this.planner.getImage(index));
			
			if (doubles == null || doubles.Length < 2)
				return ;
			
			ImageTransform imageTransform = new ImageTransform(baseImage);
			Vector tabPatient = imageTransform.imageToPatient(tab, true);
			
			// find distance from image centre ..
			PlanarPlanner aPlanner = (PlanarPlanner) planner;
			Vector imageCentre = aPlanner.getImageCentre(index);
			Plane imagePlane = new Plane(imageTransform.imageOrigin(), imageTransform.imageNormal(), imageTransform.imageColumn());
			Vector offsetFromCentre = imagePlane.projection(tabPatient.subtract(imageCentre), false);
			
			// work out
			// a) which direction the resize should be computed from ..
			// b) how many pixels are from the centre (rounded)
			// c) multiple by 2 to get the new image size
			Plane slicePlane = aPlanner.getImagePlane(index);
			Vector squareTabSpace = slicePlane.upvect.vectorproduct(slicePlane.normal).unit();
			Vector diagTabSpace = slicePlane.upvect.unit();
			double squareOffset = offsetFromCentre.scalarproduct(squareTabSpace);
			double diagOffset = offsetFromCentre.scalarproduct(diagTabSpace);
			// The larger in-plane offset is doubled, divided by the first pixel spacing and
			// rounded to give the new size. For example, offsets of 12.4 and -5 with a spacing of
			// 0.8 give 12.4 * 2 / 0.8 = 31.
			int newImagesize = (int) System.Math.Floor(((System.Math.Abs(squareOffset) > System.Math.Abs(diagOffset))?System.Math.Abs(squareOffset):System.Math.Abs(diagOffset)) * 2 / doubles[0] + 0.5);
			if (newImagesize < 1)
				newImagesize = 1;
			
			// and update the image ...
			aPlanner.geometrySet.beginUpdate();
			// Both tags get the same value, which keeps the image square.
			aPlanner.geometrySet.setAt(2621457, 0, newImagesize);
			aPlanner.geometrySet.setAt(2621456, 0, newImagesize);
			aPlanner.geometrySet.endUpdate();
		}
		
		public sealed class Mode
		{
			public const System.String Translate = "translate";
			public const System.String InitRotate = "init rotate";
			public const System.String Rotate = "rotate";
			public const System.String Resize = "resize";
		}
		
		public override bool validateAction()
		{
			// Translate and rotate need two or more points. Resize needs isMarker() and an index
			// below numberOfSlices. Init rotate is always accepted.
			if (base.validateAction())
				return true;
			else if (points.Length > 1 && (System.String.Compare(currentMode, Mode.Translate, true) == 0 || System.String.Compare(currentMode, Mode.Rotate, true) == 0))
				return true;
			else if (System.String.Compare(currentMode, Mode.Resize, true) == 0 && isMarker() && index >= 0 && index < this.planner.numberOfSlices)
				return true;
			else if (System.String.Compare(currentMode, Mode.InitRotate, true) == 0)
				return true;
			else
				return false;
		}
	}
}
