namespace lornevia.imaging.planner
{
	using System;
	using DataSet = lornevia.data.model.DataSet;
	using Matrix = lornevia.toolkit.utility.Matrix;
	using Vector = lornevia.toolkit.utility.Vector;
	
	
	/// <summary>
	/// Mutator for fanned stacks, where slice separation is an angle in degrees about the base
	/// plane normal.
	/// </summary>
	public class RadialModelMutator:PlanarModelMutator
	{
		public RadialModelMutator(RadialPlanner radialPlanner)
			: base(radialPlanner)
		{
		}
		
		public override void  sliceDistance()
		{
			// Only the first or last slice can be dragged to change the spread.
			if (index != 0 && index != planner.numberOfSlices - 1)
				throw new java.lang.IllegalStateException();
			
			// With one slice there is no separation to change.
			if (planner.numberOfSlices < 2)
				return ;
			
			ImageTransform imageTransform = new ImageTransform(baseImage);
			
			// transform to patient
			Vector ptA = ImageTransform.imageToPatient(baseImage, points[0], true);
			Vector ptB = ImageTransform.imageToPatient(baseImage, points[1], true);
			
			// project the patient points onto the base plane
			RadialPlanner radialPlanner = (RadialPlanner) planner;
			Plane basePlane = radialPlanner.getBasePlane();
			Vector projectCut = basePlane.projection(ptA, true);
			Vector projectClick = basePlane.projection(ptB, true);
			
			// find the tab space angle of the new points
			Vector originCut = new Vector(0, 0, 0);
			if (!basePlane.pointInPlane(projectCut, originCut))
				return ;
			Vector originClick = new Vector(0, 0, 0);
			if (!basePlane.pointInPlane(projectClick, originClick))
				return ;
			
			double angleCut = System.Math.Atan2(originCut.y(), originCut.x()) * 180 / System.Math.PI;
			double angleClick = System.Math.Atan2(originClick.y(), originClick.x()) * 180 / System.Math.PI;
			
			// Atan2 wraps at 180; when the points straddle that edge the cut angle is moved by 360
			// so their difference stays small, e.g. 170 and -170 give 20, not -340.
			if (angleClick > 90 && angleCut < (- 90))
			{
				angleCut = angleCut + 360;
			}
			if (angleClick < (- 90) && angleCut > 90)
			{
				angleCut = angleCut - 360;
			}
			
			// get the angle from the orientation
			double angle = angleCut - angleClick;
			
			// determine the corrected offset of the angle from origin, taking into account
			// a) the changing of the 179 degree edge cases, and the actual value
			// b) any rotation
			double currentAngle = radialPlanner.sliceSeparation.x() * (radialPlanner.numberOfSlices - 1);
			radialPlanner.beginUpdate();
			
			// Dragging the first slice moves the fan start, so the orientation is turned by the
			// change while the span grows the other way.
			if (index == 0)
			{
				currentAngle -= angle;
				
				// The span is held within -179 to 179 degrees; the clipped excess is returned to
				// the orientation turn so the start slice stays where it was dragged.
				double count = currentAngle - 179;
				if (count > 0)
				{
					currentAngle = 179;
					angle += count;
				}
				count = currentAngle + 179;
				if (count < 0)
				{
					currentAngle = - 179;
					angle += count;
				}
				
				if (System.Math.Abs(angle) > 0.0001)
				{
					// we need to apply the correction ...
					Matrix rotationMatrix = new Matrix(0, 0, angle);
					Vector tmp = Vector.multiply(rotationMatrix, radialPlanner.orientation);
					radialPlanner.geometrySet.setAt(1074222637, 0, tmp.x());
					radialPlanner.geometrySet.setAt(1074222637, 1, tmp.y());
				}
			}
			else
			{
				currentAngle += angle;
				if (currentAngle > 179)
					currentAngle = 179;
				if (currentAngle < - 179)
					currentAngle = - 179;
			}
			
			// Separation is the span spread over the gaps, e.g. 40 over 4 gives 10.
			radialPlanner.geometrySet.setAt(1074222635, 0, currentAngle / (radialPlanner.numberOfSlices - 1));
			
			radialPlanner.endUpdate();
		}
		
