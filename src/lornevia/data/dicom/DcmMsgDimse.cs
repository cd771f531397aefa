using System;
using com.ms.vjsharp.cor;

namespace lornevia.data.dicom
{
	
	using lornevia.data.model;
	using lornevia.util;
	
	/// <summary>
	/// DICOM DIMSE command that supports data
	/// </summary>
    public abstract class DcmMsgDimse : DcmMsgCommand
    {
        /// <summary>SOP Class UID </summary>
		[JavaFlags(0x44)]
		public volatile System.String sopClass;
		
		/// <summary>SOP Instance UID </summary>
		[JavaFlags(0x44)]
		public volatile System.String sopInstanceUID;
		
		/// <summary>Transfer syntax in use </summary>
		[JavaFlags(0x44)]
		public volatile System.String transferSyntax;
		
		/// <summary>Command priority</summary>
		[JavaFlags(0x44)]
		public volatile int priority;
		
		/// <summary>DIMSE commands may contain data blocks for outgoing data </summary>
		[JavaFlags(0x4)]
		public DcmIO writeStream;

		/// <summary>DIMSE commands may contain data blocks for incoming data </summary>
		[JavaFlags(0x4)]
		public DcmIO readStream;
		
		/// <summary>Writer for outgoing attributes </summary>
		[JavaFlags(0x4)]
		public DcmWriter writer;
		
		/// <summary>The send Writer status</summary>
		private DcmWriter.DcmWriterStatus writerStatus;
		
		/// <summary>The receive status</summary>
		[JavaFlags(0x4)]
		public DcmReader.DcmReaderStatus readStatus;
		
		/// <summary>True if more attribtues are to be sent </summary>
		[JavaFlags(0x4)]
		public bool dataToSend;
		
		/// <summary>True if more incoming attribtues are to be received </summary>
		[JavaFlags(0x4)]
		public bool dataToReceive;
		
		/// <summary>If true user has cancelled the operation</summary>
		private bool cancelled;
		
		/// <summary>If true then we are trying to cancel the operation</summary>
		private bool cancelling;
		
		/// <summary>If true no partial results will be sent - wait for final response</summary>
		private bool noPartialResults;
		
		/// <summary> Creates a message and sets the type.
		/// 
		/// </summary>
		/// <param name="type">The message type, eg DcmMsgCommand.CFIND_REQ
		/// </param>
		public DcmMsgDimse(int type) : this(type, null)
		{
		}
		
		/// <summary> Creates a message and sets the type.
		/// 
		/// </summary>
		/// <param name="type">The message type, eg DcmMsgCommand.CFIND_REQ
		/// </param>
		/// <param name="sopClassUID">Message SOP Class UID
		/// </param>
		[JavaFlags(0x4)]
		public DcmMsgDimse(int type, System.String sopClassUID):base(type)
		{
            
            sopClass = "";
			transferSyntax = null;
			// MSGPRI_NONE means no priority element is sent.
			priority = MSGPRI_NONE;
			dataToSend = false;
			dataToReceive = false;
			cancelled = false;
            cancelling = false;
            noPartialResults = false;
            // This overrides the empty default, so sopClass is null when the one-argument
            // constructor is used; setCommandElements rejects a null value.
            this.sopClass = sopClassUID;
		}
		
		public override System.String getTransferSyntax()
		{
			// The value is computed once and cached. If an association exists, the accepted
			// transfer syntax of a context for this SOP Class is used; otherwise Implicit VR
			// Little Endian. A value cached before any association is kept afterwards.
			if (transferSyntax == null)
			{
				// multiple presentation contexts contain the same SOP Class used - use the one with the TS we always prefer
				DcmPresentationContext pc;
				if (association != null)
				{
					pc = association.getAssocCommand().getPresentationContext(sopClass, null);
					if (pc != null)
						transferSyntax = pc.getAcceptedTS();
				}
				
				if (transferSyntax == null)
				{
					transferSyntax = TS_IMPLICIT_VR_LITTLE_ENDIAN;
				}
			}
			
			return transferSyntax;
		}
		
