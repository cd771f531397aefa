/*
 * Picks a transcoder for a pair of DICOM transfer syntax UIDs: implicit or explicit VR little
 * endian to lossless JPEG 2000, or lossless JPEG 2000 to explicit VR little endian, each giving a
 * new DcmTranscoder; any other pair gives null.
 */
namespace lornevia.data.dicom
{
	public class DcmTranscoderProvider : TranscoderProvider
	{
		/// <summary>
		/// Returns null for any pair it cannot handle, including a null syntax.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Transcoder")]
		public virtual Transcoder this[string inSyntax, string outSyntax] { get
		{
			Transcoder result;
			if (inSyntax == null || outSyntax == null)
			{
				result = null;
			}
			else if (("1.2.840.10008.1.2.1".Equals(inSyntax) || "1.2.840.10008.1.2".Equals(inSyntax)) && "1.2.840.10008.1.2.4.90".Equals(outSyntax))
			{
				// Each call builds a new instance, since a transcoder keeps the attributes of one
				// dataset in its fields.
				result = new DcmTranscoder();
			}
			else if ("1.2.840.10008.1.2.4.90".Equals(inSyntax) && "1.2.840.10008.1.2.1".Equals(outSyntax))
			{
				result = new DcmTranscoder();
			}
			else
			{
				result = null;
			}
			return result;
		} }
	}

}
