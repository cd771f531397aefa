using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using lornevia.c4;
using lornevia.c4.utilities;
using Xunit;
using Process = System.Diagnostics.Process;

namespace Lornevia.Tests
{
    /// <summary>
    /// The c4 platform (part 027): the hub, calls through the hub between processes, the product catalog and the
    /// product factory. This process's own hub talks to one master hub (lornevia.c4.exe) on free loopback ports; the
    /// c4 toolkit runs on a thread of its own with a WinForms loop, as in the program.
    /// </summary>
    public class C4Tests
    {
        private const string ProductId = "c4-test-product";
        private static readonly string Home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "c4-" + System.Guid.NewGuid())).FullName;
        private static readonly int MasterPort;
        private static readonly Process Master;

        static C4Tests()
        {
            // The catalog folders lie under the application data folders, which Mono takes from XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
            Directory.CreateDirectory(ProductCatalog.getUserCatalogLocation());
            File.WriteAllText(Path.Combine(ProductCatalog.getUserCatalogLocation(), ProductId + ".xml"), CatalogXml(ProductId,
                "ClassName=" + typeof(SampleProduct).FullName + ", Assembly=" + Path.GetFileName(typeof(SampleProduct).Assembly.Location) + ", Path=" + MonoProcess.Out));
            // The toolkit on the tests' one UI thread: Mono's X11 driver hangs when two threads pump the display's
            // events (a window's scroll waits for an expose event that the other thread took).
            Ui.Call(() => Toolkit.getInstance());
            MasterPort = FreePorts(1);
            Master = StartHub(MasterPort, "");
            // A hub that no conversation reached does not end by itself: it ends with the tests that started it.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => { if (!Master.HasExited) Master.Kill(); };
            Hub.setConnect("127.0.0.1:" + MasterPort);
        }

        private static string CatalogXml(string identifier, string productClass)
        {
            return "<?xml version=\"1.0\"?><Product><Information><productIdentifier>" + identifier + "</productIdentifier>" +
                   "<productName>Sample</productName><productVersion>1.0</productVersion><productLocation>" + MonoProcess.Out +
                   "</productLocation><productClass>" + productClass + "</productClass></Information></Product>";
        }

        /// <summary>
        /// The first of count free consecutive loopback ports, from 20000 up to the ports the system hands to outgoing
        /// connections (the start of Linux's ip_local_port_range; elsewhere 32768, below the usual ranges): a port
        /// in that range could be taken by another program's connection before the hub binds it.
        /// </summary>
        private static int FreePorts(int count)
        {
            const string outgoing = "/proc/sys/net/ipv4/ip_local_port_range";
            int below = File.Exists(outgoing) ? int.Parse(File.ReadAllText(outgoing).Split()[0]) : 32768;
            Random random = new Random();
            while (true)
            {
                int first = random.Next(20000, below - count + 1);
                bool free = true;
                for (int port = first; free && port < first + count; port++)
                {
                    try
                    {
                        TcpListener listener = new TcpListener(IPAddress.Any, port);
                        listener.Start();
                        listener.Stop();
                    }
                    catch (SocketException)
                    {
                        free = false;
                    }
                }
                if (free)
                {
                    return first;
                }
            }
        }

        /// <summary>
        /// Runs lornevia.c4.exe with a .config of its own whose appSettings give the hub's ports; the runtime
        /// assemblies come from out/.
        /// </summary>
        private static Process StartHub(int port, string arguments)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Home, "hub-" + port)).FullName;
            File.Copy(Path.Combine(MonoProcess.Out, "lornevia.c4.exe"), Path.Combine(dir, "lornevia.c4.exe"), true);
            int pool = FreePorts(4);
            File.WriteAllText(Path.Combine(dir, "lornevia.c4.exe.config"),
                "<?xml version=\"1.0\"?><configuration><appSettings>" +
                "<add key=\"lornevia.c4.Hub.Connect\" value=\"127.0.0.1:" + port + "\"/>" +
                "<add key=\"lornevia.c4.Hub.Ports\" value=\"" + pool + "-" + (pool + 3) + "\"/></appSettings></configuration>");
            Process hub = MonoProcess.Start(Path.Combine(dir, "lornevia.c4.exe"), arguments, dir,
                new Dictionary<string, string> { { "MONO_PATH", MonoProcess.Out } });
            if (port > 0)
            {
                Until(() => Listening(port) || hub.HasExited, 30000);
                Assert.False(hub.HasExited, hub.HasExited ? hub.StandardError.ReadToEnd() : "");
            }
            return hub;
        }

        /// <summary>
        /// Whether the hub takes a connection at the port (one that closes at once, which the hub drops): a probe that
        /// bound the port itself could hold it just when the hub binds it.
        /// </summary>
        private static bool Listening(int port)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static bool Until(Func<bool> condition, int timeoutMs)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < timeoutMs)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        [Fact]
        public void HubListensAndExitsWhenItsLastConversationEnds()
        {
            int port = FreePorts(1);
            Process hub = StartHub(port, "");
            // A connection that closes at once (a port probe) is dropped; the hub goes on taking conversations.
            new TcpClient("127.0.0.1", port).Close();
            Channel channel = ChannelFactory.getInstance().create();
            channel.setInitiator(true);
            Assert.True(Task.Run(() => channel.start("127.0.0.1:" + port)).Wait(30000), "the hub took no conversation after one that closed at once");
            Assert.Single(channel.getConversations());
            // Gives the hub time to take the conversation in before it ends.
            Thread.Sleep(2000);
            Assert.False(hub.HasExited);
            channel.stop();
            Assert.True(hub.WaitForExit(30000), "the hub did not exit after its last conversation ended");
        }

        [Fact]
        public void EntityRegisteredByAnotherProcessIsCalledThroughTheMasterHub()
        {
            Hub hub = Hub.getInstance();
            Assert.True(hub.isActive());
            HubEvents events = new HubEvents();
            hub.addListener(events);
            AppDomain other = AppDomain.CreateDomain("c4-other", null, AppDomain.CurrentDomain.SetupInformation);
            EntityHost host = (EntityHost)other.CreateInstanceAndUnwrap(typeof(EntityHost).Assembly.FullName, typeof(EntityHost).FullName);
            string guid = host.Register("127.0.0.1:" + MasterPort);
            Assert.True(Until(() => events.Has("+" + guid), 30000), "no Register event");
            Assert.Equal("c4-test-entity", hub.getName(guid));

            // The master tells every hub of the entity at once, so its own hub may not serve it yet.
            Information information = null;
            Assert.True(Until(() =>
            {
                try { information = (Information)hub.getEntity(guid); } catch (java.net.ConnectException) { }
                return information != null;
            }, 30000), "the entity was not served");
            Assert.Equal("Sample", Result.resolveAsString(information.getProductName()));
            Assert.Equal("1.0", Result.resolveAsString(information.getProductVersion()));

            host.Unregister();
            Assert.True(Until(() => events.Has("-" + guid), 30000), "no Unregister event");
            Assert.DoesNotContain(guid, hub.getEntities());
            hub.removeListener(events);
        }

        [Fact]
        public void CatalogListsItsFilesAndFollowsOnesAddedAndRemoved()
        {
            ProductCatalog catalog = ProductCatalog.getInstance();
            Assert.Equal("Sample", ProductInformation.getProductName((ProductInformation)catalog.getProductInformation(ProductId)));
            CatalogEvents events = new CatalogEvents();
            catalog.addListener(events);
            string added = Path.Combine(ProductCatalog.getUserCatalogLocation(), "c4-added.xml");
            File.WriteAllText(added, CatalogXml("c4-added", "x\\y\\Z"));
            Assert.True(Until(() => events.Has("+c4-added"), 30000), "the added file was not reported");
            Assert.NotNull(catalog.getProductInformation("c4-added"));
            File.Delete(added);
            Assert.True(Until(() => events.Has("-c4-added"), 30000), "the removed file was not reported");
            Assert.Null(catalog.getProductInformation("c4-added"));
            catalog.removeListener(events);
        }

        [Fact]
        public void CreatedProductIsRefusedByTheValidator()
        {
            AsyncResult result = ProductFactory.getInstance().createProduct(ProductId);
            Assert.True(Until(() => result.isComplete(), 60000), "creation did not complete");
            Assert.Null(result.getState());
            Assert.Contains("C4 Certificate is missing", ((ProductFactoryBase.CreateResult)result).getError());
        }

        [Fact]
        public void RunProductWritesTheRefusalForItsParent()
        {
            string guid = System.Guid.NewGuid().ToString();
            string dir = Path.Combine(Home, "hub-" + MasterPort);
            string output;
            MonoProcess.Run(Path.Combine(dir, "lornevia.c4.exe"), guid + " " + ProductId + " 0", out output, dir,
                new Dictionary<string, string> { { "MONO_PATH", MonoProcess.Out } });
            string errorFile = Path.Combine(Path.GetTempPath(), "c4-" + guid);
            Assert.True(File.Exists(errorFile), output);
            Assert.Contains("C4 Certificate is missing", File.ReadAllText(errorFile));
            File.Delete(errorFile);
        }

        private class HubEvents : Hub.Listener
        {
            private readonly List<string> seen = new List<string>();

            public bool Has(string e) { lock (seen) { return seen.Contains(e); } }
            public void entityRegistered(Hub hub, string guid) { lock (seen) { seen.Add("+" + guid); } }
            public void entityUnregistered(Hub hub, string guid) { lock (seen) { seen.Add("-" + guid); } }
            public void conversationStarted(Hub hub, string name) { }
            public void conversationEnded(Hub hub, string name) { }
        }

        private class CatalogEvents : ProductCatalog.Listener
        {
            private readonly List<string> seen = new List<string>();

            public bool Has(string e) { lock (seen) { return seen.Contains(e); } }
            public void productInstalled(ProductCatalog catalog, Information info) { lock (seen) { seen.Add("+" + ProductInformation.getProductIdentifier((ProductInformation)info)); } }
            public void productRemoved(ProductCatalog catalog, Information info) { lock (seen) { seen.Add("-" + ProductInformation.getProductIdentifier((ProductInformation)info)); } }
        }

        [Fact]
        public void CatalogFromAStreamThatReadsInPartsIsReadWhole()
        {
            byte[] xml = System.Text.Encoding.UTF8.GetBytes(CatalogXml(ProductId, "x"));
            Assert.Equal("Sample", ProductInformation.getProductName(new ProductInformation(new PartReads((sbyte[])(object)xml))));
        }

        /// <summary>Hands out at most 64 bytes a read, as a socket or pipe may.</summary>
        private sealed class PartReads : java.io.ByteArrayInputStream
        {
            public PartReads(sbyte[] data) : base(data) { }
            public override int read(sbyte[] b, int off, int len) { return base.read(b, off, Math.Min(len, 64)); }
        }
    }

    /// <summary>The other process: its own hub and toolkit thread (in a domain of its own), serving one entity.</summary>
    public class EntityHost : MarshalByRefObject
    {
        private string guid;

        public string Register(string masterConnect)
        {
            ManualResetEvent registered = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                Toolkit.getInstance();
                Hub.setConnect(masterConnect);
                guid = Hub.getInstance().register(new SampleProduct(), "c4-test-entity");
                registered.Set();
                System.Windows.Forms.Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            registered.WaitOne();
            return guid;
        }

        public void Unregister()
        {
            Hub.getInstance().unregister(guid);
        }
    }

    /// <summary>A product with no certificate, so ProductValidator refuses it.</summary>
    public class SampleProduct : Product, Information
    {
        public SampleProduct() { }
        public SampleProduct(object parent) { }
        private AsyncResult Done(object state) { return new CompletedResult(this, state); }
        public AsyncResult validate(string unused) { return Done(""); }
        public AsyncResult getInformation() { return Done(this); }
        public AsyncResult getController() { return Done(null); }
        public AsyncResult initialize() { return Done(null); }
        public AsyncResult uninitialize() { return Done(null); }
        public AsyncResult getProducts() { return Done(null); }
        public AsyncResult getProduct(string productIdentifier) { return Done(null); }
        public AsyncResult rateData(string id, string data) { return Done(null); }
        public AsyncResult getRatedData(string id) { return Done(null); }
        public AsyncResult getRatedDataIdentifiers() { return Done(null); }
        public AsyncResult useData(string id, string data) { return Done(null); }
        public AsyncResult getUsedData(string id) { return Done(null); }
        public AsyncResult getUsedDataIdentifiers() { return Done(null); }
        public AsyncResult getRating(string type) { return Done(null); }
        public AsyncResult setHost(Host host) { return Done(null); }
        public AsyncResult getHost() { return Done(null); }
        public AsyncResult addListener(Product.Listener listener) { return Done(null); }
        public AsyncResult removeListener(Product.Listener listener) { return Done(null); }
        public AsyncResult getCompanyName() { return Done(""); }
        public AsyncResult getCompanyURL() { return Done(""); }
        public AsyncResult getCompanyPhone() { return Done(""); }
        public AsyncResult getProductFamily() { return Done(""); }
        public AsyncResult getProductIdentifier() { return Done("c4-test-product"); }
        public AsyncResult getProductName() { return Done("Sample"); }
        public AsyncResult getProductDescription() { return Done(""); }
        public AsyncResult getProductVersion() { return Done("1.0"); }
        public AsyncResult getProductLocation() { return Done(""); }
        public AsyncResult getProductClass() { return Done(""); }
        public AsyncResult getProductIcon() { return Done(""); }
        public AsyncResult getProductContainer() { return Done(""); }
        public AsyncResult getProductArguments() { return Done(""); }
        public AsyncResult getProductRemote() { return Done(""); }
        public AsyncResult getPlatformVersions() { return Done(""); }
    }
}
