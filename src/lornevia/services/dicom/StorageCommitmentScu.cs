/*
 * Runs DICOM storage commitment requests as queued workers. Each action message becomes a Worker
 * that runs in two stages. PrepareStage checks the referenced SOP instances and collects the valid
 * ones into info. It then generates a transaction UID, sends a CommitTransaction record back to
 * the source and registers the worker in waiters under that UID. ExecuteStage then starts the
 * asynchronous commit. onCommitCompletion uses the transaction UID to find the worker, whose
 * notify writes the statuses, sends the result and acknowledges both messages. reconcile rebuilds
 * workers and waiters from pending messages, and dispose removes the waiters entry.
 */
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.services.messaging;
using lornevia.util;
using System;
using java.lang;
using java.util;
namespace lornevia.services.dicom
{
    public class StorageCommitmentScu : QueueService, lornevia.services.dicom.DcmSvc, DcmStorageCommitmentSCU.CompletionListener
    {
        class Worker : QueueService.Worker, AsyncResult.Listener
        {
            /// <summary>
            /// The CommitTransaction data set that ties this worker to its transaction UID;
            /// PrepareStage or wait() sets it, and dispose() reads it to unregister the worker.
            /// </summary>
            public DataSet @record;
            /// <summary>
            /// Collects the valid SOP class and instance UID pairs and the generated transaction
            /// UID that ExecuteStage passes to scu.perform.
            /// </summary>
            private DcmSCActionInfo info;
            /// <summary>
            /// The step that run() executes; it starts as prepareStage and PrepareStage moves it to
            /// executeStage.
            /// </summary>
            private Runnable stage;
            private DataSet result;
            private readonly Runnable prepareStage;
            private readonly Runnable executeStage;
            private StorageCommitmentScu _parent;
            public Worker(StorageCommitmentScu _parent, Bus.Address address, DataSet message) :
                base(_parent, address, message)
            {
                this._parent = _parent;
                info = new DcmSCActionInfo();
                prepareStage = new PrepareStage(this);
                executeStage = new ExecuteStage(this);
                // The reply sent to target: it carries this worker's refid, the message's
                // referenced SOP sequence and an overall status that PrepareStage or notify sets
                // later.
                result = new DataSet(DcmSvc.CommitResult.def);
                result.set(Message.refid, refid());
                result.set(message.get(DcmSvc.Action.referencedSopSequence));
                this.stage = prepareStage;
            }

            /// <summary>
            /// Returns the reference whose instance UID equals sopuid, or null when sopuid is null
            /// or nothing matches, so notify skips failures it cannot place.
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
            /// <summary>
            /// Store incoming action message.
            /// Called on worker thread.
            /// </summary>
            public virtual void wait(DataSet @record)
            {
                this.@record = @record;
            }

            public virtual void notify(DcmSCEventInfo @event)
            {
                // Holds the worker's lock while result and the referenced items are written and
                // the replies go out.
                lock (this)
                {
                    // If any instance failed, the overall status becomes fair and each matched
                    // failed instance is marked failed with the description for its failure
                    // reason; with no failures only the overall status is set.
                    if (@event.hasFailures())
                    {
                        result.set(DcmSvc.SopResult.status, DcmSvc.Status.fair.ToString());
                        int cnt = @event.getFailedInstanceCount();
                        for (int i = 0; i < cnt; ++i)
                        {
                            DcmSCEventInfo.FailedInstanceReference fail = @event.getFailedInstance(i);
                            DataSet @ref = sopref(fail.sopInstanceUID);
                            if (@ref == null)
                                continue;
                            @ref.set(DcmSvc.SopResult.status, DcmSvc.Status.failed.ToString());
                            @ref.set(DcmSvc.SopResult.desciption, DicomStatus.getStatusDescription(fail.failureReason));
                        }
                    }
                    else
                        result.set(DcmSvc.SopResult.status, DcmSvc.Status.succeeded.ToString());
                    // The result goes to target, then the action message and the transaction
                    // record are both completed, and finally the disposer anchored on the sender
                    // runs.
                    sender.send(target(), result);
                    sender.complete(message);
                    sender.complete(@record);
                    sender.anchor(disposer).run();
                }
            }

            public override void run()
            {
                stage.run();
            }

