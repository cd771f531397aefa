using System;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.util;

namespace lornevia.data.dicom
{

    /// <summary>
    /// A DICOM C-STORE Service Class Provider used to accept objects.
    /// <p>
    /// To use this class, an instance must be created and a StorageProvider must be set
    ///   that will determine where each accepted object is directed.
    /// </summary>
    public partial class DcmStoreSCP : DcmSCP
    {
        private DcmStoreSCP.StorageProvider storageProvider;
        private bool acceptAll;

        public DcmStoreSCP() : this(null)
        {
        }

        public DcmStoreSCP(DicomContext ctx) : base(ctx, "StoreSCP")
        {
            acceptAll = false;
        }

        public override void onStart()
        {
            // The provider is looked up for every incoming object in readIndicationData. Refusing
            // to start without one keeps that lookup from failing in the middle of an association.
            if (storageProvider == null)
            {
                throw new java.lang.IllegalStateException("The storage provider is not set");
            }
        }

        /// <summary>
        /// Accept every proposed presentation context with its first proposed transfer syntax.
        /// </summary>
        public virtual void acceptAllPC()
        {
            acceptAll = true;
        }

        public override void onAssociation(DcmAssocInd indication)
        {
            base.onAssociation(indication);
            // This runs after the base handling so it can see whether negotiation already
            // completed. If it did, no result is overwritten.
            if (acceptAll && !indication.isCompleted())
            {
                DcmAssocInd.ProposedPresentationContext[] proposed = indication.getProposedPCs();
                for (int i = 0; i < proposed.Length; i++)
                {
                    // When all contexts are accepted, each proposed context is answered with
                    // result 0 and the first transfer syntax the remote node listed for it, so the
                    // remote node's own ordering decides the encoding. Contexts already settled by
                    // the base handling are left alone.
                    proposed[i].setResult(0, proposed[i].pc.ts[0]);
                }
            }
        }

        public virtual void setStorageProvider(DcmStoreSCP.StorageProvider provider)
        {
            storageProvider = provider;
        }

        public override DcmMsgIndication constructIndication(int type, DicomAssociation assoc, String sopClassUID)
        {
            DcmMsgIndication result = null;
            // Only message type 10 gets a store indication, and any other type returns null. A
            // known SOP class must also have a presentation context on this service. A null SOP
            // class is let through so that the object can still be offered to the storage
            // provider.
            if (type == 10)
            {
                if (sopClassUID == null || getPC(sopClassUID) != null)
                {
                    result = new DcmStoreSCP.StoreIndication(this, assoc);
                }
            }
            return result;
        }

        /// <summary>
        /// Defines the structure to which an object should be written
        /// </summary>
        public interface StorageProvider
        {
            /// <summary>
            /// A new object is about to be stored and will be directed to the target
            ///  returned by this callback. The return value could be either a <code>DataStore</code> to
            /// receive the object as a fully elaborated dataset, or a <code>DcmStreamStore</code> or <code>RawStore</code>
            /// to receive the data directly in DICOM or RAW format. Any other value rejects the object.
            /// 
            /// @param sopClassUID The SOP Class UID of the object to be stored
            /// @param sopInstanceUID The unique SOP instance identifier of the object to be stored
            /// @param transferSyntax The transfer syntax used.
            /// @param sender The identity of the indication that carries the object.
            /// </summary>
            Object getStorage(string sopClassUID, string sopInstanceUID, string transferSyntax, Object sender);
            /// <summary>
            /// Sets the destination to which the stored objects are forwarded.
            /// </summary>
            void setTarget(Object target);
            /// <summary>
            /// Called when the provider is no longer needed.
            /// </summary>
            void close();
            /// <summary>
            /// A data-set by data-set store interface.
            /// </summary>
            public interface DataStore : DataTransformer
            {
                /// <summary>
                /// The bulk provider in which the image data of the received object accumulates.
                /// </summary>
                DicomContext.BulkProvider getBulkProvider();
                /// <summary>
                /// DICOM status.
                /// </summary>
                int getStatus();
                /// <summary>
                /// Decription of offending elements path in the event of an error.
                /// </summary>
                int[] getOffendingElements();
                /// <summary>
                /// Textual description of any error.
                /// </summary>
                string getComment();
            }

