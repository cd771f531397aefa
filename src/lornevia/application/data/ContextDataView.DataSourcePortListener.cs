/*
 * Feeds every DataSource connected to the owner into its local data source through the shared
 * LocalDataSourceListener. It also moves the root of the scope chain between that local source and
 * the data context's source, depending on whether any data source is connected.
 */
using lornevia.core;
using lornevia.data;


namespace lornevia.application.data
{
	public partial class ContextDataView
	{
		public class DataSourcePortListener : Portal.Listener
		{
			private ContextDataView owner;
			
			public virtual void connected(Pin pin)
			{
				DataSource source = (DataSource) pin.wire();
				if (source != null)
				{
					owner.logger.debug("DataSource connected.");
					// When the first source connects, the chain's root becomes the local data
					// source, which mirrors all connected sources. Later connects leave the root
					// unchanged.
					if (owner.port("#DataSourcePort").count() == 1)
					{
						owner.scopeChain.setRoot(owner.localDataSource);
					}
					source.addListener(owner.localDataSourceSink);
					// A null event makes the sink reconcile at once without checking for modified
					// entries, so the new source's images appear straight away.
					owner.localDataSourceSink.occurred(source, (DataSource.ChangeEvent)null);
				}
			}
			
			public virtual void disconnected(Pin pin)
			{
				owner.logger.debug("DataSource disconnected, using DataContext.");
				// With no source left, the root falls back to the data context's source and the
				// local copy is emptied. Otherwise the remaining sources are reconciled, so the
				// removed source's images drop out of the local copy.
				if (owner.port("#DataSourcePort").count() == 0)
				{
					owner.scopeChain.setRoot(owner.dataContext.getSource());
					((DataSource) pin.wire()).removeListener(owner.localDataSourceSink);
					owner.localDataSource.clear();
				}
				else
				{
					DataSource source = (DataSource) pin.wire();
					source.removeListener(owner.localDataSourceSink);
					owner.localDataSourceSink.occurred(source, (DataSource.ChangeEvent)null);
				}
			}
			
			public DataSourcePortListener(ContextDataView owner)
			{
				this.owner = owner;
			}
		}
	}
}
