/*
 * Connects to the imaging server process and prepares it: the constructor sends a full
 * configuration, and the overrides supply the executable, the alias from the "server" preference
 * and the command-line options used to start the server. The configuration puts fixed defaults,
 * sizes memory to the machine through two native calls, adds server names and paths for the proxy
 * object types, then consults preferences and flushes. A counter goes up on each sent and each
 * translated message. The "bootstrap.inproc" preference switches startup to an engine in this
 * process, which changes the mode, skips the remote auto-shutdown timer and lets shutdown reach
 * the base class.
 */
using System;
using System.Runtime.InteropServices;

using com.ms.vjsharp.lang;

namespace lornevia.toolkit.imaging
{
    public partial class ImagingConnection : Connection
    {
        private static readonly string[] LICENSES;
        private const long KB = 1024L;
        /// <summary>
        /// Turns byte counts into the megabyte strings that tune writes.
        /// </summary>
        private const long MB = 1048576L;
        private const long GB = 1073741824L;
        /// <summary>
        /// Fraction of physical memory that tune gives the server when "memory.budget" is unset.
        /// </summary>
        private const float DEFAULT_BUDGET = 0.6f;

        /// <summary>
        /// Counts messages passed through send and translate plus incrementSerial calls; get_Serial
        /// reads it.
        /// </summary>
        private readonly java.util.concurrent.atomic.AtomicInteger serial;

        /// <summary>
        /// Byte counts from the native library; tune treats a virtual-memory result of zero or less
        /// as no limit.
        /// </summary>
        [DllImport("ixtevio.dll", EntryPoint = "ImagingConnection_getVirtualMemory")]
        private static extern long getVirtualMemory();

        [DllImport("ixtevio.dll", EntryPoint = "ImagingConnection_getPhysicalMemory")]
        private static extern long getPhysicalMemory();

        /// <summary>
        /// serial is created before configure, so the overridden send, which increments it, already
        /// has a counter if configuration goes out through this connection.
        /// </summary>
        public ImagingConnection(string service, Postmaster postmaster) : base(service, 3, 11, postmaster, null)
        {
            serial = new java.util.concurrent.atomic.AtomicInteger(0);
            configure();
        }

        public ImagingConnection(string service) : this(service, (Postmaster)null)
        {
        }

        /// <summary>
        /// Process-wide connection used when no imaging context is bound; getInstance replaces it
        /// once isAlive reports false.
        /// </summary>
        private static ImagingConnection instance;

        /// <summary>
        /// The connection the process shares: the imaging context's (where its images and graphics
        /// are), else one opened on first use (or after the last one closed) to the server the
        /// "server" preference names, with the process postmaster.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static ImagingConnection getInstance()
        {
            // A bound imaging context always wins; instance is neither read nor changed then.
            if (lornevia.core.ContextBroker.isBound("#ImagingContext"))
                return (ImagingConnection)((lornevia.core.ContextAspectFactory)lornevia.core.ContextBroker.bindToObject("#ImagingContext")).get("#Toolkit");
            if (instance == null || !instance.isAlive())
            {
                instance = new ImagingConnection(null, (Postmaster)lornevia.core.ContextBroker.bindToObject(lornevia.core.ContextBroker.POSTMASTER));
            }
            return instance;
        }

        /// <summary>
        /// Sends the whole server configuration again.
        /// </summary>
        public virtual void repair()
        {
            configure();
        }

        /// <summary>
        /// Stops the server at once, whatever its clients, so that its files can be removed.
        /// </summary>
        public virtual void uninstall()
        {
            // Shutdown goes through the overridden send, so it also counts in serial; flush
            // follows straight after.
            send(new Core.Shutdown(0, false));
            flush();
        }

        public override int getType()
        {
            return 1;
        }

        public override string getProvider()
        {
            return "prserver.exe";
        }

        public override string getAlias()
        {
            // Read under this object's runtime class, with "localhost:5102" when the preference is
            // unset.
            return Connection.getPreference(ObjectImpl.getClass(this), "server", "localhost:5102");
        }

