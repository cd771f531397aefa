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

        /// <summary>
        /// The root logger has an empty name. Log lines go to the file named by the
        /// lornevia.c4.utilities.Logger.File setting; without it nothing is written.
        /// </summary>
        static Logger()
        {
            root = new Logger();
            String file = Configuration.get("lornevia.c4.utilities.Logger.File");
            if (file != null)
            {
                try
                {
                    logStream = new java.io.FileOutputStream(file, true);
                }
                catch (System.Exception)
                {
                    logStream = null;
                }
            }
        }

        public static Logger getRootLogger()
        {
            return root;
        }

        /// <summary>
        /// Writes one line "time level [thread] name: message". Lines of all threads go to the one
        /// stream under its lock, so they never interleave.
        /// </summary>
        public virtual void log(String level, String msg)
        {
            if (logStream != null)
            {
                String line = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " [" +
                    System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + name + ": " + msg + "\r\n";
                lock (logStream)
                {
                    logStream.write((sbyte[])(object)System.Text.Encoding.UTF8.GetBytes(line));
                    logStream.flush();
                }
            }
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
