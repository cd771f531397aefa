namespace lornevia.application.mirror.ui.reportpage {
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class LesionReportDataset : global::System.Data.DataSet {
        
        public partial class PatientDemographicsRow : global::System.Data.DataRow {
            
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
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetLayerNameNull() {
                this[this.tablePatientDemographics.LayerNameColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsPatientIDNull() {
                return this.IsNull(this.tablePatientDemographics.PatientIDColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetPatientIDNull() {
                this[this.tablePatientDemographics.PatientIDColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsUserNull() {
                return this.IsNull(this.tablePatientDemographics.UserColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetUserNull() {
                this[this.tablePatientDemographics.UserColumn] = global::System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class SeriesInfoRow : global::System.Data.DataRow {
            private SeriesInfoDataTable tableSeriesInfo;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SeriesInfoRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableSeriesInfo = ((SeriesInfoDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Physician {
                get {
                    try {
                        return ((string)(this[this.tableSeriesInfo.PhysicianColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Physician\' in table \'SeriesInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableSeriesInfo.PhysicianColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Institution {
                get {
                    try {
                        return ((string)(this[this.tableSeriesInfo.InstitutionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Institution\' in table \'SeriesInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableSeriesInfo.InstitutionColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string StudyDate {
                get {
                    try {
                        return ((string)(this[this.tableSeriesInfo.StudyDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'StudyDate\' in table \'SeriesInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableSeriesInfo.StudyDateColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string SeriesDescription {
                get {
                    try {
                        return ((string)(this[this.tableSeriesInfo.SeriesDescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SeriesDescription\' in table \'SeriesInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableSeriesInfo.SeriesDescriptionColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string StudyDescription {
                get {
                    try {
                        return ((string)(this[this.tableSeriesInfo.StudyDescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'StudyDescription\' in table \'SeriesInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableSeriesInfo.StudyDescriptionColumn] = value;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string SeriesID {
                get {
                    return ((string)(this[this.tableSeriesInfo.SeriesIDColumn]));
                }
                set {
                    this[this.tableSeriesInfo.SeriesIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsPhysicianNull() {
                return this.IsNull(this.tableSeriesInfo.PhysicianColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetPhysicianNull() {
                this[this.tableSeriesInfo.PhysicianColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsInstitutionNull() {
                return this.IsNull(this.tableSeriesInfo.InstitutionColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetInstitutionNull() {
                this[this.tableSeriesInfo.InstitutionColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsStudyDateNull() {
                return this.IsNull(this.tableSeriesInfo.StudyDateColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetStudyDateNull() {
                this[this.tableSeriesInfo.StudyDateColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsSeriesDescriptionNull() {
                return this.IsNull(this.tableSeriesInfo.SeriesDescriptionColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetSeriesDescriptionNull() {
                this[this.tableSeriesInfo.SeriesDescriptionColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsStudyDescriptionNull() {
                return this.IsNull(this.tableSeriesInfo.StudyDescriptionColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetStudyDescriptionNull() {
                this[this.tableSeriesInfo.StudyDescriptionColumn] = global::System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class RecistInfoRow : global::System.Data.DataRow {
            private RecistInfoDataTable tableRecistInfo;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public RecistInfoRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableRecistInfo = ((RecistInfoDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string LesionName {
                get {
                    try {
                        return ((string)(this[this.tableRecistInfo.LesionNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LesionName\' in table \'RecistInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableRecistInfo.LesionNameColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string SeriesID {
                get {
                    try {
                        return ((string)(this[this.tableRecistInfo.SeriesIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SeriesID\' in table \'RecistInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableRecistInfo.SeriesIDColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string LesionValue {
                get {
                    try {
                        return ((string)(this[this.tableRecistInfo.LesionValueColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LesionValue\' in table \'RecistInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableRecistInfo.LesionValueColumn] = value;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual ushort Index {
                get {
                    try {
                        return ((ushort)(this[this.tableRecistInfo.IndexColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Index\' in table \'RecistInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableRecistInfo.IndexColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string DicomStudyDate {
                get {
                    try {
                        return ((string)(this[this.tableRecistInfo.DicomStudyDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DicomStudyDate\' in table \'RecistInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableRecistInfo.DicomStudyDateColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsLesionNameNull() {
                return this.IsNull(this.tableRecistInfo.LesionNameColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetLesionNameNull() {
                this[this.tableRecistInfo.LesionNameColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsSeriesIDNull() {
                return this.IsNull(this.tableRecistInfo.SeriesIDColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetSeriesIDNull() {
                this[this.tableRecistInfo.SeriesIDColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsLesionValueNull() {
                return this.IsNull(this.tableRecistInfo.LesionValueColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetLesionValueNull() {
                this[this.tableRecistInfo.LesionValueColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsIndexNull() {
                return this.IsNull(this.tableRecistInfo.IndexColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetIndexNull() {
                this[this.tableRecistInfo.IndexColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsDicomStudyDateNull() {
                return this.IsNull(this.tableRecistInfo.DicomStudyDateColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetDicomStudyDateNull() {
                this[this.tableRecistInfo.DicomStudyDateColumn] = global::System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class ReportInfoRow : global::System.Data.DataRow {
            private ReportInfoDataTable tableReportInfo;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ReportInfoRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableReportInfo = ((ReportInfoDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string DoctorsNotes {
                get {
                    try {
                        return ((string)(this[this.tableReportInfo.DoctorsNotesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DoctorsNotes\' in table \'ReportInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportInfo.DoctorsNotesColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string HospitalDemographics {
                get {
                    try {
                        return ((string)(this[this.tableReportInfo.HospitalDemographicsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HospitalDemographics\' in table \'ReportInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportInfo.HospitalDemographicsColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsDoctorsNotesNull() {
                return this.IsNull(this.tableReportInfo.DoctorsNotesColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetDoctorsNotesNull() {
                this[this.tableReportInfo.DoctorsNotesColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsHospitalDemographicsNull() {
                return this.IsNull(this.tableReportInfo.HospitalDemographicsColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetHospitalDemographicsNull() {
                this[this.tableReportInfo.HospitalDemographicsColumn] = global::System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class CrosshairInfoRow : global::System.Data.DataRow {
            private CrosshairInfoDataTable tableCrosshairInfo;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CrosshairInfoRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableCrosshairInfo = ((CrosshairInfoDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string LesionName {
                get {
                    try {
                        return ((string)(this[this.tableCrosshairInfo.LesionNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LesionName\' in table \'CrosshairInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCrosshairInfo.LesionNameColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string SeriesID {
                get {
                    try {
                        return ((string)(this[this.tableCrosshairInfo.SeriesIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SeriesID\' in table \'CrosshairInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCrosshairInfo.SeriesIDColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string LesionValue {
                get {
                    try {
                        return ((string)(this[this.tableCrosshairInfo.LesionValueColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LesionValue\' in table \'CrosshairInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCrosshairInfo.LesionValueColumn] = value;
                }
            }
        }
    }
}

#pragma warning restore 1591
