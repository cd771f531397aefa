namespace lornevia.data
{
   /// <summary>
   /// Interface describing bulk data references.
   /// </summary>
   /// <remarks>
   /// A bulk collateral can be referenced by mean of a
   /// fully qualified file-name.
   /// </remarks>
   public interface BulkReferable
   {
      /// <summary>
      /// Returns the fully qualified file name of the bulk collateral.
      /// </summary>
      string getFileName();
   }
}
