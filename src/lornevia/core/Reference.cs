namespace lornevia.core
{
   /// <summary>
   /// Hands out keys that are unique within the process, for data set entries that live only at run time
   /// (never stored, never read from a template). They lie in the transient tag range
   /// (AttributeDefinition.TRANSIENT_TAG bits set), above the keys that AttributeDefinition hands out.
   /// </summary>
   public sealed class Reference
   {
      private static int last = unchecked((int)0xC0010000);

      public static int alloc()
      {
         return System.Threading.Interlocked.Increment(ref last);
      }
   }
}
