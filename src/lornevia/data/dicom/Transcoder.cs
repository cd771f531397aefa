namespace lornevia.data.dicom
{
	/// <summary>
	/// A data transformer that passes the data sets it is given on to its output transformer,
	/// with their pixel data converted to another transfer syntax.
	/// </summary>
	public interface Transcoder : lornevia.data.DataTransformer
	{
		lornevia.data.DataTransformer OutputTransformer { get; set; }
	}
}
