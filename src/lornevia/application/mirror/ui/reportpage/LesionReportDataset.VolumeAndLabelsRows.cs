#pragma warning disable 1591

namespace lornevia.application.mirror.ui.reportpage {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class LesionReportDataset : global::System.Data.DataSet {
        
        public partial class CrosshairInfoRow : global::System.Data.DataRow {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String Index {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableCrosshairInfo.IndexColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Index\' in table \'CrosshairInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCrosshairInfo.IndexColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String DicomStudyDate {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableCrosshairInfo.DicomStudyDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DicomStudyDate\' in table \'CrosshairInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCrosshairInfo.DicomStudyDateColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsLesionNameNull() {
                return this.IsNull(this.tableCrosshairInfo.LesionNameColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetLesionNameNull() {
                this[this.tableCrosshairInfo.LesionNameColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsSeriesIDNull() {
                return this.IsNull(this.tableCrosshairInfo.SeriesIDColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetSeriesIDNull() {
                this[this.tableCrosshairInfo.SeriesIDColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsLesionValueNull() {
                return this.IsNull(this.tableCrosshairInfo.LesionValueColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetLesionValueNull() {
                this[this.tableCrosshairInfo.LesionValueColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsIndexNull() {
                return this.IsNull(this.tableCrosshairInfo.IndexColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetIndexNull() {
                this[this.tableCrosshairInfo.IndexColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsDicomStudyDateNull() {
                return this.IsNull(this.tableCrosshairInfo.DicomStudyDateColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetDicomStudyDateNull() {
                this[this.tableCrosshairInfo.DicomStudyDateColumn] = global::System.Convert.DBNull;
            }
            [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;java/lang/CloneNotSupportedException;")]
            [global::com.ms.vjsharp.cor.JavaFlagsAttribute(4227077)]
            public new virtual global::System.Object MemberwiseClone() {
                global::com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [global::com.ms.vjsharp.cor.JavaFlagsAttribute(4227073)]
            public override global::System.String ToString() {
                return global::com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [global::com.ms.vjsharp.cor.JavaFlagsAttribute(41)]
        public class VolumeInfoRow : global::System.Data.DataRow {
            
            private VolumeInfoDataTable tableVolumeInfo;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::com.ms.vjsharp.cor.JavaFlagsAttribute(0)]
            public VolumeInfoRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableVolumeInfo = ((VolumeInfoDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String LesionName {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableVolumeInfo.LesionNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LesionName\' in table \'VolumeInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeInfo.LesionNameColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String SeriesID {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableVolumeInfo.SeriesIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SeriesID\' in table \'VolumeInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeInfo.SeriesIDColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String LesionValue {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableVolumeInfo.LesionValueColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LesionValue\' in table \'VolumeInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeInfo.LesionValueColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String Index {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableVolumeInfo.IndexColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Index\' in table \'VolumeInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeInfo.IndexColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String DicomStudyDate {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableVolumeInfo.DicomStudyDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DicomStudyDate\' in table \'VolumeInfo\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableVolumeInfo.DicomStudyDateColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsLesionNameNull() {
                return this.IsNull(this.tableVolumeInfo.LesionNameColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetLesionNameNull() {
                this[this.tableVolumeInfo.LesionNameColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsSeriesIDNull() {
                return this.IsNull(this.tableVolumeInfo.SeriesIDColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetSeriesIDNull() {
                this[this.tableVolumeInfo.SeriesIDColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsLesionValueNull() {
                return this.IsNull(this.tableVolumeInfo.LesionValueColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetLesionValueNull() {
                this[this.tableVolumeInfo.LesionValueColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsIndexNull() {
                return this.IsNull(this.tableVolumeInfo.IndexColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetIndexNull() {
                this[this.tableVolumeInfo.IndexColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsDicomStudyDateNull() {
                return this.IsNull(this.tableVolumeInfo.DicomStudyDateColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetDicomStudyDateNull() {
                this[this.tableVolumeInfo.DicomStudyDateColumn] = global::System.Convert.DBNull;
            }
            [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;java/lang/CloneNotSupportedException;")]
            [global::com.ms.vjsharp.cor.JavaFlagsAttribute(4227077)]
            public new virtual global::System.Object MemberwiseClone() {
                global::com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [global::com.ms.vjsharp.cor.JavaFlagsAttribute(4227073)]
            public override global::System.String ToString() {
                return global::com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [global::com.ms.vjsharp.cor.JavaFlagsAttribute(41)]
        public partial class ReportLabelsRow : global::System.Data.DataRow {
            
            private ReportLabelsDataTable tableReportLabels;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::com.ms.vjsharp.cor.JavaFlagsAttribute(0)]
            public ReportLabelsRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableReportLabels = ((ReportLabelsDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String LesionAnalysisReport {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.LesionAnalysisReportColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LesionAnalysisReport\' in table \'ReportLabels\' is DBNull" +
                                ".", e);
                    }
                }
                set {
                    this[this.tableReportLabels.LesionAnalysisReportColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String PatientName {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.PatientNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PatientName\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.PatientNameColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String PatientID {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.PatientIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PatientID\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.PatientIDColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String Gender {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.GenderColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Gender\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.GenderColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String DateOfBirth {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.DateOfBirthColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DateOfBirth\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.DateOfBirthColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String Layer {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.LayerColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Layer\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.LayerColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String Recist {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.RecistColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Recist\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.RecistColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String SeriesVsLesionValues {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.SeriesVsLesionValuesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SeriesVsLesionValues\' in table \'ReportLabels\' is DBNull" +
                                ".", e);
                    }
                }
                set {
                    this[this.tableReportLabels.SeriesVsLesionValuesColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String Crosshair {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.CrosshairColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Crosshair\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.CrosshairColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String Volume {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.VolumeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Volume\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.VolumeColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String Notes {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.NotesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Notes\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.NotesColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String MD {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.MDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MD\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.MDColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String Date {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.DateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Date\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.DateColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String ReportDate {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.ReportDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ReportDate\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.ReportDateColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.String User {
                [global::com.ms.vjsharp.cor.JavaThrownExceptionsAttribute("1;System/Data/StrongTypingException;")]
                get {
                    try {
                        return ((global::System.String)(this[this.tableReportLabels.UserColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'User\' in table \'ReportLabels\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportLabels.UserColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsLesionAnalysisReportNull() {
                return this.IsNull(this.tableReportLabels.LesionAnalysisReportColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetLesionAnalysisReportNull() {
                this[this.tableReportLabels.LesionAnalysisReportColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsPatientNameNull() {
                return this.IsNull(this.tableReportLabels.PatientNameColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetPatientNameNull() {
                this[this.tableReportLabels.PatientNameColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsPatientIDNull() {
                return this.IsNull(this.tableReportLabels.PatientIDColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetPatientIDNull() {
                this[this.tableReportLabels.PatientIDColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsGenderNull() {
                return this.IsNull(this.tableReportLabels.GenderColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetGenderNull() {
                this[this.tableReportLabels.GenderColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsDateOfBirthNull() {
                return this.IsNull(this.tableReportLabels.DateOfBirthColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetDateOfBirthNull() {
                this[this.tableReportLabels.DateOfBirthColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsLayerNull() {
                return this.IsNull(this.tableReportLabels.LayerColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetLayerNull() {
                this[this.tableReportLabels.LayerColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsRecistNull() {
                return this.IsNull(this.tableReportLabels.RecistColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetRecistNull() {
                this[this.tableReportLabels.RecistColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Boolean IsSeriesVsLesionValuesNull() {
                return this.IsNull(this.tableReportLabels.SeriesVsLesionValuesColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual void SetSeriesVsLesionValuesNull() {
                this[this.tableReportLabels.SeriesVsLesionValuesColumn] = global::System.Convert.DBNull;
            }
        }
    }
}

#pragma warning restore 1591
