/*
 * Reads one referenced DICOM instance per queued message and then hands it to an asynchronous
 * store operation. Each message gets its own Worker, which moves through two stages: reading, then
 * sending. run always executes the current stage. If reading fails, the failure is recorded on the
 * first SOP reference and the sending stage runs at once. If reading succeeds, the worker sends a
 * message to its target and leaves sending for its next run call. Every worker's DcmStoreSCU and
 * dispatch share the service's single DicomContext.
 */
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.services.messaging;
using lornevia.util;
using System;
using java.lang;

namespace lornevia.services.dicom
{
    public class StorageScu : QueueService, lornevia.services.dicom.DcmSvc
    {
        private readonly lornevia.data.model.DataSetDefinition frameDef = Bus.def(DcmSvc.Image.Frame.name);
        /// <summary>
        /// One context per service instance, passed to every worker's DcmStoreSCU and to each
        /// dispatch.
        /// </summary>
        private lornevia.data.dicom.DicomContext dcmctx = new lornevia.data.dicom.DicomContext();
        /// <summary>
        /// Constructiuon worker given message.
        /// </summary>
        public override QueueService.Worker newWorker(Bus.Address address, lornevia.data.model.DataSet message)
        {
            // A new Worker per message keeps the stage, action and result state separate for each
            // message.
            return new lornevia.services.dicom.StorageScu.Worker(this, address, message);
        }

        public const string fileUrn = "file://";
        public const string httpUrn = "http://";

        class Worker : QueueService.Worker, AsyncResult.Listener, Context
        {
            private DcmStoreSCU scu;
            private DcmOperationResult action;
            private DataSet result;
            private Runnable stage;
            private readonly Runnable reading;
            private readonly Runnable sending;
            private StorageScu _parent;
            public Worker(StorageScu _parent, Bus.Address address, DataSet message) :
                base(_parent, address, message)
            {
                this._parent = _parent;
                scu = new DcmStoreSCU(_parent.dcmctx);
                reading = new ReadingStage(this);
                sending = new SendingStage(this);
                // A fresh worker starts in the reading stage, so its first run call reads.
                this.stage = reading;
            }


            public override void run()
            {
                stage.run();
            }

            public virtual void read(DataTransformer cluster, DataSet sopref)
            {
                string sopurn = sopref.getStringAt(DcmSvc.SopReference.referencedSopUrn, 0);
                if (sopurn.StartsWith(StorageScu.fileUrn, StringComparison.Ordinal) || sopurn.StartsWith(StorageScu.httpUrn, StringComparison.Ordinal))
                {
                    new DcmReader().read(cluster, sopurn.Substring(StorageScu.fileUrn.Length));
                }
                else
                    throw new java.lang.IllegalArgumentException("unrecognized urn scheme");
            }

            /// <summary>
            /// Returns the first sequence item whose referenced instance UID equals sopuid. Returns
            /// null if sopuid is null or no item matches.
            /// </summary>
            private DataSet sopref(string sopuid)
            {
                if (sopuid != null)
                {
                    var refs = (SequenceAttribute)message.get(DcmSvc.Action.referencedSopSequence);
                    var _I0 = refs.iterator();
                    while (_I0.hasNext())
                    {
                        DataSet @ref = (DataSet)_I0.next();
                        if (sopuid.Equals(@ref.getStringAt(DcmSvc.SopReference.referencedSopInstanceUid, 0, null)))
                            return @ref;
                    }
                }

                return null;
            }
            private class ReadingStage : Runnable
            {
                /// Start reading an image.
                public virtual void run()
                {
                    DataSet cluster = new DataSet(DcmSvc.CStoreRQCluster.def);
                    DataSet sopref = _parent.message.getDataSetAt(DcmSvc.Action.referencedSopSequence, 0);
                    DataSet header = null;
                    // The action is created before reading so that the sending stage has an
                    // operation to dispatch on both the success and the failure path.
                    _parent.action = _parent.scu.add(header);
                    try
                    {
                        _parent.read(cluster, sopref);
                    }
                    catch (java.lang.Exception x)
                    {
                        // The failure is written onto the SOP reference item inside the message
                        // itself.
                        sopref.set(DcmSvc.SopResult.status, DcmSvc.Status.failed.ToString());
                        sopref.set(DcmSvc.SopResult.desciption, x.getMessage());
                        _parent.stage = _parent.sending;
                        // On failure, sending runs immediately instead of waiting for the next run
                        // call.
                        _parent.stage.run();
                        return;
                    }

                    _parent.sender.send(_parent.target(), header);
                    // The stage is switched only after the send, so dispatch happens on a later
                    // run call.
                    _parent.stage = _parent.sending;
                }

                internal ReadingStage(Worker _param1)
                {
                    _parent = _param1;
                }

                internal readonly Worker _parent;
            }

            private class SendingStage : Runnable
            {
                public virtual void run()
                {
                    // The worker is the listener, and the result is keyed by the worker's refid.
                    _parent.action.dispatch(_parent._parent.dcmctx, new AsyncResult(this._parent.refid(), _parent, _parent.disposer));
                    // The tracker is pointed at this worker's SCU once the operation has been
                    // dispatched.
                    _parent.tracker.setObservable(_parent.scu);
                }

                internal SendingStage(Worker _param1)
                {
                    _parent = _param1;
                }

                internal readonly Worker _parent;
            }
        }
    }
}
