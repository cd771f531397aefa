/*
 * Checked error for charset coding failures, derived from java.io.IOException. Both constructors
 * forward to the base, the second with a message.
 */
using System;
using com.ms.vjsharp.lang;

namespace java.nio.charset
{
	public class CharacterCodingException : java.io.IOException
	{
		/// <exception cref="java.lang.CloneNotSupportedException"></exception>
		public override System.Object MemberwiseClone()
		{
			System.Object result;
			result = base.MemberwiseClone();
			ObjectImpl.clone(this);

			return result;
		}

		public CharacterCodingException()
			: base()
		{
		}

		public CharacterCodingException(System.String msg)
			: base(msg)
		{
		}
	}
}
