// Stand-in for the J# runtime (vjslib): java.util.Date, an instant in milliseconds since 1970 UTC (the members
// java.text needs; the fuller version of java.util replaces this one).
namespace java.util
{
    public class Date
    {
        private long fastTime;

        public Date() : this((global::System.DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L)
        {
        }

        public Date(long date)
        {
            fastTime = date;
        }

        public virtual long getTime()
        {
            return fastTime;
        }
    }
}
