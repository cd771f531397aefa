namespace lornevia.data.dicom
{
	using lornevia.data.model;
	using lornevia.util;
	
	/// DICOM Modality Performed Procedure Step SCU
	public class DcmMPPSSCU : DcmSCU
	{
		/// <summary> 
		/// SOP Class UID for Modality Performed Procedure Step<BR>
		/// 
		/// N-CREATE, N-SET, N-GET operations can be performed<BR>
		/// SOP Instance UID is defined by an AE
		/// </summary>
		public const System.String SOPCLASS_MPPS = "1.2.840.10008.3.1.2.3.3";
		
		/// <summary> 
		/// SOP Class UID for Modality Performed Procedure Step RETRIEVE
		/// 
		/// N-GET operations can be performed<BR>
		/// SOP Instance UID is given
		/// </summary>
		public const System.String SOPCLASS_MPPS_RETRIEVE = "1.2.840.10008.3.1.2.3.4";
		
		/// <summary> 
		/// SOP Class UID for Modality Performed Procedure Step NOTIFICATION
		/// 
		/// N-EVENT-REPORT operations can be performed<BR>
		/// SOP Instance UID is given
		/// </summary>
		public const System.String SOPCLASS_MPPS_NOTIFICATION = "1.2.840.10008.3.1.2.3.5";
		
		/// <summary> Creates a MPPS SCU.</summary>
		public DcmMPPSSCU() : this(null)
		{
		}
		
		/// <summary> Creates a MPPS SCU with the given context object.</summary>
		public DcmMPPSSCU(DicomContext context) : base(context, "MPPSSCU")
		{
		}
		
		public virtual DcmOperationResult createMPPS(DataSet mpps)
		{
			return createMPPS(mpps, null, null);
		}
		
		/// <summary>
		/// A null or empty data set is refused before anything is sent, so an N-CREATE never goes
		/// out without attributes. A null sopInstanceUID is passed to the command unchanged.
		/// </summary>
		public virtual DcmOperationResult createMPPS(DataSet mpps, System.String sopInstanceUID, AsyncResult.Listener progressListener)
		{
			if ((System.Object) mpps == null || mpps.size() == 0)
				throw new java.lang.IllegalStateException("N-CREATE: MPPS attributes are missing");
			
			return (sendCommand(new DcmCreateCmd(SOPCLASS_MPPS, sopInstanceUID), mpps, progressListener));
		}
		
		public virtual DcmOperationResult setMPPS(DataSet mpps, System.String sopInstanceUID)
		{
			return setMPPS(mpps, sopInstanceUID, null);
		}
		
		/// <summary>
		/// Same precondition as the create: an N-SET must carry at least one attribute.
		/// sopInstanceUID names the step being updated.
		/// </summary>
		public virtual DcmOperationResult setMPPS(DataSet mpps, System.String sopInstanceUID, AsyncResult.Listener progressListener)
		{
			if ((System.Object) mpps == null || mpps.size() == 0)
				throw new java.lang.IllegalStateException("N-SET: MPPS attributes are missing");
			
			return (sendCommand(new DcmSetCmd(SOPCLASS_MPPS, sopInstanceUID), mpps, progressListener));
		}
		
		public virtual DcmOperationResult getMPPS(System.String sopInstanceUID)
		{
			return getMPPS(sopInstanceUID, null, null);
		}
		
		/// <summary>
		/// N-GET sends no data set. The attribute list is added only when it is non-empty, so null
		/// and an empty array both send the request without a list.
		/// </summary>
		public virtual DcmOperationResult getMPPS(System.String sopInstanceUID, AsyncResult.Listener progressListener, int[] attributes)
		{
			DcmGetCmd cmd = new DcmGetCmd(SOPCLASS_MPPS_RETRIEVE, sopInstanceUID);
			
			if (attributes != null && attributes.Length > 0)
				cmd.addAttributeTags(attributes);
			
			return (sendCommand(cmd, null, progressListener));
		}
	}
}