		public override System.String getSopClassUID()
		{
			return this.sopClass;
		}
		
		public virtual void  setPriority(int priority)
		{
			this.priority = priority;
		}
		
		public override void setPeer(long peer)
        {
            // A cancel requested before the peer arrives completes the command as cancelled
            // instead of setting up the message. The completion check stops a second confirm.
            if (cancelling || cancelled)
            {
                if (!isCompleted())
                    confirm(STATUS_CANCELLED, "Operation cancelled");
            }
            else
            {
                this.peer = peer;
                System.String actualTransferSyntax = getTransferSyntax();

                // we expected the association to support the transfer syntax that we had prefererd but the user can override
                // this so we need to check that the actual one chosen matched a presentation context for this sop class
                DcmPresentationContext pc = association.getAssocCommand().getPresentationContext(sopClass, actualTransferSyntax);
                // if we didnt get it then we need to correct TS2 where is may not have been negotiated but because it is actually the same as TS1 (which was)
                // we can use it anyway
                if (pc == null)
                {
                    // Implicit and Explicit VR Little Endian are treated as interchangeable. If no
                    // context exists for one, a context negotiated for the other is used.
                    if (String.CompareOrdinal(actualTransferSyntax, TS_IMPLICIT_VR_LITTLE_ENDIAN) == 0)
                        pc = association.getAssocCommand().getPresentationContext(sopClass, TS_EXPLICIT_VR_LITTLE_ENDIAN);
                    else if (String.CompareOrdinal(actualTransferSyntax, TS_EXPLICIT_VR_LITTLE_ENDIAN) == 0)
                        pc = association.getAssocCommand().getPresentationContext(sopClass, TS_IMPLICIT_VR_LITTLE_ENDIAN);
                }
                if (pc == null)
                {
                    confirm(STATUS_FAILED, "Abstract Syntax not accepted: SOP Class '" + sopClass + "' TS: '" + actualTransferSyntax + "'");
                    return;
                }

                // The transfer syntax is replaced by the one the chosen context accepted, so data
                // is encoded with the negotiated syntax.
                transferSyntax = pc.getAcceptedTS();

                // tell DCMDICOMTK the message primitive that this message is to represent
                // before setting the command elements etc
                DcmDicomTk.msgSetMessagePrimitive(peer, type);

                // Command elements are set only after the message primitive, as the comment above
                // requires.
                setCommandElements();

                // specify that the message has an abstract syntax and transfer syntax that must be negotiated
                DcmDicomTk.msgSetRequestInfo(peer, pc.pc.abstractSyntax, pc.getAcceptedTS(), dataToSend);
            }
        }
		
		/// <summary>
		/// Reads the status of the response that came in, and whether a dataset follows it
		/// (dataToReceive); the error comment, if any, goes to the result.
		/// </summary>
		[JavaFlags(0x4)]
		public virtual int getConfirmationStatus()
		{
			DcmDicomTk.ReturnParam status = new DcmDicomTk.ReturnParam();
			dataToReceive = DcmDicomTk.msgGetResponseInfo(peer, status);
			if (msgResult == null)
				msgResult = new DataSet(lornevia.core.ContextBroker.infospace().getDataSetDefinition(getDataSetName()));
			System.String comment = DcmDicomTk.msgGetCommandElementString(peer, DCMDELEM_ERROR_COMMENT);
			if (comment != null && comment.Length > 0)
				msgResult.set(DcmDicomTk.TAG_ERROR_COMMENT, comment);
			return status.getIntValue();
		}
		
		/// <summary>sets up any pending cancel operation </summary>
		private bool isCancelling()
		{
			// A pending cancel is turned into a C-CANCEL primitive only once. From then on,
			// partial results created afterwards are suppressed.
			if (cancelling)
			{
				DcmDicomTk.msgSetMessagePrimitive(peer, DcmMsgCommand.CCANCEL_REQ);
				cancelling = false;
				noPartialResults = true;
			}
			return false;
		}
		
