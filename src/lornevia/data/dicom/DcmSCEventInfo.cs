/*
 * Wraps the event information dataset of a storage commitment and reads back its failed instances.
 * Failures are stored through the base addInstance together with their reason and read from the
 * sequence at tag 0x81198, while the retrieve AE title lives at 0x80054.
 */
using System;
using com.ms.vjsharp.cor;
using DataSet = lornevia.data.model.DataSet;
using SequenceAttribute = lornevia.data.model.SequenceAttribute;
namespace lornevia.data.dicom
{
	
	/// <summary> 
	/// StorageCommitment Event information
	/// To indicate for Data Set Type List String value (0000,0901)
	/// 1 - Structure Study 
	/// 2 - for all Study
	/// 3 - Structure for Single Object 
	/// 4 - Structyre for list of Object
	/// </summary>
	public class DcmSCEventInfo:DcmStorageCommitmentInfo
	{
		
		public DcmSCEventInfo()
		{
		}
		
		public DcmSCEventInfo(DataSet info):base(info)
		{
		}
		
		[JavaFlags(0x4)]
		public override System.String getDatasetName()
		{
			return "dicom:NEventInformation";
		}
		
		public virtual bool hasFailures()
		{
			return getFailedInstanceCount() > 0;
		}
		
		public virtual void  setRetrieveAETitle(System.String ae)
		{
			addAttribute(0x80054, ae);
		}
		
		public virtual System.String getRetrieveAETitle()
		{
			return getDataset().getStringAt(0x80054, 0, null);
		}
		
		public virtual void  addFailedInstance(FailedInstanceReference inst)
		{
			addInstance(inst, inst.failureReason);
		}
		
		public virtual int getFailedInstanceCount()
		{
			// A missing sequence counts as zero, which is also what makes hasFailures false.
			lornevia.data.model.DataAttribute attr = getDataset().@get(0x81198);
			return attr != null ? attr.size() : 0;
		}
		
		public virtual FailedInstanceReference getFailedInstance(int index)
		{
			SequenceAttribute failInsts = (SequenceAttribute) getDataset().@get(0x81198);
			// A missing sequence or an index at or past its size returns null instead of throwing.
			if (failInsts == null || failInsts.size() <= index)
				return null;
			DataSet set = failInsts.@get(index);
			// Missing class or instance UIDs come back as null, and a missing reason as -1.
			return new FailedInstanceReference(set.getStringAt(0x81150, 0, null), set.getStringAt(0x81155, 0, null), set.getIntAt(0x81197, 0, -1));
		}
		[JavaFlags(0x29)]
		public class FailedInstanceReference:DcmStorageCommitmentInfo.InstanceReference
		{
			public readonly int failureReason;
			public FailedInstanceReference(System.String sopClass, System.String sopInstance, int reason):base(sopClass, sopInstance)
			{
				failureReason = reason;
			}
		}
	}
}
