namespace lornevia.core
{
   /// <summary>
   /// Marks an actor that has a view of its own: a control, page or dialog that can be placed on
   /// a page (the page stacker's PAGE port takes only viewables).
   /// </summary>
   public interface Viewable
   {
   }
}
