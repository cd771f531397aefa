/*
 * Turns cursor image bytes into Windows Forms cursors for the lookup in CursorsCore. newCursor
 * reads the whole stream into memory and checks the header. For icon data, it parses the icon
 * directory into IconEntry objects and picks the entry that best fits the system cursor size and
 * screen colour depth. It then builds a one-image cursor file around that entry's bitmap with the
 * requested hotspot and gives it to the Forms Cursor constructor. Any other data goes to that
 * constructor unchanged, and named stock cursors map to the Forms built-in ones.
 */
using System;
using System.Collections;
using java.io;
using lornevia.imaging.viewer;

namespace lornevia.application.imaging.utilities
{
	public partial class Cursors : CursorsCore
	{
			/// <summary>
			/// Directory entries follow the 6-byte header (reserved, type, count). Each icon entry
			/// is 16 bytes, and a cursor entry is also 16 bytes.
			/// </summary>
			const int		ICONENTRY_STARTINDEX = 6;
			const int		ICONENTRY_SIZE = 16;
			const int		CURSORENTRY_SIZE = 16;

		/// <summary>
		/// Holds the fields of one 16-byte icon directory entry. The raw bytes are kept so
		/// createCursorBuffer can copy width, height, colour count and image size from them.
		/// </summary>
		public class IconEntry
		{
			int		_width;
			int		_height;
			int		_numcolors;
			int		_depth;
			long	_sizeinbytes;
			long	_fileoffset;
			byte[]	_iconEntryBuffer;
			
				public IconEntry(byte[] iconEntryBuffer)
			{
				_width = 0;
				_height = 0;
				_numcolors = 0;
				_depth = 0;
				_sizeinbytes = 0;
				_fileoffset = 0;
				_iconEntryBuffer = null;
				_iconEntryBuffer = iconEntryBuffer;

				_width = iconEntryBuffer[0];
				_height = iconEntryBuffer[1];
				_numcolors = iconEntryBuffer[2]; // when equal to 0 means 256
				if (_numcolors == 0)
				{
					_numcolors = 256;
				}
				// Bytes 6-7 are the bit count. Bytes 3-5 (reserved and planes) are not read.
				byte[]	btemp = new byte[2] {iconEntryBuffer[6],iconEntryBuffer[7]};
				this._depth = getIntFromBytes(btemp);
				btemp = new byte[4] {iconEntryBuffer[8],iconEntryBuffer[9],iconEntryBuffer[10],iconEntryBuffer[11]};
				this._sizeinbytes = getLongFromBytes(btemp);
				// The four-byte array is reused for bytes 12-15, the image's start offset within
				// the whole icon buffer.
				btemp[0] = iconEntryBuffer[12];
				btemp[1] = iconEntryBuffer[13];
				btemp[2] = iconEntryBuffer[14];
				btemp[3] = iconEntryBuffer[15];
				this._fileoffset = getLongFromBytes(btemp);
			}

			public int get_Width()
			{
				return _width;
			}

			public int get_Height()
			{
				return _height;
			}

			public int get_Depth()
			{
				return _depth;
			}

			public int get_ColorCount()
			{
				return _numcolors;
			}

			public long get_SizeInBytes()
			{
				return _sizeinbytes;
			}

			public long get_FileOffset()
			{
				return _fileoffset;
			}

			public byte[] get_ByteBuffer()
			{
				return _iconEntryBuffer;
			}
		}
		

		/// <summary>
		/// Reads the stream to its end. Icon data is converted into
		/// a cursor with the given hotspot; anything else is handed to the Windows Forms cursor
		/// loader unchanged.
		/// </summary>
		public override Object newCursor(InputStream	 @is, int x, int y)
		{
			Cursors		thisp = this;
			ByteArrayOutputStream	bout = new ByteArrayOutputStream();
			sbyte[]	chunk = new sbyte[4096];
			int	n;
			// read returns -1 at end of stream, so the loop stops on that or on 0.
			while ((n = @is.read(chunk, 0, chunk.Length)) > 0)
			{
				bout.write(chunk, 0, n);
			}
			byte[]	buff = (byte[])(object)bout.toByteArray();
			if (thisp.isIcon(buff))
			{
				return thisp.iconToCursor(buff, x, y);
			}
			else
			{
				// The x and y hotspot arguments are not used on this path.
				return new System.Windows.Forms.Cursor(new System.IO.MemoryStream(buff));
			}
		}

