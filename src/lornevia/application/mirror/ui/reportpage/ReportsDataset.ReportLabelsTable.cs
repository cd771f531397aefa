namespace lornevia.application.mirror.ui.reportpage {
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class ReportsDataset : global::System.Data.DataSet {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class ReportLabelsDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn DateOfBirthColumn {
                get {
                    return this.columnDateOfBirth;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn InstitutionColumn {
                get {
                    return this.columnInstitution;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn SeriesDescriptionColumn {
                get {
                    return this.columnSeriesDescription;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn LayerColumn {
                get {
                    return this.columnLayer;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn TumorAnalysisColumn {
                get {
                    return this.columnTumorAnalysis;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn VolumeUnitColumn {
                get {
                    return this.columnVolumeUnit;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn RecistUnitColumn {
                get {
                    return this.columnRecistUnit;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn TumorHistrogramColumn {
                get {
                    return this.columnTumorHistrogram;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn CrosshairUnitColumn {
                get {
                    return this.columnCrosshairUnit;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn NotesColumn {
                get {
                    return this.columnNotes;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn FrequencyHistogramColumn {
                get {
                    return this.columnFrequencyHistogram;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn FrequencyColumn {
                get {
                    return this.columnFrequency;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn ReportDateColumn {
                get {
                    return this.columnReportDate;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn ValueColumn {
                get {
                    return this.columnValue;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn StudyDescriptionColumn {
                get {
                    return this.columnStudyDescription;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn AccessionNumColumn {
                get {
                    return this.columnAccessionNum;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn MDColumn {
                get {
                    return this.columnMD;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn DateColumn {
                get {
                    return this.columnDate;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn MedicalRecordNumColumn {
                get {
                    return this.columnMedicalRecordNum;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn Min_UnitColumn {
                get {
                    return this.columnMin_Unit;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn Max_UnitColumn {
                get {
                    return this.columnMax_Unit;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn Mean_UnitColumn {
                get {
                    return this.columnMean_Unit;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn StandardDeviation_UnitColumn {
                get {
                    return this.columnStandardDeviation_Unit;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Data.DataColumn UserColumn {
                get {
                    return this.columnUser;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.ComponentModel.Browsable(false)]
            public virtual int Count {
                get {
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual ReportLabelsRow this[int index] {
                get {
                    return ((ReportLabelsRow)(this.Rows[index]));
                }
            }

            public virtual event ReportLabelsRowChangeEventHandler ReportLabelsRowChanging;

            public virtual event ReportLabelsRowChangeEventHandler ReportLabelsRowChanged;

            public virtual event ReportLabelsRowChangeEventHandler ReportLabelsRowDeleting;

            public virtual event ReportLabelsRowChangeEventHandler ReportLabelsRowDeleted;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void AddReportLabelsRow(ReportLabelsRow row) {
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual ReportLabelsRow AddReportLabelsRow(
                        string SingleStudyReport, 
                        string PatientName, 
                        string PatientID, 
                        string Gender, 
                        string Physician, 
                        string StudyDate, 
                        string DateOfBirth, 
                        string Institution, 
                        string SeriesDescription, 
                        string Layer, 
                        string TumorAnalysis, 
                        string VolumeUnit, 
                        string RecistUnit, 
                        string TumorHistrogram, 
                        string CrosshairUnit, 
                        string Notes, 
                        string FrequencyHistogram, 
                        string Frequency, 
                        string ReportDate, 
                        string Value, 
                        string StudyDescription, 
                        string AccessionNum, 
                        string MD, 
                        string Date, 
                        string MedicalRecordNum, 
                        string Min_Unit, 
                        string Max_Unit, 
                        string Mean_Unit, 
                        string StandardDeviation_Unit, 
                        string User) {
                ReportLabelsRow rowReportLabelsRow = ((ReportLabelsRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        SingleStudyReport,
                        PatientName,
                        PatientID,
                        Gender,
                        Physician,
                        StudyDate,
                        DateOfBirth,
                        Institution,
                        SeriesDescription,
                        Layer,
                        TumorAnalysis,
                        VolumeUnit,
                        RecistUnit,
                        TumorHistrogram,
                        CrosshairUnit,
                        Notes,
                        FrequencyHistogram,
                        Frequency,
                        ReportDate,
                        Value,
                        StudyDescription,
                        AccessionNum,
                        MD,
                        Date,
                        MedicalRecordNum,
                        Min_Unit,
                        Max_Unit,
                        Mean_Unit,
                        StandardDeviation_Unit,
                        User};
                rowReportLabelsRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowReportLabelsRow);
                return rowReportLabelsRow;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                ReportLabelsDataTable cln = ((ReportLabelsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new ReportLabelsDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void InitVars() {
                this.columnSingleStudyReport = base.Columns["SingleStudyReport"];
                this.columnPatientName = base.Columns["PatientName"];
                this.columnPatientID = base.Columns["PatientID"];
                this.columnGender = base.Columns["Gender"];
                this.columnPhysician = base.Columns["Physician"];
                this.columnStudyDate = base.Columns["StudyDate"];
                this.columnDateOfBirth = base.Columns["DateOfBirth"];
                this.columnInstitution = base.Columns["Institution"];
                this.columnSeriesDescription = base.Columns["SeriesDescription"];
                this.columnLayer = base.Columns["Layer"];
                this.columnTumorAnalysis = base.Columns["TumorAnalysis"];
                this.columnVolumeUnit = base.Columns["VolumeUnit"];
                this.columnRecistUnit = base.Columns["RecistUnit"];
                this.columnTumorHistrogram = base.Columns["TumorHistrogram"];
                this.columnCrosshairUnit = base.Columns["CrosshairUnit"];
                this.columnNotes = base.Columns["Notes"];
                this.columnFrequencyHistogram = base.Columns["FrequencyHistogram"];
                this.columnFrequency = base.Columns["Frequency"];
                this.columnReportDate = base.Columns["ReportDate"];
                this.columnValue = base.Columns["Value"];
                this.columnStudyDescription = base.Columns["StudyDescription"];
                this.columnAccessionNum = base.Columns["AccessionNum"];
                this.columnMD = base.Columns["MD"];
                this.columnDate = base.Columns["Date"];
                this.columnMedicalRecordNum = base.Columns["MedicalRecordNum"];
                this.columnMin_Unit = base.Columns["Min_Unit"];
                this.columnMax_Unit = base.Columns["Max_Unit"];
                this.columnMean_Unit = base.Columns["Mean_Unit"];
                this.columnStandardDeviation_Unit = base.Columns["StandardDeviation_Unit"];
                this.columnUser = base.Columns["User"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnSingleStudyReport = new global::System.Data.DataColumn("SingleStudyReport", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSingleStudyReport);
                this.columnPatientName = new global::System.Data.DataColumn("PatientName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPatientName);
                this.columnPatientID = new global::System.Data.DataColumn("PatientID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPatientID);
                this.columnGender = new global::System.Data.DataColumn("Gender", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGender);
                this.columnPhysician = new global::System.Data.DataColumn("Physician", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPhysician);
                this.columnStudyDate = new global::System.Data.DataColumn("StudyDate", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStudyDate);
                this.columnDateOfBirth = new global::System.Data.DataColumn("DateOfBirth", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDateOfBirth);
                this.columnInstitution = new global::System.Data.DataColumn("Institution", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnInstitution);
                this.columnSeriesDescription = new global::System.Data.DataColumn("SeriesDescription", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSeriesDescription);
                this.columnLayer = new global::System.Data.DataColumn("Layer", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLayer);
                this.columnTumorAnalysis = new global::System.Data.DataColumn("TumorAnalysis", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTumorAnalysis);
                this.columnVolumeUnit = new global::System.Data.DataColumn("VolumeUnit", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnVolumeUnit);
                this.columnRecistUnit = new global::System.Data.DataColumn("RecistUnit", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRecistUnit);
                this.columnTumorHistrogram = new global::System.Data.DataColumn("TumorHistrogram", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTumorHistrogram);
                this.columnCrosshairUnit = new global::System.Data.DataColumn("CrosshairUnit", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCrosshairUnit);
                this.columnNotes = new global::System.Data.DataColumn("Notes", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNotes);
                this.columnFrequencyHistogram = new global::System.Data.DataColumn("FrequencyHistogram", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFrequencyHistogram);
                this.columnFrequency = new global::System.Data.DataColumn("Frequency", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFrequency);
                this.columnReportDate = new global::System.Data.DataColumn("ReportDate", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnReportDate);
                this.columnValue = new global::System.Data.DataColumn("Value", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnValue);
                this.columnStudyDescription = new global::System.Data.DataColumn("StudyDescription", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStudyDescription);
                this.columnAccessionNum = new global::System.Data.DataColumn("AccessionNum", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccessionNum);
                this.columnMD = new global::System.Data.DataColumn("MD", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMD);
                this.columnDate = new global::System.Data.DataColumn("Date", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDate);
                this.columnMedicalRecordNum = new global::System.Data.DataColumn("MedicalRecordNum", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMedicalRecordNum);
                this.columnMin_Unit = new global::System.Data.DataColumn("Min_Unit", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMin_Unit);
                this.columnMax_Unit = new global::System.Data.DataColumn("Max_Unit", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMax_Unit);
                this.columnMean_Unit = new global::System.Data.DataColumn("Mean_Unit", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMean_Unit);
                this.columnStandardDeviation_Unit = new global::System.Data.DataColumn("StandardDeviation_Unit", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStandardDeviation_Unit);
                this.columnUser = new global::System.Data.DataColumn("User", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUser);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual ReportLabelsRow NewReportLabelsRow() {
                return ((ReportLabelsRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ReportLabelsRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(ReportLabelsRow);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.ReportLabelsRowChanged != null)) {
                    this.ReportLabelsRowChanged(this, new ReportLabelsRowChangeEvent(((ReportLabelsRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.ReportLabelsRowChanging != null)) {
                    this.ReportLabelsRowChanging(this, new ReportLabelsRowChangeEvent(((ReportLabelsRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.ReportLabelsRowDeleted != null)) {
                    this.ReportLabelsRowDeleted(this, new ReportLabelsRowChangeEvent(((ReportLabelsRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.ReportLabelsRowDeleting != null)) {
                    this.ReportLabelsRowDeleting(this, new ReportLabelsRowChangeEvent(((ReportLabelsRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void RemoveReportLabelsRow(ReportLabelsRow row) {
                this.Rows.Remove(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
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
                attribute2.FixedValue = "ReportLabelsDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                return type;
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCode(("System.Data.Design.TypedDataSetGenerator"), ("2.0.0.0"))]
        public partial class PatientDemographicsRow : global::System.Data.DataRow {
            private PatientDemographicsDataTable tablePatientDemographics;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public PatientDemographicsRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tablePatientDemographics = ((PatientDemographicsDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string PatientName {
                get {
                    try {
                        return ((string)(this[this.tablePatientDemographics.PatientNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PatientName\' in table \'PatientDemographics\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePatientDemographics.PatientNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Gender {
                get {
                    try {
                        return ((string)(this[this.tablePatientDemographics.GenderColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Gender\' in table \'PatientDemographics\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePatientDemographics.GenderColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string BirthDate {
                get {
                    try {
                        return ((string)(this[this.tablePatientDemographics.BirthDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'BirthDate\' in table \'PatientDemographics\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePatientDemographics.BirthDateColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string LayerName {
                get {
                    try {
                        return ((string)(this[this.tablePatientDemographics.LayerNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LayerName\' in table \'PatientDemographics\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePatientDemographics.LayerNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string PatientID {
                get {
                    try {
                        return ((string)(this[this.tablePatientDemographics.PatientIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PatientID\' in table \'PatientDemographics\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePatientDemographics.PatientIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Unit {
                get {
                    try {
                        return ((string)(this[this.tablePatientDemographics.UnitColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Unit\' in table \'PatientDemographics\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePatientDemographics.UnitColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string User {
                get {
                    try {
                        return ((string)(this[this.tablePatientDemographics.UserColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'User\' in table \'PatientDemographics\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePatientDemographics.UserColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsPatientNameNull() {
                return this.IsNull(this.tablePatientDemographics.PatientNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetPatientNameNull() {
                this[this.tablePatientDemographics.PatientNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsGenderNull() {
                return this.IsNull(this.tablePatientDemographics.GenderColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetGenderNull() {
                this[this.tablePatientDemographics.GenderColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsBirthDateNull() {
                return this.IsNull(this.tablePatientDemographics.BirthDateColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetBirthDateNull() {
                this[this.tablePatientDemographics.BirthDateColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsLayerNameNull() {
                return this.IsNull(this.tablePatientDemographics.LayerNameColumn);
            }
        }
    }
}

#pragma warning restore 1591
