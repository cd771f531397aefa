/*
 * Provides the base of a non-blocking socket transport built on java.nio. Each Session makes its
 * SocketChannel non-blocking and registers it with the port's shared Selector, with read interest
 * and itself as the key attachment. A session then adds or clears interest bits as work appears,
 * and wakes the selector when the change comes from another thread. Outgoing buffers are queued
 * per session by write, which also turns on write interest. Subclasses supply newSession and
 * Session.read, while schedule hands extra tasks to a queue served by daemon Worker threads.
 */
namespace lornevia.services.messaging.transport
{
    using java.lang;
    using com.ms.vjsharp.lang;
    using java.util;
    using java.nio.channels;
    using lornevia.util;
    using lornevia.data.model;

    public abstract partial class SocketPort : Transport
    {
        public readonly Logger logger;

        private const string DEFAULT_ADDRESS = "localhost:5555";

        private Selector selector;

        private readonly Runnable runner;

        /// <summary>
        /// Returned by thread() and compared in Session.set and reset to decide whether the
        /// selector needs a wakeup; it is null until it is assigned.
        /// </summary>
        private Thread selectorThread;

        private ServerSocketChannel serverChannel;

        private volatile bool closing;

        // Threads for supplementary work
        private List workThreads;

        /// <summary>
        /// Holds the tasks passed to schedule, appended at the tail; inside schedule its monitor
        /// also guards workThreads and running, and it is the object notified when a task arrives.
        /// </summary>
        private LinkedList workQueue;

        /// <summary>
        /// Compared with workThreads.size() in schedule; a new Worker is started only while the two
        /// are equal.
        /// </summary>
        private int running;

        /// <summary>
        /// Registers the capabilities of a selectable channel activity
        /// </summary>
        public interface Selectable
        {
            void selected(SelectionKey key);
        }

        public partial class Runner : Runnable
        {
            private SocketPort owner;

            public Runner(SocketPort port)
            {
                this.owner = port;
                // A null port is caught here, because GetType on the null owner throws before the
                // object can be used.
                if (port == null)
                {
                    this.owner.GetType();
                }
            }

            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        private partial class Worker : Thread
        {
            private SocketPort owner;

            public Worker(SocketPort port)
                : base(Class.FromType(typeof(Worker)).getName())
            {
                this.owner = port;
                if (port == null)
                {
                    this.owner.GetType();
                }
                // A worker takes the port's priority and runs as a daemon, so it does not keep the
                // runtime from exiting on its own.
                this.setPriority(port.priority());
                this.setDaemon(true);
            }

            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }

        /// <summary>
        /// A persistent context for remote host activity. This sentry object interfaces
        /// communicational events occuring locally. 
        /// </summary>
        public abstract partial class Session : Selectable
        {
            public readonly SocketPort port;

            public readonly SocketChannel channel;

            private readonly SelectionKey key;

            /// <summary>
            /// Buffers waiting to be sent, in the order write received them; the list is also the
            /// monitor that write locks and writeSync hands out.
            /// </summary>
            private readonly LinkedList output;

            public Session(SocketPort port, SocketChannel channel)
            {
                this.output = new LinkedList();
                this.port = port;
                this.channel = channel;
                // The channel must be non-blocking before register, which refuses a blocking
                // channel.
                channel.configureBlocking(false);
                this.key = channel.register(port.selector, SelectionKey.OP_READ, this);
            }

            public Selector selector()
            {
                return this.port.selector;
            }

            public virtual void set(int op)
            {
                SelectionKey selectionKey;
                selectionKey = this.key;
                lock (selectionKey)
                {
                    // Once the key is cancelled or its channel is closed, interest changes are
                    // silently dropped.
                    if (!this.key.isValid())
                    {
                        return;
                    }
                    int value = this.key.interestOps();
                    this.key.interestOps(value | op);
                    // A selector already blocked in select may not see the new interest set until
                    // it is woken; the selector thread itself re-reads the set on its next select,
                    // so it skips the wakeup.
                    if (Thread.currentThread() != this.port.selectorThread)
                    {
                        this.port.selector.wakeup();
                    }
                }
            }

