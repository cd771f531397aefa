/*
 * Exports records from the database as DICOM part 10 files into a directory, one file per
 * instance. Each public export method first makes sure the target directory exists. It then either
 * takes a loaded record or builds a table query, and hands it to a nested Worker that reads into a
 * fresh DataCluster tree. When that read completes, the worker walks the tree and writes each
 * instance. A Handler, by default one static instance shared by all exporters, picks each file
 * name and is called before and after each file. The Writer subclass can filter attributes by
 * modality affinity and fills in mandatory attributes that were never set for a dataset's SOP
 * class.
 */
using java.io;
using java.nio;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.dicom.codec;
using lornevia.data.model;
using lornevia.toolkit.database;
using lornevia.toolkit.imaging.codecs;
using lornevia.util;

namespace lornevia.data.dbs
{
    /// <summary>
    /// The handler and the optional DICOM context held here are read by each Worker when it writes,
    /// not when it is created.
    /// </summary>
    public class DbsExporter : DbsReader
    {
        /// <summary>
        /// Uses the shared static default handler and no schema.
        /// </summary>
        public DbsExporter(DatabaseConnection connection)
            : this(connection, defaultHandler, null)
        {
        }

        public DbsExporter(DatabaseConnection connection, Handler handler)
            : this(connection, handler, null)
        {
        }

        public DbsExporter(DatabaseConnection connection, Handler handler, DcmSchema schema)
            : base(connection, schema)
        {
            // A null handler falls back to the shared default, so handler is never null after
            // construction.
            this.handler = handler == null ? defaultHandler : handler;
        }

        /// <summary>
        /// Each worker clones the context set here under the DbsContext name when it writes. If it
        /// is left null, workers reuse or create a registered DbsContext instead.
        /// </summary>
        public virtual void setDicomContext(DicomContext context)
        {
            this.context = context;
        }

        public virtual DicomContext getDicomContext()
        {
            return context;
        }

        /// <summary>
        /// Creates the directory and any missing parents when absent. An existing non-directory at
        /// the path raises IOException, so the export methods fail before any Worker is made.
        /// </summary>
        private File ensure(string path)
        {
            File dir = new File(path);
            if (!dir.exists())
                dir.mkdirs();
            else if (!dir.isDirectory())
                throw new IOException("'" + dir.getCanonicalPath() + "' is not a directory.");
            return dir;
        }

