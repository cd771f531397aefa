namespace lornevia.data.model
{
   /// <summary>
   /// Marks a bulk data value held by a BulkAttribute. The kinds of bulk (deferred, mapped,
   /// streamed) are told apart by the interfaces they also implement.
   /// </summary>
   public interface Bulk
   {
   }
}
