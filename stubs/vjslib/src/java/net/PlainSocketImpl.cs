// Stand-in for the J# runtime (vjslib): the default SocketImpl of Socket and ServerSocket, a TCP socket over
// System.Net.Sockets. SO_TIMEOUT bounds accept and read (SocketTimeoutException); failures become java.net's
// exceptions (ConnectException, BindException, SocketException).
namespace java.net
{
    using System;
    using System.Net;
    using System.Net.Sockets;

    internal sealed class PlainSocketImpl : SocketImpl
    {
        private const int TCP_NODELAY = 1;
        private const int SO_REUSEADDR = 4;
        private const int SO_KEEPALIVE = 8;
        private const int SO_LINGER = 128;
        private const int SO_SNDBUF = 4097;
        private const int SO_RCVBUF = 4098;
        private const int SO_TIMEOUT = 4102;

        private System.Net.Sockets.Socket socket;
        private int timeout;
        private bool closed;
        private java.io.InputStream input;
        private java.io.OutputStream output;

        /// <summary>
        /// Java's plain impl makes a datagram socket when stream is false; this stub throws
        /// instead, and for a stream it makes nothing yet: the .NET socket comes only on the first
        /// connect or bind, in the address family of that address.
        /// </summary>
        public override void create(bool stream)
        {
            if (!stream)
            {
                throw new SocketException("datagram sockets not supported");
            }
        }

        private System.Net.Sockets.Socket ensureSocket(AddressFamily family)
        {
            if (closed)
            {
                throw new SocketException("Socket closed");
            }
            if (socket == null)
            {
                socket = new System.Net.Sockets.Socket(family, SocketType.Stream, ProtocolType.Tcp);
            }
            return socket;
        }

        private System.Net.Sockets.Socket open()
        {
            if (closed || socket == null)
            {
                throw new SocketException("Socket closed");
            }
            return socket;
        }

        internal InetAddress getLocalAddress()
        {
            try
            {
                IPEndPoint local = socket == null ? null : (IPEndPoint)socket.LocalEndPoint;
                return local == null ? null : new InetAddress(null, local.Address);
            }
            catch (ObjectDisposedException)
            {
                return null;
            }
        }

        public override void connect(string host, int port)
        {
            connect(InetAddress.getByName(host), port);
        }

        public override void connect(InetAddress address, int port)
        {
            IPAddress ip = address.toIPAddress();
            try
            {
                ensureSocket(ip.AddressFamily).Connect(new IPEndPoint(ip, port));
                this.address = address;
                this.port = port;
                this.localport = ((IPEndPoint)socket.LocalEndPoint).Port;
            }
            catch (System.Net.Sockets.SocketException e)
            {
                throw toJava(e);
            }
            catch (ObjectDisposedException)
            {
                throw new SocketException("Socket closed");
            }
        }

        public override void bind(InetAddress host, int port)
        {
            IPAddress ip = host == null ? IPAddress.Any : host.toIPAddress();
            try
            {
                System.Net.Sockets.Socket s = ensureSocket(ip.AddressFamily);
                if (System.IO.Path.DirectorySeparatorChar == '/')
                {
                    // As Java does on Unix: a port still in TIME_WAIT can be bound again.
                    s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                }
                s.Bind(new IPEndPoint(ip, port));
                IPEndPoint local = (IPEndPoint)s.LocalEndPoint;
                this.address = new InetAddress(host == null ? null : host.getHostName(), local.Address);
                this.localport = local.Port;
            }
            catch (System.Net.Sockets.SocketException e)
            {
                throw toJava(e);
            }
        }

        public override void listen(int backlog)
        {
            try
            {
                open().Listen(backlog < 1 ? 50 : backlog);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                throw toJava(e);
            }
        }

