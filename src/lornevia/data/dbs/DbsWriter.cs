/*
 * Turns the dataset events a DICOM reader produces into database rows on four table levels, and
 * with volume storage also into a file on the open volume. A reader calls beginDataset,
 * addAttribute, beginSequence, endSequence and endDataset. Top-level values and single-item
 * outermost sequences go to a Worker, which sorts them into one StoreCommand per level. On
 * endDataset the Worker stores the levels from the top down, passing each new record id to the
 * level below as a foreign key. It stays in the shared jobs list until done, and endUpdate waits
 * for that before it commits the transaction that nested beginUpdate and endUpdate calls share.
 */
namespace lornevia.data.dbs
{
    using System;
    using System.Runtime.CompilerServices;
    using java.io;
    using java.lang;
    using java.util;
    using lornevia.data.dicom;
    using lornevia.data.model;
    using lornevia.imaging;
    using lornevia.toolkit.database;
    using lornevia.util;

    public class DbsWriter : DbsTransfer, DataTransformer
    {
        /// <summary>
        /// Dataset definition given to a sequence item when the sequence's attribute definition
        /// lists no nested definitions.
        /// </summary>
        private readonly DataSetDefinition dsdCode;
        /// <summary>
        /// The track for a sequence element stack.
        /// </summary>
        private readonly LinkedList sequences;
        /// <summary>
        /// The multicaster.
        /// </summary>
        private Listener multicaster;
        /// <summary>
        /// The nesting depth of update calls.
        /// </summary>
        private int update;
        /// <summary>
        /// Opened by the outermost beginUpdate and committed by the matching endUpdate; the field
        /// is not cleared afterwards.
        /// </summary>
        private Transaction updateTransaction;
        /// <summary>
        /// The current level.
        /// </summary>
        private int level;
        /// <summary>
        /// The current dataset.
        /// </summary>
        private DataSet current;
        /// <summary>
        /// The tag of the outermost sequence.
        /// </summary>
        private int seqtag;
        /// <summary>
        /// Handed to every StoreCommand just before it stores; set through override(bool) and read
        /// through override().
        /// </summary>
        private bool overrideFlag;
        /// <summary>
        /// The worker of the dataset being written.
        /// </summary>
        private Worker job;

        public DbsWriter(lornevia.toolkit.database.DatabaseConnection connection)
            : this(connection, null)
        {
        }

        public DbsWriter(lornevia.toolkit.database.DatabaseConnection connection, lornevia.data.dicom.DcmSchema schema)
            : base(connection, schema)
        {
            this.dsdCode = this.infospace.getDataSetDefinition(Dicom.Code);
            this.sequences = new LinkedList();
            this.overrideFlag = false;
            // After reset there is no job, no current dataset and level is 4, so the first
            // beginDataset creates a plain Worker unless write set a job first.
            this.reset();
        }

        public virtual AsyncResult write(string file)
        {
            // With volume storage the job is a VolumeWorker that keeps the file name; otherwise it
            // is a plain Worker. It is set before reading, so beginDataset only gives it a
            // modality instead of creating another one.
            AsyncResult res = this.job = job = !this.connection().schema.hasVolumeStorage() ? new Worker(this, null) : new VolumeWorker(this, null, file);
            // The reader calls back into this writer's dataset methods, and endDataset submits the
            // job; the returned result is that job, which completes when every level is stored or
            // a store fails.
            new lornevia.data.dicom.DcmReader().read(this, file);
            return res;
        }

        /// <summary>
        /// Adds a file to the batch; the first file of a batch opens its update transaction.
        /// </summary>
        public virtual void writeDataSet(string file)
        {
            // Only the first file of a batch opens the transaction; later files join it, because
            // update stays above zero until execute ends it.
            if (this.update == 0)
            {
                this.beginUpdate();
            }
            this.write(file);
        }

        /// <summary>
        /// Commits the batch written with writeDataSet; the listeners are told once, with the
        /// transaction as the result, when the database has ended it.
        /// </summary>
        public virtual void execute()
        {
            if (this.update == 0)
            {
                return;
            }
            // Read before endUpdate because endUpdate commits it; with update at zero nothing is
            // committed or reported.
            Transaction transaction = this.updateTransaction;
            this.endUpdate();
            transaction.notify(new BatchListener(this));
        }

