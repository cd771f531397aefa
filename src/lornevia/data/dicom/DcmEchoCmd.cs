using System;
using java.lang;

namespace lornevia.data.dicom {
	
	/// <summary> This class implements a DICOM C-ECHO request.
	/// 
	/// The object is instantiated and the onPrimitive event is fired by
	/// the DIMSE layer.
	/// </summary>
	public class DcmEchoCmd:DcmMsgDimse {
		/// <summary>
		/// The Verification SOP Class UID, also passed to the base constructor.
		/// </summary>
		private const System.String SOP_CLASS_VERIFICATION = "1.2.840.10008.1.1";
		
		/// <summary> Create a DICOM C-ECHO service.
		/// 
		/// </summary>
		public DcmEchoCmd() : base(21, "1.2.840.10008.1.1") {
		}
		
		
		//@Override
		public override void  onPrimitive(int prim) {
			// Primitive 24 is handled here as the C-ECHO response and confirms success; there is
			// no other status.
			if (prim == 24)
				confirm(DcmConstants.DIMSE_S_SUCCESS);
			else
				base.onPrimitive(prim);
		}
		
		/// <summary> Returns a String identifying the message type.</summary>
		/// <returns> message description String
		/// </returns>
		//@Override
		public override System.String ToString() {
			return "C-Echo";
		}
	}
}
