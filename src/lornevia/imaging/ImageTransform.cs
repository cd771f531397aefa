using System;
using lornevia.data.model;
using lornevia.toolkit.utility;
namespace lornevia.imaging
{

	using DataSet = lornevia.data.model.DataSet;
	using DataSentry = lornevia.data.model.DataSentry;
	using Matrix = lornevia.toolkit.utility.Matrix;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	using Vector = lornevia.toolkit.utility.Vector;
	
	/// <summary> Common image related mathematical calculations. Provides computation methods for world
	/// coordinates<-> image space coordinates. Allows to set and get patient/image orientation
	/// and position <p>
	/// overview </p><p>
	/// image to patient only(no point) = image space (pixel is the unit) to world space when takes into account direction cosines.
	/// for this point to take place in this process, a second point is needed: the origin of the image in the patient coordinate system
	/// </p>
	/// </summary>
	sealed public class ImageTransform
	{
		
		/// <returns> matrix to convert from image space to world space
		/// </returns>
		public Matrix imageToPatientMatrix()
		{
			return mImageToPatient;
		}
		
		/// <param name="image">the image to compute the transform for
		/// </param>
		/// <returns> matrix to convert the image space to patient space
		/// </returns>
		public static Matrix imageToPatientMatrix(DataSet image)
		{
			// The transpose is used as the inverse. That holds only while the row and column
			// cosines are orthonormal.
			return patientToImageMatrix(image).transpose();
		}
		
		/// <returns> matrix to convert world space to image space
		/// </returns>
		public Matrix patientToImageMatrix()
		{
			return mPatientToImage;
		}
		
		/// <param name="image">the image to compute the transform for
		/// </param>
		/// <returns> matrix to convert world space to image space
		/// </returns>
		public static Matrix patientToImageMatrix(DataSet image)
		{
			// Elements 0, 1 and 2 of patientposition are used as origin, row and column
			// respectively. This and occurred rely on that order.
			ImageCalculator calculator = new ImageCalculator(image);
			Vector[] vectors = calculator.patientposition();
			// The matrix is built from the row and column directions. Each static call builds a
			// new calculator, so the static overloads recompute everything on each use.
			return new Matrix(vectors[1], vectors[2]);
		}
		
		/// <returns> normal direction of the image
		/// </returns>
		public Vector imageNormal()
		{
			return mNormal;
		}
		
		
		/// <returns> image row direction
		/// </returns>
		public Vector imageRow()
		{
			return mImageRow;
		}
		
		
		/// <returns> image column direction
		/// </returns>
		public Vector imageColumn()
		{
			return imageCol;
		}
		
		
		
		/// <returns> image space origin point
		/// </returns>
		public Vector imageOrigin()
		{
			return mOriginOffset;
		}
		
		/// <returns> pixel size in mm, x and y are pixelsizes for the two dimensions
		/// </returns>
		public double[] imagePixelSize()
		{
			return mPixelSize;
		}

		/// <param name="image">the image to compute the transform for
		/// </param>
		/// <returns> image origin point in word space
		/// </returns>
		public static Vector imageOrigin(DataSet image)
		{
			ImageCalculator calculator = new ImageCalculator(image);
			Vector[] vectors = calculator.patientposition();
			return vectors[0];
		}
		
		/// <param name="image">the image to compute the transform for
		/// </param>
		/// <returns> pixel size calculation for image
		/// </returns>
		public static double[] imagePixelSize(DataSet image)
		{
			ImageCalculator c = new ImageCalculator(image);
			return c.pixelsize();
		}
		
		/// <param name="point">the mociton vector (point or a vector)
		/// </param>
		/// <param name="isPoint">true if point is a point, false if it's a vector
		/// </param>
		/// <returns> point mapping world space(mm) -> image space (normalized)
		/// </returns>
		public Vector patientToImage(Vector point, bool isPoint)
		{
			return patientToImage(point, isPoint, mOriginOffset, mPatientToImage, mPixelSize);
		}
		
