// Stand-in for the J# runtime (vjslib): java.lang.Class, a Java view of a .NET Type. Java names use '.' between
// packages and '$' before a nested class; .NET uses '+'.
namespace java.lang
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public sealed class Class
    {
        private static readonly Dictionary<Type, Class> classes = new Dictionary<Type, Class>();
        private readonly Type type;

        private Class(Type type)
        {
            this.type = type;
        }

        public static Class FromType(Type type)
        {
            if (type == null)
            {
                return null;
            }
            lock (classes)
            {
                Class c;
                if (!classes.TryGetValue(type, out c))
                {
                    c = new Class(type);
                    classes[type] = c;
                }
                return c;
            }
        }

        public static Type ToType(Class c)
        {
            return c == null ? null : c.type;
        }

        /// <summary>Finds a class by its Java name in the loaded assemblies.</summary>
        public static Class forName(string name)
        {
            if (name == null)
            {
                throw new NullPointerException();
            }
            Type t = findType(name);
            if (t == null)
            {
                throw new ClassNotFoundException(name);
            }
            return FromType(t);
        }

        /// <summary>J#'s form: the class named in the given assembly (loaded when it isn't yet).</summary>
        public static Class forName(string assemblyName, string name, bool ignoreCase)
        {
            Assembly assembly;
            try
            {
                assembly = Assembly.Load(assemblyName);
            }
            catch (System.Exception e)
            {
                throw new ClassNotFoundException(name, e);
            }
            Type t = assembly.GetType(name.Replace('$', '+'), false, ignoreCase);
            if (t == null)
            {
                throw new ClassNotFoundException(name);
            }
            return FromType(t);
        }

        private static Type findType(string name)
        {
            string netName = name.Replace('$', '+');
            Type t = Type.GetType(netName, false);
            if (t != null)
            {
                return t;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = assembly.GetType(netName, false);
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        public string getName()
        {
            return com.ms.vjsharp.lang.ObjectImpl.javaClassName(type);
        }

        public bool isInstance(object obj)
        {
            return obj != null && type.IsInstanceOfType(obj);
        }

        public bool isAssignableFrom(Class c)
        {
            return type.IsAssignableFrom(c.type);
        }

        public bool isArray()
        {
            return type.IsArray;
        }

        public bool isInterface()
        {
            return type.IsInterface;
        }

        public Class getComponentType()
        {
            return type.IsArray ? FromType(type.GetElementType()) : null;
        }

        public Class getSuperclass()
        {
            return FromType(type.BaseType);
        }

        public object newInstance()
        {
            try
            {
                return Activator.CreateInstance(type);
            }
            catch (TargetInvocationException e)
            {
                throw com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e.InnerException);
            }
            catch (MissingMethodException e)
            {
                throw new InstantiationException(getName(), e);
            }
            catch (MemberAccessException e)
            {
                throw new IllegalAccessException(getName(), e);
            }
        }

        public override string ToString()
        {
            return (type.IsInterface ? "interface " : "class ") + getName();
        }
    }
}
