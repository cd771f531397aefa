/*
 * Connects a TCP client over an IPv4 .NET socket and moves bytes between it and Java byte arrays
 * or ByteBuffers. status moves from DISCONNECTED to CONNECTING to CONNECTED, and close sets it
 * back to DISCONNECTED. Locks are always taken in the order readSync, writeSync, blockSync,
 * statusSync. Reads and writes get a raw address, either by pinning a managed array or from a
 * JsNativeBuffer, and pass it to socksend or sockrecv; those leave the Winsock code in lastError.
 * socket() creates one JsSocket on first use, and connect refreshes it.
 */
namespace talvetro.jsharp.nio {
	using System;
	using WS = System.Net.Sockets;
	using System.Runtime.InteropServices;

	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;

	using java.io;
	using java.lang;
	using System = global::System;
	using java.net;
	using java.nio;
	using java.nio.channels;
	using java.nio.channels.spi;

	[JavaInterfaces("1;talvetro/jsharp/nio/JsSelectable;")]
	public class JsSocketChannel : SocketChannel, JsSelectable {
		/// <summary>
		/// Either created in the first constructor or handed in already connected by the server
		/// channel's accept.
		/// </summary>
		private readonly System.Net.Sockets.Socket netSocket;
		private JsSocket jsSocket;

		private const int DISCONNECTED = 0;
		private const int CONNECTING = 1;
		private const int CONNECTED = 2;
		[JavaFlags(66)]
		private volatile int status = DISCONNECTED;

		private readonly object readSync;
		private readonly object writeSync;
		private readonly object blockSync;
		private readonly object statusSync;

		/// <summary>
		/// Set by connect and read by finishConnect. It is null after a blocking connect completes.
		/// </summary>
		private System.IAsyncResult connectAsyncResult;

		/// <summary>
		/// The Winsock error of this thread's last failed send or recv.
		/// </summary>
		[ThreadStatic]
		private static int lastError;

		/// <summary>
		/// send and recv go through the .NET socket, staging the bytes at the unmanaged address in
		/// an array; a failure returns -1 and leaves its Winsock code in lastError.
		/// </summary>
		[JavaFlags(266)]
		private static int socksend(WS.Socket socket, IntPtr buf, int len, int flags) {
			// A new array of len bytes is allocated on every call; for example, a 4096-byte write
			// copies 4096 bytes into a fresh array before sending.
			byte[] data = new byte[len];
			Marshal.Copy(buf, data, 0, len);
			WS.SocketError error;
			// This Send overload reports socket errors through error and does not throw for them,
			// so lastError is set even when the send succeeds.
			int sent = socket.Send(data, 0, len, (WS.SocketFlags)flags, out error);
			lastError = (int)error;
			// sent can be less than len, and the write loop handles a short send.
			return (error == WS.SocketError.Success) ? sent : -1;
		}

		[JavaFlags(266)]
		private static int sockrecv(WS.Socket socket, IntPtr buf, int len, int flags) {
			byte[] data = new byte[len];
			WS.SocketError error;
			// With Success, 0 received bytes means the peer has closed its side of the stream.
			int received = socket.Receive(data, 0, len, (WS.SocketFlags)flags, out error);
			lastError = (int)error;
			if (error != WS.SocketError.Success) {
				return -1;
			}
			// Only the bytes actually received are copied back into the caller's memory.
			Marshal.Copy(data, 0, buf, received);
			return received;
		}

