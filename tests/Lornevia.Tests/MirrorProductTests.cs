using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using lornevia.application.mirror;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.core;
using lornevia.data.model;
using Xunit;

namespace Lornevia.Tests
{
    public class MirrorProductTests : IDisposable
    {
        public MirrorProductTests()
        {
            Unbind();
        }

        public void Dispose()
        {
            Unbind();
        }

        /// <summary>
        /// A product runs in a process (or domain) of its own, where the application singletons ("@Application.*")
        /// and the product's own bindings are its own: those another product made in this process are dropped.
        /// </summary>
        private static void Unbind()
        {
            java.util.Map known = (java.util.Map)typeof(ContextBroker).GetField("knownObjects", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            foreach (object key in ((java.util.Set)Ui.Call(() => new java.util.HashSet(known.keySet()))).toArray())
            {
                string name = (string)key;
                if (name.StartsWith("@Application.") || name == "#UserRoleManager" || name == "#TrialManager" || name == "#ProgressHub")
                    Ui.Call(() => ContextBroker.supersede(name, null));
            }
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner);
        }

        static MirrorProductTests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(C4Tests).TypeHandle);
            // DICOM as it is once DicomContext's licence ("oe.dicom.base" 1.0, refused by the licence stand-in) is granted.
            typeof(lornevia.data.dicom.DicomContext).GetField("dicomLic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
            File.WriteAllText(Path.Combine(ProductCatalog.getUserCatalogLocation(), "i-response.xml"),
                File.ReadAllText(Path.Combine(MonoProcess.Out, "catalog", "i-response.xml")).Replace("Path=.", "Path=" + MonoProcess.Out).Replace("<productLocation>.<", "<productLocation>" + MonoProcess.Out + "<"));
            // The site's user roles, added to the role manager's template by its graft.
            string roles = Path.Combine(Path.GetTempPath(), "roles-" + System.Guid.NewGuid() + ".xml");
            File.WriteAllText(roles, "<userrolemanager:UserRoleManager xmlns:userrolemanager='urn:UserRoleManager_InfosetStrings' xmlns:config='urn:lornevia.data.Config/config.xml'>"
                + "<userrolemanager:role><userrolemanager:Role><config:name>Reader</config:name><userrolemanager:user>alice</userrolemanager:user>"
                + "<userrolemanager:password>secret</userrolemanager:password><userrolemanager:drawMeasurements>true</userrolemanager:drawMeasurements>"
                + "</userrolemanager:Role></userrolemanager:role></userrolemanager:UserRoleManager>");
            lornevia.util.Platform.setSystemProperty("lornevia/application/mirror/data/utilities/UserRoleManager.graft", "file://" + roles);
        }

        private class DebugHandler : lornevia.util.Logger.Handler
        {
            public override void handle(lornevia.util.Logger.Event e) { Console.Error.WriteLine("LOG " + e.getLevel() + " " + e.getLoggerName() + " " + e.getMessage()); }
        }

        [Fact]
        public void ProductStartsOnLoginAndLoad()
        {
            lornevia.util.Logger.getRootLogger().addHandler(new DebugHandler());
            AsyncResult created = ProductFactory.getInstance().createProduct("i-response", null, ProductFactoryBase.CreatePolicy.Internal);
            Assert.True(Ui.Until(() => created.isComplete()), "creation did not complete");
            string refusal = ((ProductFactoryBase.CreateResult)created).getError();
            Assert.True(refusal.Contains("C4 Certificate is missing"), refusal);

            IResponse product = Ui.Call(() => new IResponse());
            Ui.Call(() => product.addDecoration("fullUI"));
            Ui.Call(() => product.setModel(ContextBroker.infospace().createDataSet(lornevia.application.core.interfaces.Product.Model.Name)));
            Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Login), "no login page");

            Control login = Ui.Call(() => product.getMainUI().getLogin());
            Ui.Call(() =>
            {
                Field<TextBox>(login, "txtUserID").Text = "alice";
                Field<TextBox>(login, "txtPassword").Text = "secret";
                Field<Button>(login, "btnLogin").PerformClick();
            });
            Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Load), "no load page");
        }
    
        [Fact]
        public void ReviewOfLoadedSeries()
        {
            lornevia.util.Logger.getRootLogger().addHandler(new DebugHandler());
            string dir = TempDir();
            string[] files = new string[4];
            for (int i = 0; i < files.Length; i++)
                files[i] = Image(dir, "MR", "1.2.826.0.1.3680043.9.7.1", "1.2.826.0.1.3680043.9.7.1.1", "1.2.826.0.1.3680043.9.7.1.1." + (i + 1), i + 1, 16, 16);
            IResponse product = Ui.Call(() => new IResponse());
            Ui.Call(() => product.setHost(product));
            Ui.Call(() => product.setModel(ContextBroker.infospace().createDataSet(lornevia.application.core.interfaces.Product.Model.Name)));
            Ui.Call(() => product.getDataContext().loadData(files));
            Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Review), "no review page");
        }

        private static string TempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mirror-" + System.Guid.NewGuid())).FullName;
        }

        private static int Run(string program, string arguments)
        {
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEndAsync();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>An image of the given modality (16 bit, a ramp), written by dcmtk's dump2dcm.</summary>
        private static string Image(string dir, string modality, string study, string series, string sop, int number, int columns, int rows)
        {
            byte[] pixels = new byte[columns * rows * 2];
            for (int i = 0; i < columns * rows; i++)
            {
                pixels[2 * i] = (byte)(i * 7);
                pixels[2 * i + 1] = (byte)((i * 7) >> 8 & 0x0F);
            }
            string raw = Path.Combine(dir, sop + ".raw");
            File.WriteAllBytes(raw, pixels);
            string sopClass = modality == "PT" ? "=PositronEmissionTomographyImageStorage" : modality == "CT" ? "=CTImageStorage" : "=MRImageStorage";
            string dump = Path.Combine(dir, sop + ".dump");
            File.WriteAllText(dump, "(0002,0001) OB 00\\01\n(0002,0002) UI " + sopClass + "\n(0002,0003) UI [" + sop + "]\n(0002,0010) UI =LittleEndianExplicit\n"
                + "(0008,0016) UI " + sopClass + "\n(0008,0018) UI [" + sop + "]\n(0008,0020) DA [20240102]\n(0008,0060) CS [" + modality + "]\n"
                + "(0008,103e) LO [" + modality + " series]\n(0010,0010) PN [Doe^Jane]\n(0010,0020) LO [PID9]\n(0020,000d) UI [" + study + "]\n"
                + "(0020,000e) UI [" + series + "]\n(0020,0011) IS [1]\n(0020,0013) IS [" + number + "]\n(0020,0032) DS [0\\0\\" + (number * 5) + "]\n"
                + "(0020,0037) DS [1\\0\\0\\0\\1\\0]\n(0020,1041) DS [" + (number * 5) + "]\n(0028,0002) US 1\n(0028,0004) CS [MONOCHROME2]\n"
                + "(0028,0010) US " + rows + "\n(0028,0011) US " + columns + "\n(0028,0030) DS [1\\1]\n(0018,0050) DS [5]\n(0028,0100) US 16\n(0028,0101) US 12\n"
                + "(0028,0102) US 11\n(0028,0103) US 0\n(7fe0,0010) OW =" + raw + "\n");
            string file = Path.Combine(dir, sop + ".dcm");
            Assert.Equal(0, Run("dump2dcm", dump + " " + file));
            return file;
        }
}
}
