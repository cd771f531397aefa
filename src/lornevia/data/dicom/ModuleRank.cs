using System;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.lang;
using lornevia.util;
using java.lang;
namespace lornevia.data.dicom
{
	
	
	/// <summary> Helps access the 'U C M' type constant for all modules of a Serie / Image / Patient.</summary>
	/// <seealso cref="Module.ModuleAttributesBuilder#parseModuleRank">
	///
	/// </seealso>
	public sealed class ModuleRank:IntEnum
	{
		public static readonly ModuleRank M = new ModuleRank("M", 'M');
		public static readonly ModuleRank C = new ModuleRank("C", 'C');
		public static readonly ModuleRank U = new ModuleRank("U", 'U');
		/// <param name="name">the human read-able name for this segment, from [UCM]
		///
		/// </param>
		/// <param name="value">the BER constant coding
		///
		/// </param>
		private ModuleRank(System.String name, int value):base(name, value)
		{
		}
		
		public static ModuleRank parse(System.String fmt)
		{
			ModuleRank rank;
			if (StringImpl.equals(fmt, M.ToString()))
				rank = M;
			else if (StringImpl.equals(fmt, C.ToString()))
				rank = C;
			else if (StringImpl.equals(fmt, U.ToString()))
				rank = U;
			else 
				throw new java.text.ParseException("Invalid 'ModuleRank' value.", 0);
			return rank;
		}
	}
}
