/*
 * Installs or removes the owner's validator as its port is wired. The validator is only consulted
 * when begin builds a new pass.
 */
using lornevia.core;


namespace lornevia.application.data
{
	public partial class ContextDataView
	{
		public class ValidatorPortListener : Portal.Listener
		{
			private ContextDataView owner;
			
			public virtual void connected(Pin pin)
			{
				Validator connectedValidator = (Validator) pin.wire();
				if (connectedValidator != null)
				{
					owner.logger.debug("Validator connected.");
					owner.validator = connectedValidator;
					// The current pass keeps its already validated waiting list; the new validator
					// takes effect at the next begin.
					if (owner.loading())
					{
						owner.logger.debug("Loading was in progress, validator will be used next load.");
					}
				}
			}
			
			public virtual void disconnected(Pin pin)
			{
				owner.logger.debug("Validator disconnected.");
				owner.validator = (Validator)null;
			}
			
			public ValidatorPortListener(ContextDataView owner)
			{
				this.owner = owner;
			}
		}
	}
}
