/*
 * A HierarchicalStateChange subtype that only passes its transition type on to the base.
 */
namespace lornevia.data.model
{
    public class ChildrenStateChange : HierarchicalStateChange
   {
      public ChildrenStateChange(StateTransition type) : base(type)
      {
      }
   }

}
