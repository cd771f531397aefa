/*
 * Main-menu event that carries only its source menu, marking a visibility change.
 */
namespace lornevia.application.ui.mainmenu.events
{
	public class MainMenuVisibilityEvent : lornevia.application.ui.mainmenu.events.MainMenuEvent 
	{
		public MainMenuVisibilityEvent(MainMenu mainMenu):base(mainMenu)
		{
		} /*new*/
	} /*MainMenuVisibilityEvent*/
}
