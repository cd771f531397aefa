// Stand-in for the J# runtime (vjslib): java.lang.Character, the box of a char and Java's char classification.
namespace java.lang
{
    using global::System.Globalization;

    [global::System.Serializable]
    public sealed class Character : Comparable
    {
        public const int MIN_RADIX = 2;
        public const int MAX_RADIX = 36;
        public const char MIN_VALUE = '\u0000';
        public const char MAX_VALUE = '\uffff';
        public static readonly Class TYPE = Class.FromType(typeof(char));

        private readonly char value;

        public Character(char value)
        {
            this.value = value;
        }

        public char charValue()
        {
            return value;
        }

        public static Character valueOf(char c)
        {
            return new Character(c);
        }

        public static string toString(char c)
        {
            return c.ToString();
        }

        /// <summary>Java's whitespace: Unicode space, line and paragraph separators except the no-break spaces, and
        /// the controls \t \n \u000B \f \r \u001C-\u001F.</summary>
        public static bool isWhitespace(char ch)
        {
            if ((ch >= '\u0009' && ch <= '\u000D') || (ch >= '\u001C' && ch <= '\u001F'))
            {
                return true;
            }
            if (ch == '\u00A0' || ch == '\u2007' || ch == '\u202F')
            {
                return false;
            }
            UnicodeCategory c = char.GetUnicodeCategory(ch);
            return c == UnicodeCategory.SpaceSeparator || c == UnicodeCategory.LineSeparator
                || c == UnicodeCategory.ParagraphSeparator;
        }

        public static bool isSpaceChar(char ch)
        {
            UnicodeCategory c = char.GetUnicodeCategory(ch);
            return c == UnicodeCategory.SpaceSeparator || c == UnicodeCategory.LineSeparator
                || c == UnicodeCategory.ParagraphSeparator;
        }

        public static bool isDigit(char ch)
        {
            return char.IsDigit(ch);
        }

        public static bool isLetter(char ch)
        {
            return char.IsLetter(ch);
        }

        public static bool isLetterOrDigit(char ch)
        {
            return char.IsLetterOrDigit(ch);
        }

        public static bool isUpperCase(char ch)
        {
            return char.IsUpper(ch);
        }

        public static bool isLowerCase(char ch)
        {
            return char.IsLower(ch);
        }

        public static bool isISOControl(char ch)
        {
            return ch <= '\u001F' || (ch >= '\u007F' && ch <= '\u009F');
        }

        public static char toLowerCase(char ch)
        {
            return char.ToLowerInvariant(ch);
        }

        public static char toUpperCase(char ch)
        {
            return char.ToUpperInvariant(ch);
        }

        /// <summary>The value of ch as a digit of the radix, or -1.</summary>
        public static int digit(char ch, int radix)
        {
            if (radix < MIN_RADIX || radix > MAX_RADIX)
            {
                return -1;
            }
            int value;
            if (ch >= '0' && ch <= '9')
            {
                value = ch - '0';
            }
            else if (ch >= 'a' && ch <= 'z')
            {
                value = ch - 'a' + 10;
            }
            else if (ch >= 'A' && ch <= 'Z')
            {
                value = ch - 'A' + 10;
            }
            else if (char.IsDigit(ch))
            {
                value = (int)char.GetNumericValue(ch);
            }
            else
            {
                return -1;
            }
            return value < radix ? value : -1;
        }

        /// <summary>The lower-case character of a digit of the radix, or '\0'.</summary>
        public static char forDigit(int digit, int radix)
        {
            if (digit >= radix || digit < 0 || radix < MIN_RADIX || radix > MAX_RADIX)
            {
                return '\0';
            }
            return digit < 10 ? (char)('0' + digit) : (char)('a' - 10 + digit);
        }

        public int compareTo(Character other)
        {
            return value - other.value;
        }

        public int compareTo(object o)
        {
            return compareTo((Character)o);
        }

        public override bool Equals(object obj)
        {
            Character other = obj as Character;
            return other != null && other.value == value;
        }

        public override int GetHashCode()
        {
            return value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
