// Stand-in for the J# runtime (vjslib): java.text.SimpleDateFormat, formatting a date in the local time zone by a
// Java pattern (G y M d H k K h m s S E D F w W a z Z; text in '' taken as is), with the current culture's month and
// day names.
namespace java.text
{
    using System;
    using System.Globalization;
    using System.Text;

    public class SimpleDateFormat : DateFormat
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly string pattern;

        public SimpleDateFormat() : this("M/d/yy h:mm a")
        {
        }

        public SimpleDateFormat(string pattern)
        {
            if (pattern == null)
            {
                throw new java.lang.NullPointerException();
            }
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '\'')
                {
                    int end = pattern.IndexOf('\'', i + 1);
                    if (end < 0)
                    {
                        throw new java.lang.IllegalArgumentException("Unterminated quote");
                    }
                    i = end;
                }
                else if (((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')) && "GyMdHkKhmsSEDFwWazZ".IndexOf(c) < 0)
                {
                    throw new java.lang.IllegalArgumentException("Illegal pattern character '" + c + "'");
                }
            }
            this.pattern = pattern;
        }

        internal override string formatDate(java.util.Date date)
        {
            DateTime utc = epoch.AddMilliseconds(date.getTime());
            DateTime t = TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.Local);
            DateTimeFormatInfo names = CultureInfo.CurrentCulture.DateTimeFormat;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '\'')
                {
                    int end = pattern.IndexOf('\'', i + 1);
                    sb.Append(end == i + 1 ? "'" : pattern.Substring(i + 1, end - i - 1));
                    i = end;
                    continue;
                }
                if (!((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')))
                {
                    sb.Append(c);
                    continue;
                }
                int count = 1;
                while (i + count < pattern.Length && pattern[i + count] == c)
                {
                    count++;
                }
                i += count - 1;
                appendField(sb, c, count, t, names);
            }
            return sb.ToString();
        }

        private static void appendField(StringBuilder sb, char c, int count, DateTime t, DateTimeFormatInfo names)
        {
            switch (c)
            {
                case 'G':
                    sb.Append("AD");
                    break;
                case 'y':
                    sb.Append(count == 2 ? pad(t.Year % 100, 2) : pad(t.Year, count));
                    break;
                case 'M':
                    if (count >= 4)
                    {
                        sb.Append(names.GetMonthName(t.Month));
                    }
                    else if (count == 3)
                    {
                        sb.Append(names.GetAbbreviatedMonthName(t.Month));
                    }
                    else
                    {
                        sb.Append(pad(t.Month, count));
                    }
                    break;
                case 'd':
                    sb.Append(pad(t.Day, count));
                    break;
                case 'H':
                    sb.Append(pad(t.Hour, count));
                    break;
                case 'k':
                    sb.Append(pad(t.Hour == 0 ? 24 : t.Hour, count));
                    break;
                case 'K':
                    sb.Append(pad(t.Hour % 12, count));
                    break;
                case 'h':
                    sb.Append(pad(t.Hour % 12 == 0 ? 12 : t.Hour % 12, count));
                    break;
                case 'm':
                    sb.Append(pad(t.Minute, count));
                    break;
                case 's':
                    sb.Append(pad(t.Second, count));
                    break;
                case 'S':
                    sb.Append(pad(t.Millisecond, count));
                    break;
                case 'E':
                    sb.Append(count >= 4 ? names.GetDayName(t.DayOfWeek) : names.GetAbbreviatedDayName(t.DayOfWeek));
                    break;
                case 'D':
                    sb.Append(pad(t.DayOfYear, count));
                    break;
                case 'F':
                    sb.Append(pad((t.Day - 1) / 7 + 1, count));
                    break;
                case 'w':
                    sb.Append(pad(CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(t, CalendarWeekRule.FirstDay, DayOfWeek.Sunday), count));
                    break;
                case 'W':
                {
                    int firstDay = (int)new DateTime(t.Year, t.Month, 1).DayOfWeek;
                    sb.Append(pad((t.Day + firstDay - 1) / 7 + 1, count));
                    break;
                }
                case 'a':
                {
                    string designator = t.Hour < 12 ? names.AMDesignator : names.PMDesignator;
                    sb.Append(designator.Length > 0 ? designator : (t.Hour < 12 ? "AM" : "PM"));
                    break;
                }
                case 'z':
                {
                    bool dst = TimeZoneInfo.Local.IsDaylightSavingTime(t);
                    string name = dst ? TimeZoneInfo.Local.DaylightName : TimeZoneInfo.Local.StandardName;
                    sb.Append(count >= 4 ? name : abbreviate(name));
                    break;
                }
                case 'Z':
                {
                    TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(t);
                    sb.Append(offset < TimeSpan.Zero ? '-' : '+');
                    offset = offset.Duration();
                    sb.Append(pad(offset.Hours, 2)).Append(pad(offset.Minutes, 2));
                    break;
                }
            }
        }

        /// <summary>A zone's short name: its initials when the name is spelt out ("Pacific Standard Time": PST).</summary>
        private static string abbreviate(string name)
        {
            if (name.IndexOf(' ') < 0)
            {
                return name;
            }
            StringBuilder sb = new StringBuilder();
            foreach (string word in name.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                sb.Append(char.ToUpperInvariant(word[0]));
            }
            return sb.ToString();
        }

        private static string pad(int value, int count)
        {
            return value.ToString(CultureInfo.InvariantCulture).PadLeft(count, '0');
        }
    }
}
