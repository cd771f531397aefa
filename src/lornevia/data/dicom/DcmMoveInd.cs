/*
 * Server side of a C-MOVE. It reads the move destination AE, then posts MoveResult responses.
 * Progress goes out as pending 0xff00 with counters, and the final status with failed instances.
 * After a cancel primitive, progress is suppressed and the final status is forced to 0xfe00.
 */
namespace lornevia.data.dicom
{
	using System;
	using lornevia.util;
	using lornevia.data.model;
	using lornevia.core;
	
	/// <summary>
	/// DcmMoveInd
	/// </summary>
	public partial class DcmMoveInd:DcmMsgIndication
	{
		public const int typeID = 18;
		private System.String moveDestination;
		private bool cancelResponse;
		
		public DcmMoveInd(DicomAssociation assoc, IndicationProcessor handler):base(assoc, typeID, handler)
		{
			// Stays empty until getCommandElements has read command element 3.
			moveDestination = "";
			cancelResponse = false;
		}
		public override System.String getDatasetName()
		{
			return "dicom:CFindIdentifier";
		}
		override public int getResponsePrimitive()
		{
			return 19;
		}
		
		/// <summary> Returns the AE title specified in the move request by the client
		/// </summary>
		/// <returns> a String containing that AE title as it was sent in
		/// the request
		/// 
		/// </returns>
		public virtual System.String getMoveDestinationAE()
		{
			return moveDestination;
		}
		override public int[] getCommandElements()
		{
			// Side effect: getMoveDestinationAE returns the real value only after this call.
			moveDestination = DcmDicomTk.msgGetCommandElementString(peer, 3);
			return new int[]{0, 2};
		}
		public override void  onPrimitive(int primitive)
		{
			if (primitive == 26)
			{
				// The flag is set before posting null and notifying the handler, so later progress
				// is dropped and the final status becomes 0xfe00.
				if (!isCompleted())
				{
					cancelResponse = true;
					post(null);
					handler.onCancelIndication(this);
				}
				return ;
			}
			base.onPrimitive(primitive);
		}
		
		public override void  setResponse(int status, System.String comment, DataSet id)
		{
			// id is ignored, and with no progress the four counters are sent as zeros.
			post(new MoveResult(status, null, comment, null));
		}
		
		
		public virtual void  transferFinished(int status, System.String[] failedSOPInstances, System.String comment, MoveProgress stat)
		{
			if (cancelResponse)
			{
				status = 0xfe00;
			}
			post(new MoveResult(status, failedSOPInstances, comment, stat));
		}
		public virtual void  transferProgress(MoveProgress stat)
		{
			if (!cancelResponse)
			{
				post(new MoveResult(0xff00, null, null, stat));
			}
		}
		private partial class MoveResult:Result
		{
			private MoveProgress progress;
			override public void  setCommandElements()
			{
				// Without progress, remaining, completed, failed and warning are all sent as 0.
				if (progress == null)
				{
					progress = new MoveProgress(0, 0, 0, 0);
				}
				DcmDicomTk.msgSetMoveInfo(host.peer, progress.remaining, progress.completed, progress.failed, progress.warning);
			}
		}
		public class MoveProgress
		{
			public readonly int remaining;
			public readonly int completed;
			public readonly int failed;
			public readonly int warning;
			
			public MoveProgress(int remaining, int completed, int failed, int warning)
			{
				this.remaining = remaining;
				this.completed = completed;
				this.failed = failed;
				this.warning = warning;
			}
		}
	}
}
