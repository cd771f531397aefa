using System;
using System.Collections;
namespace lornevia.application.core.utilities
{
	/// <summary>
	/// Static helpers that walk an error chain; the private constructor keeps it from being
	/// instantiated.
	/// </summary>
	public class ExceptionParser
	{
		private static String[] EMPTY_STRING_ARRAY;
		
		private ExceptionParser()
        {
		}
		
		/// <summary>
		/// Provides an exception's inner/cause.
		/// </summary>
		/// <param name="obj">The exception to get the inner/cause from</param>
		/// <returns>The inner of the exception, null if the exception has no inner</returns>
		public static Object inner(Object obj)
        {
			Object cause;
			// Checked in this order so a J# throwable is matched before the broader
			// System.Exception test; any other object has no cause.
			if(obj is java.lang.Throwable)
            {
				cause = ((java.lang.Throwable)obj).InnerException;
			}
            else if(obj is java.lang.Exception)
            {
				cause = ((java.lang.Exception)obj).InnerException;
			}
            else if(obj is System.Exception)
            {
				cause = ((System.Exception)obj).InnerException;
			}
            else
            {
				cause = null;
			}
			
			return cause;
		}
		
		/// <summary>
		/// Parses a throwable (and its inners) message and returns every
		/// message found.
		/// </summary>
		/// <param name="obj">The throwable to parse</param>
		/// <param name="dups">If duplicates should be included</param>
		/// <returns>The messages of every Throwable in the inner structure</returns>
		public static String[] parse(Object obj, bool dups)
        {
			java.util.ArrayList e = new java.util.ArrayList();
			Object current = obj;
			while(current != null)
            {
				// Any non-exception object in the chain contributes its ToString text as the
				// message.
				String m = null;
				if(current is java.lang.Throwable)
                {
					m = ((java.lang.Throwable)current).getMessage();
				}
                else if(current is java.lang.Exception)
                {
					m = ((java.lang.Exception)current).getMessage();
				}
				else if (current is System.Exception)
				{
					m = ((System.Exception)current).Message;
				}
				else
                {
					m = current.ToString();
				}
				// Without dups a message equal to one already collected is dropped, so a chain "A"
				// -> "A" -> "B" yields ["A", "B"]; a null message is kept once.
				if(dups || e.isEmpty() || !e.contains(m))
                {
					e.add(m);
				}
				
				// The loop ends when inner returns null, so a chain that refers back to itself
				// would never end.
				current = inner(current);
			}
			// Passing a zero-length typed array makes toArray return a String[] sized to the list;
			// an empty list gives an empty array, never null.
			return (String[])e.toArray(EMPTY_STRING_ARRAY);
		}
		
		static ExceptionParser()
        {
			{
				EMPTY_STRING_ARRAY = new String[0];
			}
		}
	}
}
