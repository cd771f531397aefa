/*
 * Gives typed string access to the cells of one row in the ReportLabels table of ReportsDataset.
 * The constructor stores the owning table, cast to ReportLabelsDataTable, and each property and
 * helper shown here reads or writes a cell through that table's column objects. Getters cast the
 * stored object to string and turn the InvalidCastException that a DBNull cell causes into a
 * StrongTypingException naming the column, while setters store the given string as is. The IsXNull
 * and SetXNull pairs let callers test a cell for DBNull before reading it, or clear it, so a read
 * of a cell that may be empty should be guarded by its IsXNull check.
 */
namespace lornevia.application.mirror.ui.reportpage {
    using System;
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.Data;
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class ReportsDataset : global::System.Data.DataSet {
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class ReportLabelsRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Takes a DataRowBuilder, so rows are created through the ReportLabels table, for
            /// example with its NewRow method, and then added to it, rather than constructed
            /// directly by application code.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ReportLabelsRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Stores the owning table as ReportLabelsDataTable so each accessor below can
                // reach its column object without a lookup by name. The cast throws
                // InvalidCastException if the builder belongs to a table of another type, and
                // every later accessor depends on this field being set here.
                this.tableReportLabels = ((ReportLabelsDataTable)(this.Table));
            }
            
            /// <summary>
            /// Typed view of the SingleStudyReport cell. Because the property is virtual, an
            /// override changes what callers read, while IsSingleStudyReportNull and
            /// SetSingleStudyReportNull still work on the cell directly.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string SingleStudyReport {
                get {
                    // The indexer returns object. A string cell casts cleanly, but DBNull.Value
                    // does not, and that failure is the case the catch below handles.
                    try {
                        return ((string)(this[this.tableReportLabels.SingleStudyReportColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        // Example: if the row was added with only PatientName set and this column
                        // has no DefaultValue, the cell holds DBNull and the cast above fails. The
                        // caller then gets this exception, with the InvalidCastException kept as
                        // InnerException. Checking IsSingleStudyReportNull first avoids the
                        // exception.
                        throw new StrongTypingException("The value for column \'SingleStudyReport\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                // Writes through the DataRow indexer, so the table's ColumnChanging and
                // ColumnChanged events fire and an Unchanged row becomes Modified. The text is not
                // trimmed or checked here.
                set {
                    this[this.tableReportLabels.SingleStudyReportColumn] = value;
                }
            }
            
            /// <summary>
            /// Follows the SingleStudyReport pattern, bound to PatientNameColumn. Guard reads with
            /// IsPatientNameNull whenever the cell may never have been set.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string PatientName {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.PatientNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        // The message names both the column and the table, so a failure in a
                        // report can be traced to the empty cell without a debugger.
                        // DebuggerNonUserCode makes the debugger step over these accessors by
                        // default.
                        throw new StrongTypingException("The value for column \'PatientName\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.PatientNameColumn] = value;
                }
            }
            
            /// <summary>
            /// Kept as text, so an identifier with leading zeros or letters is returned exactly as
            /// stored.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string PatientID {
                get {
                    try {
                        // A DBNull here ends in the catch below. IsPatientIDNull lets callers
                        // choose a placeholder instead of handling the exception.
                        return ((string)(this[this.tableReportLabels.PatientIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'PatientID\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                // After SetPatientIDNull, assigning a string here refills the cell, and
                // IsPatientIDNull then returns false.
                set {
                    this[this.tableReportLabels.PatientIDColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads and writes GenderColumn. The getter returns the stored text unchanged, with no
            /// mapping to codes or enum values in this class.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Gender {
                get {
                    try {
                        // The cast is the only conversion step, so any string the setter accepted
                        // is what comes back.
                        return ((string)(this[this.tableReportLabels.GenderColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Gender\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.GenderColumn] = value;
                }
            }
            
            /// <summary>
            /// Same typed get and set as the other columns, bound to PhysicianColumn and paired
            /// with IsPhysicianNull and SetPhysicianNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Physician {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.PhysicianColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Physician\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.PhysicianColumn] = value;
                }
            }
            
            /// <summary>
            /// Held as a string, not a DateTime. Whatever text was stored is returned unchanged,
            /// with no parsing or culture conversion, so formatting is up to the code that fills
            /// the row.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string StudyDate {
                get {
                    try {
                        // Example: if the cell holds DBNull because no study date was assigned,
                        // this cast fails and the catch below reports column StudyDate.
                        // IsStudyDateNull returns true in that state.
                        return ((string)(this[this.tableReportLabels.StudyDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'StudyDate\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.StudyDateColumn] = value;
                }
            }
            
            /// <summary>
            /// Also a string rather than a date, so two rows can hold the same day in different
            /// text forms and this property will not reconcile them.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string DateOfBirth {
                get {
                    try {
                        // Use IsDateOfBirthNull before this read when a cell may be empty.
                        // Otherwise an empty cell ends in StrongTypingException.
                        return ((string)(this[this.tableReportLabels.DateOfBirthColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'DateOfBirth\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.DateOfBirthColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to InstitutionColumn. IsInstitutionNull and SetInstitutionNull below
            /// test and clear the same cell.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Institution {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.InstitutionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Institution\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.InstitutionColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to SeriesDescriptionColumn. IsSeriesDescriptionNull at the end of this
            /// class tests the same cell.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string SeriesDescription {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.SeriesDescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'SeriesDescription\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.SeriesDescriptionColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads and writes LayerColumn as plain text, with the same
            /// DBNull-to-StrongTypingException translation on read.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Layer {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.LayerColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Layer\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.LayerColumn] = value;
                }
            }
            
            /// <summary>
            /// Another string cell, here TumorAnalysisColumn. An empty cell surfaces as an
            /// exception on read, not as null or an empty string.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string TumorAnalysis {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.TumorAnalysisColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'TumorAnalysis\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.TumorAnalysisColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to VolumeUnitColumn. The getter returns the stored text and does no
            /// unit conversion.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string VolumeUnit {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.VolumeUnitColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'VolumeUnit\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.VolumeUnitColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to RecistUnitColumn, following the same read and write steps as
            /// VolumeUnit.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string RecistUnit {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.RecistUnitColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'RecistUnit\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.RecistUnitColumn] = value;
                }
            }
            
            /// <summary>
            /// The property name, column name and message text all spell TumorHistrogram, so
            /// renaming one of them means renaming the matching column member and the string in the
            /// message as well.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string TumorHistrogram {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.TumorHistrogramColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'TumorHistrogram\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.TumorHistrogramColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to CrosshairUnitColumn, with no check on the text that is written.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string CrosshairUnit {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.CrosshairUnitColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'CrosshairUnit\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.CrosshairUnitColumn] = value;
                }
            }
            
            /// <summary>
            /// Free text of any length the column allows. The setter passes the string straight to
            /// the row, so a column MaxLength, if one is set, is enforced by the table rather than
            /// here.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Notes {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.NotesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Notes\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.NotesColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to FrequencyHistogramColumn. The cell holds text like every other cell
            /// in this row.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string FrequencyHistogram {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.FrequencyHistogramColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'FrequencyHistogram\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.FrequencyHistogramColumn] = value;
                }
            }
            
            /// <summary>
            /// Although named Frequency, the cell is read as string, so a number stored as text is
            /// returned without conversion.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Frequency {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.FrequencyColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Frequency\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.FrequencyColumn] = value;
                }
            }
            
            /// <summary>
            /// A date kept as text, like StudyDate and DateOfBirth. No parsing happens in this
            /// property.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string ReportDate {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.ReportDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'ReportDate\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.ReportDateColumn] = value;
                }
            }
            
            /// <summary>
            /// Named Value, yet it reads only the cell of ValueColumn and has nothing to do with
            /// the DataRow indexer that the other properties use internally.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Value {
                get {
                    try {
                        // A DBNull in ValueColumn fails this cast and is reported under the column
                        // name 'Value'.
                        return ((string)(this[this.tableReportLabels.ValueColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Value\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.ValueColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to StudyDescriptionColumn, with the same DBNull handling as the other
            /// getters.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string StudyDescription {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.StudyDescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'StudyDescription\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.StudyDescriptionColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to AccessionNumColumn, kept as a string so its exact characters are
            /// preserved.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string AccessionNum {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.AccessionNumColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'AccessionNum\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.AccessionNumColumn] = value;
                }
            }
            
            /// <summary>
            /// Reads and writes the cell of MDColumn with the same DBNull-to-StrongTypingException
            /// translation.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string MD {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.MDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'MD\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.MDColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to DateColumn, which is also text. It is a separate cell from StudyDate
            /// and ReportDate, so setting one leaves the others untouched.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Date {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.DateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Date\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.DateColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to MedicalRecordNumColumn, stored and returned as text.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string MedicalRecordNum {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.MedicalRecordNumColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'MedicalRecordNum\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.MedicalRecordNumColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to Min_UnitColumn. The getter returns the stored text, and no numeric
            /// conversion happens here.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Min_Unit {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.Min_UnitColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Min_Unit\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.Min_UnitColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to Max_UnitColumn, with the same handling as Min_Unit.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Max_Unit {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.Max_UnitColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Max_Unit\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.Max_UnitColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to Mean_UnitColumn, with the same handling as Min_Unit.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Mean_Unit {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.Mean_UnitColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Mean_Unit\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.Mean_UnitColumn] = value;
                }
            }
            
            /// <summary>
            /// Typed access to StandardDeviation_UnitColumn, with the same handling as Min_Unit.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string StandardDeviation_Unit {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.StandardDeviation_UnitColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'StandardDeviation_Unit\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.StandardDeviation_UnitColumn] = value;
                }
            }
            
            /// <summary>
            /// An empty User cell surfaces as StrongTypingException rather than as a null or empty
            /// string, so callers that want a default must catch that exception.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string User {
                get {
                    try {
                        return ((string)(this[this.tableReportLabels.UserColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'User\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.UserColumn] = value;
                }
            }
            
            /// <summary>
            /// IsNull returns true when the cell holds DBNull.Value, which is exactly the state
            /// that makes the SingleStudyReport getter throw. Call this first whenever the cell may
            /// be empty.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsSingleStudyReportNull() {
                return this.IsNull(this.tableReportLabels.SingleStudyReportColumn);
            }
            
            /// <summary>
            /// Convert.DBNull is the same object as DBNull.Value, so after this call
            /// IsSingleStudyReportNull returns true and reading SingleStudyReport throws. Like a
            /// setter, the assignment raises the column-change events and marks an Unchanged row
            /// Modified. If the column's AllowDBNull is false, it throws NoNullAllowedException
            /// instead.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetSingleStudyReportNull() {
                this[this.tableReportLabels.SingleStudyReportColumn] = global::System.Convert.DBNull;
            }
            
            /// <summary>
            /// Returns true for a PatientName cell holding DBNull, including a row that was never
            /// given a name and has no column default.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsPatientNameNull() {
                return this.IsNull(this.tableReportLabels.PatientNameColumn);
            }
            
            /// <summary>
            /// Clears PatientName to DBNull. A later read of PatientName throws until a string is
            /// assigned again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetPatientNameNull() {
                this[this.tableReportLabels.PatientNameColumn] = global::System.Convert.DBNull;
            }
            
            /// <summary>
            /// Example: on a new row where only PatientName was set, this returns true and
            /// PatientID would throw, unless the column defines a DefaultValue.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsPatientIDNull() {
                return this.IsNull(this.tableReportLabels.PatientIDColumn);
            }
            
            /// <summary>
            /// Clears PatientID through the same indexer as its setter, so the same change events
            /// and row-state update apply.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetPatientIDNull() {
                this[this.tableReportLabels.PatientIDColumn] = global::System.Convert.DBNull;
            }
            
            /// <summary>
            /// Guard for the Gender getter. It returns true exactly when that getter would fail on
            /// DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsGenderNull() {
                return this.IsNull(this.tableReportLabels.GenderColumn);
            }
            
            /// <summary>
            /// Stores DBNull in the Gender cell, which differs from storing an empty string:
            /// IsGenderNull returns true only after this call.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetGenderNull() {
                this[this.tableReportLabels.GenderColumn] = global::System.Convert.DBNull;
            }
            
            /// <summary>
            /// Guard for the Physician getter, checking the same column object that the property
            /// uses.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsPhysicianNull() {
                return this.IsNull(this.tableReportLabels.PhysicianColumn);
            }
            
