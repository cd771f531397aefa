/*
 * Hands a DICOM store service one storage object per incoming instance. getStorage picks the
 * target file. Without an indexer it is a direct child of storagePath named after the SOP instance
 * UID; otherwise it is the path the Indexer returns. The file is then wrapped in a decoding
 * FileStorage or in a RawStorage that copies the encoded stream as received. setTarget must run
 * first and only once: it fixes storagePath and decides whether an indexer is used. Both storage
 * classes pass their finished file name to the shared indexer, and close releases that indexer.
 */
namespace lornevia.data.dicom
{
	using System;
	using java.io;
	using java.util;
	using java.lang;
	using System = global::System;
	
	
	/// <summary> DICOM File storage provider.
	/// </summary>
	public partial class DcmFileStorageProvider:lornevia.data.dicom.DcmStoreSCP.StorageProvider
	{
		/// <summary>
		/// With storagePath "/data", UID "1.2.3" and separator '/', the target is "/data/I1.2.3".
		/// Null is returned when that path would leave the directory, or when the indexer refuses
		/// the instance.
		/// </summary>
		public virtual System.Object getStorage(System.String sopClassUID, System.String sopInstanceUID, System.String transferSyntax, System.Object sender)
		{
			System.String target;
			if (indexer == null)
			{
				target = storagePath + java.io.File.separator + "I" + sopInstanceUID;
				// The canonical check rejects a UID holding separators or "..", because the
				// resolved parent would no longer be the storage directory.
				if (!isDirectChild(storagePath, target))
				{
					return null;
				}
			}
			else
			{
				if ((target = indexer.accept(sopClassUID, sopInstanceUID, sender)) == null)
				{
					return null;
				}
				// Only the part before the last separator is created as directories. lastSep > 0
				// skips names with no separator and names whose only separator is the leading one.
				int lastSep = com.ms.vjsharp.lang.StringImpl.lastIndexOf(target, File.separatorChar);
				if (lastSep > 0)
				{
                    new java.io.File(com.ms.vjsharp.lang.StringImpl.substring(target, 0, lastSep)).mkdirs();
				}
			}
			
			// Decoding is on by default and is switched by setDecoding.
			if (decode)
			{
				return new FileStorage(target, indexer);
			}
			return new RawStorage(target, indexer, transferSyntax, sopClassUID, sopInstanceUID);
		}
		/// <summary>
		/// The string form of target becomes storagePath even when target is an Indexer. A second
		/// call throws because storagePath is then non-null. Only the plain-path case creates the
		/// directory here; indexer paths get their directories in getStorage.
		/// </summary>
		public virtual void  setTarget(System.Object target)
		{
			if (storagePath != null)
			{
				throw new java.lang.IllegalStateException("Target update is not supported");
			}
			
			storagePath = target.ToString();
			if (target is Indexer)
			{
				indexer = (Indexer) target;
			}
			else
			{
                new java.io.File(storagePath).mkdirs();
			}
		}
		public virtual void  setDecoding(bool decode)
		{
			lock (this)
			{
				this.decode = decode;
			}
		}
		/// <summary>
		/// After close, getStorage falls back to storagePath naming, because indexer is null but
		/// storagePath stays set.
		/// </summary>
		public virtual void  close()
		{
			if (indexer != null)
			{
				indexer.close();
				indexer = null;
			}
		}
		public DcmFileStorageProvider()
		{
			decode = true;
		}
		/// <summary>
		/// Appending separator and "." before canonicalizing normalizes baseDir the same way as
		/// path, so trailing separators and relative forms still compare equal. A path with no
		/// parent gives false.
		/// </summary>
		private static bool isDirectChild(System.String baseDir, System.String path)
		{
			java.io.File dir = new java.io.File(baseDir + java.io.File.separator + ".").getCanonicalFile();
			java.io.File parent = new java.io.File(path).getCanonicalFile().getParentFile();
			return parent != null && parent.equals(dir);
		}
		private bool decode;
		private System.String storagePath;
		
		private Indexer indexer = null;
		
		/// <summary> Dataset file storage implementation.
		/// </summary>
		public partial class FileStorage:DcmWriter, DcmStoreSCP.StorageProvider.DataStore, DicomContext.BulkProvider, DicomContext.BulkProvider.ActiveBulk
		{
			/// <summary>
			/// While file is null, getBulk returns null and endUpdate does nothing.
			/// </summary>
			private DcmIO file = null;
			/// <summary>
			/// Set by the first getBulk. From then on, attribute and endDataset calls are ignored
			/// because the header is already written.
			/// </summary>
			private bool headerDone = false;
			private int frameCount = 0;
			private Indexer indexer;
			private System.String fileName;
			//Dicom response
			private int responseStatus;
			private System.String statusMsg;
			
			private const int MIN_BUFFERSIZE = 131072;
			
			private DcmFrameEncoder frameEncoder = null;
			private DcmIO memBuffer;
			
			private int currentBufferSize;
			private long address;
			
