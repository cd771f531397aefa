// Stand-in for the J# runtime (vjslib): java.lang.reflect.Method over a .NET MethodInfo. invoke unwraps Java boxes
// (Integer ...) for primitive parameters and wraps a primitive result in its Java box, as Java's reflection does.
namespace java.lang.reflect
{
    using global::System.Reflection;

    public sealed class Method
    {
        private readonly MethodInfo method;

        internal Method(MethodInfo method)
        {
            this.method = method;
        }

        public string getName()
        {
            return method.Name;
        }

        public Class getDeclaringClass()
        {
            return Class.FromType(method.DeclaringType);
        }

        public Class getReturnType()
        {
            return Class.FromType(method.ReturnType);
        }

        public Class[] getParameterTypes()
        {
            return Constructor.classes(method.GetParameters());
        }

        public int getModifiers()
        {
            return Modifier.of(method);
        }

        public object invoke(object obj, object[] args)
        {
            if (!method.IsStatic && obj == null)
            {
                throw new NullPointerException();
            }
            object[] parameters = Constructor.unwrap(method.GetParameters(), args);
            object result;
            try
            {
                result = method.Invoke(obj, parameters);
            }
            catch (TargetInvocationException e)
            {
                throw new InvocationTargetException(e.InnerException);
            }
            catch (TargetException e)
            {
                throw new IllegalArgumentException(e.Message);
            }
            catch (global::System.ArgumentException e)
            {
                throw new IllegalArgumentException(e.Message);
            }
            catch (global::System.MemberAccessException e)
            {
                throw new IllegalAccessException(e.Message);
            }
            return Constructor.wrap(result);
        }

        public override bool Equals(object obj)
        {
            Method other = obj as Method;
            return other != null && other.method.Equals(method);
        }

        public override int GetHashCode()
        {
            return com.ms.vjsharp.lang.StringImpl.hashCode(method.DeclaringType.FullName) ^ com.ms.vjsharp.lang.StringImpl.hashCode(method.Name);
        }

        public override string ToString()
        {
            // Java's Method.toString also gives the modifiers, the parameter types in parentheses
            // and any throws clause, with Java type names such as int; this stub gives only the
            // return type's .NET full name, such as System.Int32, then the class and the method
            // name.
            return method.ReturnType.FullName + " " + com.ms.vjsharp.lang.ObjectImpl.javaClassName(method.DeclaringType) + "." + method.Name;
        }
    }
}
