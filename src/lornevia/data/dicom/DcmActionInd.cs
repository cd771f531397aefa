/*
 * Represents a received N-ACTION of type 36, answered with primitive 37, whose action ID is taken
 * from command element 5 when the command elements are requested.
 */
namespace lornevia.data.dicom
{
    public class DcmActionInd : DcmMsgIndication
    {
        public const int typeID = 36;

        private int actionID;

        public DcmActionInd(DicomAssociation assoc, DcmMsgIndication.IndicationProcessor handler) : base(assoc, 36, handler)
        {
            // -1 is returned by getActionID until getCommandElements has run.
            this.actionID = -1;
        }

        public override string getDatasetName()
        {
            return "dicom:NActionInformation";
        }

        public override int getResponsePrimitive()
        {
            return 37;
        }

        public virtual int getActionID()
        {
            return this.actionID;
        }

        public override int[] getCommandElements()
        {
            // Stores the value that element 5 holds, so getActionID returns
            // that action ID after this call.
            this.actionID = DcmDicomTk.msgGetCommandElementInt(this.peer, 5);
            return new int[] { 0, 1 };
        }
    }
}
