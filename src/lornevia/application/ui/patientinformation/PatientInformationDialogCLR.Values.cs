using System.Windows.Forms;

namespace lornevia.application.ui.patientinformation
{
    public partial class PatientInformationDialogCLR
    {
        /// <summary>Writes the values of the core into the value column of a list, row by row.</summary>
        private static void setValues(ListView list, string[] values)
        {
            list.BeginUpdate();
            for (int i = 0; i < values.Length && i < list.Items.Count; i++)
            {
                list.Items[i].SubItems[1].Text = values[i] == null ? "" : values[i];
            }
            list.EndUpdate();
        }

        private void AddPatientInfo()
        {
            setValues(patientListView, new string[] { core.patientName, core.patientID, core.patientSex, core.patientBirthDate,
                core.patientAge, core.patientWeight, core.patientHeight });
        }

        private void AddStudyInfo()
        {
            setValues(studyListView, new string[] { core.studyDate, core.studyTime, core.studyID, core.accessionNum, core.procedure,
                core.procedureDesc, core.referringPhys, core.radiologist, core.diagnosis });
        }

        private void AddSeriesImageInfo()
        {
            setValues(seriesListView, new string[] { core.seriesDate, core.seriesTime, core.seriesNum, core.seriesDesc, core.modality,
                core.institutionName, core.institutionAddress, core.departmentName, core.stationName, core.@operator, core.manufacturer,
                core.scanner, core.patientPosition, core.patientOrientation, core.bodyPart, core.protocol, core.frameUID, core.scanMode,
                core.pixelSize, core.numberOfImages, core.imageNumber, core.Position, core.imageOrientation, core.anatomicalRef,
                core.contrast, core.matrix, core.algorithm, core.thickness, core.tilt, core.compression, core.compressionRatio,
                core.imageComments, core.photoInter, core.samplesPixel, core.pixelAspectRatio, core.bitsAllocated, core.bitsStored,
                core.highBit, core.rescaleSlope, core.rescaleIntercept, core.dose });
        }
    }
}
