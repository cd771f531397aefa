/*
 * Holds named string constants for SOP class UIDs and maps between a constant's name and its value
 * by reflection over the class's own public fields. getName and lookup each fetch the field list
 * with GetFields, scan it in the order returned and stop at the first match, so there is no
 * separate table to keep in step when a constant is added or renamed. Both return their argument
 * unchanged when nothing matches, which lets callers pass unknown UIDs or names straight through.
 */
using System;

namespace lornevia.data.dicom
{
	
	/// <summary>
	/// Holds constants only; every public field is a const string, which both lookup methods rely
	/// on when they call GetValue(null) without an instance.
	/// </summary>
	public sealed class StandardSOPClasses
	{
		public const System.String CRImage = "1.2.840.10008.5.1.4.1.1.1";
		public const System.String CTImage = "1.2.840.10008.5.1.4.1.1.2";
		public const System.String ECTImage = "1.2.840.10008.5.1.4.1.1.2.1";
		public const System.String MRImage = "1.2.840.10008.5.1.4.1.1.4";
		public const System.String EMRImage = "1.2.840.10008.5.1.4.1.1.4.1";
		public const System.String RTImage = "1.2.840.10008.5.1.4.1.1.481.1";
		public const System.String SCImage = "1.2.840.10008.5.1.4.1.1.7";
		public const System.String SCSBFrame = "1.2.840.10008.5.1.4.1.1.7.1";
		public const System.String SCGBFrame = "1.2.840.10008.5.1.4.1.1.7.2";
		public const System.String SCGWFrame = "1.2.840.10008.5.1.4.1.1.7.3";
		public const System.String SCTCFrame = "1.2.840.10008.5.1.4.1.1.7.4";
		public const System.String USImage = "1.2.840.10008.5.1.4.1.1.6.1";
		public const System.String USFrame = "1.2.840.10008.5.1.4.1.1.3.1";
		public const System.String DXImage = "1.2.840.10008.5.1.4.1.1.1.1";
		public const System.String DXImageRaw = "1.2.840.10008.5.1.4.1.1.1.1.1";
		public const System.String XAFrame = "1.2.840.10008.5.1.4.1.1.12.1";
		public const System.String RFImage = "1.2.840.10008.5.1.4.1.1.12.2";
		public const System.String PETImage = "1.2.840.10008.5.1.4.1.1.128";
		public const System.String NMImage = "1.2.840.10008.5.1.4.1.1.20";
		public const System.String MGImage = "1.2.840.10008.5.1.4.1.1.1.2";
		public const System.String MGImageRaw = "1.2.840.10008.5.1.4.1.1.1.2.1";
		public const System.String IOImage = "1.2.840.10008.5.1.4.1.1.1.3";
		public const System.String ESImage = "1.2.840.10008.5.1.4.1.1.77.1.1";
		public const System.String GMImage = "1.2.840.10008.5.1.4.1.1.77.1.2";
		public const System.String SMImage = "1.2.840.10008.5.1.4.1.1.77.1.3";
		public const System.String XCImage = "1.2.840.10008.5.1.4.1.1.77.1.4";
		public const System.String BasicTextSRDocument = "1.2.840.10008.5.1.4.1.1.88.11";
		public const System.String EnhancedSRDocument = "1.2.840.10008.5.1.4.1.1.88.22";
		public const System.String ComprehensiveSRDocument = "1.2.840.10008.5.1.4.1.1.88.33";
		public const System.String MammoCADSRDocument = "1.2.840.10008.5.1.4.1.1.88.50";
		public const System.String KeyObjectDocument = "1.2.840.10008.5.1.4.1.1.88.59";
		public const System.String PresentationState = "1.2.840.10008.5.1.4.1.1.11.1";
		public const System.String ECGWaveform = "1.2.840.10008.5.1.4.1.1.9.1.1";
		public const System.String GECGWaveform = "1.2.840.10008.5.1.4.1.1.9.1.2";
		public const System.String CEPWaveform = "1.2.840.10008.5.1.4.1.1.9.3.1";
		public const System.String BVAWaveform = "1.2.840.10008.5.1.4.1.1.9.4.1";
		public const System.String AECGWaveform = "1.2.840.10008.5.1.4.1.1.9.1.3";
		public const System.String HWaveform = "1.2.840.10008.5.1.4.1.1.9.2.1";
		public const System.String NullStorage = "1.2.840.10008.0.0.0.0.0.0.0.0";
		/// <summary>
		/// MPPS and ModalityPeformedProcedureStep share one value, as do the upper-case and
		/// mixed-case pairs below; getName returns whichever of each pair GetFields lists first,
		/// while lookup resolves either name.
		/// </summary>
		public const System.String MPPS = "1.2.840.10008.3.1.2.3.3";
		public const System.String ModalityPeformedProcedureStep = "1.2.840.10008.3.1.2.3.3";
		public const System.String RTStruct = "1.2.840.10008.5.1.4.1.1.481.3";
		public const System.String RTPlan = "1.2.840.10008.5.1.4.1.1.481.5";
		public const System.String Verification = "1.2.840.10008.1.1";
		public const System.String MWL_FIND = "1.2.840.10008.5.1.4.31";
		public const System.String ModalityWorkListFind = "1.2.840.10008.5.1.4.31";
		public const System.String MPPS_NOTIFICATION = "1.2.840.10008.3.1.2.3.5";
		public const System.String ModalityPeformedProcedureStepNotification = "1.2.840.10008.3.1.2.3.5";
		public const System.String MPPS_RETRIEVE = "1.2.840.10008.3.1.2.3.4";
		public const System.String ModalityPeformedProcedureStepRetrieve = "1.2.840.10008.3.1.2.3.4";
		public const System.String PATIENT_QR_FIND = "1.2.840.10008.5.1.4.1.2.1.1";
		public const System.String PatientQueryRetrieveFind = "1.2.840.10008.5.1.4.1.2.1.1";
		public const System.String PATIENT_QR_MOVE = "1.2.840.10008.5.1.4.1.2.1.2";
		public const System.String PatientQueryRetrieveMove = "1.2.840.10008.5.1.4.1.2.1.2";
		public const System.String STUDY_QR_FIND = "1.2.840.10008.5.1.4.1.2.2.1";
		public const System.String StudyQueryRetrieveFind = "1.2.840.10008.5.1.4.1.2.2.1";
		public const System.String STUDY_QR_MOVE = "1.2.840.10008.5.1.4.1.2.2.2";
		public const System.String StudyQueryRetrieveMove = "1.2.840.10008.5.1.4.1.2.2.2";
		public const System.String US_RET = "1.2.840.10008.5.1.4.1.1.6";
		public const System.String STORAGE_COMMIT_PULL = "1.2.840.10008.1.20.1";
		public const System.String StorageCommitPull = "1.2.840.10008.1.20.1";
		
