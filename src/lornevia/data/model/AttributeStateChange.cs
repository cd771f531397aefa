/*
 * Records a state transition for one attribute, passing its tag to ContentStateChange and keeping
 * the AttributeDefinition so callers can read it through definition() or Definition.
 */
namespace lornevia.data.model
{
    public class AttributeStateChange : ContentStateChange
   {
      private AttributeDefinition _definition;	// for guaranteed availabity

      public AttributeStateChange(StateTransition type, AttributeDefinition dad) : base(type, dad.getTag())
      {
           this._definition = dad;
      }

      public virtual AttributeDefinition definition()
      {
         return _definition;
      }
      public virtual AttributeDefinition Definition
      {
          get
          {
              return definition();
          }
      }
   }

}
