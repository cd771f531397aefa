/*
 * Handles an incoming set indication: reading the command elements records the requested SOP
 * instance UID, the processing side may attach error attribute tags, and setResponse posts an
 * NSetResult that writes those tags into the response command.
 */
using com.ms.vjsharp.cor;
using lornevia.data.model;

namespace lornevia.data.dicom
{
    public class DcmSetInd : DcmMsgIndication
    {
        public new const int typeID = 32;
        private string reqSopUid;
        private int[] errorTags = null;

        /// <summary>
        /// Null until getCommandElements has run for this indication.
        /// </summary>
        public virtual string getSopUid()
        {
            return reqSopUid;
        }

        public DcmSetInd(
            DicomAssociation assoc,
            IndicationProcessor handler)
            : base(assoc, 32, handler)
        {
        }

        [JavaFlags(4)]
        public override int getResponsePrimitive()
        {
            return 33;
        }

        [JavaFlags(4)]
        public override int[] getCommandElements()
        {
            reqSopUid = DcmDicomTk.msgGetCommandElementString(peer, 1);
            return new int[] { 0, 1 };
        }

        /// <summary>
        /// Must be called before setResponse, because the tags are captured when the result is
        /// built.
        /// </summary>
        public virtual void setErrorAttributeList(
            int[] attribTags)
        {
            this.errorTags = attribTags;
        }

        public override void setResponse(
            int status,
            string comment,
            DataSet data)
        {
            post(new NSetResult(
                status, errorTags, comment, data));
        }
        [JavaFlags(42)]
        private class NSetResult : Result
        {
            private int[] tags = null;

            public NSetResult(
                int status,
                int[] attriubuteList,
                string errorComment,
                DataSet data)
                : base(status, data, errorComment, true, true)
            {
                tags = attriubuteList;
            }

            /// <summary>
            /// Nothing is written for a null or empty tag list, so a response without tags leaves
            /// the attribute list unset.
            /// </summary>
            [JavaFlags(4)]
            public override void setCommandElements()
            {
                if (tags == null || tags.Length == 0)
                {
                    return;
                }
                DcmDicomTk.msgSetAttributeList(host.peer, 8, tags);
            }
        }
    }
}
