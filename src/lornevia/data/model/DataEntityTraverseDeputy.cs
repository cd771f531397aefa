/*
 * Adapts a DataEntityTraverseHandler delegate to DataEntity.TraverseHandler, forwarding the
 * entity, relay object and path list and returning the delegate's result unchanged.
 */
namespace lornevia.data.model
{
   public class DataEntityTraverseDeputy : lornevia.util.AbstractEventDeputy, DataEntity.TraverseHandler
   {
      public DataEntityTraverseDeputy(DataEntityTraverseHandler handler) : base(handler)
      {
      }

      public virtual object handle(DataEntity entity, object relay, java.util.List path)
      {
         return ((DataEntityTraverseHandler)handler)(entity, relay, path);
      }
   }

}
