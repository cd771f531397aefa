namespace lornevia.data.model
{
   /// <summary>
   /// Interface describing a named schema definition.
   /// </summary>
   public interface SchemaDefinition
   {
      /// <summary>
      /// Returns the name of the schema.
      /// </summary>
      string getName();
   }
}
