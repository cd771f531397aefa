#if CODE_ANALYSIS
    using System.Diagnostics.CodeAnalysis;
#endif

using lornevia.core;
using System;

namespace lornevia.util
{
    /// <summary>
    /// Base class for all dynamically loaded UI factories.
    /// </summary>
    public abstract class UIFactory
    {
		/// <summary>Tool kit currently in use as determined from the system property 
        /// "UITOOLKIT".  Supported values are:
        /// awt  : Sun API for AWT 1.2 
        /// swt  : IBM SWT plugin API
        /// forms: MS .Net forms plugin API (the one this .NET program has, so it is taken when
        /// the property is not set)
        /// </summary>
        public static readonly System.String toolkit = java.lang.System.getProperty("UITOOLKIT", "forms");
		/// <summary> the AWT implementation
		/// </summary>
        public static readonly bool awtToolkit = (toolkit.Equals("awt"));
		/// <summary> the MS Forms implementation
		/// </summary>
        public static readonly bool formsToolkit = (toolkit.Equals("forms"));
		/// <summary> the SWT implementation
		/// </summary>
        public static readonly bool swtToolkit = (toolkit.Equals("swt"));
		/// <summary> the prefix to append to base class names to find toolkit specific
		/// implementation.
		/// </summary>
        public static readonly System.String toolkitPrefix = "";
        /// <summary> logger channel</summary>
		private static Logger logger = null;

        /// <summary>get the logger channel</summary>
        public static Logger getLogger()
        {
            if (logger == null)
			{
				logger = Logger.getLogger(java.lang.Class.FromType(typeof(UIFactory)));
			}
            return logger;
        }

        public static void  logError(System.String condition, System.String className, java.lang.Exception e)
        {
            System.String msg = condition + " <" + className + ">\n";
            getLogger().error((System.Object) (msg + Platform.toString(e)));
            throw new java.lang.IllegalArgumentException(msg + Platform.toString(e));
        }

        public static System.Object construct(java.lang.Class generic, System.Object parent, int style)
        {
			System.Object[] args = new System.Object[]{parent, new java.lang.Integer(style)};
			return construct(generic, args);
        }

        public static System.Object construct(java.lang.Class generic, System.Object[] arguments)
        {
            System.String name = generic.getName();
            int index = name.LastIndexOf((System.Char) '.');
            System.String pkg = name.Substring(0, (index + 1) - (0));
			System.String clsname = name.Substring(index + 1);
            System.String className = pkg + toolkitPrefix + clsname;
            java.lang.Class clazz = null;
            java.lang.reflect.Constructor constructor = null;
            try
            {
                clazz = ContextBroker.getClass(className);
            }
            catch (java.lang.ClassNotFoundException e)
            {
				if (!formsToolkit)
				{
					logError("Unable to find class", className, e);
				}
			}
            if (clazz == null && formsToolkit)
            {
                try
                {
                    clazz = ContextBroker.getClass(name);
                }
                catch (java.lang.ClassNotFoundException e2)
                {
                    logError("Unable to find class", className, e2);
                }
            }
            if (clazz == null)
            {
                logError("Unable to find class", className, new java.lang.ClassNotFoundException("Unable to find class " + className));
            }
            constructor = ContextBroker.getConstructor(clazz, arguments);
            if (constructor == null)
            {
                logError("Unable to find appropriate constructor", className, new java.lang.InstantiationException("Unable to find constructor for " + className));
            }
			try
			{
				Platform.setAccessible(constructor);
				return constructor.newInstance(arguments);
			}
            catch (java.lang.InstantiationException e)
            {
				logError("Unable to construct class", className, e);
            }
            catch (java.lang.IllegalAccessException e)
            {
				logError("Unable to access class", className, e);
            }
            catch (java.lang.reflect.InvocationTargetException e)
            {
				logError("Invocation exception on class", className, (java.lang.Exception) e.getTargetException());
            }
            return null;
        }

    }

}
