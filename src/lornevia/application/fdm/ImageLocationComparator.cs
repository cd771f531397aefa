/*
 * Orders images by their position along the slice normal. If positions are equal, it orders by
 * instance number and then by SOP instance UID string.
 */
using System;

using com.ms.vjsharp.lang;
using java.util;

using Vector3D = Lornevia.Segmentation.Framework.Vector3D;

namespace lornevia.application.fdm
{
	public class ImageLocationComparator : Comparator
	{
		public virtual int compare(object o1, object o2)
		{
			Image image1 = (Image)o1;
			Image image2 = (Image)o2;
			double location1 = this.location(image1);
			double location2 = this.location(image2);
			if (location1 < location2)
				return -1;
			else if (location1 > location2)
				return 1;
			else if (image1.getInstanceNumber() < image2.getInstanceNumber())
				return -1;
			else if (image1.getInstanceNumber() > image2.getInstanceNumber())
				return 1;
			else
				return StringImpl.compareTo(image1.getSopInstanceUid(), image2.getSopInstanceUid());
		}


		/// <summary>
		/// Crossing the row and column directions gives the slice normal. Orientation (1,0,0,0,1,0)
		/// gives (0,0,1), so position (-100,-100,42.5) yields 42.5.
		/// </summary>
		private double location(Image image)
		{
			double[] pos = image.getImagePosition();
			Vector3D origin = new Vector3D(pos[0], pos[1], pos[2]);
			double[] orient = image.getImageOrientation();
			Vector3D xAxis = new Vector3D(orient[0], orient[1], orient[2]);
			Vector3D yAxis = new Vector3D(orient[3], orient[4], orient[5]);
			Vector3D ki = Vector3D.Cross(xAxis, yAxis);
			// Normalizing makes the dot product a distance along the normal, unaffected by the
			// length of the direction vectors.
			ki.Normalize();
			return Vector3D.Dot(ki, origin);
		}

		new public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}
