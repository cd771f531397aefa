/*
 * Wraps a .NET Regex that is built once in the constructor; match reports whether the pattern
 * occurs anywhere in the text, since nothing anchors it to the whole string.
 */
namespace lornevia.application.core.utilities
{
    using System;
    using System.Text.RegularExpressions;	
	
    using lornevia.application.core.exceptions;
	
	public class RegularExpression
	{
		private Regex pattern;
		
		public RegularExpression(System.String expression)
		{
			// Null and empty patterns are rejected here; a syntactically invalid pattern instead
			// makes the Regex constructor throw ArgumentException.
			if ((expression == null) || expression.Equals(""))
				throw new AppIllegalArgumentException("Invalid expression specified.");
			pattern = new Regex(expression);
		}
		
        /// <summary>
        /// A null text makes Regex.Match throw ArgumentNullException.
        /// </summary>
        public virtual bool match(string text)
        {
            return pattern.Match(text).Success;
        }
		
		public new virtual System.Object MemberwiseClone()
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
