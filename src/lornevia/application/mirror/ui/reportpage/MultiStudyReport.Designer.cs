namespace lornevia.application.mirror.ui.reportpage {
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.Shared;
    using System.ComponentModel;
    
    
    public class MultiStudyReport : ReportClass {
        
        public MultiStudyReport() {
        }
        
        public override string ResourceName {
            get {
                return "MultiStudyReport.rpt";
            }
            set {
            }
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section Section8 {
            get {
                
                return base.ReportDefinition.Sections[0];
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section ReportTitleAndHeader {
            get {
                
                return base.ReportDefinition.Sections[1];
            }
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section Section2 {
            get {
                
                return base.ReportDefinition.Sections[2];
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section Section6 {
            get {
                
                return base.ReportDefinition.Sections[3];
            }
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section Section3 {
            get {
                
                return base.ReportDefinition.Sections[4];
            }
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section GroupFooterSectionTimepointDemographics {
            get {
                
                return base.ReportDefinition.Sections[5];
            }
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section GroupFooterSectionTimepointPercentages {
            get {
                
                return base.ReportDefinition.Sections[6];
            }
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section GroupFooterSectionTimepointScatterplot {
            get {
                
                return base.ReportDefinition.Sections[7];
            }
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section GroupFooterSectionTimepointImages {
            get {
                
                return base.ReportDefinition.Sections[8];
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section ReportFooterSectionFunctionalMeas {
            get {
                
                return base.ReportDefinition.Sections[9];
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section ReportFooterSectionVolumeMeas {
            get {
                
                return base.ReportDefinition.Sections[10];
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section ReportFooterSectionNotes {
            get {
                
                return base.ReportDefinition.Sections[11];
            }
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual CrystalDecisions.CrystalReports.Engine.Section Section5 {
            get {
                
                return base.ReportDefinition.Sections[12];
            }
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual CrystalDecisions.Shared.IParameterField Parameter_GraphReport_Pm_StudyInfoDicomStudyDate {
            get {
                return base.DataDefinition.ParameterFields[0];
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual CrystalDecisions.Shared.IParameterField Parameter_ImageSubReportrpt_Pm_StudyInfoDicomStudyDate {
            get {
                return base.DataDefinition.ParameterFields[1];
            }
        }
    }
}
