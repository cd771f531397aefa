using System;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.lang;
using lornevia.util;
using java.lang;
namespace lornevia.data.dicom
{
	
	/// <summary> DICOM tag mandatoriness alphabet:<br>
	/// length constrained into IntEnum union Mandatoriness{<br>
	/// Type1 - 1,<br>
	/// Type2 - 2,<br>
	/// Type3 - 3,<br>
	/// Type1C - 0x31 (Conditional Type 1),<br>
	/// Type2C - 0x2C (Conditional Type 2)<br>
	/// }<br>
	/// <p/>
	/// Inspired from and similar to the implementation used in Java Card's
	/// APDU (Application Processing Data Unit) command header parameter 'CLA' class.
	/// </summary>
	/// <seealso cref="Module.ModuleAttributesBuilder#parseMandatoriness">
	///
	/// </seealso>
    public sealed class Mandatoriness:IntEnum
	{
		public static readonly Mandatoriness _1;
		public static readonly Mandatoriness _1C;
		public static readonly Mandatoriness _2;
		public static readonly Mandatoriness _2C;
		public static readonly Mandatoriness _3;
		public static readonly Mandatoriness _;
		private static Mandatoriness[] hive;
		
		/// <summary> Creates a Mandatoriness object with human name and identifying
		/// byte value.
		/// 
		/// 
		/// </summary>
		/// <param name="name">the human-readable name of the command; useful for
		/// debugging and tracing program logic sequences. may not be <code>null</code>
		///
		/// </param>
		/// <param name="value">the unique ISO-standard value to characterize this APDU
		///
		/// </param>
		private Mandatoriness(System.String name, int value):base(name, value)
		{
		}
		
		
		/// <summary> Returns the instance whose name matches the given string.</summary>
		public static Mandatoriness parse(System.String fmt)
		{
			// Filled lazily rather than in the static constructor. The "empty" instance is left
			// out, so it can never be parsed.
			if (hive == null)
				hive = new Mandatoriness[]{_1, _1C, _2, _2C, _3};
			for (int i = 0; i < hive.Length; i++)
			{
				if (StringImpl.equals(fmt, hive[i].ToString()))
				{
					return hive[i];
				}
			}
			// Matching compares against each instance's ToString, so the accepted inputs follow
			// IntEnum's string form, not the field names.
			throw new java.text.ParseException("invalid 'mandatoriness' value", 0);
		}
		
		static Mandatoriness()
		{
			Mandatoriness._1 = new Mandatoriness("Type1", 1);
			Mandatoriness._1C = new Mandatoriness("Type1C", 49);
			Mandatoriness._2 = new Mandatoriness("Type2", 2);
			Mandatoriness._2C = new Mandatoriness("Type2C", 44);
			Mandatoriness._3 = new Mandatoriness("Type3", 3);
			Mandatoriness._ = new Mandatoriness("empty", 0);
		}
	}
}
