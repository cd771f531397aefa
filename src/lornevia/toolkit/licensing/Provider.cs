/*
 * Wraps a native license provider handle that is created lazily, the first time an instance method
 * needs it. On that first call, the preference strings stored for this class are pushed to the
 * native library as options. The handle is then created, the optional identifier and timeout are
 * applied, and a Heartbeat is built whose interval is half the timeout, or 90000 when there is
 * none. dispose() deletes the handle and stops the heartbeat, and the shutdown hook registered in
 * the constructor runs the same disposal at exit. Options, keys, the sharing mode and the advise
 * calls go straight to static native entry points and need no handle.
 */
namespace lornevia.toolkit.licensing {

    using System.Runtime.InteropServices;

    using java.lang;
    using System = global::System;
    using java.lang.@ref;
    using java.util;

    using lornevia.util;
    using lornevia.toolkit.utility;

    public partial class Provider {
        /// <summary>
        /// Fixed set of sharing modes, each built with a name and an integer from 0 to 3;
        /// setLicenseShare sends the mode's value to the native side.
        /// </summary>
        public class LicenseShare : Ordinal {
            private static int Shared;
            public static readonly LicenseShare None = new LicenseShare("None", 0);
            public static readonly LicenseShare User = new LicenseShare("User", 1);
            public static readonly LicenseShare Host = new LicenseShare("Host", 2);
            public static readonly LicenseShare UserAndHost = new LicenseShare("UserAndHost", 3);

            private LicenseShare(string name, int value) : base(name, value) {
            }
        }

        private static readonly string SCCS_ID;

        /// <summary>
        /// Counter shared by all instances. Each constructor pre-increments it, so the first
        /// provider gets uid 1 and later ones 2, 3 and so on.
        /// </summary>
        private static int _uid;

        private readonly int uid;
        /// <summary>
        /// Native handle, 0 while none exists. peer() creates it on demand and dispose() resets it
        /// to 0, so a later peer() call builds a fresh handle.
        /// </summary>
        private long _peer;
        private const int ZOMBIE = 180000;
        /// <summary>
        /// Interval handed to the Postmaster, set in peer(). It is half the timeout when one is
        /// given (timeout 60000 gives 30000), otherwise 90000.
        /// </summary>
        private int zombie;
        private string directory;
        private readonly string identifier;
        private readonly int timeout;
        private readonly Postmaster postmaster;
        private readonly Runnable shutdown;
        /// <summary>
        /// Static list of WeakReference entries shared by every provider; revoke() searches it by
        /// referent.
        /// </summary>
        private static readonly ArrayList licences = new ArrayList();

        /// <summary>
        /// Built anew each time peer() creates a handle; dispose() stops it.
        /// </summary>
        private Heartbeat dn;

        /// <summary>
        /// Entry points taking a peer act on one handle; the others act on state in the native
        /// library shared by all providers.
        /// </summary>
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_create")] private static extern long create();
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_setTimeout")] private static extern void setTimeout(long peer, int timeout);
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_heartbeat")] private static extern void heartbeat(long peer);
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_setIdentifier", CharSet = CharSet.Ansi)] private static extern void setIdentifier(long peer, string identifier);
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_delete")] private static extern long delete(long peer);
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_isAvailable", CharSet = CharSet.Ansi)] private static extern int isAvailable(long provider, string feature, int major, int minor);
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_setDirectory", CharSet = CharSet.Ansi)] private static extern void setDirectory(long peer, string directory);
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_isPreRelease")] private static extern int isPreRelease(long provider);
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_setOption", CharSet = CharSet.Ansi)] private static extern int setOption(string option, string value);
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_setLicKey", CharSet = CharSet.Ansi)] private static extern void setLicKey(string feature_version, string key);
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_niadvise", CharSet = CharSet.Ansi)] private static extern void niadvise();
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_niadviseFeature", CharSet = CharSet.Ansi)] private static extern void niadviseFeature(string feature);
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_isUnlicensed")] public static extern bool isUnlicensed();
        [DllImport("ixtevio.dll", EntryPoint = "LicenseProvider_isAdvisory")] public static extern bool isAdvisory(string feature, int major, int minor);

        /// <summary>
        /// Static pass-throughs to the native advise calls; they work without any provider handle.
        /// </summary>
        public static void advise() {
            niadvise();
        }
        public static void advise(string feature) {
            niadviseFeature(feature);
        }

        /// <summary>
        /// Passes no identifier and timeout 0, so peer() sends neither and falls back to the 90000
        /// heartbeat interval.
        /// </summary>
        public Provider(Postmaster pm) : this(pm, (string)null, 0) {
        }

        /// <summary>
        /// Only records settings; no native handle exists until peer() is first called. The hook is
        /// registered here so dispose() runs at exit even if the caller never disposes.
        /// </summary>
        public Provider(Postmaster postmaster, string identifier, int timeout) {
            this.shutdown = new ShutdownHook(this);
            this.postmaster = postmaster;
            this.identifier = identifier;
            this.timeout = timeout;
            this.uid = ++_uid;
            Platform.addShutdownHook(shutdown);
        }

        /// <summary>
        /// Returns the handle, creating it on first use. consult() runs before create() so the
        /// preference options are already set when the native provider is built. A null identifier
        /// is not sent, and a zero or negative timeout is not sent either.
        /// </summary>
        public virtual long peer() {
            if (_peer == 0) {
                consult();
                _peer = create();
                if (_peer == 0L) {
                    // _peer is still 0 here, so the next call retries the whole setup, consult()
                    // included.
                    throw new java.lang.IllegalStateException("unable to create license provider peer");
                }
                if (identifier != null) {
                    setIdentifier(_peer, identifier);
                }
                if (timeout > 0) {
                    setTimeout(_peer, timeout);
                    zombie = timeout / 2;
                } else {
                    zombie = 90000;
                }
                dn = new Heartbeat(this, postmaster);
            }
            return _peer;
        }

