/*
 * Connects to a hardcopy print server process. Construction loads configuration from a given
 * stream or from a bundled defaults resource. The provider methods build the launch options and
 * the server alias from preferences. Printer lists come from an asynchronous query that is waited
 * on with a fixed limit, and error texts come from a lazily bound, shared locale resource manager.
 */
#pragma warning disable 1591, 0109

namespace lornevia.toolkit.hardcopy {
    using lornevia.core;
    using lornevia.toolkit;
    using lornevia.util;

    public class HardcopyConnection : lornevia.toolkit.Connection {
        private static readonly string[] LICENSES;
        private static bool blocking = false;
        /// <summary>
        /// Limit passed to wait in getPrinters, always with blocking set to false.
        /// </summary>
        private static int failsafe = 30000;
        /// <summary>
        /// One-element array holding the lazily bound manager; the array also serves as the lock in
        /// getLrmInstance.
        /// </summary>
        private static readonly lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
        private const string resourceFileBaseName = "lornevia.toolkit.hardcopy.resources.HCerrors";

        public HardcopyConnection(string service, lornevia.toolkit.Postmaster postmaster, java.io.InputStream config) : base(service, 3, 8, postmaster, null) {
            lornevia.toolkit.hardcopy.HardcopyConnection cnx = this;
            // A null config falls back to the defaults resource stored next to this class.
            if (config == null) {
                cnx.bootstrap(java.lang.Class.FromType(typeof(lornevia.toolkit.hardcopy.HardcopyConnection))
                    .getResourceAsStream("resources/HCdefaults.properties"));
            } else {
                cnx.bootstrap(config);
            }
        }

        public HardcopyConnection(string service, lornevia.toolkit.Postmaster postmaster) : this(service, postmaster, null) {
        }

