/*
 * Bridges Java-style (J#) code onto .NET through static helpers grouped in nested classes.
 * Shutdown hooks are collected in a list, and the hook class subscribes to the app-domain unload
 * and process-exit events. Work is queued on the .NET thread pool. NIO sockets and channels are
 * cast to their Js implementations, and one FileChannel per stream is cached in a weak map. Other
 * helpers wrap .NET streams and readers as java.io types, pin primitive arrays and convert boxed
 * numbers. Shared static state (channel cache, loaded-library list, lazily resolved toolkit path)
 * is guarded by locks on those same objects. The toolkit path is resolved first whenever a library
 * is loaded by name alone.
 */
using System;
using System.Collections;
using System.IO;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using talvetro.jsharp.nio;

using com.ms.vjsharp.lang;

using java.io;
using java.lang;
using java.lang.reflect;
using java.net;
using java.nio;
using java.nio.channels;
using java.util;
using java.util.concurrent;

using Microsoft.Win32;
using lornevia.toolkit;
using Thread = System.Threading.Thread;

namespace lornevia.util
{
    /// <summary> 
    /// <br/><br/><b>external api</b>
    ///  - <b> Open Source </b>
    ///  - <b> Java SE 1.5 </b>
    ///  - <b> .NET SSCLI 2.0 </b>
    /// </summary> 
    
    public partial class Platform
    {
        /// <summary>
        /// The private constructor blocks instances, so every member is reached statically through
        /// the nested types.
        /// </summary>
        private Platform() {}

        #region nested classes
        
        sealed partial class Shutdown
        {
            /// <summary>
            /// Subscribing to both events covers domains that unload as well as the default domain,
            /// which only raises ProcessExit.
            /// </summary>
            Shutdown()
            {
                  AppDomain.CurrentDomain.DomainUnload += shutdownHook;
                  // The default domain never unloads: its hooks run as the process ends.
                  AppDomain.CurrentDomain.ProcessExit += shutdownHook;
            }

            /// <summary>
            /// Hooks accumulate here in registration order; the list object also serves as the lock
            /// for every add.
            /// </summary>
            new static readonly java.util.ArrayList pending = new java.util.ArrayList();
            /// <summary>
            /// Building the singleton in a static initializer runs the constructor once, so the
            /// event handlers are attached exactly one time, when the class is first used.
            /// </summary>
            new static readonly Shutdown singleton = new Shutdown();

            /// <summary>
            /// Callers reach this through Platform.addShutdownHook; the lock lets several threads
            /// register hooks at once without corrupting the list.
            /// </summary>
            new public static void addHook(Runnable hook)
            {
                lock(pending)
                {
                    pending.add(hook);
                }
            }
        } // end of nested class: Shutdown

        /// <summary> 
        /// Small utility class that manages a thread pool of size one. <br/><br/>
        /// Run the run() method in a new thread and then call
        /// setPriority() one or more times and start() when done. 
        /// </summary> 
        public abstract class ThreadPoolWorker  
        {
            /// <summary>Code to be executed in the new thread. </summary> 
            public abstract void run();
        
            /// <summary>Sets the priority of the thread. </summary> 
            public virtual void setPriority(int prioriry) {
            }

            /// <summary>Starts the new thread. </summary> 
            public virtual void start() {
                // No dedicated thread is created here: run is queued as a work item and executes
                // on a shared pool thread once one is free.
                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(starter));
            }

            /// <summary>
            /// Has the WaitCallback signature so it can be queued; the state argument is ignored
            /// and run is invoked directly.
            /// </summary>
            void starter(Object o) {
                run();
            }
        } // end of nested class: ThreadPoolWorker


        /// <summary> 
        /// Utility class for working with NIO constructs such as newly mapped 
        /// <see cref="ByteBuffer"/>s or converting NIO channels to zero-copy streams.
        /// </summary> 
        public sealed partial class Nio
        {
            /// <summary>
            /// Passes null as the third argument of the wider overload, so callers that only have a
            /// raw address and byte count need not supply it.
            /// </summary>
            public static ByteBuffer wrap(long address, int count) {
                return wrap(address, count, null);
            } //wrap 

            /// <summary>
            /// Only native buffers carry a raw address. For a heap buffer or any other
            /// implementation, this throws IllegalArgumentException instead of returning a value.
            /// ToInt64 widens the pointer, so the result works on both 32- and 64-bit processes.
            /// </summary>
            public static long address(ByteBuffer buffer) {
                if (buffer is JsNativeBuffer) {
                    return ((JsNativeBuffer)buffer).address().ToInt64();
                } else throw new IllegalArgumentException();
            } //address

            /// <summary>
            /// Buffers that are not native are skipped without error, so callers may pass any
            /// ByteBuffer.
            /// </summary>
            public static void dispose(ByteBuffer buffer) {
                if (buffer is JsNativeBuffer) {
                    ((JsNativeBuffer)buffer).dispose();
                }
            }

            // Class that extends the java.nio.channels 
            public sealed class Channels
            {
                /// <summary>
                /// Passes a backlog of 0 to the three-argument overload.
                /// </summary>
                public static void bind(ServerSocketChannel channel, SocketAddress endpoint)
                    // throws IOException
                {
                    bind(channel, endpoint, 0);
                }
                
                /// <summary>
                /// The cast assumes the channel came from the Js provider; any other implementation
                /// fails with InvalidCastException.
                /// </summary>
                public static void bind(ServerSocketChannel channel, SocketAddress endpoint, int backlog)
                    // throws IOException
                {
                    ((JsServerSocketChannel)channel).bind(endpoint, backlog);
                }

