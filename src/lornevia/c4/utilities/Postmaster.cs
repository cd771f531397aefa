/*
 * Schedules Runnable jobs on the current UI toolkit's queue, either at once or after a delay
 * through one TimerWrapper per delayed job. Pending delayed jobs live in the timers list, and
 * every access to it locks the list, including TimerListener.fired, which runs when a timer
 * expires. A firing moves the job from the list to toolkit.post, while cancel either removes a
 * listed timer or asks the toolkit to unpost a job already queued.
 */
using System;
using System.ComponentModel;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;


namespace lornevia.c4.utilities
{
    public class Postmaster
    {
        readonly java.util.List timers = new java.util.ArrayList();
        /// <summary>
        /// Taken once at construction, so a later Toolkit.setToolkitClass does not change the
        /// toolkit this instance posts to.
        /// </summary>
        readonly Toolkit toolkit = Toolkit.getInstance();

        public virtual void yield()
        {
            toolkit.yield();
        }

        /// <summary>
        /// Passes event type 0, the value of Toolkit.Events.Socket; the base Toolkit.yield(int)
        /// ignores the type and calls yield().
        /// </summary>
        public virtual void yieldStrMessages()
        {
            toolkit.yield(0);
        }

        public virtual void post(java.lang.Runnable job)
        {
            toolkit.post(job);
        }

        /// <summary>
        /// A null job is ignored, and a delay of zero or less posts the job immediately.
        /// </summary>
        public virtual void post(java.lang.Runnable job, int delay)
        {
            if (job != null)
            {
                if (delay <= 0)
                {
                    post(job);
                }
                else
                {
                    TimerWrapper timerWrapper;
                    // Creating and listing the wrapper under the same lock that fired takes means
                    // a firing on another thread waits until the wrapper is listed, so its
                    // contains check finds it.
                    lock (timers)
                    {
                        timerWrapper = new TimerWrapper(job, delay, new TimerListener(this));
                        timers.add(timerWrapper);
                    }
                }
            }
        }

        public virtual bool cancel(java.lang.Runnable job)
        {
            bool result = false;
            if (job != null)
            {
                // Delayed jobs are looked up first; if the same job was scheduled twice, each call
                // cancels only the first listed timer.
                TimerWrapper timerWrapper = getTimerWrapper(job);
                if (timerWrapper != null)
                {
                    lock (timers)
                    {
                        // Cancelling and removing under the lock means a timer that fires late no
                        // longer finds itself listed in fired and posts nothing.
                        timerWrapper.cancel();
                        timers.remove(timerWrapper);
                        result = true;
                    }
                }
                else
                {
                    result = toolkit.unpost(job);
                }
            }
            return result;
        }

        TimerWrapper getTimerWrapper(java.lang.Runnable job)
        {
            TimerWrapper result = null;
            java.util.Iterator it;
            TimerWrapper tw;
            lock (timers)
            {
                it = timers.iterator();
                while (it.hasNext())
                {
                    tw = (TimerWrapper)it.next();
                    // Matches by reference identity, not by equality.
                    if (tw.job() == job)
                    {
                        result = tw;
                        break;
                    }
                }
            }
            return result;
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }


        [JavaFlags(4227073)]
        public override String ToString() { return ObjectImpl.jloToString(this); }


        [JavaInterfaces("1;lornevia/c4/utilities/TimerWrapper+Listener;")]
        [JavaFlags(32)]
        [InnerAttribute]
        public class TimerListener : TimerWrapper.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            Postmaster postmaster;

            public virtual void fired(TimerWrapper timerWrapper)
            {
                lock (postmaster.timers)
                {
                    // Only a still-listed timer posts its job, so one that was cancelled or
                    // already handled does not run.
                    if (postmaster.timers.contains(timerWrapper))
                    {
                        postmaster.timers.remove(timerWrapper);
                        postmaster.post(timerWrapper.job());
                    }
                }
            }

            public TimerListener(Postmaster owner)
            {
                postmaster = owner;
                if (owner == null)
                    ObjectImpl.getClass(owner);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }


            [JavaFlags(4227073)]
            public override String ToString() { return ObjectImpl.jloToString(this); }

        }	// end of inner class lornevia.c4.utilities.Postmaster.TimerListener
    }
}
