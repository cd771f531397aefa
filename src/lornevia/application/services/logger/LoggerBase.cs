/*
 * Abstract logger base that turns each level-specific call into one call of the abstract
 * four-argument log, passing a fixed level label and an elapsed time that is nonzero only for
 * performance entries. The handler list, the root logger and the active flag are static, so every
 * instance and subclass shares them, while each instance keeps its own performance timers.
 * Handlers are added and removed under a lock on the shared list. The nested UtilLogHandler
 * carries events from lornevia.util.Logger into this hierarchy by translating their level and
 * routing them to a logger found through the root logger.
 */
namespace lornevia.application.services.logger {
    [com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/application/core/interfaces/Logger;lornevia/application/core/interfaces/Service;")]
    public abstract class LoggerBase : lornevia.application.core.interfaces.Logger, lornevia.application.core.interfaces.Service {
        [com.ms.vjsharp.cor.JavaFlags(28)]
        public const string CONFIG_FILE_DEFAULT = "urn:lornevia.application.services.logger.LoggerBase/resources/lornevia.application.logger";

        [com.ms.vjsharp.cor.JavaFlags(28)]
        public const string CONFIG_FILE_PREFERENCE = "LoggerConfigFile";

        [com.ms.vjsharp.cor.JavaFlags(12)]
        public static java.util.Map loggers = new java.util.HashMap();

        /// <summary>
        /// Static, so start or stop on any instance changes it for all loggers at once.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(12)]
        public static bool active;

        /// <summary>
        /// Static with no initializer, so it is null until assigned; getRootLoggerInstance,
        /// getRootLogger and UtilLogHandler.handle all read this same field.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(12)]
        public static lornevia.application.core.interfaces.Logger root;

        /// <summary>
        /// Static and shared by every instance; addHandler and removeHandler lock on this list
        /// object itself, so other code that changes it should take the same lock.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(12)]
        public static java.util.ArrayList handlers = new java.util.ArrayList();

        /// <summary>
        /// Maps a performance key to its start time in milliseconds, boxed as java.lang.Long; a key
        /// is present only while a measurement is open, and unlike handlers this map is not locked.
        /// </summary>
        private java.util.Map timers;
        public abstract void setLevel(lornevia.application.core.interfaces.Logger.Level level);

        public abstract lornevia.application.core.interfaces.Logger.Level getLevel();

        /// <summary>
        /// Single sink for every level method; length is the elapsed milliseconds from performance
        /// and 0 for every other level.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(1024)]
        public abstract void log(lornevia.application.core.interfaces.Logger.Level level, string levelText, long length, object message);

        public abstract lornevia.application.core.interfaces.Logger getLogger(string p0);

        public abstract string getName();

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public LoggerBase() {
            timers = new java.util.HashMap();
        }

        public static lornevia.application.core.interfaces.Logger getRootLoggerInstance() {
            return root;
        }

        public virtual lornevia.application.core.interfaces.Logger getRootLogger() {
            return root;
        }

        /// <summary>
        /// Uses the runtime class name of client as the logger name, so all instances of one class
        /// map to the same named logger.
        /// </summary>
        public virtual lornevia.application.core.interfaces.Logger getLogger(object client) {
            return getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(client).getName());
        }

        public virtual void addHandler(lornevia.application.core.interfaces.Logger.Handler handler) {
            lock (handlers) {
                if ((object)handler == null) {
                    throw new java.lang.IllegalArgumentException();
                }
                // A null handler has already been refused with IllegalArgumentException; contains
                // compares with equals, so an equal handler already present is ignored and
                // addHandler never adds the same one twice.
                if (handlers.contains((object)handler)) {
                    return;
                }
                handlers.@add((object)handler);
            }
        }

        public virtual void removeHandler(lornevia.application.core.interfaces.Logger.Handler handler) {
            int index;
            lock (handlers) {
                // Only the first match is removed; a handler that is not present is a silent
                // no-op.
                index = handlers.indexOf((object)handler);
                if (index < 0) {
                    return;
                }
                handlers.@remove(index);
            }
        }

        /// <summary>
        /// Pairs calls by key: the first call with a key records the time and logs elapsed 0, the
        /// next call with the same key logs the gap and clears the entry, and a third call starts a
        /// new measurement. Example: calls at 1000 ms and 1250 ms log 0, then 250.
        /// </summary>
        public virtual void performance(object message) {
            string key;
            long now;
            long elapsed;
            long started;
            // Messages that are not a LogMessage, string or exception keep the key set here and so
            // all share one timer; an exception whose getMessage returns null gives a null key,
            // which HashMap accepts as its own entry.
            key = "";
            // Wall-clock milliseconds, so a system clock change between the paired calls shifts
            // the elapsed value and can make it negative.
            now = new java.util.Date().getTime();
            elapsed = 0L;
            if (message is lornevia.application.core.utilities.LogMessage) {
                key = ((lornevia.application.core.utilities.LogMessage)message).getText();
            }
            else {
                if (message is string) {
                    key = (string)message;
                }
                else
                    if (message is java.lang.Exception) {
                        key = ((java.lang.Exception)message).getMessage();
                    }
            }
            if (!timers.containsKey((object)key)) {
                timers.put((object)key, (object)new java.lang.Long(now));
            }
            else {
                started = ((java.lang.Long)(object)timers.@get((object)key)).longValue();
                elapsed = now - started;
                timers.@remove((object)key);
            }
            // Logged on both calls, so the opening call also produces an entry with elapsed 0.
            log(lornevia.application.core.interfaces.Logger.Level.PERFORMANCE, "PERFORMANCE", elapsed, message);
        }

        /// <summary>
        /// Each public level method passes a fixed label; only the private overload taking no label
        /// falls back to level.ToString().
        /// </summary>
        public virtual void debug(object message) {
            log(lornevia.application.core.interfaces.Logger.Level.DEBUG, "DEBUG", message);
        }

        public virtual void info(object message) {
            log(lornevia.application.core.interfaces.Logger.Level.INFO, "INFO", message);
        }

        public virtual void audit(object message) {
            log(lornevia.application.core.interfaces.Logger.Level.AUDIT, "AUDIT", message);
        }

        public virtual void warning(object message) {
            log(lornevia.application.core.interfaces.Logger.Level.WARNING, "WARNING", message);
        }

        public virtual void error(object message) {
            log(lornevia.application.core.interfaces.Logger.Level.ERROR, "ERROR", message);
        }

        public virtual void fatal(object message) {
            log(lornevia.application.core.interfaces.Logger.Level.FATAL, "FATAL", message);
        }

        private void log(lornevia.application.core.interfaces.Logger.Level level, object message) {
            log(level, level.ToString(), 0L, message);
        }

        private void log(lornevia.application.core.interfaces.Logger.Level level, string levelText, object message) {
            log(level, levelText, 0L, message);
        }

        public virtual void start() {
            active = true;
        }

        public virtual void stop() {
            active = false;
        }

        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            object clone;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            // A shallow copy: the clone shares the timers map with the original, so performance
            // calls on either open and close the same measurements.
            clone = base.MemberwiseClone();
            return clone;
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }

        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class UtilLogHandler : lornevia.util.Logger.Handler {
            /// <summary>
            /// Compares by reference against the lornevia.util.Logger.Level values; WARN becomes
            /// WARNING, ERROR, DEBUG and FATAL keep their names, and any other level, null
            /// included, becomes INFO.
            /// </summary>
            private lornevia.application.core.interfaces.Logger.Level translateLevel(lornevia.util.Logger.Level level) {
                lornevia.application.core.interfaces.Logger.Level translated;
                if ((object)level == (object)lornevia.util.Logger.Level.WARN) {
                    translated = lornevia.application.core.interfaces.Logger.Level.WARNING;
                }
                else
                    if ((object)level == (object)lornevia.util.Logger.Level.ERROR) {
                        translated = lornevia.application.core.interfaces.Logger.Level.ERROR;
                    }
                    else
                        if ((object)level == (object)lornevia.util.Logger.Level.DEBUG) {
                            translated = lornevia.application.core.interfaces.Logger.Level.DEBUG;
                        }
                        else
                            if ((object)level == (object)lornevia.util.Logger.Level.FATAL) {
                                translated = lornevia.application.core.interfaces.Logger.Level.FATAL;
                            }
                            else {
                                translated = lornevia.application.core.interfaces.Logger.Level.INFO;
                            }
                return translated;
            }

            public override void handle(lornevia.util.Logger.Event e) {
                lornevia.application.core.interfaces.Logger logger;
                // Looks up a logger named after the event's logger through the root logger, so
                // root must be set before any event arrives; a null result falls back to root
                // itself.
                logger = LoggerBase.getRootLoggerInstance().getLogger(e.getLoggerName());
                if ((object)logger == null) {
                    logger = LoggerBase.getRootLoggerInstance();
                }
                lornevia.application.core.interfaces.Logger.Level level;
                level = translateLevel(e.getLevel());
                // LoggerBase instances get the event through the private log overload, labelled
                // with the translated level's ToString; other Logger implementations are called
                // through their public level method, with the event itself as the message.
                if ((object)logger is LoggerBase) {
                    ((LoggerBase)(object)logger).log(level, (object)e);
                }
                else
                    if ((object)level == (object)lornevia.application.core.interfaces.Logger.Level.WARNING) {
                        logger.warning((object)e);
                    }
                    else
                        if ((object)level == (object)lornevia.application.core.interfaces.Logger.Level.ERROR) {
                            logger.error((object)e);
                        }
                        else
                            if ((object)level == (object)lornevia.application.core.interfaces.Logger.Level.DEBUG) {
                                logger.debug((object)e);
                            }
                            else
                                if ((object)level == (object)lornevia.application.core.interfaces.Logger.Level.FATAL) {
                                    logger.fatal((object)e);
                                }
                                else {
                                    logger.info((object)e);
                                }
            }

            public UtilLogHandler() {
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new virtual object MemberwiseClone() {
                object clone;
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                clone = base.MemberwiseClone();
                return clone;
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
}
