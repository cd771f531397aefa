// Stand-in for the J# runtime (vjslib): java.util.TimerTask, a task a Timer runs once or repeatedly.
namespace java.util
{
    public abstract class TimerTask : java.lang.Runnable
    {
        internal const int VIRGIN = 0;
        internal const int SCHEDULED = 1;
        internal const int EXECUTED = 2;
        internal const int CANCELLED = 3;

        internal readonly object @lock = new object();
        internal int state = VIRGIN;
        internal long nextExecutionTime;
        /// <summary>0 for a task run once; above 0 at a fixed rate; below 0 with a fixed delay between runs.</summary>
        internal long period;

        protected TimerTask()
        {
        }

        public abstract void run();

        /// <summary>Cancels the task's coming runs; true when that stopped a run from happening.</summary>
        public virtual bool cancel()
        {
            lock (@lock)
            {
                bool result = state == SCHEDULED;
                state = CANCELLED;
                return result;
            }
        }

        public virtual long scheduledExecutionTime()
        {
            lock (@lock)
            {
                return period < 0 ? nextExecutionTime + period : nextExecutionTime - period;
            }
        }

        /// <summary>J#'s clone(): a shallow copy.</summary>
        public new virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
