/*
 * Adapts an ActiveNavigatorExpanderHandler delegate to the ActiveNavigator.Expander interface,
 * passing each expand call's parent entity and source navigator straight to it.
 */
namespace lornevia.data.model
{
    public class ActiveNavigatorExpander : lornevia.util.AbstractEventDeputy, ActiveNavigator.Expander
    {
      public ActiveNavigatorExpander(ActiveNavigatorExpanderHandler handler) : base(handler)
      {
      }

      public virtual void expand(DataEntity parent, ActiveNavigator source)
      {
         ((ActiveNavigatorExpanderHandler)(object)handler)(parent, source);
      }
   }
}
