namespace lornevia.data.model
{
   /// <summary>
   /// Interface of module definition
   /// </summary>
   ///
   /// <see cref="DeclaredModuleDefinition"/>
   /// <see cref="ProxyModuleDefinition"/>
   public interface ModuleDefinition : EntityDefinition, java.lang.Iterable
   {
      /// <summary>
      /// Number of attribute definitions in the module.
      /// </summary>
      int size();
      bool contains(AttributeDefinition dad);
   }

   /// <summary>
   /// Interface for a mutable module definition.
   /// </summary>
   /// <seealso cref="lornevia.data.model.DeclaredModuleDefinition"/>
   public interface MutableModuleDefinition
   {
      /// <summary>
      /// Adds an attribute together with its mandatoriness for this module.
      /// </summary>
      void add(AttributeDefinition dad,
               lornevia.data.dicom.Mandatoriness mandatoriness);
   }

   /// <summary>
   /// Interface describing rank assignment of a structural entity
   /// with respect to an active data-set.
   /// </summary>
   public interface RankedModuleDefinition
   {
      /// <summary>
      /// Pairs a module with its rank inside an active data-set.
      /// </summary>
      ModuleDefinition getModuleDefinition();
      lornevia.data.dicom.ModuleRank getRank();
   }
}