        /// <summary>
        /// Scans characters in order and stops at the first decisive one. A char above 255 gives
        /// false and the escape char gives true; a string with neither, including an empty one,
        /// gives true. For example "ABC" gives true, while a char above 255 with no earlier escape
        /// gives false.
        /// </summary>
        private static bool isEncoded(string value)
        {
            char[] ch = value.ToCharArray();
            int i;
            bool ret = true;
            for (i = 0; i < ch.Length; i++)
            {
                if (ch[i] > 255)
                {
                    ret = false;
                    break;
                }
                else if (ch[i] == ESCAPE)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted query literal: a'b becomes
        /// a''b. Null passes through unchanged.
        /// </summary>
        private static string quote(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        public virtual AsyncResult export(Record record, string path)
        {
            // The returned AsyncResult is the Worker itself, which writes the files once its read
            // completes.
            return new Worker(this, record, ensure(path));
        }

        public virtual AsyncResult exportPatient(string qualification, string path)
        {
            Schema.Table table = m_dbsSchema.table(ContextBroker.infospace().getDataSetDefinition(Dicom.Patient));
            // The qualification is used as the patient-table query exactly as given, without the
            // quoting the study and series variants apply.
            return new Worker(this, table, qualification, ensure(path));
        }

        public virtual AsyncResult exportStudy(string studyInstanceUid, string path)
        {
            Schema.Table table = m_dbsSchema.table(ContextBroker.infospace().getDataSetDefinition(Dicom.Study));
            // For uid 1.2.3 the query becomes dicom:studyInstanceUid='1.2.3'.
            string query = "dicom:studyInstanceUid='" + quote(studyInstanceUid) + "'";
            return new Worker(this, table, query, ensure(path));
        }

        public virtual AsyncResult exportSeries(string seriesInstanceUid, string path)
        {
            // The series table comes from DbsTransfer's definition rather than the infospace
            // lookup used for patients and studies.
            Schema.Table table = m_dbsSchema.table(DbsTransfer.dsdSeries);
            string query = "dicom:seriesInstanceUid='" + quote(seriesInstanceUid) + "'";
            return new Worker(this, table, query, ensure(path));
        }

        // Handler
        public class Handler
        {
            /// <summary>
            /// Offset added to instance numbers to step past existing files. It persists between
            /// calls and is reset only when the first instance of a series (sopNumber 0) is named.
            /// The default handler is static, so this state is shared by every exporter using it.
            /// </summary>
            private int baseNumber;
            public Handler()
            {
                baseNumber = 0;
            }

            /// <summary>
            /// Called after the writer is created and given its context but before the instance is
            /// encoded, so an override can still configure the writer.
            /// </summary>
            public virtual void committing(File file, string sopInstance, DataTransformer writer)
            {
            }

            /// <summary>
            /// Called after the worker has waited on the encoding of this file.
            /// </summary>
            public virtual void commited(File file, string sopInstance)
            {
            }

            /// <summary>
            /// Builds an eight-character name from the parent's Modality (0008,0060), defaulting to
            /// OT, padded with zeros and ending in the Instance Number (0020,0013) plus baseNumber;
            /// sopNumber + 1 is used when the instance number is absent. For modality CT and
            /// instance 17, CT000000 is cut to CT0000 and 17 is appended, giving CT000017. If that
            /// file exists, baseNumber grows by 1000 and CT001017 is tried, repeating until a free
            /// name is found.
            /// </summary>
            public virtual File @file(DataNode node, int sopNumber, File path)
            {
                if (sopNumber == 0)
                    baseNumber = 0;
                string objectType = node.getParent().getStringAt(0x80060, 0, "OT");
                // A modality longer than eight characters makes this Substring throw, as does a
                // number below with more digits than the remaining width. The exception ends the
                // export through the worker's catch.
                string sourceName = objectType + "00000000".Substring(objectType.Length);
                File file;
                string name;
                int number;
                for (;;)
                {
                    number = node.getIntAt(0x200013, 0, sopNumber + 1) + baseNumber;
                    name = java.lang.Integer.toString(number);
                    name = sourceName.Substring(0, 8 - name.Length) + name;
                    file = new File(path, name);
                    if (!file.exists())
                        break;
                    baseNumber += 1000;
                }
                return file;
            }

            public virtual bool error(java.lang.Exception e)
            {
                // Logs the exception under the exporter's logger and returns false.
                Logger.getLogger(java.lang.Class.FromType(typeof(DbsExporter))).error(e);
                return false;
            }

            public virtual bool isAborted()
            {
                return false;
            }
        }

        /// <summary>
        /// Name under which getContext clones or looks up the writing context.
        /// </summary>
        private const string DBS_CONTEXT_NAME = "DbsContext";
        /// <summary>
        /// Escape character whose presence makes isEncoded treat a string as needing re-decoding.
        /// </summary>
        private const char ESCAPE = '\u001B';
        private static Handler defaultHandler = new Handler();
        private Handler handler;
        private DicomContext context;
        /// <summary>
        /// Both flags are read once from preferences at class load and default to true. VALIDATE
        /// gates the modality check in Writer.addAttribute; HANDLE_SPECIFIC_CHARSET gates string
        /// re-decoding in write.
        /// </summary>
        private static bool VALIDATE = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(DbsExporter)), "DbsExporter.validate", true);
        private static bool HANDLE_SPECIFIC_CHARSET = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(DbsExporter)), "DbsExporter.charset", true);

