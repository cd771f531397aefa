using lornevia.c4.services;
using lornevia.c4.utilities;
using Logger = lornevia.application.core.interfaces.Logger;
using Host = lornevia.c4.Host;
using Product = lornevia.c4.Product;

namespace lornevia.application.plugin
{
	public partial class LoggerInterceptor
	{
		/// <summary>
		/// Follows the current host (the "#Host" moniker) to its LoggingService, and takes the
		/// application logger ("@Application.Logger") as the fallback when it is another logger
		/// than this tree; the spooled messages go to that logger once it is there.
		/// </summary>
		private static void updateInner()
		{
			lock (spooler)
			{
				Host currentHost = (Host) MonikerMgr.Get("#Host");
				if (currentHost != host)
				{
					host = currentHost;
					product = (Product) MonikerMgr.Get("#Product");
					service = null;
					if (host != null)
					{
						try
						{
							lornevia.c4.Context context = (product is Host) ? (lornevia.c4.Context) Result.resolve(((Host) product).getContext()) : null;
							service = (LoggingService) Result.resolve(host.getService("LoggingService", context));
						}
						catch (System.Exception)
						{
							service = null;
						}
					}
				}
				if (logger == null && lornevia.core.ContextBroker.isBound("@Application.Logger"))
				{
					object bound = lornevia.core.ContextBroker.bindToObject("@Application.Logger");
					if (bound is Logger && !(bound is LoggerInterceptor))
					{
						logger = (Logger) bound;
						spooler.setLogger(logger.getRootLogger());
					}
				}
			}
		}
	}
}
