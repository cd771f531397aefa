namespace lornevia.application.data
{
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;

	public partial class DataDistributor
	{
		public sealed partial class Model
		{
			/**
			 * Returns a copy of the template that completes a connected model: an empty
			 * configuration element, made once, as the distributor's models are.
			 */
			public static DataSet template()
			{
				lock (typeof(Model))
				{
					if (s_model == null)
					{
						s_model = ContextBroker.infospace().createDataSet(Config.Element);
					}
				}
				return (DataSet) s_model.copy();
			}
		}
	}
}
