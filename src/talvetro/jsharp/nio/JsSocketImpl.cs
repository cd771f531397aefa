/*
 * Adapts a channel's .NET Socket to the java.net.SocketImpl contract, so a socket view of a
 * channel can read and set options, report addresses and hand out streams while the channel itself
 * owns connecting and closing. Creating, binding, connecting, listening and accepting are not done
 * here and throw. setBindInfo and setConnectInfo copy the socket's endpoints into the inherited
 * address, port and localport fields; until one of them runs, getInetAddress, getPort and
 * getLocalPort return those fields' defaults. Option keys are translated to Socket options, and
 * .NET SocketExceptions become Java exceptions through WSAError. One input and one output stream
 * are created lazily per instance, and both forward reads and writes to the channel cast as
 * JsSocketChannel.
 */
using talvetro.jsharp.nio;
using com.ms.vjsharp.lang;
using java.io;
using java.lang;
using java.net;
using java.nio.channels;
using System;
using System.Net;
using System.Net.Sockets;

namespace talvetro.jsharp.nio
{
    public partial class JsSocketImpl : SocketImpl
    {
        /// <summary>
        /// Keys follow java.net.SocketOptions numbering. SO_BINDADDR, SO_BROADCAST and SO_OOBINLINE
        /// have no case in getOption or setOption, so passing any of them raises
        /// IllegalArgumentException.
        /// </summary>
        public const int SO_REUSEADDR = 4;
        public const int SO_KEEPALIVE = 8;
        public const int SO_BINDADDR = 15;
        public const int SO_BROADCAST = 32;
        public const int SO_LINGER = 128;
        public const int SO_SNDBUF = 4097;
        public const int SO_RCVBUF = 4098;
        public const int SO_TIMEOUT = 4102;
        public const int SO_OOBINLINE = 4099;
        public const int TCP_NODELAY = 1;

        /// <summary>
        /// Takes the Socket from channel.handle() once, so every later option, address and shutdown
        /// call goes to that Socket. The FileDescriptor is not tied to the Socket; it serves as the
        /// lock for lazy stream creation and is what getFileDescriptor returns.
        /// </summary>
        public JsSocketImpl(talvetro.jsharp.nio.JsSelectable channel)
        {
            this.channel = channel;
            this.socket = channel.handle();
            this.fd = new FileDescriptor();
        }

        public virtual Channel getChannel()
        {
            return this.channel;
        }

        /// <summary>
        /// Reads the bound local endpoint and stores its address in address and its port in both
        /// port and localport. If InetAddress.getByName rejects the address, the
        /// UnknownHostException is rethrown as the unchecked IllegalStateException.
        /// </summary>
        public virtual void setBindInfo()
        {
            IPEndPoint handle;
            try
            {
                handle = (IPEndPoint)this.socket.LocalEndPoint;
                this.address = convert(handle.Address);
                this.localport = ( port = handle.Port );
            }
            catch (UnknownHostException ex)
            {
                throw new IllegalStateException(((Throwable)ex).ToString());
            }
        }

        /// <summary>
        /// Stores the peer's address and port, then rereads LocalEndPoint into the same variable to
        /// get localport.
        /// </summary>
        public virtual void setConnectInfo()
        {
            try
            {
                IPEndPoint remoteEP = (IPEndPoint)this.socket.RemoteEndPoint;
                this.address = convert(remoteEP.Address);
                this.port = remoteEP.Port;
                remoteEP = (IPEndPoint)this.socket.LocalEndPoint;
                this.localport = remoteEP.Port;
            }
            catch (UnknownHostException ex)
            {
                throw new IllegalStateException(((Throwable)ex).ToString());
            }
        }

        /// <summary>
        /// Unlike getInetAddress, this reads the Socket's current endpoint on every call instead of
        /// a stored field.
        /// </summary>
        public virtual InetAddress getLocalAddress()
        {
            IPEndPoint handle;
            try
            {
                handle = (IPEndPoint)this.socket.LocalEndPoint;
                return convert(handle.Address);
            }
            catch (UnknownHostException ex)
            {
                throw new IllegalStateException(((Throwable)ex).ToString());
            }
        }

