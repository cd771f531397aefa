/*
 * Holds the change-event types and null helpers for a report dataset. There is one handler
 * delegate per row kind. Each delegate's second argument is an EventArgs class that pairs a typed
 * row with the DataRowAction describing what happened to it, so subscribers get a typed row rather
 * than a plain DataRow. ReportLabelsRow gets Is/Set helper pairs per nullable column. The Is form
 * reads through DataRow.IsNull and the Set form writes System.Convert.DBNull through the row
 * indexer, both locating the column through the row's tableReportLabels field. Each event object
 * fixes its row and action at construction and exposes them only through get-only properties.
 */
namespace lornevia.application.mirror.ui.reportpage {
    using System;
    using System.Data;
    using System.Diagnostics;

    public partial class ReportsDataset : DataSet {
    
        /// <summary>
        /// Handler shape for PatientDemographics row changes: sender is whatever raises the event,
        /// and e carries the affected row and its action. Because each delegate names its own
        /// EventArgs class, a handler written for one row kind cannot be attached where another row
        /// kind's delegate is expected.
        /// </summary>
        public delegate void PatientDemographicsRowChangeEventHandler(object sender, PatientDemographicsRowChangeEvent e);
        
        /// <summary>
        /// Same pattern for ReportInfo rows; e.Row is typed as ReportInfoRow, so handlers need no
        /// cast from DataRow.
        /// </summary>
        public delegate void ReportInfoRowChangeEventHandler(object sender, ReportInfoRowChangeEvent e);
        
        /// <summary>
        /// Delegate for ReportLabels rows, the row kind that also carries the Is/Set null helpers
        /// below; its argument type is ReportLabelsRowChangeEvent.
        /// </summary>
        public delegate void ReportLabelsRowChangeEventHandler(object sender, ReportLabelsRowChangeEvent e);
        
        /// <summary>
        /// Delegate for StudyInfo rows; the handler receives a StudyInfoRowChangeEvent holding the
        /// row and its DataRowAction.
        /// </summary>
        public delegate void StudyInfoRowChangeEventHandler(object sender, StudyInfoRowChangeEvent e);
        
        /// <summary>
        /// Delegate for VolumeHistogram rows, paired with VolumeHistogramRowChangeEvent.
        /// </summary>
        public delegate void VolumeHistogramRowChangeEventHandler(object sender, VolumeHistogramRowChangeEvent e);
        
        /// <summary>
        /// Delegate for VolumeMeasurements rows, paired with VolumeMeasurementsRowChangeEvent.
        /// </summary>
        public delegate void VolumeMeasurementsRowChangeEventHandler(object sender, VolumeMeasurementsRowChangeEvent e);

        public partial class ReportLabelsRow : DataRow {
            /// <summary>
            /// Clears SeriesDescription by storing DBNull, not a C# null, because DataRow marks
            /// missing values with DBNull. The write goes through the indexer, so it raises the
            /// table's column-changing and changed events like any other assignment. It throws if
            /// the column's AllowDBNull is false.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual void SetSeriesDescriptionNull() {
                this[this.tableReportLabels.SeriesDescriptionColumn] = System.Convert.DBNull;
            }
            
            /// <summary>
            /// Layer is null only when the stored value is DBNull. For example, after
            /// SetLayerNull() this returns true, and after any value is assigned to the Layer
            /// column it returns false again.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual bool IsLayerNull() {
                return this.IsNull(this.tableReportLabels.LayerColumn);
            }
            
