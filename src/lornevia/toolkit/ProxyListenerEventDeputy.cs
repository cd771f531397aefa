/*
 * Adapts a ProxyListenerEventHandler to Proxy.Listener by forwarding each message passed to
 * occurred to the handler held by the base class.
 */
namespace lornevia.toolkit
{

using AbstractEventDeputy = lornevia.util.AbstractEventDeputy;

public class ProxyListenerEventDeputy : AbstractEventDeputy, Proxy.Listener
{
  public ProxyListenerEventDeputy(ProxyListenerEventHandler handler) : base(handler)
  {
  }

  public virtual void occurred(Proxy.Message message)
  {
    ((ProxyListenerEventHandler)(object)handler).Invoke(message);
  }
}

} // namespace lornevia.toolkit
