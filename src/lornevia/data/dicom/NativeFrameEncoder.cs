/*
 * Writes uncompressed pixel data as one DICOM pixel data element holding all frames back to back.
 * The first beginFrame writes the tag, an explicit-VR OW header when enabled, and either the total
 * length or a zero placeholder. addPixelData appends bytes, and endFrame counts frames and closes
 * after the last one; close pads the data to an even length and patches the placeholder.
 */
namespace lornevia.data.dicom
{
	public class NativeFrameEncoder : DcmFrameEncoder
	{
		private long pixelLenOffset = -1;
		private int totalLen = 0;
		
		public override void beginFrame(int size)
		{
			if (destination == null)
				throw new java.lang.IllegalStateException("More frames than expected");
			if (frameIndex == 0)
			{
				// pixel data tag (7FE0,0010)
				writeTag(0x7FE00010);
				if (explicitVR)
				{
					destination.write(new sbyte[]{(sbyte) 'O', (sbyte) 'W', 0, 0}, 4);
				}
				if (size > 0)
				{
					// For example, 3 frames of 5 bytes give 15, which is rounded up to 16 to match
					// the pad byte that close adds.
					int length = frameCount * size;
					if ((length & 1) != 0)
						length++;
					writeInt(length);
				}
				else
				{
					// length is patched in close()
					pixelLenOffset = destination.getPosition();
					writeInt(0);
				}
			}
		}
		
		public override int addPixelData(long buffer, int len)
		{
			if (destination == null)
				throw new java.lang.IllegalStateException("Writing pixel data beyond the last frame");
			int written = (int) destination.write(buffer, len);
			totalLen += written;
			return written;
		}
		
		public override void endFrame()
		{
			frameIndex++;
			if (frameIndex >= frameCount)
				close();
		}
		
		public override void close()
		{
			if (destination == null)
				return;
			if (totalLen % 2 != 0)
			{
				destination.write(new sbyte[]{0}, 1);
				totalLen++;
			}
			if (pixelLenOffset > 0)
			{
				destination.setPosition(pixelLenOffset);
				writeInt(totalLen);
			}
			destination.dispose();
			destination = null;
		}
		
		public NativeFrameEncoder()
		{
		}
	}
}
