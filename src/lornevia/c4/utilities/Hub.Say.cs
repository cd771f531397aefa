using System;

namespace lornevia.c4.utilities
{
	public abstract partial class Hub
	{
		/// <summary>
		/// Sends "request\argument\..." (in the default text encoding) on the named conversation;
		/// the result completes with the peer's response text.
		/// </summary>
		public virtual ChannelResult say(System.String conversation, int request, System.String[] arguments)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			text.Append(request);
			for (int i = 0; i < arguments.Length; i++)
			{
				text.Append('\\');
				text.Append(arguments[i]);
			}
			logger.log("trace", "say(): [" + text + "] to conversation [" + conversation + "].");
			return channel.say(conversation, (sbyte[]) (System.Array) System.Text.Encoding.Default.GetBytes(text.ToString()));
		}
	}
}
