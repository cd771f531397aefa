using System;
using lornevia.util;
using lornevia.core;
using lornevia.data.model;
using ms = com.ms.vjsharp.lang;

namespace lornevia.data.dicom
{
	/// <summary>
	/// Initiates an exchange of DICOM messages with a remote application entity to conduct storage commitment (push)
        /// services. The object requests the remote AE to do the commitment of the instances, either by event or
        /// completion handler the CompletionListener will notify about the status of the commit operation.
	/// </summary>
	public class DcmStorageCommitmentSCU:DcmSCU
	{
		/// <summary>
		/// Called for every incoming commitment event report, including ones rejected for a missing
		/// transaction UID.
		/// </summary>
		public interface CompletionListener
		{
			void onCommitCompletion(DcmSCEventInfo result);
		}
		public const string SOPCLASS_STORAGE_COMMITMET_PUSH = "1.2.840.10008.1.20.1";
		public const string SOPINST_STORAGE_COMMITMENT_PUSH = "1.2.840.10008.1.20.1.1";

		private const int COMMIT_ACTION_ID = 1;

		private DcmStorageCommitmentSCU.NotificationAcceptor eventListener;

		/// <summary>
		/// Constructs a DcmStorageCommitmentSCU
		/// </summary>
		/// <param name="listener"></param> Callback for the commit notification from remote system.
		/// This could be null if no asynchronous notification is expected.
		public DcmStorageCommitmentSCU(DcmStorageCommitmentSCU.CompletionListener listener)
			: this(listener, null)
		{
		}

		/// <summary>
		/// Constructs a DcmStorageCommitmentSCU
		/// </summary>
		/// <param name="context"></param> The context under which the DcmStorageCommitmentSCU should work.
		/// <param name="listener"></param> Callback for the commit notification from remote system.
		/// This could be null if no asynchronous notification is expected.
		public DcmStorageCommitmentSCU(DcmStorageCommitmentSCU.CompletionListener listener, DicomContext context)
			: base(context, "StorageCommitmentSCU")
		{
			// The acceptor shares the service name and context but runs only between
			// startCommitEventListener and stopCommitEventListener.
			eventListener = new DcmStorageCommitmentSCU.NotificationAcceptor(context, "StorageCommitmentSCU", listener);
		}

		public virtual DcmOperationResult commit(DcmSCActionInfo instances)
		{
			return commit(instances, null);
		}

		/// <summary>
		/// Asks the remote AE (N-ACTION) to commit the storage of the listed instances; the
		/// outcome comes later as an event report to the completion listener.
		/// </summary>
		public virtual DcmOperationResult commit(DcmSCActionInfo instances, AsyncResult.Listener progressListener)
		{
			DcmActionCmd cmd = new DcmActionCmd(SOPCLASS_STORAGE_COMMITMET_PUSH, SOPINST_STORAGE_COMMITMENT_PUSH, COMMIT_ACTION_ID);
			return sendCommand(cmd, instances.getDataset(), progressListener);
		}

		public virtual void startCommitEventListener()
		{
			eventListener.activate();
		}

		public virtual void stopCommitEventListener()
		{
			eventListener.stop();
		}


		private class NotificationAcceptor:DcmSCP, DcmMsgIndication.IndicationProcessor
		{
			public NotificationAcceptor(DicomContext ctx, string service, DcmStorageCommitmentSCU.CompletionListener listener)
				:base(ctx, service)
			{
				this.completionListener = listener;
			}


			public override void onStart()
			{
			}


			public override DcmMsgIndication constructIndication(int type, DicomAssociation assoc, String sopClassUID)
			{
				// Type 0x30 with the push SOP class is the only event accepted. A null sopClassUID
				// throws here, unlike the null check in the SCP.
				if (type == 0x30 && sopClassUID.Equals(SOPCLASS_STORAGE_COMMITMET_PUSH))
				{
					return new DcmEventInd(assoc, this);
				}
				else
				{
					return null;
				}
			}

			public virtual void  onIndication(DcmMsgIndication indication)
			{
				DcmEventInd request = (DcmEventInd) indication;
				DcmSCEventInfo result = new DcmSCEventInfo(indication.getIndicationData());
				
				// The status is set before the listener runs, so a slow or throwing listener
				// cannot hold back the reply to the remote system.
				if (result.getTransactionUID() == null)
				{
					request.setResponse(0x0120, "Missing Transaction UID", null);
				}
				else
				{
					request.setResponse(0x0000, null, null);
				}
				if (completionListener != null)
					completionListener.onCommitCompletion(result);
			}

			public virtual void onCancelIndication(DcmMsgIndication indication)
			{
			}
			

			private readonly DcmStorageCommitmentSCU.CompletionListener completionListener;
		}
	}
}
