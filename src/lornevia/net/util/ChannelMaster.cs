/*
 * Runs one daemon thread around an NIO Selector and a time-ordered queue of Runnables, so socket
 * channels and timed tasks are handled on a single thread. Callers on other threads post work with
 * execute, which inserts an Entry into the deque sorted by due time and wakes the selector when
 * the new entry becomes the head; calls made on the master thread itself run at once. Queue nodes
 * are recycled through a free list, and both lists are guarded by dequeLock. Channel wraps a
 * SocketChannel, hands registration, write and close requests to the master as Runnables, and
 * takes outgoing buffers from an attached Relay. The thread is started once with start, and close
 * clears the enabled flag and wakes the selector.
 */
namespace lornevia.net.util
{
    using System;
    using com.ms.vjsharp.lang;
    using java.lang;
    using System = global::System;
    using java.io;
    using java.net;
    using java.nio;
    using java.nio.channels;
    using java.util;
    using lornevia.util;
    
    
    public partial class ChannelMaster : Thread
    {
        
        /// <summary>
        /// Opened in the constructor and never replaced; other threads touch it only through
        /// wakeup, and Channel.interest looks up keys on it.
        /// </summary>
        private readonly Selector selector;
        
        /// <summary>
        /// Volatile so that a change made by start or close on one thread is seen by the master
        /// thread without locking.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(66)]
        private volatile bool enabled = false;
        
        /// <summary>
        /// Upper bound in milliseconds for one Selector.select call; pace(int) maps values of zero
        /// or less to int.MaxValue.
        /// </summary>
        private int pacing = 5000;
        
        public static readonly ByteOrder byteOrder;
        
        private readonly object dequeLock = new object();
        
        /// <summary>
        /// Head of a singly linked list of pending entries kept in ascending time order; read and
        /// changed only under dequeLock.
        /// </summary>
        private Entry deque = null;
        
        /// <summary>
        /// Free list of retired entries reused by alloc, linked through Entry.next; also guarded by
        /// dequeLock because alloc and free are only called inside it.
        /// </summary>
        private Entry cache = null;
        
        /// <summary>
        /// Null unless the selector.probe.enable preference is true, so any use of it has to handle
        /// null.
        /// </summary>
        private readonly SpinProbe probe;
        
        private static readonly string newLine;
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public ChannelMaster() : 
                base(java.lang.Class.FromType(typeof(ChannelMaster)).getName())
        {
            // The probe is built before the selector is opened, so a failing Selector.open still
            // throws IOException out of the constructor with the probe already set.
            this.probe = (!Preference.getBoolean(ObjectImpl.getClass(this), "selector.probe.enable", false)
                            ? null
                            : new SpinProbe(this));
            // As a daemon, this thread does not by itself keep the process alive once other
            // threads end.
            setDaemon(true);
            setPriority(4);
            this.selector = Selector.open();
        }
        
        /// <summary>
        /// Start is guarded by the instance lock so two racing callers cannot both pass the enabled
        /// check; a second call throws IllegalStateException instead of starting the thread again.
        /// </summary>
        public override void start()
        {
            lock (this)
            {
                if (enabled)
                {
                    throw new IllegalStateException();
                }
                this.enabled = true;
                base.start();
            }
        }
        
        public virtual void close()
        {
            // The flag is cleared before the wakeup so that a select call that returns early sees
            // the thread as disabled.
            this.enabled = false;
            // Selector.wakeup is only attempted while the selector is still open.
            if (selector.isOpen())
            {
                selector.wakeup();
            }
        }
        
        /// <summary>Sets maximum pacing time for single call of Selector.select.</summary>
        public virtual void pace(int value)
        {
            // Zero or negative means no practical limit, for example pace(0) stores 2147483647 ms.
            if (value <= 0)
            {
                value = int.MaxValue;
            }
            this.pacing = value;
            // A running master is woken so a select call already blocked under the old pacing
            // returns and the new value can take effect.
            if (enabled)
            {
                selector.wakeup();
            }
        }
        