		/// <summary>
		/// Returns the constant name whose value equals uid, e.g.
		/// getName("1.2.840.10008.5.1.4.1.1.2") gives "CTImage"; the comparison is exact string
		/// equality, so a difference in case or extra whitespace defeats it.
		/// </summary>
		public static System.String getName(System.String uid)
		{
			System.Reflection.FieldInfo[] fields = typeof(StandardSOPClasses).GetFields();
			try
			{
				for (int i = 0; i < fields.Length; i++)
				{
					// GetValue(null) reads the const value; a null uid never equals it, so a null
					// argument falls through and comes back as null.
					if (fields[i].GetValue(null).Equals(uid))
						return fields[i].Name;
				}
			}
			catch (System.UnauthorizedAccessException e)
			{
                // A reflection access failure is passed to SupportClass.WriteStackTrace with
                // Console.Error and the method still returns uid rather than throwing.
                SupportClass.WriteStackTrace(e, Console.Error);
			}
			return uid;
		}
		
		/// <summary>
		/// Reverse of getName: returns the value of the constant named name, matched
		/// case-sensitively, e.g. lookup("CTImage") yields "1.2.840.10008.5.1.4.1.1.2" while
		/// lookup("ctimage") returns "ctimage" unchanged.
		/// </summary>
		public static System.String lookup(System.String name)
		{
			System.Reflection.FieldInfo[] fields = typeof(StandardSOPClasses).GetFields();
			try
			{
				for (int i = 0; i < fields.Length; i++)
				{
					if (fields[i].Name.Equals(name))
						return fields[i].GetValue(null).ToString();
				}
			}
			catch (System.UnauthorizedAccessException e)
			{
                SupportClass.WriteStackTrace(e, Console.Error);
			}
			// Because the input is the fallback, a result equal to the argument is the only sign
			// that no constant matched.
			return name;
		}
	}
}
