// Stand-in for the J# runtime (vjslib): java.util.Calendar, the fields of an instant in a time zone with Java's
// conventions (MONTH 0-based, DAY_OF_WEEK 1 = Sunday). The instant is kept in milliseconds; set() marks fields, and
// the instant is worked out again from them on the next get (lenient: out-of-range values roll over; not lenient:
// IllegalArgumentException). The arithmetic is .NET's DateTime in the zone's local time.
namespace java.util
{
    using System;

    public abstract class Calendar : java.lang.Comparable
    {
        public const int ERA = 0;
        public const int YEAR = 1;
        public const int MONTH = 2;
        public const int WEEK_OF_YEAR = 3;
        public const int WEEK_OF_MONTH = 4;
        public const int DATE = 5;
        public const int DAY_OF_MONTH = 5;
        public const int DAY_OF_YEAR = 6;
        public const int DAY_OF_WEEK = 7;
        public const int DAY_OF_WEEK_IN_MONTH = 8;
        public const int AM_PM = 9;
        public const int HOUR = 10;
        public const int HOUR_OF_DAY = 11;
        public const int MINUTE = 12;
        public const int SECOND = 13;
        public const int MILLISECOND = 14;
        public const int ZONE_OFFSET = 15;
        public const int DST_OFFSET = 16;
        public const int FIELD_COUNT = 17;

        private readonly int[] fields = new int[FIELD_COUNT];
        private readonly int[] stamp = new int[FIELD_COUNT];
        private int nextStamp = 2;
        private long time;
        private bool isTimeSet;
        private bool areFieldsSet;
        private bool lenient = true;
        private TimeZone zone;

        protected Calendar() : this(TimeZone.getDefault())
        {
        }

        protected Calendar(TimeZone zone)
        {
            this.zone = zone;
        }

        public static Calendar getInstance()
        {
            return new GregorianCalendar();
        }

        public static Calendar getInstance(TimeZone zone)
        {
            return new GregorianCalendar(zone);
        }

        public Date getTime()
        {
            return new Date(getTimeInMillis());
        }

        public void setTime(Date date)
        {
            setTimeInMillis(date.getTime());
        }

        public virtual long getTimeInMillis()
        {
            if (!isTimeSet)
            {
                computeTime();
            }
            return time;
        }

        public virtual void setTimeInMillis(long millis)
        {
            time = millis;
            isTimeSet = true;
            computeFields();
        }

        public int get(int field)
        {
            if (!isTimeSet)
            {
                computeTime();
            }
            if (!areFieldsSet)
            {
                computeFields();
            }
            return fields[field];
        }

        public void set(int field, int value)
        {
            if (isTimeSet && !areFieldsSet)
            {
                computeFields();
            }
            fields[field] = value;
            stamp[field] = nextStamp++;
            isTimeSet = false;
            areFieldsSet = false;
        }

        public void set(int year, int month, int date)
        {
            set(YEAR, year);
            set(MONTH, month);
            set(DATE, date);
        }

        public void set(int year, int month, int date, int hourOfDay, int minute)
        {
            set(year, month, date);
            set(HOUR_OF_DAY, hourOfDay);
            set(MINUTE, minute);
        }

        public void set(int year, int month, int date, int hourOfDay, int minute, int second)
        {
            set(year, month, date, hourOfDay, minute);
            set(SECOND, second);
        }

        /// <summary>Unsets every field: the calendar stands for 1970-01-01 00:00:00.000 local until fields are set.</summary>
        public void clear()
        {
            for (int i = 0; i < FIELD_COUNT; i++)
            {
                fields[i] = 0;
                stamp[i] = 0;
            }
            isTimeSet = false;
            areFieldsSet = false;
        }

        public void clear(int field)
        {
            get(field);
            fields[field] = 0;
            stamp[field] = 0;
            isTimeSet = false;
            areFieldsSet = false;
        }

        public bool isSet(int field)
        {
            return stamp[field] != 0;
        }

