using lornevia.data.dicom.codec;

namespace lornevia.data.dicom
{
	public partial class DcmFileInfo
	{
		/// <summary>
		/// A stream protected by secure DICOM media starts with a CMS content info, which names
		/// its content type near the start; the preamble is searched for that type's encoded
		/// object identifier.
		/// </summary>
		private bool checkEncrypted()
		{
			for (int i = 0; i + cmsContentTypeID.Length <= preamble.Length && i < 16; i++)
			{
				int j = 0;
				while (j < cmsContentTypeID.Length && preamble[i + j] == cmsContentTypeID[j])
					j++;
				if (j == cmsContentTypeID.Length)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The value of a file meta element: its bytes for the binary representations, otherwise
		/// its text without padding.
		/// </summary>
		private static System.Object extractValue(DcmChannelCodec.DataElement element)
		{
			int vr = element.getVr();
			if (vr == DcmChannelCodec.DicomVr.VR_OB || vr == DcmChannelCodec.DicomVr.VR_OW || vr == DcmChannelCodec.DicomVr.VR_UN)
			{
				java.nio.ByteBuffer value = element.getValue();
				sbyte[] bytes = new sbyte[value == null ? 0 : value.remaining()];
				if (value != null)
				{
					value.get(bytes, 0, bytes.Length);
					value.rewind();
				}
				return bytes;
			}
			System.String text = element.getStringValue();
			return text == null ? null : text.Trim().TrimEnd('\0');
		}
	}
}
