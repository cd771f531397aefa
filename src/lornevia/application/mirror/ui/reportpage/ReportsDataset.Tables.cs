/*
 * Declares the typed data set for the single-study and volume reports. The constructor runs
 * InitClass between BeginInit and EndInit, which creates six tables and keeps a typed field for
 * each, and the properties hand back those fields. The patient demographics table follows the same
 * pattern: it creates its seven columns once, keeps each in a field, and yields its rows when
 * enumerated.
 */
namespace lornevia.application.mirror.ui.reportpage {
    
    
    /// <summary>
    /// The data set of the single-study and volume reports: its tables, and the columns of the
    /// patient demographics table.
    /// </summary>
    public partial class ReportsDataset : global::System.Data.DataSet {
        
        /// <summary>
        /// Set once in InitClass, these fields are what the table properties return, with no lookup
        /// in Tables.
        /// </summary>
        private PatientDemographicsDataTable tablePatientDemographics;
        
        private VolumeHistogramDataTable tableVolumeHistogram;
        
        private VolumeMeasurementsDataTable tableVolumeMeasurements;
        
        private StudyInfoDataTable tableStudyInfo;
        
        private ReportInfoDataTable tableReportInfo;
        
        private ReportLabelsDataTable tableReportLabels;
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public ReportsDataset() {
            // BeginInit and EndInit bracket the table setup so that the set treats it as one
            // initialization.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }
        
        /// <summary>
        /// Returns the stored field, so it stays the same object even if the table is later removed
        /// from Tables.
        /// </summary>
        public virtual PatientDemographicsDataTable PatientDemographics {
            get {
                return this.tablePatientDemographics;
            }
        }
        
        public virtual VolumeHistogramDataTable VolumeHistogram {
            get {
                return this.tableVolumeHistogram;
            }
        }
        
        public virtual VolumeMeasurementsDataTable VolumeMeasurements {
            get {
                return this.tableVolumeMeasurements;
            }
        }
        
        public virtual StudyInfoDataTable StudyInfo {
            get {
                return this.tableStudyInfo;
            }
        }
        
        public virtual ReportInfoDataTable ReportInfo {
            get {
                return this.tableReportInfo;
            }
        }
        
        public virtual ReportLabelsDataTable ReportLabels {
            get {
                return this.tableReportLabels;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void InitClass() {
            // The tables are added in this order, so PatientDemographics is at index 0 and
            // ReportLabels at index 5 of Tables.
            this.DataSetName = "ReportsDataset";
            this.tablePatientDemographics = new PatientDemographicsDataTable();
            base.Tables.Add(this.tablePatientDemographics);
            this.tableVolumeHistogram = new VolumeHistogramDataTable();
            base.Tables.Add(this.tableVolumeHistogram);
            this.tableVolumeMeasurements = new VolumeMeasurementsDataTable();
            base.Tables.Add(this.tableVolumeMeasurements);
            this.tableStudyInfo = new StudyInfoDataTable();
            base.Tables.Add(this.tableStudyInfo);
            this.tableReportInfo = new ReportInfoDataTable();
            base.Tables.Add(this.tableReportInfo);
            this.tableReportLabels = new ReportLabelsDataTable();
            base.Tables.Add(this.tableReportLabels);
        }
        
        public partial class PatientDemographicsDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            
            /// <summary>
            /// Each column is stored here when InitClass creates it, so the getters below never
            /// search the collection.
            /// </summary>
            private global::System.Data.DataColumn columnPatientName;
            
            private global::System.Data.DataColumn columnGender;
            
            private global::System.Data.DataColumn columnBirthDate;
            
            private global::System.Data.DataColumn columnLayerName;
            
            private global::System.Data.DataColumn columnPatientID;
            
            private global::System.Data.DataColumn columnUnit;
            
            private global::System.Data.DataColumn columnUser;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public PatientDemographicsDataTable() {
                // Sets the name under which Tables finds this table, and which XML output uses for
                // its rows.
                this.TableName = "PatientDemographics";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            public virtual global::System.Data.DataColumn PatientNameColumn {
                get {
                    return this.columnPatientName;
                }
            }
            
            public virtual global::System.Data.DataColumn GenderColumn {
                get {
                    return this.columnGender;
                }
            }
            
            public virtual global::System.Data.DataColumn BirthDateColumn {
                get {
                    return this.columnBirthDate;
                }
            }
            
            public virtual global::System.Data.DataColumn LayerNameColumn {
                get {
                    return this.columnLayerName;
                }
            }
            
            public virtual global::System.Data.DataColumn PatientIDColumn {
                get {
                    return this.columnPatientID;
                }
            }
            
            public virtual global::System.Data.DataColumn UnitColumn {
                get {
                    return this.columnUnit;
                }
            }
            
            public virtual global::System.Data.DataColumn UserColumn {
                get {
                    return this.columnUser;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private void InitClass() {
                // MappingType.Element writes the column as a child element in XML rather than an
                // attribute, and the null expression means the value is stored, not computed. The
                // adds fix the ordinals from PatientName at 0 to User at 6.
                this.columnPatientName = new global::System.Data.DataColumn("PatientName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPatientName);
                this.columnGender = new global::System.Data.DataColumn("Gender", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGender);
                this.columnBirthDate = new global::System.Data.DataColumn("BirthDate", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnBirthDate);
                this.columnLayerName = new global::System.Data.DataColumn("LayerName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLayerName);
                this.columnPatientID = new global::System.Data.DataColumn("PatientID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPatientID);
                // Unit is added after PatientID, so it sits at ordinal 5 in ItemArray.
                this.columnUnit = new global::System.Data.DataColumn("Unit", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUnit);
                this.columnUser = new global::System.Data.DataColumn("User", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUser);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // Every row this table makes through NewRow is a PatientDemographicsRow.
                return new PatientDemographicsRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Type GetRowType() {
                // Typed row arrays, such as Select results, get this element type.
                return typeof(PatientDemographicsRow);
            }
        }
    }
}
