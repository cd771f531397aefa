using System.Text;

namespace lornevia.data.dicom
{
	public partial class CharsetBase
	{
		/// <summary> The runtime encoding of the given name, or null when there is none.</summary>
		public static Encoding getEncoding(System.String name)
		{
			if (name == null || name.Length == 0)
				return null;
			try
			{
				return Encoding.GetEncoding(name);
			}
			catch (System.ArgumentException)
			{
				return null;
			}
			catch (System.NotSupportedException)
			{
				return null;
			}
		}

		/// <summary>
		/// Decodes source[start..end) in the given charset (UTF-8 when it has none). A run that an
		/// escape sequence at escStart switched to an ISO 2022 charset is decoded together with
		/// that sequence, which such an encoding needs; escStart is -1 when there is none.
		/// </summary>
		public static System.String decode(sbyte[] source, int escStart, int start, int end, System.String charset)
		{
			Encoding encoding = getEncoding(charset);
			if (encoding == null)
				encoding = Encoding.UTF8;
			int from = (escStart >= 0 && isISO2022(encoding)) ? escStart : start;
			return encoding.GetString((byte[]) (System.Array) source, from, end - from);
		}

		/// <summary>
		/// Encodes the text in the given charset. The escape sequences an ISO 2022 encoder puts
		/// around its runs are left out: callers write the DICOM escape sequences themselves.
		/// </summary>
		public static sbyte[] encode(System.String text, System.String charset)
		{
			Encoding encoding = getEncoding(charset);
			if (encoding == null)
				encoding = Encoding.Default;
			byte[] bytes = encoding.GetBytes(text);
			if (isISO2022(encoding))
			{
				System.IO.MemoryStream kept = new System.IO.MemoryStream(bytes.Length);
				for (int i = 0; i < bytes.Length; i++)
				{
					if (bytes[i] == 0x1b)
					{
						// ESC, its intermediate bytes (0x20-0x2F) and its final byte.
						while (i + 1 < bytes.Length && bytes[i + 1] >= 0x20 && bytes[i + 1] <= 0x2f)
							i++;
						i++;
					}
					else
					{
						kept.WriteByte(bytes[i]);
					}
				}
				bytes = kept.ToArray();
			}
			return SupportClass.ToSByteArray(bytes);
		}
	}
}
