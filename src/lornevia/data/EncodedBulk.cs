namespace lornevia.data
{
   using Bulk = lornevia.data.model.Bulk;

   /// <summary>
   /// Interface describing bulk data objects.
   /// </summary>
   public interface EncodedBulk : Bulk
   {
      /// <summary>
      /// Every encoded bulk states the transfer syntax its data uses.
      /// </summary>
      string getTransferSyntax();
   }
}
