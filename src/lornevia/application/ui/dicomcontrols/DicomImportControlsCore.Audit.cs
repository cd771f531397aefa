namespace lornevia.application.ui.dicomcontrols {
public partial class DicomImportControlsCore {
    /// <summary>
    /// What the audit of an import names: the patient and study of the navigator's record, the
    /// series it holds (itself when it is a series) and the source.
    /// </summary>
    private DicomImportControlsCore.ImportHipaaInfo retrieveHIPAAInfo(lornevia.data.model.DataNavigator nav, string source) {
        string patientName = "";
        string studyUID = "";
        for (lornevia.data.model.DataNode node = (lornevia.data.model.DataNode) nav.dataEntity(); node != null; node = node.getParent()) {
            if (patientName.Length == 0)
                patientName = node.getStringAt(lornevia.data.dicom.Dicom.PatientName, 0, "");
            if (studyUID.Length == 0)
                studyUID = node.getStringAt(lornevia.data.dicom.Dicom.StudyInstanceUID, 0, "");
        }
        java.util.List seriesList = new java.util.ArrayList();
        try {
            java.util.Iterator series = nav.select("descendant-or-self::dicom:Series").iterator();
            while (series.hasNext()) {
                lornevia.data.model.DataSet set = (lornevia.data.model.DataSet) ((lornevia.data.model.DataNavigator) series.next()).dataEntity();
                seriesList.add(set.getStringAt(lornevia.data.dicom.Dicom.SeriesInstanceUID, 0, ""));
            }
        }
        catch (lornevia.xml.xpath.XPathException ex) {
            logger.error("Series of " + studyUID + " not found: " + ex.getMessage());
        }
        return new DicomImportControlsCore.ImportHipaaInfo(this, patientName, studyUID, source, seriesList);
    }
    
    /// <summary>A folder holds DICOM media when its DICOMDIR is there.</summary>
    public virtual bool isDicomDirThere(string path) {
        return new java.io.File(path, "DICOMDIR").exists();
    }
}
}
