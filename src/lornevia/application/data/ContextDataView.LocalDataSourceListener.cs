/*
 * Reacts to changes in any connected data source. It first brings the owner's local data source
 * back in line with all sources. Then, if the event holds a Modified change, it pushes the
 * source's presentations into the owner.
 */
using lornevia.data;
using lornevia.data.model;


namespace lornevia.application.data
{
	public partial class ContextDataView
	{
		public class LocalDataSourceListener : DataSource.ChangeListener
		{
			private ContextDataView owner;
			
			public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
			{
				owner.reconcileLocalDataSource();
				// A null event, as sent when a port connects or disconnects, only asks for
				// reconciliation.
				if (@event == null)
				{
					return ;
				}
				for (int index = 0; index < @event.size(); index++)
				{
					DataSource.Change change = @event.get(index);
					// One Modified change is enough; the whole source is pushed once and the loop
					// stops.
					if (change.transition() == StateTransition.Modified)
					{
						owner.updatePresentationStates(source);
						break;
					}
				}
			}
			
			public LocalDataSourceListener(ContextDataView owner)
			{
				this.owner = owner;
			}
		}
	}
}
