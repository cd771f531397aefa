using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.util
{
	/// <summary>
	/// An implementation of Base64 encoding and decoding scheme. It is common to
	/// send and receive encrypted data of arbitrary form from messaging exchange
	/// platforms. These forms include any combination of alphanumeric characters,
	/// punctuation, control and extended characters. Many common encryption
	/// algorithms produce raw, byte-oriented forms of data that can include any of
	/// these character types. 
	/// 
	/// This problem is trivial when sending raw, binary encoded data that is directly
	/// readable by a host since data is sent as a sequence of octets upon which no
	/// character interpretation is placed. 
	/// 
	/// However, all manner of decipherment devices, communication protocols, and data
	/// validation mechanisms interpret data in the form of octets as characters due
	/// to the prevalence of 8-bit ASCII as an interchange format. Control characters,
	/// punctuation, special characters and most extended characters are converted or
	/// disallowed by most character decoding mechanisms in common practice. This
	/// potentially introduces data loss and ambiguities when using a pure ASCII
	/// interchange format. The only safe choice is to send and receive data in the
	/// Base64 encoding. This codec applies the standard Base64 algorithm to ensure
	/// that encoded data is readable by all decoding equipment using the standard
	/// algorithm.
	/// 
	/// Reference: RFC 2045: ftp://ftp.isi.edu/in-notes/rfc2045.txt
	/// 
	/// Version 2.2
	/// 
	/// </summary>
	public class Base64Codec
	{
		/// <summary> Encodes the given data stream using pure Base64 encoding
		/// for arbitrary, signed byte sequences.
		/// 
		/// </summary>
		/// <param name="data">
		/// A array of signed bytes, each of which are encoding using the
		/// usual signed byte range of (-128..127).
		/// 
		/// </param>
		/// <returns> A string of international ASCII characters in the range of
		/// (A-Za-z0-9+/=)
		/// 
		/// </returns>
		public static System.String encode(sbyte[] data)
		{
			// Reinterprets each signed byte as unsigned, so -1 becomes 255 and the full range
			// round-trips. A null array throws.
			byte[] bytes = new byte[data.Length];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = (byte) data[i];
			// Uses the standard alphabet with '=' padding and no line breaks. Every 3 bytes give 4
			// characters, so 1 byte gives 4 characters ending in "==".
			return System.Convert.ToBase64String(bytes);
		}

		/// <summary>
		/// <see href="http://www.ietf.org/rfc/rfc2045.txt">"MIME Draft"</see>
		/// </summary>
		///
		public static sbyte[] decode(System.String str)
		{
			// Throws FormatException on malformed input and ArgumentNullException on null.
			// Whitespace in the input is skipped.
			byte[] bytes = System.Convert.FromBase64String(str);
			sbyte[] data = new sbyte[bytes.Length];
			for (int i = 0; i < bytes.Length; i++)
				data[i] = (sbyte) bytes[i];
			return data;
		}

		public virtual System.Object MemberwiseClone()
		{
			object o = this;
            com.ms.vjsharp.lang.ObjectImpl.clone(o);
			return base.MemberwiseClone();
		}


		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