        public virtual void dispose() {
            if (_peer != 0L) {
                // The field is cleared before delete(). A second call, such as the shutdown hook
                // after an explicit dispose, therefore finds 0 and does nothing, and
                // Heartbeat.run() stops calling into the deleted handle.
                long res = _peer;
                _peer = 0L;
                delete(res);
                dn.stop();
            }
        }

        /// <summary>
        /// Sends each string preference stored for this class's type to the native side as an
        /// option. setOption's result is ignored, so a rejected option does not stop the remaining
        /// ones.
        /// </summary>
        private void consult() {
            Map strings = Preference.getStrings(com.ms.vjsharp.lang.ObjectImpl.getClass(this));
            Iterator iterator = strings.entrySet().iterator();
            while (iterator.hasNext()) {
                Map.Entry entry = (Map.Entry)iterator.next();
                setOption((string)entry.getKey(), (string)entry.getValue());
            }
        }

        /// <summary>
        /// Keeps a copy of the directory and applies it to the handle, creating the handle first if
        /// needed.
        /// </summary>
        public virtual void setDirectory(string directory) {
            this.directory = directory;
            setDirectory(peer(), directory);
        }

        /// <summary>
        /// Static native calls that touch no handle, so they can run before peer() has created one.
        /// </summary>
        public virtual void setLicenseOption(string option_key, string option_value) {
            setOption(option_key, option_value);
        }

        public virtual void setLicenseKey(string feature_version, string key) {
            setLicKey(feature_version, key);
        }

        public virtual void setLicenseShare(LicenseShare share) {
            // The value is sent as decimal text, so a mode with value 3 becomes "3".
            setOption("Lic.ELM.Shared", Integer.toString(share.value));
        }

        [System.Obsolete]
        public virtual bool isAvailable(string feature, int major, int minor) {
            // Any nonzero native result counts as available.
            return isAvailable(peer(), feature, major, minor) != 0;
        }

        public virtual bool isPreRelease() {
            return isPreRelease(peer()) != 0;
        }

        /// <summary>
        /// Parses text of the form "feature major.minor", so "Solver 3.2" gives feature "Solver",
        /// major 3 and minor 2. Only the first space splits, so "Big Solver 3.2" leaves "Solver 3"
        /// as the major and parseInt throws. Text with no space or no dot makes IndexOf return -1,
        /// and Substring then throws.
        /// </summary>
        public virtual License getLicense(string fullname) {
            int i = fullname.IndexOf(' ');
            string feature = fullname.Substring(0, i).Trim();
            string version = fullname.Substring(i + 1).Trim();
            int j = version.IndexOf('.');
            string major = version.Substring(0, j);
            string minor = version.Substring(j + 1);
            return getLicense(feature, Integer.parseInt(major), Integer.parseInt(minor));
        }

        /// <summary>
        /// Registered with Platform by the constructor; running it disposes the provider it was
        /// built for.
        /// </summary>
        public class ShutdownHook : Runnable {
            private Provider provider;
            public ShutdownHook(Provider provider) {
                this.provider = provider;
            }
            public virtual void run() {
                provider.dispose();
            }
        }

        /// <summary>
        /// Compares by reference, so only that exact License object is removed. Entries whose
        /// referent was collected read as null, so a null lic removes the first such entry. The
        /// loop breaks right after remove() because continuing an ArrayList iterator after a direct
        /// removal would throw ConcurrentModificationException.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual void revoke(License lic) {
            for (Iterator it = licences.iterator(); it.hasNext();) {
                WeakReference wr = (WeakReference) it.next();
                License l = (License) wr.get();
                if ((object)l == (object)lic) {
                    licences.remove(wr);
                    break;
                }
            }
        }

        /// <summary>
        /// Built from uid, so each provider in the process gets a distinct name; the first is
        /// lornevia.licensing.default.1.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual string name() {
            return "lornevia.licensing.default." + uid;
        }

        /// <summary>
        /// Repeating task that calls the native heartbeat for its provider while the handle exists.
        /// start() posts it to the Postmaster with the provider's zombie value as both delay and
        /// period.
        /// </summary>
        [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
        [com.ms.vjsharp.cor.JavaFlags(50)]
        [com.ms.vjsharp.cor.InnerAttribute()]
        private sealed class Heartbeat : Runnable {
            private readonly Postmaster pm;
            private TimerTask timer;
            private Provider provider;
            public Heartbeat(Provider provider, Postmaster pm) {
                this.provider = provider;
                this.pm=pm;
            }
            /// <summary>
            /// Does nothing if already scheduled, so repeated starts post no duplicate tasks.
            /// </summary>
            public void start() {
                if (timer == null) {
                    timer=pm.post(this, provider.zombie, provider.zombie);
                }
            }
            /// <summary>
            /// Nulls the timer after cancelling, so run() ignores any later firing and start() can
            /// schedule again.
            /// </summary>
            public void stop() {
                if (timer!=null) {
                    timer.cancel();
                    timer=null;
                }
            }
            /// <summary>
            /// Checks both the handle and the timer, so a firing after dispose() or stop() does
            /// nothing. An IllegalStateException from the native call is logged as a warning and
            /// ends the beats instead of escaping the task.
            /// </summary>
            public void run() {
                if (provider._peer!=0 && timer!=null) {
                    try {
                        heartbeat(provider._peer);
                    }
                    catch (IllegalStateException exception) {
                        Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(this)).warn(Platform.toString(exception));
                        stop();
                    }
                }
            }
        }
    }
}
