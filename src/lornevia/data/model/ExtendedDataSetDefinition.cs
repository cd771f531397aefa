namespace lornevia.data.model
{
   /// <summary>
   /// Interface for active data-set structures
   /// Active datasets have a special structure in that they may
   /// comprise multiple grameal definitions.
   /// </summary>
   public interface ExtendedDataSetDefinition : DataSetDefinition, ModuleDefinition,
      Collectable, Reconfigurable, java.lang.Iterable
   {
      /// <summary>
      /// Both collections hold ranked entries for the active data-set.
      /// </summary>
      java.util.Collection getRankedDataSetDefinitions();
      java.util.Collection getRankedModuleDefinitions();
   }
}
