/*
 * Collects named integer identifiers for message fields such as status, affected SOP instance,
 * move sub-operation counts and related-object counts. The class holds only compile-time constants
 * and no state, so callers use the names in place of raw numbers.
 */
using java.util;
using java.lang;

namespace lornevia.data.dicom {
    public class DicomMsg {
        public const int status = 2304;
        public const int queryRetrieveLevel = 524370;
        public const int failedSOPInstUIDList = 524376;
        public const int errorComment = 2306;
        public const int offendingElement = 2305;
        public const int affectedSOPInstanceUID = 4096;
        /// <summary>
        /// These are plain ints, so nothing stops one from being passed where a DicomStatus code is
        /// expected.
        /// </summary>
        public const int affectedSOPclassUID = 2;
        public const int moveRemainingInstances = 4128;
        public const int moveCompletedInstances = 4129;
        public const int moveFailedInstances = 4130;
        public const int moveWarningInstances = 4131;
        public const int transactionUID = 528789;
        public const int actionTypeID = 4104;
        public const int eventTypeID = 4098;
        public const int failedSOPSequence = 528792;
        public const int failureReason = 528791;
        public const int numberOfPatientRelatedStudies = 2101760;
        public const int numberOfPatientRelatedSeries = 2101762;
        public const int numberOfPatientRelatedInstances = 2101764;
        public const int numberOfStudyRelatedSeries = 2101766;
        public const int numberOfSeriesRelatedInstances = 2101769;
        public const int numberOfStudyRelatedInstances = 2101768;
        public const int sopClassesInStudy = 524386;
        public const int modalitiesInStudy = 524385;

        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
