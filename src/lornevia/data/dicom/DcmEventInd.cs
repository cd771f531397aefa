using System;
using com.ms.vjsharp.cor;
using java.lang;
using lornevia.data.model;

namespace lornevia.data.dicom {
	
	/// <summary> The class DcmEventInd contains the implementation of the N-EVENT service.
	/// </summary>
	public class DcmEventInd:DcmMsgIndication {
		
		public const int typeID = 48;
		
		private int eventID;
		
		
		/// <summary> Create an N-EVENT REPORT service indication.
		/// 
		/// </summary>
		/// <param name="assoc"> the association, over which the message has been
		/// received
		/// </param>
		/// <param name="handler"> object to handle the event indication
		/// </param>
		public DcmEventInd(DicomAssociation assoc, IndicationProcessor handler) : base(assoc, 48, handler) {
			// -1 until getCommandElements has read the event ID.
			eventID = - 1;
		}
		
		/// <summary> Returns the type of the data set to be received.
		/// </summary>
		/// <returns> external data set type name (without leading dicom: )
		/// </returns>
		[JavaFlags(4)]
		public override System.String getDatasetName() {
			return "dicom:NEventInformation";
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
			// The response primitive is the request type 48 plus one.
			return 49;
		}
		
		/// <summary> Returns the event type ID of the received report.
		/// 
		/// </summary>
		/// <returns> the event type ID, -1 if none has been received
		/// </returns>
		public virtual int getEventID() {
			return eventID;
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
			// Keeps only the low 16 bits, so the event ID is always in 0..65535.
			eventID = DcmDicomTk.msgGetCommandElementInt(peer, 4) & 0xffff;
			return new int[]{0, 1};
		}
		
		public virtual void  sendResponse() {
			
		}
	}
}
