/*
 * Qualifier that accepts every candidate data set under any parent.
 */
using lornevia.data.model;


namespace lornevia.application.data
{
	public partial class ContextDataView
	{
		public class PassAllQualifier : DataDomainSentry.Qualifier
		{
			private ContextDataView owner;
			
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}
			
			public PassAllQualifier(ContextDataView owner)
			{
				this.owner = owner;
			}
		}
	}
}
