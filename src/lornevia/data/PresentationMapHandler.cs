using DataNode = lornevia.data.model.DataNode;
namespace lornevia.data
{
	/// <summary>  The delegate for a PresentationMap.</summary>
	/// <see cref="TrailService, DataScopeMatcherHandler, DataScopeCorrector">
	/// </see>
	
	public delegate DataNode PresentationMapHandler(DataNode image);
}
