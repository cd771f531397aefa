// Stand-in for the J# runtime (vjslib): com.ms.vjsharp.lang.StringImpl, java.lang.String's methods as statics on a
// .NET string, with Java's behaviour: indices and StringIndexOutOfBoundsException, -1 when not found, ordinal
// comparisons, Java's hashCode, trim of every char up to ' ', bytes in a named Java charset.
namespace com.ms.vjsharp.lang
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public sealed class StringImpl
    {
        private StringImpl()
        {
        }

        public static int length(string s)
        {
            check(s);
            return s.Length;
        }

        public static char charAt(string s, int index)
        {
            check(s);
            if (index < 0 || index >= s.Length)
            {
                throw new java.lang.StringIndexOutOfBoundsException("String index out of range: " + index);
            }
            return s[index];
        }

        public static bool equals(string s, object other)
        {
            check(s);
            string o = other as string;
            return o != null && string.Equals(s, o);
        }

        public static bool equalsIgnoreCase(string s, string other)
        {
            check(s);
            return other != null && string.Equals(s, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Java's order: the difference of the first chars that differ, else of the lengths.</summary>
        public static int compareTo(string s, string other)
        {
            check(s);
            check(other);
            return string.CompareOrdinal(s, other);
        }

        public static int compareTo(string s, object other)
        {
            // A non-string other makes this cast throw .NET's InvalidCastException, where Java's
            // String.compareTo(Object) throws ClassCastException; wrapThrowable turns the one into
            // the other.
            return compareTo(s, (string)other);
        }

        public static int compareToIgnoreCase(string s, string other)
        {
            check(s);
            check(other);
            int n = Math.Min(s.Length, other.Length);
            for (int i = 0; i < n; i++)
            {
                char c1 = s[i];
                char c2 = other[i];
                if (c1 != c2)
                {
                    c1 = char.ToUpperInvariant(c1);
                    c2 = char.ToUpperInvariant(c2);
                    if (c1 != c2)
                    {
                        c1 = char.ToLowerInvariant(c1);
                        c2 = char.ToLowerInvariant(c2);
                        if (c1 != c2)
                        {
                            return c1 - c2;
                        }
                    }
                }
            }
            return s.Length - other.Length;
        }

        /// <summary>Java's String.hashCode: s[0]*31^(n-1) + ... + s[n-1].</summary>
        public static int hashCode(string s)
        {
            check(s);
            int h = 0;
            for (int i = 0; i < s.Length; i++)
            {
                h = unchecked(31 * h + s[i]);
            }
            return h;
        }

        public static string substring(string s, int beginIndex)
        {
            check(s);
            return substring(s, beginIndex, s.Length);
        }

        public static string substring(string s, int beginIndex, int endIndex)
        {
            check(s);
            if (beginIndex < 0)
            {
                throw new java.lang.StringIndexOutOfBoundsException("String index out of range: " + beginIndex);
            }
            if (endIndex > s.Length)
            {
                throw new java.lang.StringIndexOutOfBoundsException("String index out of range: " + endIndex);
            }
            if (beginIndex > endIndex)
            {
                throw new java.lang.StringIndexOutOfBoundsException("String index out of range: " + (endIndex - beginIndex));
            }
            return s.Substring(beginIndex, endIndex - beginIndex);
        }

        public static int indexOf(string s, int ch)
        {
            return indexOf(s, ch, 0);
        }

        public static int indexOf(string s, int ch, int fromIndex)
        {
            check(s);
            if (fromIndex < 0)
            {
                fromIndex = 0;
            }
            if (fromIndex >= s.Length || ch < 0 || ch > char.MaxValue)
            {
                return -1;
            }
            return s.IndexOf((char)ch, fromIndex);
        }

        public static int indexOf(string s, string str)
        {
            return indexOf(s, str, 0);
        }

        public static int indexOf(string s, string str, int fromIndex)
        {
            check(s);
            check(str);
            if (fromIndex < 0)
            {
                fromIndex = 0;
            }
            if (fromIndex > s.Length)
            {
                return str.Length == 0 ? s.Length : -1;
            }
            return s.IndexOf(str, fromIndex, StringComparison.Ordinal);
        }

        public static int lastIndexOf(string s, int ch)
        {
            check(s);
            return lastIndexOf(s, ch, s.Length - 1);
        }

        public static int lastIndexOf(string s, int ch, int fromIndex)
        {
            check(s);
            if (fromIndex >= s.Length)
            {
                fromIndex = s.Length - 1;
            }
            if (fromIndex < 0 || ch < 0 || ch > char.MaxValue)
            {
                return -1;
            }
            return s.LastIndexOf((char)ch, fromIndex);
        }

        public static int lastIndexOf(string s, string str)
        {
            check(s);
            return lastIndexOf(s, str, s.Length);
        }

        public static int lastIndexOf(string s, string str, int fromIndex)
        {
            check(s);
            check(str);
            int start = Math.Min(fromIndex, s.Length - str.Length);
            for (int i = start; i >= 0; i--)
            {
                if (string.CompareOrdinal(s, i, str, 0, str.Length) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        public static bool startsWith(string s, string prefix)
        {
            return startsWith(s, prefix, 0);
        }

        public static bool startsWith(string s, string prefix, int toffset)
        {
            check(s);
            check(prefix);
            if (toffset < 0 || toffset > s.Length - prefix.Length)
            {
                return false;
            }
            return string.CompareOrdinal(s, toffset, prefix, 0, prefix.Length) == 0;
        }

        public static bool endsWith(string s, string suffix)
        {
            check(s);
            check(suffix);
            return startsWith(s, suffix, s.Length - suffix.Length);
        }

        public static bool regionMatches(string s, int toffset, string other, int ooffset, int len)
        {
            return regionMatches(s, false, toffset, other, ooffset, len);
        }

        public static bool regionMatches(string s, bool ignoreCase, int toffset, string other, int ooffset, int len)
        {
            check(s);
            check(other);
            if (ooffset < 0 || toffset < 0 || toffset > (long)s.Length - len || ooffset > (long)other.Length - len)
            {
                return false;
            }
            if (len <= 0)
            {
                return true;
            }
            return string.Compare(s, toffset, other, ooffset, len,
                ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0;
        }

        /// <summary>Java's trim: drops every char up to ' ' from both ends.</summary>
        public static string trim(string s)
        {
            check(s);
            int start = 0;
            int end = s.Length;
            while (start < end && s[start] <= ' ')
            {
                start++;
            }
            while (start < end && s[end - 1] <= ' ')
            {
                end--;
            }
            return start > 0 || end < s.Length ? s.Substring(start, end - start) : s;
        }

        public static string toUpperCase(string s)
        {
            check(s);
            // This upper-cases by the invariant culture, while Java's String.toUpperCase() follows
            // the default locale, so results can differ under a locale with its own casing rules.
            return s.ToUpperInvariant();
        }

        public static string toLowerCase(string s)
        {
            check(s);
            // This also uses the invariant culture, where Java's toLowerCase() follows the default
            // locale.
            return s.ToLowerInvariant();
        }

        public static string replace(string s, char oldChar, char newChar)
        {
            check(s);
            return s.Replace(oldChar, newChar);
        }

        public static string concat(string s, string str)
        {
            check(s);
            check(str);
            return s + str;
        }

        public static char[] toCharArray(string s)
        {
            check(s);
            return s.ToCharArray();
        }

        public static void getChars(string s, int srcBegin, int srcEnd, char[] dst, int dstBegin)
        {
            check(s);
            if (srcBegin < 0 || srcEnd > s.Length || srcBegin > srcEnd)
            {
                throw new java.lang.StringIndexOutOfBoundsException("String index out of range: " + (srcBegin < 0 ? srcBegin : srcEnd));
            }
            if (dst == null)
            {
                throw new java.lang.NullPointerException();
            }
            if (dstBegin < 0 || dstBegin + (srcEnd - srcBegin) > dst.Length)
            {
                throw new java.lang.ArrayIndexOutOfBoundsException();
            }
            s.CopyTo(srcBegin, dst, dstBegin, srcEnd - srcBegin);
        }

        /// <summary>The string in the platform's default charset (J#'s: the Windows ANSI code page).</summary>
        public static sbyte[] getBytes(string s)
        {
            check(s);
            return toSigned(defaultEncoding().GetBytes(s));
        }

        public static sbyte[] getBytes(string s, string charsetName)
        {
            check(s);
            return toSigned(encode(s, charsetName));
        }

        public static string createString()
        {
            return "";
        }

        public static string createString(string original)
        {
            check(original);
            return original;
        }

        public static string createString(char[] value)
        {
            // A null array gives an empty string here, because .NET's string constructor treats
            // null as empty; Java's String(char[]) throws NullPointerException instead.
            return new string(value);
        }

        public static string createString(char[] value, int offset, int count)
        {
            checkRange(value == null ? 0 : value.Length, offset, count, value);
            return new string(value, offset, count);
        }

        public static string createString(sbyte[] bytes)
        {
            check(bytes);
            return createString(bytes, 0, bytes.Length);
        }

        public static string createString(sbyte[] bytes, int offset, int length)
        {
            checkRange(bytes == null ? 0 : bytes.Length, offset, length, bytes);
            return defaultEncoding().GetString((byte[])(Array)bytes, offset, length);
        }

        public static string createString(sbyte[] bytes, string charsetName)
        {
            check(bytes);
            return createString(bytes, 0, bytes.Length, charsetName);
        }

        public static string createString(sbyte[] bytes, int offset, int length, string charsetName)
        {
            checkRange(bytes == null ? 0 : bytes.Length, offset, length, bytes);
            return decode((byte[])(Array)bytes, offset, length, charsetName);
        }

        public static string createString(java.lang.StringBuffer buffer)
        {
            // A null buffer throws .NET's NullReferenceException here rather than
            // java.lang.NullPointerException, which Java's String(StringBuffer) throws.
            return buffer.ToString();
        }

        private static void check(object o)
        {
            if (o == null)
            {
                throw new java.lang.NullPointerException();
            }
        }

        private static void checkRange(int length, int offset, int count, object array)
        {
            check(array);
            if (offset < 0 || count < 0 || offset > length - count)
            {
                throw new java.lang.StringIndexOutOfBoundsException("String index out of range: " + (offset + count));
            }
        }

        private static sbyte[] toSigned(byte[] bytes)
        {
            return (sbyte[])(Array)bytes;
        }

        public static string valueOf(object obj)
        {
            if (obj == null)
            {
                return "null";
            }
            if (obj is bool)
            {
                return valueOf((bool)obj);
            }
            if (obj is double)
            {
                return valueOf((double)obj);
            }
            if (obj is float)
            {
                return valueOf((float)obj);
            }
            return obj.ToString();
        }

        public static string valueOf(char[] data)
        {
            // As in createString(char[]), null gives an empty string, not Java's
            // NullPointerException.
            return new string(data);
        }

        public static string valueOf(char[] data, int offset, int count)
        {
            return createString(data, offset, count);
        }

        public static string valueOf(bool b)
        {
            return b ? "true" : "false";
        }

        public static string valueOf(char c)
        {
            return c.ToString();
        }

        public static string valueOf(int i)
        {
            return java.lang.Integer.toString(i);
        }

        public static string valueOf(long l)
        {
            return java.lang.Long.toString(l);
        }

        public static string valueOf(float f)
        {
            return java.lang.Float.toString(f);
        }

        public static string valueOf(double d)
        {
            return java.lang.Double.toString(d);
        }

        private static Encoding defaultCharset;

        internal static Encoding defaultEncoding()
        {
            if (defaultCharset == null)
            {
                try
                {
                    // The stub fixes the default at code page 1252 whatever code page the system
                    // uses. Where GetEncoding cannot supply that page, for example on a runtime
                    // with no code-page provider registered (it throws NotSupportedException), the
                    // stub falls back to code page 28591.
                    defaultCharset = Encoding.GetEncoding(1252);
                }
                catch (Exception)
                {
                    defaultCharset = Encoding.GetEncoding(28591);
                }
            }
            return defaultCharset;
        }

        /// <summary>
        /// UnicodeLittle maps here to little-endian with no byte-order mark, unlike Java, whose
        /// UnicodeLittle charset writes a little-endian mark before the chars; marked() covers only
        /// the big-endian names.
        /// </summary>
        private static readonly Dictionary<string, string> javaNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "UTF8", "utf-8" },
            { "UTF7", "utf-7" },
            { "ISO8859_1", "iso-8859-1" },
            { "8859_1", "iso-8859-1" },
            { "ISO-Latin-1", "iso-8859-1" },
            { "ASCII", "us-ascii" },
            { "UnicodeBigUnmarked", "utf-16BE" },
            { "UnicodeLittleUnmarked", "utf-16LE" },
            { "UnicodeLittle", "utf-16LE" },
        };

        /// <summary>Java's charsets that begin their bytes with a big-endian byte-order mark.</summary>
        private static bool marked(string charsetName)
        {
            return string.Equals(charsetName, "UTF-16", StringComparison.OrdinalIgnoreCase)
                || string.Equals(charsetName, "Unicode", StringComparison.OrdinalIgnoreCase)
                || string.Equals(charsetName, "UnicodeBig", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The .NET encoding of a Java charset name (Java's own names, "Cp" or "MS" and a code page, or a
        /// name .NET knows); UnsupportedEncodingException when there is none.</summary>
        internal static Encoding encoding(string charsetName)
        {
            if (charsetName == null)
            {
                throw new java.lang.NullPointerException();
            }
            if (marked(charsetName) || string.Equals(charsetName, "UTF-16BE", StringComparison.OrdinalIgnoreCase))
            {
                return new UnicodeEncoding(true, false);
            }
            string name;
            if (!javaNames.TryGetValue(charsetName, out name))
            {
                name = charsetName;
            }
            if (string.Equals(name, "utf-16LE", StringComparison.OrdinalIgnoreCase))
            {
                return new UnicodeEncoding(false, false);
            }
            if (string.Equals(name, "utf-8", StringComparison.OrdinalIgnoreCase))
            {
                return new UTF8Encoding(false);
            }
            try
            {
                int codePage;
                if ((name.StartsWith("Cp", StringComparison.OrdinalIgnoreCase) && int.TryParse(name.Substring(2), out codePage))
                    || (name.StartsWith("MS", StringComparison.OrdinalIgnoreCase) && int.TryParse(name.Substring(2), out codePage)))
                {
                    return Encoding.GetEncoding(codePage);
                }
                return Encoding.GetEncoding(name);
            }
            catch (ArgumentException)
            {
                throw new java.io.UnsupportedEncodingException(charsetName);
            }
            catch (NotSupportedException)
            {
                throw new java.io.UnsupportedEncodingException(charsetName);
            }
        }

        /// <summary>The bytes of s in a Java charset, with the byte-order mark that "UTF-16" writes.</summary>
        internal static byte[] encode(string s, string charsetName)
        {
            byte[] bytes = encoding(charsetName).GetBytes(s);
            if (!marked(charsetName))
            {
                return bytes;
            }
            byte[] withMark = new byte[bytes.Length + 2];
            withMark[0] = 0xFE;
            withMark[1] = 0xFF;
            Array.Copy(bytes, 0, withMark, 2, bytes.Length);
            return withMark;
        }

        /// <summary>The chars of bytes in a Java charset; for "UTF-16" a byte-order mark chooses the byte order.
        /// </summary>
        internal static string decode(byte[] bytes, int offset, int length, string charsetName)
        {
            Encoding e = encoding(charsetName);
            if (marked(charsetName) && length >= 2)
            {
                if (bytes[offset] == 0xFE && bytes[offset + 1] == 0xFF)
                {
                    offset += 2;
                    length -= 2;
                }
                else if (bytes[offset] == 0xFF && bytes[offset + 1] == 0xFE)
                {
                    e = new UnicodeEncoding(false, false);
                    offset += 2;
                    length -= 2;
                }
            }
            return e.GetString(bytes, offset, length);
        }
    }
}
