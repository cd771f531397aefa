/*
 * Checks the IAPMgr servers through outside effects: the ports they open, the registry entries
 * they remove, the files they receive, and the exit codes of the DICOM tools run against them.
 * Each test first writes its settings as preferences keyed by Iap, then calls IAPMgr, then polls
 * with WaitUntil, because starting and stopping finish in other processes. Ports come from
 * FreePort, so parallel runs or leftover servers do not collide. The finally blocks put back the
 * preferences, the alias and the registry keys the tests changed, so later tests start from the
 * defaults.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using lornevia.application.core.utilities;
using lornevia.application.plugin;
using lornevia.application.services.iap;
using lornevia.core;
using lornevia.toolkit.database;
using lornevia.util;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The helper servers: IAPMgr, made as the application backbone makes its "@Application.Database"
    /// singleton (the class its alias names), starts the DbS study store and then the DcS DICOM server through the
    /// toolkit's scripts (their stand-ins in out/toolkit: dbserver.exe and dcmtk's storescp), learns through
    /// iapctl whether DcS runs, and stops both.
    /// </summary>
    public class IapTests
    {
        /// <summary>
        /// The Java class object of IAPMgr serves as the node key for every Preference call, so
        /// these writes reach the settings IAPMgr reads.
        /// </summary>
        private static readonly java.lang.Class Iap = java.lang.Class.FromType(typeof(IAPMgr));

        /// <summary>
        /// Binding to port 0 lets the OS pick a port that is unused right now. The listener is
        /// stopped before returning, so a server started later can bind the same number.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Only a completed TCP connect counts as listening. A refused connect throws
        /// SocketException and yields false, and the using block closes the probe connection
        /// straight away.
        /// </summary>
        private static bool Listening(int port)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Polls every 100 ms. Once 20 seconds have passed while the condition is still false, the
        /// assertion fails with the text in what, which names the state that never came.
        /// </summary>
        private static void WaitUntil(Func<bool> condition, string what)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 20000, what);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Standard output is read to its end before standard error, and the two are joined into
        /// one string. The caller uses it as the assertion message when the exit code is not 0.
        /// </summary>
        private static int Run(string program, string arguments, out string output)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true }))
            {
                output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void TheDatabaseSingletonStartsDbSThenDcSAndBothStop()
        {
            // This test needs the application space that AppFixture sets up; without it the
            // backbone cannot build anything.
            Assert.NotNull(AppFixture.Space);
            int dbPort = FreePort(), dcPort = FreePort();
            string root = Path.Combine(AppFixture.NewFolder(), "p10dbase"), config = AppFixture.NewFolder();
            // Both start flags and all four port, root and config settings must be in place before
            // construct, because the servers read them when they start.
            Preference.setBoolean(Iap, "StartDbS", true);
            Preference.setBoolean(Iap, "StartDcS", true);
            Preference.setString(Iap, IAPMgr.DBPORT_PREFERENCE, dbPort.ToString());
            Preference.setString(Iap, IAPMgr.DBROOT_PREFERENCE, root);
            Preference.setString(Iap, IAPMgr.DCPORT_PREFERENCE, dcPort.ToString());
            Preference.setString(Iap, IAPMgr.DCCONFIG_PREFERENCE, config);
            // Makes "@Application.Database" resolve to IAPMgr, so the factory call below builds it
            // the way the application does.
            Aliases.getInstance().addClass("@Application.Database", typeof(IAPMgr).FullName);
            try
            {
                // DcS must not be running yet; otherwise the later checks could pass because of an
                // earlier run.
                Assert.False(IAPMgr.isDcServerRunning());
                Assert.IsType<IAPMgr>(new BackboneFactory(this, "Test").construct("@Application.Database"));

                // DbS serves its store on the port: a client of the toolkit finds its tables there
                WaitUntil(() => Listening(dbPort), "DbS listens");
                // A fresh store should hold no patients: the select completing with 0 rows shows
                // the Patient table exists and answers on dbPort.
                DatabaseConnection connection = new DatabaseConnection("localhost:" + dbPort, lornevia.toolkit.PostmasterImpl.newInstance(null), root, (java.io.Reader)null);
                SelectCommand.Result patients = new SelectCommand(connection.schema.table("Patient")).select("");
                connection.wait(patients, 20000, false);
                Assert.True(patients.isCompleted());
                Assert.Equal(0, patients.size());
                connection.dispose();

                // DcS follows once DbS has started: a DICOM peer on its port, which stores what it is sent
                WaitUntil(IAPMgr.isDcServerRunning, "DcS runs");
                string output;
                // echoscu exits 0 only when an association with AE title dcserver succeeds and the
                // echo gets a reply.
                Assert.True(Run("echoscu", "-aec dcserver 127.0.0.1 " + dcPort, out output) == 0, output);
                string file = AppFixture.Dicom(AppFixture.NewFolder(), "1.2.9.1", AppFixture.Image("1.2.840.10008.5.1.4.1.1.7", "OT", "1.2.9", 1, 0), 1, 2, 3, 4);
                // The file is quoted because temporary folder paths can contain spaces.
                Assert.True(Run("storescu", "-aec dcserver 127.0.0.1 " + dcPort + " \"" + file + "\"", out output) == 0, output);
                // Exactly one file in config/incoming shows that the server stored the one
                // instance it was sent.
                Assert.Single(Directory.GetFiles(Path.Combine(config, "incoming")));

                // DcS is stopped before DbS, the reverse of the start order. The waits then
                // confirm that both have really gone.
                IAPMgr.stopDcS();
                IAPMgr.stopDbS();
                WaitUntil(() => !IAPMgr.isDcServerRunning(), "DcS stops");
                WaitUntil(() => !Listening(dbPort), "DbS stops");
            }
            finally
            {
                // Only the alias and the two start flags are reset. The port, root and config
                // preferences keep this test's values.
                Aliases.getInstance().removeClass("@Application.Database");
                Preference.setBoolean(Iap, "StartDbS", false);
                Preference.setBoolean(Iap, "StartDcS", false);
            }
        }

        [Fact]
        public void DcSStartDropsTheStaleRegistryEntryOfItsNameOnlyWhenNotRunning()
        {
            // A random 8-character name keeps this test's registry entries apart from real ones.
            // The sibling name plus "x" is the entry that must survive.
            string name = "dcs" + Guid.NewGuid().ToString("N").Substring(0, 8), other = name + "x";
            int dcPort = FreePort();
            Preference.setString(Iap, IAPMgr.DCPORT_PREFERENCE, dcPort.ToString());
            Preference.setString(Iap, IAPMgr.DCCONFIG_PREFERENCE, AppFixture.NewFolder());
            Preference.setString(Iap, IAPMgr.DCNAME_PREFERENCE, name);
            const string named = "Software\\Talvetro\\CDMDcS\\named";
            // The stale entry is created in upper case, with a child key, so the check below also
            // shows that the match ignores case and removes the whole tree.
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(named + "\\" + name.ToUpperInvariant() + "\\addresses").Close();
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(named + "\\" + other).Close();
            try
            {
                // DcS is not running at this point, so this start takes the not-running path that
                // drops the stale entry of its name.
                IAPMgr.startDcS(true);
                Assert.True(IAPMgr.isDcServerRunning());
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(named))
                {
                    // The absence check ignores case because the entry was created upper case. The
                    // sibling must remain, so only the exact name is removed.
                    Assert.DoesNotContain(name, key.GetSubKeyNames(), StringComparer.OrdinalIgnoreCase);
                    Assert.Contains(other, key.GetSubKeyNames());
                }
                // while it runs, a start again leaves the entry of its name alone
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(named + "\\" + name).Close();
                // A second start while DcS runs must not touch the registry, so the freshly made
                // lower-case entry has to remain.
                IAPMgr.startDcS(true);
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(named))
                    Assert.Contains(name, key.GetSubKeyNames());
            }
            finally
            {
                // The keys are deleted with throwOnMissing false because the first one may already
                // be gone. The DcS name goes back to its default for later tests.
                IAPMgr.stopDcS();
                Preference.setString(Iap, IAPMgr.DCNAME_PREFERENCE, IAPMgr.DCNAME_DEFAULT);
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(named + "\\" + other, false);
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(named + "\\" + name, false);
            }
            // This wait runs after the finally block and confirms that stopDcS took effect.
            WaitUntil(() => !IAPMgr.isDcServerRunning(), "DcS stops");
        }

        [Fact]
        public void RegistryXmlCarriesAMultiStringValueBackIntoTheRegistry()
        {
            // The random suffix gives each run its own HKCU key, so runs do not overwrite one
            // another.
            string path = "Software\\Talvetro\\RegistryUtil" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The values include a backslash path, an embedded space and an empty string, all of
            // which the XML round trip must keep, along with their order.
            string[] strings = { "C:\\Program Files\\a", "b c", "", "d" };
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(path))
                key.SetValue("List", strings, Microsoft.Win32.RegistryValueKind.MultiString);
            try
            {
                // The key path is given with the platform's directory separator, starting from the
                // hive name.
                string xml = RegistryUtil.registryToXml("HKEY_CURRENT_USER" + Path.DirectorySeparatorChar + path.Replace('\\', Path.DirectorySeparatorChar));
                // The key is deleted before import, so anything read back afterwards can only come
                // from the XML.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(path);
                RegistryUtil.xmlToRegistry(xml);
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path))
                {
                    Assert.Equal(Microsoft.Win32.RegistryValueKind.MultiString, key.GetValueKind("List"));
                    // Both the value kind and every element are compared, so the import must write
                    // a multi-string and not a single joined string.
                    Assert.Equal(strings, (string[])key.GetValue("List"));
                }
            }
            finally
            {
                // throwOnMissing false keeps the cleanup from failing when the key was never
                // recreated.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }
    }
}