            /// <summary>
            /// A stream store interface, receiving the object as a DICOM encoded stream.
            /// </summary>
            public interface DcmStreamStore
            {
                /// <summary>
                /// The dataset is ready as a Dicom stream.
                /// @param stream A stream from which the provider should read the Dicom encoded dataset.
                /// @return returns true if the data has been fully consumed or false otherwise. Note that
                ///  the provider can respond with additional status via the getDicomErrorCode and getDicomErrorComment.
                /// </summary>
                bool store(DcmIO stream);
                /// <summary>
                /// The DICOM error on failures, 0 if no error.
                /// </summary>
                int getDicomErrorCode();
                /// <summary>
                /// Textual description of error or sucess.
                /// </summary>
                string getDicomErrorComment();
                /// <summary>
                /// After relasing the store, the object should be considered disposed after this call.
                /// </summary>
                void close(bool aborted);
            }

            /// <summary>
            /// A stream-by-stream (unserialized) store interface
            /// </summary>
            [Obsolete(null, false)]
            public interface RawStore
            {
                /// <summary>
                /// Each underlying fragment is available.
                ///
                /// @param stream A <code>DcmIO</code> mapped and ready to read from, acccording to its state.
                /// @param last The indication was read in its entirety and this callback is the last data of this
                ///     object
                /// </summary>
                void dataAvailable(DcmIO stream, bool last);
                /// <summary>
                /// The DICOM status of the store. Zero means success.
                /// </summary>
                int getStatus();
                /// <summary>
                /// A comment assicated with the result, if any.
                /// </summary>
                string getComment();
            }
        }

        /// <summary>
        /// A bulk provider that keeps the bulk data of each frame in memory.
        /// </summary>
        public class MemoryBackedBulkProvider : DicomContext.BulkProvider
        {
            public virtual DicomContext.BulkProvider.ActiveBulk getBulk(int frame, int frameSize, String transferSyntax)
            {
                return new MemoryActiveBulk(transferSyntax, frameSize);
            }

            public MemoryBackedBulkProvider()
            {
            }

            public class MemoryActiveBulk : DicomContext.BulkProvider.ActiveBulk, BulkMapping
            {
                private DcmIO buffer;
                private DcmIO tempIO;
                private long address;
                private int totalLen;
                private String ts;

                public MemoryActiveBulk(String transferSyntax, int frameSize)
                {
                    address = 0;
                    totalLen = 0;
                    buffer = new DcmIO(null, frameSize);
                    if (frameSize > 0)
                    {
                        address = buffer.getMapAddress();
                    }
                    ts = transferSyntax;
                }

                /// <summary>
                /// Returns the address at which the next len bytes should be written. With a known
                /// frame size the address moves forward through the preallocated buffer: after 100
                /// bytes written, a write starts at address + 100.
                /// </summary>
                public virtual long beginWrite(int len)
                {
                    long result;
                    // Address 0 means there is no direct mapping: either the frame size was not
                    // known, or the last fragment has already released the map. Writes then go
                    // through a scratch buffer and are appended in endWrite.
                    if (address == 0)
                    {
                        if (len == 0)
                        {
                            result = 0;
                        }
                        else
                        {
                            // For encapsulated frames , the provided frameSize parameter is not speciifc.  On termination the
                            // frame might be bigger.
                            if (tempIO == null)
                            {
                                tempIO = new DcmIO(null, len);
                            }
                            else if (tempIO.getLength() < len)
                            {
                                tempIO.dispose();
                                tempIO = new DcmIO(null, len);
                            }
                            result = tempIO.getMapAddress();
                        }
                    }
                    else
                    {
                        result = address + totalLen;
                    }
                    return result;
                }

                public virtual bool endWrite(int len, bool last)
                {
                    // totalLen counts every byte written on both paths, so getLength reports the
                    // full frame even when fragments came in through the scratch buffer.
                    totalLen += len;
                    bool result;
                    if (address == 0)
                    {
                        // A zero-length write got address 0 from beginWrite and has no scratch
                        // data, so it copies nothing.
                        if (len > 0)
                        {
                            buffer.write(tempIO.getMapAddress(), len);
                        }

                        result = true;
                    }
                    else
                    {
                        // After the last fragment the direct map is released and address is set to
                        // 0. Any later write therefore takes the copying path.
                        if (last)
                        {
                            address = 0;
                            buffer.releaseMapAdress();
                        }

                        result = true;
                    }
                    return result;
                }

