namespace lornevia.data.dicom
{
    public class DcmActionInd : DcmMsgIndication
    {
        public const int typeID = 36;

        private int actionID;

        public DcmActionInd(DicomAssociation assoc, DcmMsgIndication.IndicationProcessor handler) : base(assoc, 36, handler)
        {
            // -1 means no action ID has been read yet; getCommandElements sets it.
            this.actionID = -1;
        }

        public override string getDatasetName()
        {
            string name = "dicom:NActionInformation";
            return name;
        }

        public override int getResponsePrimitive()
        {
            int primitive = 37;
            return primitive;
        }

        public virtual int getActionID()
        {
            int id = this.actionID;
            return id;
        }

        public override int[] getCommandElements()
        {
            // Stores the value that element 5 holds, so getActionID returns
            // that action ID after this call.
            this.actionID = DcmDicomTk.msgGetCommandElementInt(this.peer, 5);
            int[] elements = new int[] { 0, 1 };
            return elements;
        }
    }
}
