using System;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.toolkit.utility;
namespace lornevia.imaging
{
	
	
	/// <summary> ImageCalculator Purpose: Calculate image
	/// properties
	/// </summary>
	public class ImageCalculator
	{
		/// <summary> Attribute tags read by the calculator. </summary>
		private const int TAG_FRAME_NUMBER = 0x2001107C;
		
		private const int TAG_IMAGE_POSITION_PATIENT = 0x00200032;
		
		private const int TAG_PATIENT_ORIENTATION = 0x00200020;
		
		private const int TAG_IMAGE_ORIENTATION_PATIENT = 0x00200037;
		
		private const int TAG_SPACING_BETWEEN_SLICES = 0x00180088;
		
		private const int TAG_SLICE_VECTOR = 0x00540080;
		
		virtual public DataSet Image
		{
			get
			{
				return image;
			}
			
		}
		virtual public Vector[] XyzPosition
		{
			get
			{
				return xyzposition();
			}
			
		}
		virtual public Vector[] PatientPosition
		{
			get
			{
				return patientposition();
			}
			
		}
		virtual public double[] PixelSize
		{
			get
			{
				return pixelsize();
			}
			
		}
		virtual public Vector[] Orientation
		{
			get
			{
				return getOrientation(image);
			}
			
		}
		
		public DataSet image;
	    private static readonly double[] doubles = new double[]{1.0, 1.0};
		
		public ImageCalculator(DataSet image)
		{
			this.image = image;
		}
		
		public virtual void  dispose()
		{
			image = null;
		}
		
		public virtual Vector[] xyzposition()
		{
			return xyzposition(image);
		}
		
		public static Vector[] xyzposition(DataSet image)
		{
			return getXYZPosition(image);
		}
		
		public virtual Vector[] patientposition()
		{
			return getPatientPosition(image);
		}
		
		public virtual double[] pixelsize()
		{
			return pixelsize(image);
		}
		
		
		public static double[] pixelsize(DataSet image)
		{
			// A frame carries no spacing of its own, so the parent image is read instead.
			if (image.contains(TAG_FRAME_NUMBER))
			{
				image = ((lornevia.data.model.DataNode) image).getParent();
			}
			double[] result = ImagingUtility.getPixelSpacing(image, new double[]{1.0, 1.0}); //pixelsize
			// Missing, wrong-length or non-positive spacing falls back to 1.0 by 1.0, which is
			// returned unswapped.
			if (result == null || result.Length != 2 || result[0] <= 0.0 || result[1] <= 0.0)
			{
				result = new double[]{1.0, 1.0};
				return result;
			}
			// Pixel spacing stored as: row spacing, col spacing
			// We want col spacing, row spacing
			double temp = result[0];
			result[0] = result[1];
			result[1] = temp;
			return result;
		}
		
		private static Vector[] getXYZPosition(DataSet image)
		{
			// patient position with the origin scaled to pixels
			Vector[] result = getPatientPosition(image);
			// Only the origin is divided, by the column spacing; the direction vectors stay unit
			// length.
			result[0] = result[0].divide(pixelsize(image)[0]);
			return result;
		}
		
		public static Vector[] getPatientPosition(DataSet image)
		{
			Vector[] orientationvectors = getOrientation(image);
			
			// Slicedirection
			Vector orientationvectorcross = orientationvectors[0].vectorproduct(orientationvectors[1]);
			
			// Origin - in patient coordinates (mm)
			Vector origin = getImageOrigin(image, orientationvectorcross);
			
			// make a three element array
			return new Vector[]{origin, orientationvectors[0], orientationvectors[1]};
		}
		
		private static Vector getImageOrigin(DataSet image, Vector dir)
		{
			DataSet walkImage = null;
			if (image.contains(TAG_FRAME_NUMBER))
			{
				walkImage = image;
				image = ((lornevia.data.model.DataNode) image).getParent();
			}
			Vector result = new Vector(Vector.Zero);
			if (image.contains(TAG_IMAGE_POSITION_PATIENT))
			{
				DoubleAttribute attribute = (DoubleAttribute) image.@get(TAG_IMAGE_POSITION_PATIENT);
				if (attribute.size() == 3)
				{
					result.set(attribute.@get(0), attribute.@get(1), attribute.@get(2));
				}
			}
			// For a frame the origin moves along the slice direction: slice position 4 with 0.2
			// spacing adds 0.8 along dir.
			if (walkImage != null)
			{
				// Calculate actual origin, overwriting image origin from File.
				double sliceSpacing = image.getDoubleAt(TAG_SPACING_BETWEEN_SLICES, 0, 1.0);
				int sliceNumber = walkImage.getIntAt(TAG_FRAME_NUMBER, 0);
				// When the slice vector lacks this entry the frame number itself serves as the
				// position.
				int slicePosition = image.getIntAt(TAG_SLICE_VECTOR, sliceNumber, sliceNumber);
				result = result.add(dir.scale(slicePosition * sliceSpacing));
			}
			return result;
		}
		
		public static Vector[] getOrientation(DataSet image)
		{
			// Orientation
			ValidOrientation valid = getValidOrientation(image);
			if (valid.isValid())
			{
				return new Vector[]{valid.row, valid.col};
			}
			// An invalid or absent orientation falls back to the default row and column
			// directions.
			return new Vector[]{Vector.Row, Vector.Column};
		}
		
		/// <summary> Row and column directions of an image. </summary>
		public class ValidOrientation
		{
			public Vector row;
			public Vector col;
			
