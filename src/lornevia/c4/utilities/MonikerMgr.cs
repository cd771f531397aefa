/*
 * Keeps one process-wide registry from names to objects in a static HashMap: Set stores or
 * replaces the object under a name, and Get returns it, or null when the name is absent. HOST and
 * PRODUCT are names given as constants, and the private constructor prevents instances.
 */
using System;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;


namespace lornevia.c4.utilities
{
    public class MonikerMgr
    {
        public const String HOST = "#Host";
        public const String PRODUCT = "#Product";

        private static java.util.HashMap HostMap = new java.util.HashMap();

        private MonikerMgr() { }

        public static Object Get(String name)
        {
            return HostMap.get(name);
        }

        public static void Set(String name, System.Object @object)
        {
            HostMap.put(name , @object);
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }


        [JavaFlags(4227073)]
        public override String ToString() { return ObjectImpl.jloToString(this); }
    }
}
