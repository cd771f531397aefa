namespace lornevia.data.dicom
{
	/// <summary>  Interfaces for a bulk stream of compress data.  A BulkMultiStream represents a source of data combined of
	/// multiple bulk streams. Typically this these streams are fragments of a  pixel data encapsulated object.
	/// 
	/// 
	/// </summary>
	/// <version>  5.0
	/// </version>
		
	public interface BulkMultiStream:lornevia.data.BulkStream, java.util.Iterator
	{
		
		/// <summary> Read bytes from the BulkStream into the buffer.
		/// Block until all the bytes of the BulkStream have been read or the end of the inputStream is reached.
		/// </summary>
		/// <param name="buffer">the buffer that receives the bytes.
		/// </param>
		/// <returns>the number of bytes read
		/// </returns>
		/// <exception cref="java.io.IOException">
		/// </exception>
		int read(java.nio.ByteBuffer buffer);
		
		/// <summary> Reset to start of input stream</summary>
		/// <exception cref="java.io.IOException">
		/// </exception>
		
		void  reset();
	}
}