        // Worker
        private sealed class Worker : DbsReader.Worker
        {
            private readonly File path;
            /// <summary>
            /// Starts empty so the first string attribute written triggers a character-set lookup.
            /// Once it is non-empty it is kept for the rest of this worker's export.
            /// </summary>
            private string charset;
            /// <summary>
            /// Each constructor gives the base reader a fresh DataCluster on the exporter's DICOM
            /// schema; complete later walks that cluster as its sink.
            /// </summary>
            public Worker(DbsExporter outer, Record record, File path)
                : base(outer, new DataCluster(outer.m_dcmSchema), record)
            {
                charset = "";
                this.path = path;
            }

            public Worker(DbsExporter outer, Schema.Table table, string query, File path)
                : base(outer, new DataCluster(outer.m_dcmSchema), table, query)
            {
                charset = "";
                this.path = path;
            }

            /// <summary>
            /// Once the records are read, each instance is written as a part 10 file (its attributes and its
            /// ancestors', with its pixel data) to the file the handler names for it, series by series; the
            /// handler is told before and after each file. The first failure ends the export.
            /// </summary>
            public override void complete(object state)
            {
                // Nothing is written when the read has already completed or ended in an exception.
                // Either way the state is passed on to the base completion.
                if (!isCompleted() && !(state is java.lang.Exception))
                {
                    try
                    {
                        // Walks four levels of the sink tree: the root's children are patients,
                        // then studies, series and instances.
                        for (java.util.Iterator patients = ((DataCluster)sink).getRoot().children().iterator(); patients.hasNext(); )
                            for (java.util.Iterator studies = ((DataNode)patients.next()).children().iterator(); studies.hasNext(); )
                                for (java.util.Iterator series = ((DataNode)studies.next()).children().iterator(); series.hasNext(); )
                                {
                                    java.util.List instances = ((DataNode)series.next()).children();
                                    // n restarts at 0 for every series, which is what resets the
                                    // handler's baseNumber.
                                    for (int n = 0; n < instances.size(); n++)
                                    {
                                        DataNode instance = (DataNode)instances.get(n);
                                        // An instance without a SOP instance UID is reported to
                                        // the handler with an empty string.
                                        string sop = instance.getStringAt(Dicom.sopInstanceUid, 0, "");
                                        File file = outer().handler.file(instance, n, path);
                                                        DcmWriter writer = new DcmWriter(file.getPath());
                                        writer.setDicomContext(getContext());
                                        outer().handler.committing(file, sop, writer);
                                        // Waits on the encoding result before the committed
                                        // callback, so files are produced one after another.
                                        outer().connection().wait(writer.encodeObject(instance, null), -1, false);
                                        outer().handler.commited(file, sop);
                                    }
                                }
                    }
                    catch (java.lang.Exception e)
                    {
                        // The exception replaces the state, so the remaining instances are skipped
                        // and the base completion receives the failure.
                        state = e;
                    }
                }
                base.complete(state);
            }

            private DbsExporter outer()
            {
                return (DbsExporter)base.outer;
            }

            /// <summary>
            /// Prefers a clone of the exporter's context. Without one, it reuses a context already
            /// registered as DbsContext, or clones DicomDefault under that name when none is
            /// registered.
            /// </summary>
            private DicomContext getContext()
            {
                DicomContext context = outer().context;
                DicomContext ret;
                if (context != null)
                    ret = context.clone(DBS_CONTEXT_NAME);
                else if (!DicomContext.contextExists(DBS_CONTEXT_NAME))
                {
                    DicomContext local = DicomContext.getContext("DicomDefault");
                    ret = local.clone(DBS_CONTEXT_NAME);
                }
                else
                {
                    ret = DicomContext.getContext(DBS_CONTEXT_NAME);
                }
                return ret;
            }

