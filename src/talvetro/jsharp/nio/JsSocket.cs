/*
 * Presents a JsSocketChannel through the java.net.Socket API. The private constructor passes a
 * channel-backed JsSocketImpl to the base class, keeps it in its own field, and also uses
 * reflection to write it into the base class's private impl field. setConnectInfo copies the local
 * address into the base field once the channel is connected. Buffer options, half-close and remote
 * address are all forwarded to that impl.
 */
namespace talvetro.jsharp.nio {
	using System.Reflection;

	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;

	using java.io;
	using java.lang;
	using java.net;
	using java.nio.channels;

	public class JsSocket : Socket {
		private static readonly FieldInfo _implField;
		private static readonly FieldInfo _localAddrField;

		/// <summary>
		/// The base class's own fields, found by name: its impl and its local address.
		/// </summary>
		static JsSocket() {
			_implField = typeof(Socket).GetField("impl", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			_localAddrField = typeof(Socket).GetField("localAddr", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}

		private JsSocketImpl impl;

		[JavaThrownExceptions("1;java/net/SocketException;")]
		private JsSocket(JsSocketImpl impl)
			: base(impl) {
			this.impl = impl;
			 // Base members that read the private field directly then see the same impl object
			 // that this class calls.
			 _implField.SetValue(this, impl);
		}

		[JavaFlags(0)]
		[JavaThrownExceptions("1;java/net/SocketException;")]
		public JsSocket(JsSocketChannel channel)
			: this(new JsSocketImpl(channel)) {
		}

		[JavaFlags(0)]
		public virtual void setConnectInfo() {
			// The channel calls this from socket() when it is already connected, and from connect
			// and finishConnect once they complete.
			impl.setConnectInfo();
			 _localAddrField.SetValue(this, impl.getLocalAddress());
		}

		[JavaThrownExceptions("1;java/net/SocketException;")]
		public virtual SocketChannel getChannel() {
			SocketChannel channel = ((SocketChannel)impl.getChannel());
			return channel;
		}

		[JavaThrownExceptions("1;java/net/SocketException;")]
		public virtual int getSendBufferSize() {
			// The option value is cast to Integer, so getOption must return an Integer for
			// SO_SNDBUF.
			int size = ((Integer)impl.getOption(JsSocketImpl.SO_SNDBUF)).intValue();
			return size;
		}

		[JavaThrownExceptions("1;java/net/SocketException;")]
		public virtual void setSendBufferSize(int size) {
			impl.setOption(JsSocketImpl.SO_SNDBUF, new Integer(size));
		}

		[JavaThrownExceptions("1;java/net/SocketException;")]
		public virtual int getReceiveBufferSize() {
			// Same unboxing as getSendBufferSize, but for SO_RCVBUF.
			int size = ((Integer)impl.getOption(JsSocketImpl.SO_RCVBUF)).intValue();
			return size;
		}

		[JavaThrownExceptions("1;java/net/SocketException;")]
		public virtual void setReceiveBufferSize(int size) {
			impl.setOption(JsSocketImpl.SO_RCVBUF, new Integer(size));
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void shutdownInput() {
			impl.shutdownInput();
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void shutdownOutput() {
			impl.shutdownOutput();
		}

		public virtual InetAddress getRemoteAddress() {
			InetAddress address = impl.getRemoteAddress();
			return address;
		}

		public virtual int getRemotePort() {
			int port = impl.getRemotePort();
			return port;
		}

		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override object MemberwiseClone() {
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
	}
}
