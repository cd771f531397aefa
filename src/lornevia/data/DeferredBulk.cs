namespace lornevia.data
{
   using lornevia.util;

   /// <summary>
   /// Interface for deferred bulk retrieval mechanism.
   /// </summary>
   public interface DeferredBulk : EncodedBulk, BulkReferable
   {
      /// <summary>
      /// Starts retrieval; completion is reported through the returned AsyncResult.
      /// </summary>
      AsyncResult provide();
      string getFileName();
   }
}