            /// <summary>
            /// Climbs parents recursively until it reaches a node named at the patient level, or
            /// the root.
            /// </summary>
            private DataNode getPatientNode(DataNode node)
            {
                DataNode parent = node.getParent();
                DataNode ret;
                if (node.name().Equals(Dicom.Patient) || parent == null)
                    ret = node;
                else
                    ret = getPatientNode(parent);
                return ret;
            }

            /// <summary>
            /// First fetches a deferred bulk, waiting with a 300000 timeout and throwing if the
            /// fetch did not complete. The bulk is then decoded with HdpImageCodec only when its
            /// transfer syntax equals the single UID tested below; for any other syntax the result
            /// is null.
            /// </summary>
            private Bulk decompressBulk(Bulk bulk)
            {
                if (bulk is DeferredBulk)
                {
                    AsyncResult r = ((DeferredBulk)bulk).provide();
                    outer().connection().wait(r, 300000, false);
                    if (!r.isCompleted())
                        throw new java.lang.IllegalStateException("bulk provision failure");
                    bulk = (Bulk)r.state();
                }
                string ts;
                Bulk ret = null;
                if (bulk is BulkMapping)
                {
                    BulkMapping mapping = (BulkMapping)bulk;
                    ts = mapping.getTransferSyntax();
                    if (ts.Equals("2.16.840.1.113669.0.1.2"))
                    {
                        // The buffer is given a Cleaner whose run releases the mapping's address.
                        ByteBuffer bb = Platform.Nio.wrap(mapping.obtainAddress(), mapping.getLength(), new Cleaner(mapping));
                        bb.order(ByteOrder.LITTLE_ENDIAN);
                        HdpImageCodec codec = new HdpImageCodec();
                        ByteBuffer bbout = codec.decode(bb);
                        Platform.Nio.dispose(bb);
                        // Rewinds so the bulk wrapper reads the decoded data from the start.
                        bbout.rewind();
                        ret = new DcmByteBufferBulk(bbout);
                    }
                }
                else if (bulk is BulkStreaming)
                {
                    BulkStreaming stream = (BulkStreaming)bulk;
                    ts = stream.getTransferSyntax();
                    if (ts.Equals("2.16.840.1.113669.0.1.2"))
                    {
                        // The buffer is sized to the reported stream length, then limited to the
                        // count actually read, so a short read leaves no unread tail in view.
                        int length = stream.getStream().getLength();
                        ByteBuffer bbin = ByteBuffer.allocateDirect(length);
                        bbin.order(ByteOrder.LITTLE_ENDIAN);
                        length = stream.getStream().read(Platform.Nio.address(bbin), length);
                        bbin.limit(length);
                        HdpImageCodec codec = new HdpImageCodec();
                        ByteBuffer bbout = codec.decode(bbin);
                        Platform.Nio.dispose(bbin);
                        bbout.rewind();
                        ret = new DcmByteBufferBulk(bbout);
                    }
                }
                else
                {
                    // A bulk that is neither mapped nor streamed is rejected.
                    throw new java.lang.IllegalStateException("Unknown bulk type:" + bulk);
                }
                return ret;
            }

