namespace lornevia.data.model
{
   /// <summary>
   /// Interface describing a named definition belonging to an infoset.
   /// </summary>
   public interface EntityDefinition
   {
      /// <summary>
      /// Exposes each value both through a getter method and through a property.
      /// </summary>
      string getName();
      string getQName();
      Infoset getInfoset();

      string Name { get; }
      string LocalName { get; }
      Infoset Infoset { get; }
   }
}
