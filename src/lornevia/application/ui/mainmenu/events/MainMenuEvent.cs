using java.util;

namespace lornevia.application.ui.mainmenu.events
{
	/// <summary>
	/// Base of the main-menu events; the MainMenu that raised the event is the event source.
	/// </summary>
	public abstract class MainMenuEvent : java.util.EventObject
	{
		public MainMenuEvent(MainMenu mainMenu):base(mainMenu)
		{
		} /*new*/

		/// <summary>
		/// Creates a new generic "MemberwiseClone" that is the same type as the calling object
		/// </summary>
		public override object MemberwiseClone()
		{
			// The J# clone check runs before the shallow copy.
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		} /*MemberwiseClone*/
	} /*MainMenuEvent*/
}
