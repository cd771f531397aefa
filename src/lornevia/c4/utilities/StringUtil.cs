/*
 * Splits strings on any character from a separator set, and turns strings, string arrays and int
 * arrays into delimited text and back, with a backslash as the default delimiter. The
 * four-parameter split does all the splitting, and the other overloads and array parsers pass it
 * defaults. dataToString puts a "STRING " or "STRING[] " tag in front of its output, and
 * stringToData reads that tag to choose how to decode the rest.
 */
using System;
using System.Collections;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.c4.utilities
{
	
	/// <summary> 
	/// String helpers for splitting strings and for converting data to and from
	/// a tagged string form.
	/// </summary>
	/// <seealso cref="dataToString(java.lang.Object)">
	/// </seealso>
	/// <seealso cref="stringToData(java.lang.String)">
	/// </seealso>
	[JavaFlags(48)]
	public sealed class StringUtil : System.Object
	{
		public static System.String[] split(System.String source, System.String separator)
		{
			return split(source, separator, true, - 1);
		}
		
		public static System.String[] split(System.String source, System.String separator, int maxPieces)
		{
			return split(source, separator, true, maxPieces);
		}
		
		public static System.String[] split(System.String source, System.String separator, bool collapse)
		{
			return split(source, separator, collapse, - 1);
		}
		
		/// <summary>
		/// Each character of separator counts as a delimiter by itself. A null or empty source or
		/// separator gives an empty array. For example, "a,b,c" with "," and maxPieces 2 gives "a"
		/// and "b,c".
		/// </summary>
		public static System.String[] split(System.String source, System.String separator, bool collapse, int maxPieces)
		{
			java.util.List resultList = new java.util.ArrayList();
			
			if (source != null && source.Length > 0 && separator != null && separator.Length > 0)
			{
				System.String str = source;
				while (str != null)
				{
					// Take separators at the beginning if we're not collapsing repeats.
					while (str.Length > 0 && separator.IndexOf(str[0]) != - 1)
					{
						// Leading delimiters are dropped one at a time. Without collapse, each one
						// adds an empty piece, so "a,,b" gives "a", "", "b" and not "a", "b".
						str = str.Substring(1);
						if (!collapse)
						{
							resultList.add("");
						}
					}
					
					// Find index of next separator.
					int newEnd = - 1;
					for (int i = 1; i < str.Length; i++)
					{
						if (separator.IndexOf(str[i]) != - 1)
						{
							newEnd = i;
							break;
						}
					}
					
					// A maxPieces of 0 or below never matches size + 1, so there is no limit. Once
					// the limit is reached, the rest of the string becomes the last piece,
					// delimiters included.
					if (newEnd > 0 && resultList.size() + 1 != maxPieces)
					{
						resultList.add(str.Substring(0, (newEnd) - (0)));
						str = str.Substring(newEnd + 1);
					}
					else
					{
						// If the string ends with a delimiter, this branch runs on an empty
						// remainder, so "a,b," gives "a", "b", "".
						resultList.add(str);
						str = null;
					}
				}
			}
			
			return (System.String[]) resultList.toArray(new System.String[0]);
		}
		
		public static System.String dataToString(System.Object data)
		{
			return dataToString(data, '\\');
		}
		
		public static System.String dataToString(System.Object data, char sep)
		{
			System.String ret = "";
			if (data != null)
			{
				if (data is System.String)
				{
					ret = "STRING " + ((System.String) data);
					// Carriage returns and line feeds become spaces, so the output stays on one
					// line. stringToData does not restore them.
					ret = (ret.Replace('\r', ' ')).Replace('\n', ' ');
				}
				else if (data is System.String[])
				{
					ret = "STRING[] " + stringArrayToString((System.String[]) data, sep);
				}
				else
				{
					throw new java.lang.IllegalArgumentException("Cannot perform dataToString on (" + ObjectImpl.getClass(data).getName() + ").");
				}
			}

			return ret;
		}
		
		public static System.Object stringToData(System.String data)
		{
			return stringToData(data, '\\');
		}
		
		public static System.Object stringToData(System.String data, char sep)
		{
			System.Object ret = null;
			// data must not be null, because Trim is called on it. Blank text decodes to null,
			// which matches what dataToString gives for null.
			if (System.String.Compare(data.Trim(), "") != 0)
			{
				if (data.StartsWith("STRING ", System.StringComparison.Ordinal))
				{
					ret = data.Substring("STRING ".Length);
				}
				else if (data.StartsWith("STRING[] ", System.StringComparison.Ordinal))
				{
					// Splitting with collapse on means empty array elements are lost. {"a","","b"}
					// is written as a\\b and read back as "a", "b".
					ret = split(data.Substring("STRING[] ".Length), sep.ToString());
				}
				else
				{
					throw new java.lang.IllegalArgumentException("Unknown data format (" + data.Substring(0, data.IndexOf(' ')) + ").");
				}
			}
			return ret;
		}
		
		public static System.String[] stringToStringArray(System.String text)
		{
			return stringToStringArray(text, '\\');
		}
		
		public static System.String[] stringToStringArray(System.String text, char sep)
		{
			return split(text, sep.ToString());
		}
		
		public static System.String stringArrayToString(System.String[] strings)
		{
			return stringArrayToString(strings, '\\');
		}
		
		public static System.String stringArrayToString(System.String[] strings, char sep)
		{
			System.String retvalue = "";
			// The delimiter goes only between elements, and an empty array gives "". Elements that
			// contain the delimiter are not escaped.
			for (int pos = 0; pos < strings.Length; pos++)
			{
				retvalue = retvalue + strings[pos];
				if (pos != strings.Length - 1)
				{
					retvalue = retvalue + sep;
				}
			}

			return retvalue;
		}
		
		public static int[] stringToIntArray(System.String text)
		{
			return stringToIntArray(text, '\\');
		}
		
		public static int[] stringToIntArray(System.String text, char sep)
		{
			System.String[] eachstring = stringToStringArray(text, sep);

			int[] retvalue;
			int i;
			
			retvalue = new int[eachstring.Length];
			for (i = 0; i < eachstring.Length; i++)
			{
				// Each piece must parse as an int. A piece that does not, such as the empty piece
				// left by a trailing delimiter, makes parseInt throw.
				retvalue[i] = java.lang.Integer.parseInt(eachstring[i]);
			}
			return retvalue;
		}
		
		public static System.String intArrayToString(int[] ints)
		{
			return intArrayToString(ints, '\\');
		}
		
		public static System.String intArrayToString(int[] ints, char sep)
		{
			System.String retvalue = "";
			for (int pos = 0; pos < ints.Length; pos++)
			{
				// For example, {1, 2, 3} with the default delimiter gives 1\2\3.
				retvalue = retvalue + (System.Int32) ints[pos];
				if (pos != ints.Length - 1)
				{
					retvalue = retvalue + sep;
				}
			}

			return retvalue;
		}
	}
}
