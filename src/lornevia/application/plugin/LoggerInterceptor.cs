using lornevia.c4;
using lornevia.c4.services;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System;
using System.Collections;
using Host = lornevia.c4.Host;
using Product = lornevia.c4.Product;

namespace lornevia.application.plugin
{
    [JavaInterfaces("1;lornevia/application/core/interfaces/Logger;")]
 
	public partial class LoggerInterceptor : Logger
	{
		/// <summary>
		/// Shared by all nodes. The routing state is static, so every logger in the tree uses the
		/// same output.
		/// </summary>
		private static Host host = null;
		private static Product product = null;

		/// <summary>
		/// Each node keeps its parent and children. getName joins the names up the chain to form
		/// the full dotted name.
		/// </summary>
		LoggerInterceptor parent = null;
		java.util.List children = null;
		string name = null;
		/// <summary>
		/// The level and handlers are stored, but log does not read them. Every message is sent on
		/// whatever level is set.
		/// </summary>
		Logger.Level level = null;
		java.util.List handlers = null;

		private static LoggerInterceptor root = new LoggerInterceptor();

		private static LoggingService service = null;
		private static Logger logger = null;
		/// <summary>
		/// Messages are spooled while neither service nor logger is set, so logs written before
		/// start-up are not lost.
		/// </summary>
		private static LogSpooler spooler = new LogSpooler();

		/* ----------------------------------------------------------- */
		/* static methods                                              */
		/* ----------------------------------------------------------- */

		public static LoggerInterceptor getRoot()
		{
			return root;
		}

		/* ----------------------------------------------------------- */
		/* constructors                                                */
		/* ----------------------------------------------------------- */

		private LoggerInterceptor()
			:
			this((LoggerInterceptor)null, "")
		{
		}

		/// <summary>
		/// A node adds itself to its parent's children. Building a node with a parent is therefore
		/// what makes it reachable from getLogger.
		/// </summary>
		private LoggerInterceptor(LoggerInterceptor parent, string name)
		{
			this.parent = parent;
			this.children = new java.util.ArrayList();
			this.name = name;
			this.level = Logger.Level.ALL;
			this.handlers = new java.util.ArrayList();
			if (this.parent != null)
			{
				this.parent.children.add(this);
			}
		}

		/// <summary>
		/// updateInner runs first on every message, so a service or logger that appears later is
		/// picked up before the routing choice. The service is preferred over the fallback logger.
		/// A level outside the seven listed is dropped when a service or logger is present.
		/// </summary>
		private void log(Logger.Level level, object message)
		{
			updateInner();

			if (service != null)
			{
				if (level == Logger.Level.DEBUG)
				{
					// message.ToString() is called on the caller's object, so a null message
					// throws here, on the service path and not on the others.
					service.debug(getName(), message.ToString());
				}
				else if (level == Logger.Level.PERFORMANCE)
				{
					service.performance(getName(), message.ToString());
				}
				else if (level == Logger.Level.INFO)
				{
					service.info(getName(), message.ToString());
				}
				else if (level == Logger.Level.AUDIT)
				{
					service.audit(getName(), message.ToString());
				}
				else if (level == Logger.Level.WARNING)
				{
					service.warning(getName(), message.ToString());
				}
				else if (level == Logger.Level.ERROR)
				{
					service.error(getName(), message.ToString());
				}
				else if (level == Logger.Level.FATAL)
				{
					service.fatal(getName(), message.ToString());
				}
			}
			else if (logger != null)
			{
				// The fallback logger is asked for a logger under this node's full dotted name, so
				// the category is kept.
				Logger root = logger.getLogger(getName());
				if (level == Logger.Level.DEBUG)
				{
					root.debug(message);
				}
				else if (level == Logger.Level.PERFORMANCE)
				{
					root.performance(message);
				}
				else if (level == Logger.Level.INFO)
				{
					root.info(message);
				}
				else if (level == Logger.Level.AUDIT)
				{
					root.audit(message);
				}
				else if (level == Logger.Level.WARNING)
				{
					root.warning(message);
				}
				else if (level == Logger.Level.ERROR)
				{
					root.error(message);
				}
				else if (level == Logger.Level.FATAL)
				{
					root.fatal(message);
				}
			}
			else
			{
				spooler.log(getName(), level, message);
			}
		}

		/* ----------------------------------------------------------- */
		/* Logger interface                                            */
		/* ----------------------------------------------------------- */

		public virtual Logger getRootLogger()
		{
			return root;
		}

		/// <summary>
		/// Walks down from the root one dot-separated part at a time, creating any missing node.
		/// Repeated calls with the same name return the same node. For "a.b" this finds or makes
		/// child "a" of the root, then child "b" of "a".
		/// </summary>
		public virtual Logger getLogger(string name)
		{
			string[] names = StringUtil.split(name, ".");
			LoggerInterceptor result = root;
			for (int i = 0; i < names.Length; i++)
			{
				LoggerInterceptor found = null;
				java.util.Iterator it = result.children.iterator();
				while (it.hasNext())
				{
					LoggerInterceptor child = (LoggerInterceptor)it.next();
					// Child names are compared exactly, with no change of case.
					if (StringImpl.equals(child.name, names[i]))
					{
						found = child;
						break;
					}
				}
				if (found == null)
				{
					found = new LoggerInterceptor(result, names[i]);
				}
				result = found;
			}
			return result;
		}

