using System;
using com.ms.vjsharp.cor;

namespace lornevia.data.dicom
{
	
	/// <summary> DICOM frame encoder.
	/// 
	/// </summary>
	public abstract class DcmFrameEncoder
	{
		[JavaFlags(4)]
		public DcmIO destination;
		[JavaFlags(4)]
		public int frameCount;
		[JavaFlags(4)]
		public int frameIndex;
		[JavaFlags(4)]
		public bool explicitVR;
		[JavaFlags(4)]
		public bool bigEndian;
		[JavaFlags(0)]
		public sbyte[] intBuffer;
		
		/// <summary> Gets an encoder suitable for the provided transfer syntax.
		/// 
		/// </summary>
		public static DcmFrameEncoder getEncoder(System.String transferSyntax)
		{
			
			DcmFrameEncoder enc;
			// Only the three native syntaxes write raw frames; every other syntax is treated as
			// already encapsulated.
			if (System.String.CompareOrdinal(DicomConstants.TS.ImplicitVRLittleEndian, transferSyntax) == 0 || System.String.CompareOrdinal(DicomConstants.TS.ExplicitVRLittleEndian, transferSyntax) == 0 || System.String.CompareOrdinal(DicomConstants.TS.ExplicitVRBigEndian, transferSyntax) == 0)
			{
				enc = new NativeFrameEncoder();
			}
			else
			{
				//assume all other TS's have pixel encapsulated already
				enc = new EncapsulatedFrameEncoder();
			}
			enc.setTS(transferSyntax);
			
			return enc;
		}
		
		private void  setTS(System.String ts)
		{
			// Only implicit VR little endian is implicit, and only explicit VR big endian is big
			// endian; an unknown syntax gives explicit VR, little endian.
			explicitVR = System.String.CompareOrdinal(DicomConstants.TS.ImplicitVRLittleEndian, ts) != 0;
			bigEndian = System.String.CompareOrdinal(DicomConstants.TS.ExplicitVRBigEndian, ts) == 0;
		}
		
		public virtual void  setDestination(DcmIO io, int frameCount)
		{
			destination = io;
			this.frameCount = frameCount;
		}
		
		
		
		/// <summary> Writes a 32-bit value in the byte order of the transfer syntax.</summary>
		public virtual void  writeInt(int value)
		{
			for (int i = 0; i < 4; i++)
				intBuffer[bigEndian ? 3 - i : i] = (sbyte) (value >> (8 * i));
			destination.write(intBuffer, 4);
		}
		
		/// <summary> Writes a tag: its group number, then its element number.</summary>
		public virtual void  writeTag(int tag)
		{
			for (int i = 0; i < 2; i++)
			{
				intBuffer[bigEndian ? 1 - i : i] = (sbyte) (tag >> (16 + 8 * i));
				intBuffer[bigEndian ? 3 - i : 2 + i] = (sbyte) (tag >> (8 * i));
			}
			destination.write(intBuffer, 4);
		}
		
		public abstract void  beginFrame(int size);
		
		public abstract int addPixelData(long buffer, int len);
		
		public abstract void  endFrame();
		
		public abstract void  close();
		
		public DcmFrameEncoder()
		{
			explicitVR = true;
			bigEndian = false;
			// A 4-byte scratch buffer that subclasses share.
			this.intBuffer = new sbyte[4];
		}
	}
}
