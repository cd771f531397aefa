namespace lornevia.util
{
   /// <summary>
   /// Interface boundary for atomic updating of objects.
   /// </summary>
   /// 
   public interface AtomicUpdateable
   {
      /// <summary>
      /// beginUpdate and endUpdate are expected to come in pairs around a batch of changes.
      /// </summary>
      void beginUpdate();
      void endUpdate();
   }
}
