/*
 * Adapts a DataAttributeEventHandler delegate to DataAttribute.ChangeListener, invoking it with
 * the sending attribute on each occurred call.
 */
namespace lornevia.data.model
{
    public class DataAttributeEventDeputy : lornevia.util.AbstractEventDeputy, DataAttribute.ChangeListener
   {
      public DataAttributeEventDeputy(DataAttributeEventHandler handler) : base(handler)
      {
      }

      public virtual void occurred(DataAttribute sender)
      {
         ((DataAttributeEventHandler)handler)(sender);
      }
   }

}
