using System;
using System.Runtime.InteropServices;

namespace lornevia.data.dicom
{
    public partial class DcmSocket
    {
        // Methods
        public unsafe DcmSocket()
        {
            // The critical section is allocated and initialized before the native socket so
            // syncSeed is set even if socket construction throws; 24 bytes matches the 32-bit
            // CRITICAL_SECTION size.
            _RTL_CRITICAL_SECTION* section = (_RTL_CRITICAL_SECTION*)Module1.@new(24u);
            Module1.InitializeCriticalSection(section);
            syncSeed = section;
            JoeSocket* memory = (JoeSocket*)Module1.@new(4144u);
            JoeSocket* socket;
            bool constructed = false;
            try
            {
                // A failed allocation leaves peer null instead of constructing into a null block.
                socket = memory != null ? Module1.ConstructSocket(memory) : null;
                constructed = true;
            }
            finally
            {
                // Only when ConstructSocket throws is the raw block released here; on success the
                // constructed socket owns it and is kept in peer.
                if (!constructed)
                {
                    Module1.delete(memory);
                }
            }
            this.peer = socket;
        }

        public void addEvent(int @event)
        {
            // Events form a bit mask; adding an already set flag changes nothing.
            this.events = this.events | @event;
        }

        public static unsafe long CreateSSLHandle([MarshalAs(UnmanagedType.U1)] bool isClient, string chipers, string caCertFile, string caCertPath, string localCertPath, string secKeyPath, string secKeyPass, [MarshalAs(UnmanagedType.U1)] bool authenticatePeer)
        {
            // Each string is copied to unmanaged ANSI memory for the native call and freed right
            // after it.
            IntPtr chipersPtr = Marshal.StringToHGlobalAnsi(chipers);
            IntPtr caCertFilePtr = Marshal.StringToHGlobalAnsi(caCertFile);
            IntPtr caCertPathPtr = Marshal.StringToHGlobalAnsi(caCertPath);
            IntPtr localCertPathPtr = Marshal.StringToHGlobalAnsi(localCertPath);
            IntPtr secKeyPathPtr = Marshal.StringToHGlobalAnsi(secKeyPath);
            IntPtr secKeyPassPtr = Marshal.StringToHGlobalAnsi(secKeyPass);
            long result = Module1.CreateSslContext(isClient, (sbyte*)chipersPtr.ToPointer(), (sbyte*)caCertFilePtr.ToPointer(), (sbyte*)caCertPathPtr.ToPointer(), (sbyte*)localCertPathPtr.ToPointer(), (sbyte*)secKeyPathPtr.ToPointer(), (sbyte*)secKeyPassPtr.ToPointer(), authenticatePeer);
            Marshal.FreeHGlobal(chipersPtr);
            Marshal.FreeHGlobal(caCertFilePtr);
            Marshal.FreeHGlobal(caCertPathPtr);
            Marshal.FreeHGlobal(localCertPathPtr);
            Marshal.FreeHGlobal(secKeyPathPtr);
            Marshal.FreeHGlobal(secKeyPassPtr);
            return result;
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
        protected unsafe JoeSocket* peer;
        protected int events;
        protected unsafe void* syncSeed;

        /// <summary>
        /// Wraps an existing native socket, such as one taken from an accepted connection, without
        /// constructing a new one; it still gets its own critical section.
        /// </summary>
        protected unsafe DcmSocket(long peer)
        {
            _RTL_CRITICAL_SECTION* section = (_RTL_CRITICAL_SECTION*)Module1.@new(24u);
            Module1.InitializeCriticalSection(section);
            syncSeed = section;
            this.peer = (JoeSocket*)peer;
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
