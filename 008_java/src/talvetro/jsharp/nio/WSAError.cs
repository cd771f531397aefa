using System.Net.Sockets;
using com.ms.vjsharp.lang;
using java.net;
using java.util;
using java.io;

namespace talvetro.jsharp.nio
{
    /// <summary>
    /// Maps Winsock error codes to Java IOExceptions; each created instance adds itself to a shared
    /// list that seek searches.
    /// </summary>
    public sealed class WSAError
    {
        public readonly java.io.IOException ak;
        public readonly int code;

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

        private static List errors;

        private WSAError(int code, java.io.IOException e)
        {
            this.code = code;
            ak = e;
            // Every construction grows the list, including the ones made on demand for unknown
            // codes.
            errors.add(this);
        }

        /// <summary>
        /// A linear search of the list; it returns null when the code is unknown.
        /// </summary>
        private static WSAError seek(int code)
        {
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
            return ak.getMessage();
        }


        public static WSAError fromErrno(int code)
        {
            WSAError error = seek(code);
            if (error == null)
            {
                // Unknown codes are registered, so later lookups for the same code return this
                // same instance.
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
                error = new WSAError(e.ErrorCode,
                    new java.net.SocketException(e.Message));
            }
            return error;
        }

        public static java.io.IOException exception(System.Net.Sockets.SocketException e)
        {
            // Only the interrupt code reuses the shared preset exception; every other code gets a
            // new SocketException with the .NET message.
            if (e.ErrorCode == WSAError.WSAEINTR.code)
            {
                return WSAError.WSAEINTR.ak;
            }
            else
            {
                return new java.net.SocketException(e.Message);
            }
        }

        public static java.io.IOException exception(
            int code)
        {
            // Throws NullReferenceException when the code was never registered.
            return seek(code).ak;
        }

        /* throws CloneNotSupportedException */
        public object MemberwiseClone()
        {
            ObjectImpl.clone((object)this);
            object __dummyPhiVar0 = base.MemberwiseClone();
            return __dummyPhiVar0;
        }

    } // WSAError

} // talvetro.jsharp.nio
