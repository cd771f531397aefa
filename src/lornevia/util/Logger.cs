using System;
using System.Runtime.CompilerServices;
using IllegalArgumentException = java.lang.IllegalArgumentException;
using NegativeArraySizeException = java.lang.NegativeArraySizeException;

namespace lornevia.util
{
	/**
	 * A logger for free-format messages.
	 * <p>
	 * Loggers are named entities.  Their names are organized into a
	 * hierarchy using <i>dot</i>-separated namespace components.  The
	 * root of this namespace is the Java package name prefix; for
	 * example, <code>jnt.scimark2.FFT</code>.
	 * </p>
	 * <p>
	 * This package provides the levels required to replace the messaging
	 * facilities provided by the Apache Commons Logging package <P>
	 * To configure the logging subsystem use the file logging.config which must be on the classpath
	 * if you wish to vary from the defaults set by this package.  This file is a simple  properties file
	 * similar to the Java Logging API's configuration file.
	 * </p>
	 */
	public partial class Logger
	{


		// A "known" logger is a named logger which exists: because it
		// was obtained from this class.

		private static readonly java.util.Map loggers = new OrderedMap();
		private static readonly java.util.Properties configuration = new java.util.Properties();
		private static Logger root;
		public const System.String configFile = "logging.config";

		private String name;
		private Logger parent;
		private Level level;

		static Logger()
		{

			// The configuration must be loaded before the root logger is built, because every
			// Logger constructor reads its ".level" property from it.
			java.io.InputStream configStream = java.lang.Class.FromType(typeof(Logger)).getResourceAsStream(configFile);
			if (configStream != null) configuration.load(configStream);
			root = new Logger("");

			// Unless "loadClassLog" is set to something other than "true", the logger named after
			// this class is created while the class initialises.
			if (Boolean.Parse(configuration.getProperty("loadClassLog", "true"))) getLogger(java.lang.Class.FromType(typeof(Logger)));
		}

		/**
		 * Gets the root logger.
		 */
		static public Logger getRootLogger()
		{
			return root;
		}


		/**
		 * Gets the logger of the specified class; equivalent to
		 * <code>getLogger(klass.getName())</code>.
		 */
		static public Logger getLogger(java.lang.Class klass)
		{
			// A null class gives the root logger, the same as an empty or blank name.
			return klass == null ? root : getLogger(klass.getName());
		}

		/**
		 * Gets the logger with the specified name.
		 */
		static public Logger getLogger(String name)
		{

			// Names are trimmed, so " a.b " and "a.b" give the same logger; the root is never
			// stored in the map.
			if (name == null) name = "";
			else name = name.Trim();

			if (name == "") return root;

			lock (loggers)
			{
				Logger logger = (Logger)loggers.get(name);
				if (logger == null) loggers.put(name, logger = new Logger(name));
				return logger;
			}
		}

		static public bool exists(String name)
		{
			// This reads the map without taking its lock, and the name is not trimmed, so " a" is
			// not found even when "a" exists.
			return loggers.containsKey(name);
		}

		private Logger(String name)
		{
			this.name = name;

			if (name == "") parent = null;
			else
			{
				int c = name.LastIndexOf('.');
				// Building a child first builds every missing ancestor through getLogger, so
				// "a.b.c" also registers "a.b" and "a"; a name with no dot hangs directly under
				// root.
				parent = (c < 0 ? root : getLogger(name.Substring(0, c)));
			}

			// With no "<name>.level" entry the level stays as Level.parse returns it for a missing
			// value; getLevel then walks up to the nearest ancestor that has one.
			level = Level.parse(configuration.getProperty(name + ".level"));

		}

		/**
		 * Gets the name of this logger.
		 */
		public virtual String getName()
		{
			return name;
		}

		/**
		 * Gets the parent of this logger, or null for the root logger.
		 */
		public virtual Logger getParent()
		{
			return parent;
		}

		/**
		 * Gets the effective level associated with the named logger.
		 * If this logger is explicitly associated with a level, then
		 * that is the return value; otherwise it is the level of the
		 * closest ancestor that has an explicit level.  The level of
		 * the root logger is always non-null.
		 */
		public virtual Level getLevel()
		{
			// Ancestors are walked from this logger upward; the first explicit level wins.
			for (Logger logger = this; logger != null; logger = logger.parent)
				if (logger.level != null) return logger.level;
			return root.level;
		}

