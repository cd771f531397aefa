/*
 * Switches a ContextDataView between stepping its own load on timers and leaving the steps to a
 * connected Advancer, as the advancer port gains or loses a wire. A pin without a wire is ignored
 * on connect.
 */
using lornevia.core;


namespace lornevia.application.data
{
	public partial class ContextDataView
	{
		public class AdvancerPortListener : Portal.Listener
		{
			private ContextDataView owner;
			
			public virtual void connected(Pin pin)
			{
				Advancer connectedAdvancer = (Advancer) pin.wire();
				if (connectedAdvancer == null)
				{
					return ;
				}
				owner.logger.debug("Advancer connected.");
				owner.advancer = connectedAdvancer;
				// Clearing posted makes any queued timer step do nothing; start is not sent to the
				// new advancer here, because begin sends it only when a pass begins.
				if (owner.loading())
				{
					owner.logger.debug("Loading was in progress, switching from timers to advancer.");
					owner.unschedule();
				}
			}
			
			public virtual void disconnected(Pin pin)
			{
				owner.logger.debug("Advancer disconnected.");
				owner.advancer = (Advancer)null;
				// With no advancer left to call advance, the next chunk is loaded at once, so the
				// timer path carries on from here.
				if (owner.loading())
				{
					owner.logger.debug("Loading was in progress, switching from advancer to timers.");
					owner.advanceInternal(false);
				}
			}
			
			public AdvancerPortListener(ContextDataView owner)
			{
				this.owner = owner;
			}
		}
	}
}
