/*
 * Holds one two-dimensional image: its size, slice thickness, pixel spacing, position and
 * orientation, identifiers, optional contours and its pixel values as floats. Pixel values either
 * arrive with the constructor in one of several numeric array types, converted element by element
 * to float, or are pulled on demand from a PixelDataProvider. Every public constructor chains to
 * the private one, which checks and copies the geometry arrays before the pixel data and contours
 * are set. Contours are checked against the image bounds whenever they are set.
 */
using com.ms.vjsharp.lang;
using java.lang;
using Lornevia.Segmentation.Framework;

namespace lornevia.application.fdm
{
	public class Image
	{
		virtual public int getRows()
		{
			return this.m_rows;
		}

		virtual public int getColumns()
		{
			return this.m_columns;
		}

		virtual public double getSliceThickness()
		{
			return this.m_sliceThickness;
		}

		virtual public double[] getPixelSpacing()
		{
			// Returns a copy, so a caller changing the array does not change this image's spacing;
			// position and orientation are returned the same way.
			return (double[])this.m_pixelSpacing.Clone();
		}

		virtual public double[] getImagePosition()
		{
			return (double[])this.m_imagePosition.Clone();
		}

		virtual public double[] getImageOrientation()
		{
			return (double[])this.m_imageOrientation.Clone();
		}

		/// <summary>
		/// Returns the stored array itself, not a copy, so writes by the caller change the image's
		/// pixel values. With nothing stored, a new rows*columns array (262144 floats for 512x512)
		/// is filled by the provider. It is kept only when the keep flag is set; otherwise each
		/// call fills a fresh array.
		/// </summary>
		virtual public float[] getPixelData()
		{
			if (this.m_pixelData != null)
				return this.m_pixelData;
			else
			{
				float[] data = new float[this.m_rows * this.m_columns];
				this.m_provider.setPixelData(data);
				if (this.m_keepPixelData)
					this.m_pixelData = data;
				return data;
			}
		}

		/// <summary>
		/// Stores a copy of the given array, so later changes to the caller's array do not reach
		/// the image.
		/// </summary>
		virtual public void setPixelData(float[] pixelData)
		{
			this.m_pixelData = new float[pixelData.Length];
			for (int i = 0; i < pixelData.Length; ++i)
				m_pixelData[i] = pixelData[i];
		}

		virtual public int getInstanceNumber()
		{
			return this.m_instanceNumber;
		}

		virtual public string getSopInstanceUid()
		{
			return this.m_sopInstanceUid;
		}

		/// <summary>
		/// Null leaves any earlier contour array in place and only clears the included flag. A
		/// non-null array sets the flag from its own contours alone.
		/// </summary>
		virtual public void setContours(Contour[] contours)
		{
			if (contours == null)
				this.m_hasIncludedContours = false;
			else
			{
				this.m_contours = (Contour[])contours.Clone();
				// Cleared before the loop so the flag reflects only this array: it ends true if
				// any contour in it is marked include.
				this.m_hasIncludedContours = false;
				for (int i = 0; i < contours.Length; ++i)
				{
					// Each contour must lie within the image bounds, or IllegalArgumentException
					// is thrown.
					if (!contourInsideImage(contours[i]))
						throw new IllegalArgumentException("Contour is not fully inside the image");
					if (contours[i].getInclude())
						this.m_hasIncludedContours = true;
				}
			}
		}

		virtual public Contour[] getContours()
		{
			return (Contour[])this.m_contours.Clone();
		}

		virtual public bool hasIncludedContours()
		{
			return this.m_hasIncludedContours;
		}

		/// <summary>
		/// Turning keeping off drops the stored pixel array, so later reads must come from the
		/// provider; that is why a provider is required first. Turning it on only affects data
		/// fetched afterwards.
		/// </summary>
		virtual public void setKeepPixelData(bool keep)
		{
			if (!keep)
			{
				if (this.m_provider == null)
					throw new IllegalStateException("A PixelDataProvider hasn't been provided");
				else
					this.m_pixelData = null;
			}
			this.m_keepPixelData = keep;
		}

