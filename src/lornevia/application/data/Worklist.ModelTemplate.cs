using lornevia.core;
using lornevia.data.model;

namespace lornevia.application.data
{
	public partial class Worklist
	{
		public sealed partial class Model
		{
			/// <summary>
			/// Returns a copy of the template that completes a connected worklist model: an empty
			/// Worklist data set of the worklist infoset, made once.
			/// </summary>
			public static DataSet template()
			{
				lock (typeof(Model))
				{
					if (templateDataSet == null)
					{
						templateDataSet = ContextBroker.infospace().createDataSet(Name);
					}
				}
				return (DataSet) templateDataSet.copy();
			}
		}
	}
}
