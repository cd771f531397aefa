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
                    // Inside quotes a doubled quote is not turned into one: "'o''clock'" gives
                    // "oclock" here, unlike Java, which gives "o'clock"; only a bare "''" gives a
                    // single quote. parseDate reads quoted literals the same way.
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

        /// <summary>
        /// Reads the fields of the pattern from the text, leniently as Java does (a field out of range rolls
        /// over into the next larger one). A numeric field that abuts the next field takes as many digits as
        /// the pattern letters; otherwise it takes every digit there is. Time zones: Z (+hhmm) and z (GMT,
        /// UTC, GMT+hh:mm or the local zone's names); without one the time is local.
        /// </summary>
        internal override java.util.Date parseDate(string source, int[] pos)
        {
            DateTimeFormatInfo names = CultureInfo.CurrentCulture.DateTimeFormat;
            int year = 1970, month = 1, day = 1, hour = 0, minute = 0, second = 0, milli = 0, pm = -1;
            int? offsetMinutes = null;
            int at = pos[0];
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '\'')
                {
                    int end = pattern.IndexOf('\'', i + 1);
                    string literal = end == i + 1 ? "'" : pattern.Substring(i + 1, end - i - 1);
                    if (string.CompareOrdinal(source, at, literal, 0, literal.Length) != 0)
                    {
                        pos[0] = at;
                        return null;
                    }
                    at += literal.Length;
                    i = end;
                    continue;
                }
                if (!((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')))
                {
                    if (at >= source.Length || source[at] != c)
                    {
                        pos[0] = at;
                        return null;
                    }
                    at++;
                    continue;
                }
                int count = 1;
                while (i + count < pattern.Length && pattern[i + count] == c)
                {
                    count++;
                }
                i += count - 1;
                bool abuts = i + 1 < pattern.Length && char.IsLetter(pattern[i + 1]);
                if ((c == 'M' && count >= 3) || c == 'E' || c == 'a' || c == 'G')
                {
                    string[] words = c == 'M' ? names.MonthNames : c == 'E' ? names.DayNames : c == 'a'
                        ? new string[] { names.AMDesignator.Length > 0 ? names.AMDesignator : "AM", names.PMDesignator.Length > 0 ? names.PMDesignator : "PM" }
                        : new string[] { "BC", "AD" };
                    string[] shortWords = c == 'M' ? names.AbbreviatedMonthNames : c == 'E' ? names.AbbreviatedDayNames : words;
                    int found = -1, length = 0;
                    for (int w = 0; w < words.Length; w++)
                    {
                        foreach (string word in new string[] { words[w], shortWords[w] })
                        {
                            if (word.Length > length && string.Compare(source, at, word, 0, word.Length, true, CultureInfo.CurrentCulture) == 0)
                            {
                                found = w;
                                length = word.Length;
                            }
                        }
                    }
                    if (found < 0)
                    {
                        pos[0] = at;
                        return null;
                    }
                    at += length;
                    // Only the month and the AM/PM marker are kept. A parsed era is matched but
                    // not used, so "BC" leaves the year AD, unlike Java, which counts it as a year
                    // before 1.
                    if (c == 'M')
                    {
                        month = found + 1;
                    }
                    else if (c == 'a')
                    {
                        pm = found;
                    }
                    continue;
                }
                if (c == 'z' || c == 'Z')
                {
                    int sign = 0;
                    int start = at;
                    if (string.CompareOrdinal(source, at, "GMT", 0, 3) == 0 || string.CompareOrdinal(source, at, "UTC", 0, 3) == 0)
                    {
                        at += 3;
                        offsetMinutes = 0;
                    }
                    if (at < source.Length && (source[at] == '+' || source[at] == '-'))
                    {
                        sign = source[at] == '-' ? -1 : 1;
                        int digits = at + 1;
                        while (digits < source.Length && (char.IsDigit(source[digits]) || source[digits] == ':'))
                        {
                            digits++;
                        }
                        string hhmm = source.Substring(at + 1, digits - at - 1).Replace(":", "");
                        if (hhmm.Length == 0 || hhmm.Length > 4)
                        {
                            pos[0] = at;
                            return null;
                        }
                        int value = int.Parse(hhmm, CultureInfo.InvariantCulture);
                        offsetMinutes = sign * (hhmm.Length <= 2 ? value * 60 : (value / 100) * 60 + value % 100);
                        at = digits;
                    }
                    else if (offsetMinutes == null)
                    {
                        // Any other run of letters is skipped and offsetMinutes stays null, so the
                        // time is read as local, unlike Java, which applies the offset of the zone
                        // the text names, such as "PST".
                        while (at < source.Length && char.IsLetter(source[at]))
                        {
                            at++;
                        }
                        if (at == start)
                        {
                            pos[0] = at;
                            return null;
                        }
                    }
                    continue;
                }
                int first = at;
                bool negative = at < source.Length && source[at] == '-' && !abuts;
                if (negative)
                {
                    at++;
                }
                int digitsStart = at;
                while (at < source.Length && char.IsDigit(source[at]) && (!abuts || at - digitsStart < count))
                {
                    at++;
                }
                if (at == digitsStart)
                {
                    pos[0] = first;
                    return null;
                }
                int n = int.Parse(source.Substring(digitsStart, at - digitsStart), CultureInfo.InvariantCulture) * (negative ? -1 : 1);
                switch (c)
                {
                    case 'y':
                        if (count <= 2 && at - digitsStart == 2)
                        {
                            int century = (DateTime.Now.Year - 80) / 100 * 100;
                            n += century;
                            if (n < DateTime.Now.Year - 80)
                            {
                                n += 100;
                            }
                        }
                        year = n;
                        break;
                    case 'M': month = n; break;
                    case 'd': day = n; break;
                    case 'H': hour = n; break;
                    case 'k': hour = n == 24 ? 0 : n; break;
                    case 'K': hour = n; break;
                    case 'h': hour = n == 12 ? 0 : n; break;
                    case 'm': minute = n; break;
                    case 's': second = n; break;
                    case 'S': milli = n; break;
                    case 'D': month = 1; day = n; break;
                }
            }
            if (pm == 1 && hour < 12)
            {
                hour += 12;
            }
            // A year outside 1 to 9999, or fields that roll past those bounds, throws
            // ArgumentOutOfRangeException here, unlike Java's lenient calendar, which accepts
            // them.
            DateTime t = new DateTime(year, 1, 1, 0, 0, 0, DateTimeKind.Unspecified).AddMonths(month - 1).AddDays(day - 1)
                .AddHours(hour).AddMinutes(minute).AddSeconds(second).AddMilliseconds(milli);
            // A local time skipped by a daylight-saving change makes ConvertTimeToUtc throw
            // ArgumentException here, where Java's lenient parse moves the time forward.
            DateTime utc = offsetMinutes == null
                ? TimeZoneInfo.ConvertTimeToUtc(t, TimeZoneInfo.Local)
                : DateTime.SpecifyKind(t.AddMinutes(-offsetMinutes.Value), DateTimeKind.Utc);
            pos[0] = at;
            return new java.util.Date((long)(utc - epoch).TotalMilliseconds);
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
                    // Weeks always start on Sunday here, whatever the culture. The last days of
                    // December in a week that runs into January count as week 53 (Tuesday 31
                    // December 2024 gives 53), where Java's US calendar makes them week 1 of the
                    // next year.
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
