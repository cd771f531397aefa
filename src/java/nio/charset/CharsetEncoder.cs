/*
 * Encodes every remaining char of a CharBuffer in one call, mirroring the decoder. It sizes a byte
 * array by GetMaxByteCount and feeds the chars, from the backing array or a copied array, to a
 * System.Text.Encoder built once in the constructor and flushed on each call. It then wraps just
 * the written bytes in a new ByteBuffer.
 */
using System;
using talvetro.jsharp.util;
using com.ms.vjsharp.lang;

namespace java.nio.charset
{
	public class CharsetEncoder
	{
		/// <exception cref="java.nio.charset.CharacterCodingException"></exception>
		public ByteBuffer encode(CharBuffer @in)
		{
			int available = this.ownerCharset.encoding.GetMaxByteCount(@in.remaining());

			byte[] tmpout;
			int outlen;
			char[] chars;
			int byteCount = available;
			if (byteCount >= 0)
			{
				int byteSize = byteCount;
				tmpout = new byte[byteSize];
			}
			else
			{

				throw new java.lang.NegativeArraySizeException();
			}

			// available is reused here: it first held the worst-case byte count and now holds the
			// number of chars to encode.
			available = @in.remaining();
			if (@in.hasArray())
			{
				outlen = this.encoder.GetBytes(@in.array(), @in.arrayOffset() + @in.position(), available,
					tmpout, 0, true);

				// Only the array path moves the position here; the copy path relies on get to
				// consume the chars.
				@in.position(@in.position() + available);
			}
			else
			{
				int charCount = available;
				if (charCount >= 0)
				{
					int charSize = charCount;
					chars = new char[charSize];
				}
				else
				{

					throw new java.lang.NegativeArraySizeException();
				}
				@in.@get(chars);

				outlen = this.encoder.GetBytes(chars, 0, available, tmpout, 0, true);
			}

			return ByteBuffer.wrap(ByteArray.convert(tmpout, 0, outlen));
		}

		virtual public CharsetEncoder reset()
		{
			return this;
		}

		/// <exception cref="java.lang.CloneNotSupportedException"></exception>
		public virtual System.Object MemberwiseClone()
		{
			System.Object result; ObjectImpl.clone(this); result = base.MemberwiseClone();

			return result;
		}

		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		private Charset ownerCharset;
		private System.Text.Encoder encoder;

		public CharsetEncoder(Charset charset)
			: base()
		{
			this.ownerCharset = charset;
			this.encoder = charset.encoding.GetEncoder();
		}

		public virtual Charset charset()
		{
			return this.ownerCharset;
		}
	}
}
