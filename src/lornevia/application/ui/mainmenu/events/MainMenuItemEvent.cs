/*
 * Main-menu event that carries one menu item's data set along with its source menu.
 */
using com.ms.vjsharp.cor;
using lornevia.data.model;

namespace lornevia.application.ui.mainmenu.events
{
	public class MainMenuItemEvent : lornevia.application.ui.mainmenu.events.MainMenuEvent 
	{
		public MainMenuItemEvent(MainMenu mainMenu, DataSet menuItem):base(mainMenu)
		{
			this.menuItem=menuItem;
		} /*new*/

		/// <summary>
		/// Returns the data set given at construction, unchanged.
		/// </summary>
		public virtual DataSet getMenuItem()
		{
			return this.menuItem;
		} /*getMenuItem*/

		[JavaFlags(0)]
		public DataSet menuItem;
	}
}
