using System;
using com.ms.vjsharp.cor;
using java.lang;
using lornevia.data.model;

namespace lornevia.data.dicom { 

	/// <summary> This class implements a DICOM N-DELETE indication.
	/// 
	/// The object is instantiated and the onPrimitive event is fired by
	/// the DIMSE layer.  
	/// </summary>
	
	public class DcmDeleteInd:DcmMsgIndication {
		public const int typeID = 44;
		
		/// <summary> Create a DICOM N-DELETE indication
		/// 
		/// </summary>
		/// <param name="assoc"> DICOM association of this service
		/// </param>
		/// <param name="handler"> Object handling this service
		/// </param>
		/// <exception cref="DcmException"> DICOM syntactical or semantical error
		/// </exception>
		public DcmDeleteInd(DicomAssociation assoc, IndicationProcessor handler) : base(assoc, 44, handler) {
		}
		
		/// <summary> Returns the DIMSE primitive required for a response.
		/// 
		/// In case of an N-service the DIMSE primitive of a response is the
		/// request primitive value incremented by one. Returning 0  indicates
		/// that no response is due. 
		/// 
		/// </summary>
		/// <returns> primitive, null if no response should be send
		/// </returns>
		//@Override
		[JavaFlags(4)]
		public override int getResponsePrimitive() {
			// The response primitive is the request type 44 plus one.
			return 45;
		}
		
		/// <summary> Obtains all command value elements from DIMSE.
		/// 
		/// This is an internal access method which should be implemented by all messages.
		/// 
		/// @return internal code array of the sent command elements
		/// </summary>
		//@Override
		[JavaFlags(4)]
		public override int[] getCommandElements() {
			// Command elements read by this indication: 0 and 1.
			return new int[]{0, 1};
		}
	}
}
