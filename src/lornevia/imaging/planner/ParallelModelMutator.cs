/*
 * Turns a drag of an end slice of a parallel stack into new planner geometry. sliceDistance
 * converts the drag into a new slice separation and a moved centre; numberOfSlices converts it
 * into a new slice count, possibly flipping the stack. Both methods take the mutator's points from
 * base-image to patient coordinates, project them onto the planner's base plane, and write their
 * results into the planner's geometry and base-plane sets inside one update bracket. Both accept
 * only the first or last slice index and throw IllegalStateException for any other.
 */
namespace lornevia.imaging.planner {
	using global::System;
	
	public class ParallelModelMutator : PlanarModelMutator {
		
		public ParallelModelMutator(ParallelPlanner parallelPlanner) : base(parallelPlanner) {
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override bool sliceSeparationAffectedByRotation() {
			#region javacode
			bool
				ret = true;
			return ret;
			#endregion
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override void sliceDistance() {
			#region javacode
			// With fewer than two slices there is no gap to resize, so the method returns without
			// changes.
			if (this.planner.numberOfSlices < 2) {
				return ;
			}
			else if ((this.index != 0) && (this.index != (this.planner.numberOfSlices - 1))) {
				throw new global::java.lang.IllegalStateException();
			}
			global::lornevia.imaging.ImageTransform
				transform = new global::lornevia.imaging.ImageTransform(this.baseImage);
			// points[0] is the drag start and points[1] the current position; both are projected
			// onto the base plane.
			global::lornevia.toolkit.utility.Vector
				start_in_patient = transform.imageToPatient(this.points[0], true);
			global::lornevia.toolkit.utility.Vector
				point_in_patient = transform.imageToPatient(this.points[1], true);
			global::lornevia.imaging.planner.ParallelPlanner
				parallelPlanner = ((global::lornevia.imaging.planner.ParallelPlanner) this.planner);
			Plane
				plane = parallelPlanner.getBasePlane();
			global::lornevia.toolkit.utility.Vector
				start_projection = plane.projection(start_in_patient, true);
			global::lornevia.toolkit.utility.Vector
				point_projection = plane.projection(point_in_patient, true);
			global::lornevia.toolkit.utility.Vector
				origin = new global::lornevia.toolkit.utility.Vector(0, 0, 0);
			// A false pointInPlane result ends the drag with no change. The two vectors passed to
			// it are what total_distance is built from.
			if (!plane.pointInPlane(start_projection, origin)) {
				return ;
			}
			global::lornevia.toolkit.utility.Vector
				origin2 = new global::lornevia.toolkit.utility.Vector(0, 0, 0);
			if (!plane.pointInPlane(point_projection, origin2)) {
				return ;
			}
			// The drag is spread over the n−1 gaps. Dragging slice 0 subtracts it from the
			// separation; dragging the last slice adds it.
			global::lornevia.toolkit.utility.Vector
				total_distance = origin.subtract(origin2).divide(parallelPlanner.numberOfSlices - 1);
			global::lornevia.toolkit.utility.Vector
				newSliceSeparation;
			global::lornevia.toolkit.utility.Vector
				shift;
			// In normal-expanse mode only the component d along (cos, sin) counts, where (cos,
			// sin) is the in-plane direction perpendicular to orientation. The separation stays a
			// scalar in x, and the centre moves by d·(n−1)/2 along (cos, sin). Example:
			// orientation (0, 1) gives (cos, sin) = (1, 0).
			if (parallelPlanner.normalExpanseOnly()) {
				double
					cos = parallelPlanner.orientation.y() / parallelPlanner.orientation.magnitude();
				double
					sin = -parallelPlanner.orientation.x() / parallelPlanner.orientation.magnitude();
				double
					d = new global::lornevia.toolkit.utility.Vector(cos, sin).scalarproduct(total_distance);
				if (this.index == 0) {
					newSliceSeparation = new global::lornevia.toolkit.utility.Vector(parallelPlanner.sliceSeparation.x() - d, 0);
				}
				else {
					newSliceSeparation = new global::lornevia.toolkit.utility.Vector(parallelPlanner.sliceSeparation.x() + d, 0);
				}
				shift = plane.vectorToSpace(d * cos, d * sin).scale(0.5 * (parallelPlanner.numberOfSlices - 1));
			}
			else {
				if (this.index == 0) {
					newSliceSeparation = parallelPlanner.sliceSeparation.subtract(total_distance);
				}
				else {
					newSliceSeparation = parallelPlanner.sliceSeparation.add(total_distance);
				}
				// Outside that mode the centre moves by half the full in-plane drag vector.
				shift = start_projection.subtract(point_projection).scale(0.5);
			}
			global::lornevia.toolkit.utility.Vector
				newCentralCentre = plane.centre.add(shift);
			// The centre and the separation are written inside one update bracket on the geometry
			// set.
			parallelPlanner.geometrySet.beginUpdate();
			parallelPlanner.basePlaneSet.set(537350422, global::lornevia.toolkit.utility.Vector.toArray(newCentralCentre));
			parallelPlanner.geometrySet.set(1074222635, global::lornevia.toolkit.utility.Vector.toArray(newSliceSeparation));
			parallelPlanner.geometrySet.endUpdate();
			#endregion
		}
		
		/// <summary>
		/// Counts slices from initialNumber, the count when the drag began, so the check accepts
		/// the last index of that count.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override void numberOfSlices() {
			#region javacode
			if ((this.index != 0) && (this.index != (this.initialNumber - 1))) {
				throw new global::java.lang.IllegalStateException();
			}
			global::lornevia.imaging.ImageTransform
				transform = new global::lornevia.imaging.ImageTransform(this.baseImage);
			global::lornevia.toolkit.utility.Vector
				newCentre_in_patient = transform.imageToPatient(this.points[0], true);
			global::lornevia.toolkit.utility.Vector
				oldCentre_in_patient = transform.imageToPatient(this.startPoint, true);
			global::lornevia.imaging.planner.ParallelPlanner
				parallelPlanner = ((global::lornevia.imaging.planner.ParallelPlanner) this.planner);
			Plane
				plane = parallelPlanner.getBasePlane();
			global::lornevia.toolkit.utility.Vector
				newCentre_projection = plane.projection(newCentre_in_patient, true);
			global::lornevia.toolkit.utility.Vector
				oldCentre_projection = plane.projection(oldCentre_in_patient, true);
			global::lornevia.toolkit.utility.Vector
				origin = new global::lornevia.toolkit.utility.Vector(0, 0, 0);
			if (!plane.pointInPlane(newCentre_projection, origin)) {
				return ;
			}
			global::lornevia.toolkit.utility.Vector
				origin2 = new global::lornevia.toolkit.utility.Vector(0, 0, 0);
			if (!plane.pointInPlane(oldCentre_projection, origin2)) {
				return ;
			}
			global::lornevia.toolkit.utility.Vector
				total_distance = origin.subtract(origin2);
			global::lornevia.toolkit.utility.Vector
				sliceSeparation;
			if (parallelPlanner.normalExpanseOnly()) {
				double
					cos = parallelPlanner.orientation.y() / parallelPlanner.orientation.magnitude();
				double
					sin = -parallelPlanner.orientation.x() / parallelPlanner.orientation.magnitude();
				sliceSeparation = new global::lornevia.toolkit.utility.Vector(parallelPlanner.sliceSeparation.x() * cos, parallelPlanner.sliceSeparation.x() * sin);
			}
			else {
				sliceSeparation = parallelPlanner.sliceSeparation;
			}
			double
				distance = total_distance.scalarproduct(sliceSeparation.unit());
			// The drag is measured along the separation direction and rounded to whole slices.
			// Example: initialNumber 5, with the last slice dragged 2.6 separations outward, gives
			// diff 3 and 8 slices.
			int
				diff = (int) global::java.lang.Math.round(distance / sliceSeparation.magnitude());
			int
				newSlices;
			if (this.index == 0) {
				newSlices = this.initialNumber - diff;
			}
			else {
				newSlices = this.initialNumber + diff;
			}
			bool
				newFlipped = this.flipped;
			// A count below 1 means the drag passed the opposite end, so the count is mirrored and
			// flipped is set. Example: initialNumber 5 with slice 0 dragged 7 separations inward
			// gives −2, which becomes 4.
			if (newSlices < 1) {
				newSlices = 2 - newSlices;
				this.flipped = true;
			}
			else {
				this.flipped = false;
			}
			// newFlipped is true only when this call changed the flipped state; the same count
			// without such a change writes nothing.
			newFlipped ^= this.flipped;
			if ((newSlices == parallelPlanner.numberOfSlices) && (!newFlipped)) {
				return ;
			}
			global::lornevia.toolkit.utility.Vector
				shift;
			// Without a flip change the shift covers the change in count; with one it covers
			// newSlices + current − 2 separations.
			if (!newFlipped) {
				shift = sliceSeparation.scale(newSlices - parallelPlanner.numberOfSlices);
			}
			else {
				shift = sliceSeparation.scale(newSlices + parallelPlanner.numberOfSlices - 2);
			}
			global::lornevia.toolkit.utility.Vector
				shift_in_patient = plane.vectorToSpace(shift.x(), shift.y());
			// Half the shift is applied to the centre, with a negative sign when exactly one of
			// "dragging slice 0" and "flipped" holds.
			global::lornevia.toolkit.utility.Vector
				@out = (this.index == 0) != this.flipped ? shift_in_patient.scale(-0.5) : shift_in_patient.scale(0.5);
			global::lornevia.toolkit.utility.Vector
				newCentralCentre = plane.centre.add(@out);
			// The count and the centre are written inside one planner update.
			parallelPlanner.beginUpdate();
			parallelPlanner.geometrySet.setAt(1074222634, 0, newSlices);
			parallelPlanner.basePlaneSet.set(537350422, global::lornevia.toolkit.utility.Vector.toArray(newCentralCentre));
			parallelPlanner.endUpdate();
			#endregion
		}
	}
}
