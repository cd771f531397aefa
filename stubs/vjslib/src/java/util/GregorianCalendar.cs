// Stand-in for the J# runtime (vjslib): java.util.GregorianCalendar, the Calendar of the Gregorian dates (from now,
// in the default zone unless given).
namespace java.util
{
    public class GregorianCalendar : Calendar
    {
        public GregorianCalendar() : this(TimeZone.getDefault())
        {
        }

        public GregorianCalendar(TimeZone zone) : base(zone)
        {
            setTimeInMillis(Date.currentTimeMillis());
        }

        public GregorianCalendar(int year, int month, int dayOfMonth) : base(TimeZone.getDefault())
        {
            clear();
            set(year, month, dayOfMonth);
        }
    }
}
