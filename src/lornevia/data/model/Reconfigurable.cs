namespace lornevia.data.model
{
   using Stack = java.util.Stack;

   /// <summary>
   /// Interface for regeneratable data object.
   /// </summary>
   public interface Reconfigurable
   {
      /// <summary>
      /// Rebuilds the object; the path stack tracks the traversal through nested objects.
      /// </summary>
      void reconfigure(Stack path);
      bool isReconfigured();
      void invalidate();
   }
}
