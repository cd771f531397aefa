using lornevia.data;
using lornevia.data.dicom;
namespace lornevia.application.data
{
	public partial class CdmContext
	{
		/// <summary>Returns a CDM metadata document representing the specified cluster properties.
		/// </summary>
		/// <param name="cluster">The DataCluster containing the properties to be set.</param>
		/// <param name="include">Names of the nodes to write with their ancestors, or null for
		/// all.</param>
		/// <returns>A Simple Text Metadata CDM document.</returns>
		/// <exception cref="IOException">If an I/O exception occurs.</exception>
		public virtual System.String build(DataCluster cluster, System.String[] include)
		{
			java.io.StringWriter text = new java.io.StringWriter();
			getWriter().write(text, cluster.getRoot(), include);
			return text.ToString();
		}

		/// <summary>
		/// The context whose text encoder decodes the CDM values in the character set of their
		/// patient; it is used for nothing else.
		/// </summary>
		private class CharsetMapper : DicomContext
		{
			public CharsetMapper() : base("CdmContext.CharsetMapper")
			{
				setTextEncoder(new DicomCharset.DcmStringLocaleEncoder());
			}
		}
	}
}
