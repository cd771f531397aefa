namespace lornevia.util
{
   /// <summary>
   /// Runnable event handler prototype.
   /// </summary>
   public delegate void RunnableHandler();
}
