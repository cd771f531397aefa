namespace lornevia.data.model
{
   /// <summary>
   /// Event-handler prototype for infoset (schema) changes.
   /// </summary>
   public delegate void InfosetEventHandler(Infoset sender);
}
