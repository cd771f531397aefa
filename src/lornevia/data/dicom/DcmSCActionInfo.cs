using System;
using com.ms.vjsharp.cor;
using DataSet = lornevia.data.model.DataSet;
namespace lornevia.data.dicom
{
	
    /// <summary> 
	/// General DCNM Action (see StorageCommitmentPush) (not fully inplement  due to inconsistence in the DICOM Doc)
	/// To indicate for Data Set Type List String value (0000,0901)
	/// 1 - Structure Study 
	/// 2 - for all Study
	/// 3 - Structure for Single Object 
	/// 4 - Structyre for list of Object
	/// </summary>
	public class DcmSCActionInfo:DcmStorageCommitmentInfo
	{
		
		/// <summary>
		/// Holds storage commitment action data. The dataset name below decides which dataset
		/// definition it maps to.
		/// </summary>
		public DcmSCActionInfo():base()
		{
		}
		
		public DcmSCActionInfo(DataSet info):base(info)
		{
		}
		
		[JavaFlags(0x4)]
		public override System.String getDatasetName()
		{
			// This name selects the dataset definition used for N-ACTION information.
			return "dicom:NActionInformation";
		}
	}
}
