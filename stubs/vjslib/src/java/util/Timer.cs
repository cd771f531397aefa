// Stand-in for the J# runtime (vjslib): java.util.Timer, one background thread (a daemon when asked) that runs its
// TimerTasks one after another at their times, once, with a fixed delay or at a fixed rate. A task that throws ends the
// timer, as in Java (the exception is printed).
namespace java.util
{
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Holds the scheduled tasks in an unsorted list that is also the lock every member takes.
    /// sched stamps a task and wakes the thread, and mainLoop takes the earliest task, waits until
    /// it is due and then runs it outside the lock. The sign of the period picks the repeat: zero
    /// runs once, a negative period is fixed delay (next time is now plus its size), and a positive
    /// one is fixed rate (next time is the last planned time plus it).
    /// </summary>
    public class Timer
    {
        private static int serialNumber;
        private readonly List<TimerTask> queue = new List<TimerTask>();
        private bool newTasksMayBeScheduled = true;

        public Timer() : this("Timer-" + Interlocked.Increment(ref serialNumber), false)
        {
        }

        public Timer(bool isDaemon) : this("Timer-" + Interlocked.Increment(ref serialNumber), isDaemon)
        {
        }

        public Timer(string name) : this(name, false)
        {
        }

        /// <summary>
        /// Java's timer thread also ends once the Timer is unreachable and has no tasks left; this
        /// one ends only on cancel or a thrown exception, so an uncancelled non-daemon Timer keeps
        /// the process alive.
        /// </summary>
        public Timer(string name, bool isDaemon)
        {
            Thread thread = new Thread(mainLoop);
            thread.Name = name;
            thread.IsBackground = isDaemon;
            thread.Start();
        }

        public virtual void schedule(TimerTask task, long delay)
        {
            if (delay < 0)
            {
                throw new java.lang.IllegalArgumentException("Negative delay.");
            }
            sched(task, Date.currentTimeMillis() + delay, 0);
        }

        public virtual void schedule(TimerTask task, Date time)
        {
            sched(task, time.getTime(), 0);
        }

        public virtual void schedule(TimerTask task, long delay, long period)
        {
            if (delay < 0)
            {
                throw new java.lang.IllegalArgumentException("Negative delay.");
            }
            if (period <= 0)
            {
                throw new java.lang.IllegalArgumentException("Non-positive period.");
            }
            sched(task, Date.currentTimeMillis() + delay, -period);
        }

        public virtual void scheduleAtFixedRate(TimerTask task, long delay, long period)
        {
            if (delay < 0)
            {
                throw new java.lang.IllegalArgumentException("Negative delay.");
            }
            if (period <= 0)
            {
                throw new java.lang.IllegalArgumentException("Non-positive period.");
            }
            sched(task, Date.currentTimeMillis() + delay, period);
        }

        /// <summary>Ends the timer: the scheduled tasks are dropped and the thread stops (after a running task).</summary>
        public virtual void cancel()
        {
            lock (queue)
            {
                newTasksMayBeScheduled = false;
                queue.Clear();
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>Drops the cancelled tasks from the queue; gives how many.</summary>
        public virtual int purge()
        {
            lock (queue)
            {
                return queue.RemoveAll(t => t.state == TimerTask.CANCELLED);
            }
        }

        private void sched(TimerTask task, long time, long period)
        {
            if (time < 0)
            {
                throw new java.lang.IllegalArgumentException("Illegal execution time.");
            }
            lock (queue)
            {
                if (!newTasksMayBeScheduled)
                {
                    throw new java.lang.IllegalStateException("Timer already cancelled.");
                }
                lock (task.@lock)
                {
                    if (task.state != TimerTask.VIRGIN)
                    {
                        throw new java.lang.IllegalStateException("Task already scheduled or cancelled");
                    }
                    task.nextExecutionTime = time;
                    task.period = period;
                    task.state = TimerTask.SCHEDULED;
                }
                queue.Add(task);
                Monitor.PulseAll(queue);
            }
        }

        private TimerTask earliest()
        {
            TimerTask min = queue[0];
            foreach (TimerTask t in queue)
            {
                if (t.nextExecutionTime < min.nextExecutionTime)
                {
                    min = t;
                }
            }
            return min;
        }

        private void mainLoop()
        {
            try
            {
                while (true)
                {
                    TimerTask task;
                    bool taskFired;
                    lock (queue)
                    {
                        while (queue.Count == 0 && newTasksMayBeScheduled)
                        {
                            Monitor.Wait(queue);
                        }
                        if (queue.Count == 0)
                        {
                            break;
                        }
                        task = earliest();
                        long currentTime;
                        long executionTime;
                        lock (task.@lock)
                        {
                            if (task.state == TimerTask.CANCELLED)
                            {
                                queue.Remove(task);
                                continue;
                            }
                            currentTime = Date.currentTimeMillis();
                            executionTime = task.nextExecutionTime;
                            taskFired = executionTime <= currentTime;
                            if (taskFired)
                            {
                                if (task.period == 0)
                                {
                                    queue.Remove(task);
                                    task.state = TimerTask.EXECUTED;
                                }
                                else
                                {
                                    task.nextExecutionTime = task.period < 0
                                        ? currentTime - task.period
                                        : executionTime + task.period;
                                }
                            }
                        }
                        if (!taskFired)
                        {
                            Monitor.Wait(queue, (int)System.Math.Min(executionTime - currentTime, int.MaxValue));
                        }
                    }
                    if (taskFired)
                    {
                        task.run();
                    }
                }
            }
            catch (System.Exception e)
            {
                // Java's thread dies printing the exception; a .NET thread's unhandled exception would end the process.
                System.Console.Error.WriteLine("Exception in thread \"" + Thread.CurrentThread.Name + "\" " + e);
            }
            finally
            {
                lock (queue)
                {
                    newTasksMayBeScheduled = false;
                    queue.Clear();
                }
            }
        }
    }
}
