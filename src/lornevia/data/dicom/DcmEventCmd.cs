using System;
using com.ms.vjsharp.cor;
using java.lang;

namespace lornevia.data.dicom { 
	
	/// <summary> The class DcmEventCmd contains the implementation of the N-EVENT service.
	/// </summary>
	public class DcmEventCmd:DcmNormalizedCmd {
		public const int typeID = 47;
		
		/// <summary> Create a n-event
		/// </summary>
		/// <param name="sopClassUID">adverstised SOP class to be used
		/// </param>
		/// <param name="sopInstanceUID">SOP instance to be used
		/// </param>
		/// <param name="eventID">type of the event to be reported
		/// </param>
		public DcmEventCmd(System.String sopClassUID, System.String sopInstanceUID, int eventID) : base(47, sopClassUID, sopInstanceUID, eventID) {
		}
		
		/// <summary> Returns the DIMSE primitive required for a response.
		/// 
		/// </summary>
		/// <returns> primitive, null if no response should be send
		/// </returns>
		[JavaFlags(4)]
		public override int getResponsePrimitive() {
			// The response primitive is typeID 47 + 3 = 50, not + 1 as for the indications.
			return 50;
		}
		
		/// <summary> Returns the type of the data set to be sent/transmitted.</summary>
		/// <returns> external data set type name (without leading dicom: )
		/// </returns>
		[JavaFlags(4)]
		public override System.String getDataSetName() {
			return "dicom:NEventResult";
		}
		
		/// <summary> Immediately send necessary command elements to the DIMSE.</summary>
		/// <exception cref="DcmIOException"> Command value elements for this message could not be sent.
		/// </exception>
		[JavaFlags(4)]
		public override void  setCommandElements() {
			// The base elements are set first, then command element 4 is added.
			base.setCommandElements();
			// Sends the event ID as command element 4, which DcmEventInd reads back.
			DcmDicomTk.msgSetCmdElementInt(peer, 4, this.commandID);
		}
		
		/// <summary> Returns a String identifying the message type.</summary>
		/// <returns> message description String
		/// </returns>
		//@Override
		public override System.String ToString() {
			return "N-Event";
		}
	}
}
