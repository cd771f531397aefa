namespace java.lang
{
   /// <summary>
   /// Models an object providing an iterator over its elements.
   /// </summary>
   public interface Iterable
   {
      /// <summary>
      /// Returns a java.util.Iterator rather than an IEnumerable, so implementers stay on the J#
      /// collection model.
      /// </summary>
      java.util.Iterator iterator();
   }
}
