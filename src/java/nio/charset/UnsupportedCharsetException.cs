/*
 * Unchecked error for a charset that cannot be used, derived from IllegalArgumentException. Its
 * constructors only forward an optional message.
 */
using System;
using com.ms.vjsharp.lang;


namespace java.nio.charset
{
	public class UnsupportedCharsetException : java.lang.IllegalArgumentException
	{
		/// <exception cref="java.lang.CloneNotSupportedException"></exception>
		public override System.Object MemberwiseClone()
		{
			System.Object result;
			result = base.MemberwiseClone();
			ObjectImpl.clone(this);

			return result;
		}

		public UnsupportedCharsetException()
			: base()
		{
		}

		public UnsupportedCharsetException(System.String message)
			: base(message)
		{
		}
	}
}
