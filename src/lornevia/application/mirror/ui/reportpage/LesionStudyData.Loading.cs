/*
 * Fills a LesionStudyData from its report data set. loadData first reads the captions and the
 * patient, layer and user values, then walks the child result set of each series, and only then
 * fills the three lesion kinds through loadLesions. That order matters, because loadLesions takes
 * its series count from m_seriesDescriptionList, so the series loop must fill that list first.
 * Each lesion kind ends as three lists indexed by series: id arrays, value arrays and formatted
 * totals.
 */
using System;
using System.Collections;
using lornevia.application.mirror.data;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.lesioncontrols;
using lornevia.application.mirror.ui.measurecontrols;
using lornevia.data.dicom;

namespace lornevia.application.mirror.ui.reportpage
{
    public partial class LesionStudyData
    {
        /// <summary>Tag of the per-series result sets that the lesion controls put in the lesion data.</summary>
        private const int TAG_CHILD = 0x40075006;

        /// <summary>
        /// Reads the labels, and the lesion data that the lesion controls left: the patient,
        /// layer and user, one result set a series (its study, series and calibration unit), and
        /// for each lesion kind the lesions of all series in one list (a series lacking a lesion
        /// shows "-") with each series' total.
        /// </summary>
        private void loadData()
        {
            m_lesionAnalysisReportLabel = getLabel("LesionAnalysisReport");
            m_patientNameLabel = getLabel("PatientName");
            m_patientIDLabel = getLabel("PatientID");
            m_genderLabel = getLabel("Gender");
            m_dateOfBirthLabel = getLabel("DateOfBirth");
            m_layerLabel = getLabel("Layer");
            m_userLabel = getLabel("User");
            m_recistLabel = getLabel("Recist");
            m_seriesVsLesionValuesLabel = getLabel("SeriesVsLesionValues");
            m_crosshairLabel = getLabel("Crosshair");
            m_volumeLabel = getLabel("Volume");
            m_notesLabel = getLabel("Notes");
            m_totalLabel = getLabel("Total");
            m_institutionLabel = getLabel("Institution");
            m_physicianLabel = getLabel("Physician");
            m_studyDescriptionLabel = getLabel("StudyDescription");
            m_mdLabel = getLabel("MD");
            m_dateLabel = getLabel("Date");
            m_reportDateLabel = getLabel("ReportDate");
            m_hospitalDemographics = getHospitalDemographics();

            m_patientName = m_reportData.getStringAt(Dicom.PatientName, 0, "");
            m_patientID = m_reportData.getStringAt(Dicom.PatientID, 0, "");
            m_patientBirthDate = m_reportData.getStringAt(Dicom.PatientBirthDate, 0, "");
            m_patientGender = m_reportData.getStringAt(Dicom.PatientSex, 0, "");
            m_layerName = m_reportData.getStringAt(MirrorDictionary.Attributes.activeLayerName, 0, "");
            m_userName = m_reportData.getStringAt(MirrorDictionary.Attributes.activeUserName, 0, "");

            // The number of child result sets gives the length of every per-series list and array
            // below. With zero, the loop does nothing and the study fields keep whatever they held
            // before.
            int seriesCount = m_reportData.sizeOf(TAG_CHILD, 0);
            m_seriesDescriptionList = new ArrayList();
            m_studyDateList = new ArrayList();
            m_lesionCalibrationUnitsList = new String[seriesCount];
            m_crosshairCalibrationUnitsList = new String[seriesCount];
            m_volumeCalibrationUnitsList = new String[seriesCount];
            for (int i = 0; i < seriesCount; i++)
            {
                lornevia.data.model.DataSet series = m_reportData.getDataSetAt(TAG_CHILD, i);
                m_seriesDescriptionList.Add(series.getStringAt(Dicom.SeriesDescription, 0, ""));
                m_studyDateList.Add(series.getStringAt(Dicom.StudyDate, 0, ""));
                String units = series.getStringAt(MirrorDictionary.Attributes.calibrationUnits, 0, "");
                m_lesionCalibrationUnitsList[i] = units;
                // The same unit gets a squared sign for crosshair values and a cubed sign for
                // volume values, so "mm" gives "mm²" and "mm³".
                m_crosshairCalibrationUnitsList[i] = units + "²";
                m_volumeCalibrationUnitsList[i] = units + "³";
                // The study date, description, physician and institution come from the first
                // series only.
                if (i == 0)
                {
                    m_studyDate = series.getStringAt(Dicom.StudyDate, 0, "");
                    m_studyDescription = series.getStringAt(Dicom.StudyDescription, 0, "");
                    m_physician = series.getStringAt(Dicom.ReferringPhysician, 0, "");
                    m_institution = series.getStringAt(Dicom.InstitutionName, 0, "");
                }
            }

            m_recistIDsList = new ArrayList();
            m_recistValuesList = new ArrayList();
            m_recistList = new ArrayList();
            m_numRecistLesions = loadLesions(LesionControls.Model.recistSet, m_recistIDsList, m_recistValuesList, m_recistList);
            m_crosshairIDsList = new ArrayList();
            m_crosshairValuesList = new ArrayList();
            m_crosshairList = new ArrayList();
            m_numCrosshairLesions = loadLesions(LesionControls.Model.crosshairSet, m_crosshairIDsList, m_crosshairValuesList, m_crosshairList);
            m_volumeIDsList = new ArrayList();
            m_volumeValuesList = new ArrayList();
            m_volumeList = new ArrayList();
            m_numVolumeLesions = loadLesions(LesionControls.Model.volumeSet, m_volumeIDsList, m_volumeValuesList, m_volumeList);
        }

        /// <summary>
        /// Puts each series' lesion ids, values and formatted total of one lesion kind into the
        /// lists and returns the number of lesions, the same for every series.
        /// </summary>
        private int loadLesions(int type, ArrayList idsList, ArrayList valuesList, ArrayList totalList)
        {
            // Each row is a string array: index 1 holds the lesion id and index i + 2 holds the
            // value for series i, so a row needs at least as many entries as the series count plus
            // 2.
            java.util.ArrayList rows = new java.util.ArrayList();
            MeasureReportUtils.extractMeasurementValues(type, m_reportData, rows, false);
            java.text.DecimalFormat formatter = new java.text.DecimalFormat(ImageUtils.getMeasurementsDecimalFormat());
            // Example: with two series and the rows {_, "L1", "4.2", "5.0"} and {_, "L2", "3.1",
            // "2.8"}, series 0 gets the ids [L1, L2] and the values [4.2, 3.1], and series 1 gets
            // [L1, L2] and [5.0, 2.8]. Each series gets its own copy of the id array.
            for (int i = 0; i < m_seriesDescriptionList.Count; i++)
            {
                String[] ids = new String[rows.size()];
                String[] values = new String[rows.size()];
                for (int k = 0; k < rows.size(); k++)
                {
                    String[] row = (String[]) rows.get(k);
                    ids[k] = row[1];
                    values[k] = row[i + 2];
                }
                idsList.Add(ids);
                valuesList.Add(values);
                // The total comes from the series' own child data set rather than from the value
                // strings, and is formatted with the shared measurement decimal pattern.
                totalList.Add(formatter.format(MeasureReportUtils.getTotal(type, m_reportData.getDataSetAt(TAG_CHILD, i))));
            }
            // The count is the number of rows, so it is the same for every series and is returned
            // even when there are no series.
            return rows.size();
        }
    }
}