                /// <summary>
                /// This helper and the ones below reach the option through the channel's socket,
                /// cast to JsServerSocket or JsSocket. A socket of any other type therefore throws
                /// InvalidCastException.
                /// </summary>
                public static int getReceiveBufferSize(ServerSocketChannel channel) // throws java.net.SocketException
                {
                    return ((JsServerSocket)channel.socket()).getReceiveBufferSize();
                }

                /// <summary>
                /// The size goes unchanged to the underlying socket; any range check is left to it.
                /// </summary>
                public static void setReceiveBufferSize(ServerSocketChannel channel, int size) // throws java.net.SocketException
                {
                    ((JsServerSocket)channel.socket()).setReceiveBufferSize(size);
                }

                /// <summary>
                /// Overload for client channels; it reads the option from the JsSocket instead of
                /// the server socket.
                /// </summary>
                public static int getReceiveBufferSize(java.nio.channels.SocketChannel channel) // throws java.net.SocketException 
                {
                    return ((JsSocket)channel.socket()).getReceiveBufferSize();
                }

                /// <summary>
                /// Sets the receive buffer on a connected or unconnected client channel's socket.
                /// </summary>
                public static void setReceiveBufferSize(java.nio.channels.SocketChannel channel, int size) // throws java.net.SocketException
                {
                    ((JsSocket)channel.socket()).setReceiveBufferSize(size);
                }

                /// <summary>
                /// Mirrors the receive-size getter, but reads the send buffer.
                /// </summary>
                public static int getSendBufferSize(java.nio.channels.SocketChannel channel) // throws java.net.SocketException
                {
                    return ((JsSocket)channel.socket()).getSendBufferSize();
                }

                /// <summary>
                /// Mirrors the receive-size setter, but sets the send buffer.
                /// </summary>
                public static void setSendBufferSize(java.nio.channels.SocketChannel channel, int size) // throws java.net.SocketException
                {
                    ((JsSocket)channel.socket()).setSendBufferSize(size);
                }

                /// <summary>
                /// Half-closes only the read side, so the channel can still send data.
                /// </summary>
                public static void shutdownInput(java.nio.channels.SocketChannel channel) // throws java.io.IOException
                {
                    ((JsSocket)channel.socket()).shutdownInput();
                }
                
                /// <summary>
                /// Half-closes only the write side, so the peer sees end of stream while this side
                /// can still read.
                /// </summary>
                public static void shutdownOutput(java.nio.channels.SocketChannel channel) // throws java.io.IOException
                {
                    ((JsSocket)channel.socket()).shutdownOutput();
                }

                /// <summary>
                /// Builds the address from the socket's bound InetAddress and local port.
                /// </summary>
                public static SocketAddress getLocalSocketAddress(ServerSocketChannel channel)
                {
                    JsServerSocket socket = (JsServerSocket)channel.socket();
                    InetAddress address = socket.getInetAddress();
                    // Returns null when the socket reports no address, instead of pairing a null
                    // address with a port.
                    return address == null ? null : new InetSocketAddress(address, socket.getLocalPort());
                }

                /// <summary>
                /// Mirrors the server variant, but uses the peer's address and port.
                /// </summary>
                public static SocketAddress getRemoteSocketAddress(java.nio.channels.SocketChannel channel)
                {
                    JsSocket socket = (JsSocket)channel.socket();
                    InetAddress address = socket.getRemoteAddress();
                    // Returns null when the socket reports no remote address.
                    return address == null ? null : new InetSocketAddress(address, socket.getRemotePort());
                }

                //Support for File channels
                static WeakHashMap _channelMap = new WeakHashMap();
                
                /// <summary>
                /// The map is keyed by the stream and holds only a weak reference to the channel. A
                /// null result can mean there was no entry, or that the channel has been collected
                /// while the stream is still alive.
                /// </summary>
                private static FileChannel getCachedChannel(Object stream) {
                    // The map also holds its keys weakly, so an entry vanishes once its stream is
                    // collected.
                    java.lang.@ref.WeakReference r = (java.lang.@ref.WeakReference)_channelMap.get(stream);
                    // The stored reference is read through the .NET WeakReference Target.
                    return r == null ? null : (FileChannel)((System.WeakReference)r).Target;
                } //getCachedChannel
                
                /// <summary>
                /// Wrapping the channel in a weak reference keeps the cache from holding the
                /// channel alive on its own.
                /// </summary>
                private static void cacheChannel(Object o, FileChannel channel) {
                    _channelMap.put(o, new java.lang.@ref.WeakReference(channel));
                } //cacheChannel
                
                /// <summary>
                /// Returns the cached channel for this stream, or builds and caches a new one.
                /// Repeated calls hand back the same channel for as long as it stays reachable.
                /// </summary>
                public static FileChannel getChannel(FileInputStream stream) {
                    // The lookup and insert happen under one lock, so two threads asking for the
                    // same stream cannot create two channels.
                    lock(_channelMap) {
                        if (stream == null) {
                            // A null stream is rejected before the map is touched, because null
                            // cannot serve as a cache key.
                            throw new IllegalArgumentException();
                        }
                        FileChannel channel = getCachedChannel(stream);
                        if (channel == null) {
                            try {
                                channel = new JsFileChannel(stream);
                                cacheChannel(stream, channel);
                            } catch (java.io.IOException ex) {
                                // The IOException from channel creation becomes an unchecked
                                // IllegalStateException whose message is the exception's full
                                // text.
                                throw new IllegalStateException(ex.ToString());
                            }
                        }
                        return channel;
                    }
                } // method: getChannel


