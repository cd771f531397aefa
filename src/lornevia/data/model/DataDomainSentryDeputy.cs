/*
 * Adapts a DataDomainSentryQualifier delegate to DataDomainSentry.Qualifier: belongs forwards the
 * dataset and its parent and returns the delegate's answer, while state-change notifications are
 * ignored.
 */
namespace lornevia.data.model
{
    public class DataDomainSentryDeputy : lornevia.util.AbstractEventDeputy, DataDomainSentry.Qualifier
   {
      public DataDomainSentryDeputy(DataDomainSentryQualifier handler) : base(handler)
      {
      }

      public virtual void occurred(object source, StateChangeEvent @event)
      {
      }

      public virtual bool belongs(DataSet dataset, DataSet parent)
      {
         return ((DataDomainSentryQualifier)handler)(dataset, parent);
      }
   }

}
