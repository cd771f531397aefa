using lornevia.util;
using lornevia.toolkit;

namespace lornevia.toolkit
{
	public class ProxyErrorEventDeputy : AbstractEventDeputy, Proxy.ErrorHandler
	{

		public ProxyErrorEventDeputy(ProxyListenerEventHandler handler) : base(handler)
		{}

		/// <summary>
		/// Forwards the error to the wrapped handler, which must be a ProxyErrorEventHandler or the
		/// cast throws; its result says whether the error was handled.
		/// </summary>
		public virtual bool handled(Proxy.Error error)
		{ bool flag = ((ProxyErrorEventHandler) handler).Invoke(error);
		  return flag;
		}
	}
}
