/*
 * Loads a picture into an imaging raster. The constructor reads the named resource bundled beside
 * BlankBulk, or failing that the file at that path, and decodes it into a bitmap. It sizes a
 * 24-bit true-colour raster on the connection to match, exports the raster's memory for a single
 * write, and copies the pixels in.
 */
namespace lornevia.data
{
	using lornevia.toolkit.imaging;

	public partial class BlankBulk
	{
		private partial class Image
		{
			/// <summary>
			/// A raster on the connection holding the picture named: a resource beside BlankBulk,
			/// or else a file, written in as 24-bit true colour.
			/// </summary>
			public Image(ImagingConnection connection, System.String resource)
			{
				// A null stream means no bundled resource by that name, so the name is then opened
				// as a file path.
				java.io.InputStream stream = lornevia.util.Platform.getResourceStream(typeof(BlankBulk), resource);
				System.IO.Stream input;
				if (stream != null)
				{
					input = new System.IO.MemoryStream();
					sbyte[] chunk = new sbyte[4096];
					for (int n = stream.read(chunk, 0, chunk.Length); n > 0; n = stream.read(chunk, 0, chunk.Length))
					{
						input.Write((byte[]) (object) chunk, 0, n);
					}
					stream.close();
					// Rewinds the in-memory copy so the bitmap decoder reads from its start.
					input.Position = 0;
				}
				else
				{
					input = System.IO.File.OpenRead(resource);
				}
				using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(input))
				{
					dim = new java.awt.Dimension(bitmap.Width, bitmap.Height);
					raster = Raster.newInstance(connection);
					RasterOptions options = new RasterOptions().setTrueColor().setBitsPerPixel(24).setColumns(bitmap.Width).setRows(bitmap.Height);
					raster.setInfo(options);
					lornevia.util.AsyncResult reply = raster.export(null, options, Memory.Access.WriteOnce);
                    // Blocks for up to 30000 ms on the export; the reply's state is then taken as
                    // the export result.
                    connection.wait(reply, 30000, false);
					lornevia.imaging.WriteExport memory = new lornevia.imaging.WriteExport((Raster.ExportReply) reply.state());
					// Pixels are packed top row first, three bytes each in R, G, B order; in a 2x2
					// picture the pixel at x=1, y=1 starts at byte (1*2+1)*3 = 9.
					byte[] pixels = new byte[bitmap.Width * bitmap.Height * 3];
					for (int y = 0, p = 0; y < bitmap.Height; y++)
					{
						for (int x = 0; x < bitmap.Width; x++, p += 3)
						{
							System.Drawing.Color c = bitmap.GetPixel(x, y);
							pixels[p] = c.R;
							pixels[p + 1] = c.G;
							pixels[p + 2] = c.B;
						}
					}
					// Copies no more than the exported memory holds, then gives the address back.
					System.Runtime.InteropServices.Marshal.Copy(pixels, 0, new System.IntPtr(memory.obtainAddress()), System.Math.Min(pixels.Length, memory.getLength()));
					memory.releaseAddress();
				}
				input.Close();
			}
		}
	}
}
