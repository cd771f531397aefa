namespace lornevia.data.dicom
{
	public class EncapsulatedFrameEncoder : DcmFrameEncoder
	{
		private long frameLenOffset = -1;
		private int frameLen = 0;
		// (7FE0,0010) OB of undefined length, then the empty basic offset table item
		private static readonly sbyte[] valueHeader = new sbyte[]{unchecked((sbyte) 0xE0), 0x7F, 0x10, 0x00, (sbyte) 'O', (sbyte) 'B', 0, 0, -1, -1, -1, -1, -2, -1, 0x00, unchecked((sbyte) 0xE0), 0, 0, 0, 0};
		private const int itemTag = unchecked((int) 0xFFFEE000);
		// (FFFE,E0DD) of length 0
		private static readonly sbyte[] sequenceDelim = new sbyte[]{-2, -1, unchecked((sbyte) 0xDD), unchecked((sbyte) 0xE0), 0, 0, 0, 0};
		
		public override void beginFrame(int size)
		{
			if (destination == null)
				throw new java.lang.IllegalStateException("More frames than expected");
			if (frameIndex == 0)
			{
				// The pixel data element header is written once, before the first item.
				destination.write(valueHeader, valueHeader.Length);
			}
			frameLen = 0;
			// Each frame becomes its own item; an unknown size writes a placeholder that is
			// patched afterwards, and an odd known size counts the pad byte endFrame adds.
			writeTag(itemTag);
			if (size != 0)
			{
				writeInt((size & 1) != 0 ? size + 1 : size);
				frameLenOffset = -1;
			}
			else
			{
				// item length is patched in endFrame()
				frameLenOffset = destination.getPosition();
				writeInt(0);
			}
		}
		
		public override int addPixelData(long buffer, int len)
		{
			if (destination == null)
				throw new java.lang.IllegalStateException("Writing pixel data beyond the last frame");
			int written = (int) destination.write(buffer, len);
			frameLen += written;
			return written;
		}
		
		public override void endFrame()
		{
			if (destination == null)
				return;
			frameIndex++;
			// Each item is padded to even length on its own, so the patched item length includes
			// the pad byte.
			if (frameLen % 2 != 0)
			{
				destination.write(new sbyte[]{0}, 1);
				frameLen++;
			}
			if (frameLenOffset > 0)
			{
				long position = destination.getPosition();
				destination.setPosition(frameLenOffset);
				writeInt(frameLen);
				// The write position is restored after patching so later items follow this one.
				destination.setPosition(position);
			}
			if (frameIndex >= frameCount)
				close();
		}
		
		public override void close()
		{
			if (destination == null)
				return;
			// The sequence delimiter closes the encapsulated pixel data after the last item.
			destination.write(sequenceDelim, sequenceDelim.Length);
			destination.dispose();
			destination = null;
		}
		
		public EncapsulatedFrameEncoder()
		{
		}
	}
}
