/*
 * Declares a tag-keyed dictionary that returns the name, value representation and maximum
 * occurrence for each tag, and extends AtomicUpdateable for grouped updates.
 */
namespace lornevia.data.dicom
{
   public interface Dictionary : lornevia.util.AtomicUpdateable
   {
      bool contains(int tag);
      string getName(int tag);
      ValueRepresentation getVR(int tag);
      int getMaxOccurs(int tag);
      void addEntry(int tag, string name,
         ValueRepresentation vr, int minOccurs, int maxOccurs);
   }
}
