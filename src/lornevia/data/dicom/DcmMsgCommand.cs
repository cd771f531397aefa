using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.data.dicom
{
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.util;
	
	/// <summary>
	/// Base class of a DICOM message command<p>
	/// 
	/// A message command has a request and a response side.<br>
	/// On the request side it takes the parameters that form the command<br>
	/// On the response side it returns an object that keeps the outcome<br>
	/// <br>
	/// This implementation is asynchronous.<br>
	/// The asynchronous behaviour follows the pattern of AsyncResult
	/// where the response is of type DcmMsgResult<br>
	/// The command is carried by a DicomAssociation to which it subscribes
	/// as a transport listener once it has been sent.
	/// <p>
	/// 
	/// @see DcmMsgResult
	/// @see AsyncResult
	/// @see AsyncResult.Listener
	/// 
	/// </summary>
	[JavaFlags(0x420), JavaInterfaces("1;lornevia/data/dicom/DicomAssociation+TransportListener;")]
	public abstract class DcmMsgCommand:DcmAsyncResult, DicomAssociation.TransportListener
	{
		/// <summary>Handle of the message in the DICOM toolkit. </summary>
#pragma warning disable 0109
		[JavaFlags(0x4)]
		public long peer;
#pragma warning restore 0109
		
		/// <summary>The association used to carry this message. </summary>
		[JavaFlags(0x4)]
		public DicomAssociation association;
		
		/// <summary>This message may be part of a composite command.
		/// If so the parent refers to the command that spawned it
		/// </summary>
		[JavaFlags(0x44)]
		public volatile DcmMsgCommand parent;
		/// <summary>Identifiers of the command elements</summary>
		[JavaFlags(0x1C)]
		public const int DCMDELEM_SOP_CLASS = 0;
		[JavaFlags(0x1C)]
		public const int DCMDELEM_SOP_INSTANCE = 1;
		[JavaFlags(0x1C)]
		public const int DCMDELEM_PRIORITY = 2;
		[JavaFlags(0x1C)]
		public const int DCMDELEM_MOVE_AETITLE = 3;
		[JavaFlags(0x1C)]
		public const int DCMDELEM_EVENT_TYPE = 4;
		[JavaFlags(0x1C)]
		public const int DCMDELEM_ACTION_TYPE = 5;
		[JavaFlags(0x1C)]
		public const int DCMDELEM_ATTR_LIST = 6;
		[JavaFlags(0x1C)]
		public const int DCMDELEM_ERROR_COMMENT = 7;
		[JavaFlags(0x1C)]
		public const int DCMDELEM_ERROR_ATTR_LIST = 8;
		[JavaFlags(0x1C)]
		public const int DCMDELEM_ERROR_ID = 9;
		/// <summary>Message primitives</summary>
		[JavaFlags(0x1C)]
		public const int NONE = 0;
		[JavaFlags(0x1C)]
		public const int ASSOC_REQ = 1;
		[JavaFlags(0x1C)]
		public const int ASSOC_IND = 2;
		[JavaFlags(0x1C)]
		public const int ACCEPT_RSP = 3;
		[JavaFlags(0x1C)]
		public const int ACCEPT_CONF = 4;
		[JavaFlags(0x1C)]
		public const int REJECT_RESP = 5;
		[JavaFlags(0x1C)]
		public const int REJECT_CONF = 6;
		[JavaFlags(0x1C)]
		public const int CSTORE_REQ = 9;
		[JavaFlags(0x1C)]
		public const int CSTORE_IND = 10;
		[JavaFlags(0x1C)]
		public const int CSTORE_RSP = 11;
		[JavaFlags(0x1C)]
		public const int CSTORE_CNF = 12;
		[JavaFlags(0x1C)]
		public const int CFIND_REQ = 13;
		[JavaFlags(0x1C)]
		public const int CFIND_IND = 14;
		[JavaFlags(0x1C)]
		public const int CFIND_RSP = 15;
		[JavaFlags(0x1C)]
		public const int CFIND_CNF = 16;
		[JavaFlags(0x1C)]
		public const int CMOVE_REQ = 17;
		[JavaFlags(0x1C)]
		public const int CMOVE_IND = 18;
		[JavaFlags(0x1C)]
		public const int CMOVE_RSP = 19;
		[JavaFlags(0x1C)]
		public const int CMOVE_CNF = 20;
		[JavaFlags(0x1C)]
		public const int CECHO_REQ = 21;
		[JavaFlags(0x1C)]
		public const int CECHO_IND = 22;
		[JavaFlags(0x1C)]
		public const int CECHO_RSP = 23;
		[JavaFlags(0x1C)]
		public const int CECHO_CNF = 24;
		[JavaFlags(0x1C)]
		public const int CCANCEL_REQ = 25;
		[JavaFlags(0x1C)]
		public const int CCANCEL_IND = 26;
		[JavaFlags(0x1C)]
		public const int NGET_REQ = 27;
		[JavaFlags(0x1C)]
		public const int NGET_IND = 28;
		[JavaFlags(0x1C)]
		public const int NGET_RSP = 29;
		[JavaFlags(0x1C)]
		public const int NGET_CNF = 30;
		[JavaFlags(0x1C)]
		public const int NSET_REQ = 31;
		[JavaFlags(0x1C)]
		public const int NSET_IND = 32;
		[JavaFlags(0x1C)]
		public const int NSET_RSP = 33;
		[JavaFlags(0x1C)]
		public const int NSET_CNF = 34;
		[JavaFlags(0x1C)]
		public const int NACTION_REQ = 35;
		[JavaFlags(0x1C)]
		public const int NACTION_IND = 36;
		[JavaFlags(0x1C)]
		public const int NACTION_RSP = 37;
		[JavaFlags(0x1C)]
		public const int NACTION_CNF = 38;
		[JavaFlags(0x1C)]
		public const int NCREATE_REQ = 39;
		[JavaFlags(0x1C)]
		public const int NCREATE_IND = 40;
		[JavaFlags(0x1C)]
		public const int NCREATE_RSP = 41;
		[JavaFlags(0x1C)]
		public const int NCREATE_CNF = 42;
		[JavaFlags(0x1C)]
		public const int NDELETE_REQ = 43;
		[JavaFlags(0x1C)]
		public const int NDELETE_IND = 44;
		[JavaFlags(0x1C)]
		public const int NDELETE_RSP = 45;
		[JavaFlags(0x1C)]
		public const int NDELETE_CNF = 46;
		[JavaFlags(0x1C)]
		public const int NEVENT_REQ = 47;
		[JavaFlags(0x1C)]
		public const int NEVENT_IND = 48;
		[JavaFlags(0x1C)]
		public const int NEVENT_RSP = 49;
		[JavaFlags(0x1C)]
		public const int NEVENT_CNF = 50;
		[JavaFlags(0x1C)]
		public const int RELEASE_REQ = 51;
		[JavaFlags(0x1C)]
		public const int RELEASE_IND = 52;
		[JavaFlags(0x1C)]
		public const int RELEASE_RSP = 53;
		[JavaFlags(0x1C)]
		public const int RELEASE_CNF = 54;
		[JavaFlags(0x1C)]
		public const int ABORT_REQ = 55;
		[JavaFlags(0x1C)]
		public const int ABORT_IND = 56;

		/// <summary>Priority value meaning that no priority element is sent
		/// with the command.
		/// </summary>
		public const int MSGPRI_NONE = - 1;

		/// <summary>Constant identifying low priority message</summary>
		public const int MSGPRI_LOW = 0;

		/// <summary>Constant identifying medium priority message</summary>
		public const int MSGPRI_MEDIUM = 1;

		/// <summary>Constant identifying high priority message</summary>
		public const int MSGPRI_HIGH = 2;
		
		/// <summary>Status of a cancelled command</summary>
		protected const int STATUS_CANCELLED = 0xFE00;
		
		/// <summary>Status of a command that could not be processed</summary>
		protected const int STATUS_FAILED = 0xC000;
		
		/// <summary>Implicit VR Little Endian transfer syntax</summary>
		protected const System.String TS_IMPLICIT_VR_LITTLE_ENDIAN = "1.2.840.10008.1.2";
		
		/// <summary>Explicit VR Little Endian transfer syntax</summary>
		protected const System.String TS_EXPLICIT_VR_LITTLE_ENDIAN = "1.2.840.10008.1.2.1";
		
		/// <summary>Result attribute holding the status</summary>
		private const int TAG_STATUS = 0x0900;
		
		/// <summary>Result attribute holding the status message</summary>
		private const int TAG_STATUS_MESSAGE = 0x0902;
		
		/// <summary>Creates a new command of a given type. </summary>
		public DcmMsgCommand(int type) : base(type)
		{
			// A peer of 0 means there is no toolkit handle yet. setPeer supplies the handle once
			// the association hands the message over.
			peer = 0L;
			parent = null;
		}
		
		/// <summary>
		/// Parent command may be set via this method. 
		/// </summary>
		/// <param name="cmd">The command that has spawned the creation of
		/// this command.
		/// </param>
		[JavaFlags(0x4)]
		public virtual void  setParent(DcmMsgCommand cmd)
		{
			parent = cmd;
		}

		/// <summary>Cancellation of a message command aborts the association
		/// and confirms the command as cancelled
		/// </summary>
		public override void  cancel()
		{
			// A completed command ignores cancel. Otherwise the association is aborted before
			// confirming, so no further transport events drive this message, and the result then
			// carries status 0xFE00.
			if (isCompleted())
				return ;
			
			if (association != null)
			{
				association.abort();
			}
			confirm(STATUS_CANCELLED, "Operation cancelled");
		}
		
		/// <summary>Returns the transfer-syntax associated with this command. </summary>
		public virtual System.String getTransferSyntax()
		{
			return (TS_IMPLICIT_VR_LITTLE_ENDIAN);
		}
		
		/// <returns> SOP Class UID </returns>
		public virtual System.String getSopClassUID()
		{
			return null;
		}
		
		/// <summary>Sends the message within an association. </summary>
		[JavaFlags(0x4)]
		public virtual void  send(DicomAssociation assoc)
		{
			if (isCompleted())
				return ;
			
			association = assoc;
			// With a null or released association the command completes at once with a failure
			// instead of subscribing, so the caller always receives a completion.
			if (association == null || association.released())
			{
				confirm(STATUS_FAILED, "The association is closed");
			}
			else
			{
				// Once subscribed, the association's transport callbacks drive the message.
				assoc.subscribe(this);
			}
		}
		
		/// <summary>Sets the message status to error and invokes confirm to
		/// complete the message
		/// </summary>
		public virtual void  fail(java.lang.Exception ex)
		{
			// The exception is stored before confirm so it is already set when completion is
			// reported.
			exception = ex;
			confirm(STATUS_FAILED);
		}
		
		/// <returns> The name of the common data-set to be used for returning results
		/// @see DcmMsgResult
		/// 
		/// </returns>
		[JavaFlags(0x4)]
		public virtual System.String getDataSetName()
		{
			return "dicom:DcmMsgResult";
		}
		
		/// <summary>Identity is the association used to carry this message. </summary>
		public override System.Object identity()
		{
			return association;
		}
		
		/// <summary>Passes on to the parent command, if any.</summary>
		[JavaFlags(0x4)]
		public virtual void  next()
		{
			if (parent != null)
				parent.next();
		}
		
		/// <summary> Confirm the command with the given status</summary>
		[JavaFlags(0x4)]
		public virtual void  confirm(int stat)
		{
			confirm(stat, null);
		}
		
		/// <summary> Confirm the command with the given status and status message</summary>
		[JavaFlags(0x4)]
		public virtual void  confirm(int stat, System.String msg)
		{
			// The result data set is created on first use from the definition named by
			// getDataSetName. Every confirm overwrites the status. The message is written only
			// when it is non-null, so an earlier message is kept.
			if (msgResult == null)
				msgResult = new DataSet(ContextBroker.infospace().getDataSetDefinition(getDataSetName()));
			
			msgResult.set(TAG_STATUS, new java.lang.Integer(stat));
			if (msg != null)
				msgResult.set(TAG_STATUS_MESSAGE, msg);
			complete();
		}
		
		/// <summary>Completes the message command and then calls next</summary>
		[JavaFlags(0x4)]
		public override void  complete()
		{
			// The command completes first and then calls next, so a parent sees this command as
			// finished.
			base.complete();
			next();
		}
		
		/// <summary>Returns true if the command is completed and its association released,
		/// otherwise asks the parent command if there is one.
		/// </summary>
		public override bool isLastResult()
		{
			// A command that is completed with a released association is the last result.
			// Otherwise a parent decides, and without a parent the answer is true.
			if (isCompleted() && association != null && association.released())
			{
				return true;
			}
			else if (parent != null)
			{
				return (parent.isLastResult());
			}
			return true;
		}
		
		/// <summary> Indicates if the status received for the message command
		/// is to be interpreted as a warning or as an error.
		/// </summary>
		public override bool isWarning()
		{
            return false;
		}
		
		public virtual void  onPrimitive(int prim)
		{
			// ABORT_IND is the expected abort. Any other primitive arriving here is also recorded
			// as an exception. Both cases abort the association and fail the command.
			if (prim != ABORT_IND)
				exception = new java.lang.IllegalStateException("Unexpected primitive - " + prim);
			association.abort();
			confirm(STATUS_FAILED, "Association aborted on " + this);
		}
		
		public virtual void  setPeer(long peer)
		{
			this.peer = peer;
			// The handle is stored before the primitive is sent because later transport events use
			// it.
			DcmDicomTk.msgSendAssocPrimitive(peer, type);
		}
		
		public virtual void  onRead()
		{
			DcmDicomTk.msgTransportEvent(peer, DcmDicomTk.TCONN_READABLE);
		}
		
		public virtual void  onWrite()
		{
			DcmDicomTk.msgTransportEvent(peer, DcmDicomTk.TCONN_WRITEABLE);
		}
		public virtual void  onIdle()
		{
		}
		
		public virtual bool isActive()
		{
			return (!isCompleted());
		}
		
		/// <summary>
		/// True for the indication primitives listed: association, release, every C and N service,
		/// and others. CCANCEL_IND and ABORT_IND are not included.
		/// </summary>
		public static bool isIndication(int primitive)
		{
			return (primitive == ASSOC_IND || primitive == NGET_IND || primitive == NSET_IND || primitive == NACTION_IND || primitive == NCREATE_IND || primitive == NDELETE_IND || primitive == NEVENT_IND || primitive == CFIND_IND || primitive == CMOVE_IND || primitive == CSTORE_IND || primitive == CECHO_IND || primitive == RELEASE_IND);
		}
	}
}
