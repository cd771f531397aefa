// Stand-in for the J# runtime (vjslib): java.lang.Class, a Java view of a .NET Type. Java names use '.' between
// packages and '$' before a nested class; .NET uses '+'.
namespace java.lang
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Reflection;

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
            catch (global::System.Exception e)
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
            // For an array type this gives the Class of System.Array, the base type .NET reports,
            // while Java's getSuperclass gives Object's Class for every array class.
            return FromType(type.BaseType);
        }

        /// <summary>J# lets a .NET Type stand where a Class is expected.</summary>
        public static implicit operator Class(Type type)
        {
            return FromType(type);
        }

        public bool isPrimitive()
        {
            // Reflection's IsPrimitive is also true for IntPtr and UIntPtr, which have no Java
            // primitive, so here those types count as primitive too.
            return type.IsPrimitive || type == typeof(void);
        }

        public int getModifiers()
        {
            return java.lang.reflect.Modifier.of(type);
        }

        /// <summary>The interfaces the class (or interface) itself names, not those it inherits.</summary>
        public Class[] getInterfaces()
        {
            // Reflection lists every interface, inherited ones too, so this only guesses the
            // direct ones: it drops any the base type implements and any that another listed
            // interface extends. Java gives exactly the interfaces named in the implements or
            // extends clause, in their order, so an interface also named by a superclass, or named
            // beside one that extends it, is left out here though Java lists it.
            Type[] all = type.GetInterfaces();
            List<Class> direct = new List<Class>();
            foreach (Type candidate in all)
            {
                if (type.BaseType != null && candidate.IsAssignableFrom(type.BaseType))
                {
                    continue;
                }
                bool inherited = false;
                foreach (Type other in all)
                {
                    if (other != candidate && candidate.IsAssignableFrom(other))
                    {
                        inherited = true;
                        break;
                    }
                }
                if (!inherited)
                {
                    direct.Add(FromType(candidate));
                }
            }
            return direct.ToArray();
        }

        /// <summary>The public methods, those it inherits too (an interface's own and its super-interfaces').</summary>
        public java.lang.reflect.Method[] getMethods()
        {
            List<java.lang.reflect.Method> methods = new List<java.lang.reflect.Method>();
            List<Type> types = new List<Type>();
            types.Add(type);
            if (type.IsInterface)
            {
                types.AddRange(type.GetInterfaces());
            }
            foreach (Type t in types)
            {
                // Without BindingFlags.FlattenHierarchy, reflection returns no public static
                // methods declared by base classes, so inherited static methods are absent here,
                // while Java's getMethods includes those of superclasses.
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                {
                    if (!m.IsSpecialName)
                    {
                        methods.Add(new java.lang.reflect.Method(m));
                    }
                }
            }
            return methods.ToArray();
        }

        /// <summary>The public method of that name whose parameter types are exactly those given.</summary>
        public java.lang.reflect.Method getMethod(string name, Class[] parameterTypes)
        {
            Type[] types = toTypes(parameterTypes);
            foreach (java.lang.reflect.Method m in getMethods())
            {
                if (m.getName() == name && sameTypes(m.getParameterTypes(), types))
                {
                    return m;
                }
            }
            throw new NoSuchMethodException(getName() + "." + name);
        }

        public java.lang.reflect.Constructor[] getConstructors()
        {
            ConstructorInfo[] infos = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance);
            java.lang.reflect.Constructor[] result = new java.lang.reflect.Constructor[infos.Length];
            for (int i = 0; i < infos.Length; i++)
            {
                result[i] = new java.lang.reflect.Constructor(infos[i]);
            }
            return result;
        }

        /// <summary>The public constructor whose parameter types are exactly those given.</summary>
        public java.lang.reflect.Constructor getConstructor(Class[] parameterTypes)
        {
            ConstructorInfo info = type.GetConstructor(BindingFlags.Public | BindingFlags.Instance, null, toTypes(parameterTypes), null);
            if (info == null)
            {
                throw new NoSuchMethodException(getName() + ".<init>");
            }
            return new java.lang.reflect.Constructor(info);
        }

        private static Type[] toTypes(Class[] classes)
        {
            if (classes == null)
            {
                return Type.EmptyTypes;
            }
            Type[] types = new Type[classes.Length];
            for (int i = 0; i < classes.Length; i++)
            {
                types[i] = classes[i].type;
            }
            return types;
        }

        private static bool sameTypes(Class[] classes, Type[] types)
        {
            if (classes.Length != types.Length)
            {
                return false;
            }
            for (int i = 0; i < classes.Length; i++)
            {
                if (classes[i].type != types[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>A resource beside the class: a name without a leading '/' is taken relative to the class's package.
        /// It is looked for among the embedded resources of the class's assembly (path with '.' for '/'), then as a
        /// file under the assembly's folder and the program's folder; null when it is nowhere.</summary>
        public java.io.InputStream getResourceAsStream(string name)
        {
            if (name == null)
            {
                throw new NullPointerException();
            }
            string path;
            if (name.StartsWith("/", StringComparison.Ordinal))
            {
                path = name.Substring(1);
            }
            else
            {
                Type outer = type;
                while (outer.IsNested)
                {
                    outer = outer.DeclaringType;
                }
                path = string.IsNullOrEmpty(outer.Namespace) ? name : outer.Namespace.Replace('.', '/') + "/" + name;
            }
            Assembly assembly = type.Assembly;
            string dotted = path.Replace('/', '.');
            foreach (string resource in assembly.GetManifestResourceNames())
            {
                if (string.Equals(resource, dotted, StringComparison.OrdinalIgnoreCase) || string.Equals(resource, path, StringComparison.OrdinalIgnoreCase))
                {
                    return new java.io.StreamInputStream(assembly.GetManifestResourceStream(resource));
                }
            }
            string relative = path.Replace('/', global::System.IO.Path.DirectorySeparatorChar);
            string assemblyDir = string.IsNullOrEmpty(assembly.Location) ? null : global::System.IO.Path.GetDirectoryName(assembly.Location);
            foreach (string dir in new string[] { assemblyDir, AppDomain.CurrentDomain.BaseDirectory })
            {
                if (dir == null)
                {
                    continue;
                }
                string file = global::System.IO.Path.Combine(dir, relative);
                if (global::System.IO.File.Exists(file))
                {
                    return new java.io.StreamInputStream(global::System.IO.File.OpenRead(file));
                }
            }
            return null;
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
            // A primitive Class also gets the "class " prefix here, while Java's toString gives
            // only the primitive's name, such as "int".
            return (type.IsInterface ? "interface " : "class ") + getName();
        }
    }
}