        public virtual int pace()
        {
            return this.pacing;
        }
        
        public virtual void register(SelectableChannel channel, int flags, Selectable attachment)
        {
            execute(new RegisterTask(this, channel, flags, attachment));
        }
        
        public virtual void revoke(Selectable attachment)
        {
            execute(new RevokeTask(this, attachment));
        }
        
        /// <summary>
        /// On the master thread the event runs synchronously and is never queued, so it runs before
        /// any pending entry and cannot be cancelled; from other threads it is queued with zero
        /// delay.
        /// </summary>
        public virtual void execute(Runnable @event)
        {
            if (Thread.currentThread() == this)
            {
                @event.run();
            }
            else
            {
                execute(@event, 0);
            }
        }
        
        /// <summary>
        /// The due time is absolute: the current clock plus msec, with a negative delay clamped to
        /// zero so the event is due now.
        /// </summary>
        public virtual void execute(Runnable @event, int msec)
        {
            lock (this.dequeLock)
            {
                if (@event == null)
                {
                    throw new IllegalArgumentException();
                }
                if (msec < 0)
                {
                    msec = 0;
                }
                long time = java.lang.System.currentTimeMillis() + msec;
                // Posting the same Runnable again first removes every earlier posting of it
                // (compared by reference), so each Runnable is queued at most once and a repost
                // reschedules it.
                cancel(@event);
                Entry prev = null;
                // The walk stops at the first entry with a later time, so entries with equal times
                // keep posting order; for queued times 100 and 200 a new entry at 200 goes after
                // the existing 200 and before any 201.
                for (Entry peek = this.deque; ((peek != null) 
                            && (time >= peek.time)); peek = peek.next)
                {
                    noop();
                    prev = peek;
                }
                // The new node comes from the free list when possible, which avoids an allocation
                // for each post.
                Entry next = alloc(@event, time);
                if ((prev == null))
                {
                    next.next = deque;
                    this.deque = next;
                }
                else
                {
                    next.next = prev.next;
                    prev.next = next;
                }
                // Waking the selector is needed only when the new entry is now the earliest and
                // the caller is another thread; a later entry does not shorten the current wait,
                // and the master thread itself is not blocked in select.
                if (((Thread.currentThread() != this) 
                            && (this.deque == next)))
                {
                    selector.wakeup();
                }
            }
        }
        
        /// <summary>
        /// Removes all entries whose event is this exact Runnable, compares by reference, and
        /// returns whether at least one was removed; removed nodes go back to the free list.
        /// </summary>
        public virtual bool cancel(Runnable @event)
        {
            lock (this.dequeLock)
            {
                Entry prev = null;
                bool canceled = false;
                for (Entry peek = this.deque; peek != null; )
                {
                    if (peek.@event == @event)
                    {
                        canceled = true;
                        Entry next = peek.next;
                        if ((prev == null))
                        {
                            this.deque = next;
                        }
                        else
                        {
                            prev.next = next;
                        }
                        // Read the successor before free, because free overwrites peek.next with
                        // the cache link.
                        free(peek);
                        peek = next;
                    }
                    else
                    {
                        prev = peek;
                        peek = peek.next;
                    }
                }
                return canceled;
            }
        }
        
