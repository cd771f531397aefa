namespace lornevia.core
{
   /// <summary>
   /// Marks an object that can be shown: a control, or a model whose view is a control. A port that collects
   /// what a page shows requires this type (PageStacker's page port).
   /// </summary>
   public interface Viewable
   {
   }
}
