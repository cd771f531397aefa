/*
 * Server side of a C-FIND. Matches are posted as pending responses, and a cancel primitive ends
 * the exchange with status 0xfe00.
 */
namespace lornevia.data.dicom
{
	using System;
	using lornevia.data.model;
	
	/// <summary>
	/// DcmFindInd
	/// </summary>
	public class DcmFindInd:DcmMsgIndication
	{
		public const int typeID = 14;
		
		public DcmFindInd(DicomAssociation assoc, IndicationProcessor handler):base(assoc, typeID, handler)
		{
		}
		
		public override System.String getDatasetName()
		{
			return "dicom:CFindIdentifier";
		}
		public override int[] getCommandElements()
		{
			return new int[]{0, 2};
		}
		
		public override void  onPrimitive(int primitive)
		{
			// Cancel primitive 26 is ignored once the indication is complete. Otherwise the
			// handler is told before the final cancel result is posted.
			if (primitive == 26)
			{
				if (!isCompleted())
				{
					handler.onCancelIndication(this);
					post(new Result(0xfe00, null, null, true, true));
				}
				return ;
			}
			
			base.onPrimitive(primitive);
		}
		override public int getResponsePrimitive()
		{
			return 15;
		}
		
		public virtual void  addResult(DataSet res, bool isPartial)
		{
			// A null dataset posts final status 0 and ends the response stream. Otherwise 0xff01
			// marks a partial match and 0xff00 a full one.
			if (res == null)
			{
				post(new Result(0, null, null, false, true));
			}
			else
			{
				post(new Result((isPartial?0xff01:0xff00), res, null, false, false));
			}
		}
	}
}
