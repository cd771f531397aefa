namespace lornevia.data
{
   using Context = lornevia.data.model.Context;
   using DataSet = lornevia.data.model.DataSet;
   using AsyncResult = lornevia.util.AsyncResult;

   /// <summary>
   /// Interface description for bulk in-memory representation.
   /// </summary>
   /// 
   /// <seealso cref="lornevia.data.model.BulkCollateral" />
   ///
   /// <seealso cref="MemoryBulk.Supplier" />
   public interface MemoryBulk
   {
      /// <summary>
      /// In-memory bulk that must be loaded before use and can be marked stale.
      /// </summary>
      bool canRead();
      bool canWrite();

      void load();
      void unload();

      /// <remarks>
      /// Tests for validity of memory.
      /// </remarks>
      /// <returns>
      /// true if valid and operation can proceed.
      /// </returns>
      bool isLoaded();

      /// <summary>
      /// Sets/clears invalid state of memory.
      /// </summary>
      void stale(bool state);

      /// <summary>
      /// Asynchronous; the returned result completes once the memory is available.
      /// </summary>
      AsyncResult obtain(DataSet options, bool @readonly);

      bool canImport();
      /// <summary>
      /// Check canImport first; loads the memory from an existing mapping.
      /// </summary>
      AsyncResult importMapping(
         BulkMapping mapping, DataSet options, bool @readonly);

      /// <summary>
      /// The supplier is notified when memory is required, fails or is disposed.
      /// </summary>
      void setSupplier(Supplier source);
      Context context();

      /// <summary>
      /// Models an abstract mechanism to attach a given memory bulk
      /// block of a given data-set.
      /// </summary>
      ///
      /// <seealso cref="MemoryBulk" />
      public interface Supplier
      {
         /// <summary>
         /// Asked when a host data-set needs this memory; the returned flag tells whether the
         /// supplier handles it.
         /// </summary>
         bool required(MemoryBulk source, DataSet host, DataSet options);
         void failure(MemoryBulk source, DataSet host);
         void disposed(MemoryBulk source, DataSet host);
      }
   }
}
