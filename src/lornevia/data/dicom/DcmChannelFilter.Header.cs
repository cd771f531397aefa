using System;
using java.nio;
using java.nio.channels;
using lornevia.data.dicom.codec;
using com.ms.vjsharp.cor;

namespace lornevia.data.dicom {
	public partial class DcmChannelFilter
	{
		[JavaFlags(17)]
		public int group()
		{
			return element.getGroup();
		}

		/// <summary>
		/// Writes the header of one element in the current byte order: tag, then (explicit) the two
		/// VR letters and a 16-bit length, or a reserved short and a 32-bit length for the VRs
		/// whose values may be long; implicit headers and the item tags of group 0xFFFE carry the
		/// tag and a 32-bit length only.
		/// </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		private void  writeHeader(WritableByteChannel channel, int tag, int vr, int length, bool @explicit)
		{
			header.clear();
			header.putShort((short) ((int) ((uint) tag >> 16)));
			header.putShort((short) (tag & 0xFFFF));
			if (!@explicit || ((int) ((uint) tag >> 16)) == 0xFFFE)
			{
				header.putInt(length);
			}
			else
			{
				header.put((sbyte) (vr & 0xFF));
				header.put((sbyte) ((vr >> 8) & 0xFF));
				if (vr == DicomVr.VR_OB || vr == DicomVr.VR_OW || vr == DicomVr.VR_OF || vr == DicomVr.VR_SQ || vr == DicomVr.VR_UT || vr == DicomVr.VR_UN)
				{
					header.putShort(0);
					header.putInt(length);
				}
				else
				{
					header.putShort((short) length);
				}
			}
			header.flip();
			channel.write(header);
		}

		private partial class IntTuple
		{
			/// <summary>
			/// Index of the first tuple with the given key, or -1 when there is none.
			/// </summary>
			public static int indexOf(IntTuple[] table, int key)
			{
				for (int i = 0; i < table.Length; i++)
				{
					if (table[i].key == key)
						return i;
				}
				return - 1;
			}
		}
	}
}
