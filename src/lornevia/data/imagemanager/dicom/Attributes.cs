namespace lornevia.data.imagemanager.dicom
{
  /// <summary>
  /// Tags of the DICOM attributes the query/retrieve service reads.
  /// </summary>
  public sealed class Attributes {
    /// <summary>Query/Retrieve Level (0008,0052).</summary>
    public const int RETRIEVE_LEVEL = 0x00080052;
    /// <summary>Patient's Name (0010,0010).</summary>
    public const int PATIENTS_NAME = 0x00100010;
    /// <summary>Patient ID (0010,0020).</summary>
    public const int PATIENT_ID = 0x00100020;
  }
}
