using System;
using java.lang;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace java.net
{
	/// <summary> This class represents an IP socket address, made of an IP address
	/// and a port number.
	/// <p>
	/// It provides an immutable object used by sockets for binding, connecting, or
	/// as returned values.
	/// 
	/// </summary>
	public class InetSocketAddress:SocketAddress
	{
		
		/// <summary>
		/// A fixed serialization id. Changing it stops previously serialized instances from
		/// deserializing.
		/// </summary>
		private const long serialVersionUID = 5076001401234631237L;
		private static InetAddress ANY_IF;
		private System.String hostname;
		private InetAddress addr;
		private int port;
		
		/// <summary>
		/// ANY_IF is the wildcard address 0.0.0.0, given to a socket address made without one.
		/// </summary>
		static InetSocketAddress()
		{
			ANY_IF = InetAddress.getByName("0.0.0.0");
		}
		
		/// <summary> Creates a socket address where the IP address is the wildcard address
		/// and the port number a specified value.
		/// <P>
		/// A valid port value is between 0 and 65535.
		/// A port number of <code>zero</code> will let the system pick up an
		/// ephemeral port in a <code>bind</code> operation.
		/// <P>
		/// 
		/// </summary>
		/// <param name="port">The port number
		/// </param>
		/// <exception cref=""> java.lang.IllegalArgumentException if the port parameter is outside the specified
		/// range of valid port values.
		/// </exception>
		[JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		public InetSocketAddress(int port):this((InetAddress) null, port)
		{
		}
		
		/// <summary> Create a socket address from an IP address and a port number.
		/// <P>
		/// A valid port value is between 0 and 65535.
		/// A port number of <code>zero</code> will let the system pick up an
		/// ephemeral port in a <code>bind</code> operation.
		/// <P>
		/// A <code>null</code> address will assign the <code>wildcard</code> address.
		/// <P>
		/// 
		/// </summary>
		/// <param name="addr"> the IP address
		/// </param>
		/// <param name="port"> the port number.
		/// </param>
		/// <exception cref=""> java.lang.IllegalArgumentException if the port parameter is outside the specified
		/// range of valid port values.
		/// </exception>
		[JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		public InetSocketAddress(InetAddress addr, int port)
		{
			// Ports 0 through 65535 inclusive are accepted. Zero asks for an ephemeral port on
			// bind.
			if (port < 0 || port > 65535)
			{
				throw new java.lang.IllegalArgumentException("Bad port number: " + port);
			}
			if (addr == null)
			{
				addr = ANY_IF;
			}
			this.addr = addr;
			this.port = port;
			// The host name is read once here and never refreshed.
			this.hostname = addr.getHostName();
		}
		
		/// <summary> Creates a socket address from a hostname and a port number.
		/// <P>
		/// The hostname is resolved into an InetAddress; if that fails, the address is
		/// flagged as <I>unresolved</I> and keeps only the hostname.
		/// <P>
		/// A valid port value is between 0 and 65535.
		/// 
		/// </summary>
		/// <param name="hostname">the Host name
		/// </param>
		/// <param name="port">The port number
		/// </param>
		/// <exception cref=""> java.lang.IllegalArgumentException if the port parameter is outside the range
		/// of valid port values, or if the hostname parameter is <TT>null</TT>.
		/// </exception>
		[JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		public InetSocketAddress(System.String hostname, int port)
		{
			if (port < 0 || port > 65535)
			{
				throw new java.lang.IllegalArgumentException("Bad port number: " + port);
			}
			if (hostname == null)
			{
				throw new java.lang.IllegalArgumentException("hostname can't be null");
			}
			try
			{
				this.addr = InetAddress.getByName(hostname);
			}
			catch (java.net.UnknownHostException)
			{
				this.addr = null;
			}
			this.hostname = hostname;
			this.port = port;
		}
		
		/// <summary> Tests this instance for equality with another object. 
		/// <P>
		/// If the underlying address and the port number are equals then the objects
		/// are considered equal; for socket addresses without an address, the hostnames
		/// and port numbers are compared.
		/// <P>
		/// 
		/// </summary>
		/// <param name="obj">the object to compare to
		/// </param>
		/// <returns>as expected...
		/// </returns>
		[JavaFlags(17)]
		public sealed override bool Equals(System.Object obj)
		{
			InetSocketAddress inetobj;
			bool equal;
			if (obj is InetSocketAddress)
			{
				inetobj = (InetSocketAddress) obj;
				// If neither side has an address, host name and port decide. If this side has an
				// address, addr.Equals decides together with the port.
				if (addr == null && inetobj.addr != null)
				{
					equal = false;
				}
				else if (addr == null && inetobj.addr == null)
				{
					int same;
					if (!StringImpl.equals(hostname, inetobj.hostname) || inetobj.port != port)
					{
						same = 0;
					}
					else
					{
						same = 1;
					}
					equal = (same != 0);
				}
				else
				{
					int same;
					if (!addr.Equals(inetobj.addr) || inetobj.port != port)
					{
						same = 0;
					}
					else
					{
						same = 1;
					}
					equal = (same != 0);
				}
			}
			else
			{
				equal = false;
			}
			return equal;
		}
		
		/// <summary> Gets the <code>InetAddress</code>.
		/// 
		/// </summary>
		/// <returns> the InetAdress or null if it is unresolved.
		/// </returns>
		[JavaFlags(17)]
		public InetAddress getAddress()
		{
			return addr;
		}
		
		/// <summary> Gets the <code>hostname</code>.
		/// 
		/// </summary>
		/// <returns> the hostname string or <code>null</code> if the hostname is
		/// unknown. 
		/// </returns>
		[JavaFlags(17)]
		public System.String getHostName()
		{
			return hostname;
		}
		
		/// <summary> Gets the <code>port number</code>.
		/// 
		/// </summary>
		/// <returns> the port number.
		/// </returns>
		[JavaFlags(17)]
		public int getPort()
		{
			return port;
		}
		
		/// <summary> Returns a hashcode for this address.
		/// 
		/// </summary>
		/// <returns> a has code for the instance.
		/// </returns>
		[JavaFlags(17)]
		public sealed override int GetHashCode()
		{
			// Equal addresses with equal ports give equal hashes, which keeps this consistent with
			// Equals. Port 80 with an address hash of 1000 gives 1080.
			return port + addr.GetHashCode();
		}
		
		/// <summary> Checks whether the address has been resolved or not.
		/// 
		/// </summary>
		/// <returns> <code>true</code> if there is no address, otherwise
		/// <code>false</code>
		/// </returns>
		[JavaFlags(17)]
		public bool isUnresolved()
		{
			int unresolved;
			if (addr != null) unresolved = 0; else unresolved = 1;
			return (unresolved != 0);
		}
		
		/// <summary> Constructs a string representation of this instance. The string
		/// is constructed by calling the <code>toString</code> on it's
		/// <code>InetAddress</code> and concatenating the port number 
		/// (with a colon).
		/// 
		/// </summary>
		/// <returns> a string representation of this object.
		/// </returns>
		public override System.String ToString()
		{
			// Without an address the host name is used instead, for example "example:80".
			return (addr != null ?addr.ToString():hostname) + ":" + port;
		}
	}
}
