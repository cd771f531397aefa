namespace lornevia.data.model
{
   using xpath = lornevia.xml.xpath;

   /// <summary>
   /// Navigator for active data-set structures.
   /// </summary>
   public delegate void ActiveNavigatorExpanderHandler(
      DataEntity parent, ActiveNavigator source);
}
