using lornevia.application.core.exceptions;
using lornevia.util;

namespace lornevia.application.core.interfaces
{
	/// <summary>
	/// Leveled logger; the message methods run from debug, the lowest, up to fatal.
	/// </summary>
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
		/// Typed enumeration of levels; ALL and OFF bound the range used by setLevel.
		/// </summary>
		public sealed class Level:IntEnum
		{			
	        public static readonly Logger.Level ALL;

	        public static readonly Logger.Level DEBUG;

	        public static readonly Logger.Level PERFORMANCE;

	        public static readonly Logger.Level INFO;

	        public static readonly Logger.Level AUDIT;

	        public static readonly Logger.Level WARNING;

	        public static readonly Logger.Level ERROR;

	        public static readonly Logger.Level FATAL;

	        public static readonly Logger.Level OFF;
					
			private Level(System.String name, int value):base(name, value)
			{
			}
		}
		
		/// <summary>
		/// Receives each logged message object as passed in, not pre-formatted.
		/// </summary>
		public interface Handler
		{
			void  handle(System.Object message);
		}
	}
}
