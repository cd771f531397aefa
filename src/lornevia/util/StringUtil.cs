/*
 * Splits a string into tokens on a set of separator characters while keeping double-quoted runs
 * together, and replaces every occurrence of a substring, repeating passes until none remain.
 */
using com.ms.vjsharp.lang;
using java.util;

namespace lornevia.util
{
	public sealed class StringUtil 
	{
		public static string[] split(string source, string separator) 
		{
			bool m_flag = true;
			ArrayList arraylist = new ArrayList();
			// Each character of separator separates on its own; a null or empty source or
			// separator, or a separator containing a double quote, yields an empty array.
			if (source != null && StringImpl.length(source) > 0 && separator != null && StringImpl.length(separator) > 0 && StringImpl.indexOf(separator, 34) < 0) 
			{
				bool flag1 = false;
				int num2 = StringImpl.length(source);
				
				char[] ac = new char[num2];
				
				int i = 0;
				
				int j = 0;
				
				StringImpl.getChars(source, 0, StringImpl.length(source), ac, 0);
				
				while (i < ac.Length) 
				{
					// Runs of separators are skipped, so no empty tokens are produced.
					while (i < ac.Length && StringImpl.indexOf(separator, ac[i]) >= 0) 
					{
						i++;
					}
					
					if (i < ac.Length) 
					{
						j = i;
						
						while (j < ac.Length) {		
							if (!flag1 && StringImpl.indexOf(separator, ac[j]) >= 0) {					
								break;
							}					
							// A double quote toggles quoted mode, where separators do not end the
							// token; the quotes stay in it. For source a,"b c" and separators ", "
							// this yields a and "b c".
							if (ac[j] == '"') 
							{	
								flag1 ^= m_flag;
							}
							j++;
						}
						
						string source2 = StringImpl.createString(ac, i, j - i);
						
						arraylist.add(source2);
						
						// j sits on the separator that ended the token, or at the end, so scanning
						// resumes just past it.
						i = j + 1;
					}
				}
			}
			
			string[] result = (string[]) arraylist.toArray(new string[0]);
			
			return result;
		}
		
		public static string replace(string original, string search, string replace) 
        {
            /* If the search string and replacement string are the same, don't do any work
               just returns original, this prevents infinite loops */
            if(StringImpl.equals(search, replace) || StringImpl.length(search) == 0)
                return original;

            string result = original;

            // this section is reponsible for ensuring that the replacement doesn't put a replacement string back in the orginal.
            do
            {
                int offset = 0;
                result = "";

                // Each pass copies the text between matches and puts replace at each one. Passes
                // repeat while matches remain, unless replace itself contains search. For aaa,
                // search aa and replace a, pass one gives aa and pass two gives a.
                for (int i = StringImpl.indexOf(original, search, offset); offset < StringImpl.length(original) && i >= 0; offset = i + StringImpl.length(search), i = StringImpl.indexOf(original, search, offset))
                {
                    result = result + StringImpl.substring(original, offset, i);
                    result = result + replace;
                }

                if (offset < StringImpl.length(original))
                    result = result + StringImpl.substring(original, offset, StringImpl.length(original));

                original = result;
            } while (StringImpl.indexOf(original, search) >= 0 && (replace == null || StringImpl.indexOf(replace, search) < 0)); // have to run over until nothing is found
			
			return result;			
		}
	}
}
