/*
 * Immutable oriented plane made of a centre, a unit normal and a unit up vector, with the side
 * vector derived as up × normal. It gives signed distances, projections, conversion from in-plane
 * coordinates to space, rotation about an arbitrary line, the line where two planes meet, and
 * snapping of the in-plane axes to a reference plane's axes. The planners use these operations to
 * build and compare slice planes.
 */
namespace lornevia.imaging.planner
{
	using System;
	using Hashtable = System.Collections.Hashtable;
	using Matrix = lornevia.toolkit.utility.Matrix;
	using Vector = lornevia.toolkit.utility.Vector;
	
	public class Plane
	{
		public readonly Vector centre;
		public readonly Vector normal;
		public readonly Vector upvect;
		
		public Plane(Vector centre, Vector normal, Vector upvect)
		{
			// Normal and up are scaled to unit length but not made perpendicular; the side vector
			// and in-plane coordinates assume they are.
			this.centre = new Vector(centre);
			this.normal = normal.unit();
			this.upvect = upvect.unit();
		}
		
		public Plane(Plane plane):this(plane.centre, plane.normal, plane.upvect)
		{
		}
		
		public virtual bool equals(Plane plane)
		{
			bool result = true;
			if (!(centre.equals(plane.centre) && normal.equals(plane.normal) && upvect.equals(plane.upvect)))
				result = false;
			return result;
		}
		
		public virtual double distance(Vector point)
		{
			// Signed result, positive on the side the normal points to.
			return normal.scalarproduct(point.subtract(centre));
		}
		
		public virtual double[] distance(Vector[] points)
		{
			int ptN = points.Length;
			double[] result = new double[ptN];
			for (int i = 0; i < ptN; i++)
			{
				result[i] = distance(points[i]);
			}
			return result;
		}
		
		public virtual Vector projection(Vector point, bool isPoint)
		{
			Vector result;
			// A position loses its normal component measured from the centre. For a direction
			// (isPoint false), the origin's projection is subtracted, so the centre's offset
			// cancels and only the normal component is removed.
			if (isPoint)
				result = point.subtract(normal.scale(normal.scalarproduct(point.subtract(centre))));
			else 
				result = projection(point, true).subtract(projection(Vector.Zero, true));
			return result;
		}
		
		public virtual Vector[] projections(Vector[] points, bool arePoints)
		{
			int ptN = points.Length;
			Vector[] result = new Vector[ptN];
			for (int i = 0; i < ptN; i++)
			{
				result[i] = projection(points[i], arePoints);
			}
			return result;
		}
		
		public virtual Vector vectorToSpace(double x, double y)
		{
			Vector upvect = this.upvect;
			Vector sidevect = upvect.vectorproduct(normal);
			return sidevect.scale(x).add(upvect.scale(y));
		}
		
		public virtual Vector pointToSpace(double x, double y)
		{
			return centre.add(vectorToSpace(x, y));
		}
		
		public virtual bool pointInPlane(Vector point, Vector inPlane)
		{
			bool inplane;
			// Points farther than the tolerance from the plane, on either side, are not in the
			// plane.
			if (System.Math.Abs(distance(point)) > 0.0001)
				inplane = false;
			else
			{
				Vector upvect = this.upvect;
				Vector sidevect = upvect.vectorproduct(normal);
				Vector vect = point.subtract(centre);
				// In-plane coordinates (side, up, 0) are written into the caller's vector, which
				// acts as an output; it stays untouched when the point is off the plane.
				inPlane.set(sidevect.scalarproduct(vect), upvect.scalarproduct(vect), 0);
				inplane = true;
			}
			return inplane;
		}
		
