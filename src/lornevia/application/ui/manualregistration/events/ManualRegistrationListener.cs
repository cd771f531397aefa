using java.util;
using com.ms.vjsharp.cor;

namespace lornevia.application.ui.manualregistration.events
{
  /**
   * Listener to events associated with the Manual Registration GUI.
   */
  [JavaInterface()]
  [JavaInterfaces("1;java/util/EventListener;")]
  public interface ManualRegistrationListener : EventListener
  {
    /// <summary>
    /// Called once for each manual registration event.
    /// </summary>
    void occurred(ManualRegistrationEvent e);
  }
}