		/// <param name="image">the image to compute the transform for
		/// </param>
		/// <param name="point">point the mociton vector (point or a vector)
		/// </param>
		/// <param name="isPoint">true if point is a point, false if it's a vector
		/// </param>
		/// <returns> point mapping world space(mm) -> image space (normalized)
		/// </returns>
		public static Vector patientToImage(DataSet image, Vector point, bool isPoint)
		{
			// Each static helper constructs its own ImageCalculator, so this reads the dataset
			// three times per call.
			return patientToImage(point, isPoint, imageOrigin(image), patientToImageMatrix(image), imagePixelSize(image));
		}
		
		/// <summary>
		/// For points, the origin is subtracted first, so only positions are translated; direction
		/// vectors skip it. The rotated result is then divided by pixel spacing. For example, with
		/// spacing {0.5, 0.8}, a rotated offset of (10, 8, 2) mm becomes (20, 10, 4) pixels. The
		/// third axis uses the first spacing value.
		/// </summary>
		private static Vector patientToImage(Vector point, bool isPoint, Vector imageOrigin, Matrix patientToImageMatrix, double[] imagePixelSize)
		{
			Vector point2 = new Vector(point);
			if (isPoint)
			{
				point2 = point2.subtract(imageOrigin);
			}
			point2 = Vector.multiply(patientToImageMatrix, point2);
			point2.set(point2.x() / imagePixelSize[0], point2.y() / imagePixelSize[1], point2.z() / imagePixelSize[0]);
			return point2;
		}

		public Vector imageToPatient(Vector point, bool isPoint)
		{
			return imageToPatient(point, isPoint, mOriginOffset, mImageToPatient, mPixelSize);
		}

		public static Vector imageToPatient(DataSet image, Vector point, bool isPoint)
		{
			return imageToPatient(point, isPoint, imageOrigin(image), imageToPatientMatrix(image), imagePixelSize(image));
		}

		/// <summary>
		/// This is the reverse of patientToImage, applied in the opposite order: scale by spacing,
		/// rotate, then add the origin for points only. With spacing {0.5, 0.8}, pixel (20, 10, 4)
		/// becomes (10, 8, 2) mm before rotation.
		/// </summary>
		private static Vector imageToPatient(Vector point, bool isPoint, Vector imageOrigin, Matrix imageToPatientMatrix, double[] imagePixelSize)
		{
			Vector point2 = new Vector(point.x() * imagePixelSize[0], point.y() * imagePixelSize[1], point.z() * imagePixelSize[0]);
			point2 = Vector.multiply(imageToPatientMatrix, point2);
			if (isPoint)
			{
				point2 = point2.add(imageOrigin);
			}
			return point2;
		}

		/// <param name="point">the mociton vector (point or a vector)
		/// </param>
		/// <param name="isPoint">true if point is a point, false if it's a vector
		/// </param>
		/// <returns> point mapping world space(mm) -> xyz space (smallest dimension is the unit)
		/// </returns>
		public Vector xyzToPatient(Vector point, bool isPoint)
		{
			// Only points are scaled. Vectors pass through unchanged, unlike the image-space
			// conversions, which scale both. The first spacing value is the unit for all three
			// axes: with spacing 0.5, (4, 6, 2) becomes (2, 3, 1) mm.
			Vector temp = new Vector(point);
			if (isPoint)
			{
				temp = temp.scale(mPixelSize[0]);
			}
			return temp;
		}

		/// <param name="point">the mociton vector (point or a vector)
		/// </param>
		/// <param name="isPoint">true if point is a point, false if it's a vector
		/// </param>
		/// <returns> point mapping world space(mm) -> xyz space (smallest dimension is the unit)
		/// </returns>
		public Vector patientToXYZ(Vector point, bool isPoint)
		{
			// This is the inverse of xyzToPatient. Points are divided by the first spacing value,
			// and vectors are returned unchanged. A zero spacing gives infinities rather than an
			// exception.
			Vector temp = new Vector(point);
			if (isPoint)
			{
				temp = temp.divide(mPixelSize[0]);
			}
			return temp;
		}

