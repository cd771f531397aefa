namespace lornevia.core
{
   /// <summary>
   /// Models an object capbale of attaching & detaching from/to
   /// a pin.
   /// </summary>
   public interface Attachable
   {
      /// <summary>
      /// Called when this object is attached to the given pin; paired with detached for the same
      /// pin.
      /// </summary>
      void attached(Pin pin);
      void detached(Pin pin);
   }
}
