// Stand-in for the J# runtime (vjslib): java.lang.reflect.Modifier, Java's modifier bits of a class or member.
namespace java.lang.reflect
{
    public class Modifier
    {
        /// <summary>
        /// Only these seven of Java's modifier bits exist here; Java's Modifier also has
        /// SYNCHRONIZED, VOLATILE, TRANSIENT, NATIVE and STRICT, their isXxx tests and a toString.
        /// </summary>
        public const int PUBLIC = 0x0001;
        public const int PRIVATE = 0x0002;
        public const int PROTECTED = 0x0004;
        public const int STATIC = 0x0008;
        public const int FINAL = 0x0010;
        public const int INTERFACE = 0x0200;
        public const int ABSTRACT = 0x0400;

        public static bool isPublic(int mod)
        {
            return (mod & PUBLIC) != 0;
        }

        public static bool isPrivate(int mod)
        {
            return (mod & PRIVATE) != 0;
        }

        public static bool isProtected(int mod)
        {
            return (mod & PROTECTED) != 0;
        }

        public static bool isStatic(int mod)
        {
            return (mod & STATIC) != 0;
        }

        public static bool isFinal(int mod)
        {
            return (mod & FINAL) != 0;
        }

        public static bool isInterface(int mod)
        {
            return (mod & INTERFACE) != 0;
        }

        public static bool isAbstract(int mod)
        {
            return (mod & ABSTRACT) != 0;
        }

        internal static int of(global::System.Reflection.MethodBase m)
        {
            int mod = 0;
            if (m.IsPublic)
            {
                mod |= PUBLIC;
            }
            else if (m.IsPrivate)
            {
                mod |= PRIVATE;
            }
            else if (m.IsFamily || m.IsFamilyOrAssembly)
            {
                mod |= PROTECTED;
            }
            if (m.IsStatic)
            {
                mod |= STATIC;
            }
            if (m.IsAbstract)
            {
                mod |= ABSTRACT;
            }
            else if (m.IsFinal || (!m.IsVirtual && !m.IsConstructor && !m.IsStatic))
            {
                mod |= FINAL;
            }
            return mod;
        }

        internal static int of(global::System.Type t)
        {
            int mod = 0;
            if (t.IsPublic || t.IsNestedPublic)
            {
                mod |= PUBLIC;
            }
            else if (t.IsNestedPrivate)
            {
                mod |= PRIVATE;
            }
            else if (t.IsNestedFamily || t.IsNestedFamORAssem)
            {
                mod |= PROTECTED;
            }
            if (t.IsNested && t.IsAbstract && t.IsSealed)
            {
                mod |= STATIC;
            }
            if (t.IsInterface)
            {
                mod |= INTERFACE | ABSTRACT;
            }
            else if (t.IsAbstract)
            {
                mod |= ABSTRACT;
            }
            else if (t.IsSealed)
            {
                mod |= FINAL;
            }
            return mod;
        }
    }
}