                /// <summary>
                /// Same lookup-or-create under the cache lock as the FileInputStream overload,
                /// keyed by the output stream.
                /// </summary>
                public static FileChannel getChannel(FileOutputStream stream) {
                    lock(_channelMap) {
                        if (stream == null) {
                            throw new IllegalArgumentException();
                        }
                        FileChannel channel = getCachedChannel(stream);
                        if (channel == null) {
                            try {
                                channel = new JsFileChannel(stream);
                                cacheChannel(stream, channel);
                            } catch (java.io.IOException ex) {
                                throw new IllegalStateException(ex.ToString());
                            } //catch 
                        } //if 
                        return channel;
                    } //lock 
                } //getChannel 
                
                /// <summary>
                /// Same lookup-or-create under the cache lock, keyed by the RandomAccessFile; it
                /// shares one cache with the stream overloads.
                /// </summary>
                public static FileChannel getChannel(RandomAccessFile stream) {
                    lock(_channelMap) {
                        if (stream == null) {
                            throw new IllegalArgumentException();
                        }
                        FileChannel channel = getCachedChannel(stream);
                        if (channel == null) {
                            try {
                                channel = new JsFileChannel(stream);
                                cacheChannel(stream, channel);
                            } catch (java.io.IOException ex) {
                                throw new IllegalStateException(ex.ToString());
                            } //catch 
                        } //if 
                        return channel;
                    } //lock 
                } //getChannel 

                /// <summary>
                /// Lets a native .NET FileStream get a Java FileChannel. It is cached in the same
                /// weak map, under the same lock.
                /// </summary>
                public static FileChannel getChannel(System.IO.FileStream stream) {
                    lock(_channelMap) {
                        if (stream == null) {
                            throw new IllegalArgumentException();
                        }
                        FileChannel channel = getCachedChannel(stream);
                        if (channel == null) {
                            try {
                                channel = new JsFileChannel(stream);
                                cacheChannel(stream, channel);
                            } catch (java.io.IOException ex) {
                                throw new IllegalStateException(ex.ToString());
                            } //catch 
                        } //if 
                        return channel;
                    } //lock 
                } //getChannel 
            } //end of nested class: Channels
        } //end of nested class: Nio
        
        /// <summary> 
        /// Utility class for working that wraps .NET <see cref="Stream"/>s and
        /// <see cref="TextReader"/>s in <see cref="java.io.InputStream"/>s and 
        /// <see cref="java.io.Reader"/>s
        /// </summary> 
        public sealed class InputStream : java.io.InputStream
        {
            /// <summary>
            /// The wrapped .NET stream; it is owned by this wrapper once close is called, because
            /// close closes it.
            /// </summary>
            System.IO.Stream stream;
            /// <summary>
            /// The stream position recorded by mark.
            /// </summary>
            long position;

            /// <summary>
            /// The stream is stored as given, with no null check; a null stream fails on first use.
            /// </summary>
            public InputStream(System.IO.Stream stream) {
                this.stream = stream;
            }
            
            /// <summary>
            /// ReadByte already returns 0 to 255, or -1 at end of stream, which matches the Java
            /// read contract, so no translation is needed.
            /// </summary>
            public override int read() // throws java.io.IOException
            {
                try {
                    return stream.ReadByte();
                } catch (NotSupportedException ex) {
                    // .NET exceptions for unsupported or disposed streams are turned into
                    // IOException, so Java callers can handle them in the usual way.
                    throw new java.io.IOException(ex.Message);
                } catch (ObjectDisposedException ex) {
                    throw new java.io.IOException(ex.Message);
                }
            }

            /// <summary>
            /// Closing the wrapper closes the underlying .NET stream.
            /// </summary>
            public override void close() // throws java.io.IOException
            {
                try {
                    stream.Close();
                } catch (ObjectDisposedException ex) {
                    throw new java.io.IOException(ex.Message);
                }
            }
            
            /// <summary>
            /// readLimit is ignored. The current Position is recorded, which throws
            /// NotSupportedException on streams that cannot seek.
            /// </summary>
            public override void mark(int readLimit) {
                    position = this.stream.Position;
            }
            
            /// <summary>
            /// Marking is reported as supported only for seekable streams, since mark relies on
            /// Position.
            /// </summary>
            public override bool markSupported() {  
                return stream.CanSeek;
            }
        }
        
        /// <summary> 
        /// Utility class for working that wraps .NET <see cref="Stream"/>s and
        /// <see cref="TextReader"/>s in <see cref="java.io.InputStream"/>s and 
        /// <see cref="java.io.Reader"/>s
        /// </summary> 
        public sealed class InputReader : java.io.Reader
        {
            /// <summary>
            /// The .NET reader that every call is forwarded to; it is public, so callers may read
            /// from it directly.
            /// </summary>
            public System.IO.TextReader inner;

            public InputReader(System.IO.TextReader input) {
                this.inner = input;
            }

            /// <summary>
            /// StreamReader picks its encoding by default (UTF-8, with byte-order-mark detection).
            /// </summary>
            public InputReader(System.IO.Stream input) {
                this.inner = new System.IO.StreamReader(input);
            }

            /// <summary>
            /// Reads up to length chars into buf at offset, passing straight through to
            /// TextReader.Read.
            /// </summary>
            public override int read(char[] buf, int offset, int length) // throws IOException
            {
                // A request for zero or fewer chars returns 0 without touching the reader.
                if (length > 0) {
                    int read = inner.Read(buf, offset, length);
                    // TextReader signals end of input with 0, while Java readers expect -1, so 0
                    // is mapped to -1.
                    return read > 0 ? read : -1;
                } else return 0;
            }

