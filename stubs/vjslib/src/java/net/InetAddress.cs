// Stand-in for the J# runtime (vjslib): java.net.InetAddress, an IP address and, once known, its host name, over
// System.Net (Dns, IPAddress).
namespace java.net
{
    using System;
    using System.Net;

    public sealed class InetAddress : java.io.Serializable
    {
        private string hostName;
        private readonly IPAddress address;

        internal InetAddress(string hostName, IPAddress address)
        {
            this.hostName = hostName;
            this.address = address;
        }

        internal IPAddress toIPAddress()
        {
            return address;
        }

        /// <summary>A literal address as it stands, a name through the DNS (IPv4 first); null or "" is the loopback.</summary>
        public static InetAddress getByName(string host)
        {
            if (host == null || host.Length == 0)
            {
                return new InetAddress("localhost", IPAddress.Loopback);
            }
            string literal = host;
            if (literal.StartsWith("[") && literal.EndsWith("]"))
            {
                literal = literal.Substring(1, literal.Length - 2);
            }
            IPAddress ip;
            if (IPAddress.TryParse(literal, out ip) && (literal.IndexOf(':') >= 0 || literal.Split('.').Length == 4))
            {
                return new InetAddress(null, ip);
            }
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(host);
                foreach (IPAddress a in addresses)
                {
                    if (a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        return new InetAddress(host, a);
                    }
                }
                if (addresses.Length > 0)
                {
                    return new InetAddress(host, addresses[0]);
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
            }
            catch (ArgumentException)
            {
            }
            throw new UnknownHostException(host);
        }

        /// <summary>This machine's name and address; the loopback when the name doesn't resolve.</summary>
        public static InetAddress getLocalHost()
        {
            string name = Dns.GetHostName();
            try
            {
                InetAddress a = getByName(name);
                return new InetAddress(name, a.address);
            }
            catch (UnknownHostException)
            {
                return new InetAddress(name, IPAddress.Loopback);
            }
        }

        /// <summary>The host name, looked up from the address when it isn't known (the address itself when that fails).</summary>
        public string getHostName()
        {
            if (hostName == null)
            {
                if (address.Equals(IPAddress.Any) || address.Equals(IPAddress.IPv6Any))
                {
                    hostName = address.ToString();
                }
                else
                {
                    try
                    {
                        hostName = Dns.GetHostEntry(address).HostName;
                    }
                    catch (Exception)
                    {
                        hostName = address.ToString();
                    }
                }
            }
            return hostName;
        }

        public string getHostAddress()
        {
            return address.ToString();
        }

        public sbyte[] getAddress()
        {
            byte[] bytes = address.GetAddressBytes();
            sbyte[] copy = new sbyte[bytes.Length];
            Buffer.BlockCopy(bytes, 0, copy, 0, bytes.Length);
            return copy;
        }

        public override bool Equals(object obj)
        {
            InetAddress other = obj as InetAddress;
            return other != null && address.Equals(other.address);
        }

        public override int GetHashCode()
        {
            return address.GetHashCode();
        }

        /// <summary>Java's form: "name/address", the name empty when it isn't known.</summary>
        public override string ToString()
        {
            return (hostName ?? "") + "/" + address;
        }
    }
}
