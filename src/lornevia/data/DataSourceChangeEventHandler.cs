using System;
namespace lornevia.data
{
	
	/// <summary> Delegate for changeHandler. </summary>
	/// <version>  1.0
	/// </version>
	[Serializable]
	public delegate void  DataSourceChangeEventHandler(DataSource sender, DataSource.ChangeEvent e);
}
