using System;
using com.ms.vjsharp.cor;
using java.io;
using java.lang;
using java.nio;
using java.util;
using lornevia.data;
using lornevia.data.dicom.channels;
using lornevia.util;

namespace lornevia.data.dicom.codec
{
	public partial class DcmChannelBulk
	{
		/// <summary>
		/// Works out where each frame starts, counted from the start of the pixel data value.
		/// Native frames follow each other at the frame size. Encapsulated frames start where the
		/// basic offset table says; without one, each fragment is a frame when there are as many
		/// fragments as frames, and otherwise all fragments make up the one frame.
		/// </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		private void readOffsets()
		{
			int frames = numberOfFrames <= 0 ? 1 : numberOfFrames;
			offsetTable = new int[frames];
			if (!fragmented())
			{
				uncompressed = true;
				if (frameSizeBytes <= 0)
					frameSizeBytes = dataLength / frames;
				for (int i = 0; i < frames; i++)
					offsetTable[i] = i * frameSizeBytes;
				return;
			}
			Item item = new Item(byteOrder);
			input.position(baseOffset);
			item.read(input);
			if (!item.isItem())
				throw new IllegalStateException("Invalid frame encoding");
			int first = Item.getItemlength() + item.getDataLength();
			int[] bot = null;
			if (item.getDataLength() >= 4 * frames)
			{
				ByteBuffer table = ByteBuffer.allocate(item.getDataLength());
				table.order(ByteOrder.LITTLE_ENDIAN);
				while (table.hasRemaining() && input.read(table) > 0)
				{
				}
				bot = new int[frames];
				for (int i = 0; i < frames; i++)
					bot[i] = table.getInt(4 * i);
			}
			ArrayList starts = new ArrayList();
			int pos = first;
			while (true)
			{
				input.position(baseOffset + pos);
				item.read(input);
				if (item.isSeqDelimition())
					break;
				if (!item.isItem() || item.getDataLength() < 0)
					throw new IllegalStateException("Invalid frame encoding");
				starts.add(new Integer(pos));
				pos += Item.getItemlength() + item.getDataLength();
			}
			eofOffset = pos;
			if (bot != null)
			{
				for (int i = 0; i < frames; i++)
					offsetTable[i] = first + bot[i];
			}
			else if (starts.size() == frames)
			{
				for (int i = 0; i < frames; i++)
					offsetTable[i] = ((Integer) starts.get(i)).intValue();
			}
			else
			{
				offsetTable[0] = first;
				fragmentedPixelData = true;
			}
		}

		public sealed partial class Item
		{
			/// <summary>Reads the tag and length of the item header at the input's position.</summary>
			[JavaThrownExceptions("1;java/io/IOException;")]
			public void read(DcmInputChannel input)
			{
				itemBuff.clear();
				while (itemBuff.hasRemaining())
				{
					if (input.read(itemBuff) < 0)
						throw new EOFException();
				}
				tag = (itemBuff.getShort(0) << 16) | (itemBuff.getShort(2) & 0xffff);
				length = itemBuff.getInt(4);
			}
		}

		private partial class BulkStreamingImpl
		{
			/// <summary>The stream of this frame, from its start each time it is asked for.</summary>
			public virtual BulkStream getStream()
			{
				if (stream == null)
					stream = new StreamImpl(owner, iframe, iframe + 1);
				else
					stream.reset();
				return stream;
			}
		}

		private sealed partial class StreamImpl
		{
			[JavaThrownExceptions("1;java/io/IOException;")]
			public StreamImpl(DcmChannelBulk b, int sframe, int eframe)
			{
				owner = b;
				this.sframe = sframe;
				this.eframe = eframe;
				reset();
			}

			/// <summary>
			/// Moves to the next frame: its start, its end and the size of its data, which for
			/// encapsulated frames is the sum of their fragments.
			/// </summary>
			public object next()
			{
				if (!hasNext())
					throw new NoSuchElementException();
				position = owner.offsetTable[iframe];
				if (owner.uncompressed)
				{
					framesz = owner.frameSizeBytes;
					limit = eoframe = position + framesz;
				}
				else
				{
					limit = position;
					eoframe = (iframe + 1 < owner.offsetTable.Length && owner.offsetTable[iframe + 1] != 0) ? owner.offsetTable[iframe + 1] : (int) owner.eofOffset;
					lock (owner.input)
					{
						framesz = 0;
						for (int p = position; p < eoframe; )
						{
							owner.input.position(owner.baseOffset + p);
							int n = getNextFragmentSize();
							if (n == 0)
								break;
							framesz += n - Item.getItemlength();
							p += n;
						}
						eof = false;
					}
				}
				iframe++;
				return this;
			}

			/// <summary>
			/// Reads up to count bytes of the frame into memory at the given address; answers the
			/// number read.
			/// </summary>
			[JavaThrownExceptions("1;java/io/IOException;")]
			public int read(long address, int count)
			{
				ByteBuffer buffer = Platform.Nio.wrap(address, count);
				int total = 0;
				while (buffer.hasRemaining())
				{
					int n = read(buffer);
					if (n <= 0)
						break;
					total += n;
				}
				return total;
			}
		}
	}
}