		/// <summary>Confirm the command with the given status</summary>
		[JavaFlags(0x4)]
		public override void  confirm(int stat)
		{
			if (stat == STATUS_CANCELLED)
			{
				cancelled = true;
				
				// if the association hasn't negotiated user cancellation the cancel message will result in
				// the association being aborted - in which case confirm is called twice - the second time
				// dataToReceive and dataToSend will still be true so we need to reset to prevent onRead and onWrite being
				// called afterwards.
				dataToReceive = false;
				dataToSend = false;
			}
			
			base.confirm(stat);
		}
		
		public override void  onRead()
		{
			DcmMsgDimse _local = this;
			// Data is read only while the command is incomplete and still expects data. Otherwise
			// the toolkit handles the transport event.
			if (!isCompleted() && !_local.isCancelling() && dataToReceive)
			{
				if (readStream == null)
				{
					readStream = new DcmIO(DcmDicomTk.msgGetDataStream(peer));
				}
				receiveData(readStream);
				if (!dataToReceive)
				{
					// The stream is dropped when reading finishes, so a later read opens a fresh
					// one.
					readStream = null;
				}
			}
			else
			{
				base.onRead();
			}
		}
		
		public override void  onWrite()
		{
			DcmMsgDimse _local = this;
			if (!isCompleted() && !_local.isCancelling() && dataToSend)
			{
				if (writeStream == null)
				{
					writeStream = new DcmIO(DcmDicomTk.msgGetDataStream(peer));
				}
				sendData(writeStream);
			}
			else
			{
				base.onWrite();
			}
		}
		
		/// <summary> Indicate incoming idle state - sets up any pending cancel operation. </summary>
		public override void  onIdle()
		{
			DcmMsgDimse _local = this;
			_local.isCancelling();
		}
		
		/// <summary>Set up the revelant command elements as specified by the subclass</summary>
		[JavaFlags(0x4)]
		public virtual void  setCommandElements()
		{
			if (sopClass == null)
				throw new java.lang.IllegalStateException("Message SOP Class UID not specified");
			DcmDicomTk.msgSetCmdElementString(peer, DCMDELEM_SOP_CLASS, sopClass);
			if (sopInstanceUID != null)
				DcmDicomTk.msgSetCmdElementString(peer, DCMDELEM_SOP_INSTANCE, sopInstanceUID);
			if (priority != MSGPRI_NONE)
				DcmDicomTk.msgSetCmdElementInt(peer, DCMDELEM_PRIORITY, priority);
		}
		
		/// <summary> Gets the data to be send with the message</summary>
		/// <returns> writer object if there are outgoing attributes - null if not
		/// </returns>
		[JavaFlags(0x4)]
		public virtual DcmWriter getRequestData()
		{
			if (dataToSend && writer == null)
			{
				throw new java.lang.IllegalStateException("Request data is not set");
			}
			
			return writer;
		}
		
		/// <summary> Send the request data to the association.
		/// 
		/// </summary>
		/// <param name="sink">the stream to which the data is written
		/// </param>
		[JavaFlags(0x4)]
		public virtual void  sendData(DcmIO sink)
		{
			// The first call builds the write: it adds the Transfer Syntax UID (0002,0010), binds
			// the sink and closes the data set and update. Later calls resume the same writer
			// status.
			if (writerStatus == null)
			{
				DcmWriter sender = getRequestData();
				if (sender == null)
				{
					dataToSend = false;
					return ;
				}
				
				// need to make sure that the TS value is initialized (Transfer Syntax UID tag)
				sender.addAttribute(0x00020010, getTransferSyntax());
				sender.setDestination(sink);
				sender.endDataset();
				sender.endUpdate();
				writerStatus = sender.getResult();
			}
			
			// write returns true when finished, which clears dataToSend. Only a RuntimeException
			// state is rethrown, and that happens before the sink is disposed.
			if (!(dataToSend = !writerStatus.write()))
			{
				if (writerStatus.state() is java.lang.RuntimeException)
					throw (java.lang.RuntimeException) writerStatus.state();
				sink.dispose();
				writerStatus = null;
			}
		}
		
