/*
 * Defines typed DataTable classes nested in the ReportsDataset partial class: a histogram table
 * holding integer Value and Frequency pairs, a measurements table holding seven double columns,
 * and the XML schema hook for the patient demographics table. Each table's parameterless
 * constructor builds its columns in InitClass and keeps references to them in fields. InitVars
 * finds those fields again by column name whenever the columns come from elsewhere, after
 * deserialization and after Clone. The typed Add methods create rows through NewRow, which calls
 * NewRowFromBuilder, so the rows these tables create are their typed row classes. The On*
 * overrides raise the base row events again as typed events, and GetTypedTableSchema describes
 * each table to XML serialization.
 */
namespace lornevia.application.mirror.ui.reportpage {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class ReportsDataset : global::System.Data.DataSet {
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class PatientDemographicsDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            /// <summary>
            /// Builds the XML schema type that XML serialization uses for
            /// PatientDemographicsDataTable. It first adds the dataset schema to xs. It then
            /// returns a complex type whose content is a sequence of elements from the XML Schema
            /// namespace followed by one required diffgram element, plus two fixed attributes that
            /// name the dataset namespace and the table type. The returned type describes no
            /// columns itself; the column layout belongs to the dataset schema added to xs.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new System.Xml.Schema.XmlSchemaSequence();
                // A new ReportsDataset is constructed on every call just to read its schema and
                // Namespace, so each call pays for building the whole dataset.
                ReportsDataset ds = new ReportsDataset();
                // Registers the dataset's schema in the caller's set, next to the type this method
                // returns.
                xs.Add(ds.GetSchemaSerializable());
                global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
                // First wildcard: zero or more elements from the XML Schema namespace, where
                // decimal.MaxValue is how the schema object model expresses an unbounded
                // MaxOccurs; this leaves room for an inline schema before the data.
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                // Lax processing validates wildcard content where a matching declaration is
                // available and accepts it unchecked otherwise.
                any1.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                // Second wildcard: exactly one element from the diffgram namespace, because
                // MinOccurs is 1 and MaxOccurs keeps its default of 1.
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = "namespace";
                // Fixed to the Namespace that a fresh dataset reports at call time, so the schema
                // allows only that one value for the namespace attribute.
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                // A string literal rather than a value taken from the type, so renaming the class
                // would leave this value unchanged.
                attribute2.FixedValue = "PatientDemographicsDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                return type;
            }
        }
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class VolumeHistogramDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            
            /// <summary>
            /// References to the table's two int columns. InitClass creates them and InitVars finds
            /// them again by name, and ValueColumn and FrequencyColumn return whatever these fields
            /// currently hold.
            /// </summary>
            private global::System.Data.DataColumn columnValue;
            
            private global::System.Data.DataColumn columnFrequency;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public VolumeHistogramDataTable() {
                // The name is set before InitClass runs, so the columns are added to a table
                // already called VolumeHistogram.
                this.TableName = "VolumeHistogram";
                // BeginInit and EndInit wrap the column setup in one initialization block.
                BeginInit();
                this.InitClass();
                EndInit();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public VolumeHistogramDataTable(global::System.Data.DataTable table) {
                // Copies table-level settings only: no columns or rows come across, and the column
                // fields are not assigned here. The source table must belong to a DataSet, because
                // its DataSet is read below.
                this.TableName = table.TableName;
                // CaseSensitive, Locale and Namespace are copied only where the source table
                // differs from its own DataSet; otherwise this table keeps its own value.
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                // Locales are compared by their ToString culture names, so a table set to en-US
                // inside a de-DE dataset counts as different and its Locale is copied.
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                // Prefix and MinimumCapacity are copied in every case.
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public VolumeHistogramDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                // The base constructor restores the columns and rows from the serialized data, so
                // the fields have to be found again by name; otherwise the column accessors would
                // return null.
                this.InitVars();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn ValueColumn {
                get {
                    return this.columnValue;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn FrequencyColumn {
                get {
                    return this.columnFrequency;
                }
            }
            
            /// <summary>
            /// Same value as Rows.Count. Browsable(false) hides it from designer property browsing.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.ComponentModel.Browsable(false)]
            public virtual int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Typed access by position. The index must run from 0 to Count minus 1, since Rows
            /// rejects anything else. The cast holds for rows this table created, because
            /// NewRowFromBuilder makes them as VolumeHistogramRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual VolumeHistogramRow this[int index] {
                get {
                    return ((VolumeHistogramRow)(this.Rows[index]));
                }
            }
            
            /// <summary>
            /// Typed versions of the DataTable row events, raised by the On* overrides below after
            /// the base events have run.
            /// </summary>
            public virtual event VolumeHistogramRowChangeEventHandler VolumeHistogramRowChanging;
            
            public virtual event VolumeHistogramRowChangeEventHandler VolumeHistogramRowChanged;
            
            public virtual event VolumeHistogramRowChangeEventHandler VolumeHistogramRowDeleting;
            
            public virtual event VolumeHistogramRowChangeEventHandler VolumeHistogramRowDeleted;
            
            /// <summary>
            /// Appends a row the caller built, normally with NewVolumeHistogramRow; Rows.Add
            /// rejects a row that already belongs to a table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual void AddVolumeHistogramRow(VolumeHistogramRow row) {
                this.Rows.Add(row);
            }
            
            /// <summary>
            /// Creates, fills and appends a row in one step and returns it to the caller.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual VolumeHistogramRow AddVolumeHistogramRow(int Value, int Frequency) {
                VolumeHistogramRow rowVolumeHistogramRow = ((VolumeHistogramRow)(this.NewRow()));
                // Values are assigned by position, so their order must match the column order set
                // in InitClass: Value first, then Frequency. For example,
                // AddVolumeHistogramRow(120, 7) gives Value 120 and Frequency 7.
                global::System.Object[] columnValuesArray = new global::System.Object[] {
                        Value,
                        Frequency};
                rowVolumeHistogramRow.ItemArray = columnValuesArray;
                // Adding the row raises the changing and changed notifications with action Add,
                // which in turn fire the typed events if anyone subscribed.
                this.Rows.Add(rowVolumeHistogramRow);
                return rowVolumeHistogramRow;
            }
            
            /// <summary>
            /// Lets foreach run over the table itself, yielding its rows as DataRow objects in
            /// collection order.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public override global::System.Data.DataTable Clone() {
                // base.Clone copies the schema into a new instance obtained from CreateInstance;
                // InitVars then points the clone's fields at the columns the clone holds.
                ReportsDataset.VolumeHistogramDataTable volumeHistogramDataTable = ((ReportsDataset.VolumeHistogramDataTable)(base.Clone()));
                volumeHistogramDataTable.InitVars();
                return volumeHistogramDataTable;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new VolumeHistogramDataTable();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual void InitVars() {
                // Lookup is by column name, and a missing name leaves the field null instead of
                // throwing, so renaming a column in InitClass means renaming it here too.
                columnValue = base.Columns["Value"];
                columnFrequency = base.Columns["Frequency"];
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private void InitClass() {
                // Both columns are int, have no expression (null), and are written as XML child
                // elements because of MappingType.Element. The order in which they are added fixes
                // the positions that AddVolumeHistogramRow relies on.
                columnValue = new global::System.Data.DataColumn("Value", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(columnValue);
                columnFrequency = new global::System.Data.DataColumn("Frequency", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(columnFrequency);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual VolumeHistogramRow NewVolumeHistogramRow() {
                return ((VolumeHistogramRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new VolumeHistogramRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Type GetRowType() {
                return typeof(VolumeHistogramRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.VolumeHistogramRowChanged != null)) {
                    this.VolumeHistogramRowChanged(this, new VolumeHistogramRowChangeEvent(((VolumeHistogramRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.VolumeHistogramRowChanging != null)) {
                    this.VolumeHistogramRowChanging(this, new VolumeHistogramRowChangeEvent(((VolumeHistogramRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.VolumeHistogramRowDeleted != null)) {
                    this.VolumeHistogramRowDeleted(this, new VolumeHistogramRowChangeEvent(((VolumeHistogramRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.VolumeHistogramRowDeleting != null)) {
                    this.VolumeHistogramRowDeleting(this, new VolumeHistogramRowChangeEvent(((VolumeHistogramRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual void RemoveVolumeHistogramRow(VolumeHistogramRow row) {
                this.Rows.Remove(row);
            }
            
            /// <summary>
            /// Builds the same schema shape as the patient demographics method above; it is the
            /// method named by this class's XmlSchemaProvider attribute and differs only in its
            /// tableTypeName value.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new System.Xml.Schema.XmlSchemaSequence();
                ReportsDataset ds = new ReportsDataset();
                xs.Add(ds.GetSchemaSerializable());
                global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = "namespace";
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                // This literal is the only part that sets the histogram table's schema type apart
                // from the types the other tables build.
                attribute2.FixedValue = "VolumeHistogramDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                return type;
            }
        }
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class VolumeMeasurementsDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            
            /// <summary>
            /// References to the seven double columns, set by InitClass and found again by name in
            /// InitVars; the seven accessor properties below simply return them.
            /// </summary>
            private global::System.Data.DataColumn columnVolume;
            
            private global::System.Data.DataColumn columnMaxDiameter;
            
            private global::System.Data.DataColumn columnWHOMeasurement;
            
            private global::System.Data.DataColumn columnMin;
            
            private global::System.Data.DataColumn columnMax;
            
            private global::System.Data.DataColumn columnMean;
            
            private global::System.Data.DataColumn columnStandardDeviation;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public VolumeMeasurementsDataTable() {
                // The name is set before InitClass runs, so the columns are added to a table
                // already called VolumeMeasurements.
                this.TableName = "VolumeMeasurements";
                BeginInit();
                this.InitClass();
                EndInit();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public VolumeMeasurementsDataTable(global::System.Data.DataTable table) {
                // Copies only table-level settings from a table that must belong to a DataSet.
                // CaseSensitive, Locale and Namespace are copied only where they differ from that
                // DataSet, while Prefix and MinimumCapacity are always copied. No columns are
                // created, and the fields stay unassigned.
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public VolumeMeasurementsDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                // Columns restored by the base constructor are found again by name so that the
                // accessors do not return null.
                this.InitVars();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn VolumeColumn {
                get {
                    return this.columnVolume;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn MaxDiameterColumn {
                get {
                    return this.columnMaxDiameter;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn WHOMeasurementColumn {
                get {
                    return this.columnWHOMeasurement;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn MinColumn {
                get {
                    return this.columnMin;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn MaxColumn {
                get {
                    return this.columnMax;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn MeanColumn {
                get {
                    return this.columnMean;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn StandardDeviationColumn {
                get {
                    return this.columnStandardDeviation;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.ComponentModel.Browsable(false)]
            public virtual int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Typed access by position from 0 to Count minus 1; the cast relies on
            /// NewRowFromBuilder creating each row as VolumeMeasurementsRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual VolumeMeasurementsRow this[int index] {
                get {
                    return ((VolumeMeasurementsRow)(this.Rows[index]));
                }
            }
            
            /// <summary>
            /// Typed row events, raised by the On* overrides after the base DataTable events.
            /// </summary>
            public virtual event VolumeMeasurementsRowChangeEventHandler VolumeMeasurementsRowChanging;
            
            public virtual event VolumeMeasurementsRowChangeEventHandler VolumeMeasurementsRowChanged;
            
            public virtual event VolumeMeasurementsRowChangeEventHandler VolumeMeasurementsRowDeleting;
            
            public virtual event VolumeMeasurementsRowChangeEventHandler VolumeMeasurementsRowDeleted;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual void AddVolumeMeasurementsRow(VolumeMeasurementsRow row) {
                this.Rows.Add(row);
            }
            
            /// <summary>
            /// Parameter order must match the column order in InitClass, because the values are
            /// assigned by position. For example, AddVolumeMeasurementsRow(10, 3, 2, 0, 50, 20, 4)
            /// gives Volume 10, MaxDiameter 3, WHOMeasurement 2, Min 0, Max 50, Mean 20 and
            /// StandardDeviation 4.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual VolumeMeasurementsRow AddVolumeMeasurementsRow(double Volume, double MaxDiameter, double WHOMeasurement, double Min, double Max, double Mean, double StandardDeviation) {
                VolumeMeasurementsRow rowVolumeMeasurementsRow = ((VolumeMeasurementsRow)(this.NewRow()));
                global::System.Object[] columnValuesArray = new global::System.Object[] {
                        Volume,
                        MaxDiameter,
                        WHOMeasurement,
                        Min,
                        Max,
                        Mean,
                        StandardDeviation};
                rowVolumeMeasurementsRow.ItemArray = columnValuesArray;
                // Appending raises the changing and changed notifications with action Add before
                // the row is returned.
                this.Rows.Add(rowVolumeMeasurementsRow);
                return rowVolumeMeasurementsRow;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public override global::System.Data.DataTable Clone() {
                // InitVars points the clone's fields at the columns of the instance created
                // through CreateInstance, not at this table's columns.
                ReportsDataset.VolumeMeasurementsDataTable volumeMeasurementsDataTable = ((ReportsDataset.VolumeMeasurementsDataTable)(base.Clone()));
                volumeMeasurementsDataTable.InitVars();
                return volumeMeasurementsDataTable;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new VolumeMeasurementsDataTable();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual void InitVars() {
                // Each lookup is by name and yields null if that column is missing, so these names
                // must match the ones given in InitClass exactly.
                columnVolume = base.Columns["Volume"];
                columnMaxDiameter = base.Columns["MaxDiameter"];
                columnWHOMeasurement = base.Columns["WHOMeasurement"];
                columnMin = base.Columns["Min"];
                columnMax = base.Columns["Max"];
                columnMean = base.Columns["Mean"];
                columnStandardDeviation = base.Columns["StandardDeviation"];
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private void InitClass() {
                // All seven columns are double, have no expression, and map to XML elements. The
                // order in which they are added defines the positions used by
                // AddVolumeMeasurementsRow.
                columnVolume = new global::System.Data.DataColumn("Volume", typeof(double), null, System.Data.MappingType.Element);
                base.Columns.Add(columnVolume);
                columnMaxDiameter = new global::System.Data.DataColumn("MaxDiameter", typeof(double), null, System.Data.MappingType.Element);
                base.Columns.Add(columnMaxDiameter);
                columnWHOMeasurement = new global::System.Data.DataColumn("WHOMeasurement", typeof(double), null, System.Data.MappingType.Element);
                base.Columns.Add(columnWHOMeasurement);
                columnMin = new global::System.Data.DataColumn("Min", typeof(double), null, System.Data.MappingType.Element);
                base.Columns.Add(columnMin);
                columnMax = new global::System.Data.DataColumn("Max", typeof(double), null, System.Data.MappingType.Element);
                base.Columns.Add(columnMax);
                columnMean = new global::System.Data.DataColumn("Mean", typeof(double), null, System.Data.MappingType.Element);
                base.Columns.Add(columnMean);
                columnStandardDeviation = new global::System.Data.DataColumn("StandardDeviation", typeof(double), null, System.Data.MappingType.Element);
                base.Columns.Add(columnStandardDeviation);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual VolumeMeasurementsRow NewVolumeMeasurementsRow() {
                return ((VolumeMeasurementsRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new VolumeMeasurementsRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Type GetRowType() {
                return typeof(VolumeMeasurementsRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.VolumeMeasurementsRowChanged != null)) {
                    this.VolumeMeasurementsRowChanged(this, new VolumeMeasurementsRowChangeEvent(((VolumeMeasurementsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.VolumeMeasurementsRowChanging != null)) {
                    this.VolumeMeasurementsRowChanging(this, new VolumeMeasurementsRowChangeEvent(((VolumeMeasurementsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.VolumeMeasurementsRowDeleted != null)) {
                    this.VolumeMeasurementsRowDeleted(this, new VolumeMeasurementsRowChangeEvent(((VolumeMeasurementsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.VolumeMeasurementsRowDeleting != null)) {
                    this.VolumeMeasurementsRowDeleting(this, new VolumeMeasurementsRowChangeEvent(((VolumeMeasurementsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual void RemoveVolumeMeasurementsRow(VolumeMeasurementsRow row) {
                this.Rows.Remove(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new System.Xml.Schema.XmlSchemaSequence();
                ReportsDataset ds = new ReportsDataset();
                xs.Add(ds.GetSchemaSerializable());
                global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = "namespace";
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                // This literal is the only part that sets the measurements table's schema type
                // apart from the other tables' types.
                attribute2.FixedValue = "VolumeMeasurementsDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                return type;
            }
        }
    }
}
