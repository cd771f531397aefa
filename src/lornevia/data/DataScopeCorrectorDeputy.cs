/*
 * Lets a plain DataScopeCorrector delegate be used where a DataScope.Corrector is expected:
 * correct casts the stored handler back to that delegate type and passes the image and
 * presentation nodes to it unchanged.
 */
using System;

namespace lornevia.data
{
	using AbstractEventDeputy = lornevia.util.AbstractEventDeputy;

	/// <summary>
	/// Adapts a DataScopeCorrector delegate to the DataScope.Corrector interface.
	/// </summary>
	public class DataScopeCorrectorDeputy : AbstractEventDeputy, DataScope.Corrector
	{
		public DataScopeCorrectorDeputy(DataScopeCorrector handler) : base(handler)
		{
		}

		public virtual void correct(lornevia.data.model.DataNode image, lornevia.data.model.DataNode presentation)
		{
			((DataScopeCorrector) handler)(image, presentation);
		}
	}
}