            public override void close() // throws IOException
            {
                // Closes the wrapped TextReader, and so any stream it owns.
                inner.Close();
            }
        }

        /// <summary> 
        /// Utility class for working that pins (non collectable) C# arrays not
        /// directly supported by Java
        /// </summary> 
        public sealed class PinnedArray : IDisposable
        {
            /// <summary>
            /// The pinned array, kept so callers can get it back through array().
            /// </summary>
            Object target;
            /// <summary>
            /// A pinned handle keeps the array at a fixed address until it is freed, so the address
            /// can be handed to native code.
            /// </summary>
            GCHandle gchandle;
            /// <summary>
            /// The size in bytes, which is not the element count. A short[10], for example, is 20.
            /// </summary>
            int byteLength;
            
            /// <param name="array">The wrapped array.</param>
            /// <param name="length">
            ///     The true length of the array in bytes. (Needed for when
            ///     the array is actually a non byte array.)
            /// </param>
            public PinnedArray(Object array, int length) {
                this.target = array;
                // Pinning starts in the constructor, so the address is valid from the moment the
                // object exists.
                this.gchandle = GCHandle.Alloc(array, GCHandleType.Pinned);
                this.byteLength = length;
            }

            public Object array() {
               return this.target;
            }
            
            /// <summary>
            /// Returns 0 once the handle has been freed, so a stale pointer is never handed out
            /// after unpin.
            /// </summary>
            public long address() {
                return this.gchandle.IsAllocated ? this.gchandle.AddrOfPinnedObject().ToInt64() : 0;
            }

            public int length() {
                return this.byteLength;
            }

            /// <summary>
            /// The IsAllocated check makes repeated unpin or Dispose calls harmless; GCHandle.Free
            /// on an unallocated handle would throw.
            /// </summary>
            public void unpin() {
                if (this.gchandle.IsAllocated) {
                  this.gchandle.Free();
                }
            }

            /// <summary>
            /// Allows a using block to release the pin; it does the same as unpin.
            /// </summary>
            public void Dispose() {
                this.unpin();
            }
        }
        
        /// <summary> 
        /// Utility class for working that pins (non collectable) C# arrays not
        /// directly supported by Java
        /// </summary> 
        public sealed class Unsafe
        {
            /// <summary>
            /// For the byte case, the element count equals the byte length.
            /// </summary>
            public static Platform.PinnedArray pin(sbyte[] array) {
                return new Platform.PinnedArray(array, array.Length); 
            }
            
            /// <summary>
            /// Byte length is the element count times 2. For 10 shorts, that gives 20 bytes. A null
            /// array throws before anything is pinned.
            /// </summary>
            public static Platform.PinnedArray pin(short[] array) {
                return new Platform.PinnedArray(array, array.Length*2); 
            }

            /// <summary>
            /// Four bytes per int. For example, 100 ints give 400 bytes.
            /// </summary>
            public static Platform.PinnedArray pin(int[] array) {
                return new Platform.PinnedArray(array, array.Length*4); 
            }

            /// <summary>
            /// Four bytes per float, the same factor as int.
            /// </summary>
            public static Platform.PinnedArray pin(float[] array) {
                return new Platform.PinnedArray(array, array.Length*4); 
            }

            /// <summary>
            /// Eight bytes per long. For example, 3 longs give 24 bytes.
            /// </summary>
            public static Platform.PinnedArray pin(long[] array) {
                return new Platform.PinnedArray(array, array.Length*8); 
            }

            /// <summary>
            /// Eight bytes per double, the same factor as long.
            /// </summary>
            public static Platform.PinnedArray pin(double[] array) {
                return new Platform.PinnedArray(array, array.Length*8); 
            }
            }

        /// <summary> 
        /// Utility class for working with wrapped primitive numbers (i.e. non primitive) 
        /// <para>
        ///   .NET does not automatically promote unsigned numbers to signed
        ///   numbers to match the semantics of Java. Part of the problem is 
        ///   boxing primitives in general needs to be specialized with explicit
        ///   casts since automatic boxing doesnt exist so attempting to save/restore
        ///   unsigned/signed primitives in general is a bit annoying as special casting 
        ///   conversions need to be accounted for when direct primitives conversion 
        ///   isnt possible.
        /// </para> 
        /// <para>
        ///   The advantage of specializing as to provide the specific semantics
        ///   per method as opposed as defining a generic routine taking a generic type
        ///   <b>T</b> and using <b>T.GetType().IsPrimitive()</b> is these routines
        ///   will likely avoid a level of indirection. 
        /// </para>
        /// </summary> 
        public sealed class Convert
        {
            /// <summary>
            /// System.Convert checks the range. A boxed byte 200 is above 127, so it throws
            /// OverflowException and is not wrapped to -56.
            /// </summary>
            public static sbyte toSByte(Object o) { 
                // Handles sign, signed byte and byte case
                return System.Convert.ToSByte(o); 
            } 
            
            /// <summary>
            /// True for both sbyte[] and byte[]; any other array or object gives false.
            /// </summary>
            public static bool isByteArray(Object o) { 
                // Ignores sign
                return o is sbyte[] || o is byte[];
            } 
            
            /// <summary>
            /// A boxed ushort above 32767 throws OverflowException, because Convert checks the
            /// range.
            /// </summary>
            public static short toInt16(Object o) { 
                // Handles sign, signed short, byte, unsigned byte and short cases
                return System.Convert.ToInt16(o); 
            }
            
