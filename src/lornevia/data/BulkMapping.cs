namespace lornevia.data
{
   /// <summary>
   /// Interface described a mechanism to gain direct access 
   /// to bulk data representation.
   /// </summary>
   /// <remarks>
   /// In addition to gaining access to bulk data representation,
   /// such a mechanism allows for configuration & constructions
   /// overrides.
   /// </remarks>
   public interface BulkMapping : EncodedBulk, BulkReferable
   {
      /// <summary>
      /// Direct access to the mapped bulk data, limited to the file region given by offset and
      /// length.
      /// </summary>
      bool canRead();
      bool canWrite();

      string getFileName();

      int getOffset();
      int getLength();

      /// <summary>
      /// Returns a raw address into the mapping; pair each obtain with releaseAddress.
      /// </summary>
      long obtainAddress();
      void releaseAddress();
   }
}
