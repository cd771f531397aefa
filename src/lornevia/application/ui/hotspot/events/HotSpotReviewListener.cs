/*
 * Declares the callback for hot spot review events, delivered through occurred.
 */
using java.util;
using com.ms.vjsharp.cor;

namespace lornevia.application.ui.hotspot.events
{
  [JavaInterfaces("1;java/util/EventListener;")]
  [JavaInterface()]
  public interface HotSpotReviewListener : EventListener
  {
    void occurred(HotSpotReviewEvent e);
  }
}