            /// <summary>
            /// True for both short[] and ushort[].
            /// </summary>
            public static bool isShortArray(Object o) { 
                // Ignores sign
                return o is short[] || o is ushort[];
            }
            
            /// <summary>
            /// A boxed uint above int.MaxValue throws OverflowException; strings are parsed by
            /// Convert.
            /// </summary>
            public static int toInt32(Object o) { 
                // Handles sign, signed int, byte, unsigned byte, short, unsigned 
                // short and int cases
                return System.Convert.ToInt32(o); 
            }
            
            /// <summary>
            /// Returns the int as a boxed object, for callers that need an Object.
            /// </summary>
            public static Object boxInteger(int o) { return o; }
            
            /// <summary>
            /// True for both int[] and uint[].
            /// </summary>
            public static bool isIntArray(Object o) { 
                // Ignores sign
                return o is int[] || o is uint[];
            }

            /// <summary>
            /// A boxed ulong above long.MaxValue throws OverflowException.
            /// </summary>
            public static long toInt64(Object o) { 
                // Handles sign, signed long, byte, unsigned byte,short, unsigned 
                // short, int, unsigned int and long cases
                return System.Convert.ToInt64(o); 
            }

            /// <summary>
            /// True for both long[] and ulong[].
            /// </summary>
            public static bool isLongArray(Object o) { 
                // Ignores sign
                return o is long[] || o is ulong[];
            }

            /// <summary>
            /// Converts any IConvertible value; doubles outside the float range become infinity.
            /// </summary>
            public static float toSingle(Object o) { 
                return System.Convert.ToSingle(o);
            }
            
            public static Object boxFloat(float o) { return o; }
            
            /// <summary>
            /// Widens or parses the boxed value through System.Convert.
            /// </summary>
            public static double toDouble(Object o) { 
                return System.Convert.ToDouble(o);
            }
            
            public static Object boxDouble(double o) { return o; }

            /// <summary>
            /// Unlike the toInt16 path, this wraps unsigned values into the signed range. Under
            /// default unchecked casts, ushort 65535 becomes int 65535 and then short -1. Indexes
            /// are not checked up front, so an out-of-range copy throws IndexOutOfRangeException
            /// partway through.
            /// </summary>
            public static void arraycopy(Object src, int srcPos, short[] dest, int destPos, int length) { 
                if (src is ushort[]) {
                     ushort[] input = (ushort[])src;
                     for (int i = 0; i < length; i++) {
                         dest[destPos+i] = (short)System.Convert.ToInt32((ushort)input[srcPos+i]);
                     }
                } else  
                     java.lang.System.arraycopy(src, srcPos, dest, destPos, length);
            }
            
            /// <summary>
            /// Wraps unsigned bytes into signed ones. Byte 200 goes through short 200 and becomes
            /// sbyte -56. Other sources use the Java copy.
            /// </summary>
            public static void arraycopy(Object src, int srcPos, sbyte[] dest, int destPos, int length) { 
                if (src is byte[]) {
                     byte[] input = (byte[])src;
                     for (int i = 0; i < length; i++) {
                         dest[destPos+i] = (sbyte)System.Convert.ToInt16(input[srcPos+i]);
                     }
                } else  
                    java.lang.System.arraycopy(src, srcPos, dest, destPos, length);
            }
            
            /// <summary>
            /// Wraps unsigned ints through long. For example, uint 4294967295 becomes long
            /// 4294967295, then -1 once cast to int. Other sources use the Java copy.
            /// </summary>
            public static void arraycopy(Object src, int srcPos, int[] dest, int destPos, int length) { 
                if (src is uint[]) {
                     uint[] input = (uint[])src;
                     for (int i = 0; i < length; i++) {
                         dest[destPos+i] = (int)(uint)System.Convert.ToInt64(input[srcPos+i]);
                     }
                } else  
                    java.lang.System.arraycopy(src, srcPos, dest, destPos, length);
            }
        }

        /// <summary> 
        /// Utility class for working with <see cref="URL"/>s
        /// </summary> 
        public sealed class Net
        {
            /// <summary>
            /// The result runs up to the first '?' of the file part. For example, "/a/b?x=1" gives
            /// "/a/b"; without a '?', the file part is returned as is.
            /// </summary>
            public static string getPath(URL url) {
                // strip off the query part if present and retrieve the path from
                // this url
                
                string file = url.getFile();
                int query = file.IndexOf('?');
                return query >= 0? file.Substring(0, query): file;
            }

            /// <summary>
            /// Reparses the URL text with System.Uri, which throws UriFormatException on text it
            /// cannot parse. The result is an empty string when no user info is present.
            /// </summary>
            public static string getUserInfo(URL url) {
                Uri uri = new Uri(url.ToString());
                return uri.UserInfo;
            }
        }

        /// <summary> 
        /// Base class that maps a Java style dispose() onto <see cref="IDisposable"/>
        /// </summary> 
        public abstract class Disposable : IDisposable
        {
            /// <summary>
            /// Subclasses put their cleanup here; Dispose forwards to it, so using blocks and
            /// Java-style callers share one cleanup path.
            /// </summary>
            public abstract void dispose();

            public virtual void Dispose() {
                dispose();
            }
        }
        #endregion nested classes

