/*
 * Represents an incoming C-STORE request as an indication. After the base processing finishes, it
 * posts a success result unless the indication has already completed. A failure that happens
 * before completion stops further reading and answers with a failure status instead of passing the
 * error on.
 */
using System;


using ms = com.ms.vjsharp.lang;
using lornevia.data.dicom;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.data.dicom
{
	/// <summary>
	/// This class defines Dicom Msg C-Store Rsp - Indication variant
	/// </summary>
	public class DcmStoreInd:DcmMsgIndication
	{
		public const int typeID = 0xA;

		/// <summary>
		/// Constructor for DcmStoreInd
		/// </summary>
		public DcmStoreInd(DicomAssociation assoc, DcmMsgIndication.IndicationProcessor handler, DataTransformer destination)
			: base(assoc, typeID, handler, destination)
		{
		}

		public override void processIndication()
		{
			base.processIndication();
			if (isCompleted())
				return ;
			post(new DcmMsgIndication.Result(Dicom.Success, null, null, true, true));
		}

		public override int getResponsePrimitive()
		{
			return 11;
		}

		public override int[] getCommandElements()
		{
			return new int[]{0, 2, 1};
		}

		/// <summary>
		/// abortRead is set in both branches. Once the indication has completed, the error goes to
		/// the base handler.
		/// </summary>
		public override void fail(java.lang.Exception ex)
		{
			this.abortRead = true;
			if (isCompleted())
			{
				base.fail(ex);
			}
			else
			{
				Logger.getLogger("lornevia.data.dicom").error("Failed " + this + ": " + ex);
				setResponse(0xC001, "Failed to decode the dataset", null);
			}
		}

		public override string ToString()
		{
			return "C-Store Indication";
		}
	}
}