		/// <summary>
		/// Coordinates are interleaved x,y pairs; x must be in [0, columns) and y in [0, rows).
		/// With 256 columns, x = 255.5 passes and x = 256 fails.
		/// </summary>
		private bool contourInsideImage(Contour contour)
		{
			float[] coords = contour.getCoords();
			for (int i = 0; i < coords.Length / 2; ++i)
			{
				float x = coords[2 * i];
				float y = coords[2 * i + 1];
				if (x < 0 || x >= this.m_columns || y < 0 || y >= this.m_rows)
					return false;
			}
			return true;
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

		private int m_rows;

		private int m_columns;

		private double m_sliceThickness;

		private double[] m_pixelSpacing;

		private double[] m_imagePosition;

		private double[] m_imageOrientation;

		/// <summary>
		/// Null means pixel values are fetched from the provider when read.
		/// </summary>
		private float[] m_pixelData;

		private int m_instanceNumber;

		private string m_sopInstanceUid;

		/// <summary>
		/// Stays null when contours are null in every call that sets them.
		/// </summary>
		private Contour[] m_contours;

		/// <summary>
		/// True when the last non-null contour array had at least one contour marked include.
		/// </summary>
		private bool m_hasIncludedContours;

		/// <summary>
		/// Set only by the provider constructors; the array constructors leave it null.
		/// </summary>
		private PixelDataProvider m_provider;

		/// <summary>
		/// Whether pixel data fetched from the provider is stored after the first read; set true by
		/// the private constructor.
		/// </summary>
		private bool m_keepPixelData;

		/// <summary>
		/// Starts with no pixel values, so the first getPixelData call fills them from the
		/// provider.
		/// </summary>
		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, PixelDataProvider provider, Contour[] contours) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation)
		{
			this.m_pixelData = null;
			this.m_provider = provider;
			this.setContours(contours);
		}

		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, PixelDataProvider provider) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation)
		{
			this.m_pixelData = null;
			this.m_provider = provider;
		}

		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, short[] pixelData, Contour[] contours) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation)
		{
			// The array must hold exactly rows*columns values, one per pixel; a 512x512 image
			// needs 262144.
			if (pixelData == null || pixelData.Length != rows * columns)
				throw new IllegalArgumentException("Invalid pixel data");
			this.m_pixelData = new float[pixelData.Length];
			for (int i = 0; i < pixelData.Length; ++i)
				this.m_pixelData[i] = (float)pixelData[i];
			this.setContours(contours);
		}

		/// <summary>
		/// Same as the constructor above, with no contours.
		/// </summary>
		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, short[] pixelData) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation, pixelData, null)
		{
		}

		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, ushort[] pixelData, Contour[] contours) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation)
		{
			if (pixelData == null || pixelData.Length != rows * columns)
				throw new IllegalArgumentException("Invalid pixel data");
			// Unsigned values keep their full range; 65535 becomes 65535.0.
			this.m_pixelData = new float[pixelData.Length];
			for (int i = 0; i < pixelData.Length; ++i)
				this.m_pixelData[i] = (float)pixelData[i];
			this.setContours(contours);
		}

		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, ushort[] pixelData) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation, pixelData, null)
		{
		}

		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, byte[] pixelData, Contour[] contours) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation)
		{
			if (pixelData == null || pixelData.Length != rows * columns)
				throw new IllegalArgumentException("Invalid pixel data");
			// Byte values run from 0 to 255, so 255 becomes 255.0.
			this.m_pixelData = new float[pixelData.Length];
			for (int i = 0; i < pixelData.Length; ++i)
				this.m_pixelData[i] = (float)pixelData[i];
			this.setContours(contours);
		}

		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, byte[] pixelData) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation, pixelData, null)
		{
		}

		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, sbyte[] pixelData, Contour[] contours) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation)
		{
			if (pixelData == null || pixelData.Length != rows * columns)
				throw new IllegalArgumentException("Invalid pixel data");
			// Signed bytes keep their sign, so -1 becomes -1.0 rather than 255.0.
			this.m_pixelData = new float[pixelData.Length];
			for (int i = 0; i < pixelData.Length; ++i)
				this.m_pixelData[i] = (float)pixelData[i];
			this.setContours(contours);
		}

		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, sbyte[] pixelData) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation, pixelData, null)
		{
		}

		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, int[] pixelData, Contour[] contours) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation)
		{
			if (pixelData == null || pixelData.Length != rows * columns)
				throw new IllegalArgumentException("Invalid pixel data");
			// Ints above 2^24 in size may not be exact as float; 16777217 becomes 16777216.0.
			this.m_pixelData = new float[pixelData.Length];
			for (int i = 0; i < pixelData.Length; ++i)
				this.m_pixelData[i] = (float)pixelData[i];
			this.setContours(contours);
		}

		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, int[] pixelData) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation, pixelData, null)
		{
		}

		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, float[] pixelData, Contour[] contours) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation)
		{
			if (pixelData == null || pixelData.Length != rows * columns)
				throw new IllegalArgumentException("Invalid pixel data");
			this.m_pixelData = new float[pixelData.Length];
			// The float array is copied, so the caller's array stays separate from the image.
			for (int i = 0; i < pixelData.Length; ++i)
				this.m_pixelData[i] = pixelData[i];
			this.setContours(contours);
		}

		public Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, float[] pixelData) : this(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation, pixelData, null)
		{
		}

		/// <summary>
		/// Spacing needs at least two values, position at least three and orientation at least six,
		/// or IllegalArgumentException is thrown. Each array is copied, so later changes by the
		/// caller do not reach the image. Pixel data and contours are left to the calling
		/// constructor.
		/// </summary>
		private Image(string sopInstanceUid, int rows, int columns, int instanceNumber, double sliceThickness, double[] pixelSpacing, double[] imagePosition, double[] imageOrientation)
		{
			if (pixelSpacing == null || pixelSpacing.Length < 2)
				throw new IllegalArgumentException("Invalid pixel spacing.");
			if (imagePosition == null || imagePosition.Length < 3)
				throw new IllegalArgumentException("Invalid image position.");
			if (imageOrientation == null || imageOrientation.Length < 6)
				throw new IllegalArgumentException("Invalid image orientation.");
			this.m_sopInstanceUid = sopInstanceUid;
			this.m_rows = rows;
			this.m_columns = columns;
			this.m_instanceNumber = instanceNumber;
			this.m_sliceThickness = sliceThickness;
			this.m_pixelSpacing = new double[pixelSpacing.Length];
			for (int i = 0; i < pixelSpacing.Length; ++i)
				this.m_pixelSpacing[i] = pixelSpacing[i];
			this.m_imagePosition = new double[imagePosition.Length];
			for (int i = 0; i < imagePosition.Length; ++i)
				this.m_imagePosition[i] = imagePosition[i];
			this.m_imageOrientation = new double[imageOrientation.Length];
			for (int i = 0; i < imageOrientation.Length; ++i)
				this.m_imageOrientation[i] = imageOrientation[i];
			// Keeping is on by default, so provider data is stored after its first read unless
			// setKeepPixelData(false) is called.
			this.m_keepPixelData = true;
		}

		/// <summary>
		/// Implementations fill the given rows*columns array in place; getPixelData calls this each
		/// time no pixel array is stored.
		/// </summary>
		public interface PixelDataProvider
		{
			void setPixelData(float[] pixelData);
		}
	}
}
