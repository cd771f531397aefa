using com.ms.vjsharp.cor;
using lornevia.imaging.viewer;

namespace lornevia.application.ui.patientinformation
{
  /**
   * Provides access to Patient Information Dialog functionality.
   */
  [JavaInterface()]
  public interface PatientInformationDialogUI
  {
    /// <summary>
    /// Refreshes the patient details shown, using the given viewer.
    /// </summary>
    void updatePatientInfo(Viewer viewer);
  }
}
