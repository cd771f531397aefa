namespace lornevia.data.dicom
{
	public class DcmInfoset
	{
		public static string name(string name)
		{
			// Prefixes the local name with the "dicom:" namespace, so "Rows" becomes "dicom:Rows".
			return "dicom" + ':' + name;
		}
		
		public DcmInfoset()
		{
		}
	}
}
