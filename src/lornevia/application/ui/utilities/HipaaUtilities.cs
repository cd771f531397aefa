using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;

namespace lornevia.application.ui.utilities
{
    public class HipaaUtilities
    {
        private static Logger logger;

        private HipaaUtilities()
        {
        }

        /// <summary>
        /// Creates the logger on first use. The check is unsynchronized, so two threads racing here
        /// may each create one.
        /// </summary>
        /// <summary>
        /// Audits that the data under a navigator (an image, series or study of the study list)
        /// left for another DICOM node: the patient, study and series it belongs to and the
        /// destination.
        /// </summary>
        public static void logHipaaExport(lornevia.data.DataSourceNavigator nav, string dest)
        {
            string patientName = "", studyUid = "", seriesUid = "";
            for (lornevia.data.model.DataNode node = nav.dataEntity() as lornevia.data.model.DataNode; node != null; node = node.getParent())
            {
                if (patientName.Length == 0)
                    patientName = node.getStringAt(lornevia.data.dicom.Dicom.PatName, 0, "");
                if (studyUid.Length == 0)
                    studyUid = node.getStringAt(lornevia.data.dicom.Dicom.StudyUid, 0, "");
                if (seriesUid.Length == 0)
                    seriesUid = node.getStringAt(lornevia.data.dicom.Dicom.SeriesUid, 0, "");
            }
            LogMessage message = new LogMessage("", LogMessage.ID.SomeAudit, new string[] {
                "#Action", LogMessage.AuditActions.DcTransfer, "#PatientName", patientName, "#StudyUid", studyUid,
                "#SeriesId", seriesUid, "#Destination", dest });
            getLogger().audit(message);
        }

        private static Logger getLogger()
        {
            if (logger == null)
            {
                logger = Log.getLogger(typeof(HipaaUtilities).FullName);
            }
            return logger;
        }
    }
}
