/*
 * Adapts an AsyncResultEventHandler delegate into an AsyncResult.Listener whose equality and hash
 * follow the wrapped handler.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.util
{
	public class AsyncResultEventDeputy : AbstractEventDeputy, AsyncResult.Listener
	{
		public AsyncResultEventDeputy(AsyncResultEventHandler handler) : base(handler)
		{
		}

		public virtual void completed(AsyncResult result)
		{
			((AsyncResultEventHandler)handler).Invoke(result);
		}
	}
}