		/// <summary> the distance mapping world space(mm)-> xyz space  (smallest dimension is the unit)
		/// 
		/// </summary>
		/// <param name="distance">to be tranformed
		/// </param>
		/// <returns> transformed distance
		/// </returns>
		public double xyzToPatient(double distance)
		{
			// The first spacing value is the unit: 10 units at 0.5 mm spacing is 5 mm.
			return distance * mPixelSize[0];
		}

		/// <summary> the distance mapping world space(mm)-> xyz space  (smallest dimension is the unit)
		/// 
		/// </summary>
		/// <param name="distance">to be transformed
		/// </param>
		/// <returns> transformed distance
		/// </returns>
		public double patientToXYZ(double distance)
		{
			// This is the inverse of the distance scaling above: 5 mm at 0.5 mm spacing is 10
			// units.
			return distance / mPixelSize[0];
		}
		/// <summary> Detaches tranform from current dataset</summary>
		private void  reset()
		{
			// These identity defaults make every conversion pass through unchanged when no image
			// is attached, with unit spacing, a zero origin and a +z normal.
			mImageToPatient = Matrix.identity();
			mPatientToImage = Matrix.identity();
			mOriginOffset = new Vector(0.0, 0.0, 0.0);
			mNormal = new Vector(0.0, 0.0, 1.0);
			mImageRow = new Vector(1.0, 0.0, 0.0);
		    imageCol = new Vector(0.0, 1.0, 0.0);
            mPixelSize = new double[]{ 1.0,1.0 };
		}
		
		public ImageTransform()
		{
			// The listener must exist before reset and registration, because setImage invokes it
			// directly.
			imageSink = new ImageSinkListener(this);
			reset();
			hSource.addListener(imageSink);
		}

		/// <param name="image">image
		/// </param>
		public ImageTransform(DataSet image):this()
		{
			setImage(image);
		}

		/// <param name="image">image
		/// </param>
		public void  setImage(DataSet image)
		{
			// Setting the same dataset again is a no-op, so the geometry is not recomputed.
			if (hSource.getDataSet() == image)
				return;
			hSource.setDataSet(image);
			if (image != null)
			{
				// The listener is run by hand, so the geometry is filled in right away instead of
				// waiting for a state change on the sentry.
				imageSink.occurred(hSource, null);
			}
			else
			{
				// A null image restores the identity defaults, so the old geometry is not kept.
				reset();
			}
		}
		
		
		/// <returns> image
		/// </returns>
		public DataSet image()
		{
			return hSource.getDataSet();
		}
		private readonly DataSentry hSource = new DataSentry();
		
		private Matrix mImageToPatient;
		private Matrix mPatientToImage;
		private Vector mOriginOffset;
		private Vector mNormal;
		private Vector mImageRow;
		private Vector imageCol;
        private double[] mPixelSize;
        // the smallest one will be the measure for xyz cube
		
		private readonly StateChangeListener imageSink;
		/// <summary>
		/// Recomputes every cached field from the sentry's current dataset whenever that dataset
		/// changes state.
		/// </summary>
		public class ImageSinkListener:StateChangeListener
		{
			public ImageSinkListener(ImageTransform enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private void  InitBlock(ImageTransform enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private ImageTransform enclosingInstance;
			virtual public void  occurred(System.Object source, StateChangeEvent e)
			{
				ImageCalculator c = new ImageCalculator(enclosingInstance.hSource.getDataSet());
				Vector[] position = c.patientposition();
				// Copies are taken, so later changes to the calculator's vectors do not alter the
				// cached geometry.
				enclosingInstance.mOriginOffset = new Vector(position[0]);
				enclosingInstance.mImageRow = new Vector(position[1]);
				enclosingInstance.imageCol = new Vector(position[2]);
				// The normal is the cross product of row and column, so its sign follows their
				// order.
				enclosingInstance.mNormal = enclosingInstance.mImageRow.vectorproduct(enclosingInstance.imageCol);
				enclosingInstance.mPatientToImage = new Matrix(enclosingInstance.mImageRow, enclosingInstance.imageCol);
				// The inverse is again taken as the transpose, which assumes orthonormal cosines.
				enclosingInstance.mImageToPatient = enclosingInstance.mPatientToImage.transpose();
				enclosingInstance.mPixelSize = c.pixelsize();
			}
		}
	}
}