            public virtual void reset(int op)
            {
                SelectionKey selectionKey;
                selectionKey = this.key;
                lock (selectionKey)
                {
                    if (!this.key.isValid())
                    {
                        return;
                    }
                    int value = this.key.interestOps();
                    // op ^ -1 is the bitwise complement of op, so only the given bits are cleared:
                    // with OP_READ|OP_WRITE (1|4 = 5) set, reset(OP_WRITE) leaves 5 & ~4 = 1.
                    this.key.interestOps(value & (op ^ -1));
                    if (Thread.currentThread() != this.port.selectorThread)
                    {
                        this.port.selector.wakeup();
                    }
                }
            }

            public abstract void read();

            public java.nio.ByteBuffer allocate(int capacity)
            {
                // Buffers from a session use little-endian byte order instead of the java.nio
                // default of big-endian.
                return java.nio.ByteBuffer.allocate(capacity).order(java.nio.ByteOrder.LITTLE_ENDIAN);
            }

            public java.nio.ByteBuffer allocateDirect(int capacity)
            {
                return java.nio.ByteBuffer.allocateDirect(capacity).order(java.nio.ByteOrder.LITTLE_ENDIAN);
            }

            /// <summary>
            /// Adjusts the capacity of a byte buffer.
            /// </summary>
            public java.nio.ByteBuffer realloc(java.nio.ByteBuffer content, int capacity)
            {
                java.nio.ByteBuffer result;
                try
                {
                    // The new buffer keeps the kind of the old one: heap if it has a backing
                    // array, direct otherwise.
                    if (content.hasArray())
                    {
                        // put copies the bytes between content's position and limit, so with 100
                        // bytes remaining and a capacity of 256 the result has position 100; a
                        // capacity below the remaining count throws BufferOverflowException.
                        result = allocate(capacity).put(content);
                    }
                    else
                    {
                        result = allocateDirect(capacity).put(content);
                    }
                }
                finally
                {
                    // content is disposed even when allocation or the copy throws, so callers must
                    // not use it after realloc.
                    Platform.Nio.dispose(content);
                }
                return result;
            }

            public virtual int bufferSize()
            {
                return Platform.Nio.Channels.getReceiveBufferSize(channel);
            }

            public virtual object writeSync()
            {
                return this.output;
            }

            public virtual void write(java.nio.ByteBuffer buffer)
            {
                object jloMonitor;
                jloMonitor = this.output;
                lock (jloMonitor)
                {
                    // Queueing the buffer and requesting write interest happen under one lock, so
                    // no buffer is left queued here without write interest having been asked for.
                    this.output.addLast(buffer);
                    set(SelectionKey.OP_WRITE);
                }
            }

            public virtual void dispose(java.nio.ByteBuffer buffer)
            {
                Platform.Nio.dispose(buffer);
            }

            public virtual void close()
            {
                this.close(null);
            }

            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        public abstract Session newSession(SocketChannel channel);

        public SocketPort(Provider provider, DataSet config)
            : base(provider, config)
        {
            this.logger = Logger.getLogger(ObjectImpl.getClass(this));
            this.closing = false;
            this.workThreads = new ArrayList();
            this.workQueue = new LinkedList();
            this.runner = new Runner(this);
        }

        public virtual Thread thread()
        {
            Thread selectorThread;
            selectorThread = this.selectorThread;
            return selectorThread;
        }

        /// <summary>
        /// After the base class handles the event, the current priority is reapplied to a started
        /// selector thread.
        /// </summary>
        public override void occurred(object source, StateChangeEvent @event)
        {
            base.occurred(source, @event);
            Thread selectorThread;
            selectorThread = this.selectorThread;
            if (selectorThread != null)
            {
                selectorThread.setPriority(priority());
            }
        }

        public virtual void schedule(Runnable task)
        {
            object jloMonitor;
            jloMonitor = this.workQueue;
            lock (jloMonitor)
            {
                // A worker is added only when running equals the number of started workers and is
                // below capacity(): with capacity 4, two workers and running at 2, a third starts,
                // but with running at 1 the task only waits in the queue.
                if (this.running == this.workThreads.size() && this.running < capacity())
                {
                    Worker worker = new Worker(this);
                    this.workThreads.add(worker);
                    worker.start();
                }
                this.workQueue.addLast(task);
                ObjectImpl.notifyAll(this.workQueue);
            }
        }
    }
}
