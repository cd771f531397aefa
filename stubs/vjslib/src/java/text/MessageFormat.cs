// Stand-in for the J# runtime (vjslib): java.text.MessageFormat, filling "{n}" elements of a pattern with the
// arguments, as Java does: "{n,number[,integer|percent|pattern]}", "{n,date|time[,short|medium|long|full|pattern]}";
// text in single quotes is taken as is ("''" is one quote); a number without a format gets NumberFormat's default, a
// Date "M/d/yy h:mm a"; an argument the array lacks leaves "{n}" standing.
namespace java.text
{
    using System.Collections.Generic;
    using System.Text;

    public class MessageFormat : Format
    {
        private sealed class Element
        {
            internal int offset;
            internal int argument;
            internal Format format;
        }

        private string text;
        private Element[] elements;

        public MessageFormat(string pattern)
        {
            applyPattern(pattern);
        }

        public virtual void applyPattern(string pattern)
        {
            StringBuilder sb = new StringBuilder();
            List<Element> list = new List<Element>();
            bool quoted = false;
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '\'')
                {
                    if (i + 1 < pattern.Length && pattern[i + 1] == '\'')
                    {
                        sb.Append('\'');
                        i++;
                    }
                    else
                    {
                        quoted = !quoted;
                    }
                }
                else if (c == '{' && !quoted)
                {
                    int end = closingBrace(pattern, i);
                    Element e = parseElement(pattern.Substring(i + 1, end - i - 1));
                    e.offset = sb.Length;
                    list.Add(e);
                    i = end;
                }
                else
                {
                    sb.Append(c);
                }
            }
            text = sb.ToString();
            elements = list.ToArray();
        }

        private static int closingBrace(string pattern, int open)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = open; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == '{')
                {
                    depth++;
                }
                else if (!quoted && c == '}' && --depth == 0)
                {
                    return i;
                }
            }
            throw new java.lang.IllegalArgumentException("Unmatched braces in the pattern.");
        }

        private static Element parseElement(string spec)
        {
            string[] parts = spec.Split(new char[] { ',' }, 3);
            Element e = new Element();
            if (!int.TryParse(parts[0].Trim(), System.Globalization.NumberStyles.None,
                              System.Globalization.CultureInfo.InvariantCulture, out e.argument))
            {
                throw new java.lang.IllegalArgumentException("can't parse argument number: " + parts[0]);
            }
            if (parts.Length == 1)
            {
                return e;
            }
            string type = parts[1].Trim().ToLowerInvariant();
            string style = parts.Length > 2 ? parts[2] : null;
            string key = style == null ? "" : style.Trim().ToLowerInvariant();
            switch (type)
            {
                case "number":
                    // The currency style gets the plain number format here, with no currency
                    // symbol, unlike Java, which uses its currency instance.
                    if (key.Length == 0 || key == "currency")
                    {
                        e.format = NumberFormat.getInstance();
                    }
                    else if (key == "integer")
                    {
                        e.format = new DecimalFormat("#,##0");
                    }
                    else if (key == "percent")
                    {
                        e.format = new DecimalFormat("#,##0%");
                    }
                    else
                    {
                        e.format = new DecimalFormat(style);
                    }
                    break;
                case "date":
                case "time":
                {
                    int dateStyle = styleOf(key);
                    if (dateStyle < 0)
                    {
                        e.format = new SimpleDateFormat(style);
                    }
                    else
                    {
                        e.format = type == "date" ? DateFormat.getDateInstance(dateStyle) : DateFormat.getTimeInstance(dateStyle);
                    }
                    break;
                }
                // A choice element ("{n,choice,...}") lands here and throws, unlike Java, which
                // builds a ChoiceFormat for it.
                default:
                    throw new java.lang.IllegalArgumentException("unknown format type: " + parts[1]);
            }
            return e;
        }

        private static int styleOf(string key)
        {
            switch (key)
            {
                case "":
                case "medium":
                    return DateFormat.MEDIUM;
                case "short":
                    return DateFormat.SHORT;
                case "long":
                    return DateFormat.LONG;
                case "full":
                    return DateFormat.FULL;
            }
            return -1;
        }

        /// <summary>Sets the format of the element at formatElementIndex, counting from the pattern's start.</summary>
        public virtual void setFormat(int formatElementIndex, Format newFormat)
        {
            elements[formatElementIndex].format = newFormat;
        }

        internal override string formatObject(object arguments)
        {
            object[] args = (object[])arguments;
            StringBuilder sb = new StringBuilder();
            int last = 0;
            foreach (Element e in elements)
            {
                sb.Append(text, last, e.offset - last);
                last = e.offset;
                if (args == null || e.argument >= args.Length)
                {
                    sb.Append('{').Append(e.argument).Append('}');
                    continue;
                }
                object arg = args[e.argument];
                if (arg == null)
                {
                    sb.Append("null");
                }
                else if (e.format != null)
                {
                    sb.Append(e.format.format(arg));
                }
                else if (isNumber(arg))
                {
                    sb.Append(NumberFormat.getInstance().format(arg));
                }
                else if (arg is java.util.Date)
                {
                    sb.Append(DateFormat.getDateTimeInstance(DateFormat.SHORT, DateFormat.SHORT).format(arg));
                }
                else
                {
                    sb.Append(arg.ToString());
                }
            }
            sb.Append(text, last, text.Length - last);
            return sb.ToString();
        }

        private static bool isNumber(object arg)
        {
            return arg is java.lang.Number || arg is int || arg is long || arg is short || arg is sbyte || arg is byte
                || arg is double || arg is float || arg is decimal || arg is ushort || arg is uint || arg is ulong;
        }

        public static string format(string pattern, object[] arguments)
        {
            return new MessageFormat(pattern).format((object)arguments);
        }
    }
}
