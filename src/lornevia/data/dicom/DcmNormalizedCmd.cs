using System;
using com.ms.vjsharp;
using lornevia.core;

namespace lornevia.data.dicom
{
    /// <summary>
    /// Base for normalized commands, adding a transaction UID that is sent as tag 0x00081195 unless
    /// the caller already set that attribute.
    /// </summary>
    public abstract class DcmNormalizedCmd:DcmMsgDimse
	{
		public readonly int commandID;
		public System.String transactionUID;
		public DcmReader.DcmReaderStatus readStatus;

		private bool transUIDSet = false;
		public DcmNormalizedCmd(int type, System.String sopClassUID, System.String sopInstanceUID, int commandID):base(type) 
		{
			sopClass = sopClassUID;
			this.commandID = commandID;
			this.sopInstanceUID = sopInstanceUID;
			dataToSend = true;
		}

		///**
		// * Assigns a transaction UID for this command. This method is not required to be called.
//	  */
		public virtual void  setTransactionUID(System.String id)
		{
			// A second call with the same id is allowed; a different id after one is set throws.
			if (transactionUID != null && System.String.CompareOrdinal(id, transactionUID) != 0)
			{
				throw new java.lang.IllegalStateException("The transaction UID is already set");
			}
			transactionUID = id;
		}

		///*At local side you may call this method to proof dimse command transaction UID. If the transaction
		// * UID had not been assigned defined - it can be created in this method. At the peer side transaction
//	   * UID may be received with incomming messages*/
		public virtual System.String getTransactionUID(bool create) 
		{
			// With create true, a missing UID is taken from the "#UIDGenerator" service, so later
			// calls return that same value.
			if (transactionUID == null && create) transactionUID = ((lornevia.util.UIDGenerator) ContextBroker.bindToObject("#UIDGenerator")).getNextUID();
			return transactionUID;
		}

		public override void  addRequestAttribute(int tag, System.Object value) 
		{
			base.addRequestAttribute(tag, value);
			// Records that the caller supplied the transaction UID, so getRequestData will not add
			// it a second time.
			if (tag == 0x00081195) 
			{
				transUIDSet = true;
			}
		}

		public override void  onPrimitive(int prim)
		{
			// Only the response primitive is handled here; every other primitive goes to the base.
			if (prim != getResponsePrimitive()) 
			{
				base.onPrimitive(prim);
			}
			else 
			{
				int status = getConfirmationStatus();
				// Confirms at once only when no data is expected back.
				if (!dataToReceive) 
				{
					confirm(status);
				}
			}
		}

		public abstract int getResponsePrimitive();

		public override DcmWriter getRequestData() 
		{
			if (writer == null) 
			{
				return null;
			}
			// Adds the stored UID only if the caller did not set tag 0x00081195 directly.
			if (transactionUID != null && !transUIDSet) 
			{
				writer.addAttribute(0x00081195, transactionUID);
			}
			return writer;
		}
	}
}
