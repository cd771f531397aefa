// Stand-in for the J# runtime (vjslib): java.net.Socket, a TCP client socket. The work is done by its SocketImpl
// (a System.Net.Sockets socket unless a subclass hands its own); the private fields `impl` and `localAddr` keep the
// names that the program's src/java sets by reflection.
namespace java.net
{
    public class Socket
    {
        private const int TCP_NODELAY = 1;
        private const int SO_TIMEOUT = 4102;

        private SocketImpl impl;
        private InetAddress localAddr;

        protected Socket(SocketImpl impl)
        {
            this.impl = impl;
        }

        public Socket(string host, int port) : this(InetAddress.getByName(host), port)
        {
        }

        public Socket(InetAddress address, int port)
        {
            PlainSocketImpl plain = new PlainSocketImpl();
            impl = plain;
            try
            {
                plain.create(true);
                plain.connect(address, port);
            }
            catch (java.io.IOException)
            {
                plain.close();
                throw;
            }
            localAddr = plain.getLocalAddress();
        }

        /// <summary>A socket that ServerSocket.accept has connected.</summary>
        internal static Socket accepted(PlainSocketImpl impl)
        {
            Socket s = new Socket(impl);
            s.localAddr = impl.getLocalAddress();
            return s;
        }

        public virtual InetAddress getInetAddress()
        {
            return impl.getInetAddress();
        }

        public virtual InetAddress getLocalAddress()
        {
            return localAddr;
        }

        public virtual int getPort()
        {
            return impl.getPort();
        }

        public virtual int getLocalPort()
        {
            return impl.getLocalPort();
        }

        public virtual java.io.InputStream getInputStream()
        {
            return impl.getInputStream();
        }

        public virtual java.io.OutputStream getOutputStream()
        {
            return impl.getOutputStream();
        }

        /// <summary>Set as an Integer (nonzero is on), the form both this runtime's impls read.</summary>
        public virtual void setTcpNoDelay(bool on)
        {
            impl.setOption(TCP_NODELAY, new java.lang.Integer(on ? 1 : 0));
        }

        public virtual bool getTcpNoDelay()
        {
            object value = impl.getOption(TCP_NODELAY);
            java.lang.Boolean b = value as java.lang.Boolean;
            return b != null ? b.booleanValue() : ((java.lang.Integer)value).intValue() != 0;
        }

        /// <summary>How long a read waits in milliseconds before a SocketTimeoutException; 0 waits for ever.</summary>
        public virtual void setSoTimeout(int timeout)
        {
            if (timeout < 0)
            {
                throw new java.lang.IllegalArgumentException("timeout can't be negative");
            }
            impl.setOption(SO_TIMEOUT, new java.lang.Integer(timeout));
        }

        public virtual int getSoTimeout()
        {
            return ((java.lang.Integer)impl.getOption(SO_TIMEOUT)).intValue();
        }

        public virtual void close()
        {
            impl.close();
        }

        public override string ToString()
        {
            return "Socket[addr=" + getInetAddress() + ",port=" + getPort() + ",localport=" + getLocalPort() + "]";
        }

        public new virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
