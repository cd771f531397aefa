/*
 * Downloads a bulk resource over HTTP in ranges of at most chunkSize bytes, one GET per range, and
 * hands the results to a requestor. provide queues a ConnectTask, whose run calls connect on the
 * provider. A State then relays a channel: opened builds the request for the next range, writing
 * sends it, reading parses the response header and routes the body into a data buffer, and closed
 * delivers the result. closed also returns an open channel to the idle list, removes the State
 * from running, and calls provide again, so fetching continues one range per cycle.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;
using java.lang;
using java.nio;
using java.nio.channels;
using java.util;
using lornevia.net.util;
using lornevia.net.util.codecs;
using lornevia.util;
namespace lornevia.net.client
{
	
	
	[JavaInterfaces("1;lornevia/net/client/TransientBulk+Provider;")]
	public partial class HttpBulkProvider:ChannelMaster, TransientBulk.Provider
	{
		/// <summary>
		/// Upper bound on the bytes asked for in one request; the static constructor sets it to
		/// 8192.
		/// </summary>
		private static int chunkSize;
		
		private java.net.URL location;
		
		private java.net.InetSocketAddress address;
		
		private readonly HashMap running = new HashMap();
		
		private readonly LinkedList idle = new LinkedList();
		
		private System.String header;
		
		private System.String footer;
		
		private net.client.HttpBulkProvider.Appender appender;
		
		[JavaFlags(66)]
		private volatile int capacity;
		
		private int responseHeaderSize = 512;
		
		static HttpBulkProvider()
		{
			net.client.HttpBulkProvider.chunkSize = 8192;
		}
		
		public HttpBulkProvider(java.net.URL url, int capacity) : base()
		{
			context(url);
			this.capacity = capacity;
			appender = null;
		}
		
		public HttpBulkProvider(java.net.URL url, int capacity, net.client.HttpBulkProvider.Appender appender) : base()
		{
			context(url);
			this.capacity = capacity;
			this.appender = appender;
		}
		
		public virtual java.net.URL context()
		{
			return location;
		}
		
		public virtual void  context(java.net.URL url)
		{
			// A null URL is rejected; an equal URL returns early, so the address, header and
			// footer are only rebuilt when the target changes.
			if (((System.Object) url) == null)
			{
				throw new IllegalArgumentException();
			}
			
			if (url.Equals(location))
			{
				return ;
			}
			
			int port = url.getPort();
			// getPort gives a negative value when the URL names no port, and port 80 is used then.
			address = new java.net.InetSocketAddress(url.getHost(), port >= 0?port:80);
			
			// header holds "GET <path>?" and footer holds the protocol line, user agent, Host line
			// and blank line; request inserts the query between them.
			header = new StringBuffer().append("GET").append(' ').append(Platform.Net.getPath(url)).append('?').ToString();
			
			footer = new StringBuffer().append(' ').append("HTTP/1.1").append("\r\n").append(net.util.codecs.HttpReader.UserAgentLine).append("Host").append(": ").append(url.getHost()).append("\r\n").append("\r\n").ToString();
			
			// location is assigned last, so a failed build leaves the earlier URL in place for the
			// equality check.
			location = url;
		}
		
		[JavaFlags(4)]
		public virtual System.String request(System.String cipher, int offset, int length)
		{
			// An appender may replace the query before the range parameters are added.
			if (appender != null)
				cipher = appender.append(cipher);
			
			// For offset 8192 and length 4096 the query ends "&of=8192&sz=4096&.tk=" followed by
			// Xid; the extra 128 characters of capacity are for these parameters.
			System.String request = new StringBuffer(header.Length + cipher.Length + 128 + footer.Length).append(header).append(cipher).append("&of=").append(Integer.toString(offset)).append("&sz=").append(Integer.toString(length)).append("&.tk=").append(net.util.codecs.HttpReader.Xid).append(footer).ToString();
			
			return request;
		}
		
		public virtual TransientBulk.State newState(System.String cipher)
		{
			return new net.client.HttpBulkProvider.State(this, cipher);
		}
		
		public virtual void  provide(TransientBulk.Requestor requestor)
		{
			execute(new net.client.HttpBulkProvider.ConnectTask(this, requestor), 0);
		}
		[JavaFlags(34)]
		[JavaInterfaces("1;lornevia/net/util/ChannelMaster+Relay;")]
		private class State:TransientBulk.State, ChannelMaster.Relay
		{
			private TransientBulk.Requestor requestor;
			
			private net.client.HttpBulkProvider.Response response;
			
			private net.client.HttpBulkProvider recipient;
			
			public State(net.client.HttpBulkProvider recipient, System.String cipher) : base(cipher)
			{
				this.recipient = recipient;
				if (((System.Object) recipient) == null)
				{
					throw new System.NullReferenceException();
				}
			}
			
			public virtual bool bind(TransientBulk.Requestor requestor)
			{
				bool result;
				
				// A requestor is only attached while incomplete() is true; false tells the caller
				// there is nothing left to fetch.
				if (incomplete())
				{
					this.requestor = requestor;
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}
			
			public virtual void opened(ChannelMaster.Channel channel)
			{
				int position, limit;
				
				// The first request starts at 0 and asks for a full chunk. Later ones resume at
				// inner().position() and stop at the last offset. For position 16000 and last
				// offset 20000, limit is min(8192, 4000) = 4000.
				if (inner() == null)
				{
					position = 0;
					limit = net.client.HttpBulkProvider.chunkSize;
				}
				else
				{
					position = inner().position();
					limit = java.lang.Math.min(net.client.HttpBulkProvider.chunkSize, offset(count() - 1) - position);
				}
				
				if (limit > 0)
				{
					response = new net.client.HttpBulkProvider.Response(recipient.request(cipher(), position, limit));
					channel.interest(4);
					channel.inpbuf().clear();
				}
				else
				{
					// With nothing left to ask for, the cycle ends at once without sending.
					closed(channel, null);
				}
			}
			
			public virtual ByteBuffer writing(ChannelMaster.Channel channel)
			{
				// Once every request byte is sent, request becomes null; reading treats null as
				// the sign that parsing may begin.
				if (response.request != null && response.request.remaining() == 0)
				{
					response.request = null;
				}
				return response.request;
			}
			
			public virtual ByteBuffer reading(ChannelMaster.Channel channel, ByteBuffer inpbuf)
			{
				ByteBuffer outpbuf;
				
				if (response.request != null)
				{
					// Bytes that arrive while the request is still being sent stay in the channel
					// buffer.
					outpbuf = inpbuf;
				}
				else
				{
					if (response.data == null)
					{
						response.inpbuf = inpbuf;
						// False means the header is not complete yet, so more input is gathered
						// into the same buffer.
						if (!response.parseResponse(inpbuf))
						{
							return inpbuf;
						}
						if (response.chunked())
						{
							throw new net.util.codecs.HttpReader.ProtocolError("transfer encoding");
						}
						if (response.error() == null)
						{
							// On success the content layout header gives the offsets, and the last
							// one sizes the data buffer on the first fetch. Later fetches write
							// into inner(), and limit is its current position plus this response's
							// length.
							response.offsets = net.util.codecs.HttpReader.toUIntArray(response.header(net.util.codecs.HttpReader.ContentLayoutKey));
							if (response.offsets.Length == 0)
							{
								throw new net.util.codecs.HttpReader.RequestError("content layout");
							}
							
							int limit = response.offsets[response.offsets.Length - 1];
							response.data = (inner() != null)?inner():allocate(limit);
							response.limit = response.data.position() + response.length();
							response.compact(response.data);
						}
						else
						{
							// An error response gets a buffer of its own length, apart from the
							// shared data.
							response.data = allocate(response.length());
							response.limit = response.length();
							response.compact(response.data);
						}
					}
					// Input goes into data until limit is reached; then the channel's original
					// buffer is restored and the cycle is closed.
					if (response.data.position() < response.limit)
					{
						outpbuf = response.data;
					}
					else
					{
						inpbuf = response.inpbuf;
						closed(channel, null);
						outpbuf = inpbuf;
					}
				}
				
				return outpbuf;
			}
			
			public virtual void  closed(ChannelMaster.Channel channel, java.lang.Exception e)
			{
				if (e != null)
				{
					Logger.getLogger(ObjectImpl.getClass(this)).error(e);
				}
				
				if (response != null)
				{
					// The channel gets its original input buffer back, cleared, because reading
					// may have passed data in its place.
					if (response.inpbuf != null)
					{
						response.inpbuf.clear();
						channel.inpbuf(response.inpbuf);
					}
					
					if (response.error() != null)
					{
						Logger.getLogger(java.lang.Class.FromType(typeof(HttpBulkProvider))).error(response.error());
					}
					else if (response.data != null)
					{
						// Only the first successful response attaches data with its offsets. data
						// is then nulled so that dispose does not release a buffer the State now
						// holds.
						if (inner() == null)
						{
							attach(response.data, response.offsets);
						}
						response.data = null;
					}
					
					response.dispose();
					response = null;
				}
				
				// The requestor is cleared before consume, and provide then queues the next range
				// with the same requestor.
				channel.relay(null);
				if (channel.socket().isOpen())
				{
					recipient.idle.addLast(channel);
				}
				recipient.running.remove(this);
				TransientBulk.Requestor requestor = this.requestor;
				this.requestor = null;
				if (requestor != null)
				{
					requestor.consume(this);
					recipient.provide(requestor);
				}
			}
		}
		[JavaFlags(42)]
		private class Response:net.util.codecs.HttpReader.Parser
		{
			[JavaFlags(0)]
			public ByteBuffer request;
			
			[JavaFlags(0)]
			public ByteBuffer inpbuf;
			
			[JavaFlags(0)]
			public ByteBuffer data;
			
			[JavaFlags(0)]
			public int[] offsets;
			
			[JavaFlags(0)]
			public int limit;
			
			[JavaFlags(0)]
			public Response(System.String request) : base()
			{
				// The whole request is encoded up front, so writing only has to drain this buffer.
				this.request = ByteBuffer.wrap(StringImpl.getBytes(request));
			}
			
			[JavaFlags(0)]
			public virtual void  dispose()
			{
				// Only a buffer still held here is released; closed has already nulled data for a
				// successful response.
				if (this.data != null)
				{
					Platform.Nio.dispose(this.data);
				}
				this.data = null;
			}
		}
		[JavaFlags(32)]
		public class ConnectTask:Runnable
		{
			private net.client.HttpBulkProvider provider;
			[JavaFlags(16)]
			public readonly TransientBulk.Requestor requestor;
			public virtual void  run()
			{
				provider.connect(requestor);
			}
			public ConnectTask(net.client.HttpBulkProvider provider, TransientBulk.Requestor requestor) : base()
			{
				this.provider = provider;
				if (((System.Object) provider) == null)
					throw new System.NullReferenceException();
				this.requestor = requestor;
			}
		}
		[JavaFlags(1545)]
		[JavaInterface]
		public interface Appender
		{
			
			/// <summary>
			/// Receives the query built for a range and returns the text that request places after
			/// "?".
			/// </summary>
			System.String append(System.String query);
		}
	}
}
