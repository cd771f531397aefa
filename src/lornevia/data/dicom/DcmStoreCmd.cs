using System;

using ms = com.ms.vjsharp.lang;

using lornevia.data.dicom;
using lornevia.data;
using lornevia.data.model;
using lornevia.core;
using lornevia.util;

namespace lornevia.data.dicom
{
	/// <summary>
	/// This class defines Dicom msg C-Store-Rq
        /// <p>
        /// The C-STORE service is used by external Application Entities to
        /// perform a transfer a DICOM SOP Instance over the network. In
        /// the normal case, the C-STORE service is invoked one or more
        /// times over an Association established for another service
        /// (i.e., Verification, Storage Commitment or some of the Query/Retrieve SOP Classes).
        /// </p>
	/// </summary>
	public class DcmStoreCmd:DcmMsgDimse
	{
		/// <summary>
		/// Traversal handler that stops at the first encoded bulk with a non-empty transfer syntax.
		/// For a deferred bulk the syntax is read from its file's header.
		/// </summary>
		private class BulkFinder:DataEntity.TraverseHandler
		{
			public virtual object handle(DataEntity entity, object relay, java.util.List path)
			{
				if (entity is BulkAttribute)
				{
					Bulk bulk = ((BulkAttribute) entity).get(0);
					if (bulk is EncodedBulk)
					{
						string tsuid = null;
						if (bulk is DeferredBulk)
						{
							string filename = ((DeferredBulk) bulk).getFileName();
							DcmFileInfo info = new DcmFileInfo(filename);
							tsuid = info.getTransferSyntaxUID();
						}
						else
						{
							tsuid = ((EncodedBulk) bulk).getTransferSyntax();
						}
						if (tsuid != null && tsuid.Length > 0)
							return tsuid;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Copies a raw stream to the sink in 100000-byte chunks across several sendData calls when
		/// the sink accepts only part at a time. streamLen -1 means read until the source returns
		/// nothing.
		/// </summary>
		private class TransferBuffer
		{
			public TransferBuffer(DcmIO source, long streamLength)
			{
				this.sourceStream = source;
				this.streamLen = streamLength;
			}

			/// <summary>
			/// Fills up the buffer with the data from the current position of the source
			/// </summary>
			private void fillUp()
			{
				long bytesToRead = BUFFER_SIZE;
				// Caps each read at the remaining length. For example, with streamLen 250000 the
				// reads are 100000, 100000 and 50000, then 0, which ends the transfer.
				if (this.streamLen >= 0 && this.streamLen - this.bytesRead < bytesToRead)
					bytesToRead = this.streamLen - this.bytesRead;
				this.bufferPos = 0;
				if (bytesToRead == 0)
					this.bufferDataLen = 0;
				else
				{
					this.bufferDataLen = (int)this.sourceStream.read(this.bufferAddress, -1, bytesToRead);
					this.bytesRead += this.bufferDataLen;
				}
			}

			/// <summary>
			/// Transfers any pending bytes in the buffer, fills up and transfers till
			/// the source is exhausted.
			/// </summary>
			/// <param name="destination"> The destination stream to where the data should be sent </param>
			/// <returns> True if source is exhausted else false </returns>
			/// <exception cref="DataException"> </exception>
			public virtual bool transfer(DcmIO destination)
			{
				// The native buffer is allocated on the first call only and released once the
				// source is exhausted.
				if (this.buffer == null)
				{
					this.buffer = new DcmIO(null, BUFFER_SIZE);
					this.bufferAddress = this.buffer.getMapAddress();
					fillUp();
				}
				while (this.bufferPos != this.bufferDataLen)
				{
					this.bufferPos += (int)destination.write(this.bufferAddress + bufferPos, this.bufferDataLen - this.bufferPos);
					// A short write leaves the remaining bytes pending, and the next transfer call
					// resumes from bufferPos.
					if (this.bufferPos == this.bufferDataLen)
						fillUp();
					else
						break;
				}
				if (this.bufferPos == this.bufferDataLen)
				{
					// The zero-length write marks the end of the data for the sink.
					destination.write(0, 0);
					this.buffer.releaseMapAdress();
					this.buffer.dispose();
					return true;
				}
				else
				{
					return false;
				}
			}

			DcmIO buffer = null;
			long bufferAddress = 0;
			int bufferPos = 0;
			int bufferDataLen = 0;
			const int BUFFER_SIZE = 100000;
			DcmIO sourceStream;
			long streamLen = -1;
			long bytesRead = 0;
		}

		public class FramesReadyNotifier : DcmWriter.FramesReadyListener
		{
			private DcmStoreCmd command;

			public FramesReadyNotifier(DcmStoreCmd command)
			{
				this.command = command;
			}

			public virtual void framesReady(DcmWriter.DcmWriterStatus status)
			{
				// Once deferred frames are ready, the command re-subscribes to the association so
				// that sendData runs again.
				command.association.subscribe(command.me());
			}
		}

		public const int typeID = 0x9;

		private DcmWriter.DcmWriterStatus frameWriter;
		private DataSet dataSet;
		private DcmIO dataSourceStream;
		private DcmStoreCmd.TransferBuffer buffer;
		private long streamLength;
		private string streamSyntax;
		
		public DcmStoreCmd(DataSet data)
			: this(data, null)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="data"> The dicom dataset which should be transmitted using C-Store </param>
		/// or null if <tt>sopClassUID</tt> provides the value.
		/// <param name="sopClassUID"> The unique idenitifier of the SOP Class to store,
		/// this could be <tt>null</tt> if <tt>data</tt> provides the dataset attributes. </param>
		public DcmStoreCmd(DataSet data, string sopClassUID)
			: base(typeID, sopClassUID)
		{
			this.streamLength = -1;
			this.streamSyntax = null;
			this.dataSet = data;
			this.dataToSend = true;
			// Fills in transfer syntax, SOP class and instance UID from the dataset. Throws
			// InvalidOperationException at construction when neither the class UID nor a known
			// modality is present, or when the instance UID is missing.
			this.completeParams();
            priority = 1;
		}


		/// <summary>
		/// Constructor for binary transfer of the dataset
		/// </summary>
		/// <param name="sopClassUID"> The sopclass of the data to transfer.</param>
		/// <param name="sopInstanceUID"> The sopInstance of the data to transfer.</param>
		/// <param name="transferSyntax"> The undelying transfer syntax of the source data</param>
		/// <param name="data"> The source stream containing the dicom dataset in the underlying transfer syntax,
		/// The source should represent the dicom dataset only(i.e. this method cannot transfer the dicom header).
		/// </param>
		public DcmStoreCmd(String sopClassUID, String sopInstanceUID, String transferSyntax, DcmIO data)
			: this(sopClassUID, sopInstanceUID, transferSyntax, data, -1)
		{
		}

		/// <summary>
		/// Constructor for binary transfer of the dataset
		/// </summary>
		/// <param name="sopClassUID"> The sopclass of the data to transfer.</param>
		/// <param name="sopInstanceUID"> The sopInstance of the data to transfer.</param>
		/// <param name="transferSyntax"> The undelying transfer syntax of the source data</param>
		/// <param name="data"> The source stream containing the dicom dataset in the underlying transfer syntax,
		/// The source should represent the dicom dataset only(i.e. this method cannot transfer the dicom header).
		/// </param>
		/// <param name="dataLength"> The size of the data available in the source, this could be -1 if not known </param>
		public DcmStoreCmd(String sopClassUID, String sopInstanceUID, String transferSyntax, DcmIO data, long dataLength)
			: base(typeID, sopClassUID)
		{
			this.streamLength = -1;
			this.streamSyntax = null;
			this.dataSourceStream = data;
			this.dataSet = null;
			this.dataToSend = true;
            priority = 1;
			this.sopInstanceUID = sopInstanceUID;
			this.transferSyntax = transferSyntax;
			this.streamSyntax = transferSyntax;
			this.streamLength = dataLength;
		}

		/// <summary>
		/// Looks for the tag in the node and then up through its parents, so attributes inherited
		/// from a parent node are found.
		/// </summary>
		private DataAttribute getAttrib(DataSet set, int tag)
		{
			if (set is DataNode)
			{
				DataNode node = (DataNode) set;
				if (node.contains(tag))
				{
					return node.get(tag);
				}
				else if (node.getParent() != null)
				{
					return getAttrib(node.getParent(), tag);
				}
			}
			else if (set.contains(tag))
			{
				return set.get(tag);
			}
			return null;
		}

		public virtual void completeParams()
		{
			if (dataSet == null)
				return ;
			if (transferSyntax == null || transferSyntax.Length == 0)
			{
				// Any transfer syntax already encoded in bulk data is preferred over a
				// TransferSyntaxUID attribute, because the pixel data would otherwise need
				// re-encoding.
				transferSyntax = ((string) dataSet.traverse(new DcmStoreCmd.BulkFinder(), this, null));
				if (transferSyntax == null)
				{
					DataAttribute attrib = getAttrib(dataSet, Dicom.TransferSyntaxUID);
					if (attrib != null)
					{
						transferSyntax = attrib.getAt(0).ToString();
					}
				}
			}
			if (sopClass == null || sopClass.Length == 0)
			{
				DataAttribute attrib = getAttrib(dataSet, Dicom.SOPClassUID);
				if (attrib == null)
				{
					attrib = getAttrib(dataSet, Dicom.Modality);
					if (attrib == null)
					{
							throw new System.InvalidOperationException("SOP Class UID and Modality attribute is missing");
					}
					// With no SOP Class UID, the class is taken from the modality definition. The
					// lookup key is the modality value prefixed with a backslash.
					ModalityDefinition modalDesc = DicomContext.getDicomSchema().getModalityDefintion('\\' + attrib.getAt(0).ToString());
					if (modalDesc == null)
					{
							throw new System.InvalidOperationException("Unknown modality: " + attrib.getAt(0).ToString());
					}
					sopClass = modalDesc.getSOPClass();
				}
				else
				{
					sopClass = attrib.getAt(0).ToString();
				}
			}
			if (sopInstanceUID == null || sopInstanceUID.Length == 0)
			{
				DataAttribute attrib = getAttrib(dataSet, Dicom.SOPInstanceUID);
				if (attrib == null)
				{
						throw new System.InvalidOperationException("SOP Instance UID attribute is missing");
				}
				sopInstanceUID = attrib.getAt(0).ToString();
			}
		}


		public virtual string getSOPInstanceUID()
		{
			return sopInstanceUID;
		}

		public override string getDataSetName()
		{
			return "dicom:CStoreResult";
		}


		public override void onPrimitive(int prim)
		{
			if (prim == 12)
			{
				// Status 0xFF00 is pending, so the command is confirmed only on a final status.
				int status = getConfirmationStatus();
				
				if (status != 0xFF00)
				{
					confirm(status);
				}
			}
			else
			{
				base.onPrimitive(prim);
			}
		}

		private DcmMsgDimse me()
		{
			return this;
		}

		public override void sendData(DcmIO sink)
		{
			if (dataSet != null)
			{
				sendDataSet(sink);
			}
			else
			{
				if (buffer == null)
				{
					// When the stream syntax differs from the negotiated one, the stream is parsed
					// into a dataset limited to the listed tags and then re-encoded. Only those
					// tags are sent.
					if (!ms.StringImpl.equals(streamSyntax, this.transferSyntax))
					{
						DataSet bulkRetriever = ContextBroker.infospace().createDataSet(Dicom.Image);
						DatasetTransformer transf = new DatasetTransformer(bulkRetriever);
						DcmReader reader = new DcmReader();
						reader.setTags(new int[] { 0x00080016, 0x00100010, 0x00100020
							, 0x0020000D, 0x0020000E, 0x00080018
							, 0x00080060, 0x00280008, 0x00080005
							, 0x7FE00010, 0x20075084 });
						reader.readDataSet(transf, dataSourceStream, streamSyntax);
						dataSet = bulkRetriever;
						// The recursive call now takes the dataset branch.
						sendData(sink);
						return;
					}
					else
					{
						buffer = new DcmStoreCmd.TransferBuffer(dataSourceStream, streamLength);
					}
				}
				dataToSend = !buffer.transfer(sink);
			}
			// After the last chunk the sink and source are disposed and all per-send state is
			// cleared, so nothing is sent twice.
			if (!dataToSend)
			{
				sink.dispose();
				dataSet = null;
				frameWriter = null;
				buffer = null;
				if (dataSourceStream != null)
				{
					dataSourceStream.dispose();
					dataSourceStream = null;
				}
			}
        
        
		}
        

		private void sendDataSet(DcmIO sink)
		{
			if (frameWriter == null)
			{
				if (dataSet is DataNode)
				{
					DcmWriter encoder = new DcmWriter(sink);
					encoder.setDatasetOnly();
					frameWriter = encoder.encodeObject((DataNode) dataSet, transferSyntax);
				}
				else
				{
					frameWriter = DcmWriter.encodeDataset(dataSet, transferSyntax, sink);
				}
			}

			// Returns without writing while bulk frames are still pending. FramesReadyNotifier
			// triggers the next attempt.
			if (frameWriter.bulksPending())
			{
				frameWriter.notifyOnFramesReady(new DcmStoreCmd.FramesReadyNotifier(this));
				return ;
			}
			else
			{
				dataToSend = !frameWriter.write();
				// A writer failure stops the sending and is thrown to the caller, and the writer
				// is dropped.
				if (frameWriter.state() is java.lang.RuntimeException)
				{
					java.lang.RuntimeException ex = (java.lang.RuntimeException) frameWriter.state();
					frameWriter = null;
					dataToSend = false;
					throw ex;
				}
			}
		}

		/// <summary>
		/// A Store command is succeeded when the receiver pass back a successful STORE response.
		/// </summary>
		public override bool succeded()
		{
			return (base.succeded() || isWarning()) ? true : false;
		}

		/// <summary>
		/// Check the store response status for any warning.
		/// </summary>
		/// <returns> true if the store status if a warning</returns>
		public override bool isWarning()
		{
			// A negative status means no response has arrived, which counts as no warning. Any
			// 0xBxxx status is a warning, and succeded counts it as success.
			int status = getStatusCode();
			if (status < 0)
				return false;
			return (status & 0xF000) == 0xB000;
		}

		public override string ToString()
		{
			return "C-Store";
		}
	}
}
