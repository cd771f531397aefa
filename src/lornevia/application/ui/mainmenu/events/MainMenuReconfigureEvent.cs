/*
 * Main-menu event that carries only its source menu, marking reconfiguration.
 */
namespace lornevia.application.ui.mainmenu.events
{
	public class MainMenuReconfigureEvent : lornevia.application.ui.mainmenu.events.MainMenuEvent 
	{
		public MainMenuReconfigureEvent(MainMenu mainMenu):base(mainMenu)
		{
		} /*new*/
	}
}