                public virtual bool canRead()
                {
                    return true;
                }

                public virtual bool canWrite()
                {
                    // The content is fixed once it has been written, so callers must not write
                    // through the mapping.
                    bool result = false; // further writes are not possible
                    return result;
                }

                public virtual String getFileName()
                {
                    return null;
                }

                public virtual int getOffset()
                {
                    return 0;
                }

                public virtual int getLength()
                {
                    return totalLen;
                }

                public virtual long obtainAddress()
                {
                    // The position is reset to 0 so that reading always starts at the beginning of
                    // the frame, whatever was written or read before.
                    buffer.setPosition(0);
                    return buffer.getMapAddress();
                }

                public virtual void releaseAddress()
                {
                    buffer.releaseMapAdress();
                }

                public virtual String getTransferSyntax()
                {
                    return ts;
                }
            }
        }

        public class SerializedStorageProvider : StorageProvider
        {
            private class SerialStorage : TransferSynchronizer, StorageProvider.DataStore
            {
                private DcmStoreSCP.SerializedStorageProvider.InstanceInfo info;
                private DicomContext context;

                private readonly DcmStoreSCP.SerializedStorageProvider enclosing;

                public SerialStorage(DcmStoreSCP.SerializedStorageProvider enclosing, String sopClassUID, String sopInstanceUID, DicomAssociation assoc)
                {
                    this.enclosing = enclosing;

                    info = new DcmStoreSCP.SerializedStorageProvider.InstanceInfo(enclosing, sopClassUID, sopInstanceUID, assoc.getRemoteAETitle());
                    context = assoc.getDicomContext();
                }

                public virtual DicomContext.BulkProvider getBulkProvider()
                {

                    // Every received object gets a fresh in-memory bulk provider, so image data is
                    // held in memory and never shared between objects.
                    return new MemoryBackedBulkProvider();
                }

                /// <summary>
                /// The collected dataset is handed to the postmaster thread for transfer to the
                /// sink. This call blocks without a time limit until that is done, so the
                /// association's thread waits for each object.
                /// </summary>
                public override void endUpdate()
                {
                    base.endUpdate();
                    Postable thread = context.getPostmaster();
                    thread.post(new TransferTask(this));
                    // Because the wait has no time limit, a transfer that never completes holds up
                    // this store response.
                    thread.wait(this, -1, false);
                }

                /// <summary>
                /// Runs on the postmaster's thread: plays the collected dataset into the
                /// provider's target, tells the instance listener and ends the wait of endUpdate.
                /// </summary>
                public virtual void transferToSink()
                {
                    try
                    {
                        if (enclosing.destination != null && !isEmpty())
                        {
                            playback(enclosing.destination);
                        }
                    }
                    finally
                    {
                        notify(enclosing.instListener);
                        if (!isCompleted())
                        {
                            complete();
                        }
                    }
                }

                public virtual int getStatus()
                {

                    int result;
                    // A null state means the transfer succeeded. Any recorded state is reported as
                    // status 49153.
                    if (this.state() == null)
                    {
                        result = 0; // success
                    }
                    else
                    {
                        result = 49153;
                    }
                    return result;
                }

                public virtual int[] getOffendingElements()
                {
                    return null;
                }

                public virtual String getComment()
                {

                    Object state = this.state();
                    // A comment is produced only when the state is an exception, and then it is
                    // that exception's message. Otherwise the comment is null.
                    return state != null && state is java.lang.Exception ? ((java.lang.Exception) state).getMessage() : null;
                }

                public override Object identity()
                {

                    // The instance info is used as the identity, so listeners see the SOP class,
                    // the instance UID and the sending AE title.
                    return info;
                }

                public class TransferTask : java.lang.Runnable
                {
                    private SerializedStorageProvider.SerialStorage storage;

                    public virtual void run()
                    {
                        this.storage.transferToSink();
                    }

                    public TransferTask(SerializedStorageProvider.SerialStorage storage)
                    {
                        this.storage = storage;
                    }
                }
            }

            public class InstanceInfo
            {
                public readonly String sopClassUID;
                public readonly String sopInstanceUID;
                public readonly String sourceAETitle;

