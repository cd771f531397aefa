using java.util;
using com.ms.vjsharp.cor;


namespace lornevia.application.ui.mainmenu.events
{
  /**
   * Listener to events associated with the main menu.
   */
  [JavaInterface()]
  [JavaInterfaces("1;java/util/EventListener;")]

  public interface MainMenuListener : EventListener
  {
    /// <summary>
    /// Called once for each main menu event.
    /// </summary>
    void occurred(MainMenuEvent e);
  }
}
