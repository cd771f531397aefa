/*
 * Adapts the application's Logger interface to log4net. Loading the type installs a root instance
 * over the log4net hierarchy root, and getLogger hands out one cached instance per name from the
 * shared LoggerBase map. Each log call translates the level, clears the thread's MDC and fills it
 * according to the message's type (message ID, stack trace, user, host, level text and performance
 * length). It then writes one log4net event and passes the original message to every registered
 * handler. Finally it repeats the whole process for the exception's cause or inner exception.
 */
using System;
using java.lang;
using java.util;
using lornevia.application.core.interfaces;
using lornevia.application.core.exceptions;
using lornevia.util;
using lornevia.application.core.utilities;
using Logger = lornevia.application.core.interfaces.Logger;
namespace lornevia.application.services.logger
{	
	public class Logger4n : LoggerBase {
		/// <summary>
		/// Read once when the type loads and reused for every event's #HostName.
		/// </summary>
		private static System.String hostName = System.Environment.MachineName;
		private log4net.Core.ILogger inner;
		private static lornevia.xml.XmlNamespaceManager xmlNSManager;
		static Logger4n() {
			// Runs before the first use of Logger4n, so calling getRootLoggerInstance through this
			// class finds root already set.
			LoggerBase.root = new Logger4n();
		}
		private Logger4n() {
			log4net.Repository.ILoggerRepository repository;
			repository = log4net.LogManager.GetRepository();
			log4net.Repository.Hierarchy.Hierarchy hierarchy = (log4net.Repository.Hierarchy.Hierarchy) repository;
			inner = hierarchy.Root;
		}
		private Logger4n(log4net.Core.ILogger inner) {
			this.inner = inner;
		}
		public static Logger getRootLoggerInstance() {
			return LoggerBase.getRootLoggerInstance();
		}
		public override Logger getLogger(System.String name) {
			// Null or empty names are rejected before the cache is touched.
			if (name == null || name.Equals("")) {
				throw new java.lang.IllegalArgumentException();
			}
			Logger4n result;
			System.Object lockObject = LoggerBase.loggers;
			// Lookup and insert happen under one lock on the shared map, so two threads asking for
			// the same new name get the same instance.
			System.Threading.Monitor.Enter(lockObject);
			try {
				result = (Logger4n) LoggerBase.loggers.get(name);
				if (result == null) {
					log4net.ILog ilog = log4net.LogManager.GetLogger(name);
					result = new Logger4n(ilog.Logger);
					LoggerBase.loggers.put(name,result);
				}
				return result;
			}
			finally {
				System.Threading.Monitor.Exit(lockObject);
			}
		}
		public override System.String getName() {
			System.String name = inner.Name;
			return name;
		}
		public override void  setLevel(Logger.Level level) {
			log4net.Repository.Hierarchy.Logger innerLogger = (log4net.Repository.Hierarchy.Logger) inner;
			innerLogger.Level = levelToLoggerLevel(level);
		}
		public override Logger.Level getLevel() {
			// Walks up through parent loggers until one has an explicit level, matching how
			// log4net inherits levels.
			return getLoggerLevel((log4net.Repository.Hierarchy.Logger) inner);
		}
		private Logger.Level loggerLevelToLevel(log4net.Core.Level loggerLevel) {
			Logger.Level localLevel;
			// Besides the one-to-one names, PERFORMANCE pairs with Trace and AUDIT with Notice.
			// Any other log4net level yields null.
			if (loggerLevel == log4net.Core.Level.All) {
				localLevel = Logger.Level.ALL;
			}
			else if (loggerLevel == log4net.Core.Level.Trace) {
				localLevel = Logger.Level.PERFORMANCE;
			}
			else if (loggerLevel == log4net.Core.Level.Debug) {
				localLevel = Logger.Level.DEBUG;
			}
			else if (loggerLevel == log4net.Core.Level.Info) {
				localLevel = Logger.Level.INFO;
			}
			else if (loggerLevel == log4net.Core.Level.Notice) {
				localLevel = Logger.Level.AUDIT;
			}
			else if (loggerLevel == log4net.Core.Level.Warn) {
				localLevel = Logger.Level.WARNING;
			}
			else if (loggerLevel == log4net.Core.Level.Error) {
				localLevel = Logger.Level.ERROR;
			}
			else if (loggerLevel == log4net.Core.Level.Fatal) {
				localLevel = Logger.Level.FATAL;
			}
			else if (loggerLevel == log4net.Core.Level.Off) {
				localLevel = Logger.Level.OFF;
			}
			else {
				localLevel = null;
			}
			return localLevel;
		}
		private log4net.Core.Level levelToLoggerLevel(Logger.Level level) {
			log4net.Core.Level loggerLevel;
			// Inverse of loggerLevelToLevel. An unmapped level gives null, which the log path
			// passes on as the event level.
			if (level == Logger.Level.ALL) {
				loggerLevel = log4net.Core.Level.All;
			}
			else if (level == Logger.Level.PERFORMANCE) {
				loggerLevel = log4net.Core.Level.Trace;
			}
			else if (level == Logger.Level.DEBUG) {
				loggerLevel = log4net.Core.Level.Debug;
			}
			else if (level == Logger.Level.INFO) {
				loggerLevel = log4net.Core.Level.Info;
			}
			else if (level == Logger.Level.AUDIT) {
				loggerLevel = log4net.Core.Level.Notice;
			}
			else if (level == Logger.Level.WARNING) {
				loggerLevel = log4net.Core.Level.Warn;
			}
			else if (level == Logger.Level.ERROR) {
				loggerLevel = log4net.Core.Level.Error;
			}
			else if (level == Logger.Level.FATAL) {
				loggerLevel = log4net.Core.Level.Fatal;
			}
			else if (level == Logger.Level.OFF) {
				loggerLevel = log4net.Core.Level.Off;
			}
			else {
				loggerLevel = null;
			}
			return loggerLevel;
		}
		private Logger.Level getLoggerLevel(log4net.Repository.Hierarchy.Logger logger) {
			Logger.Level level;
			if (logger == null) {
				throw new java.lang.IllegalArgumentException();
			}
			log4net.Core.Level loggerLevel = logger.Level;
			// If no logger up the chain has a level, the recursion reaches a null parent and
			// throws IllegalArgumentException.
			if (loggerLevel == null) {
				level = getLoggerLevel(logger.Parent);
			}
			else {
				level = loggerLevelToLevel(loggerLevel);
			}
			return level;
		}
		private void  initialize() {
		}
		public override void  log(Logger.Level level, System.String levelText, long length, System.Object message) {
			log(levelToLoggerLevel(level),levelText,length,message);
		}
		private void  log(log4net.Core.Level level, System.String levelText, long length, System.Object message) {
			log4net.Core.ILogger logger = inner;
			System.String messageString = "<unspecified_message>";
			// When logging is inactive nothing is written and the MDC is left as it was.
			if (!LoggerBase.active) {
				return ;
			}
			// Clearing first keeps values set for an earlier message on this thread, such as a
			// stack trace, from being attached to this one.
			log4net.MDC.Clear();
			// Branches are tested in order, and the first matching type wins. A LogMessage sets
			// #MessageID from its own ID plus one MDC entry per extra, keyed by the extra's
			// ToString. It sets no #StackTrace.
			if (message is lornevia.application.core.utilities.LogMessage) {
				lornevia.application.core.utilities.LogMessage logMessage = (lornevia.application.core.utilities.LogMessage) message;
				messageString = logMessage.getText();
				log4net.MDC.Set("#MessageID",java.lang.Integer.toString(logMessage.getID().intValue()));
				java.util.Map extras = logMessage.getExtras();
				if (extras != null) {
					for (java.util.Iterator iterator = extras.keySet().iterator(); iterator.hasNext(); ) {
						System.Object extraKey = iterator.next();
						log4net.MDC.Set(extraKey.ToString(),((System.Object) extras.get(extraKey)).ToString());
					}
				}
			}
			else if (message is System.String) {
				messageString = (System.String) message;
				log4net.MDC.Set("#StackTrace","");
				log4net.MDC.Set("#MessageID",java.lang.Integer.toString(lornevia.application.core.utilities.LogMessage.ID.Unspecified.intValue()));
			}
			else if (message is lornevia.application.core.exceptions.AppException) {
				lornevia.application.core.exceptions.AppException appException = (lornevia.application.core.exceptions.AppException) message;
				messageString = appException.getMessage();
				System.String stackTrace = "";
				// Each element is followed by a comma, so elements A and B give "A,B,". The
				// AppRuntimeException branch below uses ", " and gives "A, B, ".
				foreach (lornevia.application.core.exceptions.StackTraceElement t in appException.getStackTrace()) {
					lornevia.application.core.exceptions.StackTraceElement element = t;
					System.String elementText = element.ToString();
					stackTrace = stackTrace + elementText;
					stackTrace = stackTrace + ",";
				}
				log4net.MDC.Set("#StackTrace",stackTrace);
				log4net.MDC.Set("#MessageID",java.lang.Integer.toString(lornevia.application.core.utilities.LogMessage.ID.Unspecified.intValue()));
			}
			else if (message is lornevia.application.core.exceptions.AppRuntimeException) {
				lornevia.application.core.exceptions.AppRuntimeException appException = (lornevia.application.core.exceptions.AppRuntimeException) message;
				messageString = appException.getMessage();
				System.String stackTrace = "";
				foreach (lornevia.application.core.exceptions.StackTraceElement t in appException.getStackTrace()) {
					lornevia.application.core.exceptions.StackTraceElement element = t;
					System.String elementText = element.ToString();
					stackTrace = stackTrace + elementText;
					stackTrace = stackTrace + ", ";
				}
				log4net.MDC.Set("#StackTrace",stackTrace);
				log4net.MDC.Set("#MessageID",java.lang.Integer.toString(lornevia.application.core.utilities.LogMessage.ID.Unspecified.intValue()));
			}
			else if (message is System.Exception) {
				System.Exception appException = (System.Exception) message;
				messageString = appException.Message;
				System.String stackTrace = appException.StackTrace;
				// Exceptions that are also java.lang.Exception take their trace from
				// Platform.toString instead of the .NET StackTrace.
				if (message is java.lang.Exception) {
					stackTrace = lornevia.util.Platform.toString((java.lang.Throwable) (System.Object) appException);
				}
				log4net.MDC.Set("#StackTrace",stackTrace);
				log4net.MDC.Set("#MessageID",java.lang.Integer.toString(lornevia.application.core.utilities.LogMessage.ID.Unspecified.intValue()));
			}
			else if (message is lornevia.util.Logger.Event) {
				// Logger events contribute only their text; no message ID or stack trace is set
				// for them.
				lornevia.util.Logger.Event logEvent = (lornevia.util.Logger.Event) message;
				messageString = logEvent.getMessage();
			}
			else {
				// Any other message type is logged with this fixed placeholder text.
				messageString = "<Logger could not extract message.>";
			}
			System.String user = java.lang.System.getProperty("lornevia/application/LoggingUserName","");
			// The user comes from the LoggingUserName property, then from user.name, then falls
			// back to the literal "default".
			if (user == null || System.String.CompareOrdinal(user,"") == 0) {
				user = java.lang.System.getProperty("user.name","default");
			}
			log4net.MDC.Set("#UserID",user);
			log4net.MDC.Set("#HostName",hostName);
			log4net.MDC.Set("#LevelText",levelText);
			log4net.MDC.Set("#PerformanceLength",new java.lang.Long(length).ToString());
			// The event carries only the time, level, logger name and message text; the other
			// fields travel through the MDC.
			log4net.Core.LoggingEvent loggingEvent = new log4net.Core.LoggingEvent(new log4net.Core.LoggingEventData{TimeStamp = @System.DateTime.Now, Level = level, LoggerName = logger.Name, Message = messageString});
			logger.Log(loggingEvent);
			for (java.util.Iterator iterator = LoggerBase.handlers.iterator(); iterator.hasNext(); ) {
				lornevia.application.core.interfaces.Logger.Handler handler = (lornevia.application.core.interfaces.Logger.Handler) iterator.next();
				// Handlers receive the original message object, not the extracted text, and run
				// after the log4net write.
				handler.handle(message);
			}
			if (message is lornevia.application.core.exceptions.AppException) {
				lornevia.application.core.exceptions.AppException appException = (lornevia.application.core.exceptions.AppException) message;
				if (appException.getCause() != null) {
					// Causes are logged recursively with the same level, level text and length. An
					// AppException with one cause produces two events and two rounds of handler
					// calls, the second shaped by the cause's own type.
					log(level,levelText,length,appException.getCause());
				}
			}
			else if (message is lornevia.application.core.exceptions.AppRuntimeException) {
				lornevia.application.core.exceptions.AppRuntimeException appException = (lornevia.application.core.exceptions.AppRuntimeException) message;
				if (appException.getCause() != null) {
					log(level,levelText,length,appException.getCause());
				}
			}
			else if (message is System.Exception) {
				System.Exception appException = (System.Exception) message;
				// Plain .NET exceptions follow InnerException the same way, giving one event per
				// nested exception.
				if (appException.InnerException != null) {
					log(level,levelText,length,appException.InnerException);
				}
			}
		}
	}
}
