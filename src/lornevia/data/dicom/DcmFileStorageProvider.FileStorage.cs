namespace lornevia.data.dicom
{
	using System;
	
	public partial class DcmFileStorageProvider
	{
		public partial class FileStorage
		{
			/// <summary>
			/// Writes the received object as a P10 file at target; the indexer, if any, is told
			/// of the file once it is complete.
			/// </summary>
			public FileStorage(System.String target, Indexer indexer)
			{
				this.fileName = target;
				this.indexer = indexer;
				this.responseStatus = 0;
				this.file = new DcmIO(target, false, true);
				setDestination(file);
			}
			
			/// <summary>
			/// The address where the next len bytes of the current frame are to be put; the
			/// pixel buffer grows when a fragment does not fit.
			/// </summary>
			public virtual long beginWrite(int len)
			{
				if (len > currentBufferSize)
				{
					memBuffer.dispose();
					currentBufferSize = len;
					memBuffer = new DcmIO(null, currentBufferSize);
					address = memBuffer.getMapAddress();
				}
				return address;
			}
			
			/// <summary>
			/// Hands the bytes put at the address to the frame encoder; the last fragment ends
			/// the frame.
			/// </summary>
			public virtual bool endWrite(int len, bool last)
			{
				if (len > 0)
				{
					frameEncoder.addPixelData(address, len);
				}
				if (last)
				{
					frameEncoder.endFrame();
				}
				return true;
			}
		}
	}
}
