using System;
using lornevia.util;

namespace lornevia.data.dicom
{
    public partial class DcmStoreSCU
    {
        /// <summary>
        /// Sends the objects added since the last store in one operation; with autonegotiation
        /// their presentation contexts are proposed with the association.
        /// </summary>
        public virtual DcmOperationResult store(AsyncResult.Listener progressListener, bool releaseOnCompletion)
        {
            lock (this)
            {
                if (getAssociation().released())
                {
                    abort();
                }
                DicomAssociation assoc = getAssociation();
                if (autoNegotiation)
                {
                    addPresentationContexts(assoc.getAssocCommand());
                }
                DcmOperationResult result = new DcmOperationResult(releaseOnCompletion);
                result.setProgressListener(progressListener);
                for (int i = 0; i < this.commands.size(); i++)
                {
                    result.addCommand((DcmMsgCommand) this.commands.get(i));
                }
                this.commands.clear();
                result.send(assoc);
                return result;
            }
        }
    }
}
