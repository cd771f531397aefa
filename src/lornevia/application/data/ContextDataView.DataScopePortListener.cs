/*
 * Adds each DataScope wired to the owner's scope port to its scope chain, and takes it out again
 * on disconnect. Pins without a wire are ignored in both directions, so the chain only ever holds
 * real scopes.
 */
using lornevia.core;
using lornevia.data;


namespace lornevia.application.data
{
	public partial class ContextDataView
	{
		public class DataScopePortListener : Portal.Listener
		{
			private ContextDataView owner;
			
			public virtual void connected(Pin pin)
			{
				DataScope scope = (DataScope) pin.wire();
				if (scope != null)
				{
					owner.logger.debug("DataScope connected.");
					owner.scopeChain.addScope(scope);
				}
			}
			
			public virtual void disconnected(Pin pin)
			{
				DataScope scope = (DataScope) pin.wire();
				if (scope != null)
				{
					owner.logger.debug("DataScope disconnected.");
					owner.scopeChain.removeScope(scope);
				}
			}
			
			public DataScopePortListener(ContextDataView owner)
			{
				this.owner = owner;
			}
		}
	}
}