            /// <summary>
            /// In verbose mode, writes every attribute of the node and re-decodes string values
            /// through the writer's context. Otherwise it writes only the schema's key attributes
            /// for the node's definition, passing null for missing ones. A non-null modality lets
            /// Writer.addAttribute filter attributes.
            /// </summary>
            private void write(Writer writer, DataNode node, bool verbose, ModalityDefinition modality)
            {
                if (verbose)
                {
                    for (java.util.Iterator i = node.iterator(); i.hasNext(); )
                    {
                        DataAttribute attribute = (DataAttribute)i.next();
                        if (attribute is StringAttribute && HANDLE_SPECIFIC_CHARSET)
                        {
                            if (charset == null || charset.Length == 0)
                            {
                                // The charset is taken from Specific Character Set (0008,0005) on
                                // the node being written.
                                StringAttribute cset = (StringAttribute)node.get(0x80005);
                                if (cset != null)
                                {
                                    charset = cset.toDcmString();
                                    // Keeps a single term. A leading backslash means the first
                                    // value is empty, so the second is taken: \A\B becomes A, and
                                    // A\B also becomes A.
                                    int idx = charset.IndexOf('\\');
                                    if (idx == 0)
                                    {
                                        charset = charset.Substring(idx + 1);
                                        idx = charset.IndexOf('\\');
                                        if (idx > 0)
                                            charset = charset.Substring(0, idx);
                                    }
                                    else if (idx > 0)
                                    {
                                        charset = charset.Substring(0, idx);
                                    }
                                }
                            }
                            // Works on a copy so the node's own values stay unchanged while
                            // decoded values are set on the copy.
                            StringAttribute toWrite = new StringAttribute((StringAttribute)attribute);
                            for (int index = 0; index < attribute.size(); index++)
                            {
                                string cvalue = (string)attribute.getAt(index);
                                // Only values that isEncoded accepts are re-decoded; others are
                                // written as stored.
                                if (!isEncoded(cvalue))
                                    continue;
                                // Turns the string back into bytes and decodes them with the
                                // resolved charset through the writer's context. Without a context
                                // the value is left as it is.
                                sbyte[] cvalueBytes = com.ms.vjsharp.lang.StringImpl.getBytes(cvalue);
                                DicomContext context = writer.getDicomContext();
                                if (context != null)
                                {
                                    cvalue = context.getTextEncoder().decode(cvalueBytes, 0, cvalueBytes.Length, charset);
                                    toWrite.setAt(index, cvalue);
                                }
                            }
                            attribute = toWrite;
                        }
                        if (modality == null)
                            writer.addAttribute(attribute.tag(), attribute, node, null);
                        else
                            writer.addAttribute(attribute.tag(), attribute, node, modality);
                    }
                }
                else
                {
                    // The keys are those the DICOM schema lists for this node's definition.
                    int[] keys = outer().m_dcmSchema.getKeys(node.definition());
                    for (int index = 0; index < keys.Length; index++)
                    {
                        if (modality == null)
                            writer.addAttribute(keys[index], node.get(keys[index]), node, null);
                        else
                            writer.addAttribute(keys[index], node.get(keys[index]), node, modality);
                    }
                }
            }

            // InstanceNumberComparator
            public class InstanceNumberComparator : java.util.Comparator
            {
                public virtual int compare(object o1, object o2)
                {
                    // Orders by Instance Number (0020,0013), treating a missing one as 0; for
                    // example, 3 against 10 gives -7.
                    return ((DataSet)o1).getIntAt(0x200013, 0, 0) - ((DataSet)o2).getIntAt(0x200013, 0, 0);
                }

                public InstanceNumberComparator(Worker worker)
                {
                    this.worker = worker;
                }

                private DbsExporter.Worker worker;
            }

