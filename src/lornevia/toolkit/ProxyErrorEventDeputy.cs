using lornevia.util;
using lornevia.toolkit;

namespace lornevia.toolkit
{
	public class ProxyErrorEventDeputy : AbstractEventDeputy, Proxy.ErrorHandler
	{

		public ProxyErrorEventDeputy(ProxyErrorEventHandler handler) : base(handler)
		{}

		/// <summary>
		/// Forwards the error to the wrapped ProxyErrorEventHandler; its result says whether the error
		/// was handled.
		/// </summary>
		public virtual bool handled(Proxy.Error error)
		{ bool flag = ((ProxyErrorEventHandler) handler).Invoke(error);
		  return flag;
		}
	}
}
