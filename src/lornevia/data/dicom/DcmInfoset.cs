namespace lornevia.data.dicom
{
	public class DcmInfoset
	{
		public static string name(string name)
		{
			// Prefixes the local name with the "dicom:" namespace, so "Rows" becomes "dicom:Rows".
			return "dicom" + ':' + name;
		}
		
		/// <summary>The namespace of the DICOM data dictionary, the infoset of prefix "dicom".</summary>
		public const string urn = "urn:lornevia.data.dicom.Dicom/Dicom.xml";
		
		/// <summary>
		/// Loads the DICOM data dictionary into the infospace under the prefix "dicom", unless it
		/// is there already.
		/// </summary>
		public static void load(lornevia.data.model.Infospace infospace)
		{
			if (infospace.getInfosetByPrefix("dicom") == null)
				infospace.loadInfoset("dicom", urn);
		}
		
		public DcmInfoset()
		{
		}
	}
}
