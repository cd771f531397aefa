namespace lornevia.data.model
{
   /// <summary>
   /// Event-handler for data-attribute object.
   /// </summary>
   public delegate void DataAttributeEventHandler(DataAttribute sender);
}
