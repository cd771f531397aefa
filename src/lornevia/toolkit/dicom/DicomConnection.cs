/*
 * Declares an empty connection class with only a parameterless constructor.
 */
using lornevia.toolkit;

namespace lornevia.toolkit.dicom
{
   public class DicomConnection
   {

      public DicomConnection()
      {
      }
   }
}
