/*
 * Declares a cursor over a tree of records that moves to the root, the parent or a child by id,
 * and reads the current record's tags, attributes and child ids.
 */
namespace lornevia.data
{
   public interface DirectoryReader
   {
      string name();
      object record();

      void moveToRoot();
      void moveToParent();
      void moveToChild(object id);

      object getAttribute(int tag);
      int[] tags();
      object[] childRecords();

      bool isSameRecord(object id);
   }
}
