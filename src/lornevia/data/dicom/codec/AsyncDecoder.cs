namespace lornevia.data.dicom.codec
{
	/// <summary> Interface for a asynchronous source of decoded image data</summary>
	public interface AsyncDecoder
	{
		/// <summary>  Reset the state of this AsynchDecoder to the state immediately after construction;
		/// that is, having not read any source or providing any destination.
		/// 
		/// </summary>
		/// <see cref="BulkStream.reset">
		/// </see>
		
		void  reset();

        /// <summary>  Decode a chunk of data. The buffers used to read the data source and
        /// write the result may be updated 
        /// </summary>
		
        long decodeChunk(long bytesAvalable, bool last);
	}
}
