using System;
using System.Collections;
using System.Threading;

namespace lornevia.c4.utilities {
    /**
     * Basic implementation of the AsyncResult interface.
     *
     * Completing the result wakes any threads waiting on it and notifies
     * the registered listeners.
     */
    abstract public partial class AsyncResultBase : AsyncResult
    {
        volatile private bool completed;
        volatile private java.util.List listeners;

        public AsyncResultBase
        ()
        {
            completed = false;
            // A synchronized list, and notify also locks on it explicitly so that checking for and
            // adding a listener happen as one step.
            listeners = java.util.Collections.synchronizedList(new java.util.ArrayList());
        }

        abstract public System.Object getIdentity();

        abstract public System.Object getState();

        public virtual bool isComplete()
        {
            return completed;
        }

        /*
         * Registers an object to be notified when this result is completed.
         * In the case that this result has already been completed, notification
         * is immediate.
         *
         * @param listener Something to notify.
         */
        public virtual void notify(AsyncResult.Listener listener)
        {
            if (listener != null)
            {
                // A listener that arrives after completion is called at once on the caller's
                // thread. One registered while complete() runs is either added before the flag
                // is set, or called at once.
                if (isComplete())
                {
                    listener.complete(this);
                }
                else
                {
                    bool completedMeanwhile = false;
                    System.Object SyncObj = listeners;
                    System.Threading.Monitor.Enter(SyncObj);
                    try
                    {
                        // A listener is registered only once, so adding it again does not lead to
                        // duplicate notifications.
                        if (isComplete())
                        {
                            completedMeanwhile = true;
                        }
                        else if (!listeners.contains(listener))
                        {
                            listeners.add(listener);
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(SyncObj);
                    }
                    if (completedMeanwhile)
                    {
                        listener.complete(this);
                    }
                }
            }
        }

        /// <summary>Signal completion of substance.
        /// which indicates the willingness to invoke notification.
        /// </summary>
        virtual protected
            internal void complete()
        {
            // Threads waiting on this object's monitor are woken only after the flag is set, so
            // they see the result as complete.
            lock (this)
            {
                lock (listeners)
                {
                    completed = true;
                }
                System.Threading.Monitor.PulseAll(this);
            }
            // Listeners run outside the lock. The list is cleared afterwards, so a second call to
            // complete notifies no one.
            invokeNotify();
            listeners.clear();
        }

        /// <summary>
        /// Calls every registered listener on the completing thread, from a copy of the list so a
        /// listener may add or remove listeners while it runs.
        /// </summary>
        public virtual void invokeNotify()
        {
            java.util.List working = new java.util.ArrayList(listeners);
            java.util.Iterator i = working.iterator();
            while (i.hasNext())
            {
                ((AsyncResult.Listener)i.next()).complete(this);
            }
        }

        virtual protected java.util.List getListeners()
        {
            return listeners;
        }
    }
}