		[JavaFlags(0)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public JsSocketChannel(JsSelectorProvider provider)
			: base(provider) {
			this.status = 0;
			readSync = new object();
			writeSync = new object();
			// blockSync is the object returned by blockingLock(), not a new lock.
			blockSync = blockingLock();
			statusSync = new object();

			netSocket = new System.Net.Sockets.Socket(WS.AddressFamily.InterNetwork, WS.SocketType.Stream, WS.ProtocolType.Tcp);
		}

		[JavaFlags(0)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public JsSocketChannel(JsSelectorProvider provider, System.Net.Sockets.Socket socket)
			: base(provider) {
			this.status = 0;
			readSync = new object();
			writeSync = new object();
			blockSync = blockingLock();
			statusSync = new object();

			this.netSocket = socket;
			// An accepted socket is already connected, so the channel starts as CONNECTED (2).
			this.status = 2;
		}

		public override Socket socket() {
			lock (statusSync) {
				if (jsSocket == null) {
					try {
						jsSocket = new JsSocket(this);
						// A JsSocket created after the connection is made gets the connect info at
						// once; one created earlier gets it from connect or finishConnect.
						if (this.status == CONNECTED) {
							jsSocket.setConnectInfo();
						}
					} catch (IOException ioe) {
						throw new IllegalStateException(ioe.ToString());
					}
				}

				return jsSocket;
			}
		}

		public override bool isConnected() {
			lock (statusSync) {
				return (this.status == CONNECTED) ? true : false;
			}
		}
		
		public override bool isConnectionPending() {
			lock (statusSync) {
				return (this.status == CONNECTING) ? true : false;
			}
		}

		[JavaFlags(0)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void assertOpenAndUnconnected() {
			lock (statusSync) {
				if (!isOpen()) {
					// The closed check comes first, so a closed channel reports
					// ClosedChannelException whatever its status.
					throw new ClosedChannelException();
				} else if (status == CONNECTED) {
					throw new AlreadyConnectedException();
				} else if (status == CONNECTING) {
					throw new ConnectionPendingException();
				}
			}
		}
		
		private IOException exception(System.Exception e) {
			if (e is WS.SocketException) {
				return WSAError.exception((WS.SocketException)e);
			} else {
				return new IOException(e.ToString());
			}
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		public override bool connect(SocketAddress remoteAddr) {
			// Holding all four locks stops reads, writes and the other locked channel methods from
			// running while status changes.
			lock (readSync) {
				lock (writeSync) {
					lock (blockSync) {
						lock (statusSync) {
							// The address is converted before the state checks, so a bad address
							// fails even on a closed or connected channel.
							System.Net.IPEndPoint remoteEP = JsSocketImpl.convert(remoteAddr);

							assertOpenAndUnconnected();
							// CONNECTING is set before the attempt. If the attempt fails, close()
							// runs, which leads to implCloseSelectableChannel setting
							// DISCONNECTED.
							this.status = CONNECTING;

							try {
								if (this.netSocket.Blocking) {
									connectAsyncResult = this.netSocket.BeginConnect(remoteEP, null, null);
									// In blocking mode, EndConnect waits for the BeginConnect it
									// follows, so this behaves as a synchronous connect.
									this.netSocket.EndConnect(connectAsyncResult);
									connectAsyncResult = null;

									this.status = CONNECTED;
									if (jsSocket != null) {
										jsSocket.setConnectInfo();
									}
								} else {
									// In non-blocking mode, status stays CONNECTING and the method
									// returns false; finishConnect completes the connection later.
									connectAsyncResult = this.netSocket.BeginConnect(remoteEP, null, null);
								}
							} catch (System.Exception e) {
								close();
								throw exception(e);
							}

							return (this.status == CONNECTED) ? true : false;
						}
					}
				}
			}
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public override bool finishConnect() {
			lock (readSync) {
				 lock (writeSync) {
				    lock (blockSync) {
					lock (statusSync) {
						if (!isOpen()) {
							throw new ClosedChannelException();
						} else if (this.status == CONNECTED) {
							return true;
						} else if (this.status == CONNECTING) {
							if (connectAsyncResult == null) {
								// CONNECTING with no async result means no connect call left a
								// result to finish.
								throw new IllegalStateException();
							}
							// A blocking socket calls EndConnect even if the connect is not
							// complete and waits for it. A non-blocking socket whose connect is
							// still running skips this, so the method returns false and status
							// stays CONNECTING.
							if (connectAsyncResult.IsCompleted || this.netSocket.Blocking) {
								try {
									this.netSocket.EndConnect(connectAsyncResult);
									this.status = CONNECTED;
									if (jsSocket != null) {
										jsSocket.setConnectInfo();
									}
								} catch (System.Exception e) {
									close();
									throw exception(e);
								}
							}
						} else {
							// Reached only from DISCONNECTED on an open channel, meaning connect
							// was never called.
							throw new NoConnectionPendingException();
						}

						return (this.status == CONNECTED) ? true : false;
					}
					}
				 }
			}
		}
		
		[JavaFlags(4)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public override void implCloseSelectableChannel() {
			netSocket.Close();
			// Resetting status makes isConnected and isConnectionPending return false after close.
			status = DISCONNECTED;
		}
		
		[JavaFlags(4)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public override void implConfigureBlocking(bool block) {
			if (!isOpen()) {
				throw new ClosedChannelException();
			}

			try {
				netSocket.Blocking = block;
			} catch (WS.SocketException e) {
				throw WSAError.exception(e);
			}
		}
		
		[JavaFlags(20)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public int write(IntPtr address, int length) {
			if (length == 0) {
				return 0;
			}

			int transferred = 0;

			while (true) {
				int thisTransferred;

				begin();
				thisTransferred = (int)socksend(netSocket, address, length, 0);

				if (thisTransferred < 0) {
					int error = lastError;
					if (error == WSAError.WSAEWOULDBLOCK.code) {
						// Would-block counts as zero bytes sent, not as an error.
						thisTransferred = 0;
					} else {
						throw WSAError.exception(error);
					}
				}

				// In blocking mode the loop repeats until everything is sent. For example, with
				// length 10, a send of 6 moves the address on by 6 and leaves 4, the next send of
				// 4 finishes, and 10 is returned.
				if (isBlocking()) {
					transferred += thisTransferred;
					length -= thisTransferred;
					if (length == 0) {
						end(true);
						return transferred;
					} else {
						end(false);
						address = new IntPtr(address.ToInt64() + thisTransferred);
					}
				} else {
					// In non-blocking mode only one send is made, and its count, possibly 0, is
					// returned. end(true) is passed only when the whole request was sent.
					end((thisTransferred == length) ? true : false);
					return thisTransferred;
				}
			}
		}

		[JavaFlags(20)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public int write(sbyte[] buf, int offset, int length) {
			lock (writeSync) {
				lock (blockSync) {
					if (!isOpen()) {
						throw new ClosedChannelException();
					} else if (!isConnected()) {
						throw new NotYetConnectedException();
					}

					// Pinning keeps the array's address fixed while the raw write uses it, and the
					// finally frees the pin even if the write throws.
					GCHandle b = GCHandle.Alloc(buf, GCHandleType.Pinned);
					try {
						return write(Marshal.UnsafeAddrOfPinnedArrayElement(buf, offset), length);
					} finally {
						b.Free();
					}
				}
			}
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		public override int write(ByteBuffer src) {
			lock (writeSync) {
				lock (blockSync) {
					if (!isOpen()) {
						throw new ClosedChannelException();
					} else if (!isConnected()) {
						throw new NotYetConnectedException();
					}

					if (src.remaining() == 0) {
						return 0;
					}

					int transferred = 0;
					if (src.isDirect()) {
						JsNativeBuffer jnb = (JsNativeBuffer)src;
						// A direct buffer must be a JsNativeBuffer. Its base address plus position
						// is where the unsent bytes start.
						transferred = write(new IntPtr(((IntPtr)jnb.address()).ToInt64() + src.position()), src.remaining());
					} else if (src.hasArray()) {
						GCHandle b = GCHandle.Alloc(src.array(), GCHandleType.Pinned);
						try {
							transferred = write(Marshal.UnsafeAddrOfPinnedArrayElement(src.array(), src.arrayOffset() + src.position()), src.remaining());
						} finally {
							b.Free();
						}
					} else {
						throw new UnsupportedOperationException();
					}

					// For example, position 3 with 7 bytes remaining and 5 bytes sent gives
					// position 8.
					src.position(src.position() + transferred);
					return transferred;
				}
			}
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		public override long write(ByteBuffer[] srcs, int offset, int length) {
			if ((offset < 0) || (length < 0) || (offset + length > srcs.Length)) {
				throw new IllegalArgumentException();
			}

			lock (writeSync) {
				lock (blockSync) {
					long transferred = 0;
					for (int i = 0; i < length; i++) {
						ByteBuffer buf = srcs[offset + i];
						// A null element is found only when the loop reaches it, so the buffers
						// before it may already have been written.
						if (buf == null) {
							throw new IllegalArgumentException();
						}

						if (buf.remaining() == 0) {
							continue;
						}

						int thisTransferred = write(buf);
						
						transferred += thisTransferred;

						// Data still remaining means it wasn't fully transferred
						if (buf.remaining() != 0) {
							break;
						}
					}

					return transferred;
				}
			}
		}

		[JavaFlags(20)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public int read(IntPtr address, int length) {
			if (length == 0) {
				return 0;
			}

			int transferred = 0;

			while (true) {
				int thisTransferred;

				begin();
				thisTransferred = sockrecv(netSocket, address, length, 0);

				if (thisTransferred < 0) {
					int error = lastError;
					// Would-block returns the bytes gathered so far (0 on the first pass). Any
					// other recv error returns -1, the same value as end of stream, and is not
					// thrown.
					thisTransferred = (error == WSAError.WSAEWOULDBLOCK.code) ? transferred : -1;
					end(false);
					return thisTransferred;
				}

				if (isBlocking()) {
					if (thisTransferred == 0) {
						end(false);
						return -1;
					}

					transferred += thisTransferred;
					length -= thisTransferred;
					// A zero result has already returned -1 above, so thisTransferred is positive
					// here and the first recv that gets data returns its count. For example, with
					// length 100 and 40 bytes received, 40 is returned.
					if (length == 0 || thisTransferred > 0) {
						end(true);
						return transferred;
					} else {
						end(false);
						address = new IntPtr(address.ToInt64() + thisTransferred);
					}
				} else {
					// In non-blocking mode a socket without data gives WSAEWOULDBLOCK above, so zero
					// bytes from recv is the end of stream here too.
					if (thisTransferred == 0) {
						end(false);
						return -1;
					}
					// end(true) is passed only when a single recv filled the whole request.
					end((thisTransferred == length) ? true : false);
					return thisTransferred;
				}
			}
		}
		
		[JavaFlags(20)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public int read(sbyte[] buf, int offset, int length) {
			lock (readSync) {
				lock (blockSync) {
					if (!isOpen()) {
						throw new ClosedChannelException();
					} else if (!isConnected()) {
						throw new NotYetConnectedException();
					}

					// Pinning works as in write(sbyte[]): the address stays fixed during the raw
					// read, and the pin is freed in finally.
					GCHandle b = GCHandle.Alloc(buf, GCHandleType.Pinned);
					try {
						return read(Marshal.UnsafeAddrOfPinnedArrayElement(buf, offset), length);
					} finally {
						b.Free();
					}
				}
			}
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		public override int read(ByteBuffer dst) {
			lock (readSync) {
				lock (blockSync) {
					if (!isOpen()) {
						throw new ClosedChannelException();
					} else if (!isConnected()) {
						throw new NotYetConnectedException();
					}

					if (dst.remaining() == 0) {
						return 0;
					}

					int transferred = 0;
						if (dst.isDirect()) {
							JsNativeBuffer jnb = (JsNativeBuffer)dst;
							transferred = read(new IntPtr(((IntPtr)jnb.address()).ToInt64() + dst.position()), dst.remaining());
						} else if (dst.hasArray()) {
							GCHandle b = GCHandle.Alloc(dst.array(), GCHandleType.Pinned);
							try {
								transferred = read(Marshal.UnsafeAddrOfPinnedArrayElement(dst.array(), dst.arrayOffset() + dst.position()), dst.remaining());
							} finally {
								b.Free();
							}
						} else {
							throw new UnsupportedOperationException();
						}

					// The position moves only on a positive count, so a -1 or 0 result leaves the
					// buffer as it was.
					if (transferred > 0) {
						dst.position(dst.position() + transferred);
					}

					return transferred;
				}
			}
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		public override long read(ByteBuffer[] dsts, int offset, int length) {
			if ((offset < 0) || (length < 0) || (offset + length > dsts.Length)) {
				throw new IllegalArgumentException();
			}

			lock (readSync) {
				lock (blockSync) {
					long transferred = 0;
					for (int i = 0; i < length; i++) {
						ByteBuffer buf = dsts[offset + i];
						if (buf == null) {
							throw new IllegalArgumentException();
						}

						if (buf.remaining() == 0) {
							continue;
						}

						int thisTransferred = read(buf);

						// Signals EOF
						if (thisTransferred < 0) {
							if (transferred == 0) {
								transferred = -1;
							}
							
							break;
						} else {
							transferred += thisTransferred;
						}
						
						// Data still remaining means it wasn't fully transferred
						if (buf.remaining() != 0) {
							break;
						}
					}

					return transferred;
				}
			}
		}

		public virtual bool areValidOps(int ops) {
			// A mask check as in the server channel. With OP_READ, OP_WRITE and OP_CONNECT valid
			// (1, 4 and 8), ops 5 is valid and ops 16 is not.
			bool valid = (((ops & (validOps() ^ -1)) == 0) ? 1 : 0) != 0;
			return valid;
		}

		public virtual int translateReadyOps(int ops) {
			int readyOps = 0;
			if ((ops & 1) != 0) {
				readyOps |= 1;
			}

			if ((ops & 4) != 0) {
				// Bit 4 means OP_CONNECT while a connect is pending and OP_WRITE otherwise. For
				// example, ops 5 while CONNECTING gives 1 | 8 = 9.
				readyOps |= (status != CONNECTING) ? SelectionKey.OP_WRITE : SelectionKey.OP_CONNECT;
			}

			return readyOps;
		}

		public virtual WS.Socket handle() {
			return this.netSocket;
		}
	}
}
