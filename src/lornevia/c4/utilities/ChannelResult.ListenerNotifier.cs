/*
 * Passes the enclosing ChannelResult to the listener's complete.
 */
namespace lornevia.c4.utilities
{
	public partial class ChannelResult
	{
		public partial class ListenerNotifier
		{
			public virtual void run()
			{
				listener.complete(enclosingInstance);
			}
		}
	}
}