        public override string getProviderOptions(object[] args)
        {
            // Each option ends in a space so the license options and then "bootstrap.extra" can be
            // appended directly. With all defaults and fast false the string begins "-override
            // -no_persist -name jlornevia -msgsize 65536 -queuesize 1048576 -fastconnection 0
            // -quiescent 120 ".
            string options = "-override -no_persist "
                + "-name " + getPreference("bootstrap.name", "jlornevia") + ' '
                + "-msgsize " + getPreference("bootstrap.msgsize", "65536") + ' '
                + "-queuesize " + getPreference("bootstrap.queuesize", "1048576") + ' '
                + "-fastconnection " + (fast ? "1" : "0") + ' '
                + "-quiescent " + getPreference("bootstrap.quiescent", "120") + ' ';
            return appendLicenseOptions(LICENSES, new java.lang.StringBuffer(options))
                .append(getPreference("bootstrap.extra", "-prdefault Mem.Allocator:virtualalloc"))
                .ToString();
        }

        /// <summary>
        /// Builds keys of the form Object.&lt;type&gt;.Path, the same form
        /// GreyLevelTransformer.configure writes by hand for 1002.
        /// </summary>
        private string exPath(int type)
        {
            return "Object." + type + ".Path";
        }

        private string exName(int type)
        {
            return "Object." + type + ".Name";
        }

        /// <summary>
        /// Order matters here. StoreDir is put before Mem.mmap.dir reads it back, tune runs after
        /// the fixed Mem.MaxMem and Mem.Pool so it can replace them, and consultPreferences runs
        /// after every default so any item it puts replaces them. flush at the end sends the set,
        /// and repair calls this again to put everything anew.
        /// </summary>
        public virtual void configure()
        {
            Configurator cfg = Configurator.getInstance(this);
            cfg.putItem("StoreDir", Connection.getTempPath());
            cfg.putItem("Mem.MaxMem", "128M");
            cfg.putItem("Mem.Pool", "70M");
            cfg.putItem("Mem.Pool.0", "8M");
            cfg.putItem("Mem.Pool.Keep", "yes");
            cfg.putItem("Mem.mmap.dir", cfg.getItem("StoreDir"));
            cfg.putItem("Mem.mmap.prefix", getMemMapPrefix());
            cfg.putItem("Mem.StoreType", "swap");
            cfg.putItem("Mem.swap.delete", "no");
            cfg.putItem("Mem.swap.max", "0");
            cfg.putItem("Run.Max", "4");
            cfg.putItem("IAPmail.To", "off");
            cfg.putItem("Brf.Orientation", "True");
            cfg.putItem("Cproj.Monoc8Out", "1");
            cfg.putItem("Cproj.Multic8Out", "1");
            cfg.putItem("Cproj.Monoc8BitOut", "1");
            cfg.putItem("Cproj.Multic8BitOut", "1");
            cfg.putItem("Cproj.MixMaxipOnly_8BitOut", "1");
            cfg.putItem("Cproj.MixMaxip1Multic_8BitOut", "1");
            cfg.putItem("Cproj.Ambient", "2");
            cfg.putItem("Cproj.Specular", "4");
            cfg.putItem("Cproj.SpecularPower", "14");
            cfg.putItem("Cproj.BackFaceWeight", "10");
            cfg.putItem("Cproj.Gloss", "1");
            cfg.putItem("Cproj.BackgroundPolicy", "1");
            cfg.putItem("Ras.Dispose", "1");
            cfg.putItem("Ras.SwapLevel", "1");
            cfg.putItem("Ras.SwapPullLevel", "1");
            cfg.putItem("Ras.IgnoreTx3Frame", "1");
            cfg.putItem("Rf.SubStack", "64M");
            cfg.putItem("Rf.Orthogonal", "off");
            cfg.putItem("Ss.Delay", "0");
            cfg.putItem("Sw.rgb_txt", "rgb.txt");
            cfg.putItem("Sw.AntiTearMethod", "ScanLine");
            cfg.putItem("Sw.FixedFontFamily", "100,10,200,12,300,14,500,16,700,18");
            cfg.putItem("Pproj.Ambient", "2");
            cfg.putItem("Pproj.Specular", "4");
            cfg.putItem("Pproj.SpecularPower", "14");
            cfg.putItem("Pproj.BackFaceWeight", "10");
            cfg.putItem("Pproj.Gloss", "1");
            cfg.putItem("V2.Property.OutBg", "0 0 0");
            cfg.putItem("V2.2stepWL", "off");
            cfg.putItem("V2.ColorPvx", "1");
            cfg.putItem("V2.MinimumFrameRate", "30");
            cfg.putItem("VwPr.FixedFontFamily", "1,8,25,9,100,10,200,12,300,14,500,16,700,18,1000,22,1100,23,1200,24,1300,26,1400,27,1500,28,1600,30,1700,31,1800,32,1900,34,2000,35,2100,36,2200,38,2300,39,2400,40,2500,42,2600,43,2700,44,2800,46,2900,47,3000,48,3100,50,3200,51,3300,52,3400,54,3500,55,3600,56,3700,58,3800,59,3900,60,4000,62");
            tune(cfg);
            GeometricTransformer.configure(cfg);
            GreyLevelTransformer.configure(cfg);
            // Server names and paths for further proxy types. 200401 is the type Interposer
            // passes, and 1006, 200401, 200402 and 200403 share the PixelMarshaller path with
            // GreyLevelTransformer's 1002.
            cfg.putItem(exName(1007), "Xform");
            cfg.putItem(exPath(1007), "XformEx");
            cfg.putItem(exName(1006), "Xref");
            cfg.putItem(exPath(1006), "PixelMarshaller");
            cfg.putItem(exName(700), "Pproject");
            cfg.putItem(exPath(700), "Pproject");
            cfg.putItem(exName(4200), "PersistentVol");
            cfg.putItem(exPath(4200), "PersistentVol");
            cfg.putItem(exName(200303), "VirtWinProxy");
            cfg.putItem(exPath(200303), "VirtWinProxyEx");
            cfg.putItem(exName(200401), "Interposer");
            cfg.putItem(exPath(200401), "PixelMarshaller");
            cfg.putItem(exName(800), "Extruder");
            cfg.putItem(exPath(800), "Extruder");
            cfg.putItem(exName(600), "Segment3");
            cfg.putItem(exPath(600), "Segment3");
            cfg.putItem(exName(200402), "Postmaster");
            cfg.putItem(exPath(200402), "PixelMarshaller");
            cfg.putItem(exName(200403), "RemoteTimer");
            cfg.putItem(exPath(200403), "PixelMarshaller");
            cfg.putItem(exName(20050525), "Registrar");
            cfg.putItem(exPath(20050525), "Presentation");
            Multiplexor.configure(cfg);
            consultPreferences(cfg, java.lang.Class.FromType(typeof(ImagingConnection)));
            cfg.flush();
        }

