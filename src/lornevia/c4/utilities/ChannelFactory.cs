/*
 * Supplies Channel instances through a lazily created singleton, deferring to an inner factory
 * when one is set.
 */
namespace lornevia.c4.utilities
{
	public class ChannelFactory
	{
		public static string CHANNEL_FACTORY_PROPERTY;
		private static ChannelFactory instance;
		private ChannelFactory inner;
		public static ChannelFactory getInstance()
		{
			if (instance == null)
			{
				instance = new ChannelFactory();
			}
			return instance;
		}
		/// <summary>
		/// With no inner factory this returns a plain Channel.
		/// </summary>
		public virtual Channel create()
		{
			Channel retval = null;
			if (inner != null)
			{
				retval = inner.create();
			}
			else
			{
				retval = new Channel();
			}
			return retval;
		}
	}
}
