/*
 * Serves the provider side of Storage Commitment Push. It accepts N-ACTION requests for the push
 * SOP class, hands each one to a pluggable committer, and later sends the outcome back as an
 * N-EVENT-REPORT. constructIndication creates a new NActionHandler for each matching request. That
 * handler's onIndication reads the committer under a lock, calls it with the request data and the
 * caller's AE title, and turns the returned CommitActionResponse into the action response.
 * notifyStorageCompletion runs separately through its own outbound SCU.
 */
using System;

using ms = com.ms.vjsharp.lang;

using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using lornevia.core;
using lornevia.data;

namespace lornevia.data.dicom
{
	/// <summary>
	/// StorageCommitmentSCP represents the server for the Storage Commitment (Push).
	/// </summary>
	public class DcmStorageCommitmentSCP : DcmSCP
	{

		/// <summary>
		/// The implementation decides the status of the action response. Returning null makes the
		/// response a success with no comment.
		/// </summary>
		public interface StorageCommiter
		{
			CommitActionResponse commitInstances(DcmSCActionInfo instances, String sourceAE);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
        public DcmStorageCommitmentSCP() : this(null)
		{

		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="ctx"></param> DicomContext
		public DcmStorageCommitmentSCP(DicomContext ctx)
			: base(ctx, "StorageCommitmentSCP")
		{
		}

		#region Data Member
		/// <summary>
		/// Each handler reads this field once per request, so replacing it affects only requests
		/// that have not yet read it.
		/// </summary>
		StorageCommiter commiter;
		#endregion Data Member

		public virtual void setStorageCommiter(StorageCommiter commiter)
		{
			lock(this){
				this.commiter = commiter;
			}
		}

		public override void onStart()
		{
			lock(this)
			{
			}
		}

	
		public override DcmMsgIndication constructIndication(int type, DicomAssociation assoc, String sopClassUID)
		{
			// Only this message type combined with the push SOP class UID is handled. Any other
			// type or SOP class gets null.
			if (type == 0x24 && sopClassUID != null && sopClassUID.Equals(DcmStorageCommitmentSCU.SOPCLASS_STORAGE_COMMITMET_PUSH))
			{
				return (new NActionHandler(this, assoc)).getIndication();
			}
			else
			{
				return null;
			}
		}

		public virtual DcmOperationResult notifyStorageCompletion(string remoteAE, DcmSCEventInfo result, AsyncResult.Listener progressListener)
		{
			// Each call builds a new notifier bound to this SCP's context and service name.
			return new CommitmentNotifier(context, serviceName).notifyCommitment(remoteAE, result, progressListener);
		}


		private class NActionHandler : DcmMsgIndication.IndicationProcessor
		{
			public NActionHandler(DcmStorageCommitmentSCP enclosingInstance, DicomAssociation assoc)
			{
				this.enclosingInstance = enclosingInstance;
				this.mutex = new object();
				ind = new lornevia.data.dicom.DcmActionInd(assoc, this);
			}

			DcmActionInd ind;
			readonly object mutex;
			private readonly DcmStorageCommitmentSCP enclosingInstance;

			public virtual lornevia.data.dicom.DcmActionInd getIndication()
			{
				return ind;
			}


			public virtual void  onIndication(DcmMsgIndication indication)
			{
				string sourceAE = indication.getAssociation().getRemoteAETitle();
				StorageCommiter commiter = null;
				DataSet reqdata = ind.getIndicationData();
				lock(mutex)
				{
					commiter = enclosingInstance.commiter;
				}
				// With no committer set, the request is answered with a processing failure, and
				// the request data is passed back with it.
				if (commiter == null)
				{
						ind.setResponse(Dicom.ProcessingFailure, "No handler to process the commit action", reqdata);
						return ;
				}
				CommitActionResponse commitResult = commiter.commitInstances(new DcmSCActionInfo(reqdata), sourceAE);
				if (commitResult == null)
				{
					// A null result is sent as status 0 with no comment.
					ind.setResponse(0x0000, null, reqdata);
				}
				else
				{
					ind.setResponse(commitResult.status, commitResult.comment, reqdata);
				}
			}

			public virtual void onCancelIndication(DcmMsgIndication indication)
			{
			}
		}

		public class CommitActionResponse
		{
			public readonly int status;
			public readonly string comment;

			/// <summary>
			/// The default response is status 0 with a null comment, and onIndication passes both
			/// through unchanged.
			/// </summary>
			public CommitActionResponse() : this(0, null)
			{
			}

			public CommitActionResponse(int status, string comment)
			{
				this.status = status;
				this.comment = comment;
			}
		}

		private class CommitmentNotifier:DcmSCU
		{
			public CommitmentNotifier(DicomContext ctx, string serviceName)
				: base(ctx, serviceName) { }

			/// <summary>
			/// Reports the commitment result (N-EVENT-REPORT) to the requesting AE on an
			/// association of its own, released when done: event type 1 when all instances
			/// were committed, 2 when some failed.
			/// </summary>
			public virtual DcmOperationResult notifyCommitment(string remoteAE, DcmSCEventInfo result, AsyncResult.Listener progressListener)
			{
				setRemoteAE(remoteAE);
				DcmEventCmd cmd = new DcmEventCmd(DcmStorageCommitmentSCU.SOPCLASS_STORAGE_COMMITMET_PUSH, DcmStorageCommitmentSCU.SOPINST_STORAGE_COMMITMENT_PUSH, result.hasFailures() ? 2 : 1);
				return sendCommand(cmd, result.getDataset(), progressListener, true);
			}
		}
	}
}
