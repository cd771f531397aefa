using System;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.toolkit.database;
using lornevia.core;

namespace lornevia.data.dbs
{
    /** A base abstraction for transferring studies from/to the database.
     *
     * The instance keeps the database and DICOM schemas, the mapping of
     * dataset definitions to tables and the set of columns to transfer.
     * Running jobs are kept in <code>jobs</code>; call <code>isIdle()</code>
     * to find out if a transfer is ready to use.
     */
    public abstract class DbsTransfer
    {
        /** Default depth of i/o job hierarchy. */
        public const int IODEPTH = 4;

        /** Location of shared folder in the preference. */
        public const string SHARED_FOLDER_PREFERENCE = "SharedFolder";
        /** Shared folder location. */
        public const string SHARED_FOLDER_DEFAULT = "";
        /** Files location inside of shared folder. */
        public const string P10FILES_PREFIX = "p10files";

        /** Mapping from IOD to hierarchy level. */
        public static java.util.Map iod2level;

        /** Mapping from IOD to child IOD. */
        public static java.util.Map iod2child;

        /** Data element for modality. */
        public static readonly AttributeDefinition dadModality;

        /** Data element for sop class UID. */
        public static readonly AttributeDefinition dadSopClass;

        /** Data element for sop instance UID. */
        public static readonly AttributeDefinition dadSopInstance;

        /** Data element for number of frames. */
        public static readonly AttributeDefinition dadNumberOfFrames;

        /** Data element for character set. */
        public static readonly AttributeDefinition dadCharacterSet;

        /** Dataset definition for series info. */
        public static readonly DataSetDefinition dsdSeries;

        /** Dataset definition for instance info. */
        public static readonly DataSetDefinition dsdImage;

        /** Dataset definition for frame info. */
        public static readonly DataSetDefinition dsdFrame;

        static DbsTransfer()
        {
            Infospace space = ContextBroker.infospace();
            dadModality = space.getAttributeDefinition(0x00080060);
            dadSopClass = space.getAttributeDefinition(0x00080016);
            dadSopInstance = space.getAttributeDefinition(0x00080018);
            dadNumberOfFrames = space.getAttributeDefinition(0x00280008);
            dadCharacterSet = space.getAttributeDefinition(0x00080005);
            dsdSeries = space.getDataSetDefinition(Dicom.Series);
            dsdImage = space.getDataSetDefinition(Dicom.Image);
            dsdFrame = space.getDataSetDefinition(Dicom.Frame);

            // Level 0 holds the SOP instances, level 3 the patients; the series level has no fixed
            // child, its instance table follows from the modality.
            DataSetDefinition dsdPatient = space.getDataSetDefinition(Dicom.Patient);
            DataSetDefinition dsdStudy = space.getDataSetDefinition(Dicom.Study);
            iod2level = new java.util.HashMap();
            iod2level.put(dsdPatient, new java.lang.Integer(3));
            iod2level.put(dsdStudy, new java.lang.Integer(2));
            iod2level.put(dsdSeries, new java.lang.Integer(1));
            string[] instances = { Dicom.Image, Dicom.PresentationState, Dicom.Document, Dicom.Waveform };
            for (int i = 0; i < instances.Length; i++)
            {
                DataSetDefinition dsd = space.getDataSetDefinition(instances[i]);
                if (dsd != null)
                    iod2level.put(dsd, new java.lang.Integer(0));
            }
            iod2child = new java.util.HashMap();
            // The navigator's root (no table of its own) holds the patients.
            iod2child.put(space.getDataSetDefinition(Dicom.Root), dsdPatient);
            iod2child.put(dsdPatient, dsdStudy);
            iod2child.put(dsdStudy, dsdSeries);
            iod2child.put(dsdSeries, dsdImage);
        }

        /** Database schema to handle interaction with SQL database. */
        public readonly Schema m_dbsSchema;

        /** DICOM schema to handle interaction with lornevia info space. */
        public readonly DcmSchema m_dcmSchema;

        /** Infospace of this object. */
        public readonly Infospace infospace;

        /** Dicom Infoset. */
        public readonly Infoset dicom;

        /** Utility to manage data columns of the tables. */
        public readonly ColumnSet m_columns;

        /** List of active jobs. */
        public readonly java.util.List jobs;

        /** True to indicate overriding data elements set before calling it. */
        public bool @override;

        /** True to indicate expand(inflate) dataset hierarchically. */
        public bool expand;

