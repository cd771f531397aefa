// Stand-in for the J# runtime (vjslib): java.util.TimeZone, a zone of the .NET TimeZoneInfo; its ID is the zone's
// (a "GMT+hh:mm" zone is made for such an ID; an unknown ID gives GMT, as in Java).
namespace java.util
{
    using System;

    public class TimeZone
    {
        private static TimeZone defaultZone;
        private readonly TimeZoneInfo zone;
        private readonly string id;

        private TimeZone(TimeZoneInfo zone, string id)
        {
            this.zone = zone;
            this.id = id;
        }

        public static TimeZone getDefault()
        {
            lock (typeof(TimeZone))
            {
                return defaultZone ?? new TimeZone(TimeZoneInfo.Local, TimeZoneInfo.Local.Id);
            }
        }

        public static void setDefault(TimeZone zone)
        {
            lock (typeof(TimeZone))
            {
                defaultZone = zone;
            }
        }

        public static TimeZone getTimeZone(string id)
        {
            if (id == "GMT" || id == "UTC")
            {
                return new TimeZone(TimeZoneInfo.Utc, id);
            }
            // Java rewrites such an ID as GMT+hh:mm, so "GMT+5" reads back as "GMT+05:00"; this
            // stub keeps the ID as written.
            if (id.StartsWith("GMT") && id.Length > 4 && (id[3] == '+' || id[3] == '-'))
            {
                string[] parts = id.Substring(4).Split(':');
                int hours;
                int minutes = 0;
                if (int.TryParse(parts[0], out hours) && (parts.Length == 1 || int.TryParse(parts[1], out minutes)))
                {
                    TimeSpan offset = new TimeSpan(hours, minutes, 0);
                    if (id[3] == '-')
                    {
                        offset = offset.Negate();
                    }
                    return new TimeZone(TimeZoneInfo.CreateCustomTimeZone(id, offset, id, id), id);
                }
            }
            try
            {
                return new TimeZone(TimeZoneInfo.FindSystemTimeZoneById(id), id);
            }
            catch (Exception)
            {
                return new TimeZone(TimeZoneInfo.Utc, "GMT");
            }
        }

        public virtual string getID()
        {
            return id;
        }

        /// <summary>The zone's offset from UTC at the given instant, in milliseconds.</summary>
        public virtual int getOffset(long date)
        {
            return (int)zone.GetUtcOffset(Date.toUtc(date)).TotalMilliseconds;
        }

        public virtual int getRawOffset()
        {
            return (int)zone.BaseUtcOffset.TotalMilliseconds;
        }

        internal DateTime toLocal(long millis)
        {
            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(Date.toUtc(millis), zone), DateTimeKind.Unspecified);
        }

        internal long toUtcMillis(DateTime local)
        {
            DateTime unspecified = DateTime.SpecifyKind(local, DateTimeKind.Unspecified);
            TimeSpan offset = zone.IsInvalidTime(unspecified) ? zone.BaseUtcOffset : zone.GetUtcOffset(unspecified);
            return Date.toMillis(new DateTime(unspecified.Ticks - offset.Ticks, DateTimeKind.Utc));
        }

        /// <summary>The short name Date.toString shows: "GMT"/"UTC" for those zones, else "GMT+hh:mm".</summary>
        internal string getDisplayName(long millis)
        {
            if (zone == TimeZoneInfo.Utc || zone.Id == "UTC" || zone.Id == "Etc/UTC")
            {
                return id == "GMT" ? "GMT" : "UTC";
            }
            int offset = getOffset(millis) / 60000;
            char sign = offset < 0 ? '-' : '+';
            offset = Math.Abs(offset);
            return "GMT" + sign + (offset / 60).ToString("00") + ":" + (offset % 60).ToString("00");
        }
    }
}
