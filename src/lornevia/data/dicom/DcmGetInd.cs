/*
 * Indication for a C-GET: it answers with primitive 29 and reads command elements 0, 1 and 6.
 */
namespace lornevia.data.dicom
{
	/// <summary>
	/// DcmGetInd
	/// </summary>
	public class DcmGetInd:DcmMsgIndication
	{
		public const int typeID = 28;
		
		public DcmGetInd(DicomAssociation assoc, IndicationProcessor handler):base(assoc, typeID, handler)
		{
		}
		override public int getResponsePrimitive()
		{
			return 29;
		}
		public override int[] getCommandElements()
		{
			return new int[]{0, 1, 6};
		}
	}
}
