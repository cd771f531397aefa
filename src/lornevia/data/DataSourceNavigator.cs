/*
 * Declares an abstract navigator that reads its source into a DataCluster and names that source,
 * and a nested ErrorHandler that takes an exception and returns a bool. Each constructor passes to
 * ActiveNavigator; the Expander form first wraps the entity and expander in a Relay.
 */
using System;

namespace lornevia.data
{
	using ActiveNavigator = lornevia.data.model.ActiveNavigator;
	using DataEntity = lornevia.data.model.DataEntity;
	using DataNavigator = lornevia.data.model.DataNavigator;

	public abstract class DataSourceNavigator : ActiveNavigator
	{
		public interface ErrorHandler
		{
			bool handle(java.lang.Exception e);
		}

		public abstract void readTo(DataCluster destination);

		public abstract void read();

		public abstract DataCluster cluster();

		public abstract string source();

		public DataSourceNavigator(DataEntity entity, ActiveNavigator.Expander expander) : base(entity, new ActiveNavigator.Relay(entity, expander))
		{
		}

		public DataSourceNavigator(DataEntity entity, ActiveNavigator.Relay relay) : base(entity, relay)
		{
		}

		public DataSourceNavigator(DataNavigator other) : base(other)
		{
		}
	}
}
