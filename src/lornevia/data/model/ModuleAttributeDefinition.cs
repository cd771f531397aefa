namespace lornevia.data.model
{
   using Mandatoriness = lornevia.data.dicom.Mandatoriness;

   /// <summary>
   /// Interface describing an attribute of a module of a dicom entity.
   /// </summary>
   public interface ModuleAttributeDefinition : EntityDefinition
   {
      /// <summary>
      /// Links an attribute definition to its mandatoriness within a module.
      /// </summary>
      AttributeDefinition getAttributeDefinition();
      Mandatoriness getMandatoriness();
   }
}