        /// <summary>
        /// Registry subkey under HKEY_LOCAL_MACHINE that getToolkitPath searches last; a version
        /// number or "*" is appended to it.
        /// </summary>
        private static string registryPath = "Software\\Talvetro\\Lornevia";
        /// <summary>
        /// One executor is shared by every caller of executor().
        /// </summary>
        private static Executor _executor = new PooledExecutor();
        /// <summary>
        /// Directory of this assembly; getClass rewrites it to locate sibling assemblies.
        /// </summary>
        new private static readonly string assemblyPrefix = System.IO.Path.GetDirectoryName(typeof(Platform).Assembly.Location);
        new private static readonly string assemblySuffix;
        /// <summary>
        /// Names of libraries already loaded; it is also the lock that guards them.
        /// </summary>
        new private static readonly java.util.ArrayList _libraries = new java.util.ArrayList();
        /// <summary>
        /// A one-slot array holding the lazily resolved toolkit path. The array itself is the lock,
        /// because the string slot cannot be locked.
        /// </summary>
        new private static readonly string[] _tkpath = new string[1];

        /// <summary>
        /// Forwards to the nested hook registry, which is created and attached to the app-domain
        /// events on first use.
        /// </summary>
        public static void addShutdownHook(Runnable hook) {
            Shutdown.addHook(hook);
        }

        // throws ClassNotFoundException
        public static Class getClass(String name) {
            // A comma splits "Type, Assembly". For example, "a.B$C, foo" gives type "a.B+C", with
            // the Java inner-class '$' switched to the .NET '+', and assembly "foo".
            int knownAssemblyIdx = name.IndexOf(',');
            if (knownAssemblyIdx >= 0) {
                String typeName     = name.Substring(0, knownAssemblyIdx).Trim().Replace('$', '+');
                String assemblyName = name.Substring(knownAssemblyIdx+1).Trim();
                // A second comma means a full assembly name with version or culture. In that case,
                // no file path is built and only the named lookup below is tried.
                if (assemblyName.IndexOf(',') < 0) { // For now, assume no version/culture/public key token specification
                    // Swaps the lornevia.core folder segment of this assembly's location for the
                    // requested assembly's name, keeping the arch segment captured between
                    // "assembly\" and "\lornevia.core". If the prefix has no such segment it is
                    // left unchanged.
                    String assemblyNew = System.Text.RegularExpressions.Regex.Replace(assemblyPrefix, @"assembly\\(?<arch>.*)\\lornevia\.core", @"assembly\${arch}\" + assemblyName);
                    // Prefers foo.dll and uses foo.exe only when the .dll is absent and the .exe
                    // exists; otherwise the .dll path stays.
                    String path = System.IO.Path.Combine(assemblyNew, assemblyName+".dll");
                    if (!System.IO.File.Exists(path)) {
                        String o = System.IO.Path.Combine(assemblyNew, assemblyName+".exe");
                        if (System.IO.File.Exists(o))
                            path = o;
                    }
                    try {
                        // A ClassNotFoundException from the path-based load is logged, and the
                        // lookup falls through to the plain assembly-name lookup.
                        return java.lang.Class.forName(path, typeName, true);
                    } catch(ClassNotFoundException) {
                        Logger.getLogger(Class.FromType(typeof(Platform))).info("Unable to find class <" + typeName + "> from assembly [" + path + "] ... fallback to default lookup");
                    }
                }
                // Also reached directly when the assembly part was a full name.
                return java.lang.Class.forName(assemblyName, typeName, false);
            }
            // Without a comma, the name goes to the standard Java lookup as is.
            return java.lang.Class.forName(name);
        }

        /// <summary>
        /// Tries each source in turn and stops at the first one that names an existing directory.
        /// Directory.Exists returns false for null, so a missing preference or variable simply
        /// moves on to the next source.
        /// </summary>
        public static String getToolkitPath(Class klass) {

            // 1) Try the package preference
            String path = Preference.getString(klass, "path", null);
            if (!System.IO.Directory.Exists(path)) {
                // 2) Try the environment variable
                path = Environment.GetEnvironmentVariable("lornevia.toolkit.path");
            }
            if (!System.IO.Directory.Exists(path)) {
                // 3) Try the default toolkit relative to the loaded assemblies
                path = AppDomain.CurrentDomain.BaseDirectory + "toolkit";
            }
            if (!System.IO.Directory.Exists(path)) {
                // 4) Try the default application toolkit 
                path = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "toolkit");
            }
            // The registry value is returned without an existence check, and may be null. If
            // neither registry key exists, the non-existent current-directory candidate is what
            // comes back.
            if (!System.IO.Directory.Exists(path)) {
                // 5) Try the registry
                string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // A key for the running assembly's exact version is tried first; the "*" key
                // serves as the fallback for any version.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(registryPath + "\\" + version);
                if (regKey == null) 
                    regKey = Registry.LocalMachine.OpenSubKey(registryPath + "\\*");
                if (regKey != null) {
                    path = ((String) regKey.GetValue("Toolkit"));
                    regKey.Close();
                }
            }
            return path;
        }

