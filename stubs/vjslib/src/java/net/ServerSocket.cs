// Stand-in for the J# runtime (vjslib): java.net.ServerSocket, a listening TCP socket over a System.Net.Sockets
// socket. The private fields `impl` and `address` (the bound address) keep the names that the program's src/java sets by reflection.
namespace java.net
{
    public class ServerSocket
    {
        private const int SO_TIMEOUT = 4102;

        private SocketImpl impl;
        private InetAddress address;

        public ServerSocket(int port) : this(port, 50, null)
        {
        }

        public ServerSocket(int port, int backlog) : this(port, backlog, null)
        {
        }

        /// <summary>Listens on port (0: any free port) at bindAddr (null: every local address).</summary>
        public ServerSocket(int port, int backlog, InetAddress bindAddr)
        {
            if (port < 0 || port > 0xFFFF)
            {
                throw new java.lang.IllegalArgumentException("Port value out of range: " + port);
            }
            PlainSocketImpl plain = new PlainSocketImpl();
            impl = plain;
            try
            {
                plain.create(true);
                plain.bind(bindAddr, port);
                plain.listen(backlog);
            }
            catch (java.io.IOException)
            {
                plain.close();
                throw;
            }
            address = plain.getInetAddress();
        }

        /// <summary>Waits for a connection (no longer than SO_TIMEOUT, when set) and gives its socket.</summary>
        public virtual Socket accept()
        {
            PlainSocketImpl client = new PlainSocketImpl();
            impl.accept(client);
            return Socket.accepted(client);
        }

        public virtual InetAddress getInetAddress()
        {
            return address;
        }

        public virtual int getLocalPort()
        {
            return impl.getLocalPort();
        }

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
            return "ServerSocket[addr=" + address + ",port=0,localport=" + getLocalPort() + "]";
        }

        public new virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
