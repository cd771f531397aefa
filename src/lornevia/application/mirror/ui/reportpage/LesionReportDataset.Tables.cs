/*
 * Declares the typed data set behind the lesion report. The constructor adds seven tables, and
 * each table is a DataTable subclass that creates its string columns in its own constructor and
 * makes rows of a matching row class. The column properties look their column up by name on every
 * call instead of keeping a field. No relations or keys are defined, so rows in different tables
 * connect only through equal values such as SeriesID.
 */
namespace lornevia.application.mirror.ui.reportpage {
    
    
    /// <summary>
    /// The data set of the lesion analysis report (the tables and columns that LesionStudyData
    /// builds): its tables, each making rows of its own row class.
    /// </summary>
    public partial class LesionReportDataset : global::System.Data.DataSet {
        
        /// <summary>
        /// Each table is a new instance. Tables.Add throws an ArgumentException for a table that
        /// already belongs to another DataSet, so tables cannot be shared between two of these
        /// sets.
        /// </summary>
        public LesionReportDataset() {
            // The set's name differs from the class name; WriteXml uses this name as the root
            // element when the set is saved as XML.
            this.DataSetName = "LesionStudyDataset";
            // The order of these adds fixes each table's index in Tables, from PatientDemographics
            // at 0 to ReportLabels at 6, so any code that reaches a table by position depends on
            // this order.
            base.Tables.Add(new PatientDemographicsDataTable());
            base.Tables.Add(new SeriesInfoDataTable());
            base.Tables.Add(new RecistInfoDataTable());
            base.Tables.Add(new CrosshairInfoDataTable());
            base.Tables.Add(new VolumeInfoDataTable());
            base.Tables.Add(new ReportInfoDataTable());
            // ReportLabels is the only table holding captions rather than values.
            base.Tables.Add(new ReportLabelsDataTable());
        }
        
        public partial class PatientDemographicsRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Typed reference to the owning table, set once when the row is built.
            /// </summary>
            private PatientDemographicsDataTable tablePatientDemographics;
            