            /// <summary>
            /// Writes DBNull into Layer; inside BeginEdit the change lands in the proposed version
            /// and becomes current only on EndEdit, while CancelEdit discards it.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual void SetLayerNull() {
                this[this.tableReportLabels.LayerColumn] = System.Convert.DBNull;
            }

            /// <summary>
            /// Each Is method below reads through DataRow.IsNull with the column object taken from
            /// tableReportLabels. Looking up by column object rather than by name means a renamed
            /// column is still found.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual bool IsTumorAnalysisNull() {
                return this.IsNull(this.tableReportLabels.TumorAnalysisColumn);
            }
            
            /// <summary>
            /// Each Set method below assigns System.Convert.DBNull through the same indexer.
            /// Clearing an already-null column still counts as an assignment and still raises the
            /// change events.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual void SetTumorAnalysisNull() {
                this[this.tableReportLabels.TumorAnalysisColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsVolumeUnitNull() {
                return this.IsNull(this.tableReportLabels.VolumeUnitColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetVolumeUnitNull() {
                this[this.tableReportLabels.VolumeUnitColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsRecistUnitNull() {
                return this.IsNull(this.tableReportLabels.RecistUnitColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetRecistUnitNull() {
                this[this.tableReportLabels.RecistUnitColumn] = System.Convert.DBNull;
            }
            
            /// <summary>
            /// The column and method names spell Histrogram as they stand; any caller must use this
            /// exact spelling, since it is what the table exposes.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual bool IsTumorHistrogramNull() {
                return this.IsNull(this.tableReportLabels.TumorHistrogramColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetTumorHistrogramNull() {
                this[this.tableReportLabels.TumorHistrogramColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsCrosshairUnitNull() {
                return this.IsNull(this.tableReportLabels.CrosshairUnitColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetCrosshairUnitNull() {
                this[this.tableReportLabels.CrosshairUnitColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsNotesNull() {
                return this.IsNull(this.tableReportLabels.NotesColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetNotesNull() {
                this[this.tableReportLabels.NotesColumn] = System.Convert.DBNull;
            }
            
            /// <summary>
            /// FrequencyHistogram and Frequency are separate columns, each with its own null state.
            /// Clearing one with its Set method leaves the other unchanged.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual bool IsFrequencyHistogramNull() {
                return this.IsNull(this.tableReportLabels.FrequencyHistogramColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetFrequencyHistogramNull() {
                this[this.tableReportLabels.FrequencyHistogramColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsFrequencyNull() {
                return this.IsNull(this.tableReportLabels.FrequencyColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetFrequencyNull() {
                this[this.tableReportLabels.FrequencyColumn] = System.Convert.DBNull;
            }
            
            /// <summary>
            /// ReportDate and Date are distinct columns; IsReportDateNull says nothing about the
            /// Date column checked further down.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual bool IsReportDateNull() {
                return this.IsNull(this.tableReportLabels.ReportDateColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetReportDateNull() {
                this[this.tableReportLabels.ReportDateColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsValueNull() {
                return this.IsNull(this.tableReportLabels.ValueColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetValueNull() {
                this[this.tableReportLabels.ValueColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsStudyDescriptionNull() {
                return this.IsNull(this.tableReportLabels.StudyDescriptionColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetStudyDescriptionNull() {
                this[this.tableReportLabels.StudyDescriptionColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsAccessionNumNull() {
                return this.IsNull(this.tableReportLabels.AccessionNumColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetAccessionNumNull() {
                this[this.tableReportLabels.AccessionNumColumn] = System.Convert.DBNull;
            }
            
            /// <summary>
            /// Checks the MD column for DBNull, the same way as the other Is methods.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual bool IsMDNull() {
                return this.IsNull(this.tableReportLabels.MDColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetMDNull() {
                this[this.tableReportLabels.MDColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsDateNull() {
                return this.IsNull(this.tableReportLabels.DateColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetDateNull() {
                this[this.tableReportLabels.DateColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsMedicalRecordNumNull() {
                return this.IsNull(this.tableReportLabels.MedicalRecordNumColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetMedicalRecordNumNull() {
                this[this.tableReportLabels.MedicalRecordNumColumn] = System.Convert.DBNull;
            }

            /// <summary>
            /// The four _Unit helpers from here on each handle one column. Setting Min_Unit to null
            /// does not affect Max_Unit, Mean_Unit or StandardDeviation_Unit.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual bool IsMin_UnitNull() {
                return this.IsNull(this.tableReportLabels.Min_UnitColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetMin_UnitNull() {
                this[this.tableReportLabels.Min_UnitColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsMax_UnitNull() {
                return this.IsNull(this.tableReportLabels.Max_UnitColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetMax_UnitNull() {
                this[this.tableReportLabels.Max_UnitColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsMean_UnitNull() {
                return this.IsNull(this.tableReportLabels.Mean_UnitColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetMean_UnitNull() {
                this[this.tableReportLabels.Mean_UnitColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode]
            public virtual bool IsStandardDeviation_UnitNull() {
                return this.IsNull(this.tableReportLabels.StandardDeviation_UnitColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetStandardDeviation_UnitNull() {
                this[this.tableReportLabels.StandardDeviation_UnitColumn] = System.Convert.DBNull;
            }
            
            /// <summary>
            /// Last Is/Set pair; User follows the same DBNull convention as every other helper in
            /// this row class.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual bool IsUserNull() {
                return this.IsNull(this.tableReportLabels.UserColumn);
            }
            
            [DebuggerNonUserCode]
            public virtual void SetUserNull() {
                this[this.tableReportLabels.UserColumn] = System.Convert.DBNull;
            }
        }
        
        /// <summary>
        /// Event argument for PatientDemographics rows. Both fields are set once in the constructor
        /// and never reassigned. Nothing checks the row for null, so a null passed in is returned
        /// unchanged by Row.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class PatientDemographicsRowChangeEvent : EventArgs {
            
            /// <summary>
            /// The row the change applies to; handlers read the row's current values through it.
            /// </summary>
            private PatientDemographicsRow eventRow;

            /// <summary>
            /// Which DataRowAction triggered the event, for example Add for a newly added row or
            /// Delete for one being removed.
            /// </summary>
            private DataRowAction eventAction;
            
            /// <summary>
            /// Stores the arguments exactly as given, with no validation of row or action.
            /// </summary>
            [DebuggerNonUserCode]
            public PatientDemographicsRowChangeEvent(PatientDemographicsRow row, DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            
            /// <summary>
            /// Virtual, so a subclass may override what Row returns; the base version returns the
            /// stored row.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual PatientDemographicsRow Row {
                get {
                    return this.eventRow;
                }
            }
            /// <summary>
            /// Returns the stored action. A handler that branches on it can, for example, skip
            /// Commit notifications and react only to Change.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
        
        /// <summary>
        /// Event argument for VolumeHistogram rows, built the same way as the PatientDemographics
        /// version: an immutable pair of row and action.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class VolumeHistogramRowChangeEvent : EventArgs {
            
            private VolumeHistogramRow eventRow;

            private DataRowAction eventAction;
            
            /// <summary>
            /// No null check: a VolumeHistogramRowChangeEvent built with a null row exposes null
            /// through Row.
            /// </summary>
            [DebuggerNonUserCode]
            public VolumeHistogramRowChangeEvent(VolumeHistogramRow row, DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            
            [DebuggerNonUserCode]
            public virtual VolumeHistogramRow Row {
                get {
                    return this.eventRow;
                }
            }
            [DebuggerNonUserCode]
            public virtual DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
        /// <summary>
        /// Event argument for VolumeMeasurements rows; its Row and Action stay fixed for the life
        /// of the object.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class VolumeMeasurementsRowChangeEvent : EventArgs {
            
            private VolumeMeasurementsRow eventRow;

            private DataRowAction eventAction;
            
            /// <summary>
            /// Captures the row and action for a single change notification; a new instance is
            /// needed for each event raised.
            /// </summary>
            [DebuggerNonUserCode]
            public VolumeMeasurementsRowChangeEvent(VolumeMeasurementsRow row, DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            
            [DebuggerNonUserCode]
            public virtual VolumeMeasurementsRow Row {
                get {
                    return this.eventRow;
                }
            }
            
            [DebuggerNonUserCode]
            public virtual DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
        
        /// <summary>
        /// Event argument for StudyInfo rows, carrying the typed row and the action that changed
        /// it.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class StudyInfoRowChangeEvent : EventArgs {
            
            private StudyInfoRow eventRow;

            private DataRowAction eventAction;
            
            /// <summary>
            /// Assigns both fields directly; the constructor does no copying or checking.
            /// </summary>
            [DebuggerNonUserCode]
            public StudyInfoRowChangeEvent(StudyInfoRow row, DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            
            [DebuggerNonUserCode]
            public virtual StudyInfoRow Row {
                get {
                    return this.eventRow;
                }
            }
            
            [DebuggerNonUserCode]
            public virtual DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
        
        /// <summary>
        /// Event argument for ReportInfo rows; apart from its row type it matches the other event
        /// classes in this file.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class ReportInfoRowChangeEvent : EventArgs {
            
            private ReportInfoRow eventRow;

            private DataRowAction eventAction;
            
            /// <summary>
            /// Stores the ReportInfoRow and DataRowAction passed in, without validation.
            /// </summary>
            [DebuggerNonUserCode]
            public ReportInfoRowChangeEvent(ReportInfoRow row, DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            
            [DebuggerNonUserCode]
            public virtual ReportInfoRow Row {
                get {
                    return this.eventRow;
                }
            }
            
            [DebuggerNonUserCode]
            public virtual DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
        
        /// <summary>
        /// Event argument for ReportLabels rows. Handlers can read Row and then use the Is/Set
        /// helpers above on it, for example calling IsNotesNull before reading Notes.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class ReportLabelsRowChangeEvent : EventArgs {
            
            private ReportLabelsRow eventRow;

            private DataRowAction eventAction;
            
            /// <summary>
            /// Fixes the row and action at construction; neither can change afterwards through this
            /// class.
            /// </summary>
            [DebuggerNonUserCode]
            public ReportLabelsRowChangeEvent(ReportLabelsRow row, DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            
            [DebuggerNonUserCode]
            public virtual ReportLabelsRow Row {
                get {
                    return this.eventRow;
                }
            }
            
            /// <summary>
            /// Returns the action captured at construction. On a Delete action the row's current
            /// values may no longer be readable, so a handler should check Action before reading
            /// through Row.
            /// </summary>
            [DebuggerNonUserCode]
            public virtual DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
    }
}

#pragma warning restore 1591