			/// <summary>
			/// Number of Frames is stored in frameCount for the frame encoder. An empty value or a
			/// non-Number value leaves frameCount at 0.
			/// </summary>
			public override void  addAttribute(int tag, System.Object value)
			{
				if (headerDone)
				{
					return ;
				}
				base.addAttribute(tag, value);
				switch (tag)
				{
					
					case 0x00280008: // Number of Frames
						lornevia.data.model.DataAttribute nFrames = getValue(tag);
						if (nFrames != null && nFrames.size() > 0)
						{
							System.Object num = nFrames.getAt(0);
							if (num is java.lang.Number)
							{
								frameCount = ((java.lang.Number) num).intValue();
							}
						}
						break;
					
				}
			}
			public override void  endDataset()
			{
				if (headerDone)
				{
					return ;
				}
				base.endDataset();
			}
			/// <summary>
			/// The header is finished only if getBulk has not already done it. The encoder is
			/// closed before the file is disposed so frames are flushed first. The indexer learns
			/// the file name only after the file is closed.
			/// </summary>
			public override void  endUpdate()
			{
				if (file == null)
				{
					return ;
				}
				if (!headerDone)
				{
					base.endUpdate();
				}
				if (frameEncoder != null)
				{
					frameEncoder.close();
					frameEncoder = null;
				}
				file.dispose();
				file = null;
				if (memBuffer != null)
				{
					memBuffer.dispose(); //frees the memory allocated for the pixel data
				}
				if (indexer != null)
				{
					indexer.add(fileName);
				}
			}
			
			public virtual DicomContext.BulkProvider getBulkProvider()
			{
				return this;
			}
			public virtual int getStatus()
			{
				return responseStatus;
			}
			public virtual int[] getOffendingElements()
			{
				return null;
			}
			public virtual System.String getComment()
			{
				return statusMsg;
			}
			
			/// <summary> Returns an ActiveBulk object that receives the specified number of bytes
			/// of image data.
			/// </summary>
			/// <param name="frameSize">provides a hint for the expected size of the frame. This may
			/// provide an optimization benefit.
			/// </param>
			/// <param name="transferSyntax">specifies the data transfer syntax of the image bulk data.
			/// </param>
			/// <returns> an ActiveBulk or null if the image bulk should be skipped.
			/// </returns>
			public virtual DicomContext.BulkProvider.ActiveBulk getBulk(int frame, int frameSize, System.String transferSyntax)
			{
				if (file == null)
				{
					return null;
				}
				// On the first call the transfer syntax is written as attribute 0x00020010 and the
				// header is closed. Later calls only start a new frame.
				if (!headerDone)
				{
					headerDone = true;
					base.addAttribute(0x00020010, transferSyntax); // Transfer Syntax UID
					base.endDataset();
					base.endUpdate();
					
					// The buffer is at least 131072 bytes: a frameSize of 50000 gives 131072, and
					// a frameSize of 200000 gives 200000.
					currentBufferSize = (frameSize >= MIN_BUFFERSIZE ? frameSize : MIN_BUFFERSIZE);
					memBuffer = new DcmIO(null, currentBufferSize);
					address = memBuffer.getMapAddress();
					
					frameEncoder = DcmFrameEncoder.getEncoder(transferSyntax);
					// The encoder gets the frameCount seen so far, so Number of Frames must arrive
					// before the first getBulk.
					frameEncoder.setDestination(file, frameCount);
				}
				frameEncoder.beginFrame(frameSize);
				return this;
			}
		}
		/// <summary>
		/// Copies the encoded stream into a media stream written to the target file, through a
		/// 100000-byte mapped buffer.
		/// </summary>
		private class RawStorage:DcmStoreSCP.StorageProvider.DcmStreamStore
		{
			private int status = 0;
			private System.String comment = null;
			
			private DcmIO io = null;
			private long bufferAddress = 0;
			private const int BUFFER_SIZE = 100000;
			private DcmIO buffer = null;
			
			private Indexer indexer = null;
			private System.String fileName = null;
			
			/// <summary>
			/// The media stream ends with a zero-length write before it is closed, and the buffer
			/// mapping is released before the buffer is closed. An aborted transfer deletes the
			/// file and is not indexed.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			public virtual void  close(bool aborted)
			{
				if (io != null)
				{
					io.write(bufferAddress, 0);
					io.close();
					io = null;
				}
				if (buffer != null)
				{
					buffer.releaseMapAdress();
					buffer.close();
					bufferAddress = 0;
					buffer = null;
				}
				if (aborted)
				{
					java.io.File file = new java.io.File(fileName);
					file.delete();
				}
				else
				{
					if (indexer != null)
					{
						indexer.add(fileName);
					}
				}
			}
			/// <summary>
			/// Reads chunks of up to BUFFER_SIZE bytes and writes each one at once, until read
			/// returns zero or less. The result is always true.
			/// </summary>
			public virtual bool store(DcmIO stream)
			{
				long len = 1;
				while (len > 0)
				{
					len = stream.read(bufferAddress, - 1, BUFFER_SIZE);
					if (len > 0)
					{
						io.write(bufferAddress, len);
					}
				}
				return true;
			}
			
			
			public virtual int getDicomErrorCode()
			{
				return status;
			}
			public virtual System.String getDicomErrorComment()
			{
				return comment;
			}
			
			/// <summary>
			/// The file handle is used only to create the media stream with the given syntax and
			/// SOP identifiers, then closed. io wraps the returned media handle.
			/// </summary>
			public RawStorage(System.String storageFile, Indexer indexer, System.String ts, System.String sopClass, System.String sopInstance)
			{
				DcmIO fileIO = new DcmIO(storageFile, false, true);
				long media = DcmDicomTk.createWriteMediaStream(fileIO.getPeer(), ts, sopClass, sopInstance);
				fileIO.close();
				io = new DcmIO(media);
				
				buffer = new DcmIO(null, BUFFER_SIZE);
				bufferAddress = buffer.getMapAddress();
				this.indexer = indexer;
				fileName = storageFile;
			}
		}
		/// <summary>
		/// accept returns a target path or null to refuse the instance. add receives each file once
		/// storage has finished.
		/// </summary>
		public interface Indexer
		{
			System.String accept(System.String sopClassUID, System.String sopInstanceUID, System.Object sender);
			void  add(System.String file);
			lornevia.util.AsyncResult remove(System.String file, bool deleteFile);
			void  close();
		}
	}
}