        /**
         * Constructor.
         * @param connection open database connection.
         */
        public DbsTransfer(DatabaseConnection connection, DcmSchema schema) 
        {
            // study dataset definitions and associated infoset / db schema
            infospace = ContextBroker.infospace();
            dicom = infospace.getInfosetByPrefix("dicom");

            // base data transfer variables
            jobs = new java.util.ArrayList();
            // Both options start off; callers enable them after construction.
            @override = false;
            expand = false;

            // database shema to use
            m_dbsSchema = connection.schema;
            // A null schema falls back to a new DcmSchema over the "dicom" infoset of the current
            // infospace.
            m_dcmSchema = (schema == null) ? new DcmSchema(ContextBroker.infospace().getInfosetByPrefix("dicom")) : schema;

            // create columns
            m_columns = new ColumnSet(m_dbsSchema);
        }

        /**
         * @return DICOM schema of this transfer
         */
        public DcmSchema dcmSchema()
        {
            return m_dcmSchema;
        }

        /**
         * @return database schema of this transfer
         */
        public Schema dbsSchema()
        {
            return m_dbsSchema;
        }

        /**
         * @return column management object
         */
        public ColumnSet columns()
        {
            return m_columns;
        }

        /**
         * @return database connection used
         */
        public DatabaseConnection connection()
        {
            // The connection is taken from the schema rather than kept separately, so it always
            // matches m_dbsSchema.
            return m_dbsSchema.connection;
        }

        /**
         * @return <code>true</code> if no job is running, otherwise <code>false</code>.
         */
        public bool isIdle()
        {
            // A transfer counts as ready only when the shared jobs list is empty; adding and
            // removing entries is left to the callers.
            return jobs.size() == 0;
        }

        /**
         * Get an lornevia resource object relevant to the SQL table of <code>dsd</code>.
         * @param dsd a dataset definition.
         * @return SQL table to which <code>dsd</code> is mapped.
         */
        public Schema.Table iod2table(DataSetDefinition dsd)
        {
            // Returns null when dsd has no mapped table.
            return m_dbsSchema.table(dsd);
        }

        /**
         * Get the dataset definition mapped to <code>table</code>.
         * @param table a SQL table.
         * @return dataset definition to which <code>table</code> is mapped.
         */
        public DataSetDefinition table2iod(Schema.Table table)
        {
            return m_dbsSchema.definition(table);
        }

        /** Class to control schema columns to which data element is mapped. */
        public class ColumnSet
        {
            /** Tag of Pixel Data element. */
            public const int tagPixelBytes = 6624017;

            /** Data Element of pixel data. */
            public readonly AttributeDefinition dadPixelBytes;

            /** Tag of Offset Vector element. */
            public const int tagOffsetVector = 6624018;

            /** Data Element of Offset Vector. */
            public readonly AttributeDefinition dadOffsetVector;

            /** Tag of Transfer Syntax element. */
            public const int tagTransferSyntax = 4263938;

            /** Data Element of Transfer Syntax. */
            public readonly AttributeDefinition dadTransferSyntax;

            /** Tag of Volume ID */
            public const int tagVolumeId = 266544;

            /** Data Element of Volume ID */
            public readonly AttributeDefinition dadVolumeId;

            /** Tag of File ID */
            public const int tagFileId = 6624064;

            /** Data Element of File ID */
            public readonly AttributeDefinition dadFileId;

            /** Tag of Image Discriminator ID */
            public const int tagDiscriminator = 589847;

            /** Data Element of Image Discriminator ID */
            public readonly AttributeDefinition dadDiscriminator;

            /** Database schema */
            public readonly Schema schema;

            /** Column sets per table */
            private readonly java.util.Map columns;

            /**
             * Constructor.
             * @param schema db schema to map.
             */
            public ColumnSet(Schema schema)
            {
                // dictionary for dataset/column mapping.
                columns = new java.util.HashMap(7);

                // db schema to look up
                this.schema = schema;

                // resolve data elements
                Infospace space = ContextBroker.infospace();
                // Resolved once per instance from the current infospace; the tags are fixed
                // constants declared above.
                dadOffsetVector = space.getAttributeDefinition(tagOffsetVector);
                dadPixelBytes = space.getAttributeDefinition(tagPixelBytes);
                dadTransferSyntax = space.getAttributeDefinition(tagTransferSyntax);
                dadVolumeId = space.getAttributeDefinition(tagVolumeId);
                dadFileId = space.getAttributeDefinition(tagFileId);
                dadDiscriminator = space.getAttributeDefinition(tagDiscriminator);

                // default columns are all attributes + primary and foreign keys
                addAll();
            }