            public PatientDemographicsRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // The cast works because the owning table's NewRowFromBuilder is what creates
                // these rows; a row of any other table class reaching here would throw
                // InvalidCastException.
                this.tablePatientDemographics = ((PatientDemographicsDataTable)(this.Table));
            }
        }
        
        /// <summary>
        /// Holds the patient, layer and user strings. The six columns are added in the constructor,
        /// and that order fixes their ordinals 0 to 5 for ItemArray.
        /// </summary>
        public class PatientDemographicsDataTable : global::System.Data.DataTable {
            
            public PatientDemographicsDataTable() : 
                    base("PatientDemographics") {
                // These column names are the only link to the name-based getters below, so
                // renaming a column here without also changing its getter makes that getter return
                // null.
                base.Columns.Add("PatientName", typeof(string));
                base.Columns.Add("PatientID", typeof(string));
                base.Columns.Add("Gender", typeof(string));
                base.Columns.Add("BirthDate", typeof(string));
                base.Columns.Add("LayerName", typeof(string));
                base.Columns.Add("User", typeof(string));
            }
            
            /// <summary>
            /// Searches Columns by name on each call. DataColumnCollection returns null, not an
            /// exception, when no column has that name.
            /// </summary>
            public virtual global::System.Data.DataColumn PatientNameColumn {
                get {
                    return base.Columns["PatientName"];
                }
            }
            
            public virtual global::System.Data.DataColumn PatientIDColumn {
                get {
                    return base.Columns["PatientID"];
                }
            }
            
            public virtual global::System.Data.DataColumn GenderColumn {
                get {
                    return base.Columns["Gender"];
                }
            }
            
            public virtual global::System.Data.DataColumn BirthDateColumn {
                get {
                    return base.Columns["BirthDate"];
                }
            }
            
            public virtual global::System.Data.DataColumn LayerNameColumn {
                get {
                    return base.Columns["LayerName"];
                }
            }
            
            public virtual global::System.Data.DataColumn UserColumn {
                get {
                    return base.Columns["User"];
                }
            }
            
            /// <summary>
            /// DataTable.NewRow calls this, so every row of this table is a PatientDemographicsRow;
            /// the row's constructor relies on that when it casts its table.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new PatientDemographicsRow(builder);
            }
            
            /// <summary>
            /// DataTable builds typed row arrays, such as the one Select returns, with this element
            /// type, so their elements can be cast to the row class.
            /// </summary>
            protected override global::System.Type GetRowType() {
                return typeof(PatientDemographicsRow);
            }
        }
        
        /// <summary>
        /// Holds series and study strings. SeriesID is the only column it shares with the three
        /// lesion tables, and matching on that value is the only way to pair their rows.
        /// </summary>
        public class SeriesInfoDataTable : global::System.Data.DataTable {
            
            public SeriesInfoDataTable() : 
                    base("SeriesInfo") {
                // All six columns are strings, StudyDate included, so dates are kept as the text
                // they are given and sort and compare as text.
                base.Columns.Add("SeriesID", typeof(string));
                base.Columns.Add("SeriesDescription", typeof(string));
                base.Columns.Add("StudyDescription", typeof(string));
                base.Columns.Add("StudyDate", typeof(string));
                base.Columns.Add("Institution", typeof(string));
                base.Columns.Add("Physician", typeof(string));
            }
            
            public virtual global::System.Data.DataColumn SeriesIDColumn {
                get {
                    return base.Columns["SeriesID"];
                }
            }
            
            public virtual global::System.Data.DataColumn SeriesDescriptionColumn {
                get {
                    return base.Columns["SeriesDescription"];
                }
            }
            
            public virtual global::System.Data.DataColumn StudyDescriptionColumn {
                get {
                    return base.Columns["StudyDescription"];
                }
            }
            
            public virtual global::System.Data.DataColumn StudyDateColumn {
                get {
                    return base.Columns["StudyDate"];
                }
            }
            
            public virtual global::System.Data.DataColumn InstitutionColumn {
                get {
                    return base.Columns["Institution"];
                }
            }
            
            public virtual global::System.Data.DataColumn PhysicianColumn {
                get {
                    return base.Columns["Physician"];
                }
            }
            
            /// <summary>
            /// Rows of this table are SeriesInfoRow instances. Every table here uses the same pair
            /// of factory and type overrides.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new SeriesInfoRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(SeriesInfoRow);
            }
        }
        
        /// <summary>
        /// Holds one row per lesion value. DicomStudyDate and SeriesID tie a row to a study and a
        /// series by value only.
        /// </summary>
        public class RecistInfoDataTable : global::System.Data.DataTable {
            
            public RecistInfoDataTable() : 
                    base("RecistInfo") {
                // Index is the one ushort column in the set, so a value stored in it must fit an
                // unsigned 16-bit number, 0 to 65535.
                base.Columns.Add("Index", typeof(ushort));
                base.Columns.Add("DicomStudyDate", typeof(string));
                base.Columns.Add("SeriesID", typeof(string));
                base.Columns.Add("LesionName", typeof(string));
                base.Columns.Add("LesionValue", typeof(string));
            }
            
            /// <summary>
            /// Because of the ushort type, sorting on Index is numeric here (2 before 10), while in
            /// the crosshair and volume tables the same column is text and "10" sorts before "2".
            /// </summary>
            public virtual global::System.Data.DataColumn IndexColumn {
                get {
                    return base.Columns["Index"];
                }
            }
            
            public virtual global::System.Data.DataColumn DicomStudyDateColumn {
                get {
                    return base.Columns["DicomStudyDate"];
                }
            }
            
            public virtual global::System.Data.DataColumn SeriesIDColumn {
                get {
                    return base.Columns["SeriesID"];
                }
            }
            
            public virtual global::System.Data.DataColumn LesionNameColumn {
                get {
                    return base.Columns["LesionName"];
                }
            }
            
            public virtual global::System.Data.DataColumn LesionValueColumn {
                get {
                    return base.Columns["LesionValue"];
                }
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new RecistInfoRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(RecistInfoRow);
            }
        }
        
        /// <summary>
        /// Has the same five column names as RecistInfo, but here all of them are strings, Index
        /// included.
        /// </summary>
        public class CrosshairInfoDataTable : global::System.Data.DataTable {
            
            public CrosshairInfoDataTable() : 
                    base("CrosshairInfo") {
                // With Index as text, a row can carry any label in it, including a number written
                // as text.
                base.Columns.Add("Index", typeof(string));
                base.Columns.Add("DicomStudyDate", typeof(string));
                base.Columns.Add("SeriesID", typeof(string));
                base.Columns.Add("LesionName", typeof(string));
                base.Columns.Add("LesionValue", typeof(string));
            }
            
            public virtual global::System.Data.DataColumn IndexColumn {
                get {
                    return base.Columns["Index"];
                }
            }
            
            public virtual global::System.Data.DataColumn DicomStudyDateColumn {
                get {
                    return base.Columns["DicomStudyDate"];
                }
            }
            
            public virtual global::System.Data.DataColumn SeriesIDColumn {
                get {
                    return base.Columns["SeriesID"];
                }
            }
            
            public virtual global::System.Data.DataColumn LesionNameColumn {
                get {
                    return base.Columns["LesionName"];
                }
            }
            
            public virtual global::System.Data.DataColumn LesionValueColumn {
                get {
                    return base.Columns["LesionValue"];
                }
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new CrosshairInfoRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(CrosshairInfoRow);
            }
        }
        
        /// <summary>
        /// Volume lesions use the same five-column layout as the crosshair table; only the table
        /// name and the row class differ.
        /// </summary>
        public class VolumeInfoDataTable : global::System.Data.DataTable {
            
            public VolumeInfoDataTable() : 
                    base("VolumeInfo") {
                base.Columns.Add("Index", typeof(string));
                base.Columns.Add("DicomStudyDate", typeof(string));
                base.Columns.Add("SeriesID", typeof(string));
                base.Columns.Add("LesionName", typeof(string));
                base.Columns.Add("LesionValue", typeof(string));
            }
            
            public virtual global::System.Data.DataColumn IndexColumn {
                get {
                    return base.Columns["Index"];
                }
            }
            
            public virtual global::System.Data.DataColumn DicomStudyDateColumn {
                get {
                    return base.Columns["DicomStudyDate"];
                }
            }
            
            public virtual global::System.Data.DataColumn SeriesIDColumn {
                get {
                    return base.Columns["SeriesID"];
                }
            }
            
            public virtual global::System.Data.DataColumn LesionNameColumn {
                get {
                    return base.Columns["LesionName"];
                }
            }
            
            public virtual global::System.Data.DataColumn LesionValueColumn {
                get {
                    return base.Columns["LesionValue"];
                }
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new VolumeInfoRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(VolumeInfoRow);
            }
        }
        
        /// <summary>
        /// Holds two free-text columns, the notes and the hospital demographics block; nothing here
        /// limits the table to one row.
        /// </summary>
        public class ReportInfoDataTable : global::System.Data.DataTable {
            
            public ReportInfoDataTable() : 
                    base("ReportInfo") {
                base.Columns.Add("DoctorsNotes", typeof(string));
                base.Columns.Add("HospitalDemographics", typeof(string));
            }
            
            public virtual global::System.Data.DataColumn DoctorsNotesColumn {
                get {
                    return base.Columns["DoctorsNotes"];
                }
            }
            
            public virtual global::System.Data.DataColumn HospitalDemographicsColumn {
                get {
                    return base.Columns["HospitalDemographics"];
                }
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ReportInfoRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(ReportInfoRow);
            }
        }
        
        /// <summary>
        /// Holds caption strings, one column per caption. Some names differ from the value columns,
        /// for example DateOfBirth against BirthDate and Layer against LayerName, so a caption
        /// cannot be found by reusing a value column's name.
        /// </summary>
        public class ReportLabelsDataTable : global::System.Data.DataTable {
            
            public ReportLabelsDataTable() : 
                    base("ReportLabels") {
                // The fifteen columns take ordinals in this order, LesionAnalysisReport at 0
                // through ReportDate at 14, and ItemArray follows that order.
                base.Columns.Add("LesionAnalysisReport", typeof(string));
                base.Columns.Add("PatientName", typeof(string));
                base.Columns.Add("PatientID", typeof(string));
                base.Columns.Add("Gender", typeof(string));
                base.Columns.Add("DateOfBirth", typeof(string));
                base.Columns.Add("Layer", typeof(string));
                base.Columns.Add("User", typeof(string));
                base.Columns.Add("Recist", typeof(string));
                base.Columns.Add("SeriesVsLesionValues", typeof(string));
                base.Columns.Add("Crosshair", typeof(string));
                base.Columns.Add("Volume", typeof(string));
                base.Columns.Add("Notes", typeof(string));
                // MD, Date and ReportDate are three separate captions, and each getter reads only
                // its own column.
                base.Columns.Add("MD", typeof(string));
                base.Columns.Add("Date", typeof(string));
                base.Columns.Add("ReportDate", typeof(string));
            }
            
            /// <summary>
            /// Like the other getters, this returns null if the column is renamed or removed.
            /// </summary>
            public virtual global::System.Data.DataColumn LesionAnalysisReportColumn {
                get {
                    return base.Columns["LesionAnalysisReport"];
                }
            }
            
            public virtual global::System.Data.DataColumn PatientNameColumn {
                get {
                    return base.Columns["PatientName"];
                }
            }
            
            public virtual global::System.Data.DataColumn PatientIDColumn {
                get {
                    return base.Columns["PatientID"];
                }
            }
            
            public virtual global::System.Data.DataColumn GenderColumn {
                get {
                    return base.Columns["Gender"];
                }
            }
            
            public virtual global::System.Data.DataColumn DateOfBirthColumn {
                get {
                    return base.Columns["DateOfBirth"];
                }
            }
            
            public virtual global::System.Data.DataColumn LayerColumn {
                get {
                    return base.Columns["Layer"];
                }
            }
            
            public virtual global::System.Data.DataColumn UserColumn {
                get {
                    return base.Columns["User"];
                }
            }
            
            public virtual global::System.Data.DataColumn RecistColumn {
                get {
                    return base.Columns["Recist"];
                }
            }
            
            public virtual global::System.Data.DataColumn SeriesVsLesionValuesColumn {
                get {
                    return base.Columns["SeriesVsLesionValues"];
                }
            }
            
            public virtual global::System.Data.DataColumn CrosshairColumn {
                get {
                    return base.Columns["Crosshair"];
                }
            }
            
            public virtual global::System.Data.DataColumn VolumeColumn {
                get {
                    return base.Columns["Volume"];
                }
            }
            
            public virtual global::System.Data.DataColumn NotesColumn {
                get {
                    return base.Columns["Notes"];
                }
            }
            
            public virtual global::System.Data.DataColumn MDColumn {
                get {
                    return base.Columns["MD"];
                }
            }
            
            public virtual global::System.Data.DataColumn DateColumn {
                get {
                    return base.Columns["Date"];
                }
            }
            
            public virtual global::System.Data.DataColumn ReportDateColumn {
                get {
                    return base.Columns["ReportDate"];
                }
            }
            
            /// <summary>
            /// NewRow yields ReportLabelsRow instances through this override.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ReportLabelsRow(builder);
            }
            
            /// <summary>
            /// Matches the factory above so that typed row arrays and created rows agree on the
            /// class.
            /// </summary>
            protected override global::System.Type GetRowType() {
                return typeof(ReportLabelsRow);
            }
        }
    }
}
