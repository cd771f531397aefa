/*
 * Wraps a System.Text.Encoding looked up by name and hands out decoders and encoders bound to it.
 * Two charsets compare equal and hash alike exactly when their encodings do, and name reports the
 * encoding's WebName.
 */
using System;
using System.Text;
using com.ms.vjsharp.lang;

namespace java.nio.charset
{
	public class Charset
	{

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

		public override bool Equals(System.Object o)
		{
			bool result;
			if (o is Charset)
			{
				result = this.encoding.Equals(((Charset)o).encoding);
			}
			else
			{
				result = false;
			}

			return result;
		}

		public override int GetHashCode()
		{
			return this.encoding.GetHashCode();
		}

		virtual public System.String name()
		{
			return this.encoding.WebName;
		}

		public static Charset forName(System.String name)
		{
			// Encoding.GetEncoding throws ArgumentException for a name it does not know, and that
			// exception leaves forName unchanged.
			return new Charset(System.Text.Encoding.GetEncoding(name));
		}

		virtual public CharsetDecoder newDecoder()
		{
			return new CharsetDecoder(this);
		}

		virtual public CharsetEncoder newEncoder()
		{
			return new CharsetEncoder(this);
		}

		public System.Text.Encoding encoding;

		private Charset(System.Text.Encoding encoding)
		{
			this.encoding = encoding;
		}
	}
}
