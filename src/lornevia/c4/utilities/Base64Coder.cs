namespace lornevia.c4.utilities
{

	using System;

	/// <summary>	A base 64 coder. </summary>
	public class Base64Coder {

		/// <summary>	Encodes. </summary>
		///
		/// <param name="data">	The data. </param>
		///
		/// <returns>	A string. </returns>
		public static string encode(sbyte[] data) {
			int c = data.Length;
			byte[] _temp = new byte [ c ];
			// The sbyte and byte copies share one bit pattern, so -1 travels as 0xFF and Base64
			// sees the raw bytes unchanged.
			Buffer.BlockCopy(data, 0, _temp, 0, data.Length);
			return Convert.ToBase64String(_temp);
		}

		/// <summary>	Decodes. </summary>
		///
		/// <param name="str">	The string. </param>
		///
		/// <returns>	sbyte[]. </returns>
		public static sbyte[] decode(string str) {  
			// Invalid Base64 text makes FromBase64String throw before any copy is made.
			byte[] temp = Convert.FromBase64String(str);
			sbyte[] ret = new sbyte [ temp.Length ];
			Buffer.BlockCopy(temp, 0, ret, 0, temp.Length);
			return ret;
		}
	}
}
