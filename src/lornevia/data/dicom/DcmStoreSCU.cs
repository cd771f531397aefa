using System;
using java.util;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.util;
using com.ms.vjsharp.lang;


namespace lornevia.data.dicom
{

    /// <summary>
    /// A user of the DICOM C-STORE User service
    /// </summary>
    public partial class DcmStoreSCU : DcmSCU
    {

        private ArrayList commands;
        private ArrayList sop2transfer;
        private ArrayList additionalPresCtx;
        private const String separator = "_";
        private bool autoNegotiation;
        private bool impl_explTranscoding;

        public DcmStoreSCU() : this(null)
        {
        }

        public DcmStoreSCU(DicomContext ctx) : base(ctx, "StoreSCU")
        {
            commands = new ArrayList();
            sop2transfer = new ArrayList();
            additionalPresCtx = new ArrayList();
            autoNegotiation = false;
            // Pairing implicit with explicit little endian is on by default. Only the service
            // parameter values OFF, NO or FALSE turn it off, and case does not matter.
            impl_explTranscoding = true; // default 
            // pull parameters from implementation configuration of this service
            DicomContext.ServiceInfo info = context.getMessagingService(serviceName);
            if (info != null)
            {
                Object v = info.getParam("ImplicitExplicitTranscoding");
                if (v != null)
                {
                    String s = v.ToString();
                    if (StringImpl.compareToIgnoreCase(s, "OFF") == 0 || StringImpl.compareToIgnoreCase(s, "NO") == 0 || StringImpl.compareToIgnoreCase(s, "FALSE") == 0)
                    {

                        impl_explTranscoding = false;
                    }
                }
            }

        }


        /// <summary>
        /// In autonegotiation, the presentation contexts proposed to the remote AE are derived
        /// from the SOP class and transfer syntax of each added object.
        /// </summary>
        public virtual void setAutoNegotiation(bool autoNegotiation)
        {
            this.autoNegotiation = autoNegotiation;
        }

        /// <summary>
        /// Add an image to be sent with the next call to "store()".
        /// <p>
        /// Deferred pixel data is resolved before the image is queued.
        /// </summary>
        public virtual void addImage(DataNode image)
        {

            DcmStoreSCU storer = this;
            // Pixel Data (7FE0,0010)
            Bulk bulk = image.getBulkAt(0x7FE00010, 0, null);
            // Deferred pixel data is resolved here, and this blocks without a time limit. It is
            // done before the command is built, so that the command sees the real bulk data.
            if (bulk != null && bulk is DeferredBulk)
            {
                // resolve the deferred bulk before it is sent
                DeferredBulk defered = (DeferredBulk) bulk;
                AsyncResult result = defered.provide();
                Postable thread = context.getPostmaster();
                thread.wait(result, -1, false);
            }

            DcmStoreCmd command = new DcmStoreCmd(image);
            this.commands.add(command);
            if (autoNegotiation)
            {
                String sopClass = command.getSopClassUID();
                String tr = command.getTransferSyntax();
                storer.addTransferSyntax(sopClass, tr);
            }
        }

        /// <summary>
        /// An image can be added as an instance with pre-encoded content.
        /// </summary>
        public virtual void addEncodedObject(String sopClassUID, String sopInstanceUID, String transferSyntax, DcmIO encodedData)
        {
            DcmStoreSCU storer = this;
            this.commands.add(new DcmStoreCmd(sopClassUID, sopInstanceUID, transferSyntax, encodedData));
            if (autoNegotiation)
            {
                storer.addTransferSyntax(sopClassUID, transferSyntax);
            }
        }

        public virtual DcmOperationResult store()
        {
            return this.store(null, false);
        }

        /// <summary>
        /// Sends the added objects to the remote AE.
        /// <p>
        /// The sent objects will be the ones passed with the calls to "addImage()" or "addEncodedObject()" methods.
        /// 
        /// @param releaseOnCompletion Allow release of the held arguments once the operation has completed.
        /// </summary>
        public virtual DcmOperationResult store(bool releaseOnCompletion)
        {
            return this.store(null, releaseOnCompletion);
        }

        /// <summary>
        /// Initiates the sending of the instances
        /// 
        /// @see #store()
        /// </summary>

        public virtual DcmOperationResult store(AsyncResult.Listener progressListener)
        {
            return this.store(progressListener, false);
        }

