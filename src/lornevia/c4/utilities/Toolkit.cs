/*
 * Defines the operations each UI toolkit implementation supplies, such as yielding to pending
 * events, posting and unposting jobs, showing messages and starting or stopping, and holds one
 * shared instance of the chosen implementation. setToolkitClass records an implementation class
 * name and drops the cached instance, and getInstance then creates a new instance by reflection on
 * its next call.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;


namespace lornevia.c4.utilities
{
    public abstract class Toolkit
    {

        /// <summary>
        /// Event type codes for yield(int); All equals Int32.MaxValue.
        /// </summary>
        [JavaFlags(57)]										// public final synchronized class Toolkit.Events.
        public sealed class Events
        {
            public const int Socket = 0x0;						// public static final int Toolkit.Events.Socket.
            public const int All = 0x7fffffff;					// public static final int Toolkit.Events.All.


            public Events() { }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override String ToString() { return ObjectImpl.jloToString(this); }

        }	// end of class lornevia.c4.utilities.Toolkit.Events

        private const String TOOLKIT_SWT_SHORT = "swt";
        private const String TOOLKIT_AWT_SHORT = "awt";                // use AWT/Swing
        private const String TOOLKIT_SWING_SHORT = "swing";                // use AWT/Swing
        private const String TOOLKIT_FORMS_SHORT = "forms";
        private const String TOOLKIT_CLR_SHORT = "clr";

        /// <summary>
        /// Class name set by setToolkitClass; while it is null, getInstance uses the platform
        /// default.
        /// </summary>
        static String klass;

        static Toolkit instance;

        public Toolkit()
        {
        }

        /// <summary>
        /// Only a different name clears the cached instance, so repeating the current name keeps
        /// the existing toolkit and its state.
        /// </summary>
        public static void setToolkitClass(String klass)
        {
            if (Toolkit.klass == null || !StringImpl.equals(Toolkit.klass, klass))
            {
                Toolkit.klass = klass;
                instance = null;
            }
        }

        /// <summary>
        /// The toolkit named by setToolkitClass, or the platform's default, created on first use
        /// and kept until another class is chosen. A short name picks the Windows Forms toolkit.
        /// </summary>
        public static Toolkit getInstance()
        {
            if (instance == null)
            {
                String name = klass == null ? Platform.getDefaultToolkitClass() : klass;
                if (StringImpl.equalsIgnoreCase(name, TOOLKIT_FORMS_SHORT) || StringImpl.equalsIgnoreCase(name, TOOLKIT_CLR_SHORT))
                {
                    name = Platform.getDefaultToolkitClass();
                }
                // Only forms and clr, in any case, are replaced; any other value must name a
                // loadable class with a public no-argument constructor that derives from Toolkit,
                // or the cast fails.
                instance = (Toolkit)java.lang.Class.forName(name).newInstance();
            }
            return instance;
        }

        public abstract String name();

        public abstract String getImplementation();

        public abstract void yield();

        /// <summary>
        /// Implementations may override this to yield for one event type only; the default ignores
        /// the type.
        /// </summary>
        public virtual
            void yield(int type)
        {
            yield();
        }

        public abstract void post(java.lang.Runnable job);

        public abstract bool unpost(java.lang.Runnable job);

        public abstract void message(String caption, String text);

        public abstract void start();

        public abstract void stop();

        public abstract Object window(Object o);

        public abstract int getHostWindow();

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
