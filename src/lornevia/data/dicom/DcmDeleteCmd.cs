using System;
using java.lang;

namespace lornevia.data.dicom {
	
	public class DcmDeleteCmd:DcmMsgDimse {
		public const int typeID = 43;
		
		public DcmDeleteCmd(System.String sopClassUID, System.String sopInstanceUID) : base(43, sopClassUID) {
			this.sopInstanceUID = sopInstanceUID;
		}
		
		//@Override
		public override void  onPrimitive(int prim) {
			// Primitive 46 is handled here as the N-DELETE response and confirms the request;
			// other primitives go to the base class.
			if (prim == 46)
				confirm(getConfirmationStatus());
			else
				base.onPrimitive(prim);
		}
		
		/// <summary> Returns a String identifying the message type.</summary>
		/// <returns> message description String
		/// </returns>
		//@Override
		public override System.String ToString() {
			return "NDelete";
		}
	}
}
