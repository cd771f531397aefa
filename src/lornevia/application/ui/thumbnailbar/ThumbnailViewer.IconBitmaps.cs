using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using lornevia.data;
using lornevia.data.model;

namespace lornevia.application.ui.thumbnailbar
{
	public partial class ThumbnailViewer
	{
		private const int TAG_BITS_ALLOCATED = 0x00280100;
		private const int TAG_BITS_STORED = 0x00280101;
		private const int TAG_PIXEL_REPRESENTATION = 0x00280103;
		private static readonly int[] TAG_PALETTE_DESCRIPTOR = {0x00281101, 0x00281102, 0x00281103};
		private static readonly int[] TAG_PALETTE_DATA = {0x00281201, 0x00281202, 0x00281203};

		/// <summary>
		/// Grey levels of a monochrome icon, 8 or 16 bits allocated: 8-bit samples as they are,
		/// wider ones stretched from their lowest to their highest value; MONOCHROME1 is inverted.
		/// Returns null for a layout that PixelAllocationType does not know.
		/// </summary>
		private Bitmap createMonochromeThumbnailBitmap(DataSet icon, byte[] iconPixels, string photoInterp)
		{
			int iconWidth = icon.getIntAt(TAG_COLUMNS, 0, 0);
			int iconHeight = icon.getIntAt(TAG_ROWS, 0, 0);
			int bitsAllocated = icon.getIntAt(TAG_BITS_ALLOCATED, 0, 8);
			int bitsStored = icon.getIntAt(TAG_BITS_STORED, 0, bitsAllocated);
			int type = PixelAllocationType.getType(bitsAllocated, bitsStored, icon.getIntAt(TAG_SAMPLES_PER_PIXEL, 0, 1), photoInterp);
			if (type == PixelAllocationType.UNKNOWN || iconWidth <= 0 || iconHeight <= 0)
				return null;
			bool signed = icon.getIntAt(TAG_PIXEL_REPRESENTATION, 0, 0) == 1;
			int count = Math.Min(iconWidth * iconHeight, iconPixels.Length / (bitsAllocated / 8));
			int[] values = new int[count];
			int min = int.MaxValue, max = int.MinValue;
			for (int i = 0; i < count; i++)
			{
				int v;
				if (bitsAllocated == 8)
					v = iconPixels[i];
				else
				{
					v = (iconPixels[2 * i] | (iconPixels[2 * i + 1] << 8)) & ((1 << bitsStored) - 1);
					if (signed && (v & (1 << (bitsStored - 1))) != 0)
						v -= 1 << bitsStored;
				}
				values[i] = v;
				min = Math.Min(min, v);
				max = Math.Max(max, v);
			}
			bool invert = string.CompareOrdinal(photoInterp, "MONOCHROME1") == 0;
			byte[] rgb = new byte[iconWidth * iconHeight * 3];
			for (int i = 0; i < count; i++)
			{
				int grey = (bitsAllocated == 8) ? values[i] : ((max == min) ? 0 : (values[i] - min) * 255 / (max - min));
				if (invert)
					grey = 255 - grey;
				rgb[3 * i] = rgb[3 * i + 1] = rgb[3 * i + 2] = (byte) grey;
			}
			return scaleIconBitmap(rgb, iconWidth, iconHeight);
		}

		/// <summary>
		/// Colours of an 8-bit palette icon through its red, green and blue lookup tables
		/// (descriptor: entries, 0 for 65536; first value mapped; bits per entry). Indices outside
		/// a table take its first or last entry.
		/// </summary>
		private Bitmap createPaletteThumbnailBitmap(DataSet icon, byte[] iconPixels)
		{
			int iconWidth = icon.getIntAt(TAG_COLUMNS, 0, 0);
			int iconHeight = icon.getIntAt(TAG_ROWS, 0, 0);
			if (iconWidth <= 0 || iconHeight <= 0)
				return null;
			int count = Math.Min(iconWidth * iconHeight, iconPixels.Length);
			byte[] rgb = new byte[iconWidth * iconHeight * 3];
			for (int c = 0; c < 3; c++)
			{
				int entries = icon.getIntAt(TAG_PALETTE_DESCRIPTOR[c], 0, 256) & 0xFFFF;
				if (entries == 0)
					entries = 65536;
				int first = icon.getIntAt(TAG_PALETTE_DESCRIPTOR[c], 1, 0);
				int shift = (icon.getIntAt(TAG_PALETTE_DESCRIPTOR[c], 2, 8) > 8) ? 8 : 0;
				for (int i = 0; i < count; i++)
				{
					int index = Math.Max(0, Math.Min(entries - 1, iconPixels[i] - first));
					// BGR order, as the bitmap keeps it
					rgb[3 * i + 2 - c] = (byte) ((icon.getIntAt(TAG_PALETTE_DATA[c], index, 0) & 0xFFFF) >> shift);
				}
			}
			return scaleIconBitmap(rgb, iconWidth, iconHeight);
		}

		/// <summary>
		/// Draws icon pixels (B,G,R per pixel) into a bitmap of the tile less MARGIN on each side,
		/// as large as the aspect ratio allows, centred on black; nearest pixel, no filtering.
		/// </summary>
		private Bitmap scaleIconBitmap(byte[] bgr, int iconWidth, int iconHeight)
		{
			int paddedThumbnailHeight = this.Height - 2 * MARGIN;
			int paddedThumbnailWidth = this.Width - 2 * MARGIN;
			if (paddedThumbnailHeight <= 0 || paddedThumbnailWidth <= 0) return null;

			Bitmap iconBitmap = new Bitmap(iconWidth, iconHeight, PixelFormat.Format24bppRgb);
			BitmapData data = iconBitmap.LockBits(new Rectangle(0, 0, iconWidth, iconHeight), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			for (int y = 0; y < iconHeight; y++)
				Marshal.Copy(bgr, y * iconWidth * 3, new IntPtr(data.Scan0.ToInt64() + y * data.Stride), iconWidth * 3);
			iconBitmap.UnlockBits(data);

			float scale = Math.Min((float) paddedThumbnailWidth / iconWidth, (float) paddedThumbnailHeight / iconHeight);
			int width = (int) Math.Round(iconWidth * scale);
			int height = (int) Math.Round(iconHeight * scale);
			Bitmap bitmap = new Bitmap(paddedThumbnailWidth, paddedThumbnailHeight);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.Black);
				g.InterpolationMode = InterpolationMode.NearestNeighbor;
				g.PixelOffsetMode = PixelOffsetMode.Half;
				g.DrawImage(iconBitmap, new Rectangle((paddedThumbnailWidth - width) / 2, (paddedThumbnailHeight - height) / 2, width, height));
			}
			iconBitmap.Dispose();
			return bitmap;
		}

		/// <summary>
		/// Puts the new viewer on the tile inside the margin, with a viewlet on its data port, and
		/// gives it the tile's mouse and drag handling.
		/// </summary>
		private void initializeViewer()
		{
			thumbnailViewer.Bounds = new Rectangle(MARGIN, MARGIN, Width - 2 * MARGIN, Height - 2 * MARGIN);
			thumbnailViewer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			thumbnailViewer.port("#DataPort").connect("0", new DataViewlet());
			Controls.Add(thumbnailViewer);
			addMouseUp(thumbnailViewer);
			addMouseDown(thumbnailViewer);
			addMouseMove(thumbnailViewer);
			addQueryContinueDrag(thumbnailViewer);
		}
	}
}
