using System;
using java.lang;
using java.io;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace java.net
{
	/// <summary> This class represents a Socket Address with no protocol attachment.
	/// As an abstract class, it is meant to be subclassed with a specific,
	/// protocol dependant, implementation.
	/// <p>
	/// It provides an immutable object used by sockets for binding, connecting, or
	/// as returned values.
	/// 
	/// </summary>
	/// <since> 1.4
	/// </since>
	/// <seealso cref=""> Socket#bind
	/// </seealso>
	/// <seealso cref=""> Socket#connect
	/// </seealso>
	/// <seealso cref=""> AbstractSelectableChannel#connect
	/// </seealso>
	/// <seealso cref=""> DatagramSocket#bind 
	/// </seealso>
	/// <seealso cref=""> DatagramSocket#connect
	/// </seealso>
	
	[JavaInterfaces("1;java/io/Serializable;")]
	public abstract class SocketAddress:Serializable
	{
		/// <summary>
		/// A fixed serialization id. Changing it stops previously serialized subclasses from
		/// deserializing.
		/// </summary>
		[JavaFlags(24)]
		public const long serialVersionUID = 5215720748342549866L;
		
		/// <summary>
		/// Subclass constructors such as InetSocketAddress's chain implicitly to this parameterless
		/// constructor.
		/// </summary>
		public SocketAddress(){}
		
		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone()
		{
            ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override System.String ToString()
		{
            // Uses the Java-style object string rather than the .NET type name.
            return ObjectImpl.jloToString(this);
		}
	}
}
