namespace lornevia.data.imagemanager.sql
{
	public partial class VolumeInfo
	{
		/// <summary>
		/// The data reference of an instance stored on this volume, e.g. "file://D:/img/1.2.3.dcm".
		/// </summary>
		public virtual string getVolumeRefUri(string instanceID)
		{
			return "file://" + uriPath + "/" + instanceID + ".dcm";
		}
	}
}
