using System;

namespace lornevia.application.ui.studylistbrowser.filters
{
	/// <summary>
	/// Java string operations over .NET strings, as the filter code calls them: equals is ordinal
	/// and false for a null receiver, indexOf is ordinal, substring takes Java's end index.
	/// </summary>
	public class StringSupport
	{
		private StringSupport() {}

		public static bool equals(String s, Object other)
		{
			return s != null && s.Equals(other);
		}

		public static int indexOf(String s, String sub)
		{
			return s.IndexOf(sub, StringComparison.Ordinal);
		}

		public static String substring(String s, int begin)
		{
			return s.Substring(begin);
		}

		public static String substring(String s, int begin, int end)
		{
			return s.Substring(begin, end - begin);
		}

		public static int length(String s)
		{
			return s.Length;
		}

		public static String genCastToString(Object o)
		{
			return o == null ? null : o.ToString();
		}
	}
}