        public HardcopyConnection(string service) : this(service, null, null) {
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override int getType() {
            int val = 2;
            return (val);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override string getProvider() {
            string val = "hcserver.exe";
            return (val);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override string getProviderOptions(object[] args) {
            // Builds "-no_persist ", then whatever appendLicenseOptions adds from LICENSES, then
            // the bootstrap.extra preference, which is empty when unset.
            string val = appendLicenseOptions(lornevia.toolkit.hardcopy.HardcopyConnection.LICENSES, new java.lang.StringBuffer().append("-no_persist ")).append(this.getPreference("bootstrap.extra", "")).ToString();
            return (val);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override string getAlias() {
            // The server preference is looked up for the runtime class, with an inline default.
            string val = lornevia.toolkit.Connection.getPreference(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "server", "localhost:5202");
            return (val);
        }

        public virtual lornevia.toolkit.hardcopy.Printer[] getPrinters() {
            lornevia.util.AsyncResult spur = lornevia.toolkit.hardcopy.Printer.queryPrinters(this, null);

            wait(spur, failsafe, blocking);
            lornevia.toolkit.hardcopy.Printer[] val;
            // A null state after waiting yields an empty array rather than null, so callers can
            // loop over the result without a check.
            if (spur.state() != null) {
                val = ((lornevia.toolkit.hardcopy.Printer.PrinterListReply)(object)spur.state()).printers;
            } else {
                val = new lornevia.toolkit.hardcopy.Printer[0];
            }
            lornevia.toolkit.hardcopy.Printer[] return_getPrinters = val;

            return (return_getPrinters);
        }

        /// <summary>
        /// Each call runs a full printer query; the first exact name match wins, and null means
        /// there was no match.
        /// </summary>
        public virtual lornevia.toolkit.hardcopy.Printer getPrinter(string name) {
            lornevia.toolkit.hardcopy.Printer printer = null;
            lornevia.toolkit.hardcopy.Printer[] printers = this.getPrinters();
            int i;
            for (i = 0; i < printers.Length; i++) {
                if (com.ms.vjsharp.lang.StringImpl.equals(printers[i].name, name)) {
                    printer = printers[i];
                    break;
                }
            }
            lornevia.toolkit.hardcopy.Printer val = printer;

            return (val);
        }

        private void bootstrap(java.io.InputStream @is) {
            lornevia.toolkit.Configurator config = lornevia.toolkit.Configurator
                .getInstance(this);
            // Loading runs before consultPreferences, so the loaded values are in place when
            // preferences for this class are applied; flush comes last.
            config.load(@is);
            consultPreferences(config, java.lang.Class.FromType(typeof(lornevia.toolkit.hardcopy.HardcopyConnection)));
            config.flush();
        }

        /**
	     * Return the LocaleResourceManager singleton instance.
	     */

        private static lornevia.util.LocaleResourceManager getLrmInstance() {
            // Double-checked: the outer test skips locking once the manager is bound, and the
            // inner test stops a second thread that also saw null from binding it again.
            if (lornevia.toolkit.hardcopy.HardcopyConnection.lrm[0] == null) {
                object locker = lornevia.toolkit.hardcopy.HardcopyConnection.lrm;
                System.Threading.Monitor.Enter(locker);
                try {
                    if (lornevia.toolkit.hardcopy.HardcopyConnection.lrm[0] == null) {
                        lornevia.toolkit.hardcopy.HardcopyConnection.lrm[0] = (lornevia.util.LocaleResourceManager)
                            (object)lornevia.core.ContextBroker.bindToObject(lornevia.util.LocaleResourceManager.IDIOM);
                    }
                } finally {
                    System.Threading.Monitor.Exit(locker);
                }
            }
            lornevia.util.LocaleResourceManager val = lornevia.toolkit.hardcopy.HardcopyConnection.lrm[0];
            return (val);
        }

        /// <summary>
        /// Looks up the error key in the HCerrors resource family, resolved relative to this class.
        /// </summary>
        public static string errorLookup(string error) {
            string val = lornevia.toolkit.hardcopy.HardcopyConnection.getLrmInstance()
                .getStringResource(java.lang.Class.FromType(typeof(lornevia.toolkit.hardcopy.HardcopyConnection)),
                lornevia.toolkit.hardcopy.HardcopyConnection.resourceFileBaseName, error);
            return (val);
        }

        /// <summary>
        /// Parses colon-separated key/value lines. On a read error it logs a warning, stops, and
        /// returns what was parsed so far.
        /// </summary>
        private static java.util.HashMap loadConfig(java.io.InputStream stream) {
            java.util.HashMap map = new java.util.HashMap();
            java.io.LineNumberReader reader = new java.io.LineNumberReader(new java.io.InputStreamReader(stream));
            string line = "";
            java.lang.StringBuffer lineBuf = null;
            while (line != null) {
                java.io.IOException except;
                try {
                    line = reader.readLine();
                } catch (java.io.IOException e) {
                    except = e;
                    lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(lornevia.toolkit.hardcopy.HardcopyConnection)))
                        .warn(except);
                    break;
                }
                if (line == null) {
                    break;
                }
                // Lines under three characters and lines starting with ! or # are skipped; a short
                // line inside a continuation is skipped too, and the buffer then waits for the
                // next line.
                if (com.ms.vjsharp.lang.StringImpl.length(line) < 3) {
                    continue;
                }
                if (com.ms.vjsharp.lang.StringImpl.startsWith(line, "!")) {
                    continue;
                }
                if (com.ms.vjsharp.lang.StringImpl.startsWith(line, "#")) {
                    continue;
                }
                // A trailing backslash buffers the text before the first backslash. For example,
                // "k: one\" followed by "two" joins to "k: onetwo", which gives key k and value
                // onetwo.
                if (com.ms.vjsharp.lang.StringImpl.endsWith(line, "\\")) {
                    if (lineBuf == null) {
                        lineBuf = new java.lang.StringBuffer();
                    }
                    lineBuf.append(com.ms.vjsharp.lang.StringImpl.substring(line, 0, com.ms.vjsharp.lang.StringImpl.indexOf(line, "\\")));
                    continue;
                }
                if (lineBuf != null) {
                    line = lineBuf.append(line).ToString();
                    lineBuf = null;
                }
                int colon;
                // Lines without a colon are dropped. Only the first colon splits the line, so
                // values may contain colons, and a repeated key replaces its earlier value.
                if ((colon = com.ms.vjsharp.lang.StringImpl.indexOf(line, ":")) < 0) {
                    continue;
                }
                string key = com.ms.vjsharp.lang.StringImpl.trim(com.ms.vjsharp.lang.StringImpl.substring(line, 0, colon));
                string value = com.ms.vjsharp.lang.StringImpl.trim(com.ms.vjsharp.lang.StringImpl.substring(line, colon + 1));
                map.put(key, value);
            }
            java.util.HashMap val = map;

            return (val);
        }
    }
}
