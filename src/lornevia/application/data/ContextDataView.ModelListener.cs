/*
 * Translates attribute changes on the owner's model into actions. Some tags rebuild the scope or
 * the comparator. Real flips of enabled or dataSourcesOnly restart loading with a cleared view.
 * Switching cacheStates off empties the presentation cache. Changes that are not attribute changes
 * are skipped.
 */
using System;

using lornevia.data.model;


namespace lornevia.application.data
{
	
	
	public partial class ContextDataView
	{
		public class ModelListener : StateChangeListener
		{
			private ContextDataView owner;
			
			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				for (int index = 0; index < e.size(); index++)
				{
					if (e.get(index) is AttributeStateChange)
					{
						AttributeStateChange change = (AttributeStateChange) e.get(index);
						int tag = change.tag();
						if (tag == 1074221058 || tag == 537350310)
						{
							owner.setScope();
						}
						else if (tag == DataDictionary.Attributes.comparatorClass)
						{
							owner.setComparator();
						}
						else if (tag == DataDictionary.Attributes.enabled && owner.lastEnabled != owner.enabled())
						{
							owner.lastEnabled = owner.enabled();
							owner.reset(true);
						}
						else if (tag == DataDictionary.Attributes.dataSourcesOnly && owner.lastDataSourcesOnly != owner.dataSourcesOnly())
						{
							// Works the same way as the enabled case, tracked through
							// lastDataSourcesOnly.
							owner.lastDataSourcesOnly = owner.dataSourcesOnly();
							owner.reset(true);
						}
						else if (tag == DataDictionary.Attributes.cacheStates && !owner.cacheStates())
						{
							owner.stateCache.clear();
						}
					}
				}
			}
			
			public ModelListener(ContextDataView owner)
			{
				this.owner = owner;
			}
		}
	}
}
