using lornevia.c4;
using lornevia.c4.utilities;
using System.Runtime.InteropServices;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.installer;
using lornevia.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System;
using Product = lornevia.c4.Product;
using Logger = lornevia.application.core.interfaces.Logger;

namespace lornevia.application.plugin.installer
{
	public abstract partial class BaseInstaller
	{
		[JavaInterfaces("1;lornevia/application/core/interfaces/Logger;"), JavaFlags(42)]
		private partial class InstallLogger : Logger
		{
			private Logger.Level level = null;
			private string logfilename = null;
			/// <summary>
			/// These fields are set here. log, called by each level method, is not among these
			/// members.
			/// </summary>
			private bool logfileInitialized = false;

			public InstallLogger()
			{
				logfileInitialized = false;
				level = Logger.Level.ALL;
			}

			
			public virtual Logger getRootLogger()
			{
				return BaseInstaller.installLogger;
			}

			
			/// <summary>
			/// The name and the client are ignored. Every installer writes to one log.
			/// </summary>
			public virtual Logger getLogger(string name)
			{
				return getRootLogger();
			}

			public virtual Logger getLogger(object client)
			{
				return getRootLogger();
			}

			
			public virtual string getName()
			{
				return "InstallLogger";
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
			/// Handlers are accepted and thrown away, so addHandler and removeHandler have no
			/// effect.
			/// </summary>
			public virtual void addHandler(Logger.Handler handler)
			{
			}

			
			public virtual void removeHandler(Logger.Handler handler)
			{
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

		/// <summary>
		/// The name of a property that is read outside these members.
		/// </summary>
		[JavaFlags(28)]public const string WINDOWS_SERVICES = "DB_DC_AS_WINDOWS_SERVICES";
		[JavaFlags(4)]public Logger logger;

		/// <summary>
		/// Made once when the class loads and shared by every installer. Setting its level
		/// therefore affects them all.
		/// </summary>
		private static Logger installLogger = new BaseInstaller.InstallLogger();

		[JavaFlags(4)]public BaseInstaller()
		{
			// Each installer starts out with the shared install logger. A subclass may replace the
			// logger field.
			logger = installLogger;
		}

		public abstract void install(Product product);

		public abstract void repair(Product product);

		public abstract void uninstall(Product product);

		/// <summary>
		/// The path of install.properties, resolved by Locator on each call.
		/// </summary>
		public static string getInstallPropertiesFile()
		{
			string file = Locator.getAbsolutePath("install.properties");
			return file;
		}

		/// <summary>
		/// The product's information and identifier are resolved at once, so this waits on the
		/// product. A null identifier would be printed as "null" in the log messages.
		/// </summary>
		[JavaFlags(4)]public virtual string productIdentifier(Product product)
		{
            Information information = (Information)lornevia.c4.utilities.Result.resolve(product.getInformation());
            string identifier = lornevia.c4.utilities.Result.resolveAsString(information.getProductIdentifier());
			return identifier;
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
