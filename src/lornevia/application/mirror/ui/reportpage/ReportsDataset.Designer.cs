namespace lornevia.application.mirror.ui.reportpage {
    using System;
    
    
    public partial class ReportsDataset : global::System.Data.DataSet {
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class StudyInfoDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            
            private global::System.Data.DataColumn columnPhysician;
            
            private global::System.Data.DataColumn columnInstitution;
            
            private global::System.Data.DataColumn columnStudyDate;
            
            private global::System.Data.DataColumn columnSeriesDescription;
            
            private global::System.Data.DataColumn columnStudyDescription;
            
            private global::System.Data.DataColumn columnAccessionNum;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public StudyInfoDataTable() {
                this.TableName = "StudyInfo";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected StudyInfoDataTable(global::System.Data.DataTable table) {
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
            protected StudyInfoDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn PhysicianColumn {
                get {
                    return this.columnPhysician;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn InstitutionColumn {
                get {
                    return this.columnInstitution;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn StudyDateColumn {
                get {
                    return this.columnStudyDate;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn SeriesDescriptionColumn {
                get {
                    return this.columnSeriesDescription;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn StudyDescriptionColumn {
                get {
                    return this.columnStudyDescription;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn AccessionNumColumn {
                get {
                    return this.columnAccessionNum;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.ComponentModel.Browsable(false)]
            public virtual int Count {
                get {
                    return this.Rows.Count;
                }
            }

			[global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual StudyInfoRow this[int index] {
                get {
                    return ((StudyInfoRow)(this.Rows[index]));
                }
            }

			public event StudyInfoRowChangeEventHandler StudyInfoRowChanging;
            
            public event StudyInfoRowChangeEventHandler StudyInfoRowChanged;
            
            public event StudyInfoRowChangeEventHandler StudyInfoRowDeleting;
            
            public event StudyInfoRowChangeEventHandler StudyInfoRowDeleted;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual void AddStudyInfoRow(StudyInfoRow row) {
                this.Rows.Add(((global::System.Data.DataRow)(row)));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual StudyInfoRow AddStudyInfoRow(string Physician, string Institution, string StudyDate, string SeriesDescription, string StudyDescription, string AccessionNum) {
                StudyInfoRow rowStudyInfoRow = ((StudyInfoRow)(this.NewRow()));
                rowStudyInfoRow.ItemArray = new object[] {
                        Physician,
                        Institution,
                        StudyDate,
                        SeriesDescription,
                        StudyDescription,
                        AccessionNum};
                this.Rows.Add(rowStudyInfoRow);
                return rowStudyInfoRow;
            }

			[global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public override global::System.Data.DataTable Clone() {
                StudyInfoDataTable cln = ((StudyInfoDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new StudyInfoDataTable();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal void InitVars() {
                this.columnPhysician = base.Columns["Physician"];
                this.columnInstitution = base.Columns["Institution"];
                this.columnStudyDate = base.Columns["StudyDate"];
                this.columnSeriesDescription = base.Columns["SeriesDescription"];
                this.columnStudyDescription = base.Columns["StudyDescription"];
                this.columnAccessionNum = base.Columns["AccessionNum"];
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private void InitClass() {
                this.columnPhysician = new global::System.Data.DataColumn("Physician", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPhysician);
                this.columnInstitution = new global::System.Data.DataColumn("Institution", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnInstitution);
                this.columnStudyDate = new global::System.Data.DataColumn("StudyDate", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStudyDate);
                this.columnSeriesDescription = new global::System.Data.DataColumn("SeriesDescription", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSeriesDescription);
                this.columnStudyDescription = new global::System.Data.DataColumn("StudyDescription", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStudyDescription);
                this.columnAccessionNum = new global::System.Data.DataColumn("AccessionNum", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccessionNum);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual StudyInfoRow NewStudyInfoRow() {
                return ((StudyInfoRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new StudyInfoRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Type GetRowType() {
                return typeof(StudyInfoRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.StudyInfoRowChanged != null)) {
                    this.StudyInfoRowChanged(this, new StudyInfoRowChangeEvent(((StudyInfoRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.StudyInfoRowChanging != null)) {
                    this.StudyInfoRowChanging(this, new StudyInfoRowChangeEvent(((StudyInfoRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.StudyInfoRowDeleted != null)) {
                    this.StudyInfoRowDeleted(this, new StudyInfoRowChangeEvent(((StudyInfoRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.StudyInfoRowDeleting != null)) {
                    this.StudyInfoRowDeleting(this, new StudyInfoRowChangeEvent(((StudyInfoRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual void RemoveStudyInfoRow(StudyInfoRow row) {
                this.Rows.Remove(((global::System.Data.DataRow)(row)));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
                ReportsDataset ds = new ReportsDataset();
                xs.Add(ds.GetSchemaSerializable());
                global::System.Xml.Schema.XmlSchemaAny any = new global::System.Xml.Schema.XmlSchemaAny();
                any.Namespace = "http://www.w3.org/2001/XMLSchema";
                any.MinOccurs = new decimal(0);
                any.MaxOccurs = decimal.MaxValue;
                any.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute.Name = "namespace";
                attribute.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                attribute2.FixedValue = "StudyInfoDataTable";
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
        public partial class ReportInfoDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            
            private global::System.Data.DataColumn columnDoctorsNotes;
            
            private global::System.Data.DataColumn columnHospitalDemographics;
            

		[global::System.Diagnostics.DebuggerNonUserCode()]
            public ReportInfoDataTable() {
                this.TableName = "ReportInfo";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected ReportInfoDataTable(global::System.Data.DataTable table) {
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
            protected ReportInfoDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn DoctorsNotesColumn {
                get {
                    return this.columnDoctorsNotes;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn HospitalDemographicsColumn {
                get {
                    return this.columnHospitalDemographics;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.ComponentModel.Browsable(false)]
            public virtual int Count {
                get {
                    return this.Rows.Count;
                }
            }

			[global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual ReportInfoRow this[int index] {
                get {
                    return ((ReportInfoRow)(this.Rows[index]));
                }
            }

			public event ReportInfoRowChangeEventHandler ReportInfoRowChanging;
            
            public event ReportInfoRowChangeEventHandler ReportInfoRowChanged;
            
            public event ReportInfoRowChangeEventHandler ReportInfoRowDeleting;
            
            public event ReportInfoRowChangeEventHandler ReportInfoRowDeleted;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual void AddReportInfoRow(ReportInfoRow row) {
                this.Rows.Add(((global::System.Data.DataRow)(row)));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual ReportInfoRow AddReportInfoRow(string DoctorsNotes, string HospitalDemographics) {
                ReportInfoRow rowReportInfoRow = ((ReportInfoRow)(this.NewRow()));
                rowReportInfoRow.ItemArray = new object[] {
                        DoctorsNotes,
                        HospitalDemographics};
                this.Rows.Add(rowReportInfoRow);
                return rowReportInfoRow;
            }

			[global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public override global::System.Data.DataTable Clone() {
                ReportInfoDataTable cln = ((ReportInfoDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new ReportInfoDataTable();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal void InitVars() {
                this.columnDoctorsNotes = base.Columns["DoctorsNotes"];
                this.columnHospitalDemographics = base.Columns["HospitalDemographics"];
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private void InitClass() {
                this.columnDoctorsNotes = new global::System.Data.DataColumn("DoctorsNotes", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDoctorsNotes);
                this.columnHospitalDemographics = new global::System.Data.DataColumn("HospitalDemographics", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHospitalDemographics);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual ReportInfoRow NewReportInfoRow() {
                return ((ReportInfoRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ReportInfoRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Type GetRowType() {
                return typeof(ReportInfoRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.ReportInfoRowChanged != null)) {
                    this.ReportInfoRowChanged(this, new ReportInfoRowChangeEvent(((ReportInfoRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.ReportInfoRowChanging != null)) {
                    this.ReportInfoRowChanging(this, new ReportInfoRowChangeEvent(((ReportInfoRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.ReportInfoRowDeleted != null)) {
                    this.ReportInfoRowDeleted(this, new ReportInfoRowChangeEvent(((ReportInfoRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.ReportInfoRowDeleting != null)) {
                    this.ReportInfoRowDeleting(this, new ReportInfoRowChangeEvent(((ReportInfoRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual void RemoveReportInfoRow(ReportInfoRow row) {
                this.Rows.Remove(((global::System.Data.DataRow)(row)));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
                ReportsDataset ds = new ReportsDataset();
                xs.Add(ds.GetSchemaSerializable());
                global::System.Xml.Schema.XmlSchemaAny any = new global::System.Xml.Schema.XmlSchemaAny();
                any.Namespace = "http://www.w3.org/2001/XMLSchema";
                any.MinOccurs = new decimal(0);
                any.MaxOccurs = decimal.MaxValue;
                any.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute.Name = "namespace";
                attribute.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                attribute2.FixedValue = "ReportInfoDataTable";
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
        public partial class ReportLabelsDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            
            private global::System.Data.DataColumn columnSingleStudyReport;
            
            private global::System.Data.DataColumn columnPatientName;
            
            private global::System.Data.DataColumn columnPatientID;
            
            private global::System.Data.DataColumn columnGender;
            
            private global::System.Data.DataColumn columnPhysician;
            
            private global::System.Data.DataColumn columnStudyDate;
            
            private global::System.Data.DataColumn columnDateOfBirth;
            
            private global::System.Data.DataColumn columnInstitution;
            
            private global::System.Data.DataColumn columnSeriesDescription;
            
            private global::System.Data.DataColumn columnLayer;
            
            private global::System.Data.DataColumn columnTumorAnalysis;
            
            private global::System.Data.DataColumn columnVolumeUnit;
            
            private global::System.Data.DataColumn columnRecistUnit;
            
            private global::System.Data.DataColumn columnTumorHistrogram;
            
            private global::System.Data.DataColumn columnCrosshairUnit;
            
            private global::System.Data.DataColumn columnNotes;
            
            private global::System.Data.DataColumn columnFrequencyHistogram;
            
            private global::System.Data.DataColumn columnFrequency;
            
            private global::System.Data.DataColumn columnReportDate;
            
            private global::System.Data.DataColumn columnValue;
            
            private global::System.Data.DataColumn columnStudyDescription;
            
            private global::System.Data.DataColumn columnAccessionNum;
            
            private global::System.Data.DataColumn columnMD;
            
            private global::System.Data.DataColumn columnDate;
            
            private global::System.Data.DataColumn columnMedicalRecordNum;
            
            private global::System.Data.DataColumn columnMin_Unit;
            
            private global::System.Data.DataColumn columnMax_Unit;
            
            private global::System.Data.DataColumn columnMean_Unit;
            
            private global::System.Data.DataColumn columnStandardDeviation_Unit;
            
            private global::System.Data.DataColumn columnUser;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public ReportLabelsDataTable() {
                this.TableName = "ReportLabels";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected ReportLabelsDataTable(global::System.Data.DataTable table) {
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
            protected ReportLabelsDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn SingleStudyReportColumn {
                get {
                    return this.columnSingleStudyReport;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn PatientNameColumn {
                get {
                    return this.columnPatientName;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn PatientIDColumn {
                get {
                    return this.columnPatientID;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn GenderColumn {
                get {
                    return this.columnGender;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn PhysicianColumn {
                get {
                    return this.columnPhysician;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Data.DataColumn StudyDateColumn {
                get {
                    return this.columnStudyDate;
                }
            }
        }
    }
}

#pragma warning restore 1591
