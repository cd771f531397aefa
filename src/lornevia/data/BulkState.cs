namespace lornevia.data
{
   /// <summary>
   /// Interface describing bulk state representation.
   /// </summary>
   public interface BulkState
   {
      /// <summary>
      /// The state is an opaque byte array in Java signed-byte form.
      /// </summary>
      sbyte[] getState();
   }
}
