// Stand-in for the J# runtime (vjslib): java.lang.Thread over a System.Threading.Thread. An exception that escapes run
// is printed and ends only that thread, as in Java; a daemon is a background thread; interrupt wakes sleep, wait and
// join with an InterruptedException.
namespace java.lang
{
    using global::System.Collections.Generic;
    using global::System.Threading;

    public class Thread : Runnable
    {
        public const int MIN_PRIORITY = 1;
        public const int NORM_PRIORITY = 5;
        public const int MAX_PRIORITY = 10;

        private static int threadNumber;
        private static readonly List<Thread> userThreads = new List<Thread>();

        [global::System.ThreadStatic]
        private static Thread current;

        private readonly Runnable target;
        private string name;
        private bool daemon;
        private int priority = NORM_PRIORITY;
        /// <summary>The .NET thread, made with the Thread (its apartment state can be set before start); 008 and 028
        /// reach it by this name.</summary>
        private readonly global::System.Threading.Thread __mrThread;
        private bool started;
        private volatile bool interruptRequested;
        private volatile bool alive;

        public Thread() : this(null, null)
        {
        }

        public Thread(Runnable target) : this(target, null)
        {
        }

        public Thread(string name) : this(null, name)
        {
        }

        public Thread(Runnable target, string name)
        {
            this.target = target;
            this.name = name ?? "Thread-" + Interlocked.Increment(ref threadNumber);
            __mrThread = new global::System.Threading.Thread(main);
            // Java also inherits the creating thread's priority, but here priority always starts
            // at NORM_PRIORITY, and the daemon flag is inherited only when the creating thread
            // already has a Thread object in current.
            Thread parent = current;
            if (parent != null)
            {
                daemon = parent.daemon;
            }
        }

        /// <summary>The Java view of a .NET thread that no java.lang.Thread started.</summary>
        private Thread(global::System.Threading.Thread running)
        {
            __mrThread = running;
            started = true;
            name = running.Name ?? (running.ManagedThreadId == 1 ? "main" : "Thread-" + Interlocked.Increment(ref threadNumber));
            daemon = running.IsBackground;
            alive = true;
        }

        public static Thread currentThread()
        {
            Thread t = current;
            if (t == null)
            {
                t = new Thread(global::System.Threading.Thread.CurrentThread);
                current = t;
            }
            return t;
        }

        public virtual void run()
        {
            if (target != null)
            {
                target.run();
            }
        }

        public virtual void start()
        {
            lock (this)
            {
                if (started)
                {
                    throw new IllegalThreadStateException();
                }
                started = true;
                __mrThread.Name = name;
                __mrThread.IsBackground = daemon;
                __mrThread.Priority = toDotNet(priority);
                alive = true;
            }
            if (!daemon)
            {
                lock (userThreads)
                {
                    userThreads.Add(this);
                }
            }
            __mrThread.Start();
        }

        private void main()
        {
            current = this;
            try
            {
                run();
            }
            catch (global::System.Threading.ThreadAbortException)
            {
            }
            catch (global::System.Exception e)
            {
                global::System.Console.Error.Write("Exception in thread \"" + name + "\" ");
                com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e).printStackTrace();
            }
            finally
            {
                alive = false;
                lock (userThreads)
                {
                    userThreads.Remove(this);
                }
            }
        }

        /// <summary>Waits until every started thread that isn't a daemon has ended (the end of a Java program).
        /// </summary>
        internal static void joinUserThreads()
        {
            while (true)
            {
                Thread next = null;
                lock (userThreads)
                {
                    foreach (Thread t in userThreads)
                    {
                        if (t != current)
                        {
                            next = t;
                            break;
                        }
                    }
                }
                if (next == null)
                {
                    return;
                }
                next.__mrThread.Join();
                lock (userThreads)
                {
                    userThreads.Remove(next);
                }
            }
        }

        public virtual bool isAlive()
        {
            return alive;
        }

        public virtual string getName()
        {
            return name;
        }