        public virtual InetAddress getRemoteAddress()
        {
            IPEndPoint handle;
            try
            {
                handle = (IPEndPoint)this.socket.RemoteEndPoint;
                return convert(handle.Address);
            }
            catch (UnknownHostException ex)
            {
                throw new IllegalStateException(((Throwable)ex).ToString());
            }
        }

        /// <summary>
        /// Reads the port live from the Socket, so the result can differ from getPort, which
        /// returns the value last stored by setConnectInfo or setBindInfo.
        /// </summary>
        public virtual int getRemotePort()
        {
            IPEndPoint remoteEP = (IPEndPoint)this.socket.RemoteEndPoint;
            return remoteEP.Port;
        }

        /* throws IOException */
        public override void accept(SocketImpl client)
        {
            throw new UnsupportedEncodingException();
        }

        /* throws IOException */
        public override int available()
        {
            // Returns the number of bytes already received that can be read without blocking. A
            // socket error goes through WSAError.exception, which gives an InterruptedIOException
            // for WSAEINTR and a SocketException otherwise.
            try
            {
                return this.socket.Available;
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw WSAError.exception(ex);
            }
        }

        /* throws IOException */
        public override void bind(InetAddress localAddr, int localPort)
        {
            throw new UnsupportedEncodingException();
        }

        /* throws IOException */
        public override void close()
        {
            // Closes the whole channel, not just this view. Both stream wrappers' close methods
            // land here, so closing either stream closes the channel.
            this.channel.close();
        }

        /* throws IOException */
        public override void connect(String host, int port)
        {
            throw new UnsupportedOperationException();
        }

        /* throws IOException */
        public override void connect(InetAddress host, int port)
        {
            throw new UnsupportedOperationException();
        }

        /* throws IOException */
        public override void create(bool stream)
        {
            throw new UnsupportedOperationException();
        }

        public override FileDescriptor getFileDescriptor()
        {
            return this.fd;
        }

        public override InetAddress getInetAddress()
        {
            return this.address;
        }

        /* throws IOException */
        public override InputStream getInputStream()
        {
            // Locking on fd makes concurrent first calls share a single SocketInputStream, and
            // later calls return that same instance. No open check is made here, unlike
            // getOutputStream.
            lock (this.fd)
            {
                if (this.inputStream == null)
                {
                    this.inputStream = new SocketInputStream(this);
                }
            }
            return this.inputStream;
        }

        public override int getLocalPort()
        {
            return this.localport;
        }

