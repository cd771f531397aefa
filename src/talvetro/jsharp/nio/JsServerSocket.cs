/*
 * Presents a JsServerSocketChannel through the java.net.ServerSocket API. The base constructor
 * runs with port 0, backlog 0 and the local host, and that base state is closed. The constructor
 * then uses reflection to write the channel-backed JsSocketImpl and a null address into the base
 * class's private fields, so base members that read those fields see this impl. Binding and
 * accepting go to the channel, and setBindInfo copies the bound address back.
 */
namespace talvetro.jsharp.nio {
	using System.Reflection;

	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;

	using java.io;
	using java.lang;
	using java.net;
	using java.nio.channels;

	public class JsServerSocket : ServerSocket {
		private static readonly FieldInfo _implField;
		private static readonly FieldInfo _addressField;

		/// <summary>
		/// The base class's own fields, found by name: its impl and its local address.
		/// </summary>
		static JsServerSocket() {
			// GetField returns null when the base type has no field of that name, and the SetValue
			// calls in the constructor need both lookups to succeed.
			_implField = typeof(ServerSocket).GetField("impl", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			_addressField = typeof(ServerSocket).GetField("address", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}

		private JsSocketImpl impl;

		[JavaFlags(0)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public JsServerSocket(JsServerSocketChannel channel)
			: base(0, 0, InetAddress.getLocalHost()) {
			close();
			this.impl = new JsSocketImpl(channel);
			 _implField.SetValue(this, impl);
			 // The address stays null until setBindInfo runs, which the channel does once it is
			 // bound.
			 _addressField.SetValue(this, null);
		}

		[JavaFlags(0)]
		public virtual void setBindInfo() {
			impl.setBindInfo();
			 // The impl's bind info is refreshed first, so the address copied into the base field
			 // is the one the impl now reports.
			 _addressField.SetValue(this, impl.getLocalAddress());
		}

		public virtual ServerSocketChannel getChannel() {
			ServerSocketChannel channel = ((ServerSocketChannel)impl.getChannel());
			return channel;
		}

		/// <summary>
		/// A backlog of 0 is passed on, and the channel's bind turns any backlog below 1 into 50.
		/// </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void bind(SocketAddress address) {
			((JsServerSocketChannel)getChannel()).bind(address, 0);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void bind(SocketAddress address, int backlog) {
			((JsServerSocketChannel)getChannel()).bind(address, backlog);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public override Socket accept() {
			// In non-blocking mode the channel returns null when no connection is waiting, and
			// that null is returned instead of a Socket.
			JsSocketChannel channel = ((JsSocketChannel)getChannel().accept());
			Socket socket = (channel == null) ? null : channel.socket();
			return socket;
		}

		[JavaThrownExceptions("1;java/net/SocketException;")]
		public virtual int getReceiveBufferSize() {
			int size = ((Integer)impl.getOption(JsSocketImpl.SO_RCVBUF)).intValue();
			return size;
		}

		[JavaThrownExceptions("1;java/net/SocketException;")]
		public virtual void setReceiveBufferSize(int size) {
			impl.setOption(JsSocketImpl.SO_RCVBUF, new Integer(size));
		}

		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override object MemberwiseClone() {
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		
	}
}