            /**
             * Add a specifying column to the target list.
             * @param dsd dataset definition.
             * @param tag tag of a specifying column.
             */
            public virtual void add(DataSetDefinition dsd, int tag)
            {
                // use the original dataset definition
                dsd = dsd.getOrigin();

                // column name
                Schema.Table table = schema.table(dsd);
                if (table == null)
                    return;

                // get a target column list of the table
                java.util.Set cols = (java.util.Set)columns.get(table);
                // Tables without a set built by addAll are ignored, so add never creates a new
                // target list.
                if (cols == null)
                    return;

                // tag to column name
                Schema.Column column = table.column(tag);
                if (column == null)
                    return;

                // any other data element to add?
                if (tag == 0x7fe00010)
                {
                    // The Pixel Data tag itself is never added; it expands to the three columns
                    // that carry pixel bytes, offset vector and transfer syntax, so a request for
                    // pixel data transfers those instead.
                    cols.add(table.column(tagPixelBytes));
                    cols.add(table.column(tagOffsetVector));
                    cols.add(table.column(tagTransferSyntax));
                }
                else
                {
                    // Only the column found for this tag is added; adding an existing column
                    // leaves the set unchanged.
                    cols.add(column);
                }
            }

            /**
             * Add all specifying columns into the target list of a dataset.
             * @param dsd dataset definition.
             */
            public virtual void addAll(DataSetDefinition dsd)
            {
                // use the original dataset definition
                dsd = dsd.getOrigin();

                // column name
                Schema.Table table = schema.table(dsd);
                if (table == null)
                    return;

                // get dicom infoset
                Infoset dcm = ContextBroker.infospace().getInfosetByPrefix("dicom");

                // add relational keys and attributes
                java.util.Set set = new java.util.HashSet();

                // Replaces any earlier set for the table, so calling addAll again discards columns
                // removed before.
                for (java.util.Iterator i = table.columns().iterator(); i.hasNext(); )
                {
                    // convert field name to column
                    Schema.Column column = (Schema.Column)i.next();
                    // skip if source of iod is not dicom
                    if ((object)((EntityDefinitionImpl)column.definition).getInfoset() == (object)dcm)
                        set.add(column);
                }

                // add common primary and foreign columns
                set.add(table.uid());
                set.addAll(table.keys());

                // if db uses open volume id, then special data elements are mapped to open volume id / file id
                if (table.schema().getOpenVolumeId() != null)
                {
                    // if there are no child tables, then Volume ID must be used with a file ID
                    if (iod2child.get(dsd) == null)
                    {
                        // With an open volume id, only leaf tables (no entry in iod2child) get
                        // Volume ID and File ID columns; tables with children never reference a
                        // stored file.
                        set.add(table.column(tagVolumeId));
                        set.add(table.column(tagFileId));
                    }
                }
                // if it is image
                else if (dsd == dsdImage)
                {
                    // add offset vector fields instead
                    set.add(table.column(tagPixelBytes));
                    set.add(table.column(tagOffsetVector));
                    set.add(table.column(tagTransferSyntax));
                    // remove pixel data field
                    set.remove(table.column(0x7fe00010));
                }
                // put a set of columns to the list
                columns.put(table, set);
            }

            /** Add all specifying columns into the target list of all datasets. */
            public virtual void addAll()
            {
                // Covers every dataset definition keyed in iod2level; definitions absent from that
                // map get no target list and later add or remove calls on them do nothing.
                for (java.util.Iterator i = iod2level.keySet().iterator(); i.hasNext(); )
                    addAll((DataSetDefinition)i.next());
            }

            /**
             * Remove a specifying column from the target list.
             * @param dsd dataset definition.
             * @param tag tag of a specifying column.
             */
            public virtual void remove(DataSetDefinition dsd, int tag)
            {
                // use the original dataset definition
                dsd = dsd.getOrigin();

                // column name
                Schema.Table table = schema.table(dsd);
                if (table == null)
                    return;

                // get a target column list of the table
                java.util.Set cols = (java.util.Set)columns.get(table);
                if (cols == null)
                    return;

                // tag to column name
                Schema.Column key = table.column(tag);
                if (key == null)
                    return;

                // Removing the uid or a key column here is allowed, unlike removeAll which always
                // restores them.
                cols.remove(key);
            }

            /**
             * Remove all specifying columns from the target list of a dataset.
             * @param dsd dataset definition.
             */
            public virtual void removeAll(DataSetDefinition dsd)
            {
                // use the original dataset definition
                dsd = dsd.getOrigin();

                // column name
                Schema.Table table = schema.table(dsd);
                if (table == null)
                    return;

                // get a target column list of the table
                java.util.Set cols = (java.util.Set)columns.get(table);
                if (cols == null)
                    return;

                // put a set of columns to the list
                cols.clear();
                // The uid and keys are put back so a removed table still carries identity and
                // linkage columns.
                cols.add(table.uid());
                cols.addAll(table.keys());
            }