        public override void accept(SocketImpl s)
        {
            PlainSocketImpl target = (PlainSocketImpl)s;
            try
            {
                System.Net.Sockets.Socket server = open();
                // The wait is capped at int.MaxValue microseconds, about 2147 seconds, so unlike
                // Java a longer SO_TIMEOUT, say 3,600,000 ms, still ends after about 2147 s with a
                // timeout exception; read does the same.
                if (timeout > 0 && !server.Poll((int)Math.Min(timeout * 1000L, int.MaxValue), SelectMode.SelectRead))
                {
                    throw new SocketTimeoutException("Accept timed out");
                }
                System.Net.Sockets.Socket client = server.Accept();
                IPEndPoint remote = (IPEndPoint)client.RemoteEndPoint;
                target.socket = client;
                target.address = new InetAddress(null, remote.Address);
                target.port = remote.Port;
                target.localport = ((IPEndPoint)client.LocalEndPoint).Port;
            }
            catch (System.Net.Sockets.SocketException e)
            {
                throw closed ? new SocketException("Socket closed") : toJava(e);
            }
            catch (ObjectDisposedException)
            {
                throw new SocketException("Socket closed");
            }
        }

        public override java.io.InputStream getInputStream()
        {
            lock (this)
            {
                open();
                if (input == null)
                {
                    input = new SocketInputStream(this);
                }
                return input;
            }
        }

        public override java.io.OutputStream getOutputStream()
        {
            lock (this)
            {
                open();
                if (output == null)
                {
                    output = new SocketOutputStream(this);
                }
                return output;
            }
        }

        public override int available()
        {
            try
            {
                return open().Available;
            }
            catch (System.Net.Sockets.SocketException e)
            {
                throw toJava(e);
            }
            catch (ObjectDisposedException)
            {
                throw new SocketException("Socket closed");
            }
        }

        public override void close()
        {
            lock (this)
            {
                closed = true;
                if (socket != null)
                {
                    socket.Close();
                }
            }
        }

