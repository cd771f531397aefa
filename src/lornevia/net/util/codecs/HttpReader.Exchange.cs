using System;

using com.ms.vjsharp.lang;
using java.lang;
using java.nio;
using java.nio.channels;

using lornevia.net.util;
using lornevia.util;

namespace lornevia.net.util.codecs
{
	public partial class HttpReader
	{
		public partial class Parser
		{
			/// <summary>
			/// Parses the token found by nextToken as a hexadecimal number.
			/// </summary>
			/// <returns>The value, or -1 if the token does not begin with a hex digit.</returns>
			public int hexUInt()
			{
				int value = -1;
				for (int i = 0; i < tsz; i++)
				{
					int c = peek(i) & HttpReader.ASCII;
					if ((HttpReader.ascii[c] & HttpReader.HTTP_HEXDIGIT) == 0)
						break;
					if (value < 0)
						value = 0;
					value = value * 16 + ((HttpReader.ascii[c] & HttpReader.HTTP_DIGIT) != 0 ? c - '0' : (c | 0x20) - 'a' + 10);
				}
				return value;
			}
		}

		private partial class Exchange
		{
			/// <summary>
			/// Runs on the master: sends the request over a cached connection to the same
			/// address, or over a new one.
			/// </summary>
			public virtual void run()
			{
				ChannelMaster.Channel cached = null;
				lock (owner.cache)
				{
					while (cached == null && !owner.cache.isEmpty())
					{
						ChannelMaster.Channel peek = (ChannelMaster.Channel)owner.cache.removeFirst();
						if (peek.socket().isOpen() &&
							address.Equals(Platform.Nio.Channels.getRemoteSocketAddress(peek.socket())))
						{
							cached = peek;
						}
						else
						{
							peek.close();
						}
					}
				}
				this.request = this.demand.duplicate();
				this.content = null;
				try
				{
					if (cached != null)
					{
						this.channel = cached;
						cached.relay(this);
						this.inbound = cached.inpbuf();
						this.inbound.clear();
						opened(cached);
					}
					else
					{
						this.channel = new ChannelMaster.Channel(owner.master, this, null, address);
						this.inbound = this.channel.inpbuf();
					}
				}
				catch (java.lang.Exception e)
				{
					closed(this.channel, e);
				}
			}

			/// <summary>
			/// Ends the exchange. With no error the response is complete: the connection goes back
			/// to the cache and the response completes with its content, or with the error the
			/// server answered. A failed connection is tried again, on a new one, until the
			/// attempts are spent; then the response completes with the failure.
			/// </summary>
			public virtual void closed(ChannelMaster.Channel channel, java.lang.Exception e)
			{
				if (e == null)
				{
					channel.relay(null);
					owner.dispose(channel);
					this.content.rewind();
					IllegalStateException error = this.parser.error();
					if (error != null)
					{
						if (error is RequestError)
						{
							((RequestError)error).setContent(this.content.ToString());
						}
						complete(error);
					}
					else
					{
						complete(this.content);
					}
				}
				else if (++this.attempt < owner.attempts)
				{
					owner.master.execute(this, 0);
				}
				else
				{
					complete(e);
				}
			}
		}
	}
}
