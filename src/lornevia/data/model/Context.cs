namespace lornevia.data.model
{
   /// <summary>
   /// Marks an object that owns aspects on data-sets. Aspects are kept per context and the
   /// contexts are matched by reference (see DataSet.aspects).
   /// </summary>
   public interface Context
   {
   }
}
