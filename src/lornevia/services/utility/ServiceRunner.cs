/*
 * Drives a Postmaster on the thread that calls run. That thread dispatches posted work until none
 * is left, then waits on the runner's own monitor until peerNotify or stop wakes it. Only one run
 * may be active at once, errors are logged without ending the loop, and stop or an interrupt ends
 * it.
 */
namespace lornevia.services.utility
{
    using System;
    using System.Runtime.CompilerServices;
    using com.ms.vjsharp.lang;
    using lornevia.util;
    using Postmaster = lornevia.toolkit.Postmaster;

    public class ServiceRunner : Postmaster, java.lang.Runnable
    {
        private bool running;

        /// <summary>
        /// Nothing is done here; the loop in run does the dispatching.
        /// </summary>
        public override void doEvents()
        {
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void peerNotify()
        {
            ObjectImpl.notifyAll(this);
        }

        public virtual void run()
        {
            lock (this)
            {
                if (this.running)
                {
                    // A second call while running throws; once stop has ended the loop, run may be
                    // called again.
                    throw new java.lang.IllegalStateException("already running");
                }
                this.running = true;
                this.thread = java.lang.Thread.currentThread();
                // Wakes threads waiting on this runner now that the thread is recorded.
                ObjectImpl.notifyAll(this);
            }
            while (this.running && !this.thread.isInterrupted())
            {
                try
                {
                    // When dispatch reports work done, the loop goes straight to another dispatch
                    // without waiting.
                    if (dispatch()) continue;
                    lock (this)
                    {
                        // peerNotify or stop wakes this wait; the running flag is read again at
                        // the top of the loop. A job posted since dispatch() looked is not waited for.
                        if (this.empty() && this.running) ObjectImpl.wait(this);
                    }
                }
                catch (System.Exception ex)
                {
                    java.lang.Throwable e;
                    e = ThrowableWrapper.wrapThrowable(ex);
                    Logger.getLogger(ObjectImpl.getClass(this)).error(e);
                    // The interrupt cleared the flag; it is set again so that the loop ends.
                    if (e is java.lang.InterruptedException) this.thread.interrupt();
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void stop()
        {
            // The loop sees the cleared flag at its next check, and notifyAll ends any wait in
            // progress.
            this.running = false;
            ObjectImpl.notifyAll(this);
        }

        public ServiceRunner()
        {
            this.running = false;
        }

        public override object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }
    }
}
