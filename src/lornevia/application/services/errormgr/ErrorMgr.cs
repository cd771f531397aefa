using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using java.util;

namespace lornevia.application.services.errormgr
{
	/// <summary>
	/// Summary description for ErrorMgr.
	/// </summary>
	public class ErrorMgr : lornevia.application.core.interfaces.ErrorManager, Service, Logger.Handler
	{
		/// <summary>
		/// Built eagerly when the class is first used, so getInstance never returns null.
		/// </summary>
		private static readonly ErrorMgr singleton = new ErrorMgr();

		/// <summary>
		/// private, prevents any construction
		/// </summary>
		private ErrorMgr()
		{
		}

		// singleton access method
		// this is the only accessor for getting the ErrorManager
		public static ErrorManager getInstance()
		{
			return singleton;
		}

		
		public virtual void register(string name, object o)
		{
		}

		public virtual void unRegister(string name)
		{
		}

		// logger hanlder implementation

		public virtual void handle(object message)
		{
            // LogMessage instances are picked out, but nothing is done with them yet.
            if (message is LogMessage)
            {
                
            }
		}


		// service implementation

		public virtual void start()
		{
			// Add handle to Logger

			Logger logger = Log.getLogger();

			// With no logger present, start and stop do nothing rather than throw.
			if (logger != null) 
			{
				logger.addHandler(this);
			}
		}

		public virtual void stop()
		{
			// Remove handle
			Logger logger = Log.getLogger();

			if (logger != null) 
			{
				// The same singleton instance is removed that start added.
				logger.removeHandler(this);
			}
		}
	}
}