        /// <summary>
        /// Reports whether the exact Runnable instance is still waiting in the queue; an event
        /// being run or already run is not found.
        /// </summary>
        public virtual bool posted(Runnable @event)
        {
            lock (this.dequeLock)
            {
                for (Entry peek = this.deque; peek != null; peek = peek.next)
                {
                    if (peek.@event == @event)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        
        /// <summary>
        /// Heap buffers from here and allocateDirect both get the shared byteOrder, so all buffers
        /// made through these helpers agree on multi-byte encoding.
        /// </summary>
        public static ByteBuffer allocate(int capacity)
        {
            return ByteBuffer.allocate(capacity).order(byteOrder);
        }
        
        public static ByteBuffer allocateDirect(int capacity)
        {
            return ByteBuffer.allocateDirect(capacity).order(byteOrder);
        }
        
        /// <summary>
        /// Copies the bytes written so far into a new buffer of the given capacity and keeps the
        /// write position, for example position 10 into capacity 64 gives a buffer holding those 10
        /// bytes with position 10; a capacity below the old position makes put throw
        /// BufferOverflowException.
        /// </summary>
        public static ByteBuffer realloc(ByteBuffer content, int capacity)
        {
            int pos = content.position();
            // Flip sets limit to the old position and position to zero, so put copies exactly the
            // bytes written before the call.
            content.flip();
            // A buffer without a backing array is replaced by a direct one and an array-backed
            // buffer by a heap one, so the kind of buffer is kept.
            ByteBuffer newbuf = (!content.hasArray()
                        ? allocateDirect(capacity).put(content)
                        : allocate(capacity).put(content));
            // The old buffer is disposed after the copy, so callers must not use the buffer they
            // passed in.
            Platform.Nio.dispose(content);
            newbuf.position(pos);
            return newbuf;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(12)]
        public static void noop()
        {
        }
        
        private Logger logger()
        {
            return Logger.getLogger(ObjectImpl.getClass(this));
        }
        
        /// <summary>
        /// Reuses the head of the free list when there is one; set resets time and event and clears
        /// next, so no stale link survives into the queue.
        /// </summary>
        private Entry alloc(Runnable @event, long time)
        {
            Entry entry;
            if ((this.cache == null))
            {
                entry = new Entry(@event, time);
            }
            else
            {
                // first unused entry from cache
                entry = this.cache;
                this.cache = entry.next;
                entry.set(@event, time);
            }
            return entry;
        }
        
        /// <summary>Frees given entry for future reuse.</summary>
        private void free(Entry entry)
        {
            // Clearing the event drops the reference to the Runnable, so a recycled node does not
            // keep a finished task reachable.
            entry.@event = null;
            entry.next = this.cache;
            this.cache = entry;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
        public partial class RegisterTask : Runnable
        {
            /// <summary>
            /// Carries the channel, interest flags and attachment from the posting thread to the
            /// master thread through execute.
            /// </summary>
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private ChannelMaster owner;
            
            [com.ms.vjsharp.cor.JavaFlags(16)]
            public readonly Selectable attachment;
            
            [com.ms.vjsharp.cor.JavaFlags(16)]
            public readonly SelectableChannel channel;
            
            [com.ms.vjsharp.cor.JavaFlags(16)]
            public readonly int flags;
            
            public RegisterTask(ChannelMaster owner, SelectableChannel channel, int flags, Selectable attachment)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
                this.channel = channel;
                this.flags = flags;
                this.attachment = attachment;
            }
        }
        
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
        public partial class RevokeTask : Runnable
        {
            /// <summary>
            /// Carries the attachment to be withdrawn to the master thread through execute.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private ChannelMaster owner;
            
            [com.ms.vjsharp.cor.JavaFlags(16)]
            public readonly Selectable attachment;
            
            public RevokeTask(ChannelMaster owner, Selectable attachment)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
                this.attachment = attachment;
            }
        }
        
        [com.ms.vjsharp.cor.JavaFlags(34)]
        [com.ms.vjsharp.cor.InnerAttribute]
        private partial class SpinProbe
        {
            /// <summary>
            /// Time of the previous probe call in milliseconds.
            /// </summary>
            private long stamp;
            
            /// <summary>
            /// Number of back-to-back fast calls allowed before report is called; the default is
            /// 256, read from selector.probe.limit.
            /// </summary>
            private int limit;
            
            private int count;
            
            /// <summary>
            /// Two calls closer together than this many milliseconds count as fast; the default is
            /// 20, read from selector.probe.delta.
            /// </summary>
            private int delta;
            
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private ChannelMaster master;
            
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public SpinProbe(ChannelMaster owner)
            {
                master = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
                this.stamp = java.lang.System.currentTimeMillis();
                this.limit = Preference.getInt(java.lang.Class.FromType(typeof(ChannelMaster)), "selector.probe.limit", 256);
                this.delta = Preference.getInt(java.lang.Class.FromType(typeof(ChannelMaster)), "selector.probe.delta", 20);
                this.count = 0;
            }
            
            /// <summary>
            /// Counts consecutive calls that come less than delta ms apart and calls report when
            /// the count goes past limit, then starts over; with delta 20 and limit 256, calls 1 ms
            /// apart trigger report on the 257th fast call.
            /// </summary>
            public virtual void probe()
            {
                long stamp = java.lang.System.currentTimeMillis();
                if (((stamp - this.stamp) 
                            < this.delta))
                {
                    if (((this.count = (this.count + 1)) > this.limit))
                    {
                        report();
                        this.count = 0;
                    }
                }
                else
                {
                    // One slow gap resets the run, so only an unbroken streak of fast calls is
                    // reported.
                    this.count = 0;
                }
                // The stamp is updated on every call, so each gap is measured from the previous
                // call rather than from the start of the streak.
                this.stamp = stamp;
            }
        }
        
        /// <summary>Representation of channel of master.</summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/net/util/ChannelMaster+Selectable;")]
        public partial class Channel : Selectable
        {
            /// <summary>
            /// Master whose thread must run the relay and inpbuf setters, and whose selector holds
            /// this channel's key.
            /// </summary>
            private readonly ChannelMaster cm;
            
            /// <summary>
            /// Volatile so that a relay swapped on the master thread is seen by readers on other
            /// threads through relay().
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(66)]
            private volatile Relay attached;
            
            /// <summary>Input buffer.</summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public ByteBuffer input;
            
            /// <summary>
            /// Outgoing buffer currently being drained; null when nothing is pending.
            /// </summary>
            private ByteBuffer outbuf = null;
            
            private SocketChannel inner;
            
            private int spins = 0;
            
            private readonly java.lang.Runnable writer;
            
            private long stamp = 0;
            
            private readonly java.lang.Runnable closer;
            
            /// <summary>Extent of the input buffer.</summary>
            private static int EXTENT;
            
            /// <summary>
            /// The writer and closer Runnables are made once per channel, so repeated incite or
            /// close calls from other threads replace one queued entry instead of piling up,
            /// because execute cancels an earlier posting of the same instance.
            /// </summary>
            private Channel(ChannelMaster master, Relay relay, ByteBuffer inpbuf)
            {
                this.writer = new ChannelMaster.Channel.WriteRequest(this);
                this.closer = new ChannelMaster.Channel.CloseRequest(this);
                this.cm = master;
                this.attached = relay;
                // A caller-supplied input buffer is used as given, otherwise a new one of EXTENT
                // bytes is made with the shared byte order; either way it is cleared, so any
                // content already in it is discarded.
                this.input = ((inpbuf != null) ? inpbuf : ChannelMaster.allocate(EXTENT));
                input.clear();
            }
            
            /// <summary>Creates channel of binded to master with specified receiver and transmiter.</summary>
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
            public Channel(ChannelMaster master, Relay relay, ByteBuffer inpbuf, SocketAddress address) : 
                    this(master, relay, inpbuf)
            {
                // Opens an outgoing socket and leaves the connect to the master thread through
                // ConnectRequest, so the constructor does not block on the network.
                inner = SocketChannel.open();
                inner.socket().getTcpNoDelay();
                // Passing false keeps Nagle's algorithm on, so small writes may be coalesced by
                // the TCP stack.
                inner.socket().setTcpNoDelay(false);
                master.execute(new ChannelMaster.Channel.ConnectRequest(this, address));
            }
            
            /// <summary>
            /// Wraps a socket channel supplied by the caller, tells the relay it is open, and then
            /// asks the master to register it for reads.
            /// </summary>
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
            public Channel(ChannelMaster master, Relay relay, ByteBuffer inpbuf, SocketChannel channel) : 
                    this(master, relay, inpbuf)
            {
                Channel self = this;
                this.inner = channel;
                this.inner.socket().setTcpNoDelay(false);
                if ((relay != null))
                {
                    // The relay is told first, so it sees the channel before any selection event
                    // for it can arrive.
                    relay.opened(this);
                }
                self.register(SelectionKey.OP_READ);
            }
            
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
            private void register(int flags)
            {
                // NIO only allows a channel in non-blocking mode to be registered with a selector;
                // otherwise register throws IllegalBlockingModeException.
                inner.configureBlocking(false);
                cm.register(inner, flags, this);
            }
            
            /// <summary>Questions master to change interest state of selected channel.</summary>
            [com.ms.vjsharp.cor.JavaFlags(17)]
            public void interest(int flag)
            {
                // Does nothing when the channel has no key on the master's selector or its key was
                // cancelled, so a call before registration finishes or after revoke is silently
                // dropped.
                SelectionKey key = inner.keyFor(cm.selector);
                if (((key != null) 
                            && key.isValid()))
                {
                    key.interestOps(flag);
                }
            }
            
            /// <summary>Questions master to begin write process.</summary>
            [com.ms.vjsharp.cor.JavaFlags(17)]
            public void incite()
            {
                // Goes through execute so the interest change is made on the master thread; a call
                // made on that thread runs at once.
                cm.execute(writer);
            }
            
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
            private void write()
            {
                if (((outbuf == null) 
                            || (outbuf.remaining() == 0)))
                {
                    if ((outbuf != null))
                    {
                        // The drained buffer is disposed before the relay is asked again, so a
                        // relay must not keep using a buffer it returned earlier.
                        Platform.Nio.dispose(outbuf);
                    }
                    Relay relay = attached;
                    Channel channel = this;
                    channel.outbuf = ((relay != null) 
                                    ? relay.writing(this)
                                    : null);
                    if ((outbuf != null))
                    {
                        inner.write(outbuf);
                    }
                    else
                    {
                        interest(SelectionKey.OP_READ);
                    }
                }
                else
                {
                    inner.write(outbuf);
                }
            }
            
            /// <summary>Questions master of that channel.</summary>
            [com.ms.vjsharp.cor.JavaFlags(17)]
            public ChannelMaster master()
            {
                return this.cm;
            }
            
            /// <summary>Questions inner socket of this channel.</summary>
            [com.ms.vjsharp.cor.JavaFlags(17)]
            public SocketChannel socket()
            {
                return this.inner;
            }
            
            /// <summary>Returns attached relay.</summary>
            public virtual Relay relay()
            {
                return this.attached;
            }
            
            /// <summary>
            /// Only the master thread may swap the relay; any other thread gets
            /// IllegalStateException.
            /// </summary>
            public virtual void relay(Relay relay)
            {
                if (Thread.currentThread() != cm)
                {
                    throw new IllegalStateException();
                }
                this.attached = relay;
            }
            
            public virtual ByteBuffer inpbuf()
            {
                return this.input;
            }
            
            /// <summary>
            /// Like relay(Relay), this may only be called on the master thread, since the input
            /// buffer is replaced without a lock.
            /// </summary>
            public virtual void inpbuf(ByteBuffer inpbuf)
            {
                if (Thread.currentThread() != cm)
                {
                    throw new IllegalStateException();
                }
                input = inpbuf;
            }
            
            /// <summary>Begins the process of closing (without waiting).</summary>
            [com.ms.vjsharp.cor.JavaFlags(17)]
            public void close()
            {
                // Closing is queued on the master, where CloseRequest disconnects the channel with
                // a ClosedChannelException as the cause.
                cm.execute(closer);
            }
            
            [com.ms.vjsharp.cor.JavaFlags(20)]
            public Logger logger()
            {
                return Logger.getLogger(ObjectImpl.getClass(this));
            }
            
            [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
            [com.ms.vjsharp.cor.JavaFlags(32)]
            [com.ms.vjsharp.cor.InnerAttribute]
            public class WriteRequest : Runnable
            {
                [com.ms.vjsharp.cor.JavaFlags(32770)]
                [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
                private Channel owner;
                
                public virtual void run()
                {
                    // Adds write interest while keeping read interest, so the selector reports the
                    // socket as writable without stopping reads.
                    owner.interest(SelectionKey.OP_READ | SelectionKey.OP_WRITE);
                }
                
                public WriteRequest(Channel owner)
                {
                    this.owner = owner;
                    if (owner == null)
                    {
                        ObjectImpl.getClass(owner);
                    }
                }
            }
            
            [com.ms.vjsharp.cor.JavaFlags(32)]
            [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
            [com.ms.vjsharp.cor.InnerAttribute]
            public class CloseRequest : Runnable
            {
                [com.ms.vjsharp.cor.JavaFlags(32770)]
                [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
                private Channel owner;
                
                public virtual void run()
                {
                    owner.disconnect(new ClosedChannelException());
                }
                
                public CloseRequest(Channel owner)
                {
                    this.owner = owner;
                    if (owner == null)
                    {
                        ObjectImpl.getClass(owner);
                    }
                }
            }
            
            [com.ms.vjsharp.cor.JavaFlags(32)]
            [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
            [com.ms.vjsharp.cor.InnerAttribute]
            public partial class ConnectRequest : Runnable
            {
                [com.ms.vjsharp.cor.JavaFlags(32770)]
                [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
                private Channel owner;
                
                [com.ms.vjsharp.cor.JavaFlags(16)]
                public readonly SocketAddress address;
                
                /// <summary>
                /// Holds the target address until the master thread runs the request.
                /// </summary>
                public ConnectRequest(Channel owner, SocketAddress address)
                {
                    this.owner = owner;
                    if (owner == null)
                    {
                        ObjectImpl.getClass(owner);
                    }
                    this.address = address;
                }
            }
        }
        
        [com.ms.vjsharp.cor.JavaInterface]
        [com.ms.vjsharp.cor.JavaFlags(1545)]
        public interface Selectable
        {
            
            /// <summary>
            /// Called with the SelectionKey when a channel registered with this attachment is
            /// selected.
            /// </summary>
            void selected(SelectionKey key);
        }
        
        /// <summary>Representation of payload.</summary>
        [com.ms.vjsharp.cor.JavaFlags(42)]
        private class Entry
        {
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public Runnable @event;
            
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public long time;
            
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public Entry next;
            
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public Entry(Runnable @event, long time)
            {
                this.set(@event, time);
            }
            
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual void set(Runnable @event, long time)
            {
                this.@event = @event;
                this.time = time;
                next = null;
            }
        }
        
        [com.ms.vjsharp.cor.JavaFlags(1545)]
        [com.ms.vjsharp.cor.JavaInterface]
        public interface Relay
        {
            
            void opened(ChannelMaster.Channel channel);
            
            /// <summary>
            /// Returns the next buffer to send, or null when there is nothing more; Channel.write
            /// then switches the socket back to read-only interest.
            /// </summary>
            ByteBuffer writing(ChannelMaster.Channel channel);
            
            ByteBuffer reading(ChannelMaster.Channel channel, ByteBuffer inpbuf);
            
            void closed(ChannelMaster.Channel channel, java.lang.Exception e);
        }
    }
}
