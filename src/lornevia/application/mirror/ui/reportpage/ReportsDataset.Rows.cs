#pragma warning disable 1591

namespace lornevia.application.mirror.ui.reportpage {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class ReportsDataset : global::System.Data.DataSet {
    
        public partial class PatientDemographicsRow : global::System.Data.DataRow {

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
            public virtual bool IsUnitNull() {
                return this.IsNull(this.tablePatientDemographics.UnitColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetUnitNull() {
                this[this.tablePatientDemographics.UnitColumn] = global::System.Convert.DBNull;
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

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class VolumeHistogramRow : global::System.Data.DataRow {
            private VolumeHistogramDataTable tableVolumeHistogram;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public VolumeHistogramRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableVolumeHistogram = ((VolumeHistogramDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual int Value {
                get {
                    try {
                        return ((int)(this[this.tableVolumeHistogram.ValueColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Value\' in table \'VolumeHistogram\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeHistogram.ValueColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual int Frequency {
                get {
                    try {
                        return ((int)(this[this.tableVolumeHistogram.FrequencyColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Frequency\' in table \'VolumeHistogram\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeHistogram.FrequencyColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsValueNull() {
                return this.IsNull(this.tableVolumeHistogram.ValueColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetValueNull() {
                this[this.tableVolumeHistogram.ValueColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsFrequencyNull() {
                return this.IsNull(this.tableVolumeHistogram.FrequencyColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetFrequencyNull() {
                this[this.tableVolumeHistogram.FrequencyColumn] = global::System.Convert.DBNull;
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class VolumeMeasurementsRow : global::System.Data.DataRow {
            
            private VolumeMeasurementsDataTable tableVolumeMeasurements;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public VolumeMeasurementsRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableVolumeMeasurements = ((VolumeMeasurementsDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual double Volume {
                get {
                    try {
                        return ((double)(this[this.tableVolumeMeasurements.VolumeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Volume\' in table \'VolumeMeasurements\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeMeasurements.VolumeColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual double MaxDiameter {
                get {
                    try {
                        return ((double)(this[this.tableVolumeMeasurements.MaxDiameterColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MaxDiameter\' in table \'VolumeMeasurements\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeMeasurements.MaxDiameterColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual double WHOMeasurement {
                get {
                    try {
                        return ((double)(this[this.tableVolumeMeasurements.WHOMeasurementColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'WHOMeasurement\' in table \'VolumeMeasurements\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeMeasurements.WHOMeasurementColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual double Min {
                get {
                    try {
                        return ((double)(this[this.tableVolumeMeasurements.MinColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Min\' in table \'VolumeMeasurements\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeMeasurements.MinColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual double Max {
                get {
                    try {
                        return ((double)(this[this.tableVolumeMeasurements.MaxColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Max\' in table \'VolumeMeasurements\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeMeasurements.MaxColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual double Mean {
                get {
                    try {
                        return ((double)(this[this.tableVolumeMeasurements.MeanColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Mean\' in table \'VolumeMeasurements\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeMeasurements.MeanColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual double StandardDeviation {
                get {
                    try {
                        return ((double)(this[this.tableVolumeMeasurements.StandardDeviationColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'StandardDeviation\' in table \'VolumeMeasurements\' is DBNull." +
                                "", e);
                    }
                }
                set {
                    this[this.tableVolumeMeasurements.StandardDeviationColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsVolumeNull() {
                return this.IsNull(this.tableVolumeMeasurements.VolumeColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetVolumeNull() {
                this[this.tableVolumeMeasurements.VolumeColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsMaxDiameterNull() {
                return this.IsNull(this.tableVolumeMeasurements.MaxDiameterColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetMaxDiameterNull() {
                this[this.tableVolumeMeasurements.MaxDiameterColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsWHOMeasurementNull() {
                return this.IsNull(this.tableVolumeMeasurements.WHOMeasurementColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetWHOMeasurementNull() {
                this[this.tableVolumeMeasurements.WHOMeasurementColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsMinNull() {
                return this.IsNull(this.tableVolumeMeasurements.MinColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetMinNull() {
                this[this.tableVolumeMeasurements.MinColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsMaxNull() {
                return this.IsNull(this.tableVolumeMeasurements.MaxColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetMaxNull() {
                this[this.tableVolumeMeasurements.MaxColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsMeanNull() {
                return this.IsNull(this.tableVolumeMeasurements.MeanColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetMeanNull() {
                this[this.tableVolumeMeasurements.MeanColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsStandardDeviationNull() {
                return this.IsNull(this.tableVolumeMeasurements.StandardDeviationColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetStandardDeviationNull() {
                this[this.tableVolumeMeasurements.StandardDeviationColumn] = global::System.Convert.DBNull;
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class StudyInfoRow : global::System.Data.DataRow {
            
            private StudyInfoDataTable tableStudyInfo;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public StudyInfoRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableStudyInfo = ((StudyInfoDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Physician {
                get {
                    try {
                        return ((string)(this[this.tableStudyInfo.PhysicianColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Physician\' in table \'StudyInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableStudyInfo.PhysicianColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string Institution {
                get {
                    try {
                        return ((string)(this[this.tableStudyInfo.InstitutionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Institution\' in table \'StudyInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableStudyInfo.InstitutionColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string StudyDate {
                get {
                    try {
                        return ((string)(this[this.tableStudyInfo.StudyDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'StudyDate\' in table \'StudyInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableStudyInfo.StudyDateColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string SeriesDescription {
                get {
                    try {
                        return ((string)(this[this.tableStudyInfo.SeriesDescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SeriesDescription\' in table \'StudyInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableStudyInfo.SeriesDescriptionColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string StudyDescription {
                get {
                    try {
                        return ((string)(this[this.tableStudyInfo.StudyDescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'StudyDescription\' in table \'StudyInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableStudyInfo.StudyDescriptionColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual string AccessionNum {
                get {
                    try {
                        return ((string)(this[this.tableStudyInfo.AccessionNumColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AccessionNum\' in table \'StudyInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableStudyInfo.AccessionNumColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsPhysicianNull() {
                return this.IsNull(this.tableStudyInfo.PhysicianColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetPhysicianNull() {
                this[this.tableStudyInfo.PhysicianColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsInstitutionNull() {
                return this.IsNull(this.tableStudyInfo.InstitutionColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetInstitutionNull() {
                this[this.tableStudyInfo.InstitutionColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsStudyDateNull() {
                return this.IsNull(this.tableStudyInfo.StudyDateColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetStudyDateNull() {
                this[this.tableStudyInfo.StudyDateColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsSeriesDescriptionNull() {
                return this.IsNull(this.tableStudyInfo.SeriesDescriptionColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetSeriesDescriptionNull() {
                this[this.tableStudyInfo.SeriesDescriptionColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsStudyDescriptionNull() {
                return this.IsNull(this.tableStudyInfo.StudyDescriptionColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetStudyDescriptionNull() {
                this[this.tableStudyInfo.StudyDescriptionColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual bool IsAccessionNumNull() {
                return this.IsNull(this.tableStudyInfo.AccessionNumColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetAccessionNumNull() {
                this[this.tableStudyInfo.AccessionNumColumn] = global::System.Convert.DBNull;
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class ReportInfoRow : global::System.Data.DataRow {
            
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

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class ReportLabelsRow : global::System.Data.DataRow {
            private ReportLabelsDataTable tableReportLabels;
        }
    }
}

#pragma warning restore 1591
