/*
 * Declares an aspect bound to a host data-set that reports its host and the factory behind it, and
 * can unbind itself.
 */
namespace lornevia.core
{
   using DataSet = lornevia.data.model.DataSet;

   public interface ContextAspect
   {
      DataSet host();
      ContextAspectFactory factory();
      void unbind();

      /// <summary>
      /// Models an factory for context aspects.
      /// </summary>
      public interface Factory
      {
         /// <summary>
         /// Builds an aspect from a moniker string, the host data-set and the owning factory.
         /// </summary>
         ContextAspect instantiate(
            string moniker, DataSet host, ContextAspectFactory factory);
      }
   }
}