		public override Object newStockCursor(String name)
		{
			// These names match the CursorsCore.Stock constants. The four Size names map to the
			// Pan cursors, and any other name gives null.
			if (String.Equals(name, "Hand"))
			{
				return System.Windows.Forms.Cursors.Hand;
			}
			else if (String.Equals(name, "Arrow"))
			{
				return System.Windows.Forms.Cursors.Arrow;
			}
			else if (String.Equals(name, "Cross"))
			{
				return System.Windows.Forms.Cursors.Cross;
			}
			else if (String.Equals(name, "SizeAll"))
			{
				return System.Windows.Forms.Cursors.SizeAll;
			}
			else if (String.Equals(name, "SizeN"))
			{
				return System.Windows.Forms.Cursors.PanNorth;
			}
			else if (String.Equals(name, "SizeE"))
			{
				return System.Windows.Forms.Cursors.PanEast;
			}
			else if (String.Equals(name, "SizeW"))
			{
				return System.Windows.Forms.Cursors.PanWest;
			}
			else if (String.Equals(name, "SizeS"))
			{
				return System.Windows.Forms.Cursors.PanSouth;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// The little-endian unsigned value of two bytes.
		/// </summary>
		static int getIntFromBytes(byte[] b)
		{
			// For example, {0x20, 0x00} gives 32.
			return b[0] | (b[1] << 8);
		}

		/// <summary>
		/// The little-endian unsigned value of four bytes.
		/// </summary>
		static long getLongFromBytes(byte[] b)
		{
			// For example, {0xE8, 0x02, 0, 0} gives 744. Casting each byte to long before shifting
			// keeps a top byte of 0x80 or more from making the result negative.
			return (long) b[0] | ((long) b[1] << 8) | ((long) b[2] << 16) | ((long) b[3] << 24);
		}

		/// <summary>
		/// Makes a cursor with the given hotspot from the icon image that best fits the system
		/// cursor size.
		/// </summary>
		Object iconToCursor(byte[] iconBuffer, int hotspotx, int hotspoty)
		{
			// The icon must list at least one image, since getBestFitIconEntry reads the first
			// entry unconditionally.
			IconEntry entry = getBestFitIconEntry(extractIconEntries(iconBuffer));
			byte[] cursorBuffer = createCursorBuffer(iconBuffer, entry, hotspotx, hotspoty);
			return new System.Windows.Forms.Cursor(new System.IO.MemoryStream(cursorBuffer));
		}

		bool isIcon(byte[] buff)
		{
			// Byte 2 is the low byte of the type field: 1 for icons, 2 for cursors. Cursor files
			// therefore take the Forms loader path. A buffer shorter than 3 bytes throws here.
			if (buff[2] == 1) 
				return true;
			return false;
		}

		byte[] createCursorBuffer(byte[] iconBuffer, IconEntry selectedIconEntry, int hotspotx, int hotspoty)
		{
			// The length is the 6-byte header plus one 16-byte entry plus the image, so a 744-byte
			// image gives 766.
			int	pos = CURSORENTRY_SIZE + 6 + (int) selectedIconEntry.get_SizeInBytes();
			byte[] data = new byte[pos];
			data[0] = (byte) (0);
			data[1] = (byte) (0);
			// The type is 2 (cursor) and the image count is 1.
			data[2] = (byte) (2);
			data[3] = (byte) (0);
			data[4] = (byte) (1);
			data[5] = (byte) (0);
 
			byte[]	tbuff = selectedIconEntry.get_ByteBuffer();
			// Width, height and colour count are copied raw. In a cursor entry, bytes 10-13 hold
			// the hotspot where an icon entry holds planes and bit count.
			data[6] = tbuff[0];
			data[7] = tbuff[1];
			data[8] = tbuff[2];
			data[9] = (byte) (0);
			// The hotspot x goes into entry bytes 10-11 and y into bytes 12-13.
			data[10] = (byte) (0xFF & hotspotx);
			data[11] = (byte) (0xFF00 & hotspotx);
			data[12] = (byte) (0xFF & hotspoty);
			data[13] = (byte) (0xFF00 & hotspoty);
			data[14] = tbuff[8];
			data[15] = tbuff[9];
			data[16] = tbuff[10];
			data[17] = tbuff[11];
			// The image starts right after the 22 bytes of header and entry.
			data[18] = (byte) (CURSORENTRY_SIZE + 6);
			data[19] = (byte) (0);
			data[20] = (byte) (0);
			data[21] = (byte) (0);

			// index walks the icon's own 40-byte bitmap header at its file offset, while a rebuilt
			// header is written at byte 22.
			int	offset = (int) selectedIconEntry.get_FileOffset();
			int	index = offset;
			data[22] = (byte) (40);
			data[23] = (byte) (0);
			data[24] = (byte) (0);
			data[25] = (byte) (0);
			// Width and height each take only the source's low byte, with the upper three bytes
			// set to zero. The icon height counts the colour and mask rows together and is kept as
			// is.
			index += 4;
			data[26] = iconBuffer[index];
			data[27] = (byte) (0);
			data[28] = (byte) (0);
			data[29] = (byte) (0);
			index += 4;
			data[30] = iconBuffer[index];
			data[31] = (byte) (0);
			data[32] = (byte) (0);
			data[33] = (byte) (0);
			index += 4;
			// Planes is forced to 1, and index skips the source's planes field.
			data[34] = (byte) (1);
			data[35] = (byte) (0);
			index += 2;
			// These ten bytes are copied straight across: bit count, compression and image size.
			data[36] = iconBuffer[index++];
			data[37] = iconBuffer[index++];
			data[38] = iconBuffer[index++];
			data[39] = iconBuffer[index++];
			data[40] = iconBuffer[index++];
			data[41] = iconBuffer[index++];
			data[42] = iconBuffer[index++];
			data[43] = iconBuffer[index++];
			data[44] = iconBuffer[index++];
			data[45] = iconBuffer[index++];
			// The resolution and colour-count fields are zeroed. index also advances 16, landing
			// at offset + 40, where the palette and pixel data start.
			for ( int	i = 46 ; i <= 61 ; i ++ )
			{
				data[i] = (byte) (0);
				++ index;
			}
			int	size = (int) selectedIconEntry.get_SizeInBytes();
			// The rest of the image after its 40-byte header goes to byte 62 onward. A size of 744
			// gives size1 704, filling bytes 62-765, the end of the 766-byte array.
			int	size1 = size - (index - offset);
			for (int i = 62; i < size1 + 62; i++)
			{
				data[i] = iconBuffer[index ++ ];
			}

			return data;
		}

		/// <summary>
		/// Starts from the first entry and lets each later entry replace it. An entry matching the
		/// system cursor width or height wins over a differently sized best fit, or over the same
		/// size only with more depth. Smaller entries replace the best fit when larger in either
		/// dimension. Entries larger in both dimensions are used only when first.
		/// </summary>
		IconEntry getBestFitIconEntry(IList iconEntries)
		{
			//we will look at the first entry and start with that as the best fit
			IconEntry	tempEntry = (IconEntry) iconEntries[0];
			IconEntry	bestfit = tempEntry;
			// The system cursor size and primary screen depth are the targets.
			System.Drawing.Size		cursorSize = System.Windows.Forms.Cursors.Default.Size;
			int			bitDepth = System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel;
			//go through each icon within the icon buffer to see which icon is the best fit

			for (int i = 1; i < iconEntries.Count; i++)
			{
				tempEntry = (IconEntry) iconEntries[i];
				if (tempEntry.get_Width() == cursorSize.Width || tempEntry.get_Height() == cursorSize.Height ) 
				{
					if (tempEntry.get_Width() == bestfit.get_Width() || tempEntry.get_Height() == bestfit.get_Height()) 
					{
						// A deeper image wins only while its depth stays strictly below the
						// screen's.
						if (bestfit.get_Depth() < tempEntry.get_Depth() && tempEntry.get_Depth() < bitDepth) 
						{
							bestfit = tempEntry;
						}
					}
					else 
					{
						bestfit = tempEntry;
					}
				} 
				else if (tempEntry.get_Width() < cursorSize.Width || tempEntry.get_Height() < cursorSize.Height) 
				{
					if (bestfit.get_Width() < tempEntry.get_Width() || bestfit.get_Height() < tempEntry.get_Height()) 
					{
						bestfit = tempEntry;
					}
					else if (bestfit.get_Width() == tempEntry.get_Width() || bestfit.get_Height() == tempEntry.get_Width()) 
					{
						if (bestfit.get_Depth() < tempEntry.get_Depth() && tempEntry.get_Depth() < bitDepth) 
						{
							bestfit = tempEntry;
						}
					}
				}
			}
					
			return bestfit;
		}

		IList extractIconEntries(byte[] iconBuffer)
		{
			IList		temp = extractIconEntriesAsBytes(iconBuffer);
			IList		tp = new ArrayList();
			
			for ( int i=0 ; i < temp.Count ; i++ )
			{
				tp.Add(new IconEntry((byte[]) temp[i]));
			}
			return tp;
		}
			
		/// <summary>
		/// The image count is read from bytes 4-5, and entries are read back to back. A count of 0
		/// gives an empty list.
		/// </summary>
		IList extractIconEntriesAsBytes(byte[] iconBuffer)
		{
			byte[]		btemp = new byte[2] {iconBuffer[4],iconBuffer[5]};

			int		sImageCount = getIntFromBytes(btemp);
			ArrayList	list = new ArrayList();
			int		backcount = 0;
			for ( int i = 0 ; i < sImageCount ; ++i )
			{
				byte[]	temp = new byte[ICONENTRY_SIZE];
				for ( int j = 0 ; j < ICONENTRY_SIZE ; ++j )
				{
					// For example, the second entry (i = 1) comes from bytes 22-37.
					temp[j] = iconBuffer[ICONENTRY_STARTINDEX + backcount + j];
				}
				backcount += ICONENTRY_SIZE;
				list.Add(temp);
			}
			return list;
		}

	}
}
