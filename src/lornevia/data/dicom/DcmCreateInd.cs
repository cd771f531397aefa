using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.data.dicom {
	
	public class DcmCreateInd:DcmMsgIndication {
		public const int typeID = 40;
		
		private System.String reqSopUid;
		private System.String respSopUid;

		
		/// <summary> Returns the SOP Instance UID of the created object.
		/// 
		/// If there is no UID from the initiator, then the service user or the
		/// service class provider may assign a UID. 
		/// </summary>
		/// <returns> SOP Instance UID or null
		/// </returns>
		public virtual System.String getSopUid() {
			// A non-empty UID from the requester wins; otherwise the UID generated locally while
			// reading the command is used.
			return (reqSopUid == null || reqSopUid.Length <= 0)?respSopUid:reqSopUid;
		}
		
		
		/// <summary> Create a DICOM N-CREATE indication.
		/// </summary>
		/// <param name="assoc">DICOM association of this service
		/// </param>
		/// <param name="handler">Object handling this service
		/// </param>
		/// <exception cref="DcmException"> DICOM syntactical or semantical error
		/// </exception>
		public DcmCreateInd(DicomAssociation assoc, IndicationProcessor handler) : base(assoc, 40, handler) {
		}
		
		/// <summary> Returns the DIMSE primitive required for a response.
		/// 
		/// In case of an N-service the DIMSE primitive of a response is the
		/// request primitive value incremented by one. Returning 0  indicates
		/// that no response is due. 
		/// </summary>
		/// <returns> primitive, null if no response should be send
		/// </returns>
		[JavaFlags(4)]
		public override int getResponsePrimitive() {
			return 41;
		}
		
		
		/// <summary> Obtains all command value elements from DIMSE.
		/// 
		/// This is an internal access method which should be implemented by all
		/// messages.
		/// </summary>
		/// <returns> internal code array of the sent command elements
		/// </returns>
		[JavaFlags(4)]
		public override int[] getCommandElements() {
			reqSopUid = DcmDicomTk.msgGetCommandElementString(peer, 1);
			// Draws a new instance UID only when the requester sent none, so the response can
			// report it.
			if (reqSopUid == null || reqSopUid.Length == 0)
				respSopUid = ((UIDGenerator)lornevia.core.ContextBroker.bindToObject("#UIDGenerator")).getNextUID();
			// Command elements read by this indication: 0 and 1.
			return new int[]{0, 1};
		}
		
		public override void  setResponse(int status, System.String comment, DataSet data) {
			// Sends the generated UID in the response; it stays null when the requester supplied
			// one, and then no UID element is set.
			post(new DcmCreateInd.NCreateResult(status, this.respSopUid, comment, data));
		}
		
		
		[JavaFlags(42)]
		private class NCreateResult:Result {
			private System.String sopInstUid;
			
			
			public NCreateResult(int status, System.String sopInstUid, System.String errorComment, DataSet data) : base(status, data, errorComment, true, true) {
				this.sopInstUid = sopInstUid;
			}
			
			/// <summary> Sets all command value elements as required for the respone type and status.</summary>
			//@Override
			[JavaFlags(4)]
			public override void  setCommandElements() {
				if (sopInstUid != null)
					DcmDicomTk.msgSetCmdElementString(host.peer, 1, sopInstUid);
			}
		}
	}
}
