/*
 * Adapts a DataScopeMatcherHandler delegate to DataScope.Matcher, so isMatch returns whatever the
 * delegate returns for the node.
 */
using System;

namespace lornevia.data
{
	using AbstractEventDeputy = lornevia.util.AbstractEventDeputy;

	public class DataScopeMatcherDeputy : AbstractEventDeputy, DataScope.Matcher
	{
		public DataScopeMatcherDeputy(DataScopeMatcherHandler handler) : base(handler)
		{
		}

		public virtual bool isMatch(lornevia.data.model.DataNode node)
		{
			return ((DataScopeMatcherHandler) handler)(node);
		}
	}
}
