/*
 * Static helpers that walk an image's nested data sets down to plane geometry and do plane
 * arithmetic in patient coordinates. geometry, volume and baseplane all go through subset, which
 * first descends into the image's 537350401 child and then into the requested child, so a null at
 * either level yields null. offset projects a point against a plane's stored origin and normal.
 * getInputBounds and imageCenter derive patient-space extents from each slice's size, pixel
 * spacing and position vectors. The two fix methods rewrite a plane's stored normal and up vectors
 * in place from an image's transform.
 */
using System;
using lornevia.toolkit.utility;
using lornevia.data.model;
using lornevia.data;
using lornevia.imaging;


namespace lornevia.embryos.client.imaging
{
	public class PlaneUtils
	{
		public static lornevia.data.model.DataSet geometry(DataSet image)
		{
			DataSet result = subset(image, 537350402);
			return result;
		}
		public static lornevia.data.model.DataSet volume(DataSet image)
		{
			DataSet result = subset(image, 537350403);
			return result;
		}
		public static lornevia.data.model.DataSet baseplane(DataSet image)
		{
			DataSet geometrySet = geometry(image);
			// Null propagates, so an image without geometry yields null and callers must handle
			// that.
			DataSet result = (geometrySet == null) ? null : geometrySet.getDataSetAt(537350408, 0, (lornevia.data.model.DataSet)null);
			return result;
		}
		public static lornevia.data.model.DataSet subset(DataSet image, int tag)
		{
			// Only the intermediate container is null-checked; image itself must not be null.
			DataSet container = image.getDataSetAt(537350401, 0, null);
			DataSet result = (container == null) ? null : container.getDataSetAt(tag, 0, (lornevia.data.model.DataSet)null);
			return result;
		}
		public static java.lang.Double offset(Vector point, DataSet plane)
		{
			Vector origin = new Vector((double[])(plane.@get(537350422).toArray()));
			Vector normal = new Vector((double[])(plane.@get(537350423).toArray()));
			// Projects the difference between the plane origin and the point onto the stored
			// normal, so the sign shows the point's side of the plane and, for a unit normal, the
			// size is the distance; plane must be non-null and hold both vectors.
			return new java.lang.Double(origin.subtract(point).scalarproduct(normal));
		}
		public static Vector[] getInputBounds(DataView inputDv)
		{
			Vector[] bounds = default(Vector[]);
			// A null view gives null, but a view with no slices skips the loop and returns min at
			// positive infinity and max at negative infinity, an empty box callers must recognise.
			if (inputDv == null)
			{
				bounds = null;
			}
			else
			{
				Vector position = new Vector(Vector.Zero);
				Vector row = new Vector(Vector.Zero);
				Vector column = new Vector(Vector.Zero);
				Vector corner = new Vector(Vector.Zero);
				Vector min = new Vector(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
				Vector max = new Vector(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);
				int index = 0;
				while (index < inputDv.length(0))
				{
					DataSet slice = inputDv.image(new DataPoint(index));
					int columns = slice.getIntAt(2621457, 0);
					int rows = slice.getIntAt(2621456, 0);
					double[] defaultSpacing = new double[2];
					defaultSpacing[0] = 1.0D;
					defaultSpacing[1] = 1.0D;
					double[] spacing = ImagingUtility.getPixelSpacing(slice, defaultSpacing);
					// patientposition gives the first pixel position, then the row and column
					// directions; only the directions are normalized, because they are scaled by
					// physical lengths below.
					Vector[] orientation = new ImageCalculator(slice).patientposition();
					position = new Vector(orientation[0]);
					row = new Vector(orientation[1]);
					column = new Vector(orientation[2]);
					row.normalize();
					column.normalize();
					// The row extent uses spacing[1] and the column extent uses spacing[0]. The far corner sits
					// (columns-1) steps along the row direction and (rows-1) steps down the column
					// direction from the first pixel.
					Vector rowEnd = new Vector(position).@add(new Vector(row).scale((columns - 1) * spacing[1]));
					Vector columnEnd = new Vector(position).@add(new Vector(column).scale((rows - 1) * spacing[0]));
					corner = position.@add(row.scale((columns - 1) * spacing[1])).@add(column.scale((rows - 1) * spacing[0]));
					// All four in-plane corners are folded in. For a
					// 512x512 slice at spacing 0.5 the corner is 255.5 mm along each in-plane
					// axis.
					min.minimize(corner);
					min.minimize(position);
					max.maximize(corner);
					max.maximize(position);
					min.minimize(rowEnd);
					min.minimize(columnEnd);
					max.maximize(rowEnd);
					max.maximize(columnEnd);
					index++;
				}
				// The result is the axis-aligned box in patient coordinates around every slice:
				// [0] holds the per-axis minimum, [1] the maximum.
				Vector[] result = new Vector[2];
				result[0] = min;
				result[1] = max;
				bounds = result;
			}
			return bounds;
		}
		public static Vector imageCenter(DataSet image)
		{
			int columns = image.getIntAt(2621457, 0);
			int rows = image.getIntAt(2621456, 0);
			double[] defaultSpacing = new double[2];
			defaultSpacing[0] = 1.0D;
			defaultSpacing[1] = 1.0D;
			double[] spacing = ImagingUtility.getPixelSpacing(image, defaultSpacing);
			Vector[] orientation = new ImageCalculator(image).patientposition();
			Vector position = new Vector(orientation[0]);
			Vector row = new Vector(orientation[1]);
			Vector column = new Vector(orientation[2]);
			row.normalize();
			column.normalize();
			// Half of each in-plane extent from the first pixel reaches the middle: for 512
			// columns at spacing 0.5 the step along the row is 511 * 0.5 / 2 = 127.75.
			return position.@add(row.scale((columns - 1) * spacing[1] / 2)).@add(column.scale((rows - 1) * spacing[0] / 2));
		}
		public static void fixPlannerOrientation(DataSet plannerBaseplane, DataSet image)
		{
			Vector normal = new Vector((double[])(plannerBaseplane.@get(537350423).toArray()));
			Vector up = new Vector((double[])(plannerBaseplane.@get(537350424).toArray()));
			ImageTransform transform = new ImageTransform(image);
			// planeType stays 0 unless the stored normal has no y component; it is then 2 when up
			// has a y component, otherwise 1.
			int planeType = 0;
			if (normal.y() == 0)
			{
				planeType = (up.y() != 0) ? 2 : 1;
			}
			int viewType = 0;
			// The view type follows the patient axis most aligned with the image normal: 0 for z,
			// 1 for y, 2 for x. A normal of (0, 0, 1) gives axial 1 and the others 0, so viewType
			// is 0. A tie never picks 1, and a three-way tie gives 2.
			double axial = System.Math.Abs(transform.imageNormal().scalarproduct(new Vector(0, 0, 1)));
			double coronal = System.Math.Abs(transform.imageNormal().scalarproduct(new Vector(0, 1, 0)));
			double sagittal = System.Math.Abs(transform.imageNormal().scalarproduct(new Vector(-1, 0, 0)));
			if (coronal > axial)
			{
				if (coronal > sagittal)
				{
					viewType = 1;
				}
				else
				{
					viewType = 2;
				}
			}
			else if (axial > sagittal)
			{
				viewType = 0;
			}
			else
			{
				viewType = 2;
			}
			
			// flip holds for view types 0 and 2, and for type 1 only when the image column points
			// to negative z; it turns the vertical axis from +z to -z.
			bool flip = ((viewType != 1 || (viewType == 1 && transform.imageColumn().z() < 0)) ? 1: 0) != 0;
			Vector horizontal = new Vector(1, 0, 0);
			Vector vertical = new Vector(0, 1, 0);
			// planeType 0 keeps the image x and y axes; types 1 and 2 pair image x or y with the
			// image z axis.
			if (planeType == 1)
			{
				horizontal = new Vector(1, 0, 0);
				vertical = new Vector(0, 0, (!flip ? 1: -1));
			}
			else if (planeType == 2)
			{
				horizontal = new Vector(0, 1, 0);
				vertical = new Vector(0, 0, (!flip ? 1: -1));
			}
			horizontal = transform.imageToPatient(horizontal, false);
			vertical = transform.imageToPatient(vertical, false);
			horizontal.normalize();
			vertical.normalize();
			// View type 1 with planeType 0 matches no branch and keeps the normal and up read from
			// the planner set.
			if (viewType == 0)
			{
				normal = vertical;
				up = horizontal;
			}
			if (viewType == 1)
			{
				if (planeType == 2)
				{
					// Negating vertical first makes up the cross product of horizontal with the
					// negated vertical.
					vertical = Vector.scale(vertical, -1);
					normal = vertical;
					up = Vector.vectorproduct(horizontal, vertical);
				}
				else if (planeType == 1)
				{
					normal = Vector.vectorproduct(horizontal, vertical);
					up = Vector.scale(vertical, -1);
				}
			}
			else if (viewType == 2)
			{
				normal = horizontal;
				up = vertical;
			}
			// The planner set is changed in place; nothing is returned.
			plannerBaseplane.@set(537350423, (object)(Vector.toArray(normal)));
			plannerBaseplane.@set(537350424, (object)(Vector.toArray(up)));
		}
		public static void fixBasePlaneOrientation(DataSet baseplane, DataSet image)
		{
			Vector normal = new Vector((double[])(baseplane.@get(537350423).toArray()));
			Vector up = new Vector((double[])(baseplane.@get(537350424).toArray()));
			ImageTransform transform = new ImageTransform(image);
			// The stored vectors are taken as image coordinates, so each call maps them again and
			// two calls on the same set apply the transform twice.
			normal = transform.imageToPatient(normal, false);
			up = transform.imageToPatient(up, false);
			normal.normalize();
			up.normalize();
			baseplane.@set(537350423, (object)(Vector.toArray(normal)));
			baseplane.@set(537350424, (object)(Vector.toArray(up)));
		}
	}
}
