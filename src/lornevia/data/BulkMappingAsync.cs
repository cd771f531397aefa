namespace lornevia.data
{
   /// <summary>
   /// Interface for asynchronous bulk mapping object.
   /// </summary>
   public interface BulkMappingAsync
   {
      /// <summary>
      /// The mapping arrives later through the reader or writer callback, encoded in the requested
      /// transfer syntax.
      /// </summary>
      void obtain(Reader reader, string syntax);
      void obtain(Writer writer, string syntax);

      bool canRead();
      bool canWrite();

      /// <summary>
      /// Event handler for mapping availability.
      /// </summary>
      public interface Reader
      {
         /// <summary>
         /// Called once a mapping can be read; source is the requesting object.
         /// </summary>
         void available(BulkMappingAsync source, BulkMapping map);
      }

      /// <summary>
      /// Event handler for mapping access.
      /// </summary>
      public interface Writer
      {
         /// <summary>
         /// Called once a mapping can be written; source is the requesting object.
         /// </summary>
         void available(BulkMappingAsync source, BulkMapping map);
      }
   }
}