        /* throws SocketException */
        public override Object getOption(int key)
        {
            // Every option read first requires an open channel and reports a closed one as
            // java.net.SocketException, the declared type.
            if (!this.channel.isOpen())
            {
                throw new java.net.SocketException("channel is closed");
            }
            try
            {
                // Boolean options come back as java.lang.Boolean; buffer sizes and the timeout
                // come back as Integer.
                switch (key)
                {
                    case JsSocketImpl.SO_KEEPALIVE:
                        return new java.lang.Boolean((bool)this.socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive));
                    case JsSocketImpl.SO_REUSEADDR:
                        return new java.lang.Boolean((bool)this.socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress));
                    case JsSocketImpl.TCP_NODELAY:
                        return new Integer((int)this.socket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug));
                    case JsSocketImpl.SO_SNDBUF:
                        return new Integer((int)this.socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer));
                    case JsSocketImpl.SO_RCVBUF:
                        return new Integer((int)this.socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer));
                    case JsSocketImpl.SO_TIMEOUT:
                        return new Integer((int)this.socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout));
                    case JsSocketImpl.SO_LINGER:
                        // Linger is mapped back to the Java convention: disabled gives -1 and
                        // enabled gives the time, e.g. LingerOption(true, 5) returns 5.
                        LingerOption linger = (LingerOption)this.socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger);
                        return new Integer(!linger.Enabled ? -1 : linger.LingerTime);
                }
                // Reached only for a key without a case.
                throw new IllegalArgumentException();
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // socketException narrows every socket error to java.net.SocketException, so even
                // WSAEINTR surfaces as the declared type.
                throw socketException(ex);
            }
        }

        /* throws IOException */
        public override OutputStream getOutputStream()
        {
            // A closed channel is refused before any stream is created, with
            // ClosedChannelException instead of the SocketException the option methods use.
            if (!this.channel.isOpen())
            {
                throw new ClosedChannelException();
            }
            lock (this.fd)
            {
                if (this.outputStream == null)
                {
                    this.outputStream = new SocketOutputStream(this);
                }
            }
            return this.outputStream;
        }

        public override int getPort()
        {
            return this.port;
        }

        /* throws IOException */
        public override void listen(int backlog)
        {
            throw new UnsupportedOperationException();
        }

        /* throws SocketException */
        public override void setOption(int key, Object value)
        {
            if (!this.channel.isOpen())
            {
                throw new java.net.SocketException("channel is closed");
            }
            try
            {
                // Each value is cast to the wrapper class its key expects, so a value of another
                // type fails the cast before the Socket is touched.
                switch (key)
                {
                    case JsSocketImpl.SO_KEEPALIVE:
                        this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, (object)((java.lang.Boolean)value).booleanValue());
                        break;
                    case JsSocketImpl.SO_REUSEADDR:
                        this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, (object)((java.lang.Boolean)value).booleanValue());
                        break;
                    case JsSocketImpl.TCP_NODELAY:
                        this.socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, (((Integer)value).intValue() == 0 ? 0 : 1) != 0);
                        break;
                    case JsSocketImpl.SO_SNDBUF:
                        this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, ((Integer)value).intValue());
                        break;
                    case JsSocketImpl.SO_RCVBUF:
                        this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, ((Integer)value).intValue());
                        break;
                    case JsSocketImpl.SO_TIMEOUT:
                        this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, ((Integer)value).intValue());
                        break;
                    case JsSocketImpl.SO_LINGER:
                        {
                            // One Java int encodes both on/off and time: a negative value disables
                            // linger with time 0. For example, -1 gives LingerOption(false, 0) and
                            // 10 gives LingerOption(true, 10), the inverse of what getOption does.
                            int lingerTime = ((Integer)value).intValue();
                            this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, (object)new LingerOption(lingerTime >= 0, lingerTime < 0 ? 0 : lingerTime));
                            break;
                        }
                    default:
                        // Unknown keys, including the three listed keys without a case, end here.
                        throw new IllegalArgumentException();
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw socketException(ex);
            }
        }

        /* throws IOException */
        public virtual void shutdownInput()
        {
            if (!this.channel.isOpen())
            {
                throw new ClosedChannelException();
            }
            try
            {
                // Only the receive half is shut; the Socket and the channel stay open and sending
                // still works.
                this.socket.Shutdown(SocketShutdown.Receive);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw WSAError.exception(ex);
            }
        }

        /* throws IOException */
        public virtual void shutdownOutput()
        {
            if (!this.channel.isOpen())
            {
                throw new ClosedChannelException();
            }
            try
            {
                // Only the send half is shut, so the peer sees end of stream while receiving here
                // continues.
                this.socket.Shutdown(SocketShutdown.Send);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw WSAError.exception(ex);
            }
        }

        /// <summary>
        /// Only an InetSocketAddress can be converted. Any other SocketAddress, and null, fails the
        /// is test and raises IllegalArgumentException. The host part is converted by another
        /// convert overload and paired with the port.
        /// </summary>
        public static IPEndPoint convert(java.net.SocketAddress address)
        {
            IPEndPoint endPoint;
            if (address is InetSocketAddress)
            {
                InetSocketAddress isa = (InetSocketAddress)address;
                endPoint = new IPEndPoint(convert(isa.getAddress()), isa.getPort());
            }
            else
            {
                throw new IllegalArgumentException();
            }
            return endPoint;
        }

        /* throws UnknownHostException */
        public static InetAddress convert(IPAddress address)
        {
            return InetAddress.getByName(((Object)address).ToString());
        }

        public static java.net.SocketException socketException(System.Net.Sockets.SocketException e)
        {
            // WSAError.exception yields either the shared InterruptedIOException for WSAEINTR or a
            // new SocketException. Only the former fails the is test and is rewrapped with its
            // message kept, so the cast below always succeeds.
            IOException ex = WSAError.exception(e);
            if (!(ex is java.net.SocketException))
            {
                ex = new java.net.SocketException(((Throwable)ex).getMessage());
            }
            return (java.net.SocketException)ex;
        }

        /* throws CloneNotSupportedException */
        public override Object MemberwiseClone()
        {
            // ObjectImpl.clone runs before the shallow copy. The copy shares socket, channel, fd
            // and any streams with the original.
            ObjectImpl.clone((Object)this);
            return base.MemberwiseClone();
        }

        private FileDescriptor fd;
        private talvetro.jsharp.nio.JsSelectable channel;
        private System.Net.Sockets.Socket socket;
        /// <summary>
        /// Both streams are created on first request and then reused; creation is guarded by the
        /// lock on fd.
        /// </summary>
        private InputStream inputStream;
        private OutputStream outputStream;

        /// <summary>
        /// Unbuffered InputStream over the channel: reads go straight to the channel's read, and
        /// close and available forward to the outer impl.
        /// </summary>
        private sealed class SocketInputStream : InputStream
        {
            private JsSocketImpl outer;

            public JsSocketChannel channel()
            {
                // The cast requires the impl's channel to be a JsSocketChannel; otherwise every
                // call that needs the channel fails here.
                return (JsSocketChannel)this.outer.channel;
            }

            /* throws IOException */
            public override void close()
            {
                this.outer.close();
            }

            /* throws IOException */
            public override int available()
            {
                return this.outer.available();
            }

            /* throws IOException */
            public override int read()
            {
                // A single-byte read goes through the array overload. The & 255 turns the signed
                // byte into 0..255, e.g. sbyte -1 becomes 255, so only end of stream yields -1.
                sbyte[] array = new sbyte[1];
                int count = this.read(array, 0, 1);
                if (count == -1)
                {
                    return -1;
                }
                return array[0] & 255;
            }

            /* throws NullPointerException */
            public SocketInputStream(JsSocketImpl outer)
            {
                this.outer = outer;
                if (outer == null)
                {
                    throw new NullPointerException();
                }
            }

            /* throws IOException */
            public override int read(sbyte[] buf, int offset, int len)
            {
                // -1 from the channel marks end of stream and is passed through; any other count
                // is returned unchanged.
                int read = this.channel().read(buf, offset, len);
                if (read == -1)
                {
                    return -1;
                }
                return read;
            }

            /* throws CloneNotSupportedException */
            public override Object MemberwiseClone()
            {
                ObjectImpl.clone((Object)this);
                return base.MemberwiseClone();
            }

            public override String ToString()
            {
                return ObjectImpl.jloToString((Object)this);
            }
        }

        /// <summary>
        /// Unbuffered OutputStream counterpart of SocketInputStream: writes go to the channel, and
        /// close closes the channel.
        /// </summary>
        private sealed class SocketOutputStream : OutputStream
        {
            private JsSocketImpl outer;

            public JsSocketChannel channel()
            {
                return (JsSocketChannel)this.outer.channel;
            }

            /* throws IOException */
            public override void close()
            {
                this.outer.close();
            }

            /* throws IOException */
            public override void write(int b)
            {
                sbyte[] array = new sbyte[1];
                // Only the low 8 bits of b are kept, e.g. 0x1FF becomes sbyte -1, as
                // OutputStream.write(int) requires.
                array[0] = (sbyte)b;
                this.write(array, 0, 1);
            }

            /* throws NullPointerException */
            public SocketOutputStream(JsSocketImpl outer)
            {
                this.outer = outer;
                if (outer == null)
                {
                    throw new NullPointerException();
                }
            }

            /* throws IOException */
            public override void write(sbyte[] buf, int offset, int len)
            {
                // Hands the whole range to the channel in one call.
                this.channel().write(buf, offset, len);
            }

            /* throws CloneNotSupportedException */
            public override Object MemberwiseClone()
            {
                ObjectImpl.clone((Object)this);
                return base.MemberwiseClone();
            }

            public override String ToString()
            {
                return ObjectImpl.jloToString((Object)this);
            }
        }
    } // JsSocketImpl

} // talvetro.jsharp.nio