        /// <summary>Adds to a field: years and months keep the day of the month where the month allows; days go by the
        /// local calendar; hours and smaller units by the elapsed time.</summary>
        public virtual void add(int field, int amount)
        {
            if (amount == 0)
            {
                return;
            }
            long millis = getTimeInMillis();
            DateTime local = zone.toLocal(millis);
            switch (field)
            {
                // Adding to ERA changes nothing here, while Java's GregorianCalendar moves the
                // date between BC and AD.
                case ERA:
                    return;
                case YEAR:
                    setTimeInMillis(zone.toUtcMillis(local.AddYears(amount)));
                    break;
                case MONTH:
                    setTimeInMillis(zone.toUtcMillis(local.AddMonths(amount)));
                    break;
                case WEEK_OF_YEAR:
                case WEEK_OF_MONTH:
                case DAY_OF_WEEK_IN_MONTH:
                    setTimeInMillis(zone.toUtcMillis(local.AddDays(7.0 * amount)));
                    break;
                case DATE:
                case DAY_OF_YEAR:
                case DAY_OF_WEEK:
                    setTimeInMillis(zone.toUtcMillis(local.AddDays(amount)));
                    break;
                case AM_PM:
                    setTimeInMillis(millis + 12L * 3600000L * amount);
                    break;
                case HOUR:
                case HOUR_OF_DAY:
                    setTimeInMillis(millis + 3600000L * amount);
                    break;
                case MINUTE:
                    setTimeInMillis(millis + 60000L * amount);
                    break;
                case SECOND:
                    setTimeInMillis(millis + 1000L * amount);
                    break;
                case MILLISECOND:
                    setTimeInMillis(millis + amount);
                    break;
                default:
                    throw new java.lang.IllegalArgumentException();
            }
        }

        public bool after(object when)
        {
            Calendar c = when as Calendar;
            return c != null && getTimeInMillis() > c.getTimeInMillis();
        }

        public bool before(object when)
        {
            Calendar c = when as Calendar;
            return c != null && getTimeInMillis() < c.getTimeInMillis();
        }

        public virtual int compareTo(object o)
        {
            long a = getTimeInMillis();
            long b = ((Calendar)o).getTimeInMillis();
            return a < b ? -1 : a == b ? 0 : 1;
        }

        public virtual void setLenient(bool lenient)
        {
            this.lenient = lenient;
        }

        public virtual bool isLenient()
        {
            return lenient;
        }

        public virtual void setTimeZone(TimeZone value)
        {
            getTimeInMillis();
            zone = value;
            areFieldsSet = false;
        }

        public virtual TimeZone getTimeZone()
        {
            return zone;
        }

        public override bool Equals(object obj)
        {
            Calendar that = obj as Calendar;
            return that != null && getTimeInMillis() == that.getTimeInMillis() && lenient == that.lenient
                && zone.getID() == that.zone.getID();
        }

        public override int GetHashCode()
        {
            long t = getTimeInMillis();
            return (lenient ? 1 : 0) ^ (int)t ^ (int)(t >> 32);
        }

        public override string ToString()
        {
            string name = com.ms.vjsharp.lang.ObjectImpl.javaClassName(GetType());
            return name + "[time=" + (isTimeSet ? time.ToString() : "?") + ",areFieldsSet=" + (areFieldsSet ? "true" : "false")
                + ",lenient=" + (lenient ? "true" : "false") + ",zone=" + zone.getID() + "]";
        }

