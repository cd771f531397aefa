using System;
using DataNode = lornevia.data.model.DataNode;
namespace lornevia.data
{
	
	/// <summary> Delegate for a DataScopeMatcherHandler used by a
	/// <see cref="DataSourceNavigatorHandler">DataSourceNavigatorHandler</see>. 
	/// <p>
	/// It is written as a delegate so that user's can easily specify design specific 
	/// matching algorithms, granularities and so that algorithms matching differences
	/// between the image DataSource and the presntation DataSource may be used.
	/// 
	/// <p>
	/// Matches are for patient, study, series, image description selectors and presentation
	/// state selectors.
	/// 
	/// </summary>
	/// <version>  $Revision: 1.2 $
	/// </version>
	[Serializable]
	public delegate bool DataScopeMatcherHandler(DataNode node);
}
