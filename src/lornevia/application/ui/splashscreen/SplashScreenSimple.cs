/*
 * Shows a SplashScreenImpl on a separate thread and passes closing requests on to it. open()
 * builds the window and then a SplashThread, whose run() opens the window; the window's message
 * loop then runs on that thread until the window closes. The two fields are the shared state.
 * close() clears both, and the thread compares its captured window with the owner's current one
 * before opening it.
 */
using System.ComponentModel;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using lornevia.core;

namespace lornevia.application.ui.splashscreen
{
   
    [JavaInterfaces("1;lornevia/application/ui/splashscreen/SplashScreenBasic;")]
    public class SplashScreenSimple : SplashScreenBasic
    {
        private SplashScreenImpl splashScreen;
        private Thread thread;


        public SplashScreenSimple()
        {
            this.splashScreen = null;
            this.thread = null;
        }

        /// <summary>
        /// Only one splash at a time; calls while a thread exists do nothing.
        /// </summary>
        public virtual void open()
        {
            if (this.thread != null)
                return;
            this.splashScreen = new SplashScreenImpl();
            this.thread = new SplashScreenSimple.SplashThread(this);
            // start() returns at once, so the caller carries on while the window fades in on the
            // other thread.
            this.thread.start();
        }

        /// <summary>
        /// References are dropped even if the thread has died, so open() can start a new splash
        /// later.
        /// </summary>
        public virtual void close()
        {
            // A thread that is no longer alive has already left run(), so there is no open window
            // to fade out.
            if (this.thread != null && this.thread.isAlive())
                this.splashScreen.close();
            this.thread = null;
            this.splashScreen = null;
        }

        /// <summary>
        /// Does nothing before open() or after close().
        /// </summary>
        public virtual void close(object watch)
        {
            if (this.splashScreen == null)
                return;
            // Only the watch is set here. The thread and window references stay, so close() is
            // still needed before open() can start another splash.
            this.splashScreen.close(watch);
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }

        [JavaFlags(32)]

        [Inner]
        public class SplashThread : Thread
        {
            [JavaFlags(32770)] [EditorBrowsable(EditorBrowsableState.Never)]
            private SplashScreenSimple owner;


            private readonly SplashScreenImpl splashScreen;

            public override void run()
            {
                // A window that close() dropped before this thread began is not opened.
                if (this.owner.splashScreen == this.splashScreen)
                    this.splashScreen.open();
            }

            public SplashThread(SplashScreenSimple splashScreenSimple)
            {
                this.owner = splashScreenSimple;
                if (splashScreenSimple == null)
                    ObjectImpl.getClass(splashScreenSimple);
                // The window is captured now, which is why open() assigns the new window before
                // building this thread. In the other order, run() would see a mismatch and never
                // open it.
                this.splashScreen = splashScreenSimple.splashScreen;
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }
    }
}
