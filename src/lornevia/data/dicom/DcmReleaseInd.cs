using System;
using com.ms.vjsharp.cor;
using DataSet = lornevia.data.model.DataSet;
namespace lornevia.data.dicom
{
	
	/// <summary> 
	/// The association release, RELEASE-RQ, indication.
	/// </summary>
	public class DcmReleaseInd:DcmMsgIndication
	{
		public const int typeID = 52;
		
		/// <summary> 
		/// Creates a indication of the received command.
		/// </summary>
		public DcmReleaseInd(DicomAssociation assoc):base(assoc, typeID, null)
		{
		}
		
		/// <summary> 
		/// Processes indication. Always accept, and send response and
		/// release.
		/// </summary>
		[JavaFlags(0x4)]
		public override void  processIndication()
		{
			// Sends primitive 53 first, then completes, then releases. Releasing before the send
			// would leave no association to answer on.
			DcmDicomTk.msgSendAssocPrimitive(peer, 53);
			complete();
			assoc.release();
		}
		
		/// <summary> 
		/// Returns response command primitive.
		/// 
		/// </summary>
		/// <returns> the response command primitive, or zero if no response.
		/// 
		/// </returns>
		[JavaFlags(0x4)]
		public override int getResponsePrimitive()
		{
			// Returns zero because the response primitive has already been sent directly in
			// processIndication.
			return 0;
		}
		
		/// <summary> 
		/// Returns a string representation of this object.
		/// 
		/// </summary>
		/// <returns> a string representation of this object.
		/// </returns>
		public override System.String ToString()
		{
			return "Release Indication";
		}
	}
}