        /// <summary>
        /// Output is the throwable and its stack trace, then each inner exception with its own
        /// trace. The chain is cut after five causes, so a chain of seven prints the top plus the
        /// first five.
        /// </summary>
        public static String toString(Throwable e) {
            StringBuffer sb = new StringBuffer("Reason: ");
            sb.append(e).append('\n');
            sb.append(e.StackTrace);
            System.Exception eCause = e.InnerException;
            int max_depth = 5;
            // The null check comes first in the body, so InnerException is only read from a
            // non-null cause.
            for (int depth = 0; depth < max_depth; ++depth, eCause = eCause.InnerException)
            {
                if (eCause == null)
                    break;
                sb.append("Cause: \n");
                sb.append(eCause).append('\n');
                sb.append(eCause.StackTrace);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adding 1 skips inferCaller's own frame, so depth 0 names the method that called it. A
        /// depth past the stack end yields no frame and throws NullReferenceException.
        /// </summary>
        public static String inferCaller(int depth) {
            System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
            System.Reflection.MethodBase method = st.GetFrame(depth+1).GetMethod();
            return method.DeclaringType.FullName + "." + method.Name;
        }

        /// <summary>
        /// The whole Properties object is fetched, changed and set back, so the change shows up in
        /// later getProperty calls.
        /// </summary>
        public static void setSystemProperty(String name, String value) {
            java.util.Properties p = java.lang.System.getProperties();
            p.setProperty(name, value);
            java.lang.System.setProperties(p);
        }

        /// <summary>
        /// The application config setting wins; the Java system properties are only consulted when
        /// the config has no such key.
        /// </summary>
        public static String getSystemProperty(String name) {
            String value = ConfigurationSettings.AppSettings[name];
            if (value == null)
                value = java.lang.System.getProperty(name);
            return value;
        }   

        /// <summary>
        /// Always false here, so shared code can tell it is running on .NET and not a JVM.
        /// </summary>
        public static bool isJava() {
            return false;
        }

        public static bool is32Bit() {
            // The pointer size is 4 bytes in a 32-bit process and 8 in a 64-bit one.
            return System.IntPtr.Size == 4;
        }  

        public static bool isLittleEndian() {
            return System.BitConverter.IsLittleEndian;
        }    

        /// <summary>
        /// Converts the .NET type to a Class and delegates to the overload below.
        /// </summary>
        public static java.io.InputStream getResourceStream(System.Type klass, String name) {
            return getResourceStream(java.lang.Class.FromType(klass), name);
        }

        /// <summary>
        /// Resolves a resource name and searches, in order, the class's assembly, the entry
        /// assembly and the calling assembly. If none of them yields a stream, the Java class
        /// lookup is tried; null is returned when every step fails.
        /// </summary>
        public static java.io.InputStream getResourceStream(Class klass, String name) {
            String path;
            // A leading '/' makes the name absolute: "/x/y.txt" becomes "x/y.txt". Otherwise the
            // name is placed in the class's package, so class "a.b.C" with "r.txt" gives
            // "a.b.r.txt".
            if (name.StartsWith("/", StringComparison.Ordinal)) {
                path = name.Substring(1);
            } else if (klass == null) {
                path = name;
            } else {
                path = klass.getName();
                int idx = path.LastIndexOf('.');
                if (idx != -1) {
                    path = path.Substring(0, idx);
                }
                path = path+"."+name;
            }

            java.io.InputStream stream = null;
            System.IO.Stream s = null;
            
            // Manifest resource names use dots, so slashes are converted to match them.
            String compilePath = path.Replace('/','.');
            
            String compileName = name.Replace('/','.');

            if (klass != null) {
                s = streamFromAssembly(compilePath, compileName, java.lang.Class.ToType(klass).Assembly);
            }
            
            if (s == null) {
                // GetEntryAssembly can be null when the process was started by unmanaged code;
                // streamFromAssembly returns null for that case.
                s = streamFromAssembly(compilePath, compileName, System.Reflection.Assembly.GetEntryAssembly());
            }
            if (s == null) {
                // When reached through the Type overload, the calling assembly is this assembly
                // itself.
                Assembly c = Assembly.GetCallingAssembly();
                if (c != null) {
                    s = streamFromAssembly(compilePath, compileName, c);
                }
            }

            if (s != null) {
                // A stream found by .NET is wrapped so that callers always receive a
                // java.io.InputStream.
                stream = new InputStream(s);
            } else {
                if (klass != null) { // Try calling class first
                    try {
                        // ArgumentOutOfRangeException from the Java lookup is swallowed and leaves
                        // the result null.
                        stream = klass.getResourceAsStream(name);
                    } catch (ArgumentOutOfRangeException) { 
                    }
                }
            }
            return stream;      
        }

        /// <summary>
        /// Tries three names in turn: the exact path, then the first resource whose name ends with
        /// the bare name, then the path prefixed with the assembly's simple name.
        /// </summary>
        private static System.IO.Stream streamFromAssembly(String path, String name, Assembly assm) {
            if (assm == null) return null;
            System.IO.Stream s = assm.GetManifestResourceStream(path);
            if (s == null) {
                String[] names = assm.GetManifestResourceNames();
                for (int i=0; s == null && i < names.Length; i++) {
                    // The suffix test has no dot boundary. "x.txt" also matches "a.prefix_x.txt",
                    // and the first match in the assembly's listing order wins.
                    if (names[i].EndsWith(name, StringComparison.Ordinal)) {
                        s = assm.GetManifestResourceStream(names[i]);
                    }
                }
            }
            
            if (s == null) {
                // Try adding the assembly name
                path = assm.GetName().Name + "." + path;
                s = assm.GetManifestResourceStream(path);
            }

            return s;
        }
        
        /// <summary>
        /// Resolves the file to a full path first, so a relative file such as "a.txt" still has a
        /// parent directory. IOException from canonicalization falls back to the absolute path.
        /// </summary>
        public static String getParent(java.io.File file) {
            
            String path = "";
            try {
                path = file.getCanonicalPath();
            } catch (java.io.IOException) {
                path = file.getAbsolutePath();
            }
            
            // Forward slashes become backslashes. For example, "C:/data/logs/a.txt" gives the
            // parent "C:\data\logs".
            java.io.File parent = new java.io.File(path.Replace('/','\\'));
            return parent.getParent();
        }

        /// <summary>
        /// Same resolution as getParent, but returns the parent as a File and not a string.
        /// </summary>
        public static java.io.File getParentFile(java.io.File file) {
            
            String path = "";
            try {
                path = file.getCanonicalPath();
            } catch (java.io.IOException) {
                path = file.getAbsolutePath();
            }
            
            java.io.File parent = new java.io.File(path.Replace('/','\\'));
            return parent.getParentFile();
        }

        /// <summary>
        /// A null source returns null and does not throw. With ignoreEmpty, "a,,b" split on ','
        /// gives a and b; without it, the result also holds an empty string between them.
        /// </summary>
        public static String[] split(string source, char[] separators, bool ignoreEmpty) {
            if (source == null) return null;
            return source.Split(separators, ignoreEmpty? System.StringSplitOptions.RemoveEmptyEntries: System.StringSplitOptions.None);
        }

        /// <summary>
        /// The checks run in order: an existing enumerator is returned as is, and Java collections
        /// are wrapped. Arrays use their own enumerator, null returns null, and anything else
        /// throws ClassCastException.
        /// </summary>
        public static System.Collections.IEnumerator asEnumerator(Object o) {
            if (o == null)
                return null;
            else if (o is System.Collections.IEnumerator)
                return (System.Collections.IEnumerator)o;
            else if (o is java.util.Collection)
                return new Enumerator((java.util.Collection)o);
            else if (o.GetType().IsArray)
                return ((System.Array)o).GetEnumerator();
            else
                throw new ClassCastException();
        }

        /// <summary>
        /// Returns the same shared instance on every call; work given to it runs on the .NET thread
        /// pool.
        /// </summary>
        public static java.util.concurrent.Executor executor() {
            return _executor;   
        }

        /// <summary>
        /// Looks the object up by name and casts it; an object of another type throws
        /// InvalidCastException.
        /// </summary>
        public static lornevia.toolkit.Postmaster postmaster() {
            return (Postmaster)core.ContextBroker.bindToObject("#Postmaster");
        }

        #region plaform mucking

        public static void init() {
        }
        
        public static void setAccessible(java.lang.reflect.Constructor @object) {
        }

        /// <summary>
        /// Reads the private field of java.lang.Thread that holds its .NET thread, then sets that
        /// thread to single-threaded apartment. If the field is not found, GetField returns null
        /// and the next line throws NullReferenceException.
        /// </summary>
        public static void setSTAState(java.lang.Thread thread) {
            System.Type T = typeof(java.lang.Thread);
            FieldInfo f = T.GetField("__mrThread", BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Thread mr = (Thread)f.GetValue(thread);
            mr.ApartmentState = ApartmentState.STA;
        }
        #endregion

        #region plaform library extension
        /// <summary>
        /// A library file is only loaded by absolute path when it exists in the given directory. In
        /// every other case, including a null path, the name goes to System.loadLibrary and its
        /// standard search.
        /// </summary>
        static void _loadLibrary(String path, String library) {
            bool throwException = true;
            if (path != null) {
                java.io.File library_name = new java.io.File(path, library+".dll");
                if (library_name.exists()) {
                    throwException = false;
                    java.lang.System.load(library_name.getAbsolutePath());
                }
            }
            if (throwException) {
                java.lang.System.loadLibrary(library);
            }
        }

        /// <summary>
        /// Loads each library name at most once per process. The name is recorded before loading,
        /// so a concurrent or later call returns at once, even while the first load is still
        /// running or after it threw.
        /// </summary>
        public static void loadLibrary(String path, String library) {
            lock (_libraries) {
                // Also stops the recursive dependency load below from looping, since each name is
                // recorded before it loads.
                if (_libraries.contains(library))
                    return;
                _libraries.add(library);
            }

            // a temporary "correct" dependency hack until we can come up with a 
            // dependency model for libraries and not just executables
            if ("ixtevio".Equals(library)) {
                // The dependency is loaded first from the same directory, so it is present before
                // the library that needs it.
                loadLibrary(path, "general"); 
            }
            
            _loadLibrary(path, library);
            
            
        }

        /// <summary>
        /// Double-checked locking resolves the toolkit path once, through the preferences of the
        /// Postmaster class. If resolution returns null, the slot stays empty and the next call
        /// resolves again.
        /// </summary>
        private static String tkpath() {
            if (_tkpath[0] == null) {
                lock (_tkpath) {
                    if (_tkpath[0] == null) {
                        _tkpath[0] = getToolkitPath(java.lang.Class.FromType(typeof(Postmaster)));
                    }
                }   
            }
            return _tkpath[0];
        }

        /// <summary>
        /// Resolves the toolkit directory first, then loads from there, or from the standard search
        /// when the file is not found.
        /// </summary>
        public static void loadLibrary(String library) {
            loadLibrary(tkpath(), library);
        }
        #endregion plaform library extension
  
        /// <summary>
        /// Implements Executor on the .NET thread pool. Each execute call queues one work item and
        /// returns without waiting.
        /// </summary>
        public class PooledExecutor : java.util.concurrent.Executor
        {
            public virtual void execute(java.lang.Runnable work) {
                // The runnable travels as the work item state, so one callback method serves every
                // task.
                ThreadPool.QueueUserWorkItem(new WaitCallback(runit), work);
            }
            
            /// <summary>
            /// Casts the state back to the runnable and runs it on the pool thread.
            /// </summary>
            void runit(object state) {
                ((Runnable) state).run();
            }
        } // end of nested class: PooledExecutor
    } // end of class: Platform
}