		/**
		 * Sets the explicit level associated with this logger.  If the
		 * specified level is null then the <code>getLevel()</code>
		 * method returns the level associated with the closest ancestor
		 * that has an explicit level.
		 */
		public virtual void setLevel(Level l)
		{
			// Only the root may not lose its level, since getLevel falls back to root.level when
			// no ancestor sets one.
			if (l == null && parent == null)
			{
				throw new IllegalArgumentException();
			}
			level = l;
		}

		/**
		 * Tests if messages at the specified level are loggable.
		 */
		public virtual bool isLoggable(Level l)
		{
			if (l == null) throw new IllegalArgumentException();
			// Levels compare by rank, so with the effective level at INFO (200), DEBUG (100) is
			// dropped and WARN (300) passes; OFF (Int32.MaxValue) lets nothing through except
			// another level of that same rank.
			return l.intValue() >= getLevel().intValue();
		}

		/**
		 * Logs a message at the debug level.
		 */
		public virtual void debug(Object o)
		{
			if (isLoggable(Level.DEBUG)) log(Level.DEBUG, o);
		}

		/**
		 * Logs a message at the info level.
		 */
		public virtual void info(Object o)
		{
			if (isLoggable(Level.INFO)) log(Level.INFO, o);
		}

		/**
		 * Logs a message at the warn level.
		 */
		public virtual void warn(Object o)
		{
			if (isLoggable(Level.WARN)) log(Level.WARN, o);
		}

		/**
		 * Logs a message at the error level.
		 */
		public virtual void error(Object o)
		{
			if (isLoggable(Level.ERROR)) log(Level.ERROR, o);
		}

		/**
		 * Logs a message at the fatal level.
		 */
		public virtual void fatal(Object o)
		{
			if (isLoggable(Level.FATAL)) log(Level.FATAL, o);
		}

		/**
		 * Logs a message at the specified level.
		 */
		public virtual void log(Level l, Object o)
		{
			if (!isLoggable(l)) return;
			Event e = new Event(this, l, o);
			// Handlers are called on this logger and then on each ancestor up to root; the level
			// check is made once, against this logger's effective level, not again at each
			// ancestor.
			for (Logger logger = this; logger != null; logger = logger.getParent())
				foreach (Handler handler in logger.getHandlers())
					handler.handle(e);
		}

		private java.util.ArrayList handlers = new java.util.ArrayList();
		private static readonly Handler[] noHandlers = new Handler[0];

		/**
		 * Gets all the handlers associated with this logger.
		 */
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual Handler[] getHandlers()
		{
			// The handlers are returned as a fresh array, so log can iterate while another thread
			// adds or removes a handler.
			return (Handler[])handlers.toArray(noHandlers);
		}

		/**
		 * Adds a handler to this logger.
		 */
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void addHandler(Handler handler)
		{
			if (handler == null) throw new IllegalArgumentException();
			// A handler is registered at most once per logger, so it sees each event once from
			// that logger.
			if (handlers.contains(handler)) return;
			handlers.add(handler);
		}

		/**
		 * Removes a handler from this logger.
		 */
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void removeHandler(Handler handler)
		{
			int c = handlers.indexOf(handler);
			if (c < 0) return;
			handlers.remove(c);
		}

		/**
		 * Logging level class.
		 */
		public class Level : IntEnum
		{
			/**
			 * These constants are the ranks of the pre-defined levels.
			 * The rank levels leave quite a lot of room in case we want
			 * to insert additional (possibly non-standard) levels in
			 * the future.  Notice that the constants themselves are
			 * different from the Level instances for them which may be
			 * obtained from the level's constructor method.
			 */
			public static readonly Level ALL = new Level("ALL", 0);
			public static readonly Level DEBUG = new Level("DEBUG", 100);
			public static readonly Level INFO = new Level("INFO", 200);
			public static readonly Level WARN = new Level("WARN", 300);
			public static readonly Level ERROR = new Level("ERROR", 400);
			public static readonly Level FATAL = new Level("FATAL", 500);
			public static readonly Level OFF = new Level("OFF", Int32.MaxValue);

			// The synchronizable array and its access methods are
			// declared as private so unsynchronized read-only access
			// can be implemented without unintended changes to the
			// current elements; elements may be added using the
			// synchronized static define method.

