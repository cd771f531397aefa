namespace lornevia.data
{
   /// <summary>
   /// Interface for streaming bulk data encapsulation.
   /// </summary>
   public interface BulkStreaming : EncodedBulk, BulkReferable
   {
      /// <summary>
      /// Gives both the backing file name and a stream over the bulk data.
      /// </summary>
      string getFileName();
      BulkStream getStream();
   }
}