        /// <summary>
        /// The client's class name is used as the dotted path, so each package part becomes one
        /// level of the tree.
        /// </summary>
        public virtual Logger getLogger(object client)
		{
			return getLogger(ObjectImpl.getClass(client).getName());
		}

        /// <summary>
        /// Builds the full name from the root down. The root's empty name is skipped, so a child of
        /// the root is "a" and not ".a". For "a.b" the result is "a" + "." + "b". The name is
        /// rebuilt on every call by walking the parents.
        /// </summary>
        public virtual string getName()
		{
			string result = this.name;
			if (parent != null && !StringImpl.equals(parent.getName(), ""))
			{
				result = new java.lang.StringBuffer().append(parent.getName()).append(".").append(result).ToString();
			}
			return result;
		}

		public virtual void setLevel(Logger.Level level)
		{
			this.level = level;
		}

		public virtual Logger.Level getLevel()
		{
			return level;
		}

		/// <summary>
		/// Adding the same handler twice has no effect, and removing one that is not there also has
		/// no effect.
		/// </summary>
		public virtual void addHandler(Logger.Handler handler)
		{
			if (!handlers.contains(handler))
			{
				handlers.add(handler);
			}
		}

		public virtual void removeHandler(Logger.Handler handler)
		{
			if (handlers.contains(handler))
			{
				handlers.remove(handler);
			}
		}

        public virtual void debug(object message)
		{
			log(Logger.Level.DEBUG, message);
		}

        public virtual void performance(object message)
		{
			log(Logger.Level.PERFORMANCE, message);
		}

        public virtual void info(object message)
		{
			log(Logger.Level.INFO, message);
		}

        public virtual void audit(object message)
		{
			log(Logger.Level.AUDIT, message);
		}

        public virtual void warning(object message)
		{
			log(Logger.Level.WARNING, message);
		}

        public virtual void error(object message)
		{
			log(Logger.Level.ERROR, message);
		}

        public virtual void fatal(object message)
		{
			log(Logger.Level.FATAL, message);
		}

		/// <summary>Creates and returns a copy of this <code>Object</code>. The precise meaning
		/// of "copy" may depend on the class of the object. The general
		/// intent is that, for any object <tt>x</tt>, the expression:
		/// <blockquote>
		/// <pre>
		/// x.clone() != x</pre></blockquote>
		/// will be true, and that the expression:
		/// <blockquote>
		/// <pre>
		/// x.clone().getClass() == x.getClass()</pre></blockquote>
		/// will be <tt>true</tt>, but these are not absolute requirements.
		/// While it is typically the case that:
		/// <blockquote>
		/// <pre>
		/// x.clone().equals(x)</pre></blockquote>
		/// will be <tt>true</tt>, this is not an absolute requirement.
		/// <p>
		/// By convention, the returned object should be obtained by calling
		/// <tt>super.clone</tt>.  If a class and all of its superclasses (except
		/// <tt>Object</tt>) obey this convention, it will be the case that
		/// <tt>x.clone().getClass() == x.getClass()</tt>.
		/// <p>
		/// By convention, the object returned by this method should be independent
		/// of this object (which is being cloned).  To achieve this independence,
		/// it may be necessary to modify one or more fields of the object returned
		/// by <tt>super.clone</tt> before returning it.  Typically, this means
		/// copying any mutable objects that comprise the internal "deep structure"
		/// of the object being cloned and replacing the references to these
		/// objects with references to the copies.  If a class contains only
		/// primitive fields or references to immutable objects, then it is usually
		/// the case that no fields in the object returned by <tt>super.clone</tt>
		/// need to be modified.
		/// 
		/// </summary>
		/// <returning>     a clone of this instance.
		/// </returning>
		/// <exception cref="java.lang.CloneNotSupportedException - if the object's class">    does not
		/// support the <code>Cloneable</code> interface. Subclasses
		/// that override the <code>clone</code> method can also
		/// throw this exception to indicate that an instance cannot
		/// be cloned.
		/// 
		/// </exception>
		/// <seealso cref="java.lang.Cloneable">
		/// </seealso>
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		/// <summary>Returns a string representation of the object. In general, the
		/// <code>toString</code> method returns a string that
		/// "textually represents" this object. The result should
		/// be a concise but informative representation that is easy for a
		/// person to read.
		/// It is recommended that all subclasses override this method.
		/// <p>
		/// The <code>toString</code> method for class <code>Object</code>
		/// returns a string consisting of the name of the class of which the
		/// object is an instance, the at-sign character `<code>@</code>', and
		/// the unsigned hexadecimal representation of the hash code of the
		/// object. In other words, this method returns a string equal to the
		/// value of:
		/// <blockquote>
		/// <pre>
		/// getClass().getName() + '@' + Integer.toHexString(hashCode())
		/// </pre></blockquote>
		/// 
		/// </summary>
		/// <returning>     a string representation of the object.
		/// </returning>
		[JavaFlags(4227073)]
		public override String ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}
