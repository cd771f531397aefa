/*
 * Keeps the owner's per-image presentation cache in step with a data source by dropping entries
 * for images the source no longer holds. While caching is off it does nothing, since the cache is
 * then kept empty.
 */
using lornevia.data;
using lornevia.data.model;


namespace lornevia.application.data
{
	public partial class ContextDataView
	{
		public class ContextListener : DataSource.ChangeListener
		{
			private ContextDataView owner;
			
			public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
			{
				if (!owner.cacheStates())
				{
					return ;
				}
				// The keys are copied to a separate list first, so entries can be removed from the
				// map while this loop walks over them.
				java.util.List images = new java.util.ArrayList(owner.stateCache.keySet());
				for (java.util.Iterator iterator = images.iterator(); iterator.hasNext(); )
				{
					DataNode image = (DataNode) iterator.next();
					if (!source.content().contains(image))
					{
						owner.stateCache.remove(image);
					}
				}
			}
			
			public ContextListener(ContextDataView owner)
			{
				this.owner = owner;
			}
		}
	}
}
