using System;
namespace lornevia.data.dicom
{
	
	/// <summary> 
	/// The association release, RELEASE-RQ, command.
	/// </summary>
	public class DcmReleaseCmd:DcmMsgCommand
	{
		public const int typeID = 51;
		
		/// <summary>Creates an association request primitive.</summary>
		public DcmReleaseCmd():base(typeID)
		{
		}

		/// <summary> 
		/// Called when receiving a primitive. Pass the command on and
		/// just send the release RP as long as this has not already
		/// been done. This avoids that the RP is sent when the RQ
		/// already in its way.
		/// </summary>
		public override void onPrimitive(int prim)
		{
			// Primitive 54 aborts the association and confirms with 0; every other primitive goes
			// to the base handling.
			if (prim == 54)
			{
				association.abort();
				confirm(0);
			}
			else
				base.onPrimitive(prim);
		}
		
		/// <summary> 
		/// Tell core whether this has been the last primitive on this
		/// command.
		/// 
		/// Only the RP ends! 
		/// </summary>
		public override bool isLastResult()
		{
			// Always true, so the core treats any primitive as the last for this command.
			return true;
		}

		/// <summary> 
		/// Returns a string representation of this object.
		/// 
		/// </summary>
		/// <returns> a string representation of this object.
		/// </returns>
		public override System.String ToString()
		{
			return "Release";
		}
	}
}