		public override void  numberOfSlices()
		{
			// Only the end slices, indexed by the count at drag start, can change the number.
			if (index != 0 && index != initialNumber - 1)
				throw new java.lang.IllegalStateException();
			
			ImageTransform imageTransform = new ImageTransform(baseImage);
			
			// transform to patient
			Vector xPt = imageTransform.imageToPatient(points[0], true);
			Vector xStartPoint = imageTransform.imageToPatient(startPoint, true);
			
			// project the patient points onto the base plane
			RadialPlanner radialPlanner = (RadialPlanner) planner;
			Plane basePlane = radialPlanner.getBasePlane();
			Vector projectX = basePlane.projection(xPt, true);
			Vector projectStart = basePlane.projection(xStartPoint, true);
			
			// find the tab space angle of the new points
			Vector originX = new Vector(0, 0, 0);
			if (!basePlane.pointInPlane(projectX, originX))
				return ;
			Vector originStart = new Vector(0, 0, 0);
			if (!basePlane.pointInPlane(projectStart, originStart))
				return ;
			
			double angleX = System.Math.Atan2(originX.y(), originX.x()) * 180 / System.Math.PI;
			double angleStart = System.Math.Atan2(originStart.y(), originStart.x()) * 180 / System.Math.PI;
			if (angleStart > 90 && angleX < (- 90))
			{
				angleX = angleX + 360;
			}
			if (angleStart < (- 90) && angleX > 90)
			{
				angleX = angleX - 360;
			}
			
			// work out the new number of slices ...
			double angle = angleX - angleStart;
			// Whole slices swept, rounded; e.g. 25 degrees at 10 apart gives 3.
			int deltaslices = (int) System.Math.Floor(angle / radialPlanner.sliceSeparation.x() + 0.5);
			int newN = (index != 0) ? initialNumber + deltaslices : initialNumber - deltaslices;
			// make sure that it's at least 1 slice ...
			// use a reverse index on the next update
			bool wasFlipped = flipped;
			if (newN < 1)
			{
				// Dragging past the other end mirrors the count, e.g. -1 becomes 3, and marks the
				// fan as reversed.
				newN = 2 - newN;
				flipped = true;
			}
			else
				flipped = false;
			wasFlipped = wasFlipped ^ flipped;
			
			// but don't let the user go too far ...
			int maxN = System.Math.Abs(com.ms.vjsharp.util.Utilities.doubleToInt((179 / radialPlanner.sliceSeparation.x()))) + 1;
			if (newN > maxN)
				newN = maxN;
			
			if (newN != radialPlanner.numberOfSlices || wasFlipped)
			{
				// update the geometry ...
				radialPlanner.geometrySet.beginUpdate();
				
				// reindex the drawing ...
				int reindexQty = 0;
				// When the stack reverses, the orientation is turned so slice indices still run
				// from the dragged end, keeping the tab under the pointer.
				if (flipped == (index != 0))
					reindexQty -= newN - 1;
				// need to align the tab for the change in orientation
				int flips = 0;
				if (flipped)
					flips++;
				if (wasFlipped)
					flips++;
				if (index == 0)
					flips++;
				if ((flips % 2) == 1)
					reindexQty += radialPlanner.numberOfSlices - 1;
				// apply a rotation if necessary
				if (reindexQty != 0)
				{
					double rotation = radialPlanner.sliceSeparation.x() * reindexQty;
					Matrix rotationMatrix = new Matrix(0, 0, rotation);
					Vector tmp = Vector.multiply(rotationMatrix, radialPlanner.orientation);
					radialPlanner.geometrySet.setAt(1074222637, 0, tmp.x());
					radialPlanner.geometrySet.setAt(1074222637, 1, tmp.y());
				}
				if (newN != radialPlanner.numberOfSlices)
					radialPlanner.geometrySet.setAt(1074222634, 0, newN);
				radialPlanner.geometrySet.endUpdate();
			}
		}
	}
}
