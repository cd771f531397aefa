using System;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.net.util;
using lornevia.util;
namespace lornevia.net.client
{
	public partial class HttpBulkProvider
	{
		/// <summary>
		/// Runs on the master: while fewer than capacity transfers run, takes the next pending
		/// state of the requestor and fetches its next part over an idle connection, or over a
		/// new one to the render address.
		/// </summary>
		public virtual void  connect(TransientBulk.Requestor requestor)
		{
			while (running.size() < capacity)
			{
				net.client.HttpBulkProvider.State state = (net.client.HttpBulkProvider.State) requestor.pending();
				if (state == null)
				{
					return ;
				}
				if (running.containsKey(state) || !state.bind(requestor))
				{
					continue;
				}
				ChannelMaster.Channel channel = null;
				while (channel == null && !idle.isEmpty())
				{
					ChannelMaster.Channel peek = (ChannelMaster.Channel) idle.removeFirst();
					if (peek.socket().isOpen())
					{
						channel = peek;
					}
				}
				running.put(state, channel);
				try
				{
					if (channel != null)
					{
						channel.relay(state);
						state.opened(channel);
					}
					else
					{
						new ChannelMaster.Channel(this, state, allocate(responseHeaderSize), address);
					}
				}
				catch (java.io.IOException e)
				{
					running.remove(state);
					Logger.getLogger(ObjectImpl.getClass(this)).error(e);
				}
			}
		}
	}
}