        /// <summary>
        /// Passes the transaction's completion on to the writer's listeners. It reads the
        /// multicaster at completion time, so listeners added or removed in the meantime are taken
        /// into account.
        /// </summary>
        private class BatchListener : AsyncResult.Listener
        {
            private readonly DbsWriter writer;

            internal BatchListener(DbsWriter writer)
            {
                this.writer = writer;
            }

            public virtual void completed(AsyncResult result)
            {
                if (this.writer.multicaster != null)
                {
                    this.writer.multicaster.completed(this.writer, result);
                }
            }
        }

        public virtual void @override(bool @override)
        {
            this.overrideFlag = @override;
        }

        /// <summary>
        /// Starts a dataset of the given SOP class (or "\\" and a modality); its modality decides the
        /// tables the values go to.
        /// </summary>
        public virtual void beginDataset(string type)
        {
            // Only one top-level dataset may be open at a time; endDataset or reset clears
            // current.
            if (this.current != null)
            {
                throw new java.lang.IllegalStateException();
            }
            ModalityDefinition modality = this.m_dcmSchema.getModalityDefintion(type);
            if (modality == null)
            {
                throw new java.lang.IllegalArgumentException("unknown IOD " + type);
            }
            // job is null after reset unless write created one before reading.
            if (this.job == null)
            {
                this.job = new Worker(this, modality);
            }
            else
            {
                this.job.modality(modality);
            }
            // This dataset only collects sequence items; top-level values go straight to the job.
            this.current = new DataSet(modality.getTerminal());
        }

