/*
 * Holds integer tag constants for context attributes in a sealed class that cannot be
 * instantiated; the first three values run consecutively from 0x400D1000.
 */
using System;
using Debug = System.Diagnostics.Debug;
using lornevia.imaging;
using lornevia.toolkit.imaging;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.imaging
{

	public sealed class ContextTag
	{

		public const int Object = 0x400D1000;

		public const int Bulk = 0x400D1001;

		public const int ScalarMultiplier = 0x400D1002;

		[JavaFlags(24)]
		public const int DisplayShutterRoot = 0x400D100A;

		public const int DisplayOrientation = 0x20075310;

		/// <summary>
		/// The private constructor stops instances from being created.
		/// </summary>
		private ContextTag()
		{
		}

		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}

}
