/*
 * Drags the base plane of a 3D render with the mouse, either pushing it through the volume,
 * panning it, or turning it, depending on the mode. action runs a #start, #continue, #stop cycle.
 * #start caches the active image and its base plane, each #continue passes the current and
 * previous cell points to the mode's handler, and #stop clears the cache. lastPoint is updated
 * after every event, so each step uses only the movement since the previous event. solicit decides
 * whether a requested mode is offered for the current image.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.util;
using lornevia.core;
using lornevia.application.core.interfaces;
using lornevia.application.data.utilities;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.application.imaging.utilities;
using lornevia.application.core.utilities;
using java.awt;
using java.awt.geom;
using java.io;
using java.lang;
using java.lang.reflect;
using java.util;

namespace lornevia.application.imaging.interactors 
{
	public class VolumeNavigator : KernelInteractor
	{
		/// <summary>
		/// Static field that each instance's constructor overwrites.
		/// </summary>
		private static lornevia.application.core.interfaces.Logger logger;
		private const string VOLUME_ONLY = "volumeOnly";
		/// <summary>
		/// Attribute tag read from a mode's configuration to get its volume-only flag.
		/// </summary>
		private const int volumeOnly = 1074221977;
		private const string MOVE_THROUGH = "moveThrough";
		private const string MOVE_AROUND = "moveAround";
		private const string TURN = "turn";
		private DataSet activeImage;
		private DataSet basePlane;
		private Point lastPoint;

		public VolumeNavigator()
		{
			// @field
			// @type: java.awt.Point
			lastPoint = new Point(0, 0);
			logger = Log.getLogger(this);
		}

		[JavaFlags(4)]
		public override string solicit(string[] candidates)
		{
			string result = null;
			if (image() == null)
			{
				return result;
			}
			if (candidates.Length > 0)
			{
				DataSet dataSet = (DataSet)getModel().select(".//interactor:Mode[config:name='" + candidates[0] + "']")[0];
				// A missing flag reads as "", which is not "n", so a configured mode is
				// volume-only unless it says otherwise.
				if (dataSet != null && !StringImpl.equalsIgnoreCase(dataSet.getStringAt(volumeOnly, 0, ""), "n"))
				{
					DataSet dataSet2 = (DataSet)Repository.selectFirst(image(), ".//volume:Render3D");
					if (dataSet2 != null)
					{
						string stringAt = dataSet2.getStringAt(537350473, 0, "");
						if (StringImpl.equalsIgnoreCase(stringAt, "VOLUME"))
						{
							result = candidates[0];
						}
					}
					return result;
				}
			}
			result = candidates[0];
			return result;
		}

		[JavaFlags(4)]
		public override bool action(string strMode, string strPhase)
		{
			// Events that are not mouse events leave the point at (0,0).
			Point point = new Point();
			lornevia.imaging.viewer.events.Event @event = this.getEvent();
			if (@event is MouseEvent)
			{
				MouseEvent mouseEvent = (MouseEvent)@event;
				point.x = mouseEvent.getCellX();
				point.y = mouseEvent.getCellY();
			}
			if (StringImpl.equalsIgnoreCase(strPhase, "#start"))
			{
				activeImage = image();
				if (activeImage == null)
				{
					return false;
				}
				basePlane = Render3dModel.getBasePlane(activeImage);
			}
			else if (StringImpl.equalsIgnoreCase(strPhase, "#continue"))
			{
				if (StringImpl.equalsIgnoreCase(strMode, "moveThrough"))
				{
					moveThrough(point, lastPoint);
				}
				else if (StringImpl.equalsIgnoreCase(strMode, "moveAround"))
				{
					moveAround(point, lastPoint);
				}
				else if (StringImpl.equalsIgnoreCase(strMode, "turn"))
				{
					turn(point, lastPoint);
				}
			}
			else if (StringImpl.equalsIgnoreCase(strPhase, "#stop"))
			{
				activeImage = null;
				basePlane = null;
			}
			// Set in every phase, including #start, so the first #continue delta is measured from
			// the press point.
			lastPoint.x = point.x;
			lastPoint.y = point.y;
			return false;
		}

		/// <summary>
		/// Moves the vector under 537350422 along the normalized vector under 537350423 by the
		/// vertical drag. For example, last y 100 and current y 95 give +5, so dragging upward
		/// moves it forward.
		/// </summary>
		public virtual void moveThrough(Point currentPoint, Point lastPoint)
		{
			if (basePlane == null)
			{
			}
			else
			{
				lornevia.toolkit.utility.Vector vector = new lornevia.toolkit.utility.Vector((double[])basePlane.@get(537350422).toArray());
				lornevia.toolkit.utility.Vector vector2 = new lornevia.toolkit.utility.Vector((double[])basePlane.@get(537350423).toArray());
				vector2.normalize();
				double num = lastPoint.y - currentPoint.y;
				vector = vector.add(vector2.scale(num));
				basePlane.@set(537350422, lornevia.toolkit.utility.Vector.toArray(vector));
			}
		}

		/// <summary>
		/// Converts both cell points to image coordinates and takes last minus current, so the
		/// plane shifts against the drag. The image-space delta is mapped to patient space and
		/// added to the vector under 537350422.
		/// </summary>
		public virtual void moveAround(Point currentPoint, Point lastPoint)
		{
			if (basePlane == null)
			{
			}
			else
			{
				lornevia.imaging.viewer.Viewer.Cell cell = getEvent().cell();
				Point2D point2D = cell.cellToImage(currentPoint);
				Point2D point2D2 = cell.cellToImage(lastPoint);
				lornevia.toolkit.utility.Vector vector = new lornevia.toolkit.utility.Vector(point2D2.getX() - point2D.getX(), point2D2.getY() - point2D.getY(), 0d);
				lornevia.toolkit.utility.Vector vector2 = lornevia.imaging.ImageTransform.imageToPatient(activeImage, vector, false);
				lornevia.toolkit.utility.Vector vector3 = new lornevia.toolkit.utility.Vector((double[])basePlane.@get(537350422).toArray());
				vector3 = lornevia.toolkit.utility.Vector.add(vector3, vector2);
				basePlane.@set(537350422, lornevia.toolkit.utility.Vector.toArray(vector3));
			}
		}

		/// <summary>
		/// Turns the plane by rotating the vector under 537350423 about the vector under 537350424
		/// by the horizontal amount, then about their cross product by the vertical amount. Deltas
		/// are negated, mirrored in x when the flip flag is set, and rotated to match the display
		/// rotation. Rotations other than 90, 180 and 270 are left unchanged. For example, dx 10,
		/// dy 0 at 90 gives -10 and 0, then 0 and 10, which scale to 0 and 3.
		/// </summary>
		public virtual void turn(Point currentPoint, Point lastPoint)
		{
			if (basePlane == null)
			{
			}
			else
			{
				bool flag = false;
				int num = 0;
				object[] transformations = this.getTransformations();
				flag = ((Boolean)transformations[0]).booleanValue();
				num = ((Integer)transformations[1]).intValue();
				double num2 = -(currentPoint.x - lastPoint.x);
				double num3 = -(currentPoint.y - lastPoint.y);
				if (flag)
				{
					num2 = -num2;
				}
				int num4 = num;
				if (num4 != 90)
				{
					if (num4 != 180)
					{
						if (num4 == 270)
						{
							double num5 = num2;
							num2 = -num3;
							num3 = num5;
						}
					}
					else
					{
						num2 = -num2;
						num3 = -num3;
					}
				}
				else
				{
					double num5 = num2;
					num2 = num3;
					num3 = -num5;
				}
				num2 *= 0.3;
				num3 *= 0.3;
				lornevia.toolkit.utility.Vector vector = new lornevia.toolkit.utility.Vector((double[])basePlane.@get(537350424).toArray());
				lornevia.toolkit.utility.Vector vector2 = new lornevia.toolkit.utility.Vector((double[])basePlane.@get(537350423).toArray());
				vector.normalize();
				vector2.normalize();
				lornevia.toolkit.utility.Matrix matrix = new lornevia.toolkit.utility.Matrix(vector, num2);
				vector2 = lornevia.toolkit.utility.Vector.multiply(matrix, vector2);
				lornevia.toolkit.utility.Vector vector3 = vector.vectorproduct(vector2);
				matrix = new lornevia.toolkit.utility.Matrix(vector3, -num3);
				vector2 = lornevia.toolkit.utility.Vector.multiply(matrix, vector2);
				// The vector under 537350424 is rebuilt as a cross product so that it stays
				// perpendicular to the turned vector.
				vector = vector2.vectorproduct(vector3);
				vector2.normalize();
				vector.normalize();
				// Wraps both writes between beginUpdate and endUpdate so the two vectors are set
				// together.
				basePlane.beginUpdate();
				basePlane.@set(537350423, lornevia.toolkit.utility.Vector.toArray(vector2));
				basePlane.@set(537350424, lornevia.toolkit.utility.Vector.toArray(vector));
				basePlane.endUpdate();
			}
		}

		/// <summary>
		/// Returns a two-element array: a Boolean flip flag and an Integer rotation count. If the
		/// sequence is absent the values are false and 0. The flag is true only for "Y", compared
		/// after upper-casing.
		/// </summary>
		private object[] getTransformations()
		{
			int num = 2;
			if (num >= 0)
			{
			}
			else
			{
				throw new NegativeArraySizeException();
			}
			object[] array = new object[num];
			bool flag = false;
			int rotations = 0;
			DataSet dataSet = presentation();
			DataSet dataSetAt = dataSet.getDataSetAt(536940650, 0, null);
			if (dataSetAt != null)
			{
				string stringAt = dataSetAt.getStringAt(7340097, 0, "N");
				flag = StringImpl.equals(StringImpl.toUpperCase(stringAt), (object)"Y");
				rotations = dataSetAt.getIntAt(7340098, 0, 0);
			}
			array[0] = new Boolean(flag);
			array[1] = new Integer(rotations);
			return array;
		}

		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}
