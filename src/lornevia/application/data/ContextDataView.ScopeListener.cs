/*
 * Restarts loading whenever the scope changes. The view is cleared first only when the scope is
 * now empty or the change starts with a Reset.
 */
using lornevia.data;
using lornevia.data.model;


namespace lornevia.application.data
{
	public partial class ContextDataView
	{
		public class ScopeListener : DataSource.ChangeListener
		{
			private ContextDataView owner;
			
			public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
			{
				bool clear = false;
				// Only the first change of the event is checked for Reset. A non-empty scope with
				// ordinary changes restarts with reset(false), keeping the images already in the
				// view.
				if (source.content().size() == 0 || (@event != null && @event.size() > 0 && @event.get(0).transition() == StateTransition.Reset))
				{
					clear = true;
				}
				owner.reset(clear);
			}
			
			public ScopeListener(ContextDataView owner)
			{
				this.owner = owner;
			}
		}
	}
}
