using System;
using System.Drawing;
using System.Windows.Forms;

using System.IO;

using lornevia.util;
using java.lang;

namespace lornevia.imaging
{
    public partial class ImageData
    {
        /// <summary>
        /// The bitmap used to create this image</summary>
        /// 
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public Bitmap bitmap;

        //Returns a constructed ImageData with the Bitmap specified
        public static ImageData newInstance(Bitmap bmp)
        {
            // The bitmap is kept as given, not copied, so later changes to it show through.
            return new ImageData(bmp);
        }

        //Returns a constructed ImageData with the file name specified
        public static ImageData newInstance(System.String filename)
        {
            return new ImageData(filename);
        }
		
		[com.ms.vjsharp.cor.JavaFlags(0x4)]
		public ImageData()
		{
            // Leaves bitmap null, so rows, columns and pixel reads fail until a bitmap is
            // assigned.
            return;
		}
		
		//Reads the ImageData from the resource name specified
        //by using the supplied class object
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        private ImageData(Class klass, System.String resnam)
            : this(new InputMemoryStream(klass, resnam))
		{
            return;            
		}
		
		//Reads the ImageData from a stream
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        private ImageData(Stream input)
        {
            // The pixels are decoded by System.Drawing from the stream's contents; an unsupported
            // format throws.
            bitmap = new Bitmap(input);
        }
		
		//Creates the ImageData from a bitmap
        private ImageData(Bitmap bmp)
        {
            bitmap = bmp;
        }
		
		//Returns the image height
		public virtual int rows()
		{
			return bitmap.Height;
		}
		
		//Returns the image width
		public virtual int columns()
		{
			return bitmap.Width;
		}
		
		//Returns the color value of the point specified
		public virtual int pixel(int column, int row)
		{
			// The value is packed ARGB with alpha in the top byte, for example opaque white gives
			// -1.
			return bitmap.GetPixel(column, row).ToArgb();
		}
		
		//Returns the red value of the point specified
		public virtual sbyte r(int column, int row)
		{
			// Channel values above 127 come back negative as sbyte, so 200 reads as -56; mask with
			// 0xFF to get 0 to 255.
			return (sbyte) (bitmap.GetPixel(column, row)).R;
		}
		
		//Returns the green value of the point specified
		public virtual sbyte g(int column, int row)
		{
			// Same sbyte narrowing as r: values above 127 are negative.
			return (sbyte) (bitmap.GetPixel(column, row)).G;
		}
		
		//Returns the blue value of the point specified
		public virtual sbyte b(int column, int row)
		{
			// Same sbyte narrowing as r: values above 127 are negative.
			return (sbyte) (bitmap.GetPixel(column, row)).B;
		}

        #region object
        [com.ms.vjsharp.cor.JavaFlags(4227077), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override System.String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
        #endregion
    }//endclass
}
