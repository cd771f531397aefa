using System.Drawing;
using System.Drawing.Imaging;
using lornevia.imaging.protocol;
using lornevia.util;

namespace lornevia.imaging.hardcopy
{
	public partial class SheetSaver
	{
		/// <summary>
		/// Starts rendering the engine's sheet; save writes the picture once it arrives.
		/// </summary>
		private SheetSaver(PresentationEngine engine, System.String filename, System.String format, SheetSaver.Listener listener)
		{
			this.engine = engine;
			this.filename = filename;
			this.format = format;
			this.listener = listener;
			this.reader = new PictureReader(this);
			this.mgrseeker = new ManagerSeeker(this);
			manager(null).export().notify(reader);
		}

		/// <summary>
		/// Writes the rendered picture to the file as an image of the format ("bmp", "jpg",
		/// "png"; others as bmp) and tells the listener how it went.
		/// </summary>
		private void save()
		{
			try
			{
				java.awt.Dimension size = picture.getSize();
				int bytesPerPixel = picture.getLength() / (size.width * size.height);
				byte[] pixels = new byte[picture.getLength()];
				System.Runtime.InteropServices.Marshal.Copy(new System.IntPtr(picture.obtainAddress()), pixels, 0, pixels.Length);
				picture.releaseAddress();
				using (Bitmap bitmap = new Bitmap(size.width, size.height, PixelFormat.Format24bppRgb))
				{
					BitmapData data = bitmap.LockBits(new Rectangle(0, 0, size.width, size.height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
					byte[] row = new byte[data.Stride];
					for (int y = 0; y < size.height; y++)
					{
						for (int x = 0; x < size.width; x++)
						{
							int p = (y * size.width + x) * bytesPerPixel;
							// Grey pictures give the same value to all three colours; 16-bit grey
							// keeps its high byte.
							int grey = pixels[p + bytesPerPixel - 1];
							row[3 * x] = bytesPerPixel >= 3 ? pixels[p] : (byte) grey;
							row[3 * x + 1] = bytesPerPixel >= 3 ? pixels[p + 1] : (byte) grey;
							row[3 * x + 2] = bytesPerPixel >= 3 ? pixels[p + 2] : (byte) grey;
						}
						System.Runtime.InteropServices.Marshal.Copy(row, 0, new System.IntPtr(data.Scan0.ToInt64() + (long) y * data.Stride), data.Stride);
					}
					bitmap.UnlockBits(data);
					System.String f = format == null ? "" : format.ToLower();
					bitmap.Save(filename, f == "jpg" || f == "jpeg" ? ImageFormat.Jpeg : f == "png" ? ImageFormat.Png : ImageFormat.Bmp);
				}
				listener.complete(filename);
			}
			catch (System.Exception e)
			{
				java.lang.Throwable t = com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e);
				logger.error(t);
				listener.failed(filename, t.ToString());
			}
			finally
			{
				picture.dispose();
			}
		}
	}
}