            public override void dispose()
            {
                // record stays null when PrepareStage found no valid reference, and in that case
                // there is no waiters entry to remove.
                if (@record != null)
                {
                    string txid = @record.getStringAt(DcmSvc.CommitTransaction.transactionUid, 0, null);
                    this._parent.waiters.remove(txid);
                }

                base.dispose();
            }
            private class PrepareStage : Runnable
            {
                /// Start the SCU operation.
                public virtual void run()
                {
                    // A reference that lacks a class or instance UID is marked failed in place,
                    // and the valid ones go into info. For example, with three references of which
                    // one has no instance UID, two instances are added and one is marked "invalid
                    // SOP reference".
                    var refs = (SequenceAttribute)_parent.message.get(DcmSvc.Action.referencedSopSequence);
                    bool hasrefs = false;
                    var _I0 = refs.iterator();
                    while (_I0.hasNext())
                    {
                        DataSet @ref = (DataSet)_I0.next();
                        string uidClass = @ref.getStringAt(DcmSvc.SopReference.referencedSopClassUid, 0, null);
                        string uidInst = @ref.getStringAt(DcmSvc.SopReference.referencedSopInstanceUid, 0, null);
                        if (uidClass == null || uidInst == null)
                        {
                            @ref.set(DcmSvc.SopResult.status, DcmSvc.Status.failed.ToString());
                            @ref.set(DcmSvc.SopResult.desciption, "invalid SOP reference");
                        }
                        else
                        {
                            hasrefs = true;
                            _parent.info.addInstance(uidClass, uidInst);
                        }
                    }

                    if (hasrefs)
                    {
                        var uidgen = (UIDGenerator)ContextBroker.bindToObject("#UIDGenerator");
                        _parent.info.setTransactionUID(uidgen.getNextUID());
                        _parent.@record = new DataSet(DcmSvc.CommitTransaction.def);
                        _parent.@record.set(Message.refid, _parent.refid());
                        _parent.@record.set(DcmSvc.CommitTransaction.transactionUid, _parent.info.getTransactionUID());
                        // The worker is registered under the transaction UID before perform runs,
                        // so onCommitCompletion can find it when the result arrives.
                        _parent._parent.waiters.put(_parent.info.getTransactionUID(), _parent);
                        // The record is sent to source so that a CommitTransaction message exists
                        // for reconcile to use when re-binding the worker to its UID.
                        _parent.sender.send(_parent.source(), _parent.@record);
                        _parent.stage = _parent.executeStage;
                        // Execution follows in the same call; it does not wait for another run().
                        _parent.stage.run();
                    }
                    else
                    {
                        // With no valid reference, which includes an empty sequence, the overall
                        // status is failed and the worker completes without starting a
                        // transaction.
                        _parent.result.set(DcmSvc.SopResult.status, DcmSvc.Status.failed.ToString());
                        _parent.complete(_parent.result);
                    }
                }

                internal PrepareStage(Worker _param1)
                {
                    _parent = _param1;
                }

                internal readonly Worker _parent;
            }

            private class ExecuteStage : Runnable
            {
                /// perform the commit and wait for results
                public virtual void run()
                {
                    // The AsyncResult names this worker as listener and carries its disposer and
                    // result.
                    _parent._parent.scu.perform(_parent._parent.dcmctx, this._parent.info, new AsyncResult(_parent.refid(), _parent, _parent.disposer, _parent.result));
                    _parent.tracker.setObservable(_parent._parent.scu);
                }

                internal ExecuteStage(Worker _param1)
                {
                    _parent = _param1;
                }

                internal readonly Worker _parent;
            }
        }

        private DicomContext dcmctx = new DicomContext();

        private DcmStorageCommitmentSCU scu = new DcmStorageCommitmentSCU();
        private int js;

        public override int capacity()
        {
            return this.js;
        }
        /// <exception cref="java.lang.Exception">throws Exception</exception>
        private void reconcile(Connection source, Iterator mi)
        {
            while (mi.hasNext())
            {
                DataSet message = (DataSet)mi.next();
                string msgid = message.getStringAt(Message.msgid, 0);
                source.suspend(msgid, java.lang.Integer.MAX_VALUE);
                if (message.definition() == DcmSvc.Commit.def)
                {
                    // A Commit message already cached under its msgid is skipped, so the same
                    // message never gets a second worker.
                    if (cache.containsKey(msgid))
                        continue;
                    Worker worker = (Worker)newWorker(((source.address())), message);
                    cache.put(msgid, worker);
                    charge(worker);
                }
                else if (message.definition() == DcmSvc.CommitTransaction.def)
                {
                    // A CommitTransaction message finds its worker through the refid that
                    // PrepareStage wrote. The worker takes the message as its record and is
                    // registered again under the transaction UID; when no worker is cached under
                    // that refid, nothing is done.
                    string uid = message.getStringAt(DcmSvc.CommitTransaction.transactionUid, 0);
                    Worker waiter = (Worker)cache.get(message.getStringAt(Message.refid, 0));
                    if (waiter != null)
                    {
                        waiter.wait(message);
                        waiters.put(uid, waiter);
                    }
                }
                else
                {
                    // Any other message is logged and completed at once through a new Sender.
                    logger.error("unrecognized message " + message.name());
                    // move ack to target
                    new Sender(this, source.address(), null).complete(message).run();
                }
            }
        }
        /// <summary>
        /// Maps transaction UID to worker. PrepareStage and reconcile fill it, onCommitCompletion
        /// reads it and dispose removes entries.
        /// </summary>
        private Hashtable waiters = new Hashtable();
        public virtual void onCommitCompletion(DcmSCEventInfo result)
        {
            // A completion whose transaction UID has no registered worker is ignored.
            Worker worker = (Worker)waiters.get(result.getTransactionUID());
            if (worker != null)
                worker.notify(result);
        }
        public override QueueService.Worker newWorker(Bus.Address address, DataSet message)
        {
            return new Worker(this, address, message);
        }
    }
}
