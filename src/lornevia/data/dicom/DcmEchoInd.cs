using System;
using com.ms.vjsharp.cor;
using java.lang;

namespace lornevia.data.dicom {
	
	/// <summary> This class implements a DICOM C-ECHO indication.
	/// 
	/// The object is instantiated and the onPrimitive event is fired by
	/// the DIMSE layer.
	/// </summary>
	
	public class DcmEchoInd:DcmMsgIndication {
		// Type ID
		public const int typeID = 22;
		
		/// <summary> Create a DICOM C-ECHO indication.
		/// 
		/// </summary>
		/// <param name="assoc"> DICOM association of this service
		/// </param>
		/// <exception cref="DcmException"> DICOM syntactical or semantical error
		/// </exception>
		public DcmEchoInd(DicomAssociation assoc) : base(assoc, 22, null) {
		}
		
		/// <summary> Send a response immediately, because there is no special processing
		/// neccessary.
		/// </summary>
		[JavaFlags(4)]
		public override void  processIndication() {
			// C-ECHO needs no handler, so status 0 is answered as soon as the indication is
			// processed.
			post(new Result(0, null, null, true, true));
		}
		
		/// <summary> Returns the DIMSE primitive required for a response.</summary>
		/// <returns> primitive, null if no response should be send
		/// </returns>
		[JavaFlags(4)]
		public override int getResponsePrimitive() {
			// The response primitive is the request type 22 plus one.
			return 23;
		}
		
		/// <summary> Returns a String identifying the message type.</summary>
		/// <returns> message description String
		/// </returns>
		//@Override
		public override System.String ToString() {
			return "C-Echo Indication";
		}
	}
}
