using System;
using com.ms.vjsharp.cor;

namespace lornevia.util{

	public class Performance
	{
		/// <summary>
		/// The elapsed time comes from the native ixtevio.dll. The DLL must be loadable at call time,
		/// or the call throws.
		/// </summary>
		[JavaFlags(265)]
		[System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint="Performance_elapsedTime")]
		public static extern double  elapsedTime();
		
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		virtual public Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
