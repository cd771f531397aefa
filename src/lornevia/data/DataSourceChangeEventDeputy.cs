/*
 * Lets a delegate be registered through DataSource.addListener: when DataSource.raise delivers
 * pending changes, occurred casts the stored handler back and passes it the sender and the change
 * event unchanged.
 */
using System;

namespace lornevia.data
{
	using AbstractEventDeputy = lornevia.util.AbstractEventDeputy;

	/// <summary>
	/// Adapts a DataSourceChangeEventHandler delegate to the ChangeListener interface.
	/// </summary>
	public class DataSourceChangeEventDeputy : AbstractEventDeputy, DataSource.ChangeListener
	{
		public DataSourceChangeEventDeputy(DataSourceChangeEventHandler handler) : base(handler)
		{
		}

		public virtual void occurred(DataSource sender, DataSource.ChangeEvent e)
		{
			((DataSourceChangeEventHandler) handler)(sender, e);
		}
	}
}