                public InstanceInfo(SerializedStorageProvider enclosing, String sopClass, String sopInstance, String source)
                {

                    this.sopClassUID = sopClass;
                    this.sopInstanceUID = sopInstance;
                    this.sourceAETitle = source;
                }
            }

            private DataTransformer destination;
            private AsyncResult.Listener instListener;

            public SerializedStorageProvider()
            {
            }

            public virtual void setInstanceListener(AsyncResult.Listener l)
            {
                instListener = l;
            }

            public virtual Object getStorage(String sopClassUID, String sopInstanceUID, String ts, Object sender)
            {
                // The sender is cast to DicomAssociation. A sender of any other type fails here
                // with a cast exception.
                return new SerialStorage(this, sopClassUID, sopInstanceUID,
                    (DicomAssociation) sender);
            }

            public virtual void setTarget(Object destination)
            {
                this.destination = (DataTransformer) destination;
            }

            public virtual void close()
            {
            }
        }

        [Obsolete(null, false)]
        private partial class RawReader : AbstractAsyncResult, DcmReader.DcmReaderStatus
        {
            private readonly DcmIO io;
            private readonly DcmStoreSCP.StorageProvider.RawStore sink;
            private java.lang.Exception readException;
            private DcmStoreInd indication;
            private readonly DcmStoreSCP enclosing;

            public RawReader(DcmStoreSCP enclosing, DcmStoreInd ind, DcmIO stream, DcmStoreSCP.StorageProvider.RawStore sink)
            {

                this.enclosing = enclosing;
                this.io = stream;
                this.sink = sink;
                this.indication = ind;
                this.read();
            }

            public override Object state()
            {
                return readException;
            }

            public override Object identity()
            {
                return this;
            }

            private bool isFailure()
            {
                bool result;
                // Defered evaluation call getStatus as late as possible
                int status = this.sink.getStatus();
                if (status == 0)
                {
                    result = false;
                }
                else
                {
                    this.indication.setResponse(status, this.sink.getComment(), null);
                    result = true;
                }
                return result;
            }
        }

        private partial class RawStreamReader : AbstractAsyncResult, DcmReader.DcmReaderStatus
        {
            private readonly DcmIO io;
            private readonly DcmStoreSCP.StorageProvider.DcmStreamStore sink;
            private java.lang.Exception readException;
            private DcmStoreInd indication;
            private readonly DcmStoreSCP enclosing;

            public RawStreamReader(DcmStoreSCP enclosing, DcmStoreInd ind, DcmIO stream, DcmStoreSCP.StorageProvider.DcmStreamStore sink)
            {

                this.enclosing = enclosing;
                this.io = stream;
                this.sink = sink;
                this.indication = ind;
                this.read();
            }

            public override Object state()
            {
                return readException;
            }

            public override Object identity()
            {
                return this;
            }

            public virtual void close(bool aborted)
            {
                // special case we notify the provider
                this.sink.close(aborted);
            }
        }

        private class StoreIndication : DcmStoreInd
        {
            private DcmStoreSCP enclosing;

            public StoreIndication(DcmStoreSCP enclosing, DicomAssociation assoc) : base(assoc, null, null)
            {
                this.enclosing = enclosing;
            }

            /// <summary>
            /// Only readers for stream stores are notified here. Dataset and fragment stores get no
            /// close call.
            /// </summary>
            public override void onPrimitive(int primitive)
            {
                // For primitive 56, a stream-based store is closed with aborted set to true before
                // the base handling runs. This lets the provider discard a partially received
                // object.
                if (primitive == 56)
                {
                    DcmReader.DcmReaderStatus reader = getReader();
                    if (reader is DcmStoreSCP.RawStreamReader)
                    {
                        ((DcmStoreSCP.RawStreamReader) reader).close(true);
                    }
                }
                base.onPrimitive(primitive);
            }

