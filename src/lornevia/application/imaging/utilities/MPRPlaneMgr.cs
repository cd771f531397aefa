using System;
using System.Collections;
using System.Windows.Forms;
using lornevia.application.data.utilities;
using lornevia.toolkit.utility;
using lornevia.imaging.volume;
using lornevia.data.model;
using lornevia.core;
namespace lornevia.application
{
	namespace imaging
	{
		namespace utilities
		{
			/// <summary>
			///  Utility Class for managing the base plane
			///  </summary>
			public class MPRPlaneMgr
			{
				/// <summary>
				/// tags of the base plane: its offset (centre) and normal </summary>
				private sealed class DataAspect
				{
					public const int OFFSET = 537350422;
					public const int NORMAL = 537350423;
				}
				/// <summary>
				/// aspect id of the stack transform of an image </summary>
				private const int STACK_TRANSFORM_ASPECT = 21;
				/// <summary>
				/// aspect id of the range of a stack </summary>
				private const int RANGE_ASPECT = 5;
				/// <summary>
				/// tag of the transform data set of an image </summary>
				private const int TRANSFORM_TAG = 537350401;
				/// <summary>
				/// tag of the applied transform </summary>
				private const int APPLY_TAG = 537350400;
				private double planeIncrement;
				private Vector startPoint;
				private Vector normal;
				/// <summary>
				/// minimum field of view </summary>
				public Vector fovMin;
				/// <summary>
				/// maximum field of view </summary>
				public Vector fovMax;
				/// <summary>
				/// span of the stack along the plane normal.
				/// </summary>
				public double tSpan;
				public MPRPlaneMgr()
				{
				}
				/// <summary>
				/// getting the start point and normal of the base plane of the planar reformat.
				/// </summary>
				private void  getStartPoint(lornevia.data.model.DataNode currentImage)
				{
					MPRPlaneMgr mgr = this;
					DataSet basePlane;

					if (currentImage != null)
					{
						basePlane = Render3dModel.getBasePlane(currentImage);
						if (basePlane != null)
						{
							// When there is no image or no base plane, startPoint and normal keep
							// whatever an earlier call set, and calculateFOV still runs with those
							// values.
							startPoint = new Vector((double[]) basePlane.get(DataAspect.OFFSET).toArray());
							normal = new Vector((double[]) basePlane.get(DataAspect.NORMAL).toArray());
						}
					}
					// Must run after startPoint and normal are set, because the intersection
					// distances and withinStack use both.
					mgr.calculateFOV(currentImage);
				}
				/// <summary>
				/// Finds first control point on the given axis.
				/// </summary>
				public virtual Vector findFirstPoint(DataNode currentImage, bool bMin)
				{
					MPRPlaneMgr mgr = this;
					Vector xAxis, yAxis, zAxis;

					mgr.getStartPoint(currentImage);
					xAxis = new Vector(1, 0, 0);
					yAxis = new Vector(0, 1, 0);
					zAxis = new Vector(0, 0, 1);
					double xPoint = startPoint.x(); 
					double yPoint = startPoint.y(); 
					double zPoint = startPoint.z();
					// Picks the world axis the normal is most aligned with, so the division below
					// is by the largest normal component; ties go to x, then y. An all-zero normal
					// falls through and returns the start point unchanged.
					if (Math.Abs(xAxis.scalarproduct(normal)) >= Math.Abs(yAxis.scalarproduct(normal)) && Math.Abs(xAxis.scalarproduct(normal)) >= Math.Abs(zAxis.scalarproduct(normal)))
					{
						// Pins the dominant coordinate to the box face, then slides the other two
						// along the normal to stay on that line. Example: start (0,0,0), normal
						// (0.8,0.6,0), fovMin.x -100 gives (-100,-75,0).
						xPoint = bMin ? fovMin.x() : fovMax.x();
						yPoint += (xPoint - startPoint.x()) * normal.y() / normal.x();
						zPoint += (xPoint - startPoint.x()) * normal.z() / normal.x();
					}
					else if (Math.Abs(yAxis.scalarproduct(normal)) >= Math.Abs(xAxis.scalarproduct(normal)) && Math.Abs(yAxis.scalarproduct(normal)) >= Math.Abs(zAxis.scalarproduct(normal)))
					{
						yPoint = bMin ? fovMin.y() : fovMax.y();
						zPoint += (yPoint - startPoint.y()) * normal.z() / normal.y();
						xPoint += (yPoint - startPoint.y()) * normal.x() / normal.y();
					}
					else if (Math.Abs(zAxis.scalarproduct(normal)) >= Math.Abs(xAxis.scalarproduct(normal)) && Math.Abs(zAxis.scalarproduct(normal)) >= Math.Abs(yAxis.scalarproduct(normal)))
					{
						zPoint = bMin ? fovMin.z() : fovMax.z();
						xPoint += (zPoint - startPoint.z()) * normal.x() / normal.z();
						yPoint += (zPoint - startPoint.z()) * normal.y() / normal.z();
					}
					return new Vector(xPoint, yPoint, zPoint);
				}
				/// <summary>
				/// calculates the field of view and the span of the stack along the plane normal.
				/// </summary>
				private void  calculateFOV(lornevia.data.model.DataSet currentImage)
				{
					MPRPlaneMgr mgr = this;
					DataSet voxelSet; 
					java.util.ArrayList intersections = new java.util.ArrayList(); 
					double[] stack = null;
					VolumeContext vc;
					lornevia.imaging.volume.StackTransform st;


					// Reset first, so an image with no usable range reports a span of 0, not the
					// span of an earlier image.
					tSpan = 0;
					vc = (VolumeContext) ContextBroker.bindToObject("#VolumeContext");
					// A stack transform takes priority; the image's own transform data set is used
					// only when the stack transform aspect is absent.
					st = (StackTransform) currentImage.aspects(vc).get(STACK_TRANSFORM_ASPECT);
					if (st != null)
					{
						stack = (double[]) st.series().aspects(vc).get(RANGE_ASPECT);
					}
					else
					{
						voxelSet = currentImage.getDataSetAt(TRANSFORM_TAG, 0, null);
						if (voxelSet != null)
						{
							DataSet applySet = voxelSet.getDataSetAt(APPLY_TAG, 0, null);
							stack = (double[]) applySet.aspects(vc).get(RANGE_ASPECT);
						}
					}
					// The range is read as six values: min x,y,z then max x,y,z. Any other length
					// leaves fovMin, fovMax and tSpan as they were, apart from tSpan, which was
					// reset to 0.
					if (stack != null && stack.Length == 6)
					{
						fovMin = new Vector(stack[0], stack[1], stack[2]);
						fovMax = new Vector(stack[3], stack[4], stack[5]);
						Vector xAxis = new Vector(1, 0, 0);
						Vector yAxis = new Vector(0, 1, 0);
						Vector zAxis = new Vector(0, 0, 1);
						double distance = 0;
						if (Math.Abs(xAxis.scalarproduct(normal)) > 0)
						{
							// Solves for the offset t where the line startPoint + t*normal crosses
							// the x = fovMin.x face. The numerator subtracts the x coordinate of
							// the start point.
							distance = (fovMin.x() - startPoint.x()) / normal.scalarproduct(xAxis);
							if (mgr.withinStack(distance))
							{
								intersections.add(new java.lang.Double(distance));
							}
							distance = (fovMax.x() - startPoint.x()) / normal.scalarproduct(xAxis);
							if (mgr.withinStack(distance))
							{
								intersections.add(new java.lang.Double(distance));
							}
						}
						if (Math.Abs(yAxis.scalarproduct(normal)) > 0)
						{
							distance = (fovMin.y() - startPoint.y()) / normal.scalarproduct(yAxis);
							if (mgr.withinStack(distance))
							{
								intersections.add(new java.lang.Double(distance));
							}
							distance = (fovMax.y() - startPoint.y()) / normal.scalarproduct(yAxis);
							if (mgr.withinStack(distance))
							{
								intersections.add(new java.lang.Double(distance));
							}
						}
						if (Math.Abs(zAxis.scalarproduct(normal)) > 0)
						{
							distance = (fovMin.z() - startPoint.z()) / normal.scalarproduct(zAxis);
							if (mgr.withinStack(distance))
							{
								intersections.add(new java.lang.Double(distance));
							}
							distance = (fovMax.z() - startPoint.z()) / normal.scalarproduct(zAxis);
							if (mgr.withinStack(distance))
							{
								intersections.add(new java.lang.Double(distance));
							}
						}
						// A line through a box usually meets its faces exactly twice. Corner or
						// edge hits can add duplicates, and a miss adds none; either case uses the
						// box diagonal as the span instead.
						if (intersections.size() == 2)
						{
							double dmin = ((java.lang.Double) intersections.get(0)).doubleValue(); 
							double dmax = ((java.lang.Double) intersections.get(1)).doubleValue();
							tSpan = Math.Abs(dmin - dmax);
						}
						else
						{
							// Fallback span is the length of the box diagonal. Example: min
							// (0,0,0), max (3,4,0) gives 5.
							Vector span = fovMax.subtract(fovMin);
							tSpan = span.magnitude();
						}
					}
				}
				/// <summary>
				/// determines whether the given point is within the FOV.
				/// </summary>
				private bool  withinStack(double t)
				{
					MPRPlaneMgr mgr = this;
					// Maps a distance t along the normal to a point, then tests it against the
					// box; the bounds are inclusive, so points on a face count as inside.
					Vector position = new Vector( mgr.startPoint.x() + t * mgr.normal.x(), mgr.startPoint.y() + t * mgr.normal.y(), mgr.startPoint.z() + t * mgr.normal.z());
					return mgr.withinStack(position);
				}
				/// <summary>
				/// determines whether the given point is within the FOV.
				/// </summary>
				private bool  withinStack(Vector position)
				{
					bool within = false;
					if ((fovMin.x() <= position.x() && position.x() <= fovMax.x()) && (fovMin.y() <= position.y() && position.y() <= fovMax.y()) && (fovMin.z() <= position.z() && position.z() <= fovMax.z()))
					{
						within = true;
					}
					return within;
				}
				/// <summary>
				/// This function fit movable plane to the edge of FOV if this plane is beyond FOV.
				/// </summary>
				public virtual Vector fitToStack(Vector position)
				{
					Vector ret;
					Vector[] v; 
					double minDistance, maxDistance;
					int ii;
					double td, t;
					// Corners of the axis-aligned field of view; v[0] and v[4] are the min and max
					// corners themselves.
					v = new Vector[8];
					v[0] = fovMin;
					v[1] = new Vector(fovMin.x(), fovMax.y(), fovMin.z());
					v[2] = new Vector(fovMax.x(), fovMin.y(), fovMin.z());
					v[3] = new Vector(fovMax.x(), fovMax.y(), fovMin.z());
					v[4] = fovMax;
					v[5] = new Vector(fovMin.x(), fovMax.y(), fovMax.z());
					v[6] = new Vector(fovMax.x(), fovMin.y(), fovMax.z());
					v[7] = new Vector(fovMin.x(), fovMin.y(), fovMax.z());
					minDistance = double.MaxValue;
					maxDistance = double.MinValue;
					for (ii = 0; ii < 8; ii++)
					{
						// Projects each of the eight box corners onto the normal; the smallest and
						// largest projections bound every plane offset that still cuts the box.
						td = v[ii].subtract(startPoint).scalarproduct(normal);
						minDistance = Math.Min(minDistance, td);
						maxDistance = Math.Max(maxDistance, td);
					}
					// Offset of the requested position along the normal, measured from the start
					// point. Only this distance is clamped, so a clamped result lies on the line
					// through the start point, not near the original position.
					t = position.subtract(startPoint).scalarproduct(normal);
					if (t < minDistance)
					{
						ret = startPoint.add(normal.scale(minDistance));
					}
					else if (t > maxDistance)
					{
						ret = startPoint.add(normal.scale(maxDistance));
					}
					else
					{
						ret = position;
					}
					return ret;
				}
				/// <summary>
				/// Calculate the position of the current base plane.
				/// </summary>
				public virtual Vector calBasePlaneCenter(lornevia.data.model.DataNode currentImage, double t)
				{
					MPRPlaneMgr mgr = this;
					mgr.getStartPoint(currentImage);
					// The offset t is scaled by the normal as stored; a normal that is not unit
					// length changes the real distance moved.
					Vector point = new Vector( mgr.startPoint.x() + t * mgr.normal.x(), mgr.startPoint.y() + t * mgr.normal.y(), mgr.startPoint.z() + t * mgr.normal.z());
					return point;
				}
				/// <summary>
				/// This function move the plane to new point
				/// </summary>
				public virtual void  movePlane(lornevia.data.model.DataNode currentImage, Vector newPoint)
				{
					DataSet ds; 
					
					if (currentImage != null)
					{
						ds = Render3dModel.getBasePlane(currentImage);
						if (ds != null)
						{
							// Writes the new offset into the image's base plane; the normal is
							// left unchanged.
							ds.set(DataAspect.OFFSET, Vector.toArray(newPoint));
						}
					}
				}
			}
		}
	}
}