		public static Plane rotate(Plane plane, Vector axis, Vector pt1, double angle)
		{
			if (axis.magnitude() == 0)
				return null;
			
			Matrix matrix = new Matrix(axis.unit(), angle);
			Vector resNormal = Vector.multiply(matrix, plane.normal);
			Vector resUpvect = Vector.multiply(matrix, plane.upvect);
			
			Vector pt2 = pt1.add(axis);
			Vector centreVec = plane.centre;
			double length = pt2.subtract(pt1).magnitude();
			// t1 locates the foot of the perpendicular from the centre onto the line through pt1
			// along axis. The centre's offset from that foot is rotated and added back, so the
			// centre turns about that line rather than the origin.
			double t1 = (centreVec.subtract(pt1)).scalarproduct(pt2.subtract(pt1)) / (length * length);
			double x = pt1.x() + (pt2.x() - pt1.x()) * t1;
			double y = pt1.y() + (pt2.y() - pt1.y()) * t1;
			double z = pt1.z() + (pt2.z() - pt1.z()) * t1;
			Vector ptV = new Vector(x, y, z);
			
			Vector oppPtV = plane.centre.subtract(ptV);
			Vector oppRsV = Vector.multiply(matrix, oppPtV);
			Vector resCentreVec = oppRsV.add(ptV);
			
			return new Plane(resCentreVec, resNormal, resUpvect);
		}
		
		public virtual Vector[] intersectPlane(Plane plane)
		{
			Vector[] result;
			if (normal.vectorproduct(plane.normal).equals(Vector.Zero))
			{
				result = new Vector[0];
				return result;
			}
			
			Vector unit = normal.vectorproduct(plane.normal).unit();
			
			double constant1 =  - distance(Vector.Zero);
			double constant2 =  - plane.distance(Vector.Zero);
			
			//选择最大分量
			int reference;
			// The denominator below equals this component of the normals' cross product, so
			// choosing the largest component keeps it as far from zero as possible.
			if (System.Math.Abs(unit.x()) > System.Math.Abs(unit.y()))
			{
				if (System.Math.Abs(unit.x()) > System.Math.Abs(unit.z()))
					reference = 0;
				else 
					reference = 2;
			}
			else if (System.Math.Abs(unit.y()) > System.Math.Abs(unit.z()))
				reference = 1;
			else 
				reference = 2;
			
			int A1 = (reference + 1) % 3;
			int A2 = (reference + 2) % 3;
			
			// The returned point sets the reference coordinate to 0 and solves both plane
			// equations in the other two; the result is {direction, point}.
			double[] origin = new double[3];
			double[] ns1a = Vector.toArray(normal.unit());
			double[] ns2a = Vector.toArray(plane.normal.unit());
			
			double denominator = ns1a[A1] * ns2a[A2] - ns1a[A2] * ns2a[A1];
			origin[A1] = (constant1 * ns2a[A2] - constant2 * ns1a[A2]) / denominator;
			origin[A2] = (constant2 * ns1a[A1] - constant1 * ns2a[A1]) / denominator;
			origin[reference] = 0;
			
			result = new Vector[2];
			result[0] = unit;
			result[1] = new Vector(origin);
			
			return result;
		}
		
		public static Plane normalizePlane(Plane plane, Plane standard)
		{
			Vector sidevect = plane.upvect.vectorproduct(plane.normal);
			Vector upvect = plane.upvect;
			Vector sidevect1 = standard.upvect.vectorproduct(standard.normal);
			Vector upvect1 = standard.upvect;
			
			double sidevectDotProduct = sidevect.scalarproduct(sidevect1);
			double upvectDotProduct = upvect.scalarproduct(upvect1);
			
			double min = System.Math.Cos(System.Math.PI / 4);
			
			// When the side axes lie within 45 degrees of each other, only the signs are flipped
			// to match. Otherwise each axis must lie within 45 degrees of the other's standard
			// axis, and the two are swapped. Any other arrangement throws.
			if (System.Math.Abs(sidevectDotProduct) > min)
			{
				if (System.Math.Abs(upvectDotProduct) < min)
					throw new java.lang.IllegalStateException("??");
				if (sidevectDotProduct < (- min))
					sidevect = sidevect.negate();
				if (upvectDotProduct < (- min))
					upvect = upvect.negate();
			}
			else
			{
				double one = sidevect.scalarproduct(upvect1);
				double two = upvect.scalarproduct(sidevect1);
				
				if (System.Math.Abs(one) < min || System.Math.Abs(two) < min)
					throw new java.lang.IllegalStateException("???");
				
				Vector temp = sidevect;
				sidevect = upvect;
				upvect = temp;
				if (one < (- min))
					upvect = upvect.negate();
				if (two < (- min))
					sidevect = sidevect.negate();
			}
			
			// Rebuilding the normal as side × up means up × normal gives back the chosen side
			// vector; the centre is kept.
			return new Plane(plane.centre, sidevect.vectorproduct(upvect), upvect);
		}
	}
}
