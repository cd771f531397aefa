// Stand-in for the J# runtime (vjslib): java.util.Date, an instant in milliseconds since 1970-01-01T00:00:00Z, with
// Java's toString ("EEE MMM dd HH:mm:ss zzz yyyy" in the local zone), toGMTString ("d MMM yyyy HH:mm:ss GMT"), the
// string parser of Date(String) and the local-time hour accessors.
namespace java.util
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    public class Date : java.lang.Comparable
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly Regex JavaForm = new Regex(
            @"^\s*[A-Za-z]{3}\s+([A-Za-z]{3})\s+(\d{1,2})\s+(\d{1,2}):(\d{2}):(\d{2})\s+(\S+)\s+(\d{4})\s*$");

        private long fastTime;

        public Date() : this(currentTimeMillis())
        {
        }

        public Date(long date)
        {
            fastTime = date;
        }

        /// <summary>Parses the date as Java's Date(String) does (toString and toGMTString forms, RFC 1123 and the other
        /// common ones); a string of no date gives IllegalArgumentException.</summary>
        public Date(string s) : this(parse(s))
        {
        }

        internal static long currentTimeMillis()
        {
            return (DateTime.UtcNow.Ticks - Epoch.Ticks) / TimeSpan.TicksPerMillisecond;
        }

        internal static long toMillis(DateTime utc)
        {
            return (utc.Ticks - Epoch.Ticks) / TimeSpan.TicksPerMillisecond;
        }

        internal static DateTime toUtc(long millis)
        {
            return new DateTime(Epoch.Ticks + millis * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
        }

        public static long parse(string s)
        {
            if (s == null)
            {
                throw new java.lang.IllegalArgumentException();
            }
            Match m = JavaForm.Match(s);
            if (m.Success)
            {
                DateTime local;
                string text = m.Groups[7].Value + " " + m.Groups[1].Value + " " + m.Groups[2].Value + " "
                    + m.Groups[3].Value + ":" + m.Groups[4].Value + ":" + m.Groups[5].Value;
                if (DateTime.TryParseExact(text, "yyyy MMM d H:mm:ss", CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out local))
                {
                    string zone = m.Groups[6].Value;
                    TimeZone tz = TimeZone.getTimeZone(zone);
                    if (tz.getID() == "GMT" && zone != "GMT" && zone != "UTC")
                    {
                        tz = TimeZone.getDefault();
                    }
                    return tz.toUtcMillis(local);
                }
            }
            DateTime result;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal, out result))
            {
                return toMillis(DateTime.SpecifyKind(result, DateTimeKind.Utc));
            }
            throw new java.lang.IllegalArgumentException();
        }

        public virtual long getTime()
        {
            return fastTime;
        }

        public virtual void setTime(long time)
        {
            fastTime = time;
        }

        public virtual bool before(Date when)
        {
            return fastTime < when.fastTime;
        }

        public virtual bool after(Date when)
        {
            return fastTime > when.fastTime;
        }

        /// <summary>The hour of the day (0-23) in the local zone.</summary>
        public virtual int getHours()
        {
            return TimeZone.getDefault().toLocal(fastTime).Hour;
        }

        /// <summary>Sets the hour in the local zone; an hour out of 0-23 rolls into the next or previous days.</summary>
        public virtual void setHours(int hours)
        {
            TimeZone zone = TimeZone.getDefault();
            DateTime local = zone.toLocal(fastTime);
            fastTime = zone.toUtcMillis(local.Date.AddHours(hours).Add(new TimeSpan(0, 0, local.Minute, local.Second, local.Millisecond)));
        }

        public virtual int compareTo(Date anotherDate)
        {
            return fastTime < anotherDate.fastTime ? -1 : fastTime == anotherDate.fastTime ? 0 : 1;
        }

        public virtual int compareTo(object o)
        {
            return compareTo((Date)o);
        }

        public override bool Equals(object obj)
        {
            Date other = obj as Date;
            return other != null && other.fastTime == fastTime;
        }

        public override int GetHashCode()
        {
            return (int)fastTime ^ (int)(fastTime >> 32);
        }

        /// <summary>Java's form, e.g. "Tue Mar 04 09:15:00 GMT+01:00 2008", in the local zone.</summary>
        public override string ToString()
        {
            TimeZone zone = TimeZone.getDefault();
            DateTime local = zone.toLocal(fastTime);
            return local.ToString("ddd MMM dd HH:mm:ss ", CultureInfo.InvariantCulture)
                + zone.getDisplayName(fastTime) + local.ToString(" yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>Java's GMT form, e.g. "4 Mar 2008 08:15:00 GMT".</summary>
        public virtual string toGMTString()
        {
            return toUtc(fastTime).ToString("d MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture);
        }
    }
}
