using System;
using System.Drawing;
using System.Drawing.Imaging;
using lornevia.imaging;
using lornevia.util;
namespace lornevia.application.mirror.imaging.utilities
{
	/// <summary> Special purpose (.Net) implementation of the snapshot to show how we can
	/// inject a new snapshot implementation via the resource file.
	/// 
	/// The byteransfer between the java and .Net sides is not efficient, but does not
	/// seem to be too slow.
	/// </summary>
	public class FormsSnapshot:Snapshot
	{
		private Bitmap bmp = null;
		
		public FormsSnapshot()
		{
		}
		
		private PixelFormat translate(Picture.Format format)
		{
			// A format with no mapping throws ArgumentException and names that format.
			if (Picture.Format.TrueColor32.Equals(format))
				return PixelFormat.Format32bppRgb;
			else if (Picture.Format.TrueColor24.Equals(format))
				return PixelFormat.Format24bppRgb;
			else if (Picture.Format.TrueColor15.Equals(format))
				return PixelFormat.Format16bppRgb555;
			else if (Picture.Format.TrueColor16.Equals(format))
				return PixelFormat.Format16bppRgb565;
			else if (Picture.Format.PseudoColor8.Equals(format))
				return PixelFormat.Format8bppIndexed;
			else if (Picture.Format.Grayscale16.Equals(format))
				return PixelFormat.Format16bppGrayScale;
			throw new System.ArgumentException(format.ToString());
		}
		
		/// <summary> Save the snapshot for future reference.</summary>
		/// <param name="pic">the picture to be copied.
		/// </param>
		public override void  save(Picture pic)
		{
			// The snapshot is always taken as 32 bits per pixel, which is what the size of four
			// bytes per pixel below depends on.
			PixelFormat format = translate(Picture.Format.TrueColor32);
			bmp = new Bitmap(pic.width(), pic.height(), format);
			BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, pic.width(), pic.height()), System.Drawing.Imaging.ImageLockMode.ReadWrite, format);
			try
			{
				System.IntPtr ptr = new System.IntPtr(pic.obtainAddress());
				try
				{
					// For example, a 512 x 512 picture copies 1,048,576 bytes, one row after
					// another with no padding.
					int numbytes = pic.width() * pic.height() * 4;
					//assumes TrueColor32
					byte[] rgbValues = new byte[numbytes];
					
					// The bytes go through a managed array because Marshal.Copy cannot copy from
					// one pointer directly to another.
					System.Runtime.InteropServices.Marshal.Copy(ptr, rgbValues, 0, numbytes);
					
					System.IntPtr scan0 = bmpData.Scan0;
					// Copying in one block is only correct when the bitmap stride equals width *
					// 4, which holds for 32 bpp.
					System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, scan0, numbytes);
				}
				finally
				{
					// The picture address is released before the bitmap is unlocked, in the
					// reverse order of acquisition.
					pic.releaseAddress();
				}
			}
			finally
			{
				bmp.UnlockBits(bmpData);
			}
		}
		
		//all we really need this for is to copy into the xaml context's
		//preview
		public virtual Bitmap getBmp()
		{
			return bmp;
		}
	}
}
