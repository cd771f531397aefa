/*
 * Hands out named loggers that form a dot-separated tree. The tree is rooted at a private
 * DefaultLogger created when the class loads. The static getLogger methods delegate to the current
 * root, which setLogger can replace with another logger's root. Every DefaultLogger filters
 * messages against its own level and then passes them to one shared LogSpooler. Before each
 * message is written, the spooler is pointed at the root of an "@Application.Logger" object if the
 * ContextBroker has one bound.
 */
using System;

using java.util;
using com.ms.vjsharp.lang;

namespace lornevia.application.core.utilities
{
    /**
	 * Factory for obtaining Logger instances
	 * @see org.jboss.util.Logger
 	*/
    public class Log
    {
        ///
        /// The default "root" logger.
        ///
        private class DefaultLogger : lornevia.application.core.interfaces.Logger
        {
            /// <summary>
            /// The spooler is static, so all loggers in the tree write through the same instance,
            /// and each one re-targets it before logging.
            /// </summary>
            private static LogSpooler spooler = new LogSpooler();

            private DefaultLogger parent;
            private java.util.List children;
            private System.String name;
            private lornevia.application.core.interfaces.Logger.Level level;
            private java.util.List handlers;

            ///
            /// Create the default root logger.
            ///
            public DefaultLogger()
            {
                this.parent = null;
                this.children = new java.util.ArrayList();
                this.name = "";
                // Each node starts at Level.ALL, and a level set on a parent is not passed down to
                // children created before or after it.
                this.level = lornevia.application.core.interfaces.Logger.Level.ALL;
                this.handlers = new java.util.ArrayList();
            }

            ///
            /// Create a logger.
            ///
            private DefaultLogger(
                DefaultLogger parent,
                System.String name)
        {
                this.parent = parent;
                this.children = new java.util.ArrayList();
                this.name = name;
                this.level = lornevia.application.core.interfaces.Logger.Level.ALL;
                this.handlers = new java.util.ArrayList();

                if (this.parent != null)
                {
                    // A new node registers itself with its parent, which is how getLogger finds it
                    // again on the next lookup by name.
                    this.parent.children.add(this);
                }
            }

            ///
            /// Called to log a message at a given priority.
            ///
            private void log(
                lornevia.application.core.interfaces.Logger.Level level,
                System.Object message)
        {
                // A message passes when its level's intValue is at least this node's level. At
                // ALL, every message passes.
                if (level.intValue() >= (this.level).intValue()) {
                    // The binding is checked on every call, so an application logger bound later
                    // takes over without any change to this tree.
                    if (lornevia.core.ContextBroker.isBound("@Application.Logger"))
                    {
                        spooler.setLogger(((lornevia.application.core.interfaces.Logger)lornevia.core.ContextBroker.bindToObject("@Application.Logger")).getRootLogger());
                    }
                    spooler.log(getName(), level, message);
                }
            }

            ///
            /// Get the root logger for this Logger instance.
            ///
            public virtual lornevia.application.core.interfaces.Logger getRootLogger()
            {
                return Log.defaultRootLogger;
            }

            ///
            /// Get a child logger for this Logger instance.
            ///
            public virtual lornevia.application.core.interfaces.Logger getLogger(System.String name)
            {
                // The walk always starts at the shared default root, not at this node, so calling
                // getLogger on a child gives the same result as calling it on the root. "a.b"
                // walks root → a → b.
                System.String[] children = StringUtil.split(name, ".");

                DefaultLogger temp = (DefaultLogger)Log.defaultRootLogger;
                for (int i = 0; i < children.Length; i++)
                {
                    DefaultLogger next = null;

                    // search for child matching current name
                    java.util.Iterator iterator = temp.children.iterator();
                    while (iterator.hasNext())
                    {
                        DefaultLogger child = (DefaultLogger)iterator.next();
                        if (StringImpl.equals(child.name, children[i]))
                        {
                            next = child;
                            break;
                        }
                    }

                    // if not found then create it
                    if (next == null)
                    {
                        // A missing node is created under the current one, so asking for "a.b.c"
                        // when only "a" exists creates "b" and then "c".
                        next = new DefaultLogger(temp, children[i]);
                    }

                    // proceed
                    temp = next;
                }

                return temp;
            }

