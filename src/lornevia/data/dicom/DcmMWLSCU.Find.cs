using lornevia.util;
using System;

namespace lornevia.data.dicom
{
	public partial class DcmMWLSCU
	{
		/// <summary>
		/// Queries the worklist with the keys set; results come as partial results to the
		/// listener and in the operation's state.
		/// </summary>
		public virtual DcmOperationResult find(AsyncResult.Listener progressListener, bool releaseOnCompletion)
		{
			DcmFindCmd cmd = new DcmFindCmd(SOPCLASS_MWL_FIND);
			cmd.setMaxResults(maxResults);
			addKeys(cmd);
			return sendCommand(cmd, null, progressListener, releaseOnCompletion);
		}
	}
}
