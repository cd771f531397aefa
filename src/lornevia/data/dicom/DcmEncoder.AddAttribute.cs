namespace lornevia.data.dicom
{
	public partial class DcmEncoder
	{
		/// <summary>
		/// Hands one value to the toolkit under its toolkit tag and VR code. Tags the toolkit has
		/// no number for (file meta information) are left to the media stream.
		/// </summary>
		public virtual void  addAttribute(System.Object value, int tag, ValueRepresentation vr)
		{
			int toolkitTag = toToolkitTag(tag);
			if (toolkitTag == 0)
				return;
			DcmDicomTk.dcmEncAddAttribute(peer, toolkitTag, getToolkitVR(vr, tag), value);
		}
	}
}