			private static Object @lock = new Object();
			/// <summary>
			/// parse and define look levels up in this array; define appends to it under the lock,
			/// so the predefined levels stay at the front.
			/// </summary>
			private static Level[] values = new Level[]{
														   ALL, DEBUG, INFO, WARN, FATAL, ERROR, OFF};

			/**
			 * Constructs a new logging level.
			 */
			public Level(String name, int value) : base(name, value)
			{
			}

			/**
			 * Returns a level from a parsable string format.
			 */
			public static Level parse(String format)
			{
				lock (@lock)
				{
					return (Level)parse(values, format);
				}
			}


			/**
			 * Defines a logging level with the specified name and rank.
			 */
			public static Level define(String name, int rank)
			{
				lock (@lock)
				{

					// Ranks below ALL (0) are refused, and so is a null name.
					if (name == null || rank < ALL.intValue()) throw new IllegalArgumentException();
					name = name.Trim();

					// Look for existing level by name.

					for (int i = 0; i < values.Length; ++i)
					{
						Level value = values[i];
						// A name already in use, predefined or defined, is refused rather than
						// replaced.
						if (value.ToString().Equals(name)) throw new IllegalArgumentException();
					}

					// Allocate extended array and reinitialize.

					int size = values.Length + 1;
					if (size < 0) throw new NegativeArraySizeException();

					Level[] newValues = new Level[size];
					System.Array.Copy(values, 0, newValues, 0, values.Length);
					newValues[values.Length] = new Level(name, rank);
					// A new array replaces the old one instead of growing it in place, so a reader
					// holding the old reference sees a complete array.
					values = newValues;

					// Return new last value.

					return values[values.Length - 1];
				}
			}

		}

		/**
		 * Logging handler class.
		 */
		public abstract class Handler
		{
			/**
			 * Handles a logging event.
			 */
			public abstract void handle(Event e);

			/**
			 * Closes the handler.  The default implementation is empty.
			 */
			public virtual void close()
			{
			}
		}

		private partial class TraceHandler : Handler
		{
			public long millis;

			internal TraceHandler()
			{
				this.millis = 0L;
			}
		}


		#region event
		/**
		 * A logging event.
		 */
		public partial class Event
		{
			/**
			 * Constructs an event from the given parameters.
			 */
			public Event(Logger logger, Level level, Object subject)
			{
				this.logger = logger;
				this.level = level;
				this.subject = subject;

				lock (java.lang.Class.FromType(typeof(Event)))
				{
					// The sequence number and per-thread id are assigned under one lock, so
					// numbers are unique and ids count up from 0 in the order threads first log.
					this.sequenceNumber = sSequenceNumber++;
					Object data = System.Threading.Thread.GetData(sThreadIdSlot);
					if (data == null)
					{
						// The id is kept in a named thread-local slot, so it is assigned once per
						// thread and reused for every later event from that thread.
						System.Threading.Thread.SetData(sThreadIdSlot, data = sNextThreadId++);
					}
					this.threadId = ((System.Int32)data);
				}
				// The time is taken outside the lock, so millis is not guaranteed to increase with
				// sequenceNumber.
				this.millis = java.lang.System.currentTimeMillis();
			}

			/**
			 * Gets the level of this event.
			 */
			public virtual Level getLevel()
			{
				return level;
			}

			/**
			 * Gets the name of the logger originating this event.
			 */
			public virtual String getLoggerName()
			{
				return logger.getName();
			}

			/**
			 * Gets the name of the class originating this event.
			 */
			public virtual String getClassName()
			{
				inferCaller();
				return className;
			}

			/**
			 * Gets the name of the method originating this event.
			 */
			public virtual String getMethodName()
			{
				inferCaller();
				return methodName;
			}

			/**
			 * Gets the id of the thread originating this event.
			 */
			public virtual String getThreadId()
			{
				return threadId + "";
			}

			/**
			 * Gets the number of milliseconds since the Epoch at which
			 * this event originated.
			 */
			public virtual long getMillis()
			{
				return millis;
			}

			public Object subject;
			private String message;
			private Logger logger;
			private Level level;
			private long sequenceNumber;
			private int threadId;
			private long millis;
			private String className, methodName;

			private static long sSequenceNumber = 0;
			private static int sNextThreadId = 0;
			private static System.LocalDataStoreSlot sThreadIdSlot = System.Threading.Thread.AllocateNamedDataSlot("sThreadIdSlot");
		}
		#endregion

	}
}
