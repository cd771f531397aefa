/*
 * Declares one callback that applies a change from points, three data sets and a hint string.
 */
using com.ms.vjsharp;
using lornevia.data.model;
using lornevia.toolkit.utility;

namespace lornevia.imaging.planner
{
	public interface ModelMutator
	{
		void applyChange(Vector[] points, DataSet @base, DataSet reference, DataSet graphic, string hint);
	}
}
