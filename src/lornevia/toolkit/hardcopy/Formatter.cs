/*
 * Gives each connection one shared Formatter, fetched through the connection's association under a
 * fixed key; the private InstanceFactory builds it when the association asks for one. The
 * formatter always uses the HC_FORMAT type with a fixed external handle. Decoding of replies and
 * events goes to Printer's static methods, so printer traffic arrives through this object.
 * Listener methods forward to the Proxy registration calls, keyed by monitor value, and the nested
 * Specific chains packed ints and strings into a Proxy.Specific before send.
 */
using lornevia;
namespace lornevia.toolkit.hardcopy
{
	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class Formatter : Single
	{
		/// <summary>
		/// Association key for the per-connection formatter. Every getInstance call passes this
		/// same key to the connection's association.
		/// </summary>
		private const string INSTANCE = "..oereserved.lornevia.toolkit.hardcopy.Formatter@instance";

		/// <summary>
		/// One factory object is shared by all connections. Association.get receives it together
		/// with the connection to use as its argument.
		/// </summary>
		private static readonly Association.Factory FACTORY = new InstanceFactory();

		[com.ms.vjsharp.cor.JavaFlags(8)]
		public static Formatter getInstance(HardcopyConnection connection)
		{
			// The connection is used twice: as the owner of the association and as the factory
			// argument, which InstanceFactory casts back to Connection.
			return (Formatter)connection.getAssociation().get(INSTANCE, Formatter.FACTORY, connection);
		}
		
		/// <summary>
		/// Unlike Frame, the handle here is the constant FORMAT_EXTERNAL_HANDLE, so every Formatter
		/// carries the same handle value.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public Formatter(Connection connection) : base(connection, Catalog.HC_FORMAT, Catalog.FORMAT_EXTERNAL_HANDLE)
		{
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override Proxy.Reply constructReply(int type, ReadBuffer message)
		{
			Proxy.Reply reply;
			// Passes this formatter as the source, so replies built by Printer point back to the
			// formatter that received them.
			reply = Printer.constructReply(this, type, message);
			return reply;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override Proxy.Event constructEvent(int type, ReadBuffer message)
		{
			// Events are built the same way as replies, by Printer with this formatter as the
			// source.
			return Printer.constructEvent(this, type, message);
		}
		
		/// <summary>
		/// Exposes addListener for printer listeners.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public virtual int addPrinterListener(Proxy.Listener listener, object token)
		{
			// The token is forwarded unchanged, and the int that addListener returns is passed
			// back to the caller.
			return this.addListener(listener, token);
		}
		
		/// <summary>
		/// Printer events come from this formatter, dispatched under their monitor type; a
		/// listener tells printers apart through Printer.Event.getPrinter.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public virtual void addEventListener(Printer printer, Printer.Monitor type, Proxy.Listener listener)
		{
			addEventListener(type.value, listener);
		}

		[com.ms.vjsharp.cor.JavaFlags(0)]
		public virtual void removeEventListener(Printer printer, Printer.Monitor type, Proxy.Listener listener)
		{
			// Removal is keyed by type.value, just as addEventListener is, so undoing a
			// registration needs the same monitor and listener.
			removeEventListener(type.value, listener);
		}

		/// <summary>
		/// Wraps a Proxy.Specific built for this formatter with a message type. Fields are written
		/// in the order the pack calls are made, and each pack returns this so calls chain up to
		/// send.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(48)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public sealed class Specific
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private Formatter owner;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public Proxy.Specific inner;
			
			public Specific(Formatter formatter, int type)
			{
				this.owner = formatter;
				if (formatter == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(formatter);
				}
				// The wrapped message is built from formatter.me() and the given type. All later
				// pack calls add to this one object.
				this.inner = new Proxy.Specific(formatter.me(), type);
			}
			
			public Formatter.Specific pack(int value)
			{
				this.inner.pack(value);
				return this;
			}
			
			public Formatter.Specific pack(string value)
			{
				this.inner.pack(value);
				return this;
			}
			
			public void send()
			{
				// Nothing is sent until send is called; the packed fields are only buffered before
				// that.
				this.inner.send();
			}
			
			#region VJ++ INSERTED METHODS
			/// <summary>
			/// Provides default implementation for Object.MemberwiseClone ().
			/// </summary>
			/// <returns>A copy of this object.</returns>
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			/// <summary>
			/// Maps to IL, calling Object.ToString ().
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
			#endregion
			
			// End of VJ++ INSERTED methods
		}
		
		/// <summary>
		/// Association.Factory used only through FACTORY.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Association+Factory;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class InstanceFactory : Association.Factory
		{
			public virtual object newInstance(string key, object arg)
			{
				// The key is not read. The arg must be a Connection, or the cast throws
				// InvalidCastException.
				return new Formatter((Connection)arg);
			}
			
			#region VJ++ INSERTED METHODS
			/// <summary>
			/// Provides default implementation for Object.MemberwiseClone ().
			/// </summary>
			/// <returns>A copy of this object.</returns>
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			/// <summary>
			/// Maps to IL, calling Object.ToString ().
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
			#endregion
			
			// End of VJ++ INSERTED methods
		}
	}
}
