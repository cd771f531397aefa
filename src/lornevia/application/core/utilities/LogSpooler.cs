namespace lornevia.application.core.utilities
{
	using System;
	using java.util;
	
	using Logger = lornevia.application.core.interfaces.Logger;

	/// <summary>
	/// Holds log messages while no Logger backend is set and replays them one per work-procedure
	/// step once one is attached.
	/// </summary>
	public class LogSpooler
	{

		/// <summary>
		/// Default max spool size.
		/// </summary>
		private const int DEFAULT_MAX_SPOOL_SIZE = 1000;

		/// <summary>
		/// Message spool structure.
		/// </summary>
		private class Message
		{
            public String name;          /* The Logger name */
            public Logger.Level level;   /* The log level */
            public Object message;       /* The message */
			/// <summary>
			/// Constructor creating new spool message structure.
			/// </summary>
			/// <param name="name">name</param>
			/// <param name="level">level</param>
			/// <param name="message">message</param>

			public Message(String name, Logger.Level level, Object message)
			{
				this.name = name;
				this.level = level;
				this.message = message;
			}
		}

		/// <summary>
		/// Listener class for the work procedure.
		/// </summary>
		public class FlushListener: WorkProcedure.Listener
		{
			public virtual void  run(WorkProcedure sender)
			{
				outerInstance.flushNext();
			}
			public FlushListener(LogSpooler enclosingInstance)
			{
				outerInstance = enclosingInstance;
			}
			private LogSpooler outerInstance;
		}

		/// <summary>
		/// Work procedure for flushing.
		/// </summary>
		private readonly lornevia.application.core.utilities.WorkProcedure.Listener workProcListener;

		/// <summary>
		/// Max message structures allowed (prevents memory problems).
		/// </summary>
        private int max;

		/// <summary>
		/// The spool containing Message structures.
		/// </summary>
        private List spool;

		/// <summary>
		/// Shows whether overflow happened most probably triggered by an error!
		/// </summary>
        private bool overflow;

		/// <summary>
		/// The spool level.
		/// </summary>
        private Logger.Level level;

		/// <summary>
		/// The list of message handlers (created from SpoolWrapper).
		/// </summary>
        private List handlers;

		/// <summary>
		/// Logger instance to pump into.
		/// </summary>
        private Logger logger;

		/// <summary>
		/// Reference to the work procedure.
		/// </summary>
        private WorkProcedure workProc;

		/// <summary>
		/// Constructor for creating a new spool using default size.
		/// </summary>
		public LogSpooler():this(DEFAULT_MAX_SPOOL_SIZE)
		{
		}

		/// <summary>
		/// Constructor for creating a new spool using a specific size.
		/// 
		/// @param max max messages held by spool
		/// </summary>
		public LogSpooler(int max)
		{
			// The listener is created before the work procedure because the procedure is built
			// with it.
			workProcListener = new FlushListener(this);

			// store attributes & create necessary vars
			this.max = max;
			spool = new ArrayList();
			overflow = false;
			level = Logger.Level.ALL;
			handlers = new ArrayList();
			logger = null;
			// create work orc for flushing
			workProc = new WorkProcedure(workProcListener, 100);
			// Flushing stays off until a logger is set and flush starts it.
			workProc.active(false);
		}

		/// <summary>
		/// Sets a Logger backend, even with this NULL (removes backend).
		/// 
		/// @param logger logger to set or NULL to remove
		/// </summary>
		public virtual void  setLogger(Logger logger)
		{
			this.logger = logger;
			// Setting a logger starts replay of anything spooled; setting null only stops new
			// messages reaching a backend.
			flush();
		}

		/// <summary>
		/// Returns the Logger backend.
		/// 
		/// @return Logger returns logger if set, else null
		/// </summary>
		public virtual Logger getLogger()
		{
			return logger;
		}

		/// <summary>
		/// Entry point for all log messages!
		/// 
		/// @param name logger name
		/// @param level log level
		/// @param message message
		/// </summary>
		public virtual void  log(System.String name, Logger.Level level, System.Object message)
		{
            if (logger != null)
            {
                // The root's messages (no name) go to the backend's root, which is the logger set here.
                Logger namedLogger = (name.Length == 0) ? logger : logger.getLogger(name);
                log(namedLogger, level, message);
            }
            else
            {
                // Oldest messages are dropped to leave room for one more; with max 1000 and 1000
                // spooled, one is removed before adding.
                while (spool.size() > max - 1)
                {
                    spool.remove(0);
                    overflow = true;
                }
                spool.add(new Message(name, level, message));
            }
		}

		/// <summary>
		/// Logs to the logger with the specified name at the specified log level.
		/// 
		/// @param log logger name
		/// @param level log level
		/// @param message message
		/// </summary>
		private void  log(Logger logger, Logger.Level level, System.Object message)
        {
            // A level outside these seven, including ALL, is silently dropped.
            if (level == lornevia.application.core.interfaces.Logger.Level.DEBUG)
            {
                logger.debug(message);
            }
            else if (level == lornevia.application.core.interfaces.Logger.Level.PERFORMANCE)
            {
                logger.performance(message);
            }
            else if (level == lornevia.application.core.interfaces.Logger.Level.INFO)
            {
                logger.info(message);
            }
            else if (level == lornevia.application.core.interfaces.Logger.Level.AUDIT)
            {
                logger.audit(message);
            }
            else if (level == lornevia.application.core.interfaces.Logger.Level.WARNING)
            {
                logger.warning(message);
            }
            else if (level == lornevia.application.core.interfaces.Logger.Level.ERROR)
            {
                logger.error(message);
            }
            else if (level == lornevia.application.core.interfaces.Logger.Level.FATAL)
            {
                logger.fatal(message);
            }
        }

		/// <summary>
		/// This method starts the flushing process.
		/// </summary>
		private void  flush()
		{
            // only flush if work proc isn't already active, the spool isn't empty and a logger is set
            if ((!workProc.isActive()) && (spool.size() > 0) && (logger != null))
            {
                // These notices go straight to the backend, so they appear before any replayed
                // message.
                logger.getRootLogger().warning("Flushing spooled messages, dates & times are not original.");
                if (overflow)
                {
                    logger.getRootLogger().warning("Spool had overflowed, some messages will not be reported.");
                    overflow = false;
                }
                // Each later work-procedure step calls flushNext, which sends one message at a
                // time.
                workProc.active(true);
            }
		}

		/// <summary>
		/// This method flushes a single message from the spool to the logger backend.
		/// </summary>
		private void  flushNext()
		{
            if (spool.size() > 0)
            {
                // retrieve the first message
                Message msg = (Message)spool.get(0);

                if (logger != null)
                {
                    // log & remove the message
                    spool.remove(0);
                    // A message handed to the backend clears the overflow flag so the notice is
                    // not repeated on a later flush.
                    overflow = false;

                    // log message to named logger
                    Logger namedLogger = (msg.name.Length == 0) ? logger : logger.getLogger(msg.name);
                    // The named logger's level is raised to ALL for the replay so the spooled
                    // message is not filtered, then restored.
                    Logger.Level currentLevel = namedLogger.getLevel();
                    namedLogger.setLevel(Logger.Level.ALL);
                    namedLogger.warning("Following message is a spooled message, data and time are not original...");
                    log(namedLogger, msg.level, msg.message);
                    namedLogger.setLevel(currentLevel);
                }
                else
                {
                    // spool again!
                    log(this.GetType().FullName, Logger.Level.WARNING, "Logger removed during flush, spooling again...");
                    // With no logger the warning above was spooled; flushing stops until a new
                    // logger is set.
                    workProc.active(false);
                }
            }
            else
            {
                // end flushing, messages flushed!
                if (logger != null)
                {
                    logger.getRootLogger().warning("Flushing of spooled messages complete.");
                }
                // The spool is empty, so the work procedure is turned off and a later flush can
                // start again.
                workProc.active(false);
            }
		}
	}
}
