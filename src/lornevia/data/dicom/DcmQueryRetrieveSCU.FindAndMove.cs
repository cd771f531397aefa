using System;
using AsyncResult = lornevia.util.AsyncResult;

namespace lornevia.data.dicom
{
	public partial class DcmQueryRetrieveSCU
	{
		/// <summary>
		/// Performs a find with the keys set, in the study root or the patient root model.
		/// </summary>
		public virtual DcmOperationResult find(bool studyRoot, AsyncResult.Listener progressListener)
		{
			DcmFindCmd cmd = new DcmFindCmd(studyRoot ? SOPCLASS_STUDY_ROOT_FIND : SOPCLASS_PATIENT_ROOT_FIND);
			cmd.setMaxResults(maxResults);
			addKeys(cmd, studyRoot);
			return sendCommand(cmd, null, progressListener);
		}

		/// <summary>
		/// Moves the instances the keys select to the destination AE.
		/// </summary>
		public virtual DcmOperationResult move(System.String toAE, bool studyRoot, AsyncResult.Listener progressListener, bool autoRelease)
		{
			DcmMoveCmd cmd = new DcmMoveCmd(toAE, studyRoot ? SOPCLASS_STUDY_ROOT_MOVE : SOPCLASS_PATIENT_ROOT_MOVE);
			addKeys(cmd, studyRoot);
			return sendCommand(cmd, null, progressListener, autoRelease);
		}
	}
}