        public override object getOption(int optID)
        {
            // SO_TIMEOUT lives only in this object, so it is read and set even on a closed socket,
            // where Java's impl throws Socket Closed.
            if (optID == SO_TIMEOUT)
            {
                return new java.lang.Integer(timeout);
            }
            try
            {
                // Before the first connect or bind there is no .NET socket yet, so the other
                // options throw Socket closed here, where Java's impl already accepts them after
                // create.
                System.Net.Sockets.Socket s = open();
                switch (optID)
                {
                    case TCP_NODELAY:
                        return new java.lang.Boolean(s.NoDelay);
                    case SO_REUSEADDR:
                        return new java.lang.Boolean((int)s.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress) != 0);
                    case SO_KEEPALIVE:
                        return new java.lang.Boolean((int)s.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) != 0);
                    case SO_LINGER:
                        // Java's impl gives Boolean.FALSE when linger is off; this stub gives
                        // Integer -1 instead.
                        return new java.lang.Integer(s.LingerState.Enabled ? s.LingerState.LingerTime : -1);
                    case SO_SNDBUF:
                        return new java.lang.Integer(s.SendBufferSize);
                    case SO_RCVBUF:
                        return new java.lang.Integer(s.ReceiveBufferSize);
                }
            }
            catch (System.Net.Sockets.SocketException e)
            {
                throw toJava(e);
            }
            // Java's impl also serves SO_OOBINLINE, SO_BINDADDR and IP_TOS; here they and every
            // other ID end in this exception, in setOption as well.
            throw new SocketException("Invalid option ID");
        }

        public override void setOption(int optID, object value)
        {
            if (optID == SO_TIMEOUT)
            {
                timeout = intValue(value);
                return;
            }
            try
            {
                System.Net.Sockets.Socket s = open();
                switch (optID)
                {
                    case TCP_NODELAY:
                        s.NoDelay = boolValue(value);
                        return;
                    case SO_REUSEADDR:
                        s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, boolValue(value));
                        return;
                    case SO_KEEPALIVE:
                        s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, boolValue(value));
                        return;
                    case SO_LINGER:
                        int linger = value is java.lang.Boolean ? -1 : intValue(value);
                        s.LingerState = new LingerOption(linger >= 0, linger < 0 ? 0 : linger);
                        return;
                    case SO_SNDBUF:
                        s.SendBufferSize = intValue(value);
                        return;
                    case SO_RCVBUF:
                        s.ReceiveBufferSize = intValue(value);
                        return;
                }
            }
            catch (System.Net.Sockets.SocketException e)
            {
                throw toJava(e);
            }
            throw new SocketException("Invalid option ID");
        }

        private static int intValue(object value)
        {
            return ((java.lang.Integer)value).intValue();
        }

        /// <summary>A Boolean, or an Integer where nonzero is true.</summary>
        private static bool boolValue(object value)
        {
            java.lang.Boolean b = value as java.lang.Boolean;
            return b != null ? b.booleanValue() : intValue(value) != 0;
        }

        internal static java.io.IOException toJava(System.Net.Sockets.SocketException e)
        {
            switch (e.SocketErrorCode)
            {
                case SocketError.ConnectionRefused:
                    return new ConnectException("Connection refused: connect");
                case SocketError.AddressAlreadyInUse:
                    return new BindException("Address already in use: JVM_Bind");
                case SocketError.AddressNotAvailable:
                    return new BindException("Cannot assign requested address: JVM_Bind");
                case SocketError.TimedOut:
                case SocketError.WouldBlock:
                    return new SocketTimeoutException("Read timed out");
                case SocketError.ConnectionReset:
                    return new SocketException("Connection reset");
                case SocketError.Interrupted:
                case SocketError.OperationAborted:
                case SocketError.NotSocket:
                    return new SocketException("Socket closed");
            }
            return new SocketException(e.Message);
        }

        private sealed class SocketInputStream : java.io.InputStream
        {
            private readonly PlainSocketImpl impl;
            private bool eof;

            internal SocketInputStream(PlainSocketImpl impl)
            {
                this.impl = impl;
            }

            public override int read()
            {
                sbyte[] b = new sbyte[1];
                int n = read(b, 0, 1);
                return n <= 0 ? -1 : b[0] & 0xff;
            }

            public override int read(sbyte[] b, int off, int len)
            {
                if (off < 0 || len < 0 || len > b.Length - off)
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                if (eof)
                {
                    return -1;
                }
                if (len == 0)
                {
                    return 0;
                }
                try
                {
                    System.Net.Sockets.Socket s = impl.open();
                    if (impl.timeout > 0
                        && !s.Poll((int)Math.Min(impl.timeout * 1000L, int.MaxValue), SelectMode.SelectRead))
                    {
                        throw new SocketTimeoutException("Read timed out");
                    }
                    int n = s.Receive((byte[])(object)b, off, len, SocketFlags.None);
                    if (n <= 0)
                    {
                        eof = true;
                        return -1;
                    }
                    return n;
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    throw impl.closed ? new SocketException("Socket closed") : toJava(e);
                }
                catch (ObjectDisposedException)
                {
                    throw new SocketException("Socket closed");
                }
            }

            public override int available()
            {
                return eof ? 0 : impl.available();
            }

            public override void close()
            {
                impl.close();
            }
        }

        private sealed class SocketOutputStream : java.io.OutputStream
        {
            private readonly PlainSocketImpl impl;

            internal SocketOutputStream(PlainSocketImpl impl)
            {
                this.impl = impl;
            }

            public override void write(int b)
            {
                write(new sbyte[] { (sbyte)b }, 0, 1);
            }

            public override void write(sbyte[] b, int off, int len)
            {
                if (off < 0 || len < 0 || len > b.Length - off)
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                try
                {
                    System.Net.Sockets.Socket s = impl.open();
                    while (len > 0)
                    {
                        int n = s.Send((byte[])(object)b, off, len, SocketFlags.None);
                        off += n;
                        len -= n;
                    }
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    if (impl.closed)
                    {
                        throw new SocketException("Socket closed");
                    }
                    throw e.SocketErrorCode == SocketError.ConnectionReset || e.SocketErrorCode == SocketError.Shutdown
                        ? new SocketException("Connection reset by peer: socket write error")
                        : toJava(e);
                }
                catch (ObjectDisposedException)
                {
                    throw new SocketException("Socket closed");
                }
            }

            public override void close()
            {
                impl.close();
            }
        }
    }
}
