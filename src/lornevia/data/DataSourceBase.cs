/*
 * Exposes DataSource listeners as a .NET event by wrapping each handler in a new
 * DataSourceChangeEventDeputy.
 */
namespace lornevia.data
{
	public abstract class DataSourceBase
	{
		public virtual event DataSourceChangeEventHandler DataSourceChanged
		{
			add
			{
				((DataSource) this).addListener(new DataSourceChangeEventDeputy(value));
			}
			remove
			{
				((DataSource) this).removeListener(new DataSourceChangeEventDeputy(value));
			}
		}
	}
}
