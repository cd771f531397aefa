namespace lornevia.data.dicom
{
	using System;
	using lornevia.data.model;
	using lornevia.core;

	public partial class DcmMoveInd
	{
		private partial class MoveResult
		{
			/// <summary>
			/// A move response: pending (0xff00) responses carry only the sub-operation counts,
			/// the final one ends the indication and lists the SOP instances that failed
			/// (Failed SOP Instance UID List, 0008,0058). A newer response replaces one not yet
			/// sent.
			/// </summary>
			public MoveResult(int status, System.String[] failedSOPInstances, System.String comment, MoveProgress progress)
				: base(status, failed(failedSOPInstances), comment, true, status != 0xff00)
			{
				this.progress = progress;
			}

			private static DataSet failed(System.String[] failedSOPInstances)
			{
				if (failedSOPInstances == null || failedSOPInstances.Length == 0)
				{
					return null;
				}
				DataSet id = ContextBroker.infospace().createDataSet("dicom:CFindIdentifier");
				for (int i = 0; i < failedSOPInstances.Length; i++)
				{
					id.add(0x00080058, failedSOPInstances[i]);
				}
				return id;
			}
		}
	}
}
