using DataNode = lornevia.data.model.DataNode;
using DataSet = lornevia.data.model.DataSet;
namespace lornevia.data
{
	/// <summary> A TrailTravelliner class or "objects" use the TrailService interface to "trail" or
	/// point a DataView at selected "points" or selections in a navigation context. </summary>
	public interface TrailService
	{
		/// <summary>  Fetch an array of points that point to nodes in a presentation state with context nodes (probably or
		/// possibly a presentation state) just selected in the navigation context. </summary>
		
		DataPoint[] points(DataView dv, DataSet cm);
		
		/// <summary>  Tell a TrailService that it is time to do something completing after some points are selected. </summary>
		
		void  complete(DataSet cm);
	}
}
