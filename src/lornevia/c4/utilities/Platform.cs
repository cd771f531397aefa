/*
 * Gathers static helpers that connect the program's Java-style library layer with .NET: folder
 * paths, the process id, environment lookup, interface listing, and conversion between Java
 * wrapper objects and .NET boxed primitives. The box and unbox pairs are the base that
 * javaPrimitiveToDotNet builds on. invoke relies on that conversion to call a method by name
 * through reflection. Failures in invoke are written through log, which creates the shared logger
 * on first use.
 */
using System;
using System.Diagnostics;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;


namespace lornevia.c4.utilities
{
    /**
     * Contains platform-specific hard-coded strings and defaults.
    */
    public class Platform
    {

        /// <summary>
        /// Shared by every static call and stays null until log first runs.
        /// </summary>
        static Logger logger;

        /// <summary>
        /// Private, so no code outside the class can create an instance.
        /// </summary>
        private Platform()
        {
        }

        public static String getWindowToolkit()
        {
            // Reports the name of whatever toolkit Toolkit.getInstance currently returns.
            return Toolkit.getInstance().name();
        }

        public static String getDefaultToolkitClass()
        {
            // A fully qualified class name, given as a string rather than a type reference.
            return "lornevia.c4.utilities.ToolkitCLR";
        }

        public static String getCommonApplicationDataPath()
        {
            // The machine-wide data folder, shared by all users.
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
        }

        public static String getLocalApplicationDataPath()
        {
            // The per-user folder that does not roam with the user's profile.
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
        }

        public static String getApplicationDataPath()
        {
            // The per-user roaming folder.
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        }

        public static String getProcessId()
        {
            // The current process id as a decimal string.
            return java.lang.Integer.toString(System.Diagnostics.Process.GetCurrentProcess().Id);
        }

        public static java.lang.Class[] getInterfaces(java.lang.Class klass)
        {
            Type t = java.lang.Class.ToType(klass);
            Type[] types = t.GetInterfaces();
            // One extra slot is reserved for an interface class, which is put last in the list of
            // its own interfaces.
            java.lang.Class[] interfaces = new java.lang.Class[types.Length + (klass.isInterface() ? 1 : 0)];
            for (int i = 0; i < types.Length; i++)
            {
                // Each CLR interface type is converted back to its Java class, in the order
                // GetInterfaces gives.
                interfaces[i] = java.lang.Class.FromType(types[i]);
            }
            if (klass.isInterface())
            {
                interfaces[types.Length] = klass;
            }
            return interfaces;
        }

        /// <summary>
        /// Obsolete, so the compiler warns at every use of these constants.
        /// </summary>
        [Obsolete]
        public const String FORMS_WINDOW_TOOLKIT =
            "Forms.Window.Toolkit";
        [Obsolete]
        public const String SWT_WINDOW_TOOLKIT =
            "Swt.Window.Toolkit";
        [Obsolete]
        public const String AWT_WINDOW_TOOLKIT =
            "Awt.Window.Toolkit";

        public static Object boxBoolean(bool b, bool primitive)
        {
            // With primitive true the value is a .NET boxed value; otherwise it is wrapped in the
            // Java wrapper class.
            Object result = primitive ?
                (Object)b : (Object)new java.lang.Boolean(b);
            return result;
        }

        public static Object boxByte(SByte b, bool primitive)
        {
            // The signed byte is reinterpreted as unsigned, so -1 becomes 255 in the .NET box.
            Object result = primitive ?
                (Object)((Byte)b) : (Object)new java.lang.Byte(b);
            return result;
        }

        /// <summary>
        /// The cast to Char changes nothing; it only keeps the same shape as the other box methods.
        /// </summary>
        public static Object boxChar(Char c, bool primitive)
        {
            Object result = primitive ?
                (Object)((Char)c) : (Object)new java.lang.Character(c);
            return result;
        }

        public static Object boxDouble(Double d, bool primitive)
        {
            Object result = primitive ?
                (Object)((Double)d) : (Object)new java.lang.Double(d);
            return result;
        }

        public static Object boxFloat(Single f, bool primitive)
        {
            Object result = primitive ?
                (Object)((Single)f) : (Object)new java.lang.Float(f);
            return result;
        }

        public static Object boxInt(int i, bool primitive)
        {
            Object result = primitive ?
                (Object)((int)i) : (Object)new java.lang.Integer(i);
            return result;
        }

