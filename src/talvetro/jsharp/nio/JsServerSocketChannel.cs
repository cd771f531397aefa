/*
 * Listens for TCP connections on an IPv4 .NET socket and hands each accepted connection out as a
 * JsSocketChannel. bind binds and listens, and accept wraps the socket it gets from Accept.
 * socket() creates one JsServerSocket on first use and copies the bind info into it; if the socket
 * already exists, bind refreshes it. The methods that take both locks take blockSync first and
 * statusSync second, and bound is set only after a bind succeeds.
 */
namespace talvetro.jsharp.nio {
	using System;
	using System.Net.Sockets;

	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;

	using java.io;
	using java.lang;
	using System = global::System;
	using java.net;
	using java.nio.channels;
	using java.nio.channels.spi;

	[JavaInterfaces("1;talvetro/jsharp/nio/JsSelectable;")]
	public class JsServerSocketChannel : ServerSocketChannel, JsSelectable {
		private readonly System.Net.Sockets.Socket netSocket;
		[JavaFlags(66)]
		private volatile bool bound = false;
		private readonly object blockSync;
		private readonly object statusSync;

		private JsServerSocket jsSocket;

		[JavaFlags(0)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public JsServerSocketChannel(JsSelectorProvider provider)
			: base(provider) {
			this.bound = false;
			blockSync = blockingLock();
			statusSync = new object();

			netSocket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		}

		public override ServerSocket socket() {
			lock (statusSync) {
				if (jsSocket == null) {
					try {
						jsSocket = new JsServerSocket(this);
						if (bound) {
							jsSocket.setBindInfo();
						}
					} catch (IOException ioe) {
						// socket() does not declare IOException, so a failure while building the
						// facade is rethrown unchecked.
						throw new IllegalStateException(ioe.ToString());
					}
				}

				return jsSocket;
			}
		}

		public virtual bool isBound() {
			lock (statusSync) {
				return bound;
			}
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void bind(SocketAddress address, int backlog) {
			lock (blockSync) {
				lock (statusSync) {
					if (!isOpen()) {
						throw new ClosedChannelException();
					} else if (isBound()) {
						// isBound takes statusSync again while it is already held; Monitor locks
						// are reentrant, so this does not block.
						throw new IllegalStateException("channel is already bound");
					}

					// The closed and already-bound checks sit outside this try, so they are thrown
					// as they are and are not wrapped as IOException.
					try {
						netSocket.Bind(JsSocketImpl.convert(address));
						// For example, bind(address, 0) or a negative backlog listens with a
						// backlog of 50.
						netSocket.Listen(backlog < 1 ? 50 : backlog);

						if (jsSocket != null) {
							jsSocket.setBindInfo();
						}

						// Set only after Bind, Listen and setBindInfo all succeed, so a failed
						// bind leaves the channel unbound.
						this.bound = true;
					} catch (System.Exception e) {
						throw new IOException(e.ToString());
					}
				}
			}
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public override SocketChannel accept() {
			lock (blockSync) {
				lock (statusSync) {
					if (!isOpen()) {
						throw new ClosedChannelException();
					} else if (!isBound()) {
						throw new NotYetBoundException();
					}
				}

					// statusSync is released before Accept while blockSync stays held, so a
					// blocking accept does not hold up isBound or socket().
					try {

						return new JsSocketChannel((JsSelectorProvider)provider(), this.netSocket.Accept());
					} catch (System.Exception e) {
						if (e is System.Net.Sockets.SocketException) {
							WSAError se = WSAError.fromException((System.Net.Sockets.SocketException)e);
							// A non-blocking accept with no pending connection returns null. Any
							// other socket error is thrown as the IOException that WSAError maps
							// it to.
							if (!this.netSocket.Blocking && se == WSAError.WSAEWOULDBLOCK) {
								return null;
							}

							throw se.ioe;
						}

						throw new IOException(e.ToString());
					}
			}
		}
		
		[JavaFlags(4)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public override void implCloseSelectableChannel() {
			netSocket.Close();
			this.bound = false;
		}
		
		[JavaFlags(4)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public override void implConfigureBlocking(bool block) {
			if (!isOpen()) {
				throw new ClosedChannelException();
			}
			netSocket.Blocking = block;
		}

		public virtual bool areValidOps(int ops) {
			// validOps() ^ -1 is the bitwise complement, so ops is valid only when it has no bit
			// outside validOps(). For example, with validOps() = 16 (OP_ACCEPT), ops 16 is valid
			// and ops 17 is not.
			bool valid = (((ops & (validOps() ^ -1)) == 0) ? 1 : 0) != 0;
			return valid;
		}

		public virtual int translateReadyOps(int ops) {
			// Only bit 1 of ops counts, and it becomes OP_ACCEPT. For example, ops 5 gives
			// OP_ACCEPT and ops 4 gives 0.
			int readyOps = (((ops & 1) == 0) ? 0 : SelectionKey.OP_ACCEPT);
			return readyOps;
		}

		public virtual System.Net.Sockets.Socket handle() {
			return this.netSocket;
		}

		
	}
}
