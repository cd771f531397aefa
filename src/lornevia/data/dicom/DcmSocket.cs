using System;
using System.Runtime.InteropServices;

namespace lornevia.data.dicom
{
    public partial class DcmSocket
    {
        // Methods
        public DcmSocket()
        {
            // The lock is set up before the socket, so syncSeed is set even if the socket can not
            // be made.
            syncSeed = new object();
            this.peer = new JoeSocket();
        }

        public void addEvent(int @event)
        {
            // Events form a bit mask; adding an already set flag changes nothing.
            this.events = this.events | @event;
        }

        public static long CreateSSLHandle([MarshalAs(UnmanagedType.U1)] bool isClient, string chipers, string caCertFile, string caCertPath, string localCertPath, string secKeyPath, string secKeyPass, [MarshalAs(UnmanagedType.U1)] bool authenticatePeer)
        {
            // The context is the managed TLS set-up (TlsContext) that the sockets it is given to use.
            return new TlsContext(isClient, chipers, caCertFile, caCertPath, localCertPath, secKeyPath, secKeyPass, authenticatePeer).peer;
        }

        public void removeEvent(int @event)
        {
            // Clearing a flag that is not set changes nothing.
            this.events = this.events & ~@event;
        }

        public void setEvent(int @event)
        {
            // Replaces every flag with the given event, keeping EVT_CLOSE always set.
            this.events = EVT_CLOSE | @event;
        }

        public void ReleaseResources()
        {
            GC.SuppressFinalize(this);
            this.ReleaseNative();
        }

        // Fields
        protected JoeSocket peer;
        protected int events;
        protected object syncSeed;

        /// <summary>
        /// Wraps an existing native socket, such as one taken from an accepted connection, without
        /// constructing a new one; it still gets its own critical section.
        /// </summary>
        protected DcmSocket(long peer)
        {
            syncSeed = new object();
            this.peer = PeerTable.get<JoeSocket>(peer);
        }

        // Constants
        public static int EVT_ACCEPT = 8;
        public static int EVT_CLOSE = 32;
        public static int EVT_CONNECT = 16;
        public static int EVT_CONNECT_AUTH_FAIL = EVT_CONNECT | 2048;
        public static int EVT_CONNECT_FAIL = EVT_CONNECT | 256;
        public static int EVT_CONNECT_REFUSED = EVT_CONNECT | 1024;
        public static int EVT_CONNECT_TIMEOUT = EVT_CONNECT | 512;
        public static int EVT_READ = 1;
        /// <summary>
        /// EVT_TIMEOUT is zero, so it cannot be detected as a bit in a mask.
        /// </summary>
        public static int EVT_TIMEOUT = 0;
        public static int EVT_WRITE = 2;
    }
}