            /** Remove all specifying columns from the target list of all. */
            public virtual void removeAll()
            {
                for (java.util.Iterator i = iod2level.keySet().iterator(); i.hasNext(); )
                    removeAll((DataSetDefinition)i.next());
            }

            /**
             * Configure a target list of SQL columns for reading from Infospace.
             * @param dsd dataset definition.
             */
            public virtual java.util.Iterator iterator(DataSetDefinition dsd)
            {
                // find a target column list of the table
                java.util.Set cols = (java.util.Set)columns.get(schema.table(dsd));
                // Looks up the table without calling getOrigin, unlike add and remove, so a
                // derived definition may map to no set and yield null.
                return (cols == null) ? null : cols.iterator();
            }

            /**
             * Configure a target list of SQL columns for reading from Infospace.
             * @param table database table.
             */
            public virtual java.util.Set hive(Schema.Table table)
            {
                // find a target column list of the table
                java.util.Set cols = (java.util.Set)columns.get(table);
                // Returns the live set, not a copy; changes made by callers alter what is
                // transferred.
                return cols;
            }
        }

        /** Abstract class to sink data elements into SQL database. */
        abstract public class Transferor
        {
            /** DICOM schema of this transfer. */
            abstract public DcmSchema dcmSchema();

            /** Database schema of this transfer. */
            abstract public Schema dbsSchema();

            /** Data sink. */
            abstract public DataTransformer sink();

            /** Column management object. */
            abstract public ColumnSet columns();

            /** Confirm to skip attribute or not. */
            abstract public bool skip(DataAttribute att);

            /** Indicate the completion of a certain job to the closure. */
            abstract public void complete(java.lang.Exception e);

            /** Indicate the completion of a certain job to the closure. */
            abstract public void complete(String sopins, int frame);

            /** @return "override" option value of the transferor. */
            abstract public bool @override();

            /** @return "expand" option value of the transferor. */
            abstract public bool expand();

            /**
             * Send the records of one SOP instance, one per level (0 = instance, 3 = patient),
             * to the sink as one dataset. An instance kept as a P10 file in a volume is read from
             * that file when expanding, with the database values merged in by the sink relay.
             * @param stages records of the instance and its parents.
             * @param verbose true to log a warning when the transfer fails.
             */
            public virtual void transfer(Stage[] stages, bool verbose)
            {
                java.util.Map leaf = stages[0].data();
                String sopInstance = stringOf((DataAttribute)leaf.get(dadSopInstance));
                try
                {
                    String file = p10file(leaf);
                    if (file != null && expand())
                    {
                        new DcmReader().read(new SinkRelay(this, sopInstance, stages), file);
                        return;
                    }

                    DataTransformer outer = sink();
                    String type = stringOf((DataAttribute)leaf.get(dadSopClass));
                    if (type == null && stages.Length > 1)
                    {
                        String modality = stringOf((DataAttribute)stages[1].data().get(dadModality));
                        type = (modality == null) ? null : "\\" + modality;
                    }
                    outer.beginDataset(type);
                    // Parents first, so each level's values precede those of its children.
                    for (int i = stages.Length - 1; i >= 0; i--)
                    {
                        if (stages[i] == null || stages[i].table() == null)
                            continue;
                        for (java.util.Iterator e = stages[i].data().values().iterator(); e.hasNext(); )
                        {
                            DataAttribute da = (DataAttribute)e.next();
                            if (da == null || da.isDBNull())
                                continue;
                            // Values of other infosets (storage bookkeeping) reach the sink only
                            // when the closure does not take them aside.
                            if ((object)((DataEntity)da).infoset() == (object)dcmSchema().getInfoset() || !skip(da))
                                outer.addAttribute(da.tag(), da);
                        }
                    }
                    complete(sopInstance, 0);
                    outer.endDataset();
                }
                catch (java.lang.Exception e)
                {
                    if (verbose)
                        lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(DbsTransfer))).warn("transfer of " + sopInstance + " failed: " + e);
                    complete(e);
                }
            }

