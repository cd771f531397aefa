using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using lornevia.application.installer;
using lornevia.application.plugin;
using lornevia.application.plugin.installer;
using lornevia.c4;
using lornevia.c4.utilities;
using Xunit;
using Guid = System.Guid;

namespace Lornevia.Tests
{
    /// <summary>
    /// The installers of a product on the plug-in base (parts 016 and 024). The installer's bootstrap
    /// (an Installer as Windows Installer runs it) reads Bootstrap.ini in TARGETDIR, the program's folder, and runs
    /// the program there with the install action: it runs the product through c4, whose constructor runs the
    /// product's installers before ProductValidator refuses it. Repair runs the program with the repair action.
    /// </summary>
    public class InstallerTests
    {
        private const string Identifier = "installer-test-product";
        private static readonly string Target = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "install-" + Guid.NewGuid())).FullName;
        private static readonly string Desktop = Directory.CreateDirectory(Path.Combine(Target, "Desktop")).FullName;

        static InstallerTests()
        {
            // The c4 set-up (catalog folders under XDG_CONFIG_HOME) is the c4 tests'.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(C4Tests).TypeHandle);
            string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            File.WriteAllText(Path.Combine(config, "user-dirs.dirs"), "XDG_DESKTOP_DIR=\"" + Desktop + "\"\n");
            File.WriteAllText(Path.Combine(ProductCatalog.getUserCatalogLocation(), Identifier + ".xml"), CatalogEntry());

            // The program as installed in TARGETDIR (with its native stand-ins), with its settings and a hub of its own;
            // its managed runtime comes from out/.
            File.Copy(Path.Combine(MonoProcess.Out, "lornevia.c4.exe"), Path.Combine(Target, "lornevia.c4.exe"));
            foreach (string native in Directory.GetFiles(MonoProcess.Out, "lib*.so"))
                File.Copy(native, Path.Combine(Target, Path.GetFileName(native)));
            XmlDocument settings = new XmlDocument();
            settings.Load(Path.Combine(MonoProcess.Out, "lornevia.c4.exe.config"));
            XmlNode appSettings = settings.SelectSingleNode("/configuration/appSettings");
            int port = FreePort();
            Add(appSettings, "lornevia.c4.Hub.Connect", "127.0.0.1:" + port);
            Add(appSettings, "lornevia.c4.Hub.Ports", (port + 1) + "-" + (port + 4));
            settings.Save(Path.Combine(Target, "lornevia.c4.exe.config"));
            Environment.SetEnvironmentVariable("MONO_PATH", MonoProcess.Out);
            File.WriteAllText(Path.Combine(Target, lornevia.application.installer.Bootstrap.BOOTSTRAP_FILE), "[Bootstrap]\nProgram=lornevia.c4.exe\nArguments=" + Guid.NewGuid() + " " + Identifier + " 0\n");
            // The DbS monitor service's settings, which its installer brings in line with the database's.
            File.WriteAllText(Path.Combine(Target, "lornevia.DbsMonitorService.exe.config"),
                "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"DbsRoot\" value=\"\"/><add key=\"DbsPort\" value=\"\"/>" +
                "<add key=\"DbMaxSizeInMB\" value=\"\"/><add key=\"HighWatermark\" value=\"\"/></appSettings></configuration>");
        }

        private static string CatalogEntry()
        {
            return "<?xml version=\"1.0\"?><Product><Information><companyName>Talvetro</companyName><productIdentifier>" + Identifier +
                   "</productIdentifier><productName>Installed</productName><productVersion>1.0</productVersion><productLocation>" + MonoProcess.Out +
                   "</productLocation><productClass>ClassName=" + typeof(InstalledProduct).FullName + ", Assembly=" +
                   Path.GetFileName(typeof(InstalledProduct).Assembly.Location) + ", Path=" + MonoProcess.Out +
                   "</productClass><productContainer>lornevia.c4.exe</productContainer></Information></Product>";
        }

        private static void Add(XmlNode appSettings, string key, string value)
        {
            XmlElement add = appSettings.OwnerDocument.CreateElement("add");
            add.SetAttribute("key", key);
            add.SetAttribute("value", value);
            appSettings.AppendChild(add);
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The bootstrap as Windows Installer runs it, with the setup's properties.</summary>
        private static Bootstrap Installer(params string[] properties)
        {
            Bootstrap bootstrap = new Bootstrap();
            bootstrap.Context = new InstallContext(null, properties);
            return bootstrap;
        }

        private static string Log()
        {
            return File.ReadAllText(Path.Combine(Target, "install.log"));
        }

        [Fact]
        public void BootstrapInstallsRepairsAndUninstallsTheProduct()
        {
            string catalogEntry = Path.Combine(ProductCatalog.getUserCatalogLocation(), Identifier + ".xml");
            string shortcut = Path.Combine(Desktop, "Installed.lnk");
            IDictionary state = new Hashtable();
            Installer("TARGETDIR=" + Target, "RELEASEMODE=true").Install(state);
            string log = Log();
            foreach (string installer in new[] { "CatalogInstaller", "HIPAAInstaller", "ShortcutInstaller", "DbsMonitorInstaller", "HcsInstaller" })
                Assert.True(log.Contains(installer + ".install() for [" + Identifier + "] complete."), log);
            Assert.True(File.Exists(shortcut), log);
            Assert.Contains("<productLocation>" + MonoProcess.Out, File.ReadAllText(catalogEntry));
            string service = File.ReadAllText(Path.Combine(Target, "lornevia.DbsMonitorService.exe.config"));
            Assert.Contains("key=\"DbsPort\" value=\"3225\"", service);
            Assert.Contains("key=\"HighWatermark\" value=\"" + 1800L * 1048576 + "\"", service);
            Assert.Contains("HcPort=9876", File.ReadAllText(Path.Combine(Target, "install.properties")));

            File.Delete(shortcut);
            string output;
            MonoProcess.Run(Path.Combine(Target, "lornevia.c4.exe"), Guid.NewGuid() + " " + Identifier + " 0 -Dlornevia/application/InstallAction=repair", out output, Target);
            log = Log();
            Assert.True(log.Contains("ShortcutInstaller.repair() for [" + Identifier + "] complete."), log + output);
            Assert.True(File.Exists(shortcut), log);

            // Uninstall takes TARGETDIR from what install saved.
            Installer().Uninstall(state);
            log = Log();
            Assert.True(log.Contains("CatalogInstaller.uninstall() for [" + Identifier + "] complete."), log);
            Assert.False(File.Exists(shortcut));
            Assert.False(File.Exists(catalogEntry));
        }
    }

    /// <summary>A product on the plug-in base with the installers of the catalog, the HIPAA log, the shortcuts, the
    /// DbS monitor and the hardcopy server (an IAP server).</summary>
    public class InstalledProduct : ProductBase
    {
        public InstalledProduct() : base(null) { }

        public InstalledProduct(object parent) : base(parent) { }

        public override AsyncResult getProductIdentifier()
        {
            return new CompletedResult(this, "installer-test-product");
        }

        public override java.util.ArrayList getInstallers()
        {
            java.util.ArrayList installers = new java.util.ArrayList();
            installers.add(CatalogInstaller.getInstance());
            installers.add(HIPAAInstaller.getInstance());
            installers.add(ShortcutInstaller.getInstance());
            installers.add(DbsMonitorInstaller.getInstance());
            installers.add(HcsInstaller.getInstance());
            return installers;
        }
    }
}
