using DataNode = lornevia.data.model.DataNode;
namespace lornevia.data
{
	/// <summary>  The PresentationMap is used by a TrailService to create a presntation for an image description using an
	/// anonymous PresentationMap whose presentation() method constructs the presentation
	/// 
	/// </summary>
	/// <see cref="TrailService, DataScopeMatcherHandler, DataScopeCorrector">
	/// </see>
	
	public interface PresentationMap
	{
		/// <summary>
		/// Builds the presentation node for the given image node; PresentationMapHandler is the
		/// delegate form of this same signature.
		/// </summary>
		DataNode presentation(DataNode image);
	}
}
