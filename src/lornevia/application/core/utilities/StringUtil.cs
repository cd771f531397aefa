namespace lornevia.application.core.utilities
{
	using System;

    using java.lang;
    using System = global::System;
    using lornevia.util;
    
	/// <summary>
	/// Forwards to lornevia.util.StringUtil; both methods are marked obsolete, so callers get a
	/// compiler warning.
	/// </summary>
	public sealed class StringUtil
	{
		/// <summary>
		/// Results, including null and empty input, are exactly those of
		/// lornevia.util.StringUtil.split.
		/// </summary>
		[System.ObsoleteAttribute()]
		public static System.String[] split(System.String source, System.String separator)
		{
            string[] _array = lornevia.util.StringUtil.split(source, separator);
			return _array;
        }
		
		/// <summary>
		/// Delegates straight to lornevia.util.StringUtil.replace with the same arguments.
		/// </summary>
		[System.ObsoleteAttribute()]
		public static System.String replace(System.String original, System.String search, System.String replace)
		{
            System.String _result = lornevia.util.StringUtil.replace(original, search, replace);
            return _result;
        }

        public new System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
	
        public override System.String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
	}
}