        public virtual void setName(string name)
        {
            // Java throws NullPointerException for a null name, but this stub accepts it, and a
            // started thread's .NET name keeps the old value.
            this.name = name;
        }

        public virtual bool isDaemon()
        {
            return daemon;
        }

        public virtual void setDaemon(bool on)
        {
            if (alive)
            {
                throw new IllegalThreadStateException();
            }
            daemon = on;
        }

        public virtual int getPriority()
        {
            return priority;
        }

        public virtual void setPriority(int newPriority)
        {
            if (newPriority < MIN_PRIORITY || newPriority > MAX_PRIORITY)
            {
                throw new IllegalArgumentException();
            }
            priority = newPriority;
            if (alive)
            {
                try
                {
                    __mrThread.Priority = toDotNet(newPriority);
                }
                catch (global::System.Threading.ThreadStateException)
                {
                }
            }
        }

        private static ThreadPriority toDotNet(int priority)
        {
            if (priority <= 2)
            {
                return ThreadPriority.Lowest;
            }
            if (priority <= 4)
            {
                return ThreadPriority.BelowNormal;
            }
            if (priority == 5)
            {
                return ThreadPriority.Normal;
            }
            if (priority <= 8)
            {
                return ThreadPriority.AboveNormal;
            }
            return ThreadPriority.Highest;
        }

        public virtual void interrupt()
        {
            interruptRequested = true;
            if (alive)
            {
                __mrThread.Interrupt();
            }
        }

        public virtual bool isInterrupted()
        {
            return interruptRequested;
        }

        /// <summary>Tests and clears the current thread's interrupted status.</summary>
        public static bool interrupted()
        {
            Thread t = currentThread();
            bool was = t.interruptRequested;
            if (was)
            {
                t.clearInterrupt();
            }
            return was;
        }

        /// <summary>Clears the interrupted status, and the .NET interrupt still pending with it.</summary>
        private void clearInterrupt()
        {
            interruptRequested = false;
            try
            {
                global::System.Threading.Thread.Sleep(0);
            }
            catch (ThreadInterruptedException)
            {
            }
        }

        /// <summary>Turns the .NET interrupt of a blocking call into Java's InterruptedException, clearing the status.
        /// </summary>
        internal static InterruptedException interruptedException()
        {
            Thread t = current;
            if (t != null)
            {
                t.interruptRequested = false;
            }
            return new InterruptedException();
        }

        public static void sleep(long millis)
        {
            if (millis < 0)
            {
                throw new IllegalArgumentException("timeout value is negative");
            }
            try
            {
                global::System.Threading.Thread.Sleep(global::System.TimeSpan.FromMilliseconds(millis));
            }
            catch (ThreadInterruptedException)
            {
                throw interruptedException();
            }
        }

        public static void sleep(long millis, int nanos)
        {
            // Java rejects nanos outside 0..999999 with IllegalArgumentException and also adds a
            // millisecond when millis is 0 and nanos is not. This stub does neither, so sleep(0,
            // 1) sleeps 0 ms here and 1 ms in Java.
            sleep(millis + (nanos >= 500000 ? 1 : 0));
        }

        public static void @yield()
        {
            global::System.Threading.Thread.Sleep(0);
        }

        public void join()
        {
            join(0);
        }

        public void join(long millis)
        {
            // Java throws IllegalArgumentException for any negative millis. Here, on an alive
            // thread, -1 waits without limit as .NET's infinite timeout, and other negatives give
            // ArgumentOutOfRangeException.
            global::System.Threading.Thread t = __mrThread;
            if (!alive)
            {
                return;
            }
            try
            {
                if (millis == 0)
                {
                    t.Join();
                }
                else
                {
                    t.Join(global::System.TimeSpan.FromMilliseconds(millis));
                }
            }
            catch (ThreadInterruptedException)
            {
                throw interruptedException();
            }
        }

        public virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public override string ToString()
        {
            // Java puts the thread group's name last, but this stub always writes main.
            return "Thread[" + name + "," + priority + ",main]";
        }
    }
}
