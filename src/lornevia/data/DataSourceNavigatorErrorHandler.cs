using System;
namespace lornevia.data
{
	
	/// <summary> A delegate method specifiec the type of method called by a navigator service to handle
	/// an exception. The return value suggests if navigation should continue or not.
	/// </summary>
	
	[Serializable]
	public delegate bool DataSourceNavigatorErrorHandler(System.Exception e);
}