        public virtual bool @override()
        {
            return this.overrideFlag;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void beginUpdate()
        {
            // Post-increment: only the call that raises the depth from 0 to 1 opens a transaction,
            // and nested calls just count.
            if (this.update++ == 0)
            {
                this.updateTransaction = connection().beginTransaction(Transaction.Type.UPDATE);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void endUpdate()
        {
            // An unbalanced endUpdate is rejected rather than letting the count go negative.
            if ((this.update) == 0)
            {
                throw new java.lang.IllegalStateException("not updating");
            }
            if (--this.update == 0)
            {
                // Before committing, this waits on the first pending job until finish removes it,
                // repeatedly, so every submitted job has stored all its levels inside the
                // transaction. The method is synchronized, so it holds the lock while it waits.
                while (this.jobs.size() > 0)
                {
                    connection().wait((lornevia.util.AsyncResult)this.jobs.get(0), 1000, true);
                }
                this.updateTransaction.commit();
            }
        }

        public virtual Transaction transaction()
        {
            return this.updateTransaction;
        }

        /// <summary>
        /// Ends the current dataset.
        /// </summary>
        public virtual void endDataset()
        {
            // Ending a dataset while a sequence is still open is an error, because the open items
            // would never reach the job.
            if ((this.current == null) || this.isSequence())
            {
                throw new java.lang.IllegalStateException();
            }
            // submit returns false only when the declared frame count differs from the number of
            // bulks collected.
            if (this.job.submit())
            {
                this.reset();
            }
            else
            {
                // On a mismatch the dataset and the sequence stack are dropped, but job is kept
                // with the values it already holds, and nothing is stored.
                if (this.current != null)
                {
                    this.current.clear();
                }
                this.current = null;
                this.sequences.clear();
            }
        }

        public virtual void addAttribute(int tag, object value)
        {
            if (this.current == null)
            {
                throw new java.lang.IllegalStateException();
            }
            // Inside a sequence the value goes into the current item, converted through the
            // infoset's definition; tags the infoset does not know are dropped silently.
            if (this.isSequence())
            {
                AttributeDefinition dad = this.getAttributeDefinition(tag);
                if (dad != null)
                {
                    DataAttribute da = this.getAttribute(dad, value);
                    if (da != null)
                    {
                        this.current.set(da);
                    }
                }
                return;
            }
            // Pixel data: only the first bulk of a BulkAttribute or an array is kept, and other
            // value types for this tag are ignored.
            if (tag == 0x7fe00010)
            {
                if (value is BulkAttribute)
                {
                    this.job.addBulk(tag, ((BulkAttribute)value).get(0));
                }
                else if (value is Bulk)
                {
                    this.job.addBulk(tag, (Bulk)value);
                }
                else if (value is Bulk[])
                {
                    this.job.addBulk(tag, ((Bulk[])value)[0]);
                }
            }
            else if (tag == 0x2001107d)
            {
                // For this tag every bulk of an array is passed on, one call each, while a
                // BulkAttribute still gives only its first bulk.
                if (value is BulkAttribute)
                {
                    this.job.addBulk(tag, ((BulkAttribute)value).get(0));
                }
                else if (value is Bulk)
                {
                    this.job.addBulk(tag, (Bulk)value);
                }
                else if (value is Bulk[])
                {
                    Bulk[] bulks = (Bulk[])value;
                    for (int i = 0; i < bulks.Length; i++)
                    {
                        this.job.addBulk(tag, bulks[i]);
                    }
                }
            }
            else
            {
                // Every other top-level value goes to the job, including a finished single-item
                // sequence from endSequence; the job keeps it only if some level's table has a
                // column for the tag.
                this.job.addNonBulk(tag, value);
            }
        }

        public virtual bool beginSequence(int tag)
        {
            if (this.current == null)
            {
                throw new java.lang.IllegalStateException();
            }
            // The caller receives false for a tag the infoset does not know, and no item is
            // opened.
            AttributeDefinition adSeq = this.getAttributeDefinition(tag);
            if (adSeq == null)
            {
                return false;
            }
            // If the tag repeats, the existing sequence attribute is reused, so later items are
            // appended to it.
            SequenceAttribute seqAtt = (SequenceAttribute)this.current.get(tag);
            if (seqAtt == null)
            {
                // Relies on set(tag, null) leaving an attribute of the tag's type, which is then
                // read back so the cast succeeds.
                this.current.set(tag, null);
                seqAtt = (SequenceAttribute)this.current.get(tag);
            }
            // Only the outermost sequence tag is recorded; endSequence looks it up once the stack
            // is empty again.
            if (this.sequences.size() == 0)
            {
                this.seqtag = tag;
            }
            // The enclosing dataset is pushed and the new item becomes current; endSequence pops
            // it back.
            this.sequences.addLast(this.current);
            DataSetDefinition nested = null;
            // Example: a sequence whose definition lists no nested definitions gets items of the
            // Code definition; otherwise the first listed definition is used and any others are
            // ignored.
            if (adSeq.getNestedDataSetDefinitions().Length == 0)
            {
                nested = this.dsdCode;
            }
            else
            {
                nested = adSeq.getNestedDataSetDefinitions()[0];
            }
            this.current = new DataSet(nested);
            seqAtt.add(this.current);
            return true;
        }

        public virtual void endSequence()
        {
            if ((this.current == null) || !this.isSequence())
            {
                throw new java.lang.IllegalStateException();
            }
            this.current = (DataSet)this.sequences.removeLast();
            DataAttribute da = this.current.get(this.seqtag);
            // Back at top level, an outermost sequence with exactly one item goes to the job as a
            // whole; with zero or several items it stays only in current. While still nested, the
            // check stops before da is read.
            if (!this.isSequence() && (da.size() == 1))
            {
                this.addAttribute(this.seqtag, da);
            }
        }

        public virtual void reset()
        {
            // Drops the job, so the next beginDataset starts a new Worker; a submitted job can
            // still be reached through jobs.
            this.sequences.clear();
            this.job = null;
            // 4 is one past the last store level, so an attribute is stored nowhere until
            // getColumn sets a level.
            this.level = 4;
            if (this.current != null)
            {
                this.current.clear();
            }
            this.current = null;
            this.seqtag = 0;
        }

        private AttributeDefinition getAttributeDefinition(int tag)
        {
            return this.m_dcmSchema.getInfoset().getAttributeDefinition(tag);
        }

        private DataAttribute getAttribute(AttributeDefinition dad, object value)
        {
            // A value that is already a DataAttribute passes through unchanged, which endSequence
            // depends on; any other value is converted for the definition.
            return !(value is DataAttribute) ? DataCluster.createAttribute(dad, value) : (DataAttribute)value;
        }

        private bool isSequence()
        {
            return this.sequences.size() > 0;
        }

        public virtual void addListener(Listener listener)
        {
            // With a single listener the field holds that listener directly; further ones are
            // chained through Multicaster nodes.
            this.multicaster = Multicaster.add(this.multicaster, listener);
        }

        public virtual void removeListener(Listener listener)
        {
            this.multicaster = Multicaster.remove(this.multicaster, listener);
        }

        /// <summary>
        /// Hook that VolumeWorker uses to open the target file; commitDcmIO closes it once the
        /// dataset has been written.
        /// </summary>
        public virtual DcmIO allocDcmIO(string path)
        {
            return new DcmIO(path, false, true);
        }

        public virtual void commitDcmIO(DcmIO dcmio)
        {
            dcmio.close();
        }

        /// <summary>
        /// Holds one instance's pixel bulks as a single bulk value, together with the pixel-bytes
        /// and offset-vector attributes that StoreCommand asks for through this interface.
        /// </summary>
        private class FrameVector : ArrayList, StoreCommand.FrameVector
        {
            public readonly IntAttribute offvec;
            public readonly IntAttribute bytes;

            internal FrameVector(IntAttribute bytes, IntAttribute offvec)
            {
                this.bytes = bytes;
                this.offvec = offvec;
            }

            public virtual string getTransferSyntax()
            {
                // Taken only from the first bulk, which must be an EncodedBulk; an empty vector
                // reports a fixed default UID.
                return (this.size() <= 0) ? "1.2.840.10008.1.2" : ((EncodedBulk)this.get(0)).getTransferSyntax();
            }

            public virtual IntAttribute offsetVectorAttribute()
            {
                return this.offvec;
            }

            public virtual IntAttribute pixelBytesAttribute()
            {
                return this.bytes;
            }
        }

        /// <summary>
        /// Store job for one instance. It fills four StoreCommands, with index 0 the lowest table
        /// level, and then, as an AsyncResult, stores them top-down and ends with the SOP
        /// references or an exception.
        /// </summary>
        private class Worker : AbstractAsyncResult, AsyncResult.Listener
        {
            private FrameVector frames;
            protected readonly DbsWriter parent;
            /// <gluecode access="internal"/>
            public StoreCommand[] storeSet;
            /// <gluecode access="internal"/>
            public ModalityDefinition modalityDefinition;
            /// <gluecode access="internal"/>
            public string sopInstance;
            /// <gluecode access="internal"/>
            public string sopClass;
            /// <gluecode access="internal"/>
            public StoreCommand.Result result;
            /// <gluecode access="internal"/>
            public object stateValue;
            /// <gluecode access="internal"/>
            public int phase;
            /// <gluecode access="internal"/>
            public ArrayList soprefs;

            /// <param name="modality">the relevant modality, or null if no specific modality</param>
            public Worker(DbsWriter writer, ModalityDefinition modality)
            {
                this.parent = writer;
                this.soprefs = new ArrayList();
                // With a null modality storeSet stays unset until beginDataset supplies one.
                this.modality(modality);
            }

            /// <gluecode access="internal"/>
            public virtual void modality(ModalityDefinition modality)
            {
                this.modalityDefinition = modality;
                if (modality == null)
                {
                    return;
                }
                // Starts at the origin of the terminal definition; a Frame definition is replaced
                // by its parent, so frames do not get a level of their own.
                DataSetDefinition dsdRoot = modality.getTerminal().getOrigin();
                if ((object)dsdRoot == (object)this.parent.infospace.getDataSetDefinition(Dicom.Frame))
                {
                    dsdRoot = dsdRoot.getParent();
                }
                this.storeSet = new StoreCommand[4];
                // Each step takes the origin and then the parent, so storeSet[0] is the lowest
                // table and storeSet[3] the highest.
                for (int i = 0; i < 4; i++)
                {
                    dsdRoot = dsdRoot.getOrigin();
                    this.storeSet[i] = new StoreCommand(this.parent.iod2table(dsdRoot));
                    dsdRoot = dsdRoot.getParent();
                }
            }

            public virtual Schema.Column getColumn(int tag)
            {
                // Only top-level tags are looked up in tables; sequence items never get here.
                if (this.parent.isSequence())
                {
                    throw new java.lang.IllegalStateException();
                }
                Schema.Column col = null;
                // Searches the levels from lowest to highest and leaves the first matching index
                // in the writer's level field for addAttribute. With no match, level ends at 4 and
                // null is returned.
                for (this.parent.level = 0; this.parent.level < 4; this.parent.level++)
                {
                    col = this.storeSet[this.parent.level].table.column(tag);
                    if (col != null)
                    {
                        break;
                    }
                }
                return col;
            }

            public virtual void addAttribute(DataAttribute att)
            {
                if (att != null)
                {
                    // SOP instance UID: the first value sets sopInstance, and a later, different
                    // value throws.
                    if (att.tag() == 0x80018)
                    {
                        if (this.sopInstance == null)
                        {
                            this.sopInstance = (string)att.getAt(0);
                        }
                        else if (!this.sopInstance.Equals(att.getAt(0)))
                        {
                            throw new java.lang.IllegalStateException("invalid SOP instance");
                        }
                    }
                    else if (att.tag() == 0x80016)
                    {
                        this.sopClass = (string)att.getAt(0);
                    }
                    // Stores the value at the level found and moves upward as long as each level's
                    // set returns true; the first false stops it. level stays advanced, so a later
                    // addAttribute without a new lookup continues above.
                    while (this.parent.level < 4)
                    {
                        if (!this.storeSet[this.parent.level++].set(att))
                        {
                            break;
                        }
                    }
                }
            }

            public virtual void addNonBulk(int tag, object value)
            {
                Schema.Column col = this.getColumn(tag);
                if (col != null)
                {
                    this.addAttribute(this.parent.getAttribute(col.definition, value));
                }
            }

            public virtual void addBulk(int tag, Bulk bulk)
            {
                // The vector and its two attributes are created with the first bulk. The tag is
                // not kept, so bulks of both tags end up in one vector.
                if (this.frames == null)
                {
                    this.frames = new FrameVector((IntAttribute)this.parent.infospace.createDataAttribute(this.parent.m_columns.dadPixelBytes),
                                                  (IntAttribute)this.parent.infospace.createDataAttribute(this.parent.m_columns.dadOffsetVector));
                }
                this.frames.add(bulk);
            }

            public virtual int frameCount()
            {
                return (this.frames == null) ? 0 : this.frames.size();
            }

            public virtual bool submit()
            {
                // A frame count declared at the lowest level must equal the number of bulks;
                // without it, any count passes. Example: a declared count of 3 with 2 bulks
                // returns false and nothing is stored.
                IntAttribute num = (IntAttribute)this.storeSet[0].get(0x280008);
                int frames = ((num == null) || (num.size() == 0)) ? this.frameCount() : num.get(0);
                if (frames == this.frameCount())
                {
                    if (this.parent.multicaster != null)
                    {
                        // Listeners hear completing before the job joins jobs and before any store
                        // starts.
                        this.parent.multicaster.completing(parent, this);
                    }

                    // Being in jobs makes endUpdate wait for this job; finish removes it.
                    this.parent.jobs.add(this);
                    if (this.frameCount() > 0)
                    {
                        // All frames go to the lowest level as one bulk attribute, together with
                        // the first frame's transfer syntax.
                        BulkAttribute bulks = (BulkAttribute)this.parent.infospace.createDataAttribute(0x7fe00010);
                        bulks.set(0, this.frames);
                        this.storeSet[0].set(bulks);
                        StringAttribute ts = (StringAttribute)this.parent.infospace.createDataAttribute(this.parent.m_columns.dadTransferSyntax);
                        ts.set(0, this.frames.getTransferSyntax());
                        this.storeSet[0].set(ts);
                    }
                    if (this.sopInstance != null)
                    {
                        // Zero or one frame gives a single reference with index 0, while 3 frames
                        // give indexes 1, 2 and 3; without a SOP instance no reference is made.
                        if (frames <= 1)
                        {
                            this.soprefs.add(new SopReference(this.sopInstance, 0));
                        }
                        else
                        {
                            for (int i = 0; i < frames; i++)
                            {
                                this.soprefs.add(new SopReference(this.sopInstance, i + 1));
                            }
                        }
                    }
                    // Starts the store chain: phase 0 with no result goes straight to storing the
                    // highest level.
                    this.completed(null);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Stores the levels one after another, patient first: each stored record's id becomes
            /// the foreign key of the level below. Ends with the SOP references, or with the
            /// exception that stopped it.
            /// </summary>
            public virtual void completed(AsyncResult r)
            {
                try
                {
                    // r is null only on the first call from submit; later calls come from the
                    // notify registered below.
                    if (r != null)
                    {
                        object outcome = r.state();
                        // A store that does not return an IntAttribute id ends the job with its
                        // exception, or with an IllegalStateException naming any other outcome.
                        if (!(outcome is IntAttribute))
                        {
                            this.finish((outcome is java.lang.Exception) ? outcome : new java.lang.IllegalStateException("store failed: " + outcome));
                            return;
                        }
                        // Index of the level just stored. Example: phase 1 stored storeSet[3], and
                        // if it returned id 42, storeSet[2] gets 42 in its foreign-key column when
                        // its table relates to that one. At phase 4 the index is 0 and there is no
                        // child.
                        int stored = 4 - this.phase;
                        if (stored > 0)
                        {
                            StoreCommand child = this.storeSet[stored - 1];
                            Schema.Relation relation = child.table.relation(this.storeSet[stored].table);
                            if (relation != null && relation.foreign != null)
                            {
                                IntAttribute fkey = (IntAttribute)this.parent.infospace.createDataAttribute(relation.foreign.definition);
                                fkey.add(((IntAttribute)outcome).get(0));
                                child.set(fkey);
                            }
                        }
                    }
                    // Phase 4 means storeSet[0] is stored, so the job ends with a read-only list
                    // of its SOP references.
                    if (this.phase == 4)
                    {
                        this.finish(Collections.unmodifiableList(this.soprefs));
                        return;
                    }
                    // Phase 1 stores index 3, phase 2 index 2, and so on down to phase 4 storing
                    // index 0.
                    this.phase++;
                    StoreCommand command = this.storeSet[4 - this.phase];
                    command.@override(this.parent.@override());
                    this.result = command.store(null);
                    // The worker listens to its own store result, so completed runs again with it.
                    this.result.notify(this);
                }
                catch (java.lang.Exception e)
                {
                    // An exception while preparing or starting a store also ends the job, with
                    // that exception as its state.
                    this.finish(e);
                }
            }

            protected virtual void finish(object state)
            {
                this.stateValue = state;
                // Leaving jobs is what lets a waiting endUpdate go on to commit.
                this.parent.jobs.remove(this);
                this.complete();
            }

            public override object state()
            {
                // The state stays hidden until complete() has run.
                return (this.isCompleted()) ? this.stateValue : null;
            }

            public override object identity()
            {
                // The identity is the writer, not the worker.
                return this.parent;
            }
        }

        /// <summary>
        /// Stores one instance's values in the database and the instance itself as a file in the
        /// schema's open volume; its bulks go only into that file.
        /// </summary>
        private class VolumeWorker : Worker
        {
            /// <gluecode access="internal"/>
            public ArrayList cache;
            /// <gluecode access="internal"/>
            public ArrayList bulks;
            /// <gluecode access="internal"/>
            public string file;
            /// <gluecode access="internal"/>
            public int pixelDataTag;

            public VolumeWorker(DbsWriter writer, ModalityDefinition modality, string file) : base(writer, modality)
            {
                this.cache = new ArrayList();
                this.file = file;
            }

            public override void addNonBulk(int tag, object value)
            {
                Schema.Column col = this.getColumn(tag);
                if (col != null)
                {
                    DataAttribute da = this.parent.getAttribute(col.definition, value);
                    this.addAttribute(da);
                    // Every value that has a column is also cached for the file, and so are values
                    // the infoset knows without any column.
                    this.cache.add(da);
                }
                else
                {
                    AttributeDefinition dad = this.parent.getAttributeDefinition(tag);
                    if (dad != null)
                    {
                        DataAttribute da = this.parent.getAttribute(dad, value);
                        this.cache.add(da);
                    }
                }
            }

            public override void addBulk(int tag, Bulk bulk)
            {
                // The first bulk fixes the tag, and a bulk with a different tag is refused,
                // because the file gets a single bulk attribute.
                if (this.bulks == null)
                {
                    this.bulks = new ArrayList();
                    this.pixelDataTag = tag;
                }
                else if (tag != this.pixelDataTag)
                {
                    throw new java.lang.IllegalArgumentException();
                }
                this.bulks.add(bulk);
            }

            public override int frameCount()
            {
                return this.bulks == null ? 0 : this.bulks.size();
            }

            /// <summary>
            /// The instance goes as a P10 file into the open volume (a copy of the file read, or
            /// the cached values and bulks written anew); the image record keeps the volume and
            /// file ids instead of the pixel data.
            /// </summary>
            public override bool submit()
            {
                IntAttribute num = (IntAttribute)this.storeSet[0].get(0x280008);
                int frames = ((num == null) || (num.size() == 0)) ? this.frameCount() : num.get(0);
                if (frames != this.frameCount())
                {
                    return false;
                }
                if (this.parent.multicaster != null)
                {
                    this.parent.multicaster.completing(parent, this);
                }
                this.parent.jobs.add(this);
                try
                {
                    Schema schema = this.parent.dbsSchema();
                    string volume = schema.getOpenVolumeId();
                    // Without an open volume the job finishes with this exception, and submit
                    // still returns true.
                    if (volume == null)
                    {
                        throw new java.lang.IllegalStateException("no open volume");
                    }
                    string dir = schema.getVolumePath(volume);
                    // Named after the SOP instance UID, or a fixed base when none was seen;
                    // createFileName avoids names already taken.
                    string path = this.createFileName(dir, (this.sopInstance == null) ? "instance" : this.sopInstance);
                    // When the worker came from write with a file name, that file is copied as it
                    // is; otherwise the cached values are written into a new file.
                    if (this.file != null)
                    {
                        global::System.IO.File.Copy(this.file, path);
                    }
                    else
                    {
                        DcmIO io = this.parent.allocDcmIO(path);
                        DcmWriter writer = new DcmWriter(io);
                        // The nested DcmWriter replays the cached values in the order they
                        // arrived, then the bulks, inside its own update.
                        writer.beginUpdate();
                        writer.beginDataset(this.sopClass);
                        for (int i = 0; i < this.cache.size(); i++)
                        {
                            DataAttribute da = (DataAttribute)this.cache.get(i);
                            writer.addAttribute(da.tag(), da);
                        }
                        if (this.bulks != null)
                        {
                            writer.addAttribute(this.pixelDataTag, (Bulk[])this.bulks.toArray(new Bulk[this.bulks.size()]));
                        }
                        writer.endDataset();
                        writer.endUpdate();
                        this.parent.commitDcmIO(io);
                    }
                    // The lowest level records the volume id and the bare file name, not the full
                    // path.
                    StringAttribute volumeId = (StringAttribute)this.parent.infospace.createDataAttribute(this.parent.m_columns.dadVolumeId);
                    volumeId.add(volume);
                    this.storeSet[0].set(volumeId);
                    StringAttribute fileId = (StringAttribute)this.parent.infospace.createDataAttribute(this.parent.m_columns.dadFileId);
                    fileId.add(new File(path).getName());
                    this.storeSet[0].set(fileId);
                }
                catch (java.lang.Exception e)
                {
                    // A failed copy or write ends the job with its exception; returning true makes
                    // endDataset reset instead of keeping the job.
                    this.finish(e);
                    return true;
                }
                if (this.sopInstance != null)
                {
                    if (frames <= 1)
                    {
                        this.soprefs.add(new SopReference(this.sopInstance, 0));
                    }
                    else
                    {
                        for (int i = 0; i < frames; i++)
                        {
                            this.soprefs.add(new SopReference(this.sopInstance, i + 1));
                        }
                    }
                }
                this.completed(null);
                return true;
            }

            public virtual string createFileName(string dir, string @base)
            {
                // Example: base x in directory d gives d/x, or if that exists d/x_0, d/x_1 and so
                // on up to d/x_10239, after which it throws.
                string res = dir + "/" + @base;

                File f = new File(res);
                if (!f.exists())
                {
                    return res;
                }
                for (int i = 0; i < 10240; i++)
                {
                    string file = res + "_" + java.lang.Integer.toString(i);

                    f = new File(file);
                    if (!f.exists())
                    {
                        return file;
                    }
                }
                throw new java.lang.IllegalStateException("can't create file name: " + res);
            }
        }

        /// <summary>
        /// Each node holds an immutable pair of listeners, forming a binary tree. add and remove
        /// return a new root instead of changing nodes, so a chain that is being called is never
        /// altered.
        /// </summary>
        public class Multicaster : Listener
        {
            public readonly EventListener a;

            public readonly EventListener b;

            public static Listener add(Listener a, Listener b)
            {
                return (Listener)Multicaster.addInternal(a, b);
            }

            public static Listener remove(Listener l, Listener oldl)
            {
                return (Listener)Multicaster.removeInternal(l, oldl);
            }

            public virtual void completing(DbsWriter sender, AsyncResult result)
            {
                // a is called before b, and add puts the existing chain in a, so listeners are
                // called in the order they were added.
                if (this.a != null)
                {
                    ((Listener)this.a).completing(sender, result);
                }
                if (this.b != null)
                {
                    ((Listener)this.b).completing(sender, result);
                }
            }

            public virtual void completed(DbsWriter sender, AsyncResult result)
            {
                if (this.a != null)
                {
                    ((Listener)this.a).completed(sender, result);
                }
                if (this.b != null)
                {
                    ((Listener)this.b).completed(sender, result);
                }
            }

            public Multicaster(EventListener a, EventListener b)
            {
                this.a = a;
                this.b = b;
            }

            public static EventListener addInternal(EventListener a, EventListener b)
            {
                // If one side is null the other listener itself is returned, so a single listener
                // needs no node.
                if (a == null)
                {
                    return b;
                }
                if (b == null)
                {
                    return a;
                }
                return new Multicaster(a, b);
            }

            public static EventListener removeInternal(EventListener m, EventListener r)
            {
                // Removing the listener itself, or removing from nothing, leaves null.
                if ((m == r) || (m == null))
                {
                    return null;
                }
                if (m is Multicaster)
                {
                    return ((Multicaster)m).remove(r);
                }
                return m;
            }

            public virtual EventListener remove(EventListener r)
            {
                // Compared by identity and only one occurrence is removed; the sibling takes this
                // node's place.
                if ((object)r == (object)this.a)
                {
                    return this.b;
                }
                if ((object)r == (object)this.b)
                {
                    return this.a;
                }
                // Otherwise both branches are searched and the node is rebuilt only if one
                // changed, so removing an unknown listener returns this same node.
                EventListener a2 = Multicaster.removeInternal(this.a, r);
                EventListener b2 = Multicaster.removeInternal(this.b, r);
                if (a2 != this.a || b2 != this.b)
                {
                    return Multicaster.addInternal(a2, b2);
                }
                return this;
            }
        }

        /// <summary>
        /// completing comes once per instance from submit, before storing; completed comes once per
        /// batch from execute, after the transaction has ended.
        /// </summary>
        public interface Listener : EventListener
        {
            void completing(DbsWriter sender, AsyncResult result);

            void completed(DbsWriter sender, AsyncResult result);
        }
    }
}