        /// <summary>
        /// Sizes the server memory to a share of the machine: the "memory.budget" preference (a
        /// fraction, DEFAULT_BUDGET when unset) of the physical memory, but no more than the free
        /// virtual memory. The pool keeps the share of it that the defaults give (70 of 128 MB). A
        /// machine whose budget is below the defaults keeps them.
        /// </summary>
        private void tune(Configurator cfg)
        {
            // A preference that is not a number makes parseFloat throw, and the exception leaves
            // configure before the remaining items are put.
            float budget = java.lang.Float.parseFloat(getPreference("memory.budget", java.lang.Float.toString(DEFAULT_BUDGET)));
            long max = (long)(getPhysicalMemory() * budget);
            long available = getVirtualMemory();
            // If the virtual-memory call reports 1.5 GB while max is larger, max drops to
            // 1610612736 bytes, giving Mem.MaxMem 1536M and Mem.Pool 840M.
            if (available > 0 && max > available)
            {
                max = available;
            }
            // Example: 192 MB physical at 0.6 is about 115 MB, under 128 MB, so the 128M and 70M
            // defaults stay.
            if (max < 128 * MB)
            {
                return;
            }
            // Example: 4 GB physical with a budget of 0.5 gives 2147483648 bytes, written as
            // 2048M.
            cfg.putItem("Mem.MaxMem", (max / MB) + "M");
            // Multiplying by 70 before dividing by 128 keeps the integer ratio exact; for 2048M
            // the pool is 1120M.
            cfg.putItem("Mem.Pool", (max * 70 / 128 / MB) + "M");
        }

