/*
 * Declares the abstract channel, file-lock, selector and selection-key types, a set of
 * argument-free exception types, and two spi base classes that hold open, interrupt and validity
 * state. FileChannel inherits close, begin and end handling directly from
 * AbstractInterruptibleChannel. SocketChannel and ServerSocketChannel inherit from
 * AbstractSelectableChannel, and their static open methods, like Selector.open, get instances from
 * SelectorProvider.provider(). Short overloads such as read(ByteBuffer[]), write(ByteBuffer[]),
 * lock(), tryLock() and register(sel, ops) forward to the abstract full-argument forms with fixed
 * defaults. begin() and end(completed) bracket an operation, so an interrupted thread closes the
 * channel and end turns the outcome into the matching exception. SelectionKey readiness checks
 * mask readyOps() with the OP_ bit constants, and AbstractSelectionKey.cancel hands a key to its
 * AbstractSelector once.
 */
namespace java.nio.channels
{
    /// <summary>
    /// Abstract file channel: subclasses supply relative and positioned reads and writes, sizing,
    /// truncation, transfers, mapping and locking, and this class adds only the whole-array and
    /// whole-file forms on top of them.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("3;java/nio/channels/ByteChannel;java/nio/channels/GatheringByteChannel;java/nio/channels/ScatteringByteChannel;")]
    public abstract class FileChannel : java.nio.channels.spi.AbstractInterruptibleChannel, ByteChannel, GatheringByteChannel, ScatteringByteChannel
    {
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract int read(ByteBuffer dst);

