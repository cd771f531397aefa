/*
 * Translates Winsock error codes, such as System.Net.Sockets.SocketException.ErrorCode carries,
 * into Java IOExceptions. Each instance pairs a code with a ready-made exception and adds itself
 * to a shared list when constructed, and seek scans that list in insertion order. fromErrno and
 * fromException register a new entry for a code not yet listed, so later lookups of that code
 * return the same object. exception(SocketException) never registers anything and builds a new
 * SocketException for every code except WSAEINTR.
 */
using System.Net.Sockets;
using com.ms.vjsharp.lang;
using java.net;
using java.util;
using java.io;

namespace talvetro.jsharp.nio
{
    public sealed class WSAError
    {
        /// <summary>
        /// The exception object handed out for this code. It is created once, and the same instance
        /// is returned on every lookup instead of a fresh one per error.
        /// </summary>
        public readonly java.io.IOException ioe;
        public readonly int code;

        /// <summary>
        /// Preset entries, each assigned once in the static constructor.
        /// </summary>
        public static WSAError WSANOTINITIALISED;
        public static WSAError WSAENETDOWN;
        public static WSAError WSAEACCES;
        public static WSAError WSAEINTR;
        public static WSAError WSAEINPROGRESS;
        public static WSAError WSAEFAULT;
        public static WSAError WSAENOTSOCK;
        public static WSAError WSAENOPROTOOPT;
        public static WSAError WSAENETRESET;
        public static WSAError WSAENOBUFS;
        public static WSAError WSAENOTCONN;
        public static WSAError WSAEOPNOTSUPP;
        public static WSAError WSAESHUTDOWN;
        public static WSAError WSAEWOULDBLOCK;
        public static WSAError WSAEMSGSIZE;
        public static WSAError WSAEHOSTUNREACH;
        public static WSAError WSAEINVAL;
        public static WSAError WSAECONNABORTED;
        public static WSAError WSAECONNRESET;
        public static WSAError WSAETIMEDOUT;

        /// <summary>
        /// Registry of every WSAError constructed: the presets first, then codes added by fromErrno
        /// and fromException.
        /// </summary>
        private static List errors;

        /// <summary>
        /// The Winsock codes the channels test for, each with its preset exception; an interrupted
        /// call is an InterruptedIOException, every other one a SocketException.
        /// </summary>
        static WSAError()
        {
            // The list must exist before the first preset is built, because each constructor call
            // adds itself to it.
            errors = new ArrayList();
            WSANOTINITIALISED = new WSAError(10093, new java.net.SocketException("Successful WSAStartup not yet performed"));
            WSAENETDOWN = new WSAError(10050, new java.net.SocketException("Network is down"));
            WSAEACCES = new WSAError(10013, new java.net.SocketException("Permission denied"));
            WSAEINTR = new WSAError(10004, new java.io.InterruptedIOException("Interrupted function call"));
            WSAEINPROGRESS = new WSAError(10036, new java.net.SocketException("Operation now in progress"));
            WSAEFAULT = new WSAError(10014, new java.net.SocketException("Bad address"));
            WSAENOTSOCK = new WSAError(10038, new java.net.SocketException("Socket operation on nonsocket"));
            WSAENOPROTOOPT = new WSAError(10042, new java.net.SocketException("Bad protocol option"));
            WSAENETRESET = new WSAError(10052, new java.net.SocketException("Network dropped connection on reset"));
            WSAENOBUFS = new WSAError(10055, new java.net.SocketException("No buffer space available"));
            WSAENOTCONN = new WSAError(10057, new java.net.SocketException("Socket is not connected"));
            WSAEOPNOTSUPP = new WSAError(10045, new java.net.SocketException("Operation not supported"));
            WSAESHUTDOWN = new WSAError(10058, new java.net.SocketException("Cannot send after socket shutdown"));
            WSAEWOULDBLOCK = new WSAError(10035, new java.net.SocketException("Resource temporarily unavailable"));
            WSAEMSGSIZE = new WSAError(10040, new java.net.SocketException("Message too long"));
            WSAEHOSTUNREACH = new WSAError(10065, new java.net.SocketException("No route to host"));
            WSAEINVAL = new WSAError(10022, new java.net.SocketException("Invalid argument"));
            WSAECONNABORTED = new WSAError(10053, new java.net.SocketException("Software caused connection abort"));
            WSAECONNRESET = new WSAError(10054, new java.net.SocketException("Connection reset by peer"));
            WSAETIMEDOUT = new WSAError(10060, new java.net.SocketException("Connection timed out"));
        }

        /// <summary>
        /// Construction and registration are a single step, so every instance can be found by seek.
        /// </summary>
        private WSAError(int code, java.io.IOException e)
        {
            this.code = code;
            ioe = e;
            errors.add(this);
        }

        private static WSAError seek(int code)
        {
            // Linear scan that returns the first entry with the given code, or null; its cost
            // grows with each newly registered code.
            int i = 0;
            int c = errors.size();
            while (i < c)
            {
                WSAError error = (WSAError)errors.get(i);
                if (error.code == code)
                {
                    return error;
                }
                ++i;
            }
            return null;
        }

        public override string ToString()
        {
            return ioe.getMessage();
        }


        public static WSAError fromErrno(int code)
        {
            WSAError error = seek(code);
            if (error == null)
            {
                // An unlisted code gets a generic message, e.g. 12345 gives "errno: 12345".
                error = new WSAError(code, new java.net.SocketException(
                    ("errno: " + code)));
            }
            return error;
        }

        public static WSAError fromException(System.Net.Sockets.SocketException e)
        {
            WSAError error = seek(e.ErrorCode);
            if (error == null)
            {
                // Unlike fromErrno, an unlisted code keeps the .NET exception's own message.
                error = new WSAError(e.ErrorCode,
                    new java.net.SocketException(e.Message));
            }
            return error;
        }

        public static java.io.IOException exception(System.Net.Sockets.SocketException e)
        {
            // Only WSAEINTR reuses its preset, the shared InterruptedIOException. Every other
            // code, including other preset codes, gets a new SocketException with the .NET message
            // instead of the preset text.
            if (e.ErrorCode == WSAError.WSAEINTR.code)
            {
                return WSAError.WSAEINTR.ioe;
            }
            else
            {
                return new java.net.SocketException(e.Message);
            }
        }

        public static java.io.IOException exception(
            int code)
        {
            // A code that was never registered is registered here, as fromErrno does.
            return fromErrno(code).ioe;
        }

        /* throws CloneNotSupportedException */
        public object MemberwiseClone()
        {
            // ObjectImpl.clone runs before the shallow copy, which shares ioe with the original.
            ObjectImpl.clone((object)this);
            return base.MemberwiseClone();
        }

    } // WSAError

} // talvetro.jsharp.nio
