namespace lornevia.util
{
   /// <summary>
   /// Prototype for a comparator.
   /// </summary>
   /// 
   /// <remarks>
   /// Direct representation of the java.util.Comparator interface: 
   /// 
   /// int compare(object o1, object o2)
   /// 
   /// </remarks>
   public delegate int ComparatorHandler(object o1, object o2);
}
