/*
 * Sets up the owner when a model data set is wired in and tears it down when the model is removed.
 * Connecting seeds defaults and rebuilds the scope and comparator. It then clears the cache and
 * restarts loading with a cleared view.
 */
using lornevia.core;
using lornevia.data;
using lornevia.data.model;


namespace lornevia.application.data
{
	public partial class ContextDataView
	{
		public class ModelPortListener : Portal.Listener
		{
			private ContextDataView owner;
			
			public virtual void connected(Pin pin)
			{
				DataSet dataSet = (DataSet) pin.wire();
				if (dataSet == null)
				{
					return ;
				}
				owner.logger.debug("Model connected.");
				owner.model.setDataSet(dataSet);
				// Progress {0, 0} makes loading() false, so the reset below starts a fresh pass
				// rather than ending a stale one.
				owner.getModel().set(DataDictionary.Attributes.loadProgress, new int[]{ 0, 0 });
				// Missing flags are stored as 0, so a new model keeps loading disabled until its
				// enabled attribute is set.
				if (!owner.getModel().contains(DataDictionary.Attributes.enabled))
				{
					owner.getModel().setAt(DataDictionary.Attributes.enabled, 0, 0);
				}
				owner.lastEnabled = owner.enabled();
				if (!owner.getModel().contains(DataDictionary.Attributes.dataSourcesOnly))
				{
					owner.getModel().setAt(DataDictionary.Attributes.dataSourcesOnly, 0, 0);
				}
				owner.lastDataSourcesOnly = owner.dataSourcesOnly();
				owner.setScope();
				owner.setComparator();
				owner.stateCache.clear();
				owner.reset(true);
			}
			
			public virtual void disconnected(Pin pin)
			{
				owner.logger.debug("Model disconnected.");
				// The remembered flags are re-read after the data set is dropped, and the view is
				// reset and cleared along with the cache.
				owner.model.setDataSet((DataSet)null);
				owner.lastEnabled = owner.enabled();
				owner.lastDataSourcesOnly = owner.dataSourcesOnly();
				owner.reset(true);
				owner.stateCache.clear();
			}
			
			public ModelPortListener(ContextDataView owner)
			{
				this.owner = owner;
			}
		}
	}
}
