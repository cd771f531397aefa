using java.net;
using System.Net;
using talvetro.jsharp.util;

namespace talvetro.jsharp.nio
{
    public partial class JsSocketImpl
    {
        /// <summary>
        /// The .NET form of a Java address, from its raw bytes; a socket address whose host could
        /// not be resolved has none, and is refused.
        /// </summary>
        public static IPAddress convert(InetAddress address)
        {
            if (address == null)
            {
                throw new java.nio.channels.UnresolvedAddressException();
            }
            return new IPAddress(ByteArray.convert(address.getAddress()));
        }
    } // JsSocketImpl

} // talvetro.jsharp.nio