        public virtual string getMemMapPrefix()
        {
            // Takes the text after the first colon of name, so a name "host:5102" gives "M.5102.";
            // with no colon IndexOf returns -1 and the whole name is used.
            return "M." + name.Substring(name.IndexOf(':') + 1) + ".";
        }

        public static void init()
        {
        }

        public virtual int get_Serial()
        {
            return serial.get();
        }

        /// <summary>
        /// Both directions count: each sent message here and each translated incoming message below
        /// adds one before the base class handles it.
        /// </summary>
        public override void send(WriteBuffer msg)
        {
            serial.incrementAndGet();
            base.send(msg);
        }

        public override void translate(ReadBuffer msg)
        {
            serial.incrementAndGet();
            base.translate(msg);
        }

        public virtual void incrementSerial()
        {
            serial.incrementAndGet();
        }

        [Obsolete]
        public virtual void idle(int quiescent, int retries, bool blockUI)
        {
            idle(quiescent, retries, blockUI, -1);
        }

        /// <summary>
        /// Waits on the postmaster until the Idler result completes or the failsafe timeout passes,
        /// then throws if the result did not complete or completed with false; retries goes to
        /// Idler.evaluate.
        /// </summary>
        [Obsolete]
        public virtual void idle(int quiescent, int retries, bool blockUI, int timeout)
        {
            Idler idler = new Idler(this);
            lornevia.util.AsyncResult result = idler.evaluate(retries);
            postmaster.wait(result, failsafe(timeout), blockUI);
            if (!result.isCompleted())
            {
                throw new java.lang.IllegalStateException("idle evaluation time out [" + failsafe(timeout) + "] ms");
            }
            if (!((java.lang.Boolean)result.state()).booleanValue())
            {
                throw new java.lang.IllegalStateException("not idle?");
            }
        }

        /// <summary>
        /// A negative candidate, such as the -1 the three-argument idle passes, is replaced by the
        /// "idle.failsafe" preference, 30000 ms when unset; zero and positive values pass through.
        /// </summary>
        private int failsafe(int candidate)
        {
            return candidate >= 0 ? candidate : lornevia.util.Preference.getInt(ObjectImpl.getClass(this), "idle.failsafe", 30000);
        }

        [Obsolete]
        public virtual void idle(int timeout)
        {
            idle(50, 2, false, timeout);
        }

        /// <summary>
        /// Reads the preference "bootstrap.inproc", false when unset, on each call from the methods
        /// below.
        /// </summary>
        private bool inproc()
        {
            return lornevia.util.Preference.getBoolean(ObjectImpl.getClass(this), "bootstrap.inproc", false);
        }

        public override Connection.Mode getMode(Connection.Mode current)
        {
            return inproc() ? Connection.Mode.Peer : current;
        }

        /// <summary>
        /// Does nothing in process mode; otherwise a RemoteTimer proxy on this connection sets a
        /// shutdown after grace or cancels one.
        /// </summary>
        public override void setAutoshutdown(bool enable, int grace)
        {
            if (inproc())
            {
                return;
            }
            RemoteTimer timer = RemoteTimer.newInstance(this);
            if (enable)
            {
                timer.setShutdown(grace);
            }
            else
            {
                timer.cancelShutdown();
            }
        }

        /// <summary>
        /// Only an in-process engine is shut down through the base class; for a separate server
        /// process this does nothing.
        /// </summary>
        public override void shutdown()
        {
            if (inproc())
            {
                base.shutdown();
            }
        }

        /// <summary>
        /// In process mode the options gain the connection's port and "-debug" (preference "debug",
        /// default 5) ahead of the provider options, which pass through lastChanceOptions. A failed
        /// bootstrap is logged and returned as false rather than thrown.
        /// </summary>
        public override bool invoke(object[] args)
        {
            bool result = true;
            if (inproc())
            {
                string options = "-port " + getPort() + ' '
                    + "-debug " + getPreference("debug", "5") + ' '
                    + lastChanceOptions(new java.lang.StringBuffer(getProviderOptions(args)));
                if (!ImagingEngine.invoke(postmaster, options))
                {
                    result = false;
                    Connection.getLogger().warn("unable to bootstrap in-process engine");
                }
            }
            else
            {
                result = base.invoke(args);
            }
            return result;
        }
    }
}
