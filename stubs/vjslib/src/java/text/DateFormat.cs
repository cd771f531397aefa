// Stand-in for the J# runtime (vjslib): java.text.DateFormat, the base of the date formats; its style instances are
// SimpleDateFormats with Java's patterns for each style (SHORT "M/d/yy h:mm a" to FULL "EEEE, MMMM d, yyyy h:mm:ss a z").
namespace java.text
{
    public abstract class DateFormat : Format
    {
        public const int FULL = 0;
        public const int LONG = 1;
        public const int MEDIUM = 2;
        public const int SHORT = 3;
        public const int DEFAULT = MEDIUM;

        private static readonly string[] datePatterns = { "EEEE, MMMM d, yyyy", "MMMM d, yyyy", "MMM d, yyyy", "M/d/yy" };
        private static readonly string[] timePatterns = { "h:mm:ss a z", "h:mm:ss a z", "h:mm:ss a", "h:mm a" };

        public string format(java.util.Date date)
        {
            return formatDate(date);
        }

        internal abstract string formatDate(java.util.Date date);

        /// <summary>The date that the text from its start gives; ParseException where it gives none.</summary>
        public virtual java.util.Date parse(string source)
        {
            int[] pos = { 0 };
            java.util.Date date = parseDate(source, pos);
            if (date == null)
            {
                throw new ParseException("Unparseable date: \"" + source + "\"", pos[0]);
            }
            return date;
        }

        /// <summary>Parses from pos[0]; on failure gives null with pos[0] at the error.</summary>
        internal abstract java.util.Date parseDate(string source, int[] pos);

        /// <summary>A Date, or a Number of milliseconds since 1970.</summary>
        internal override string formatObject(object obj)
        {
            java.util.Date date = obj as java.util.Date;
            if (date != null)
            {
                return formatDate(date);
            }
            java.lang.Number n = obj as java.lang.Number;
            if (n != null)
            {
                return formatDate(new java.util.Date(n.longValue()));
            }
            throw new java.lang.IllegalArgumentException("Cannot format given Object as a Date");
        }

        public static DateFormat getDateTimeInstance()
        {
            return getDateTimeInstance(DEFAULT, DEFAULT);
        }

        public static DateFormat getDateTimeInstance(int dateStyle, int timeStyle)
        {
            return new SimpleDateFormat(datePatterns[checkStyle(dateStyle)] + " " + timePatterns[checkStyle(timeStyle)]);
        }

        internal static DateFormat getDateInstance(int style)
        {
            return new SimpleDateFormat(datePatterns[checkStyle(style)]);
        }

        internal static DateFormat getTimeInstance(int style)
        {
            return new SimpleDateFormat(timePatterns[checkStyle(style)]);
        }

        private static int checkStyle(int style)
        {
            if (style < FULL || style > SHORT)
            {
                throw new java.lang.IllegalArgumentException("Illegal style " + style);
            }
            return style;
        }
    }
}
