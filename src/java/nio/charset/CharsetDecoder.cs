/*
 * Decodes every remaining byte of a ByteBuffer in one call. decode sizes a char array by the
 * encoding's worst case and takes the bytes either from the backing array or by copying them out
 * through get. It runs them through a System.Text.Decoder that the constructor creates once, then
 * wraps only the filled chars in a CharBuffer. reset changes no state.
 */
using System;
using talvetro.jsharp.util;
using com.ms.vjsharp.lang;

namespace java.nio.charset
{
	public class CharsetDecoder
	{
		/// <exception cref="java.nio.charset.CharacterCodingException"></exception>
		public CharBuffer decode(ByteBuffer @in)
		{
			int available;

			sbyte[] bytes;
			byte[] tmpin;
			char[] tmpout;

			int outlen;

			available = @in.remaining();

			// GetMaxCharCount is an upper bound, so the array can have spare slots; outlen is
			// later replaced by the real count from GetChars, and only that many chars are
			// wrapped.
			outlen = this.ownerCharset.encoding.GetMaxCharCount(available);
			int charCount = outlen;
			if (charCount >= 0)
			{
				int charSize = charCount;
				tmpout = new char[charSize];
			}
			else
			{
				throw new java.lang.NegativeArraySizeException();
			}
			if (@in.hasArray())
			{
				// Reading from arrayOffset plus position starts at the buffer's own first unread
				// byte even when it shares a larger array. Position is then advanced by hand
				// because nothing here reads through get.
				tmpin = ByteArray.convert(@in.array(), @in.arrayOffset() + @in.position(), available);
				@in.position(@in.position() + available);
			}
			else
			{
				int byteCount = available;
				if (byteCount >= 0)
				{
					int byteSize = byteCount;
					bytes = new sbyte[byteSize];
				}
				else
				{
					throw new java.lang.NegativeArraySizeException();
				}
				// Without a backing array, the bytes are copied out into a temporary sbyte array
				// and converted before decoding.
				@in.@get(bytes, 0, available);
				tmpin = ByteArray.convert(bytes, 0, available);
			}
			// The Decoder is flushed on each call, so a trailing partial sequence from one call
			// is decoded here and does not carry into the next; reset does not touch the Decoder.
			outlen = this.decoder.GetChars(tmpin, 0, available, tmpout, 0, true);

			return CharBuffer.wrap(tmpout, 0, outlen);
		}

		virtual public java.nio.charset.CharsetDecoder reset()
		{
			return this;
		}

		/// <exception cref="java.lang.CloneNotSupportedException"></exception>
		public virtual System.Object MemberwiseClone()
		{
			System.Object result;
			ObjectImpl.clone(this);
			result = base.MemberwiseClone();

			return result;
		}

		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		private java.nio.charset.Charset ownerCharset;
		private System.Text.Decoder decoder;

		public CharsetDecoder(java.nio.charset.Charset charset)
			: base()
		{
			this.ownerCharset = charset;
			this.decoder = charset.encoding.GetDecoder();
		}

		virtual public java.nio.charset.Charset charset()
		{
			return this.ownerCharset;
		}
	}
}