            // Cleaner
            private class Cleaner : java.lang.Runnable
            {
                public virtual void run()
                {
                    // Releases the mapping's address. decompressBulk passes this Cleaner to
                    // Platform.Nio.wrap.
                    bulk.releaseAddress();
                }
                public Cleaner(BulkMapping bulk)
                {
                    this.bulk = bulk;
                }
                public BulkMapping bulk;
            }

        }
        // Writer
        public class Writer : DcmWriter
        {
            public Writer(string file)
                : base(file)
            {
            }
            public Writer(DcmIO destination)
                : base(destination)
            {
            }
            public override void beginDataset(string type)
            {
                base.beginDataset(type);
                int index = type.IndexOf('\\');
                // The SOP class is the part of the type before the first backslash, or the whole
                // type if there is none. It keys the mandatory-attribute map rebuilt for each
                // dataset.
                sopClass = index < 0 ? type : type.Substring(0, index);
                createMap();
            }
            public override void endDataset()
            {
                // Each mandatory attribute never added, except pixel data (7FE0,0010), is logged
                // as an error if it is type 1. It is then written empty: an empty sequence for SQ
                // attributes, null for others.
                if (attributesMap != null)
                {
                    // Iterates over an array copy of the keys.
                    foreach (java.lang.Integer cuerr in (java.lang.Integer[])attributesMap.keySet().toArray(new java.lang.Integer[0]))
                    {
                        if (cuerr.intValue() == 0x7FE00010)
                            continue;
                        Mandatoriness req = (Mandatoriness)attributesMap.get(cuerr);
                        if (req == Mandatoriness._1)
                        {
                            Logger.getLogger(java.lang.Class.FromType(typeof(DbsExporter))).error("The attribute '" + dicomset.getAttributeDefinition(cuerr.intValue()).getName() + "' is mandatory for the SopClassUID:'" + sopClass + "'");
                        }
                        AttributeDefinition definition = dicomset.getAttributeDefinition(cuerr.intValue());
                        if (definition != null && definition.getValueRepresentation() == ValueRepresentation.SQ)
                        {
                            SequenceAttribute sq = new SequenceAttribute(definition);
                            // This two-argument call resolves to DcmWriter's overload, so it does
                            // not touch attributesMap.
                            addAttribute(cuerr.intValue(), sq);
                        }
                        else
                        {
                            addAttribute(cuerr.intValue(), null);
                        }
                    }
                }
                base.endDataset();
            }
            /// <summary>
            /// Writes the attribute only when validation is off, no modality is given, or valid
            /// accepts it. A written tag is removed from the pending mandatory map, with an error
            /// logged first if its value is null and it is type 1. Rejected attributes stay in the
            /// map, so endDataset adds them empty.
            /// </summary>
            public virtual void addAttribute(int tag, object value, DataNode node, ModalityDefinition modality)
            {
                if (!VALIDATE || modality == null || valid(tag, node, modality))
                {
                    base.addAttribute(tag, value);
                    if (attributesMap != null && attributesMap.containsKey(new java.lang.Integer(tag)))
                    {
                        if (value == null)
                        {
                            Mandatoriness req = (Mandatoriness)attributesMap.get(new java.lang.Integer(tag));
                            if (req == Mandatoriness._1)
                            {
                                Logger.getLogger(java.lang.Class.FromType(typeof(DbsExporter))).error("The attribute '" + dicomset.getAttributeDefinition(tag).getName() + "' is mandatory for the SopClassUID:'" + sopClass + "'");
                            }
                        }
                        attributesMap.remove(new java.lang.Integer(tag));
                    }
                }
            }

            /// <summary>
            /// Accepts affinity 1 for any modality, and affinity -1 only when the modality's SOP
            /// class equals the one UID tested. Any other affinity drops the attribute.
            /// </summary>
            private bool valid(int tag, DataNode node, ModalityDefinition modality)
            {
                AttributeDefinition attribute = ContextBroker.infospace().getAttributeDefinition(tag);
                int affinity = attribute.getAffinity(modality, node.definition());
                bool ret;
                if (affinity == 1)
                    ret = true;
                else
                    ret = (modality.getSOPClass().Equals("1.2.840.10008.5.1.4.1.1.7") && affinity == -1);
                return ret;
            }

            private void createMap()
            {
                // Replaced at each beginDataset with a map from tag to Mandatoriness. A null map
                // disables both mandatory checks.
                attributesMap = dicomset.mandatoryAttributes(sopClass);
            }

            private string sopClass;
            private java.util.Hashtable attributesMap;
            /// <summary>
            /// Resolved once at class load from the infospace's dicom infoset.
            /// </summary>
            private static Infoset dicomset = lornevia.core.ContextBroker.infospace().getInfosetByPrefix("dicom");
        }
    }
}
