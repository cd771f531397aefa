using System;
using com.ms.vjsharp.cor;
using java.lang;

namespace lornevia.data.dicom { 
	public class DcmCreateCmd:DcmMsgDimse {
		/// <summary>
		/// Must equal the message type passed to the base constructor.
		/// </summary>
		public const int typeID = 39;
		
		public DcmCreateCmd(System.String sopClassUID, System.String sopInstanceUID) : base(39, sopClassUID) {
			this.sopInstanceUID = sopInstanceUID;
			// N-CREATE always carries a data set with the request.
			dataToSend = true;
		}
		
		/// <summary> Returns the type of the data set to be sent.</summary>
		/// <returns> the external data set type name besed on the DICOM dictionary
		/// (without leading dicom: )
		/// </returns>
		//@Override
		[JavaFlags(4)]
		public override System.String getDataSetName() {
			return "dicom:DcmMsgResult";
		}
		
		/// <summary> Returns a String identifying the message type.</summary>
		/// <returns> message description String
		/// </returns>
		public override System.String ToString() {
			return "NCreate";
		}
	}
}
