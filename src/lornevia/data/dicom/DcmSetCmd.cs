/*
 * Sends a set request for one SOP instance with a data set attached, and when the toolkit reports
 * primitive 34 it captures the error attribute list if the confirmation status is non-zero.
 */
using com.ms.vjsharp.cor;
using lornevia.data.model;

namespace lornevia.data.dicom
{
    public class DcmSetCmd : DcmMsgDimse
    {
        public new const int typeID = 31;
        private int[] errorAttribList = null;

        public DcmSetCmd(
            string sopClassUID,
            string sopInstanceUID)
            : base(31, sopClassUID)
        {
            this.sopInstanceUID = sopInstanceUID;
            dataToSend = true;
        }

        [JavaFlags(4)]
        public override string getDataSetName()
        {
            return "dicom:DcmMsgResult";
        }

        /// <summary>
        /// Other primitives go to the base class; for 34, confirm is called only when no further
        /// data is expected.
        /// </summary>
        public override void onPrimitive(
            int prim)
        {
            if (prim != 34)
            {
                base.onPrimitive(prim);
                return;
            }
            int status = getConfirmationStatus();
            if (status != 0)
            {
                errorAttribList = DcmDicomTk.msgGetAttributeList(
                    peer,
                    8);
            }
            if (!dataToReceive)
            {
                confirm(status);
            }
        }

        /// <summary>
        /// Null until a confirmation with a non-zero status has been handled.
        /// </summary>
        public virtual int[] getErrorAttributeList()
        {
            return errorAttribList;
        }

        public override string ToString()
        {
            return "NSet";
        }
    }
}
