using System.Text;

namespace lornevia.data.dicom
{
	
	/// <summary> Base class providing checks for charset support and 
    /// encorder support. This functionality may be important for 
    /// charset tansformations in the underlying data.</summary>
	
	public partial class CharsetBase
	{

		/// <summary> Check whether the given charset is supported </summary>
		public static bool charsetSupported(System.String name)
		{
			// Support means only that getEncoding returns an encoding for the name.
			return getEncoding(name) != null;
		}

		/// <summary> Check whether a given character can be represented in the
		/// given charset.</summary>
        public static bool canEncode(System.String charset, System.Char character)
		{
			Encoding encoding = getEncoding(charset);
			if (encoding == null)
				return false;
			// The character must round-trip unchanged through encoding and decoding; a replacement
			// character or a change in length means it cannot be encoded.
			byte[] e = encoding.GetBytes(new char[] { character });
			System.String s = encoding.GetString(e);
            return s.Length == 1 && s[0] == character;
		}
		
		private static bool isISO2022(Encoding enc)
		{
            // This is a substring test on the body name, so any iso-2022 variant matches.
            return enc.BodyName.IndexOf("iso-2022") >= 0;
		}

		public CharsetBase()
		{
		}
	}
}
