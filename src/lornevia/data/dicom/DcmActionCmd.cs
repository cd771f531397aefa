/*
 * Builds an N-ACTION request of type 35 that expects response primitive 38 and adds its command ID
 * as command element 5.
 */
namespace lornevia.data.dicom
{
    using System;

    public class DcmActionCmd : DcmNormalizedCmd
    {
        public const int typeID = 35;

        public DcmActionCmd(string sopClassUID, string sopInstanceUID, int actionID) : base(35, sopClassUID, sopInstanceUID, actionID)
        {
        }

        public override int getResponsePrimitive()
        {
            return 38;
        }

        public override string getDataSetName()
        {
            return "dicom:NActionResult";
        }

        public override void setCommandElements()
        {
            base.setCommandElements();
            // Runs after the base elements, so element 5 is added to the same message.
            DcmDicomTk.msgSetCmdElementInt(this.peer, 5, this.commandID);
        }

        public override string ToString()
        {
            return "N-Action";
        }
    }
}
