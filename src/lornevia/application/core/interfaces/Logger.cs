/*
 * Declares the application's logging contract: named loggers reached from a root, per-object
 * lookup, pluggable handlers, and one method per severity. The exception classes use
 * getLogger(this) followed by debug.
 */
using lornevia.application.core.exceptions;
using lornevia.util;

namespace lornevia.application.core.interfaces
{
	public interface Logger
	{
		Logger getRootLogger();
		Logger getLogger(System.String name);
		Logger getLogger(System.Object client);
		System.String getName();
		void setLevel(Logger.Level level);
		Logger.Level getLevel();
		void addHandler(Logger.Handler handler);
		void removeHandler(Logger.Handler handler);
		
		void debug(System.Object message);
		
		void performance(System.Object message);
		
		void info(System.Object message);
		
		void audit(System.Object message);
		
		void warning(System.Object message);
		
		void error(System.Object message);
		
		void fatal(System.Object message);
		
		/// <summary>
		/// Its private constructor limits the levels to these nine instances. Their values rise
		/// with severity from ALL (0) to OFF (Int32.MaxValue), with PERFORMANCE (150) and AUDIT
		/// (250) placed between the main steps.
		/// </summary>
		public sealed class Level:IntEnum
		{			
	        public static readonly Logger.Level ALL = new Level("ALL", 0);

	        public static readonly Logger.Level DEBUG = new Level("DEBUG", 100);

	        public static readonly Logger.Level PERFORMANCE = new Level("PERFORMANCE", 150);

	        public static readonly Logger.Level INFO = new Level("INFO", 200);

	        public static readonly Logger.Level AUDIT = new Level("AUDIT", 250);

	        public static readonly Logger.Level WARNING = new Level("WARNING", 300);

	        public static readonly Logger.Level ERROR = new Level("ERROR", 400);

	        public static readonly Logger.Level FATAL = new Level("FATAL", 500);

	        public static readonly Logger.Level OFF = new Level("OFF", System.Int32.MaxValue);
					
			private Level(System.String name, int value):base(name, value)
			{
			}
		}
		
		/// <summary>
		/// Receives the objects passed to the logging methods.
		/// </summary>
		public interface Handler
		{
			void  handle(System.Object message);
		}
	}
}