		/// <summary> Receive the message attribute info.
		/// 
		/// </summary>
		/// <param name="source">the stream from which the data is read
		/// 
		/// </param>
		[JavaFlags(0x4)]
		public virtual void  receiveData(DcmIO source)
		{
			// The first call starts reading into msgResult with the current transfer syntax. Later
			// calls continue the same read.
			if (readStatus == null)
			{
				DcmReader reader = new DcmReader();
				readStatus = reader.readDataSet(msgResult, source, getTransferSyntax());
			}
			
			if (!(dataToReceive = !readStatus.read()))
			{
				if (readStatus.state() is java.lang.RuntimeException)
					throw (java.lang.RuntimeException) readStatus.state();
				source.dispose();
				readStatus = null;
				// The command completes when the data set has been fully read.
				complete();
			}
		}
		
		/// <summary>Cancel send and receive operations </summary>
		public override void  cancel()
		{
			//  this one can be cancelled
			if (!isCompleted() && !cancelled && (type == CFIND_REQ || type == CMOVE_REQ))
			{
				//  tell the association to unblock - so that cancel can be handled
				cancelling = true;
				association.wakeUp();
			}
			else
			{
				// otherwise wimp out and try to cancel the assocition
				base.cancel();
			}
		}
		
		public override bool isCancelled()
		{
			return cancelled;
		}
		
		/// <summary> Add an attribute to the request data</summary>
		public virtual void  addRequestAttribute(int tag, System.Object value)
		{
			// Only commands that send data accept attributes. The writer is created on the first
			// attribute, in data-set-only mode with an open data set.
			if (!dataToSend)
			{
				throw new java.lang.IllegalStateException("Adding request attribute to a non-data command");
			}
			if (writer == null)
			{
				writer = new DcmWriter();
				writer.setDatasetOnly();
				writer.beginUpdate();
				writer.beginDataset(null);
			}
			
			writer.addAttribute(tag, value);
		}
		
		/// <returns> The AsyncResult.Listener
		/// </returns>
		private AsyncResult.Listener getListener()
		{
			return listener;
		}
		
		/// <summary>Partial result of a DIMSE command, passed to the listener
		/// of the host command before the final response.
		/// </summary>
		[JavaFlags(0x429)]
		public abstract class PartialResult:DcmAsyncResult
		{
			/// <returns> The identity, ie the association set on the outer class
			/// </returns>
			public override System.Object identity()
			{
				return host.association;
			}
			
			[JavaFlags(0x14)]
			public readonly DcmMsgDimse host;
			
			/// <summary>True if the partial result has been cancelled </summary>
			private bool cancelled;
			
			/// <summary>Creates a partial result with the given type - cf DcmMsgCommand.* </summary>
			public PartialResult(int type, DcmMsgDimse host):base(type)
			{
				cancelled = false;
				this.host = host;
				// Partial results created after a cancel was issued start out cancelled.
				cancelled = host.noPartialResults;
			}
			
			[JavaFlags(0x4)]
			public override void  complete()
			{
				
				// A cancelled partial result still completes, but the host's listener is not
				// notified.
				if (!cancelled)
					notify(host.getListener());
				
				base.complete();
			}
			
			public override void  cancel()
			{
				// Cancelling a partial result cancels the whole host command.
				host.cancel();
			}
			
			[JavaFlags(0x4)]
			public virtual void  next()
			{
			}

			/// <returns> Always returns true
			/// </returns>
			public override bool succeded()
			{
				return true;
			}
			
			/// <returns> true if the status received for the message command
			/// is to be interpreted as a warning or as an error. 
			/// </returns>
			public override bool isWarning()
			{
				return false;
			}
			
			public override bool isLastResult()
			{
				// A partial result is never the last result. Only the host's final response is.
				return false;
			}
			
			public override bool isCancelled()
			{
				return cancelled;
			}
		}
	}
}