            public override DcmReader.DcmReaderStatus readIndicationData()
            {
                DcmMsgIndication.IndicationInfo info = getInfo();
                // The provider decides per object from the SOP class, the instance UID and the
                // transfer syntax. The type of the object it returns chooses the decoding path
                // below.
                Object storage = enclosing.storageProvider.getStorage(info.sopClassUID, info.sopInstUID, info.transferSyntax, this.identity());
                DcmReader.DcmReaderStatus result;
                if (storage is DcmStoreSCP.StorageProvider.DataStore)
                {
                    DcmStoreSCP.StorageProvider.DataStore store = (DcmStoreSCP.StorageProvider.DataStore) storage;
                    // The bulk provider has to be installed before base.readIndicationData runs,
                    // so that pixel data decoded by the base lands in the store's own bulk
                    // provider.
                    setBulkProvider(store.getBulkProvider());
                    dataSink = new DcmStoreSCP.StoreDecoder(enclosing, this, store);
                    result = base.readIndicationData();
                }
                else if (storage is DcmStoreSCP.StorageProvider.RawStore)
                {
                    result = new DcmStoreSCP.RawReader(enclosing, this, readStream, (DcmStoreSCP.StorageProvider.RawStore) storage);
                }
                else if (storage is DcmStoreSCP.StorageProvider.DcmStreamStore)
                {
                    result = new DcmStoreSCP.RawStreamReader(enclosing, this, readStream, (DcmStoreSCP.StorageProvider.DcmStreamStore) storage);
                }
                else
                {
                    // Any return value that is not one of the three store types, null included,
                    // rejects the object with status 49152. The indication is then idled, and the
                    // incoming stream is closed so that its data is not read. A null reader tells
                    // the caller there is nothing left to read.
                    setResponse(49152, "The SOP instance was rejecetd by the storage provider", null);
                    this.onIdle();
                    readStream.close();
                    result = null;
                }
                return result;
            }
        }

        private class StoreDecoder : DataTransformer
        {
            private DcmStoreInd indication;
            private DcmStoreSCP.StorageProvider.DataStore store;

            public StoreDecoder(DcmStoreSCP enclosing, DcmStoreInd ind, DcmStoreSCP.StorageProvider.DataStore st)
            {

                indication = ind;
                this.store = st;
            }

            /// <summary>
            /// After every call forwarded to the store, its status is checked. The first non-zero
            /// status is written into the indication's response, and later failures overwrite it.
            /// </summary>
            public virtual void beginUpdate()
            {
                DcmStoreSCP.StoreDecoder decoder = this;
                this.store.beginUpdate();
                decoder.isFailure();
            }

            public virtual void endUpdate()
            {
                DcmStoreSCP.StoreDecoder decoder = this;
                this.store.endUpdate();
                decoder.isFailure();
            }

            /// <returns> true if there was a DICOM failure code not successful. In this case
            ///          the indication has be set up accordinnaly so termination should
            ///          be signaled up.
            /// </returns>
            private bool isFailure()
            {
                int code;
                String comment;
                code = this.store.getStatus();
                bool result;
                if (code == 0)
                {
                    result = false;
                }
                else
                {
                    comment = this.store.getComment();
                    indication.setResponse(code, comment, null);
                    result = true;
                }
                return result;
            }

            public virtual void beginDataset(String type)
            {
                DcmStoreSCP.StoreDecoder decoder = this;
                this.store.beginDataset(type);
                if (decoder.isFailure())
                {
                    // A failure at the start of a dataset resets the store, so that the data it
                    // has partly received is discarded.
                    if (this.store != null)
                    {
                        this.store.reset();
                    }
                }
            }

            public virtual void endDataset()
            {
                DcmStoreSCP.StoreDecoder decoder = this;
                this.store.endDataset();
                decoder.isFailure();
            }

            public virtual bool beginSequence(int tag)
            {

                DcmStoreSCP.StoreDecoder next = this;
                bool result;
                // If the store declines the sequence, false is returned without checking status.
                // If the store accepts it but then reports a failure, the sequence is closed again
                // so that begin and end calls stay paired.
                if (!this.store.beginSequence(tag))
                {
                    result = false;
                }
                else if (next.isFailure())
                {
                    this.store.endSequence();
                    result = false;
                }
                else
                {
                    result = true;
                }

                return result;
            }

            public virtual void endSequence()
            {
                DcmStoreSCP.StoreDecoder decoder = this;
                this.store.endSequence();
                decoder.isFailure();
            }

            public virtual void addAttribute(int tag, Object value)
            {
                DcmStoreSCP.StoreDecoder decoder = this;
                this.store.addAttribute(tag, value);
                decoder.isFailure();
            }

            public virtual void reset()
            {
                this.store.reset();
            }
        }
    }
}
