using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;


namespace lornevia.c4.utilities
{
    [JavaFlags(32)]
    public class Logger
    {
        /// <summary>
        /// Never assigned in the code shown, so getRootLogger returns null unless set elsewhere.
        /// </summary>
        static Logger root;
        static java.io.FileOutputStream logStream;
        String name;


        /// <summary>
        /// A logger built this way has an empty name.
        /// </summary>
        Logger():
            this("")
        {
        }

        public Logger(String name)
        {
            this.name = name;
        }

        public static Logger getRootLogger()
        {
            return root;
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
