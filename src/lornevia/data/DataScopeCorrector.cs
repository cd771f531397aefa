using System;
using DataNode = lornevia.data.model.DataNode;
namespace lornevia.data
{
	
	/// <summary> Delegate for a DataScopeCorrector used by a
	/// <see cref="DataSourceNavigatorHandler">DataSourceNavigatorHandler</see> 
	/// <p>
	/// This delegate is the mechanism for adapting image descriptions to presentation states.
	/// DataScopeCorrectors are used to modify the "scope" of the image description
	/// for presentation.
	/// <p>
	/// It is written as a delegate so that user's can easily specify design specific mappings
	/// and so that alternative DataScopeCorrectors may be easily registered and
	/// unregistered.
	/// 
	/// </summary>
	/// <version>  1.0
	/// </version>
	[Serializable]
	public delegate void  DataScopeCorrector(DataNode image, DataNode presentation);
}