			virtual public bool isValid()
			{
				// Both vectors must be nonzero and not parallel, as a zero cross product means
				// parallel.
				return !row.isZero() && !col.isZero() && !row.vectorproduct(col).isZero();
			}
			
			public ValidOrientation()
			{
				row = Vector.Zero;
				col = Vector.Zero;
			}
		}
		
		
		public static ValidOrientation getValidOrientation(DataSet image)
		{
			if (image.contains(TAG_FRAME_NUMBER))
			{
				image = ((lornevia.data.model.DataNode) image).getParent();
			}
			ValidOrientation result = new ValidOrientation();
			
			// Get main image orientation
			DoubleAttribute imageorientationattr = (DoubleAttribute) getImageOrientationAttribute(image);
			if (imageorientationattr != null && (!imageorientationattr.isDBNull() && imageorientationattr.size() == 6))
			{
				result.row = new Vector(imageorientationattr.@get(0), imageorientationattr.@get(1), imageorientationattr.@get(2));
				result.col = new Vector(imageorientationattr.@get(3), imageorientationattr.@get(4), imageorientationattr.@get(5));
			}
			else if (image.includes(TAG_PATIENT_ORIENTATION))
			{
				// this is Rodenstock specific
				String row = image.getStringAt(TAG_PATIENT_ORIENTATION, 0, "");
				// Returning early leaves the result invalid, so callers fall back to the defaults.
				if (!validDirectionString(row))
				{
					return result;
				}
				result.row = orientationStringToVector(row);
				
				String col = image.getStringAt(TAG_PATIENT_ORIENTATION, 1, "");
				if (!validDirectionString(col))
				{
					return result;
				}
				result.col = orientationStringToVector(col);
			}
			// mutually orthonormalize row and column
			if (result.isValid())
			{
				// Only done once both directions are valid, since orthonormalizing against a zero
				// or parallel vector is undefined.
				result.row.orthonormalize(result.col);
			}
			return result;
		}

        /// <summary> accepts a string describing the order of directions
        /// along the row (first character), column (second character), and
        /// slice (third character) axis of the image, using the characters
        /// (R,L), (H,F), and (A,P). A unit vector is returned with an
        /// appropriate orientation according to the ordering of characters in
        /// the input string; earlier characters weigh slightly more. Characters
        /// outside this set are ignored.
        /// </summary>
		private static Vector orientationStringToVector(String direction)
		{
			Vector result = new Vector(Vector.Zero);
			char[] chars = direction.ToCharArray();
			// Each later character gets 0.001 less: "LH" gives (1, 0, 0.999) before scaling to
			// unit length.
			double value = 1.0;
			double gradient = 0.001;
			
			// index given to maintain weightings
			for (int i = 0; i < chars.Length; i++)
			{
				if (chars[i] == 'L')
				{
					result.set(0, value);
				}
				else if (chars[i] == 'P')
				{
					result.set(1, value);
				}
				else if (chars[i] == 'H')
				{
					result.set(2, value);
				}
				else if (chars[i] == 'R')
				{
					result.set(0, -value);
				}
				else if (chars[i] == 'A')
				{
					result.set(1, -value);
				}
				else if (chars[i] == 'F')
				{
					result.set(2, -value);
				}
				value -= gradient;
			}
			return result.unit();
		}
		
		private static bool validDirectionString(String orientation)
		{
			int length = orientation.Length;
			
			// must be one, two or three characters
			if (length < 1 || length > 3)
			{
				return false;
			}
			
			// allowable characters
			char[] allowablechars = new char[]{'A', 'R', 'H', 'P', 'L', 'F'};
			
			// character occurs in allowed character set?
			int index;
			for (int i = 0; i < length; i++)
			{
				index = - 1;
				for (int j = 0; j < allowablechars.Length; j++)
				{
					if (orientation[i] == allowablechars[j])
					{
						index = j;
						break;
					}
				}
				if (index < 0)
				{
					// not an allowable character
					return false;
				}
				else
				{
					// calculate the opposite axis to the one above
					int oppindex = index + 3;
					if (oppindex >= allowablechars.Length)
					{
						oppindex -= allowablechars.Length;
					}
					
					//loop through the string comparing characters to the oppindex above.
					for (int j = 0; j < length; j++)
					{
						// A string naming both ends of one axis, such as "RL", is rejected.
						if (orientation[j] == allowablechars[oppindex])
						{
							return false;
						}
					}
				}
			}
			return true;
		}
		
		private static DataAttribute getImageOrientationAttribute(DataSet image)
		{
			DataSet found;
			if (image.includes(TAG_IMAGE_ORIENTATION_PATIENT))
				return image.@get(TAG_IMAGE_ORIENTATION_PATIENT);
			// Patient orientation on this set takes precedence over searching children for an
			// image orientation.
			if (image.includes(TAG_PATIENT_ORIENTATION))
				return null;
			found = (DataSet) image.traverse(new OrientationFinder(), null, null);
			if (found == null)
				return null;
			return found.@get(TAG_IMAGE_ORIENTATION_PATIENT);
		}
		
		public class OrientationFinder:DataEntity.TraverseHandler
		{
			public virtual System.Object handle(DataEntity entity, System.Object relay, java.util.List path)
			{
				if (!(entity is DataSet))
					return null;
				
				DataSet found = (DataSet) entity;
				// Frames are skipped, so only a non-frame set with its own image orientation is
				// returned.
				return (found.localName().Equals(Dicom.Frame) || !found.includes(TAG_IMAGE_ORIENTATION_PATIENT)) ? null : found;
			}
		}
	}
}
