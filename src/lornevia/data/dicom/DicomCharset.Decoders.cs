using System;
using System.Text;

namespace lornevia.data.dicom
{
	public partial class DicomCharset
	{
		/// <summary>
		/// The character sets of DICOM (PS3.3 C.12.1.1.2): their Specific Character Set terms, the
		/// runtime encodings that decode them, and for code extension the bytes that follow ESC in
		/// their escape sequence.
		/// </summary>
		static DicomCharset()
		{
			new DicomCharset("ISO IR 6", new String[]{"us-ascii"}, null);
			new DicomCharset("ISO IR 100", new String[]{"iso-8859-1"}, null);
			new DicomCharset("ISO IR 101", new String[]{"iso-8859-2"}, null);
			new DicomCharset("ISO IR 109", new String[]{"iso-8859-3"}, null);
			new DicomCharset("ISO IR 110", new String[]{"iso-8859-4"}, null);
			new DicomCharset("ISO IR 144", new String[]{"iso-8859-5"}, null);
			new DicomCharset("ISO IR 127", new String[]{"iso-8859-6"}, null);
			new DicomCharset("ISO IR 126", new String[]{"iso-8859-7"}, null);
			new DicomCharset("ISO IR 138", new String[]{"iso-8859-8"}, null);
			new DicomCharset("ISO IR 148", new String[]{"iso-8859-9"}, null);
			new DicomCharset("ISO IR 166", new String[]{"tis-620", "windows-874"}, null);
			new DicomCharset("ISO IR 13", new String[]{"shift_jis"}, null);
			new DicomCharset("ISO IR 192", new String[]{"utf-8"}, null);
			new DicomCharset("GB18030", new String[]{"GB18030"}, null);
			new DicomCharset("GBK", new String[]{"GBK", "GB18030"}, null);
			new DicomCharset("ISO 2022 IR 6", new String[]{"us-ascii"}, new SByte[]{0x28, 0x42});
			new DicomCharset("ISO 2022 IR 100", new String[]{"iso-8859-1"}, new SByte[]{0x2d, 0x41});
			new DicomCharset("ISO 2022 IR 101", new String[]{"iso-8859-2"}, new SByte[]{0x2d, 0x42});
			new DicomCharset("ISO 2022 IR 109", new String[]{"iso-8859-3"}, new SByte[]{0x2d, 0x43});
			new DicomCharset("ISO 2022 IR 110", new String[]{"iso-8859-4"}, new SByte[]{0x2d, 0x44});
			new DicomCharset("ISO 2022 IR 144", new String[]{"iso-8859-5"}, new SByte[]{0x2d, 0x4c});
			new DicomCharset("ISO 2022 IR 127", new String[]{"iso-8859-6"}, new SByte[]{0x2d, 0x47});
			new DicomCharset("ISO 2022 IR 126", new String[]{"iso-8859-7"}, new SByte[]{0x2d, 0x46});
			new DicomCharset("ISO 2022 IR 138", new String[]{"iso-8859-8"}, new SByte[]{0x2d, 0x48});
			new DicomCharset("ISO 2022 IR 148", new String[]{"iso-8859-9"}, new SByte[]{0x2d, 0x4d});
			new DicomCharset("ISO 2022 IR 166", new String[]{"tis-620", "windows-874"}, new SByte[]{0x2d, 0x54});
			new DicomCharset("ISO 2022 IR 13", new String[]{"shift_jis"}, new SByte[]{0x29, 0x49});
			new DicomCharset("ISO 2022 IR 87", new String[]{"iso-2022-jp"}, new SByte[]{0x24, 0x42});
			new DicomCharset("ISO 2022 IR 149", new String[]{"euc-kr", "ks_c_5601-1987"}, new SByte[]{0x24, 0x29, 0x43});
			new DicomCharset("ISO 2022 IR 58", new String[]{"gb2312"}, new SByte[]{0x24, 0x29, 0x41});
		}

		sealed partial class StringValueDecoder
		{
			/// <summary>
			/// Appends the text of this run and of the runs chained after it.
			/// </summary>
			internal void getStringValue(StringBuilder buffer)
			{
				if (endPos > startPos)
				{
					// The escape sequence (ESC and its bytes) stands just before startPos when
					// this run began with one.
					int escStart = (dcs != null && dcs.escapes != null) ? startPos - dcs.escapes.Length - 1 : -1;
					if (escStart >= 0 && source[escStart] != ESC)
						escStart = -1;
					buffer.Append(CharsetBase.decode(source, escStart, startPos, endPos, dcs != null ? dcs.getCharsetName() : null));
				}
				if (next != null)
					next.getStringValue(buffer);
			}
		}

		public sealed partial class DcmStringLocaleEncoder
		{
			/// <summary>
			/// Decodes length bytes from offset. The first value of a multi-valued Specific
			/// Character Set is the character set of the text before any escape sequence.
			/// </summary>
			public String decode(SByte[] source, int offset, int length, String defaultCharset)
			{
				if (length <= 0)
					return "";
				if (defaultCharset != null && defaultCharset.IndexOf('\\') >= 0)
					defaultCharset = defaultCharset.Substring(0, defaultCharset.IndexOf('\\')).Trim();
				return new StringValueDecoder(source, offset, offset + length, defaultCharset).ToString();
			}
		}
	}
}