            /// <summary>
            /// Clears the Physician cell to DBNull, subject to the column's AllowDBNull setting.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetPhysicianNull() {
                this[this.tableReportLabels.PhysicianColumn] = global::System.Convert.DBNull;
            }
            
            /// <summary>
            /// Lets callers show a placeholder for a missing study date instead of catching
            /// StrongTypingException from StudyDate.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsStudyDateNull() {
                return this.IsNull(this.tableReportLabels.StudyDateColumn);
            }
            
            /// <summary>
            /// Clears the StudyDate cell, after which IsStudyDateNull returns true.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetStudyDateNull() {
                this[this.tableReportLabels.StudyDateColumn] = global::System.Convert.DBNull;
            }
            
            /// <summary>
            /// Guard for the DateOfBirth getter, returning true when the cell holds DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsDateOfBirthNull() {
                return this.IsNull(this.tableReportLabels.DateOfBirthColumn);
            }
            
            /// <summary>
            /// Clears the DateOfBirth cell to DBNull, with the same row-state and event effects as
            /// its setter.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetDateOfBirthNull() {
                this[this.tableReportLabels.DateOfBirthColumn] = global::System.Convert.DBNull;
            }
            
            /// <summary>
            /// Guard for the Institution getter, returning true when the cell holds DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsInstitutionNull() {
                return this.IsNull(this.tableReportLabels.InstitutionColumn);
            }
            
            /// <summary>
            /// Clears the Institution cell, after which the Institution getter throws until a
            /// string is assigned again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetInstitutionNull() {
                this[this.tableReportLabels.InstitutionColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsSeriesDescriptionNull() {
                // Guard for the SeriesDescription getter. As with the other checks, it reads the
                // cell through the cached table's column object, not by column name.
                return this.IsNull(this.tableReportLabels.SeriesDescriptionColumn);
            }
        }
    }
}
#pragma warning restore 1591