            /** @return path of the P10 file kept for an instance record, or null. */
            private String p10file(java.util.Map leaf)
            {
                DataAttribute volume = (DataAttribute)leaf.get(columns().dadVolumeId);
                DataAttribute fileId = (DataAttribute)leaf.get(columns().dadFileId);
                String id = stringOf(fileId);
                if (id == null)
                    return null;
                String root = dbsSchema().getVolumePath(stringOf(volume));
                if (root == null)
                {
                    // Volumes out of reach of this host are found below the shared folder.
                    String shared = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(DbsTransfer)), SHARED_FOLDER_PREFERENCE, SHARED_FOLDER_DEFAULT);
                    if (shared == null || shared.Length == 0)
                        return null;
                    root = shared + "/" + P10FILES_PREFIX;
                }
                return root + "/" + id;
            }

            private static String stringOf(DataAttribute da)
            {
                return (da == null || da.size() == 0 || da.getAt(0) == null) ? null : da.getAt(0).ToString();
            }

            /** Shorthand. Look up Attribute definition from a tag. */
            private AttributeDefinition definition(int tag)
            {
                return ContextBroker.infospace().getAttributeDefinition(tag);
            }

            /** Shorthand. Create Data Attribute from a tag. */
            private DataAttribute createAttribute(int tag)
            {
                return ContextBroker.infospace().createDataAttribute(tag);
            }

            /** Data sink relay to track sopInstance annotation. */
            private class SinkRelay : DataTransformer
            {
                /** Data sink */
                public DataTransformer outer;

                /** Staging data gathered */
                public Stage[] stage;
                /** Hints */
                public String sopInstance;

                /**
                 * @param sopInstance hint
                 * @param stage staging data gathered
                 */
                public SinkRelay(Transferor _enclosing, String sopInstance, Stage[] stage)
                {
                    this._enclosing = _enclosing;
                    // The sink is captured once here; a later change of the enclosing sink does
                    // not reach this relay.
                    this.outer = _enclosing.sink();
                    this.sopInstance = sopInstance;
                    this.stage = stage;
                }

                /* Data Transformer protocol */
                public virtual void endDataset()
                {
                    // add discarded data elements if any
                    if (_enclosing.@override())
                    {
                        // Stored values are merged back only when override is set; otherwise the
                        // sink receives just what was streamed through this relay.
                        for (int i = 0; i < stage.Length; i++)
                        {
                            // source dataset
                            java.util.Map data = stage[i].data();

                            // destination columns
                            Schema.Table table = stage[i].table();
                            // hive may return null for a table that addAll never registered, and
                            // contains would then fail when a non-DICOM value is checked.
                            java.util.Set set = _enclosing.columns().hive(table);

                            // merge
                            for (java.util.Iterator e = data.values().iterator(); e.hasNext(); )
                            {
                                DataAttribute da = (DataAttribute)e.next();
                                // Null entries and database nulls are skipped so an empty stored
                                // value never overwrites one already sent to the sink.
                                if (da == null || da.isDBNull())
                                    continue;

                                // column to consider
                                Schema.Column column = table.column(da.definition());

                                // add value of undeclared column or infoset is from dicom
                                if ((object)((DataEntity)da).infoset() == (object)_enclosing.dcmSchema().getInfoset()
                                || set.contains(column))
                                    outer.addAttribute(da.tag(), da);
                            }
                        }
                    }

                    // notification
                    _enclosing.complete(sopInstance, 0);

                    // now end the data
                    outer.endDataset();
                }

                public virtual void beginDataset(string type)
                {
                    outer.beginDataset(type);
                }

                public virtual bool beginSequence(int tag)
                {
                    return outer.beginSequence(tag);
                }

                public virtual void endSequence()
                {
                    outer.endSequence();
                }

                /// <summary>
                /// Attributes pass straight through without filtering; only endDataset adds stored
                /// values.
                /// </summary>
                public virtual void addAttribute(int tag, Object value)
                {
                    outer.addAttribute(tag, value);
                }

                public virtual void reset()
                {
                    outer.reset();
                }

                /// <summary>
                /// Assumes the outer sink also supports atomic update; the cast throws if it does
                /// not.
                /// </summary>
                public virtual void beginUpdate()
                {
                    outer.beginUpdate();
                }

                public virtual void endUpdate()
                {
                    outer.endUpdate();
                }

                private Transferor _enclosing;
            }
        }

        /**
         * Staging object including table information and data element mapping.
         * Concept is created for better performance by avoiding database
         * inquiry to retrieve database table information such as column names.
         */
        public interface Stage
        {
            /** @return container for data elements of this object */
            java.util.Map data();

            /** @return table corresponding to this object and data elements */
            Schema.Table table();

            /** Indicate whether to send warning message if exceptions are thrown. */
            bool verbose();

            void verbose(bool value);
        }
    }
}