        public static Object boxLong(Int64 l, bool primitive)
        {
            Object result = primitive ?
                (Object)((Int64)l) : (Object)new java.lang.Long(l);
            return result;
        }

        public static Object boxShort(Int16 s, bool primitive)
        {
            Object result = primitive ?
                (Object)((Int16)s) : (Object)new java.lang.Short(s);
            return result;
        }

        public static Boolean unboxBoolean(Object b)
        {
            // Anything that is neither a Java Boolean nor a boxed primitive gives false instead of
            // failing.
            Boolean result = false;
            // A Java wrapper is tested first; otherwise the object's class is compared with the
            // wrapper's TYPE, which is how a .NET boxed primitive is recognised.
            if (b is java.lang.Boolean)
                result = ((java.lang.Boolean)b).booleanValue();
            else if (ObjectImpl.getClass(b) == java.lang.Boolean.TYPE)
                result = (Boolean)b;
            return result;
        }

        public static SByte unboxByte(Object b)
        {
            // A .NET byte 200 is read back as signed, giving -56.
            SByte result = 0;
            if (b is java.lang.Byte)
                result = ((java.lang.Byte)b).byteValue();
            else if (ObjectImpl.getClass(b) == java.lang.Byte.TYPE)
                result = (SByte)(Byte)b;
            return result;
        }

        public static Char unboxChar(Object c)
        {
            // '\0' is what any unrecognised object gives.
            Char result = '\0';
            if (c is java.lang.Character)
                result = ((java.lang.Character)c).charValue();
            else if (ObjectImpl.getClass(c) == java.lang.Character.TYPE)
                result = (Char)c;
            return result;
        }

        public static Double unboxDouble(Object d)
        {
            Double result = 0.0;
            if (d is java.lang.Double)
                result = ((java.lang.Double)d).doubleValue();
            else if (ObjectImpl.getClass(d) == java.lang.Double.TYPE)
                result = (Double)d;
            return result;
        }

        public static Single unboxFloat(Object f)
        {
            Single result = 0.0f;
            if (f is java.lang.Float)
                result = ((java.lang.Float)f).floatValue();
            else if (ObjectImpl.getClass(f) == java.lang.Float.TYPE)
                result = (Single)f;
            return result;
        }

        /// <summary>
        /// Only an exact int match converts, so a java.lang.Long holding 7 passes neither test and
        /// gives 0 rather than 7.
        /// </summary>
        public static int unboxInt(Object i)
        {
            int result = 0;
            if (i is java.lang.Integer)
                result = ((java.lang.Integer)i).intValue();
            else if (ObjectImpl.getClass(i) == java.lang.Integer.TYPE)
                result = (int)i;
            return result;
        }

        public static Int64 unboxLong(Object l)
        {
            Int64 result = 0;
            if (l is java.lang.Long)
                result = ((java.lang.Long)l).longValue();
            else if (ObjectImpl.getClass(l) == java.lang.Long.TYPE)
                result = (Int64)l;
            return result;
        }

        public static Int16 unboxShort(Object s)
        {
            Int16 result = 0;
            if (s is java.lang.Short)
                result = ((java.lang.Short)s).shortValue();
            else if (ObjectImpl.getClass(s) == java.lang.Short.TYPE)
                result = (Int16)s;
            return result;
        }

