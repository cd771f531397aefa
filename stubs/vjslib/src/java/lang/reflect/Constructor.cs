// Stand-in for the J# runtime (vjslib): java.lang.reflect.Constructor over a .NET ConstructorInfo. newInstance unwraps
// Java boxes (Integer ...) for primitive parameters, as Java's reflection does.
namespace java.lang.reflect
{
    using global::System.Reflection;

    public sealed class Constructor
    {
        private readonly ConstructorInfo constructor;

        internal Constructor(ConstructorInfo constructor)
        {
            this.constructor = constructor;
        }

        public string getName()
        {
            return com.ms.vjsharp.lang.ObjectImpl.javaClassName(constructor.DeclaringType);
        }

        public Class getDeclaringClass()
        {
            return Class.FromType(constructor.DeclaringType);
        }

        public Class[] getParameterTypes()
        {
            return classes(constructor.GetParameters());
        }

        public int getModifiers()
        {
            return Modifier.of(constructor);
        }

        public object newInstance(object[] initargs)
        {
            if (constructor.DeclaringType.IsAbstract)
            {
                throw new InstantiationException(getName());
            }
            object[] parameters = unwrap(constructor.GetParameters(), initargs);
            try
            {
                return constructor.Invoke(parameters);
            }
            catch (TargetInvocationException e)
            {
                throw new InvocationTargetException(e.InnerException);
            }
            catch (global::System.ArgumentException e)
            {
                throw new IllegalArgumentException(e.Message);
            }
            catch (global::System.MemberAccessException e)
            {
                throw new IllegalAccessException(e.Message);
            }
        }

        internal static Class[] classes(ParameterInfo[] parameters)
        {
            Class[] result = new Class[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                result[i] = Class.FromType(parameters[i].ParameterType);
            }
            return result;
        }

        /// <summary>The arguments for a .NET call: a Java box given for a primitive parameter becomes the primitive;
        /// a wrong count is an IllegalArgumentException.</summary>
        internal static object[] unwrap(ParameterInfo[] parameters, object[] args)
        {
            int count = args == null ? 0 : args.Length;
            if (count != parameters.Length)
            {
                throw new IllegalArgumentException("wrong number of arguments");
            }
            object[] result = new object[count];
            for (int i = 0; i < count; i++)
            {
                object arg = args[i];
                global::System.Type type = parameters[i].ParameterType;
                // Java rejects a null for a primitive parameter, and any narrowing such as a Long
                // for an int, with IllegalArgumentException. Here a null reaches Invoke, which
                // passes zero, and a box of any Number type is narrowed by intValue and the like.
                if (type.IsPrimitive && arg != null)
                {
                    if (arg is Number)
                    {
                        Number n = (Number)arg;
                        if (type == typeof(int)) arg = n.intValue();
                        else if (type == typeof(long)) arg = n.longValue();
                        else if (type == typeof(double)) arg = n.doubleValue();
                        else if (type == typeof(float)) arg = n.floatValue();
                        else if (type == typeof(short)) arg = n.shortValue();
                        else if (type == typeof(sbyte)) arg = n.byteValue();
                        else if (type == typeof(byte)) arg = (byte)n.byteValue();
                    }
                    else if (arg is Boolean)
                    {
                        arg = ((Boolean)arg).booleanValue();
                    }
                    else if (arg is Character)
                    {
                        arg = ((Character)arg).charValue();
                    }
                }
                result[i] = arg;
            }
            return result;
        }

        /// <summary>A primitive result in its Java box.</summary>
        internal static object wrap(object value)
        {
            if (value is int) return new Integer((int)value);
            if (value is long) return new Long((long)value);
            if (value is double) return new Double((double)value);
            if (value is float) return new Float((float)value);
            if (value is short) return new Short((short)value);
            if (value is sbyte) return new Byte((sbyte)value);
            if (value is byte) return new Byte((sbyte)(byte)value);
            if (value is bool) return Boolean.valueOf((bool)value);
            if (value is char) return new Character((char)value);
            return value;
        }

        public override bool Equals(object obj)
        {
            Constructor other = obj as Constructor;
            return other != null && other.constructor.Equals(constructor);
        }

        public override int GetHashCode()
        {
            return com.ms.vjsharp.lang.StringImpl.hashCode(constructor.DeclaringType.FullName);
        }

        public override string ToString()
        {
            // Java's Constructor.toString gives the modifiers, class name and parameter types,
            // such as public java.lang.String(char[]), but this stub gives only the class name.
            return getName();
        }
    }
}
