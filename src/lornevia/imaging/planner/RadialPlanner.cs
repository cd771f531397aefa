/*
 * Radial stack in which every slice shares the base plane's centre and contains its normal. Each
 * slice is placed by turning the stored orientation by sliceSeparation.x() per index.
 * RadialModelMutator does the editing.
 */
namespace lornevia.imaging.planner
{
	using System;
	using Matrix = lornevia.toolkit.utility.Matrix;
	using Vector = lornevia.toolkit.utility.Vector;
	
	
	public class RadialPlanner:PlanarPlanner
	{
		public RadialPlanner()
		{
			mutator = new RadialModelMutator(this);
		}
		
		private const System.String prefix = "#radial";
		
		public override System.String getGraphicTemplate(int slice)
		{
			// ".current" and ".end" are added as they apply, and ".regular" only when neither was
			// added.
			System.Text.StringBuilder result = new System.Text.StringBuilder(prefix);
			if (gotCurrent() && slice == currentSlice)
				result.Append(".current");
			if (slice == 0 || slice == numberOfSlices - 1)
				result.Append(".end");
			if (result.Length == prefix.Length)
				result.Append(".regular");
			
			return result.ToString();
		}
		
		public override Plane getImagePlane(int index)
		{
			Plane basePlane = getBasePlane();
			Vector centre = basePlane.centre;
			Vector normal = basePlane.normal;
			
			// Slice 3 with a separation of 10 turns the orientation by 30 before it is mapped into
			// the base plane.
			Matrix matrix = new Matrix(0, 0, sliceSeparation.x() * index);
			Vector orientation = Vector.multiply(matrix, this.orientation);
			Vector upvect = basePlane.vectorToSpace(orientation.x(), orientation.y());
			
			Vector sidevect = upvect.vectorproduct(normal).unit();
			// The base normal becomes the slice's up vector and up × base normal its normal, so
			// every slice contains the line through the centre along the base normal.
			Plane result = new Plane(centre, sidevect, normal);
			
			return result;
		}
		
		public override Vector getImageCentre(int index)
		{
			return getBasePlane().centre;
		}
	}
}