        /// <summary>
        /// Calls the public method of o with the given name whose parameters accept the given
        /// arguments (a null type matches any reference parameter, a Java wrapper its primitive).
        /// The return value goes to results[0] and its declared class is returned; a failure,
        /// including no such method, leaves an InvokeFailure there and returns InvokeFailure's
        /// class.
        /// </summary>
        public static java.lang.Class invoke(Object o, String name, java.lang.Class[] parameterTypes, Object[] parameters, Object[] results)
        {
            java.lang.Class resultType;
            try
            {
                // One array serves every candidate method and is refilled on each check, so after
                // a match it holds that method's converted arguments.
                Object[] arguments = new Object[parameters.Length];
                System.Reflection.MethodInfo found = null;
                // GetMethods lists public instance and static methods, inherited ones included,
                // and the first candidate that matches wins.
                foreach (System.Reflection.MethodInfo method in o.GetType().GetMethods())
                {
                    System.Reflection.ParameterInfo[] formal = method.GetParameters();
                    // Names are compared case-sensitively, and only methods with exactly as many
                    // parameters as arguments are checked.
                    if (method.Name != name || formal.Length != parameters.Length)
                        continue;
                    bool matches = true;
                    for (int i = 0; matches && i < formal.Length; i++)
                    {
                        Type type = formal[i].ParameterType;
                        // Only primitive parameters get a Java wrapper converted; reference
                        // parameters receive the object unchanged.
                        arguments[i] = type.IsPrimitive ? javaPrimitiveToDotNet(parameters[i]) : parameters[i];
                        // A null type says nothing about the argument, so it matches any reference
                        // parameter but no value-type parameter.
                        if (parameterTypes[i] == null)
                            matches = !type.IsValueType;
                        else
                            matches = type.IsAssignableFrom(java.lang.Class.ToType(parameterTypes[i])) || type.IsInstanceOfType(arguments[i]);
                    }
                    if (matches)
                    {
                        found = method;
                        break;
                    }
                }
                if (found == null)
                {
                    // Thrown inside the try, so the general catch below turns it into an
                    // InvokeFailure like any other failure.
                    throw new java.lang.NoSuchMethodException(name);
                }
                // results needs at least one slot; for a void method Invoke returns null, which is
                // stored.
                results[0] = found.Invoke(o, arguments);
                resultType = java.lang.Class.FromType(found.ReturnType);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // TargetInvocationException wraps what the called method itself threw, so the
                // inner exception is the one logged and stored.
                log("warning", "invoke(): [" + name + "] threw " + e.InnerException);
                results[0] = new InvokeFailure(e.InnerException);
                resultType = java.lang.Class.FromType(typeof(InvokeFailure));
            }
            catch (System.Exception e)
            {
                // Reaches here for errors before or during the call that are not from the method
                // body, such as a null target, too short arrays, or no matching method.
                log("warning", "invoke(): [" + name + "] could not be called (" + e + ").");
                results[0] = new InvokeFailure(e);
                resultType = java.lang.Class.FromType(typeof(InvokeFailure));
            }
            return resultType;
        }

        /// <summary>
        /// Java wrapper objects become .NET boxed primitives; null and any other type are returned
        /// unchanged.
        /// </summary>
        private static Object javaPrimitiveToDotNet(Object j)
        {
            Object result = j;
            if (j != null)
            {
                // Exact class comparison: java.lang.Integer(5) goes through unboxInt to 5 and then
                // boxInt with primitive true, giving a boxed .NET int 5.
                if (ObjectImpl.getClass(j) == java.lang.Class.FromType(typeof(java.lang.Boolean)))
                    result = boxBoolean(unboxBoolean(j), true);
                else if (ObjectImpl.getClass(j) == java.lang.Class.FromType(typeof(java.lang.Byte)))
                    result = boxByte(unboxByte(j), true);
                else if (ObjectImpl.getClass(j) == java.lang.Class.FromType(typeof(java.lang.Character)))
                    result = boxChar(unboxChar(j), true);
                else if (ObjectImpl.getClass(j) == java.lang.Class.FromType(typeof(java.lang.Double)))
                    result = boxDouble(unboxDouble(j), true);
                else if (ObjectImpl.getClass(j) == java.lang.Class.FromType(typeof(java.lang.Float)))
                    result = boxFloat(unboxFloat(j), true);
                else if (ObjectImpl.getClass(j) == java.lang.Class.FromType(typeof(java.lang.Integer)))
                    result = boxInt(unboxInt(j), true);
                else if (ObjectImpl.getClass(j) == java.lang.Class.FromType(typeof(java.lang.Long)))
                    result = boxLong(unboxLong(j), true);
                else if (ObjectImpl.getClass(j) == java.lang.Class.FromType(typeof(java.lang.Short)))
                    result = boxShort(unboxShort(j), true);
            }
            return result;
        }

        /// <summary>
        /// The logger is made on first use and named after this class.
        /// </summary>
        static void log(String level,
                               String msg)
        {
            // Made on first use, so code that never logs never builds a Logger.
            if (logger == null)
            {
                logger =
                    new Logger(java.lang.Class.FromType(typeof(Platform)).getName());
            }
            // The level string is passed on unchanged; its meaning is up to Logger.
            logger.log(level, msg);
        }

        public static String getEnv(String key)
        {
            // Returns null when the variable is not set.
            return System.Environment.GetEnvironmentVariable(key);
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual Object MemberwiseClone()
        {
            // ObjectImpl.clone runs first; the object returned is the CLR's shallow memberwise
            // copy.
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }


        [JavaFlags(4227073)]
        public override String ToString() { return ObjectImpl.jloToString(this); }
    }
}
