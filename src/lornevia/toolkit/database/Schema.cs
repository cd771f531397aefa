/*
 * Builds an in-memory model of a database's tables, columns and relations by reading three meta
 * folders on a connection, then links that model to the DICOM data-set definitions. The
 * constructor reads column descriptions first, then tables, then references, and freezes each map
 * before use. Each Table then computes its sorted key columns from its own indexes and from
 * relations in both directions. Finally setup classifies tables as image, presentation, document
 * or waveform storage and reads volume rows into Volume objects. The infoset is reconfigured at
 * the end whether or not construction succeeds.
 */
using System;
using System.Text;

using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.toolkit.database
{
	public sealed class Schema
	{
        //---------------------------------------------------------------------
        //	c l o s e d   c l a s s e s
        //---------------------------------------------------------------------

        public sealed class ColumnType
        {
            /// <summary>
            /// The position in this array is the type code minus one, so toString and fromString
            /// are inverses of each other. For example, code 1 maps to "byte" and "byte" maps back
            /// to 1.
            /// </summary>
            public static readonly string[] names =
            {
                "byte",
			    "short",
			    "int",
			    "bigint",
			    "float",
			    "double",
			    "shorttext",
			    "text",
			    "longtext",
			    "str",
			    "vstr",
			    "bulk",
			    "uid"
            };

            /// <summary>
            /// These codes are compared with the numeric COLUMN_TYPE that retrieveColumns reads,
            /// and validate matches on the same literal values.
            /// </summary>
            public const short Int8		= 1;	//	tinyint
            public const short Int16	= 2;	//	smallint
            public const short Int32	= 3;	//	int
            public const short Int64	= 4;	//	bigint
            public const short Float	= 5;
            public const short Double	= 6;
            public const short Str		= 9;	//	var char
            public const short Vstr		= 10;	//	var varchar
            public const short Bulk		= 11;	//	var binary
            public const short Uid		= 12;	//	uid

            /// <summary>
            /// The argument is 1-based. A code of 0 or above the array length throws
            /// IndexOutOfRangeException.
            /// </summary>
            public static string toString(int i)
            {
                return names[i - 1];
            }

            /// <summary>
            /// Matching ignores case, so "BYTE" also returns 1. An unknown name returns
            /// short.MinValue rather than throwing.
            /// </summary>
            public static short fromString(string name)
            {
                for (int i = 0; i < names.Length; i++)
                    if (String.Equals(names[i], name, StringComparison.OrdinalIgnoreCase)) {
                        return (short)(i + 1);
                    }

                return short.MinValue;
            }
        }

        public sealed class IndexType
        {
            private static readonly string[] names =
            {
                "none",
			    "uid",
			    "mult"
            };

            /// <summary>
            /// These values double as indexes into names and into order, so they must stay within
            /// 0..2.
            /// </summary>
            public const short None = 0;
            public const short Unique = 1;
            public const short Mult = 2;
            /// <summary>
            /// This holds the sort rank per index type and is indexed by None, Unique and Mult.
            /// Unique ranks 0, Mult ranks 1 and None ranks 2, so sorted key lists start with unique
            /// keys and end with unindexed foreign keys.
            /// </summary>
            public static readonly int[] order = new int[] { 2, 0, 1 };

            /// <summary>
            /// The argument indexes names directly. A value outside 0..2 throws
            /// IndexOutOfRangeException.
            /// </summary>
            public static string toString(short i)
            {
                return names[i];
            }

            public static short fromString(string name)
            {
                for (int i = 0; i < names.Length; i++) {
                    if (String.Equals(names[i], name, StringComparison.OrdinalIgnoreCase)) {
                        return (short)i;
                    }
                }

                // An unknown name gives Int16.MinValue, which is not a valid index into order or
                // names.
                return Int16.MinValue;
            }
        }

        /// <summary>
        /// This is one database column paired with the attribute definition it stores. Instances
        /// are keyed by definition and by tag in a TableDef.
        /// </summary>
        public class Column
        {
            public readonly AttributeDefinition definition;
            public readonly int tag;
            /// <summary>
            /// For Str and Vstr columns this is the stored length reduced by one, or Int32.MaxValue
            /// when the stored length was 0. validate compares value widths against it.
            /// </summary>
            public readonly int occurs;
            public readonly short index;
            public readonly short type;

            /// <summary>
            /// The tag is copied from the definition once, so tag and definition.getTag() always
            /// agree.
            /// </summary>
            internal Column(AttributeDefinition dad, short type, int occurs, short index)
            {
                definition = dad;
                tag = dad.getTag();
                this.occurs = occurs;
                this.index = index;
                this.type = type;
            }

            public override string ToString()
            {
                string text = new StringBuilder(definition.ToString())
                    .Append(" - ").Append(ColumnType.toString(type))
                    .Append(" ").Append(occurs)
                    .Append(" ").Append(IndexType.toString(index))
                    .ToString();
                // Everything up to and including the first space is cut off. For a definition text
                // of "A B", the result is "B - " followed by the type name, occurs and index name.
                return text.Substring(text.IndexOf(' ') + 1);
            }
        }

        /// <summary>
        /// This is a named database table built on a shared TableDef, which holds the columns of
        /// its scheme. Several tables can share one scheme. Relations and keys only become usable
        /// after complete has run.
        /// </summary>
        public sealed class Table
        {
            public readonly string name;
            private readonly TableDef tdef;
            private readonly Schema owner;
            /// <summary>
            /// This is keyed by the related Table, so it holds at most one Relation per related
            /// table. complete replaces it with a read-only view.
            /// </summary>
            private java.util.Map relationMap;
            /// <summary>
            /// This stays null until complete runs. Afterwards it holds the distinct key columns
            /// sorted by KeyOrder.
            /// </summary>
            private java.util.List keyList;
            /// <summary>
            /// This is set only when a Uid-typed column with a Unique index exists. Otherwise it
            /// stays null.
            /// </summary>
            private Column uidColumn;

            internal Table(Schema schema, string name, string schemeName)
            {
                owner = schema;
                this.name = name;
                // The scheme name selects the TableDef that retrieveColumns collected. If no
                // columns were read for that scheme, tdef is null.
                tdef = (TableDef)schema.tdefs.get(schemeName);
                relationMap = new java.util.HashMap();
            }

            /// <summary>
            /// This records that the column tagged foreign in this table refers to the column
            /// tagged primary in table. A second call for the same table replaces the first
            /// relation.
            /// </summary>
            internal void relate(int foreign, Table table, int primary, bool notNull)
            {
                relationMap.put(table, new Relation(table, primary, this, foreign, notNull));
            }

            /// <summary>
            /// This must run after every table's relations are recorded and after tdefs are frozen,
            /// because it reads owner.tables() and the relations of other tables. The constructor
            /// keeps that order.
            /// </summary>
            internal void complete()
            {
                relationMap = java.util.Collections.unmodifiableMap(relationMap);
                keyList = new java.util.ArrayList();

                //	own indexed columns, the unique uid column is kept apart
                for (java.util.Iterator e = columns().iterator(); e.hasNext(); ) {
                    // A unique Uid column is held apart in uidColumn. A Uid column with any other
                    // index is neither stored there nor added as a key.
                    Column candidate = (Column)e.next();
                    if (candidate.type == ColumnType.Uid) {
                        if (candidate.index == IndexType.Unique) {
                            uidColumn = candidate;
                        }
                    } else if (candidate.index != IndexType.None && !keyList.contains(candidate)) {
                        keyList.add(candidate);
                    }
                }

                //	columns referenced by other tables
                for (java.util.Iterator e = owner.tables().iterator(); e.hasNext(); ) {
                    // Any other table whose relation points at this one makes its primary column a
                    // key here, along with each column that is indexed there and also indexed
                    // here.
                    Table other = (Table)e.next();
                    if (other == this) {
                        continue;
                    }
                    for (java.util.Iterator r = other.relationMap.values().iterator(); r.hasNext(); ) {
                        Relation relation = (Relation)r.next();
                        if (relation.table != this) {
                            continue;
                        }
                        Column key = relation.primary;
                        // Uid columns are never added to keyList, whether they come from this pass
                        // or the previous one.
                        if (key.type != ColumnType.Uid && !keyList.contains(key)) {
                            keyList.add(key);
                        }
                        for (java.util.Iterator c = other.columns().iterator(); c.hasNext(); ) {
                            Column candidate = (Column)c.next();
                            if (candidate.index == IndexType.None) {
                                continue;
                            }
                            // Columns are matched across tables by their attribute definition, not
                            // by tag. A definition this table lacks gives null and is skipped.
                            key = column(candidate.definition);
                            if (key == null || key.type == ColumnType.Uid || key.index == IndexType.None) {
                                continue;
                            }
                            if (!keyList.contains(key)) {
                                keyList.add(key);
                            }
                        }
                    }
                }

                //	own foreign keys
                for (java.util.Iterator e = relationMap.values().iterator(); e.hasNext(); ) {
                    // Every foreign column of this table's own relations becomes a key even when
                    // it has no index. Such a column then sorts last, under None.
                    Relation relation = (Relation)e.next();
                    if (!keyList.contains(relation.foreign)) {
                        keyList.add(relation.foreign);
                    }
                }

                // java.util.Collections.sort is stable, so columns with the same index type keep
                // the order in which the three passes found them.
                java.util.Collections.sort(keyList, new KeyOrder());
                keyList = java.util.Collections.unmodifiableList(keyList);
            }

            public DatabaseConnection connection()
            {
                return owner.connection;
            }

            public Schema schema()
            {
                return owner;
            }

            public Column uid()
            {
                return uidColumn;
            }

            public java.util.Collection keys()
            {
                return keyList;
            }

            /// <summary>
            /// This is a live view over the shared TableDef, so every table using the same scheme
            /// returns the same columns.
            /// </summary>
            public java.util.Collection columns()
            {
                return tdef.dad2column.values();
            }

            public Column column(AttributeDefinition dad)
            {
                return (Column)tdef.dad2column.get(dad);
            }

            /// <summary>
            /// The tag is boxed as java.lang.Integer to match the keys that retrieveColumns put in
            /// tag2column.
            /// </summary>
            public Column column(int tag)
            {
                return (Column)tdef.tag2column.get(new java.lang.Integer(tag));
            }

            public bool contains(AttributeDefinition dad)
            {
                return tdef.dad2column.containsKey(dad);
            }

            public java.util.Collection relations()
            {
                return relationMap.values();
            }

            /// <summary>
            /// The lookup is keyed by the referenced table. It returns null when this table holds
            /// no relation to primary.
            /// </summary>
            public Relation relation(Table primary)
            {
                return (Relation)relationMap.get(primary);
            }

            public override string ToString()
            {
                // This produces text such as "Image:ImageScheme relates (Series)". The trailing
                // comma after the last related name is overwritten with ')'.
                StringBuilder sb = new StringBuilder(name).Append(':').Append(tdef.name);
                if (relationMap.size() > 0) {
                    sb.Append(" relates (");
                    for (java.util.Iterator e = relationMap.keySet().iterator(); e.hasNext(); ) {
                        sb.Append(((Table)e.next()).name).Append(',');
                    }
                    sb[sb.Length - 1] = ')';
                }
                return sb.ToString();
            }

            //	orders key columns by their index type
            private sealed class KeyOrder : java.util.Comparator
            {
                public int compare(object o1, object o2)
                {
                    // The comparison subtracts the order ranks of the two columns. For example,
                    // Unique (rank 0) against None (rank 2) gives -2, so unique keys sort first.
                    return IndexType.order[((Column)o1).index] - IndexType.order[((Column)o2).index];
                }

                public bool equals(object obj)
                {
                    return Equals(obj);
                }
            }
        }

        /// <summary>
        /// This is a link from a foreign column in one table to a primary column in the referenced
        /// table. Only the referenced table is kept, and relations are stored in the owning table's
        /// relationMap.
        /// </summary>
        public sealed class Relation
        {
            public readonly Table table;
            public readonly Column primary;
            public readonly Column foreign;
            public readonly bool notNull;

            /// <summary>
            /// The columns are resolved by tag at construction. A tag the table lacks leaves
            /// primary or foreign null.
            /// </summary>
            internal Relation(Table ptable, int pkey, Table ftable, int fkey, bool notNull)
            {
                table = ptable;
                primary = ptable.column(pkey);
                foreign = ftable.column(fkey);
                this.notNull = notNull;
            }

            /// <summary>
            /// This renders text like "prefix:foreignName - Series[prefix:primaryName] : not null",
            /// using qualifiedName for both columns.
            /// </summary>
            public override string ToString()
            {
                return new StringBuilder(qualifiedName(foreign))
                    .Append(" - ").Append(table.name)
                    .Append('[').Append(qualifiedName(primary)).Append(']')
                    .Append(notNull ? " : not null" : "")
                    .ToString();
            }
        }

        /// <summary>
        /// This is one storage volume row. Only setVolumeInfo assigns the fields, and it fills only
        /// the identifier, the root path and the open flag.
        /// </summary>
        public class Volume
        {
            public virtual string id()
            {
                return this.identifier;
            }

            public virtual string path()
            {
                return this.rootPath;
            }

            public virtual bool isOpen()
            {
                return this.open;
            }

            internal string identifier;
            internal string rootPath;
            internal bool open;
        }

        //---------------------------------------------------------------------
        //	p r i v a t e   c l a s s e s
        //---------------------------------------------------------------------

        private sealed class TableDef
        {
            /// <summary>
            /// The name is the scheme name that retrieveColumns read, and Table.ToString prints it
            /// after the table name.
            /// </summary>
            public readonly string name;
            /// <summary>
            /// The two maps hold the same Column objects. One is keyed by AttributeDefinition and
            /// the other by the boxed tag, and both become read-only in complete.
            /// </summary>
            public java.util.Map dad2column;
            public java.util.Map tag2column;

            public TableDef(string name)
            {
                this.name = name;
                dad2column = new java.util.HashMap();
                tag2column = new java.util.HashMap();
            }

            public void complete()
            {
                dad2column = java.util.Collections.unmodifiableMap(dad2column);
                tag2column = java.util.Collections.unmodifiableMap(tag2column);
            }
        }

        //---------------------------------------------------------------------
        //	private implementation
        //---------------------------------------------------------------------

        private const int TIMEOUT = 10000; //	10 sec timeout
        /// <summary>
        /// These are the meta folders that are listed for column descriptions, table-to-scheme
        /// assignments and references. retrieveColumns, retrieveTables and retrieveReferences each
        /// open one of them.
        /// </summary>
        private const string SCHEME = "#SCHEME";
        private const string TABLE = "#TABLE";
        private const string REF = "#REF";

        public readonly DatabaseConnection connection;
        public readonly Infoset infoset;
        /// <summary>
        /// This is keyed by scheme name and is filled only by retrieveColumns.
        /// </summary>
        private java.util.Map tdefs = new java.util.HashMap();
        /// <summary>
        /// This is keyed by table name and is filled only by retrieveTables.
        /// </summary>
        private java.util.Map tableMap = new java.util.HashMap();
        /// <summary>
        /// This maps a DataSetDefinition to its storage Table and is filled by the set*Iod methods
        /// and iodParent during setup.
        /// </summary>
        private java.util.Map iod2table;
        private java.util.Map table2iod;
        private java.util.Map mod2table;
        /// <summary>
        /// These four names, and VOLUME, let setup classify a table by its name before it falls
        /// back to inspecting the table's columns.
        /// </summary>
        private string imageTableName = "Image";
        private string presentationTableName = "Gspss";
        private string documentTableName = "StructReport";
        private string waveformTableName = "Waveform";
        private string VOLUME = "P10VolumeInfo";
        /// <summary>
        /// This is the table that tableByModality falls back to. It stays null if no image table
        /// was found.
        /// </summary>
        private Table imageTable;
        private const int volumeId = 0x041130;				//	archive id
        private const int volumePath = 0x041131;				//	path volume
        private const int volumeUncPath = 0x651346;				//	unc path volume
        private const int volumeOpenFlag = 0x041132;				//	the volume is currently open and used for storage
        private const int volumeInternalVolumeID = 0x651342;             //	name of volume
        private const int volumeFileId = 0x041500;
        private const int volumeFileCount = 0x041600;				//	number of files
        private const int volumeUser = 0x651343;				//	user login
        private const int volumePassword = 0x651344;				//	password
        private const int volumeSize = 0x651345;				//	volume size
        /// <summary>
        /// This is keyed by volume identifier. It stays null unless a table named by VOLUME exists,
        /// and hasVolumeStorage tests exactly that.
        /// </summary>
        private java.util.Map volumes;
        private readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(Schema)));

        /// <summary>
        /// Each step needs the one before it. Tables look up scheme definitions, references look up
        /// tables, Table.complete reads every relation, and setup relies on the computed keys.
        /// </summary>
        public Schema(DatabaseConnection connection, Infoset infoset)
        {
            this.connection = connection;
            this.infoset = infoset;

            // If any step throws, the partly built schema is lost, but the finally block still
            // reconfigures the infoset.
            try {
                retrieveColumns();
                retrieveTables();
                retrieveReferences();

                tdefs = java.util.Collections.unmodifiableMap(tdefs);
                for (java.util.Iterator e = tdefs.values().iterator(); e.hasNext(); ) {
                    ((TableDef)e.next()).complete();
                }
                // tableMap is wrapped read-only before the tables are completed. complete only
                // reads it through tables().
                tableMap = java.util.Collections.unmodifiableMap(tableMap);
                for (java.util.Iterator e = tableMap.values().iterator(); e.hasNext(); ) {
                    ((Table)e.next()).complete();
                }
                // setup is the last step because iodParent checks keys(), which exists only after
                // Table.complete.
                setup();                                                    //   create symbolic IOD to TABLE cross references
            } finally {
                infoset.reconfigure();
            }
        }

        /// <summary>
        /// The collection follows HashMap order, so callers should not rely on the sequence of
        /// tables.
        /// </summary>
        public java.util.Collection tables()
        {
            return java.util.Collections.unmodifiableCollection(tableMap.values());
        }

        public Table table(string name)
        {
            return (Table)tableMap.get(name);
        }

        /// <summary>
        /// table2iod is built by inverting iod2table. A table mapped from two definitions, such as
        /// the document table, keeps only the one the inversion visited last.
        /// </summary>
        public DataSetDefinition definition(Table table)
        {
            return (DataSetDefinition)table2iod.get(table);
        }

        /// <summary>
        /// The lookup uses the definition's origin, so a derived definition resolves to the table
        /// of the definition it came from.
        /// </summary>
        public Table table(DataSetDefinition dsd)
        {
            return (Table)iod2table.get(dsd.getOrigin());
        }

        /// <summary>
        /// A modality missing from mod2table, or one whose IOD has no table, falls back to
        /// imageTable, which may itself be null.
        /// </summary>
        public Table tableByModality(string name)
        {
            Table table = (Table)mod2table.get(name);
            return table == null ? imageTable : table;
        }

        //=====================================================================
        //	q u e r y   t h e   d a t a b a s e   s c h e m e
        //=====================================================================

        private void retrieveColumns()
        {
            // Each row of the SCHEME folder describes one column. A column reuses a global
            // definition, then a definition of this infoset, and otherwise gets a new definition
            // built in the infoset.
            Infospace infospace = ContextBroker.infospace();

            //-----------------------------------------------------------------
            //	describe the attributes
            //-----------------------------------------------------------------
            Folder schema = new Folder(connection, SCHEME);
            // An empty qualification with a null list argument lists every record in the folder.
            schema.setQualification("");
            Folder.ListReply lr = schema.list(null);
            // Each reply is awaited before its state is read, because the state is the result
            // iterator.
            sync(lr);
            for (java.util.Iterator e = (java.util.Iterator)lr.state(); e.hasNext(); ) {
                Record r = (Record)e.next();
                // Field 6 is not requested, so the switch below never sees it.
                Record.Retrieve rrq = new Record.Retrieve(r, null)
                    .append(1)		//	TABLE_NAME
                    .append(2)		//	COLUMN_TAG
                    .append(3)		//	COLUMN_LENGTH
                    .append(4)		//	COLUMN_TYPE
                    .append(5)		//	COLUMN_INDEX
                    .append(7);		//	ATTRIBUTE_NAME
                Record.RetrieveReply rr = rrq.complete();
                sync(rr);

                // These defaults stand when the reply omits a field. For example, a missing type
                // stays 0, which maps to no case in the type switch.
                string tableName = "";
                string attrName = "";
                int attrTag = 0;
                int attrLen = 0;
                short attrType = 0;
                short attrIndex = 0;
                bool skip = false;
                for (java.util.Iterator f = (java.util.Iterator)rr.state(); !skip && f.hasNext(); ) {
                    Record.Attribute na = (Record.Attribute)f.next();
                    switch (na.tag) {

                        case 1:		//	TABLE_NAME
                            tableName = ((String)na.value());
                            // Once a system scheme is seen, the loop stops reading further
                            // attributes and the whole row is skipped.
                            skip = isSystemScheme(tableName);                              //   skip system tables
                            break;

                        case 2:		//	COLUMN_TAG
                            attrTag = ((int[])na.value())[0];
                            break;
                        case 3:		//	COLUMN_LENGTH
                            attrLen = ((int[])na.value())[0];
                            break;
                        case 4:		//	COLUMN_TYPE
                            attrType = (short)((int[])na.value())[0];
                            break;
                        case 5:		//	COLUMN_INDEX
                            attrIndex = (short)((int[])na.value())[0];
                            break;
                        case 7:		//	ATTRIBUTE_NAME
                            attrName = ((String)na.value());
                            break;

                        default:
                            break;
                    }
                }
                if (skip) {
                    continue;
                }

                // This adjustment runs before the definition lookup, so both the built definition
                // and the Column see the adjusted length. For example, a stored length of 65
                // becomes 64, and 0 becomes Int32.MaxValue.
                if (attrType == ColumnType.Str || attrType == ColumnType.Vstr) {
                    // For text fields - set the number of elements to max - 1, as this is used
                    // to parse the value - we want the whole value back
                    if (attrLen == 0) {
                        attrLen = System.Int32.MaxValue;
                    } else {
                        attrLen--;
                    }
                }

                // Global definitions win over the infoset's own. Those two sources are exempt from
                // the type checks in validate only when they do not belong to this infoset.
                AttributeDefinition dad = infospace.getAttributeDefinition(attrTag);
                if (dad == null) {
                    dad = this.infoset.getAttributeDefinition(attrTag);
                    if (dad == null) {
                        ValueRepresentation vr = ValueRepresentation.None;
                        int itemsMin = 1;
                        int itemsMax = attrLen;

                        // This chooses a value representation for a column no known definition
                        // covers. Integer widths and Uid map to US or UL, floating types map to FL
                        // or FD, and Bulk allows 0 to Int32.MaxValue items.
                        switch (attrType) {

                            case ColumnType.Int8:
                            case ColumnType.Int16: vr = ValueRepresentation.US; break;
                            case ColumnType.Int32:
                            case ColumnType.Uid: vr = ValueRepresentation.UL; break;
                            case ColumnType.Float: vr = ValueRepresentation.FL; break;
                            case ColumnType.Double: vr = ValueRepresentation.FD; break;
                            case ColumnType.Str:
                            case ColumnType.Vstr: {
                                    // For text, the adjusted length picks the VR, and the
                                    // attribute then holds a single value. For example, a length
                                    // of 64 gives LO, 16 gives SH, 1024 gives ST, 10240 gives LT,
                                    // and Int32.MaxValue gives UT.
                                    if (itemsMax == 0) {
                                        vr = ValueRepresentation.UT;
                                    } else if (itemsMax <= 16) {
                                        vr = ValueRepresentation.SH;
                                    } else if (itemsMax <= 64) {
                                        vr = ValueRepresentation.LO;
                                    } else if (itemsMax <= 1024) {
                                        vr = ValueRepresentation.ST;
                                    } else if (itemsMax <= 10240) {
                                        vr = ValueRepresentation.LT;
                                    } else {
                                        vr = ValueRepresentation.UT;
                                    }
                                    itemsMax = 1;
                                }
                                break;

                            case ColumnType.Bulk: vr = ValueRepresentation.OW_OB; itemsMin = 0; itemsMax = Int32.MaxValue; break;

                            default:
                                // The continue inside this switch moves on to the next SCHEME row,
                                // so a column of unsupported type is dropped.
                                logger.warn(String.Format("{0}: unsupported field type '{1}'", InfosetWriter.formatTag(attrTag), ColumnType.names[(int)attrType]));
                                continue;
                        }

                        // If the camel-cased name is already taken in the infoset, "_" is appended
                        // until it is free. For example, "patientName" becomes "patientName_".
                        String camelName = camellize(attrName);
                        for (; ; ) {
                            dad = infoset.getAttributeDefinition(camelName);
                            if (dad == null) {
                                break;
                            } else {
                                camelName = camelName + "_";
                            }
                        }
                        dad = new AttributeDefintionBuilder(infoset, camelName, attrTag, false).valueRepresentation(vr).minOccurs(itemsMin).maxOccurs(itemsMax).complete();
                    }
                }

                if (dad == null) {
                    continue;
                }

                // The Column keeps the raw type and index codes together with the adjusted length.
                Column column = new Column(dad, attrType, attrLen, attrIndex);
                if (!validate(column)) {
                    continue;
                }

                // Columns are grouped under the field 1 value, which Table's constructor later
                // looks up by scheme name.
                TableDef table = (TableDef)tdefs.get(tableName);
                if (table == null) {
                    table = new TableDef(tableName);
                    tdefs.put(tableName, table);
                }
                // A second row with the same definition under the same name replaces the earlier
                // Column in both maps.
                table.dad2column.put(dad, column);
                table.tag2column.put(new java.lang.Integer(dad.getTag()), column);
            }

            // This makes newly built definitions known to the infoset before tables and references
            // are read.
            infoset.reconfigure();
            return;
        }

        /// <summary>
        /// Each TABLE row gives a table name and the scheme that holds its columns.
        /// </summary>
        private void retrieveTables()
        {
            Folder tableFolder = new Folder(connection, TABLE);
            tableFolder.setQualification("");
            Folder.ListReply lr = tableFolder.list(null);
            sync(lr);

            for (java.util.Iterator e = (java.util.Iterator)lr.state(); e.hasNext(); ) {
                Record r = (Record)e.next();
                Record.Retrieve rrq = new Record.Retrieve(r, null).append(1).append(2);
                Record.RetrieveReply rr = rrq.complete();
                sync(rr);

                string name = "";
                String schemeName = "";
                bool skip = false;
                for (java.util.Iterator f = (java.util.Iterator)rr.state(); !skip && f.hasNext(); ) {
                    Record.Attribute na = (Record.Attribute)f.next();
                    switch (na.tag) {

                        case 1:		//	TABLE_NAME
                            name = (String)na.value();
                            // The row is skipped on the first field that fails a check. Names
                            // starting with '#' and system schemes never become tables.
                            skip = name.StartsWith("#", StringComparison.Ordinal);		//	ignore meta tables
                            break;
                        case 2:		//	SCHEME_NAME
                            schemeName = (String)na.value();
                            skip = isSystemScheme(schemeName);		//	cancel
                            break;
                    }
                }
                if (skip) {
                    continue;
                }

                // A second row with the same name replaces the earlier Table.
                tableMap.put(name, new Table(this, name, schemeName));
            }
        }

        private bool isSystemScheme(String name)
        {
            // An empty name makes name[0] throw IndexOutOfRangeException.
            return name[0] == '#' || String.Equals(name, "Help", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each REF row names an owning table (field 1) and its foreign column tag (field 2), plus
        /// a referenced table (field 3) and its column tag (field 4).
        /// </summary>
        private void retrieveReferences()
        {
            Folder refFolder = new Folder(connection, REF);
            refFolder.setQualification("");
            Folder.ListReply lr = refFolder.list(null);
            sync(lr);

            for (java.util.Iterator e = (java.util.Iterator)lr.state(); e.hasNext(); ) {
                Record r = (Record)e.next();
                Record.Retrieve rrq = new Record.Retrieve(r, null).append(1).append(2).append(3).append(4).append(5);
                Record.RetrieveReply rr = rrq.complete();
                sync(rr);

                Table primaryTable = null;
                Table table = null;
                int tag = 0;
                int key = 0;
                bool notNull = false;
                bool skip = false;
                for (java.util.Iterator f = (java.util.Iterator)rr.state(); !skip && f.hasNext(); ) {
                    Record.Attribute na = (Record.Attribute)f.next();
                    switch (na.tag) {

                        case 1:						//	primary_table
                            // The table name is looked up directly in tableMap, so references to
                            // skipped or unknown tables are dropped.
                            primaryTable = (Table)tableMap.get(na.value());
                            skip = primaryTable == null;		//	no such table
                            break;
                        case 2:						//	tag
                            tag = ((int[])na.value())[0];
                            break;
                        case 3:						//	table_2
                            table = (Table)tableMap.get(na.value());
                            skip = table == null;		//	no such table
                            break;
                        case 4:						//	key
                            key = ((int[])na.value())[0];
                            break;
                        case 5:						//	not null
                            // The not-null flag arrives as a signed byte array, and any nonzero
                            // first byte counts as true.
                            notNull = ((sbyte[])na.value())[0] != 0;
                            break;
                    }
                }
                if (skip) {
                    continue;
                }
                // The relation is stored on the field 1 table, keyed by the field 3 table. Field
                // 4's tag resolves in the field 3 table and field 2's tag in the field 1 table.
                primaryTable.relate(tag, table, key, notNull);
            }
        }

        //---------------------------------------------------------------------
        //	Validate column attributes.
        //	Note, that Dicom definitions overrides any data base setting.
        //---------------------------------------------------------------------

        private bool validate(Column column)
        {
            // This returns whether the column's type can hold the definition's values. A false
            // result drops the column and logs a warning.
            AttributeDefinition dad = column.definition;
            bool b;
            // Definitions that do not belong to this infoset are accepted without checking, so the
            // database type is not compared against them.
            if (((EntityDefinitionImpl)dad).getInfoset() != this.infoset) {
                b = true;
            } else {
                ValueRepresentation vr = dad.getValueRepresentation();
                bool compatible = false;
                // A definition with no value representation accepts any column type.
                if (vr == ValueRepresentation.None) {      //	unknown attribute
                    compatible = true;
                } else {
                    // After masking, the type code selects which column types fit. Codes not
                    // handled below, and code 1, leave compatible false.
                    int code = vr.typeCode() & -268435457;
                    switch (code) {

                        case 1:
                            compatible = false;
                            break;

                        case 2:
                        case 4:
                            // Only types 1 and 2 (Int8, Int16) fit this family.
                            compatible = column.type == 1 || column.type == 2;
                            break;

                        // These families fit Uid, Int32 and Bulk columns. A Str column also fits,
                        // but only for the IS representation and only when all values fit with one
                        // separator each.
                        case 8:
                        case 16:
                            switch (column.type) {

                                case 12:	//	uid
                                case 3:
                                case 11:	//	bulk
                                    compatible = true;
                                    break;

                                case 9:		//	str
                                    // For example, a maxOccurs of 3 and a VR length of 12 give 3 *
                                    // 13 - 1 = 38, so the column needs an occurs value of at least
                                    // 38.
                                    compatible = vr == ValueRepresentation.IS && dad.getMaxOccurs() * (vr.length() + 1) - 1 <= column.occurs;
                                    break;
                            }
                            break;

                        // These families fit Float and Double columns. A Str column also fits, but
                        // only for the DS representation and with the same width check as IS.
                        case 64:
                        case 128:
                            switch (column.type) {

                                case 5:
                                case 6:
                                    compatible = true;
                                    break;

                                case 9:		//	str
                                    compatible = vr == ValueRepresentation.DS && dad.getMaxOccurs() * (vr.length() + 1) - 1 <= column.occurs;
                                    break;
                            }
                            break;

                        // For this family a Vstr column always fits. A Str column fits when its
                        // occurs value covers the combined width of a bounded multi-value
                        // attribute.
                        case 256:
                            switch (column.type) {
                                case 9:
                                    int len = vr.length();
                                    if (dad.getMaxOccurs() > 1 && dad.getMaxOccurs() != Int32.MaxValue) {
                                        len = dad.getMaxOccurs() * (len + 1) - 1;
                                    } else {
                                        // With one value or unbounded values, the width is taken
                                        // to equal occurs, so the check below always passes.
                                        len = column.occurs;
                                    }
                                    compatible = len <= column.occurs;
                                    break;
                                case 10:	//	vstr
                                    compatible = true;
                                    break;
                            }
                            break;

                        case 512:
                            compatible = column.type == 11;
                            break;

                        // Code 5 is handled here and fits only a Bulk column. Any other unlisted
                        // code stays incompatible.
                        default:
                            if (code != 5)
                                break;

                            compatible = column.type == 11;
                            break;
                    }
                }
                if (!compatible) {
                    logger.warn("value representation conflict: " + column);
                }
                b = compatible;
            }
            return b;
        }

        //=====================================================================
        //	set defined IOD specific references
        //=====================================================================

        private void setImageIod(Table table)
        {
            // The last table passed here becomes imageTable. Since setup may reach this from a
            // name match or from a content match, the iteration order of tables decides the
            // winner.
            imageTable = table;

            Infospace infospace = ContextBroker.infospace();
            // Starting from the image table, each iodParent call follows the relations one level
            // up. It maps the series, study and patient definitions to the first related table
            // that keys the given attribute.
            iod2table.put(infospace.getDataSetDefinition(Dicom.Image), table);
            // The series lookup uses the same tag that setup reads as seriesInstanceUID. If no
            // related table keys it, iodParent throws and construction fails.
            Table series = iodParent(infospace.getDataSetDefinition(Dicom.Series), infospace.getAttributeDefinition(2097166), table);
            Table study = iodParent(infospace.getDataSetDefinition(Dicom.Study), infospace.getAttributeDefinition(2097165), series);
            Table patient = iodParent(infospace.getDataSetDefinition(Dicom.Patient), infospace.getAttributeDefinition(1048608), study);
        }

        private void setPresentationIod(Table table)
        {
            Infospace infospace = ContextBroker.infospace();
            iod2table.put(infospace.getDataSetDefinition(Dicom.PresentationState), table);
        }

        private void setDocumentIod(Table table)
        {
            Infospace infospace = ContextBroker.infospace();
            // Both document and RT structure set definitions map to this table, so table2iod keeps
            // only one of them for it.
            iod2table.put(infospace.getDataSetDefinition(Dicom.Document), table);
            iod2table.put(infospace.getDataSetDefinition(Dicom.RTStructureSet), table);
        }

        private void setWaveformIod(Table table)
        {
            Infospace infospace = ContextBroker.infospace();
            iod2table.put(infospace.getDataSetDefinition(Dicom.Waveform), table);
        }

        /// <summary>
        /// This reads every row of the volume table into volumes, keyed by identifier. Of the ten
        /// requested tags, only the identifier, the path and the open flag are stored.
        /// </summary>
        private void setVolumeInfo(Table table)
        {
            // Creating the map here is what makes hasVolumeStorage return true, even when the
            // table has no rows.
            volumes = new java.util.HashMap();

            // This folder is built on the Table itself rather than on a meta folder name.
            Folder folder = new Folder(table);
            folder.setQualification("");
            Folder.ListReply flr = folder.list(null);
            sync(flr);

            for (java.util.Iterator e = (java.util.Iterator)flr.state(); e.hasNext(); ) {
                Record r = (Record)e.next();

                Record.Retrieve rrq = new Record.Retrieve(r, null)
                    .append(volumeId)
                    .append(volumePath)
                    .append(volumeUncPath)
                    .append(volumeOpenFlag)
                    .append(volumeInternalVolumeID)
                    .append(volumeFileId)
                    .append(volumeFileCount)
                    .append(volumeUser)
                    .append(volumePassword)
                    .append(volumeSize);
                Record.RetrieveReply rs = rrq.complete();
                sync(rs);

                Volume volume = new Volume();
                for (java.util.Iterator f = (java.util.Iterator)rs.state(); f.hasNext(); ) {
                    Record.Attribute rec = (Record.Attribute)f.next();
                    int tag = rec.tag;
                    // The open flag counts as true only when its first value is exactly 1.
                    if (tag != volumeOpenFlag) {
                        switch (tag) {

                            case volumeId: {       //	identifier
                                    volume.identifier = (String)rec.value();
                                    break;
                                }

                            case volumePath: {       //	root directory
                                    volume.rootPath = (String)rec.value();
                                    break;
                                }
                        }
                    } else {
                        volume.open = ((int[])rec.value())[0] == 1;
                    }
                }
                // A row without an identifier is stored under a null key, and rows with the same
                // identifier replace each other.
                volumes.put(volume.identifier, volume);
            }
            return;
        }

        public bool hasVolumeStorage()
        {
            return volumes != null;
        }

        /// <summary>
        /// This returns null when no volume table exists or the id is unknown.
        /// </summary>
        public String getVolumePath(String id)
        {
            String str;
            if (volumes == null) {
                str = null;
            } else {
                Volume volume = (Volume)volumes.get(id);
                if (volume == null) {
                    str = null;
                } else {
                    str = volume.rootPath;
                }
            }
            return str;
        }

        /// <summary>
        /// volumes is a HashMap, so when several volumes are open, which one's identifier is
        /// returned is not defined. The result is null when none is open.
        /// </summary>
        public String getOpenVolumeId()
        {
            String str = null;
            if (volumes != null) {
                for (java.util.Iterator e = volumes.values().iterator(); e.hasNext(); ) {
                    Volume volume = (Volume)e.next();
                    if (volume.open) {
                        str = volume.identifier;
                        break;
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// This returns an empty set rather than null when there is no volume table.
        /// </summary>
        public java.util.Collection getVolumes()
        {
            return !hasVolumeStorage() ? java.util.Collections.EMPTY_SET : java.util.Collections.unmodifiableCollection(volumes.values());
        }

        //---------------------------------------------------------------------
        //	Setup data base or Dataset cross references
        //---------------------------------------------------------------------

        private void setup()
        {
            // The null check makes setup run once. Later calls do nothing, because iod2table is
            // then non-null.
            if (iod2table == null) {
                Infospace infospace = ContextBroker.infospace();
                // These definitions come from the global infospace by tag. The variable names show
                // which attribute each content check uses.
                AttributeDefinition sopInstanceUID = infospace.getAttributeDefinition(524312);
                AttributeDefinition seriesInstanceUID = infospace.getAttributeDefinition(2097166);
                AttributeDefinition seriesNumber = infospace.getAttributeDefinition(2097169);
                AttributeDefinition pixelData = infospace.getAttributeDefinition(2145386512);
                AttributeDefinition graphicAnnotationSequence = infospace.getAttributeDefinition(7340161);
                AttributeDefinition contentSequence = infospace.getAttributeDefinition(4237104);
                AttributeDefinition waveformSequence = infospace.getAttributeDefinition(1409286400);
                iod2table = new java.util.HashMap();

                // Tables are classified first by their configured name. Any other table holding a
                // SOP instance UID is classified by its content, but only when it relates to a
                // table that has both series attributes.
                for (java.util.Iterator e = tables().iterator(); e.hasNext(); ) {
                    Table table = (Table)e.next();
                    if (String.Equals(table.name, imageTableName)) {
                        setImageIod(table);
                    } else if (String.Equals(table.name, presentationTableName)) {
                        setPresentationIod(table);
                    } else if (String.Equals(table.name, documentTableName)) {
                        setDocumentIod(table);
                    } else if (String.Equals(table.name, waveformTableName)) {
                        setWaveformIod(table);
                    } else if (String.Equals(table.name, VOLUME)) {
                        setVolumeInfo(table);
                    } else if (table.contains(sopInstanceUID)) {
                        // Each qualifying relation repeats the content test, and pixel data takes
                        // precedence over annotation, content and waveform sequences.
                        for (java.util.Iterator r = table.relations().iterator(); r.hasNext(); ) {
                            Relation relation = (Relation)r.next();
                            if (relation.table.contains(seriesInstanceUID) &&
                                    relation.table.contains(seriesNumber)) {
                                if (table.contains(pixelData)) {
                                    setImageIod(table);
                                } else if (table.contains(graphicAnnotationSequence)) {
                                    setPresentationIod(table);
                                } else if (table.contains(contentSequence)) {
                                    setDocumentIod(table);
                                } else if (table.contains(waveformSequence)) {
                                    setWaveformIod(table);
                                }
                            }
                        }
                    }
                }
                // iod2table is frozen before inversion, so table2iod reflects the final mapping.
                iod2table = java.util.Collections.unmodifiableMap(iod2table);

                table2iod = new java.util.HashMap();
                for (java.util.Iterator e = iod2table.entrySet().iterator(); e.hasNext(); ) {
                    java.util.Map.Entry pair = (java.util.Map.Entry)e.next();
                    table2iod.put(pair.getValue(), pair.getKey());
                }
                table2iod = java.util.Collections.unmodifiableMap(table2iod);


                // Modalities map to the tables of their IODs. The value is null when that IOD has
                // no table, and tableByModality then falls back to imageTable.
                mod2table = new java.util.HashMap();
                mod2table.put("KO", iod2table.get(infospace.getDataSetDefinition(Dicom.Document)));
                mod2table.put("SR", iod2table.get(infospace.getDataSetDefinition(Dicom.Document)));
                mod2table.put("ECG", iod2table.get(infospace.getDataSetDefinition(Dicom.Waveform)));
                mod2table.put("AU", iod2table.get(infospace.getDataSetDefinition(Dicom.Waveform)));
                mod2table.put("HD", iod2table.get(infospace.getDataSetDefinition(Dicom.Waveform)));
                mod2table.put("PR", iod2table.get(infospace.getDataSetDefinition(Dicom.PresentationState)));
            }
        }

        /// <summary>
        /// This returns the first related table that has a column for dad and keys that column, and
        /// records it as dsd's table. Because it reads keys(), it needs completed tables.
        /// </summary>
        private Table iodParent(DataSetDefinition dsd, AttributeDefinition dad, Table table)
        {
            for (java.util.Iterator e = table.relations().iterator(); e.hasNext(); ) {
                Relation relation = (Relation)e.next();
                Column column = relation.table.column(dad);
                if (column != null && relation.table.keys().contains(column)) {
                    iod2table.put(dsd, relation.table);
                    return relation.table;
                }
            }
            // If no relation qualifies, this throws IllegalStateException, which ends Schema
            // construction.
            throw new java.lang.IllegalStateException("incorrect IOD model");
        }

        //=====================================================================
        //	misc
        //=====================================================================

        private String camellize(String name)
        {
            // This lowers the leading run of capitals, except that in a run of two or more the
            // last capital starts the next word. For example, "PatientName" becomes "patientName"
            // and "UIDValue" becomes "uidValue".
            int len = name.Length;
            for (int i = 0; i < len; i++) {
                if (Char.IsUpper(name[i]))
                    continue;

                // A name that already starts in lower case, or starts with a digit, is returned
                // unchanged.
                if (i == 0)
                    return name;

                // The index steps back one place so that the capital just before the first
                // lower-case character stays upper case. A single leading capital is lowered,
                // because i is 1 there.
                if (i > 1) {
                    i--;
                }
                StringBuilder sb = new StringBuilder(len);
                for (int j = 0; j < i; j++) {
                    sb.Append(Char.ToLower(name[j]));
                }
                return sb.Append(name.Substring(i)).ToString();
            }
            // The loop ends here only when every character is upper case, as in "ABC", which
            // becomes "abc". An empty name returns an empty string.
            return name.ToLower();
        }

        /// <summary>
        /// This produces text of the form "prefix:name", with the prefix that the infospace assigns
        /// to the definition's infoset.
        /// </summary>
        private static String qualifiedName(Column column)
        {
            Infoset infoset = column.definition.getInfoset();
            return new StringBuilder(infoset.getInfospace().getPrefix(infoset)).Append(":").Append(column.definition.getName()).ToString();
        }

        /// <summary>
        /// This blocks for at most TIMEOUT milliseconds (10 seconds) for the reply. Every folder
        /// list and record retrieve in this class passes through here before its state is read.
        /// </summary>
        private void sync(AsyncResult reply)
        {
            connection.wait(reply, TIMEOUT, false);
        }
	}
}