        /// <summary>
        /// Sends the given objects to the remote AE using the UIDs already captured in the datasets.
        /// </summary>
        public static DcmOperationResult storeObjects(DataNode[] objects, String remoteAE, AsyncResult.Listener progressListener)
        {

            return DcmStoreSCU.storeObjects(objects, remoteAE, progressListener, false);
        }

        /// <summary>
        /// Sends the given objects to the remote AE, optionally negotiating the presentation
        /// contexts from the objects themselves.
        /// </summary>
        public static DcmOperationResult storeObjects(DataNode[] objects, String remoteAE, AsyncResult.Listener progressListener, bool autoNegotiation)
        {

            DcmStoreSCU storer = new DcmStoreSCU();
            storer.setRemoteAE(remoteAE);
            storer.setAutoNegotiation(autoNegotiation);
            for (int i = 0; i < objects.Length; i++)
            {
                storer.addImage(objects[i]);
            }
            DcmOperationResult result = storer.store(progressListener);
            // A release command is queued on the association after storing, with or without
            // auto-negotiation.
            storer.getAssociation().getAssocCommand().addCommand(new DcmReleaseCmd());
            return result;
        }


        public virtual void reset()
        {
            // additionalPresCtx is not cleared here, so transcoding contexts queued earlier are
            // still proposed after a reset.
            this.commands.clear();
            this.sop2transfer.clear();
        }

        private void addTransferSyntax(String sopClassUID, String transferSyntax)
        {

            // A context key is the SOP class and the transfer syntax joined by an underscore, for
            // example "X_1.2.840.10008.1.2". A key already present is not added again.
            String key = new java.lang.StringBuffer().append(sopClassUID).append(separator).append(transferSyntax).ToString();
            if (!this.sop2transfer.contains(key))
            {
                this.sop2transfer.add(key);
            }

            // if the requested transfer syntax is implicit or explicit little endian then also propose the other one
            if (!impl_explTranscoding)
            {
                return;
            }

            String proposedTrans = null;
            // Implicit little endian and explicit little endian are each proposed with the other
            // as an additional context. An additional context is skipped if it was already
            // requested directly or already queued.
            if (StringImpl.equals(transferSyntax, "1.2.840.10008.1.2"))
            {
                proposedTrans = new java.lang.StringBuffer().append(sopClassUID).append(separator).append("1.2.840.10008.1.2.1").ToString();
            }
            else if (StringImpl.equals(transferSyntax, "1.2.840.10008.1.2.1"))
            {
                proposedTrans = new java.lang.StringBuffer().append(sopClassUID).append(separator).append("1.2.840.10008.1.2").ToString();
            }

            if (proposedTrans != null)
            {
                if ((this.sop2transfer.contains(proposedTrans) || additionalPresCtx.contains(proposedTrans)))
                {
                    return;
                }
                else
                {
                    additionalPresCtx.add(proposedTrans);
                }
            }
        }

        private void addPresentationContexts(DcmAssocCmd ac)
        {
            DcmStoreSCU storer = this;
            if (this.sop2transfer == null || ac == null)
            {
                return;
            }
            for (int s = 0; s < this.sop2transfer.size(); s++)
            {
                storer.addPC(ac, this.sop2transfer.get(s).ToString(), false);
            }

            // Now append additional presenation contexts for transcoding.
            // Observe the limit on total number of pcs.
            for (int j = 0; j < additionalPresCtx.size(); j++)
            {

                if (!storer.addPC(ac, additionalPresCtx.get(j).ToString(), true))
                {
                    break;
                }
            }
        }

        private bool addPC(DcmAssocCmd ac, String key, bool additional)
        {
            // An additional context is refused once 127 contexts are already present. Requested
            // contexts never hit this check.
            if (additional && ac.getPresentationContexts().Length >= 0x7f)
            {
                return false;
            }

            int i = StringImpl.indexOf(key, separator);
            // A key with no separator cannot be split. It is skipped, and true is still returned
            // so that adding goes on.
            if (i < 0)
            {
                return true; // ignore
            }

            // The split is made at the first underscore, so the SOP class part must not contain
            // one.
            String sopClass = StringImpl.substring(key, 0, i);
            String[] ts = new String[] {StringImpl.substring(key, i + 1, StringImpl.length(key))};
            DicomContext.ServiceInfo.PresentationContext pc = new DicomContext.ServiceInfo.PresentationContext(sopClass,
                    ts);
            ac.addPresContext(pc);
            return true;
        }

    }
}