            ///
            /// Get a child logger for the given instance.
            ///
            public virtual lornevia.application.core.interfaces.Logger getLogger(System.Object client)
            {
                // The client's class name is used as the dotted path, so each package segment
                // becomes one node of the tree.
                return getLogger(ObjectImpl.getClass(client).getName());
            }

            ///
            /// Get the logger name.
            ///
            public virtual System.String getName()
            {
                System.String name = this.name;

                // The root's name is "", so its children get no leading dot. Node b under a under
                // the root is named "a.b".
                if (parent != null && !StringImpl.equals(parent.getName(), ""))
                {
                    name = parent.getName() + "." + name;
                }

                return name;
            }

            ///
            /// Set the logger level.
            ///
            public virtual void setLevel(
                lornevia.application.core.interfaces.Logger.Level level)
        {
                this.level = level;
            }

            ///
            /// Get the logger level.
            ///
            public virtual lornevia.application.core.interfaces.Logger.Level getLevel()
            {
                return level;
            }

            ///
            /// Add a handler.
            ///
            public virtual void addHandler(
                lornevia.application.core.interfaces.Logger.Handler handler)
        {
                // The contains check keeps a handler from being added twice.
                if (!handlers.contains(handler))
                {
                    handlers.add(handler);
                }
            }

            ///
            /// Remove a handler.
            ///
            public virtual void removeHandler(
                lornevia.application.core.interfaces.Logger.Handler handler)
        {
                if (handlers.contains(handler))
                {
                    handlers.remove(handler);
                }
            }

            ///
            /// Log a message.
            ///
            public virtual void debug(Object message)
        {
                log(lornevia.application.core.interfaces.Logger.Level.DEBUG, message);
            }

            public virtual void performance(Object message)
        {
                log(lornevia.application.core.interfaces.Logger.Level.PERFORMANCE, message);
            }
                       
            
            ///
            /// Log a message.
            ///
            public virtual void info(Object message)
        {
                log(lornevia.application.core.interfaces.Logger.Level.INFO, message);
            }

            ///
            /// Log a message.
            ///
            public virtual void audit(Object message)
        {
                log(lornevia.application.core.interfaces.Logger.Level.AUDIT, message);
            }
            ///
            /// Log a message.
            ///
            public virtual void warning(Object message)
        {
                log(lornevia.application.core.interfaces.Logger.Level.WARNING, message);
            }

            ///
            /// Log a message.
            ///
            public virtual void error(Object message)
            {
                log(lornevia.application.core.interfaces.Logger.Level.ERROR, message);
            }

            ///
            /// Log a message.
            ///
            public virtual void fatal(Object message)
        {
                log(lornevia.application.core.interfaces.Logger.Level.FATAL, message);
            }
        }

        public static void setLogger(lornevia.application.core.interfaces.Logger logger)
        {
            // Passing null restores the default tree, so later getLogger calls again build nodes
            // under defaultRootLogger.
            if (logger == null)
            {
                Log.logger = Log.defaultRootLogger;
            }
            else
            {
                // Only the root of the passed logger is kept, so static getLogger(name) resolves
                // names from that root.
                Log.logger = logger.getRootLogger();
            }
        }

        ///
        /// Get the root logger.
        ///
        public static lornevia.application.core.interfaces.Logger getLogger()
        {
            return logger;
        }

        ///
        /// Get a child logger.
        ///
        public static lornevia.application.core.interfaces.Logger getLogger(System.String name)
        {
            return logger.getLogger(name);
        }

        ///
        /// Get a child logger.
        ///
        public static lornevia.application.core.interfaces.Logger getLogger(Object client)
        {
            return logger.getLogger(client);
        }
        
        /// <summary>
        /// Static initializers run in the order they are written, so this field must stay above
        /// logger, which copies it.
        /// </summary>
        private static Log.DefaultLogger defaultRootLogger = new Log.DefaultLogger();
        private static lornevia.application.core.interfaces.Logger logger = Log.defaultRootLogger;
    }
}
