/*
 * Serves HTTP over non-blocking channels driven by a ChannelMaster. open binds the server socket
 * and has the master register the Acceptor, which turns each accepted connection into a Peer held
 * in the anchor set until it closes. A Peer parses inbound bytes and posts each complete request
 * to the Postmaster as a RequestImpl, whose run calls the subclass's process. Responses are queued
 * as buffers on the peer's outbound list and handed to the channel one at a time. After the last
 * queued buffer a close task is scheduled, which the next request cancels.
 */
namespace lornevia.net.util.codecs
{
	using lornevia.core;
	using java.util;
	using java.nio.channels;
	using lornevia.toolkit;
	using java.net;
	using lornevia.util;
	using lornevia.net.util;
	using java.nio;
	public abstract class HttpServlet
	{
		/// <summary>
		/// Keeps every live Peer referenced. Acceptor adds to it and closed removes from it, both
		/// under a lock on this set.
		/// </summary>
		private readonly HashSet anchor;
		private ServerSocketChannel serverChannel;
		[com.ms.vjsharp.cor.JavaFlags(66)]
		private volatile bool closing;
		private ChannelMaster master;
		private Postmaster postmaster()
		{
			return (Postmaster)ContextBroker.bindToObject("#Postmaster");
		}
		private Logger logger()
		{
			return Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(this));
		}
		private void noop()
		{
		}
		/// <summary>
		/// A null master is rejected. The keep-alive preference is in seconds, clamped to 1..60 and
		/// stored as milliseconds: 5 becomes 5000, 0 becomes 1000, 90 becomes 60000.
		/// </summary>
		public HttpServlet(ChannelMaster master)
		{
			acceptor = new HttpServlet.Acceptor(this);
			if (master == null)
			{
				throw new java.lang.IllegalArgumentException();
			}
			this.master = master;
			anchor = new HashSet();
			keepAlive = Preference.getInt(com.ms.vjsharp.lang.ObjectImpl.getClass(this), keepAliveKey, 5);
			if (keepAlive < 1)
			{
				keepAlive = 1;
			}
			else if (keepAlive > 60)
			{
				keepAlive = 60;
			}
			keepAlive *= 1000;
		}
		public virtual ChannelMaster channelmaster()
		{
			return master;
		}
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void open(InetSocketAddress tcpadr)
		{
			serverChannel = ServerSocketChannel.open();
			serverChannel.configureBlocking(false);
			Platform.Nio.Channels.bind(serverChannel, tcpadr);
			// Registration is handed to the master as a task rather than done here.
			master.execute(new HttpServlet.AcceptorRegistration(this));
		}
		/// <summary>
		/// serverChannel is set only by open, so open must be called before this.
		/// </summary>
		public virtual InetSocketAddress address()
		{
			return (InetSocketAddress)Platform.Nio.Channels.getLocalSocketAddress(serverChannel);
		}
		/// <summary>
		/// One client connection, acting as the relay for its channel: it parses requests from the
		/// inbound buffer and feeds queued responses back.
		/// </summary>
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/net/util/ChannelMaster+Relay;")]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		[com.ms.vjsharp.cor.InnerAttribute]
		private class Peer : HttpReader.Parser, ChannelMaster.Relay
		{
			private ChannelMaster.Channel channel;
			public readonly SocketAddress endpoint;
			private ByteBuffer inbound;
			private readonly LinkedList outbound;
			private java.lang.Runnable closer;
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private HttpServlet servlet;
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
			public Peer(HttpServlet servlet, SocketChannel socketChannel)
			{
				this.servlet = servlet;
				if (servlet == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(servlet);
				}
				// Starts with a 1024-byte inbound buffer; expand replaces it when a request needs
				// more room.
				inbound = ChannelMaster.allocate(1024);
				outbound = new LinkedList();
				closer = new HttpServlet.Peer.CloseTask(this);
				endpoint = Platform.Nio.Channels.getRemoteSocketAddress(socketChannel);
				channel = new ChannelMaster.Channel(servlet.master, this, inbound, socketChannel);
				channel.incite();
			}
			public virtual void dispose()
			{
				lock (outbound)
				{
					outbound.clear();
				}
			}
			public virtual void opened(ChannelMaster.Channel channel)
			{
				if (this.channel == null)
				{
					this.channel = channel;
				}
			}
			/// <summary>
			/// Returns the next queued buffer, or null when nothing is queued. Taking the last
			/// buffer passes the close task to the master along with the keep-alive time, so an
			/// idle connection is dropped after its final response.
			/// </summary>
			public virtual ByteBuffer writing(ChannelMaster.Channel channel)
			{
				lock (outbound)
				{
					if (outbound.isEmpty())
					{
						return null;
					}
					if (outbound.size() == 1)
					{
						channel.master().execute(closer, servlet.keepAlive);
					}
					return (ByteBuffer)outbound.removeFirst();
				}
			}
			/// <summary>
			/// Parses the inbound field, not inp. On a complete request, offset() and length()
			/// locate the body, which is copied out. The position reached by parsing is restored as
			/// the limit, so compact keeps only the bytes between the body's end and that point for
			/// the next request. A negative length throws NegativeArraySizeException.
			/// </summary>
			public virtual ByteBuffer reading(ChannelMaster.Channel channel, ByteBuffer inp)
			{
				int limit;
				sbyte[] content;
				int size;
				if (parseRequest(inbound))
				{
					limit = inbound.position();
					size = length();
					if (size >= 0)
					{
					}
					else
					{
						throw new java.lang.NegativeArraySizeException();
					}
					content = new sbyte[size];
					inbound.position(offset());
					inbound.get(content);
					inbound.limit(limit);
					inbound.compact();
					// A new request cancels any close scheduled by writing.
					channel.master().cancel(closer);
					servlet.postmaster().post(new HttpServlet.Peer.RequestImpl(this, uri(), version(), content));
				}
				return inbound;
			}
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override bool expand(int capacity)
			{
				inbound = ByteBuffer.allocate(capacity).order(stream.order());
				stream.flip();
				inbound.put(stream);
				return true;
			}
			/// <summary>
			/// Drops unsent responses and removes the peer from the anchor, under the same lock the
			/// Acceptor uses.
			/// </summary>
			public virtual void closed(ChannelMaster.Channel channel, java.lang.Exception e)
			{
				lock (servlet.anchor)
				{
					dispose();
					servlet.anchor.remove(this);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(32)]
			[com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
			[com.ms.vjsharp.cor.InnerAttribute]
			public class CloseTask : java.lang.Runnable
			{
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				[com.ms.vjsharp.cor.JavaFlags(32770)]
				private Peer peer;
				public virtual void run()
				{
					if (peer.channel != null)
					{
						peer.channel.close();
					}
				}
				public CloseTask(Peer peer)
				{
					this.peer = peer;
					if (peer == null)
					{
						com.ms.vjsharp.lang.ObjectImpl.getClass(peer);
					}
				}
			}
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaFlags(34)]
			[com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/net/util/codecs/HttpServlet+Request;java/lang/Runnable;")]
			private class RequestImpl : HttpServlet.Request, java.lang.Runnable
			{
				private string requestUri;
				private string version;
				private string requestContent;
				[com.ms.vjsharp.cor.JavaFlags(32770)]
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				private Peer peer;
				public RequestImpl(Peer peer, string uri, string version, sbyte[] content)
				{
					this.peer = peer;
					requestUri = uri;
					this.version = version;
					requestContent = com.ms.vjsharp.lang.StringImpl.createString(content);
				}
				/// <summary>
				/// Runs on the postmaster: the servlet processes the request; a failure is answered
				/// as an error with its message.
				/// </summary>
				public virtual void run()
				{
					try
					{
						peer.servlet.process(this);
					}
					catch (java.lang.Exception e)
					{
						peer.servlet.logger().error(e);
						error(e.getMessage());
					}
				}
				/// <summary>
				/// Builds the status line, headers and text body into one buffer; a null body is
				/// sent as empty. Content-Length counts the bytes produced by getBytes, not
				/// characters. The outbound lock separates this append from writing and dispose.
				/// </summary>
				private void respond(string status, string body)
				{
					string crlf;
					java.lang.StringBuffer header;
					lock (peer.outbound)
					{
						crlf = "\r\n";
						if (body == null)
						{
							body = "";
						}
						header = new java.lang.StringBuffer(version);
						header.append(' ').append(status).append(crlf);
						header.append("Server: joe/0.1").append(crlf);
						header.append("Content-Type: text/html").append(crlf);
						header.append("Content-Length: ").append(com.ms.vjsharp.lang.StringImpl.getBytes(body).Length).append(crlf);
						header.append(crlf);
						header.append(body);
						peer.outbound.addLast(ByteBuffer.wrap(com.ms.vjsharp.lang.StringImpl.getBytes(header.ToString())));
					}
					peer.channel.incite();
				}
				public virtual void respond(string body)
				{
					Peer.RequestImpl request = this;
					request.respond("200 OK", body);
				}
				/// <summary>
				/// Every error answer uses status 406, with the given text as the body.
				/// </summary>
				public virtual void error(string body)
				{
					Peer.RequestImpl request = this;
					request.respond("406 Not Acceptable", body);
				}
				/// <summary>
				/// Header and body are queued as two buffers, so writing hands them out in that
				/// order. A null body becomes an empty array with Content-Length 0.
				/// </summary>
				public virtual void respond(string status, string mime, sbyte[] body)
				{
					string crlf;
					java.lang.StringBuffer header;
					lock (peer.outbound)
					{
						crlf = "\r\n";
						if (body == null)
						{
							int size = 0;
							if (size >= 0)
							{
							}
							else
							{
								throw new java.lang.NegativeArraySizeException();
							}
							body = new sbyte[size];
						}
						header = new java.lang.StringBuffer(version);
						header.append(' ').append(status).append(crlf);
						header.append("Server: joe/0.1").append(crlf);
						header.append("Content-Type: ").append(mime).append(crlf);
						header.append("Content-Length: ").append(body.Length).append(crlf);
						header.append(crlf);
						peer.outbound.addLast(ByteBuffer.wrap(com.ms.vjsharp.lang.StringImpl.getBytes(header.ToString())));
						peer.outbound.addLast(ByteBuffer.wrap(body));
					}
					peer.channel.incite();
				}
				public virtual string uri()
				{
					return requestUri;
				}
				public virtual string content()
				{
					return requestContent;
				}
			}
		}
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/net/util/ChannelMaster+Selectable;")]
		public class Acceptor : ChannelMaster.Selectable
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private HttpServlet servlet;
			/// <summary>
			/// Accepts every pending connection; each becomes a peer kept in the anchor until it
			/// closes.
			/// </summary>
			public virtual void selected(SelectionKey key)
			{
				try
				{
					SocketChannel socket;
					// On the non-blocking channel, accept returns null once no connection is
					// waiting, which ends the loop.
					while ((socket = servlet.serverChannel.accept()) != null)
					{
						lock (servlet.anchor)
						{
							servlet.anchor.add(new HttpServlet.Peer(servlet, socket));
						}
					}
				}
				catch (java.io.IOException e)
				{
					servlet.logger().error(e);
				}
			}
			public Acceptor(HttpServlet servlet)
			{
				this.servlet = servlet;
				if (servlet == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(servlet);
				}
			}
		}
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class AcceptorRegistration : java.lang.Runnable
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private HttpServlet servlet;
			/// <summary>
			/// Registers the server channel for accept events with the Acceptor as handler; open
			/// queues this task on the master.
			/// </summary>
			public virtual void run()
			{
				servlet.master.register(servlet.serverChannel, SelectionKey.OP_ACCEPT, servlet.acceptor);
			}
			public AcceptorRegistration(HttpServlet servlet)
			{
				this.servlet = servlet;
				if (servlet == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(servlet);
				}
			}
		}
		private static readonly string keepAliveKey = "keep.alive";
		/// <summary>
		/// Keep-alive delay in milliseconds, set once by the constructor.
		/// </summary>
		private int keepAlive;
		private readonly ChannelMaster.Selectable acceptor;
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override string ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
		/// <summary>
		/// Implemented by subclasses and called from RequestImpl.run. Any exception it throws is
		/// logged and answered through error.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(1028)]
		public abstract void process(HttpServlet.Request request);
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		[com.ms.vjsharp.cor.JavaInterface]
		public interface Request
		{
			string uri();
			string content();
			void respond(string txt);
			void error(string body);
			void respond(string status, string encoding, sbyte[] content);
		}
	}
}