        [com.ms.vjsharp.cor.JavaFlags(17), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public long read(ByteBuffer[] dsts)
        {
            // Covers the whole array, so three buffers become read(dsts, 0, 3); a null array fails
            // here on dsts.Length before the abstract overload runs.
            return this.read(dsts, 0, dsts.Length);
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract long read(ByteBuffer[] dsts, int offset, int length);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract int read(ByteBuffer dst, long position);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract int write(ByteBuffer src);

        [com.ms.vjsharp.cor.JavaFlags(17), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public long write(ByteBuffer[] srcs)
        {
            // Same forwarding as the array read: every buffer from index 0, so two buffers become
            // write(srcs, 0, 2).
            return this.write(srcs, 0, srcs.Length);
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract long write(ByteBuffer[] srcs, int offset, int length);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract int write(ByteBuffer src, long position);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract long position();

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract java.nio.channels.FileChannel position(long newPosition);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract long size();

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract java.nio.channels.FileChannel truncate(long size);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract void force(bool metaData);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract long transferTo(long position, long count, java.nio.channels.WritableByteChannel target);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract long transferFrom(java.nio.channels.ReadableByteChannel src, long position, long count);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract java.nio.MappedByteBuffer map(java.nio.channels.FileChannel.MapMode mode, long position, long size);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract java.nio.channels.FileLock @lock(long position, long size, bool shared);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;"), com.ms.vjsharp.cor.JavaFlags(17)]
        public java.nio.channels.FileLock @lock()
        {
            // Exclusive lock from byte 0 spanning long.MaxValue bytes, the widest range FileLock's
            // constructor accepts, because 0 + long.MaxValue does not overflow to a negative sum.
            return this.@lock(0L, long.MaxValue, false);
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract java.nio.channels.FileLock tryLock(long position, long size, bool shared);

        [com.ms.vjsharp.cor.JavaFlags(17), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public java.nio.channels.FileLock tryLock()
        {
            // Same range and mode as lock(), passed to the abstract tryLock instead.
            return this.tryLock(0L, long.MaxValue, false);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public FileChannel()
        {

        }

        /// <summary>
        /// Closed set of mapping modes: the constructor is private, so READ_ONLY, READ_WRITE and
        /// PRIVATE are the only instances this code creates, and since Equals is not overridden
        /// they compare by reference.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class MapMode
        {
            public static readonly java.nio.channels.FileChannel.MapMode READ_ONLY = new java.nio.channels.FileChannel.MapMode("READ_ONLY");

            public static readonly java.nio.channels.FileChannel.MapMode READ_WRITE = new java.nio.channels.FileChannel.MapMode("READ_WRITE");

            public static readonly java.nio.channels.FileChannel.MapMode PRIVATE = new java.nio.channels.FileChannel.MapMode("PRIVATE");

            /// <summary>
            /// Only read by ToString, which returns it as given, for example "READ_WRITE".
            /// </summary>
            private readonly string name;

            private MapMode(string name)
            {
                this.name = name;
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                object obj;
                // ObjectImpl.clone runs first, so anything it throws stops the copy; the copy
                // itself is the shallow field-by-field one made by base.MemberwiseClone. The same
                // pattern repeats in every class below.
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                obj = base.MemberwiseClone();
                return obj;
            }

            public override string ToString()
            {
                return this.name;
            }
        }
    }

    /// <summary>
    /// Describes one locked byte range on a channel; the range, sharing mode, overlap test and text
    /// form are fixed here, while subclasses decide how release works and when the lock stops being
    /// valid.
    /// </summary>
    public abstract class FileLock
    {
        /// <summary>
        /// The four fields are set once in the constructor and returned unchanged by channel(),
        /// position(), size() and isShared().
        /// </summary>
        private readonly java.nio.channels.FileChannel lockChannel;

        private readonly long lockPosition;

        private readonly long lockSize;

        private readonly bool shared;

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract void release();

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public FileLock(java.nio.channels.FileChannel channel, long position, long size, bool shared)
        {
            // Both parts must be non-negative; a zero size passes, so an empty range is a legal
            // lock.
            if (position < 0L)
            {
                throw new java.lang.IllegalArgumentException("Negative position");
            }
            if (size < 0L)
            {
                throw new java.lang.IllegalArgumentException("Negative size");
            }
            // Catches overflow that the two checks above miss: position 10 with size long.MaxValue
            // wraps to a negative sum, so a range whose end cannot be represented is refused. The
            // channel argument is stored as given.
            if (position + size < 0L)
            {
                throw new java.lang.IllegalArgumentException("Negative position + size");
            }
            this.lockChannel = channel;
            this.lockPosition = position;
            this.lockSize = size;
            this.shared = shared;

        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public java.nio.channels.FileChannel channel()
        {
            return this.lockChannel;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public long position()
        {
            return this.lockPosition;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public long size()
        {
            return this.lockSize;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public bool isShared()
        {
            return this.shared;
        }

        /// <summary>
        /// Treats both ranges as half-open [start, start + size). With a lock at 100 of size 50
        /// (bytes 100 to 149), overlaps(150, 10) gives 160 &gt; 100 but 150 &lt;= 150, so false;
        /// overlaps(90, 11) gives 101 &gt; 100 and 150 &gt; 90, so true; overlaps(120, 0) also
        /// returns true, because only the ends are compared.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(17)]
        public bool overlaps(long position, long size)
        {
            bool flag;
            if (position + size > this.lockPosition)
            {
                if (this.lockPosition + this.lockSize <= position)
                {
                    flag = false;
                }
                else
                {
                    flag = true;
                }
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Subclass-defined; ToString calls it, so the text reflects the lock's current state.
        /// </summary>
        public abstract bool isValid();

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public sealed override string ToString()
        {
            // Sealed, so every subclass prints the same shape: a lock of 10 bytes at 0 that is
            // exclusive and valid prints as the runtime class name followed by "[0:10 exclusive
            // valid]".
            return new java.lang.StringBuffer().append(com.ms.vjsharp.lang.ObjectImpl.getClass(this).getName()).append("[").append(this.lockPosition).append(":").append(this.lockSize).append(" ").append(!this.shared ? "exclusive" : "shared").append(" ").append(!this.isValid() ? "invalid" : "valid").append("]").ToString();
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            object obj;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            obj = base.MemberwiseClone();
            return obj;
        }
    }

    /// <summary>
    /// Like the other exception classes below, it has only a no-message constructor and the clone
    /// override; IllegalSelectorException alone also takes a message.
    /// </summary>
    public class IllegalBlockingModeException : java.lang.IllegalStateException
    {
        public IllegalBlockingModeException()
        {

        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
        public override object MemberwiseClone()
        {
            object obj;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            obj = base.MemberwiseClone();
            return obj;
        }
    }

    public class IllegalSelectorException : java.lang.IllegalArgumentException
    {
        public IllegalSelectorException()
        {

        }

        /// <summary>
        /// Passes the text to the base IllegalArgumentException constructor unchanged.
        /// </summary>
        public IllegalSelectorException(string text) : base(text)
        {
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
        public override object MemberwiseClone()
        {
            object obj;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            obj = base.MemberwiseClone();
            return obj;
        }
    }

    public class NoConnectionPendingException : java.lang.IllegalStateException
    {
        public NoConnectionPendingException()
        {

        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
        public override object MemberwiseClone()
        {
            object obj;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            obj = base.MemberwiseClone();
            return obj;
        }
    }

    public class NonReadableChannelException : java.lang.IllegalStateException
    {
        public NonReadableChannelException()
        {

        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
        public override object MemberwiseClone()
        {
            object obj;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            obj = base.MemberwiseClone();
            return obj;
        }
    }

    public class NonWritableChannelException : java.lang.IllegalStateException
    {
        public NonWritableChannelException()
        {

        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
        public override object MemberwiseClone()
        {
            object obj;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            obj = base.MemberwiseClone();
            return obj;
        }
    }

    public class NotYetBoundException : java.lang.IllegalStateException
    {
        public NotYetBoundException()
        {

        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
        public override object MemberwiseClone()
        {
            object obj;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            obj = base.MemberwiseClone();
            return obj;
        }
    }

    public class NotYetConnectedException : java.lang.IllegalStateException
    {
        public NotYetConnectedException()
        {

        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
        public override object MemberwiseClone()
        {
            object obj;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            obj = base.MemberwiseClone();
            return obj;
        }
    }

    /// <summary>
    /// Abstract base for channels that a Selector can watch; the only logic here is the
    /// two-argument register, which supplies a null attachment.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/nio/channels/Channel;")]
    public abstract class SelectableChannel : java.nio.channels.spi.AbstractInterruptibleChannel, Channel
    {
        public abstract java.nio.channels.spi.SelectorProvider provider();

        public abstract int validOps();

        public abstract bool isRegistered();

        public abstract java.nio.channels.SelectionKey keyFor(Selector sel);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/nio/channels/ClosedChannelException;")]
        public abstract java.nio.channels.SelectionKey register(Selector sel, int ops, object att);

        [com.ms.vjsharp.cor.JavaFlags(17), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/nio/channels/ClosedChannelException;")]
        public java.nio.channels.SelectionKey register(Selector sel, int ops)
        {
            // A null attachment can be replaced later through SelectionKey.attach on the returned
            // key.
            return this.register(sel, ops, null);
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract java.nio.channels.SelectableChannel configureBlocking(bool block);

        public abstract bool isBlocking();

        public abstract object blockingLock();

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public SelectableChannel()
        {

        }
    }

    public abstract class SelectionKey
    {
        /// <summary>
        /// Each constant is a single bit, so they can be ORed into interest and ready sets;
        /// SocketChannel's validOps 13 is 1 | 4 | 8.
        /// </summary>
        public const int OP_READ = 1;

        public const int OP_WRITE = 4;

        public const int OP_CONNECT = 8;

        public const int OP_ACCEPT = 16;

        [com.ms.vjsharp.cor.JavaFlags(66)]
        private volatile object attached;

        public abstract java.nio.channels.SelectableChannel channel();

        public abstract Selector selector();

        public abstract bool isValid();

        public abstract void cancel();

        public abstract int interestOps();

        public abstract java.nio.channels.SelectionKey interestOps(int ops);

        public abstract int readyOps();

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public bool isReadable()
        {
            int num;
            // Bit test on the ready set: readyOps 5 (read plus write) gives 5 & 1 = 1, so true;
            // readyOps 4 gives 0, so false.
            if ((this.readyOps() & OP_READ) == 0)
            {
                num = 0;
            }
            else
            {
                num = 1;
            }
            return num != 0;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public bool isWritable()
        {
            int num;
            // readyOps 5 gives 5 & 4 = 4, so true; readyOps 1 gives 0, so false.
            if ((this.readyOps() & OP_WRITE) == 0)
            {
                num = 0;
            }
            else
            {
                num = 1;
            }
            return num != 0;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public bool isConnectable()
        {
            int num;
            // readyOps 8 or 9 sets bit 8, so true; readyOps 5 gives 0, so false.
            if ((this.readyOps() & OP_CONNECT) == 0)
            {
                num = 0;
            }
            else
            {
                num = 1;
            }
            return num != 0;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public bool isAcceptable()
        {
            int num;
            // Only readyOps values that include 16 pass; 13 never does, so a key on a
            // SocketChannel ready only in its valid operations reports false.
            if ((this.readyOps() & OP_ACCEPT) == 0)
            {
                num = 0;
            }
            else
            {
                num = 1;
            }
            return num != 0;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public object attach(object ob)
        {
            object obj;
            object o;
            // Returns the previous attachment and stores the new one; the first call returns null
            // because the constructor starts it at null, and attach(null) clears it.
            o = this.attached;
            this.attached = ob;
            obj = o;
            return obj;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public object attachment()
        {
            return this.attached;
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            object obj;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            obj = base.MemberwiseClone();
            return obj;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public SelectionKey()
        {
            // Keys start with no attachment until attach is called or register passes one.
            this.attached = null;

        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }

    /// <summary>
    /// Abstract selector; open() is the only concrete logic and asks the provider from
    /// SelectorProvider.provider() for a new selector.
    /// </summary>
    public abstract class Selector
    {
        public abstract bool isOpen();

        public abstract java.nio.channels.spi.SelectorProvider provider();

        public abstract java.util.Set keys();

        public abstract java.util.Set selectedKeys();

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract int selectNow();

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract int select(long timeout);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract int select();

        public abstract java.nio.channels.Selector wakeup();

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract void close();

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public static java.nio.channels.Selector open()
        {
            return java.nio.channels.spi.SelectorProvider.provider().openSelector();
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public Selector()
        {

        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            object obj;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            obj = base.MemberwiseClone();
            return obj;
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }

    /// <summary>
    /// Listening channel; open() builds one through the provider, and accept and socket are left to
    /// subclasses.
    /// </summary>
    public abstract class ServerSocketChannel : java.nio.channels.spi.AbstractSelectableChannel
    {
        public abstract java.net.ServerSocket socket();

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract java.nio.channels.SocketChannel accept();

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public static java.nio.channels.ServerSocketChannel open()
        {
            return java.nio.channels.spi.SelectorProvider.provider().openServerSocketChannel();
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public sealed override int validOps()
        {
            // OP_ACCEPT alone; this channel offers no other operation.
            return SelectionKey.OP_ACCEPT;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public ServerSocketChannel(java.nio.channels.spi.SelectorProvider provider) : base(provider)
        {

        }
    }

    /// <summary>
    /// Stream socket channel that can be selected; the array read and write forms forward to the
    /// offset forms, and open(remote) adds connect-on-open.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("3;java/nio/channels/ByteChannel;java/nio/channels/ScatteringByteChannel;java/nio/channels/GatheringByteChannel;")]
    public abstract class SocketChannel : java.nio.channels.spi.AbstractSelectableChannel, ByteChannel, ScatteringByteChannel, GatheringByteChannel
    {
        public abstract java.net.Socket socket();

        public abstract bool isConnected();

        public abstract bool isConnectionPending();

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract bool connect(java.net.SocketAddress remote);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract bool finishConnect();

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract int read(ByteBuffer dst);

        [com.ms.vjsharp.cor.JavaFlags(17), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public long read(ByteBuffer[] dsts)
        {
            // Whole-array read: four buffers become read(dsts, 0, 4); a null array fails on
            // dsts.Length here.
            return this.read(dsts, 0, dsts.Length);
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract long read(ByteBuffer[] dsts, int offset, int length);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract int write(ByteBuffer src);

        [com.ms.vjsharp.cor.JavaFlags(17), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public long write(ByteBuffer[] srcs)
        {
            // Whole-array write with the same forwarding as the read above.
            return this.write(srcs, 0, srcs.Length);
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract long write(ByteBuffer[] srcs, int offset, int length);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public static java.nio.channels.SocketChannel open()
        {
            return java.nio.channels.spi.SelectorProvider.provider().openSocketChannel();
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public static java.nio.channels.SocketChannel open(java.net.SocketAddress remote)
        {
            java.nio.channels.SocketChannel sockChannel;
            // Opens an unconnected channel through the provider before connecting.
            sockChannel = java.nio.channels.SocketChannel.open();
            try
            {
                // The boolean result of connect is not checked; the channel is returned as connect
                // leaves it.
                sockChannel.connect(remote);
            }
            catch (java.io.IOException)
            {
                try
                {
                    // On IOException the new channel is closed so it is not returned half-open; a
                    // failure in close is swallowed so the connect exception is the one
                    // propagated.
                    sockChannel.close();
                }
                catch (java.io.IOException)
                {
                }
                // A bare throw rethrows the caught connect exception with its original stack
                // trace.
                throw;
            }
            java.nio.channels.SocketChannel socketChannel = sockChannel;
            return socketChannel;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public sealed override int validOps()
        {
            // 13 is OP_READ | OP_WRITE | OP_CONNECT (1 + 4 + 8); OP_ACCEPT is left out, and sealed
            // keeps subclasses from widening the set.
            return 13;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public SocketChannel(java.nio.channels.spi.SelectorProvider provider) : base(provider)
        {

        }
    }

    public class UnresolvedAddressException : java.lang.IllegalArgumentException
    {
        public UnresolvedAddressException()
        {

        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
        public override object MemberwiseClone()
        {
            object obj;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            obj = base.MemberwiseClone();
            return obj;
        }
    }
}

namespace java.nio.channels.spi
{
    /// <summary>
    /// Holds the open and interrupted flags for a channel. close runs the subclass hook at most
    /// once under a private lock, begin closes the channel if the current thread is interrupted,
    /// and end checks again and turns a failed operation into ClosedByInterruptException or
    /// AsynchronousCloseException.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("2;java/nio/channels/Channel;java/nio/channels/InterruptibleChannel;")]
    public abstract class AbstractInterruptibleChannel : java.nio.channels.Channel, java.nio.channels.InterruptibleChannel
    {
        /// <summary>
        /// Private lock object used only by close, so callers locking on the channel object itself
        /// do not contend with close.
        /// </summary>
        private object closeSync;

        [com.ms.vjsharp.cor.JavaFlags(66)]
        private volatile bool open;

        /// <summary>
        /// Records that the channel was closed because of a thread interrupt, so end can tell that
        /// case apart from a close by another caller; a completed end clears it.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(66)]
        private volatile bool interrupted;

        /// <summary>
        /// Subclass hook that frees the underlying resource; close calls it under closeSync with
        /// open already false.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(1028), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public abstract void implCloseChannel();

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;"), com.ms.vjsharp.cor.JavaFlags(17)]
        public void close()
        {
            object obj;
            obj = this.closeSync;
            System.Threading.Monitor.Enter(obj);
            try
            {
                // Clearing open before calling the hook means a second or concurrent close finds
                // false and returns without calling it again, even if the first call threw.
                if (this.open)
                {
                    this.open = false;
                    this.implCloseChannel();
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(obj);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public bool isOpen()
        {
            return this.open;
        }

        private void closeIfInterrupted()
        {
            // isInterrupted reads the thread's flag without clearing it, so the thread remains
            // interrupted after the channel closes.
            if (java.lang.Thread.currentThread().isInterrupted())
            {
                if (this.open)
                {
                    // Set before close so that end, running on this or another thread, sees the
                    // interrupt as the reason; the IOException from close is swallowed.
                    this.interrupted = true;
                    try
                    {
                        this.close();
                    }
                    catch (java.io.IOException)
                    {
                    }
                }
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(20)]
        public void begin()
        {
            // Closes at once when the calling thread is already interrupted, so the operation that
            // follows sees a closed channel.
            this.closeIfInterrupted();
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/nio/channels/AsynchronousCloseException;"), com.ms.vjsharp.cor.JavaFlags(20)]
        public void end(bool completed)
        {
            // Checks again after the operation, so an interrupt that arrived while it ran still
            // closes the channel before the outcome is judged.
            this.closeIfInterrupted();
            if (!completed)
            {
                // Interrupt takes priority: a failed operation on an interrupted thread throws
                // ClosedByInterruptException even though open is also false. If the operation
                // failed while the channel is still open and not interrupted, end returns
                // normally.
                if (this.interrupted)
                {
                    throw new java.nio.channels.ClosedByInterruptException();
                }
                if (!this.open)
                {
                    // Reached when the operation failed and something else already closed the
                    // channel, with no interrupt recorded.
                    throw new java.nio.channels.AsynchronousCloseException();
                }
            }
            else
            {
                // A completed operation clears the flag, so a later failure is not blamed on an
                // earlier interrupt.
                this.interrupted = false;
            }
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            object obj;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            obj = base.MemberwiseClone();
            return obj;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public AbstractInterruptibleChannel()
        {
            // closeSync must exist before any close call, and the channel starts open and not
            // interrupted.
            this.closeSync = new object();
            this.open = true;
            this.interrupted = false;
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }

    /// <summary>
    /// Adds the valid flag that SelectionKey leaves abstract; keys start valid and cancel clears
    /// the flag and notifies the selector.
    /// </summary>
    public abstract class AbstractSelectionKey : java.nio.channels.SelectionKey
    {
        [com.ms.vjsharp.cor.JavaFlags(66)]
        private volatile bool valid;

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public sealed override bool isValid()
        {
            return this.valid;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public sealed override void cancel()
        {
            if (this.valid)
            {
                // Clearing the flag before notifying means a repeated cancel on this thread skips
                // the selector call. selector() must return an AbstractSelector, or the cast
                // throws InvalidCastException.
                this.valid = false;
                ((java.nio.channels.spi.AbstractSelector)this.selector()).cancel(this);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public AbstractSelectionKey()
        {
            // Valid from construction until the first cancel; isValid reports this flag.
            this.valid = true;

        }
    }
}