        /// <summary>Fills every field from the instant.</summary>
        private void computeFields()
        {
            DateTime local = zone.toLocal(time);
            int offset = zone.getOffset(time);
            // ERA is always 1 (AD) here, while Java's GregorianCalendar gives 0 (BC) for instants
            // before year 1.
            fields[ERA] = 1;
            fields[YEAR] = local.Year;
            fields[MONTH] = local.Month - 1;
            fields[DATE] = local.Day;
            fields[DAY_OF_YEAR] = local.DayOfYear;
            fields[DAY_OF_WEEK] = (int)local.DayOfWeek + 1;
            fields[DAY_OF_WEEK_IN_MONTH] = (local.Day - 1) / 7 + 1;
            // Weeks here always start on Sunday, and week 1 is always the one holding January 1,
            // whatever the locale. So the last days of December stay in week 52 or 53, where Java
            // counts them as week 1 of the next year once that week starts in December. For
            // example, Sunday 2006-12-31 gives 53 here but 1 in Java's US default.
            fields[WEEK_OF_YEAR] = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(
                local, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
            int firstDayOfMonth = (int)new DateTime(local.Year, local.Month, 1).DayOfWeek;
            fields[WEEK_OF_MONTH] = (local.Day - 1 + firstDayOfMonth) / 7 + 1;
            fields[AM_PM] = local.Hour < 12 ? 0 : 1;
            fields[HOUR] = local.Hour % 12;
            fields[HOUR_OF_DAY] = local.Hour;
            fields[MINUTE] = local.Minute;
            fields[SECOND] = local.Second;
            fields[MILLISECOND] = local.Millisecond;
            fields[ZONE_OFFSET] = zone.getRawOffset();
            fields[DST_OFFSET] = offset - zone.getRawOffset();
            for (int i = 0; i < FIELD_COUNT; i++)
            {
                stamp[i] = 1;
            }
            areFieldsSet = true;
        }

        /// <summary>Works out the instant from the set fields (the unset ones at their 1970-01-01 00:00 defaults).</summary>
        private void computeTime()
        {
            // Only YEAR, MONTH, DATE or DAY_OF_YEAR and the time-of-day fields are read here. A
            // set ERA, DAY_OF_WEEK, WEEK_OF_YEAR, WEEK_OF_MONTH, DAY_OF_WEEK_IN_MONTH, ZONE_OFFSET
            // or DST_OFFSET has no effect. Java instead resolves the date from the week fields
            // when they were set last: set(DAY_OF_WEEK, MONDAY) moves to that week's Monday in
            // Java but leaves the date as it is here.
            int year = stamp[YEAR] != 0 ? fields[YEAR] : 1970;
            int month = stamp[MONTH] != 0 ? fields[MONTH] : 0;
            int hour = stamp[HOUR] > stamp[HOUR_OF_DAY] ? fields[HOUR] + (stamp[AM_PM] != 0 ? 12 * fields[AM_PM] : 0)
                : stamp[HOUR_OF_DAY] != 0 ? fields[HOUR_OF_DAY] : 0;
            int minute = stamp[MINUTE] != 0 ? fields[MINUTE] : 0;
            int second = stamp[SECOND] != 0 ? fields[SECOND] : 0;
            int millis = stamp[MILLISECOND] != 0 ? fields[MILLISECOND] : 0;
            bool byDayOfYear = stamp[DAY_OF_YEAR] > stamp[DATE];
            int day = byDayOfYear ? fields[DAY_OF_YEAR] : stamp[DATE] != 0 ? fields[DATE] : 1;
            if (!lenient)
            {
                int maxDay = byDayOfYear ? (DateTime.IsLeapYear(Math.Max(1, Math.Min(9999, year))) ? 366 : 365)
                    : month >= 0 && month <= 11 && year >= 1 && year <= 9999 ? DateTime.DaysInMonth(year, month + 1) : 31;
                // When not lenient, only the combined hour is checked against 0..23 here. So HOUR
                // 12 with AM_PM 0 passes as noon, while Java rejects any HOUR above 11.
                if (year < 1 || year > 9999 || month < 0 || month > 11 || day < 1 || day > maxDay || hour < 0 || hour > 23
                    || minute < 0 || minute > 59 || second < 0 || second > 59 || millis < 0 || millis > 999)
                {
                    throw new java.lang.IllegalArgumentException();
                }
            }
            try
            {
                // A year below 1 or above 9999 throws IllegalArgumentException here even when
                // lenient, because DateTime cannot hold it. Java's lenient GregorianCalendar
                // accepts such a year, taking year 0 as 1 BC.
                DateTime local = new DateTime(1, 1, 1).AddYears(year - 1);
                if (!byDayOfYear)
                {
                    local = local.AddMonths(month);
                }
                local = local.AddDays(day - 1).AddHours(hour).AddMinutes(minute).AddSeconds(second).AddMilliseconds(millis);
                time = zone.toUtcMillis(local);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new java.lang.IllegalArgumentException(e.Message);
            }
            isTimeSet = true;
            computeFields();
        }
    }
}
