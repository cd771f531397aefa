/*
 * Encrypts text with Triple DES under a key and IV fixed at construction and returns it as Base64,
 * and turns such Base64 back into text. The two public pairs, encode/decode and
 * encodeUnicode/decodeUnicode, differ only in the text encoding: ASCII for the first, UTF-8 for
 * the second. Both pairs route to one private worker per direction, and each worker builds a fresh
 * transform from the stored key and IV on every call. A round trip therefore needs the same key,
 * IV and pair on both sides.
 */
namespace lornevia.application.c4.services.licensing.Common

{
	
	
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;
	
	/// converts supplied information into encoded, excryted string
	public class SecureConverter
	{
		/// <summary>
		/// Used only to create transforms: its own Key and IV properties are never set, and the
		/// stored arrays are passed to each CreateEncryptor or CreateDecryptor call instead.
		/// </summary>
		private TripleDESCryptoServiceProvider encryptor = null;
		/// <summary>
		/// Held by reference, not copied, so a caller that later changes the array also changes
		/// what this instance encrypts with.
		/// </summary>
		private byte[] secure_key = null;
		private byte[] secure_iv = null;
		
		public SecureConverter(byte[] key, byte[] iv)
		{
			encryptor = new TripleDESCryptoServiceProvider();
			// PKCS7 always adds 1 to 8 bytes to fill the 8-byte block, so 5 text bytes become 8
			// ciphertext bytes and 8 text bytes become 16.
			encryptor.Padding = PaddingMode.PKCS7;
			
			secure_key = key;
			secure_iv = iv;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;System/Exception;")]
		public virtual System.String encode(System.String plaintext)
		{
			SecureConverter _this = this;
			
			System.String encoded = _this.encode(plaintext, false);
			
			return encoded;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;System/Exception;")]
		public virtual System.String encodeUnicode(System.String plaintext)
		{
			SecureConverter _this = this;
			
			System.String encoded = _this.encode(plaintext, true);
			
			return encoded;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;System/Exception;")]
		private System.String encode(System.String plaintext, bool unicode)
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			// Triple DES needs a 16- or 24-byte key and an 8-byte IV; other sizes make this call
			// throw.
			ICryptoTransform ic = encryptor.CreateEncryptor(secure_key, secure_iv);
			CryptoStream cs = new CryptoStream(ms, ic, CryptoStreamMode.Write);
			
			byte[] tmpbyte;
			if (!unicode)
			{
				// ASCIIEncoding turns every non-ASCII character into '?', so this branch only
				// round-trips plain ASCII text; the UTF-8 branch keeps such characters.
				tmpbyte = new System.Text.ASCIIEncoding().GetBytes(plaintext);
			}
			else
			{
				tmpbyte = Encoding.UTF8.GetBytes(plaintext);
			}
			cs.Write(tmpbyte, 0, tmpbyte.Length);
			// Writes the padded last block; without it, ToArray would return the ciphertext
			// without its final block.
			cs.FlushFinalBlock();
			
			byte[] encbytearr = ms.ToArray();
			System.String encoded = System.Convert.ToBase64String(encbytearr);
			cs.Close();
			ms.Close();
			
			return encoded;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;System/Exception;")]
		public virtual System.String decode(System.String encoded)
		{
			SecureConverter _this = this;
			
			System.String plaintext = _this.decode(encoded, false);
			return plaintext;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;System/Exception;")]
		public virtual System.String decodeUnicode(System.String encoded)
		{
			SecureConverter _this = this;
			
			System.String plaintext = _this.decode(encoded, true);
			return plaintext;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;System/Exception;")]
		private System.String decode(System.String encoded, bool unicode)
		{
			// FromBase64String throws FormatException on malformed input, before any decryption
			// starts.
			byte[] bytearr = System.Convert.FromBase64String(encoded);
			System.IO.MemoryStream ms = new System.IO.MemoryStream(bytearr);
			ICryptoTransform ic = encryptor.CreateDecryptor(secure_key, secure_iv);
			CryptoStream cs = new CryptoStream(ms, ic, CryptoStreamMode.Read);
			
			// The ciphertext length is always larger than the plaintext because padding adds at
			// least one byte, so this buffer fits the result and its unused tail stays zero.
			byte[] plainByte = new byte[((System.Int32) ms.Length)];
			int read = cs.Read(plainByte, 0, plainByte.Length);
			
			int length = 0;
			System.String plaintext = null;
			if (!unicode)
			{
				// This branch ignores read and takes bytes up to the first zero byte. For example,
				// 5 text bytes decrypt from 8 ciphertext bytes into an 8-byte buffer, bytes 5 to 7
				// stay zero, and length stops at 5.
				length = 0; for (; length < plainByte.Length && plainByte[length] != 0; length++); plaintext = new System.Text.ASCIIEncoding().GetString(plainByte, 0, length);
			}
			else
			{
				// Only the read bytes are decoded, and characters are counted rather than bytes,
				// so "é" (2 bytes) yields 1 char.
				length = Encoding.UTF8.GetCharCount(plainByte, 0, read);
				char[] unicodechars = new char[length];
				Encoding.UTF8.GetChars(plainByte, 0, read, unicodechars, 0);
				plaintext = new System.String(unicodechars);
			}
			cs.Close();
			ms.Close();
			return plaintext;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual System.Object MemberwiseClone()
		{
			System.Object MemberwiseCloneRetValue = ObjectImpl.clone(this);
			MemberwiseCloneRetValue = base.MemberwiseClone();
			return MemberwiseCloneRetValue;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			System.String ToStringRetValue = ObjectImpl.jloToString(this);
			return ToStringRetValue;
		}
	}
}
