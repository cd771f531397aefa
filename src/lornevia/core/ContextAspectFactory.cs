/*
 * Extends Context with binding aspects to data-sets, optionally by hint, unbinding by source,
 * service lookup by name, and registering aspect factories.
 */
namespace lornevia.core
{
   using Context = lornevia.data.model.Context;
   using DataSet = lornevia.data.model.DataSet;

   public interface ContextAspectFactory : Context
   {
      ContextAspect bind(DataSet source);
      ContextAspect bind(DataSet source, string hint);

      void unbind(DataSet source);

      object get(string service);
      void add(ContextAspect.Factory factory);
   }
}
