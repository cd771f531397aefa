// Stand-in for the J# runtime (vjslib): java.net.SocketImpl, the implementation behind Socket and ServerSocket. The
// option keys are Java's SocketOptions values (TCP_NODELAY 1, SO_REUSEADDR 4, SO_KEEPALIVE 8, SO_LINGER 128,
// SO_SNDBUF 4097, SO_RCVBUF 4098, SO_TIMEOUT 4102), the values java.lang.Integer or java.lang.Boolean.
namespace java.net
{
    public abstract class SocketImpl
    {
        protected java.io.FileDescriptor fd;
        protected InetAddress address;
        protected int port;
        protected int localport;

        /// <summary>
        /// Java declares these abstract methods protected, not public, and its SocketImpl also has
        /// sendUrgentData, shutdownInput, shutdownOutput and setPerformancePreferences, which this
        /// stub lacks.
        /// </summary>
        public abstract void create(bool stream);

        public abstract void connect(string host, int port);

        public abstract void connect(InetAddress address, int port);

        public abstract void bind(InetAddress host, int port);

        public abstract void listen(int backlog);

        public abstract void accept(SocketImpl s);

        public abstract java.io.InputStream getInputStream();

        public abstract java.io.OutputStream getOutputStream();

        public abstract int available();

        public abstract void close();

        public abstract object getOption(int optID);

        public abstract void setOption(int optID, object value);

        public virtual java.io.FileDescriptor getFileDescriptor()
        {
            return fd;
        }

        public virtual InetAddress getInetAddress()
        {
            return address;
        }

        public virtual int getPort()
        {
            return port;
        }

        public virtual int getLocalPort()
        {
            return localport;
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
