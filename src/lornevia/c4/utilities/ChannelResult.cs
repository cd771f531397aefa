/*
 * Carries one reply message as an asynchronous result and posts listener notifications to the
 * Toolkit instead of calling listeners inline.
 */
namespace lornevia.c4.utilities
{
	public partial class ChannelResult : AsyncResultBase
	{
		private object identity;
		private sbyte[] message;
		public ChannelResult(object identity)
		{
			this.identity = identity;
			message = null;
		}
		/// <summary>
		/// Checks run in order: a null message throws IllegalArgumentException, then a second
		/// message or one after completion throws IllegalStateException. A result can therefore be
		/// filled exactly once, and complete() follows the store.
		/// </summary>
		public virtual void setMessage(sbyte[] message)
		{
			if (message == null)
			{
				throw new java.lang.IllegalArgumentException("ChannelResult cannot accept null response.");
			}
			if (this.message != null)
			{
				throw new java.lang.IllegalStateException("ChannelResult already has a message.");
			}
			if (isComplete())
			{
				throw new java.lang.IllegalStateException("ChannelResult can't receive a message after completion.");
			}
			this.message = message;
			complete();
		}
		public override object getIdentity()
		{
			return identity;
		}
		public override object getState()
		{
			return (object)message;
		}
		public override void invokeNotify()
		{
			// Iterates over a copy of the listener list, so listeners added or removed while
			// notifications are posted do not disturb the loop.
			java.util.List listeners = new java.util.ArrayList(getListeners());
			java.util.Iterator i = listeners.iterator();
			while (i.hasNext())
			{
				AsyncResult.Listener listener = (AsyncResult.Listener)i.next();
				Toolkit.getInstance().post(new ListenerNotifier(this, listener));
			}
		}
		public partial class ListenerNotifier : java.lang.Runnable
		{
			private ChannelResult enclosingInstance;
			public readonly AsyncResult.Listener listener;
			public ListenerNotifier(ChannelResult enclosingInstance, AsyncResult.Listener listener)
			{
				this.enclosingInstance = enclosingInstance;
				this.listener = listener;
			}
		}
	}
}
