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
        private readonly DcServer dcs = new DcServer();

        public MirrorProductTests()
        {
            Unbind();
        }

        public void Dispose()
        {
            Unbind();
            dcs.Dispose();
        }

        /// <summary>
        /// A product runs in a process (or domain) of its own, where the application singletons ("@Application.*")
        /// and the product's own bindings are its own: those another product made in this process are dropped.
        /// </summary>
        internal static void Unbind()
        {
            java.util.Map known = (java.util.Map)typeof(ContextBroker).GetField("knownObjects", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            foreach (object key in ((java.util.Set)Ui.Call(() => new java.util.HashSet(known.keySet()))).toArray())
            {
                string name = (string)key;
                if (name.StartsWith("@Application.") || name == "#UserRoleManager" || name == "#TrialManager" || name == "#ProgressHub")
                    Ui.Call(() => ContextBroker.supersede(name, null));
            }
            // The SUV manager watches the data context of the product that made it.
            typeof(lornevia.application.services.suvmgr.SuvMgr).GetField("singleton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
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
            // The imaging and hardcopy servers (the stand-ins, started by the toolkit's connections) on free ports.
            if (java.lang.System.getProperty("lornevia/imaging/ImagingContext.imaging") == null)
                java.lang.System.setProperty("lornevia/imaging/ImagingContext.imaging", "localhost:" + FreePort());
            if (java.lang.System.getProperty("lornevia/imaging/ImagingContext.hardcopy") == null)
                java.lang.System.setProperty("lornevia/imaging/ImagingContext.hardcopy", "localhost:" + FreePort());
            File.WriteAllText(Path.Combine(ProductCatalog.getUserCatalogLocation(), "i-response.xml"),
                File.ReadAllText(Path.Combine(MonoProcess.Out, "catalog", "i-response.xml")).Replace("Path=.", "Path=" + MonoProcess.Out).Replace("<productLocation>.<", "<productLocation>" + MonoProcess.Out + "<"));
            // The site's user roles, added to the role manager's template by its graft.
            string roles = Path.Combine(Path.GetTempPath(), "roles-" + System.Guid.NewGuid() + ".xml");
            File.WriteAllText(roles, "<userrolemanager:UserRoleManager xmlns:userrolemanager='urn:UserRoleManager_InfosetStrings' xmlns:config='urn:lornevia.data.Config/config.xml'>"
                + "<userrolemanager:role><userrolemanager:Role><config:name>Reader</config:name><userrolemanager:user>alice</userrolemanager:user>"
                + "<userrolemanager:password>secret</userrolemanager:password><userrolemanager:drawMeasurements>true</userrolemanager:drawMeasurements>"
                + "<userrolemanager:editOwnMeasurements>true</userrolemanager:editOwnMeasurements></userrolemanager:Role></userrolemanager:role></userrolemanager:UserRoleManager>");
            lornevia.util.Platform.setSystemProperty("lornevia/application/mirror/data/utilities/UserRoleManager.graft", "file://" + roles);
            // The site's clinical trials, added to the trial manager's template by its graft.
            string trials = Path.Combine(Path.GetTempPath(), "trials-" + System.Guid.NewGuid() + ".xml");
            File.WriteAllText(trials, "<trialmanager:TrialManager xmlns:trialmanager='urn:lornevia.application.mirror.data.utilities.TrialManager$Infoset/TrialManagerInfoset.xml' "
                + "xmlns:config='urn:lornevia.data.Config/config.xml'><trialmanager:trial>"
                + "<trialmanager:Trial><config:name>PhaseII</config:name><trialmanager:minRECISTValue>10</trialmanager:minRECISTValue>"
                + "<trialmanager:maxRECISTValue>100</trialmanager:maxRECISTValue><trialmanager:maxNumRECIST>2</trialmanager:maxNumRECIST></trialmanager:Trial>"
                + "</trialmanager:trial></trialmanager:TrialManager>");
            lornevia.util.Platform.setSystemProperty("lornevia/application/mirror/data/utilities/TrialManager.graft", "file://" + trials);
        }

        /// <summary>Answers the message boxes that open on the UI thread with the given button, keeping their texts.</summary>
        internal sealed class Dialogs : IDisposable
        {
            public readonly System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>();
            private readonly System.Windows.Forms.Timer timer = Ui.Call(() => new System.Windows.Forms.Timer { Interval = 200 });
            public string answer;

            public Dialogs(string answer)
            {
                this.answer = answer;
                Ui.Call(() =>
                {
                    timer.Tick += (o, e) =>
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                            if (form.GetType().Name.Contains("MessageBox"))
                            {
                                // Mono's message box draws its text, which it keeps in a field of its own.
                                string text = string.Join(" ", form.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                                    .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(form)));
                                lock (texts)
                                    texts.Add(text);
                                Button button = Controls(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == this.answer);
                                if (button != null)
                                    button.PerformClick();
                            }
                    };
                    timer.Start();
                });
            }

            public string[] Texts()
            {
                lock (texts)
                    return texts.ToArray();
            }

            public void Dispose()
            {
                Ui.Call(() => timer.Stop());
            }
        }

        /// <summary>The product made as the factory makes a product it accepts, standalone (its own host), initialized.</summary>
        internal static IResponse Start(bool fullUI)
        {
            IResponse product = Ui.Call(() => new IResponse());
            if (fullUI)
                Ui.Call(() => product.addDecoration("fullUI"));
            Ui.Call(() => product.setHost(product));
            AsyncResult initialized = Ui.Call(() => product.initialize());
            Assert.True(Ui.Until(() => initialized.isComplete()), "initialization did not complete");
            return product;
        }

        /// <summary>
        /// The product (refused by ProductValidator when the factory makes it; started just behind that check)
        /// opens on the Login page; a user of the site's roles logs in and gets the Load page: the study list of the
        /// DbS database with one load choice per workflow. A study chosen there (its series shown as chosen in the
        /// series list) and loaded with a workflow whose criteria it misses is refused (the workflow's modalities told)
        /// and cleared; loaded with one it meets, its images are checked for validity and it is reviewed.
        /// </summary>
        [Fact]
        public void ProductStartsOnLoginAndLoad()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(lornevia.application.services.iap.IAPMgr).TypeHandle);
            string dir = TempDir(), study = "1.2.826.0.1.3680043.9.7.5";
            string[] files = new string[3];
            for (int i = 0; i < files.Length; i++)
                files[i] = Image(dir, "PT", study, study + ".1", study + ".1." + (i + 1), i + 1, 16, 16);
            Database(study, "PT", files);
            AsyncResult created = ProductFactory.getInstance().createProduct("i-response", null, ProductFactoryBase.CreatePolicy.Internal);
            Assert.True(Ui.Until(() => created.isComplete()), "creation did not complete");
            string refusal = ((ProductFactoryBase.CreateResult)created).getError();
            Assert.True(refusal.Contains("C4 Certificate is missing"), refusal);

            IResponse product = Start(true);
            Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Login), "no login page");
            Control login = Ui.Call(() => product.getMainUI().getLogin());
            Ui.Call(() =>
            {
                Field<TextBox>(login, "txtUserID").Text = "alice";
                Field<TextBox>(login, "txtPassword").Text = "secret";
                Field<Button>(login, "btnLogin").PerformClick();
            });
            Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Load), "no load page");

            lornevia.application.ui.studylistbrowser.CStudyListForm list = Field<lornevia.application.ui.studylistbrowser.CStudyListForm>(product.getMainUI().getDataBrowser(), "browser");
            MenuItem load = Field<MenuItem>(list, "m_LoadMenuItem");
            Assert.Equal(new[] { "fDM Analysis", "PET Analysis", "PET/CT Analysis", "Lesion Analysis" }, Ui.Call(() => load.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray()));
            ListView rows = Field<ListView>(Field<lornevia.application.ui.studylistbrowser.CDataListView>(list, "m_DataListView"), "m_ListView");
            Assert.True(Ui.Until(() => rows.Items.Count == 1 && ((System.Xml.XmlNode)rows.Items[0].Tag).SelectNodes("Series/Image").Count == files.Length), "no study listed with its images");

            // The study's row clicked (selected), View > Series list shows its series (its modality), ticked as chosen; a
            // load choice of File > Load loads the chosen series of the selected study with that workflow.
            ListView series = Field<ListView>(Field<lornevia.application.ui.studylistbrowser.SeriesListCtrl>(list, "m_SeriesListCtrl"), "m_ListView");
            Ui.Call(() =>
            {
                rows.Items[0].Selected = true;
                Field<MenuItem>(list, "m_SeriesListMenuItem").PerformClick();
            });
            Assert.True(Ui.Call(() => series.Visible && series.Items.Count == 1 && series.Items[0].Checked && series.Items[0].SubItems[2].Text == "PT"), "the series list does not show the study's series as chosen");
            Action<string> loadWith = workflow => Ui.Call(() => load.MenuItems.Cast<MenuItem>().Single(m => m.Text == workflow).PerformClick());
            using (Dialogs dialogs = new Dialogs("OK"))
            {
                loadWith("fDM Analysis");
                Assert.True(Ui.Until(() => dialogs.Texts().Length > 0), "no refusal");
                Assert.Contains("fDM Analysis", dialogs.Texts()[0]);
                Assert.Contains("\t- MR\n", dialogs.Texts()[0]);
                Assert.Equal(MainUI.Page.Load, Ui.Call(() => product.getMainUI().getCurrentPage()));
                Assert.Equal(0, Ui.Call(() => product.getMirrorContext().getSource().content().size()));

                loadWith("PET Analysis");
                Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Review), "the study was not reviewed");
                Assert.Equal(files.Length, Ui.Call(() => product.getMirrorContext().getSource().content().size()));
            }
        }

        /// <summary>
        /// The loaded series is the product's active data, wired to the review page's data port; the view page
        /// is given the chosen workflow's protocol (2D) and builds its page: the viewer shows the series, the lesion
        /// controls beside it measure it; the viewing controls keep the contouring tools off (the "contouring.base"
        /// licence, refused by the licence stand-in, stays in force).
        /// </summary>
        [Fact]
        public void ReviewOfLoadedSeries()
        {
            string dir = TempDir();
            string[] files = new string[4];
            for (int i = 0; i < files.Length; i++)
                files[i] = Image(dir, "MR", "1.2.826.0.1.3680043.9.7.1", "1.2.826.0.1.3680043.9.7.1.1", "1.2.826.0.1.3680043.9.7.1.1." + (i + 1), i + 1, 16, 16);
            IResponse product = Start(false);
            // Reader alice logs in.
            Ui.Call(() => ((lornevia.application.mirror.data.utilities.UserRoleManager)ContextBroker.bindToObject("#UserRoleManager")).login("alice", "Reader"));
            Ui.Call(() => product.getDataContext().loadData(files));
            Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Review), "no review page");
            Ui.Call(() =>
            {
                lornevia.data.DataSource active = product.getDataContext().getSource();
                Assert.Equal(4, active.content().size());
                Assert.True(((Portal)product.getMainUI().getViewPage()).port("#DataPort").containsWire(active));
                lornevia.data.model.DataSet viewPage = ((lornevia.core.Actor)product.getMainUI().getViewPage()).getModel();
                Assert.Equal("2D", viewPage.getStringAt(lornevia.application.imaging.viewpage.ViewPage.Model.protocol, 0, ""));
                java.util.HashMap tools = Field<java.util.HashMap>(product.getMainUI().getViewingControls(), "toolMap");
                foreach (string contouring in new[] { "segment.draw", "segment.live", "pushtool" })
                    Assert.False(((ToolStripItem)tools.get(contouring)).Enabled, contouring);
                Assert.True(((ToolStripItem)tools.get("recist.drawtarget")).Enabled);
            });

            // The 2D protocol's page: its viewer shows the loaded series (the data view the page links to the product's
            // data), the layer and lesion controls beside it.
            lornevia.application.imaging.viewpage.ViewPageUI viewPage = (lornevia.application.imaging.viewpage.ViewPageUI)Ui.Call(() => product.getMainUI().getViewPage());
            Assert.True(Ui.Until(() => viewPage.getCurrentPage() != null && viewPage.getCurrentPage().isConstructed()), "the 2D protocol's page was not built");
            lornevia.application.imaging.viewpage.ProtocolPage page = Ui.Call(() => viewPage.getCurrentPage());
            lornevia.imaging.viewer.FormsViewer viewer = (lornevia.imaging.viewer.FormsViewer)Ui.Call(() => page.getCurrentViewer());
            Assert.NotNull(viewer);
            Func<lornevia.data.DataView> data = () => viewer.port("#DataPort").count() == 0 ? null : (lornevia.data.DataView)viewer.port("#DataPort").pin(0).wire();
            Assert.True(Ui.Until(() => data() != null && data().content().size() == 4 && viewer.cellCount() > 0), "the viewer does not show the series");
            Control lesions = (Control)Ui.Call(() => page.getObjects().get("LesionControls"));
            Ui.Call(() =>
            {
                Assert.True(viewer.Visible && viewer.Width > 0 && lesions.Visible && lesions.Width > 0);
                Assert.True(lesions.Left >= viewer.Right, viewer.Bounds + " " + lesions.Bounds);
            });

            // The protocol's lesion controls measure the RECIST lesion that alice drew on her layer in the
            // series' first image, a line 5 pixels (of 1 mm) long, into the report's lesion data (the viewing
            // controls hand them and the layer controls the product).
            Assert.True(Ui.Until(() => new[] { "LayerControls", "LesionControls" }.All(control => ((Portal)page.getObjects().get(control)).port("#ProductPort").containsWire(product))),
                "the viewing controls did not hand the product on");
            Ui.Call(() =>
            {
                lornevia.application.mirror.data.MirrorContext context = product.getMirrorContext();
                lornevia.data.DataView review = context.getPartition((DataNode)context.seriesList().get(0)).review();
                DataSet annotation = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
                annotation.setAt(lornevia.data.dicom.Dicom.graphicLayer, 0, "Lesion@alice");
                annotation.setAt(lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0, 5);
                annotation.add(lornevia.data.dicom.Dicom.graphicObjectSequence, ImagingTests.Graphic("POLYLINE", 2, 2, 5, 6));
                annotation.getDataSetAt(lornevia.data.dicom.Dicom.graphicObjectSequence, 0).setAt(0x2001109B, 0, 1);
                review.presentation(new lornevia.data.DataPoint(0)).add(lornevia.data.dicom.Dicom.graphicAnnotationSequence, annotation);
                Field<Button>(lesions, "compareButton").PerformClick();
                object core = Field<object>(lesions, "core");
                DataSet report = (DataSet)core.GetType().GetMethod("getReportDataSet", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(core, null);
                DataSet recist = report.getDataSetAt(0x40075006, 0).getDataSetAt(lornevia.application.mirror.ui.lesioncontrols.LesionControls.Model.recistSet, 0);
                Assert.Equal(5.0, recist.getDoubleAt(lornevia.application.mirror.ui.lesioncontrols.LesionControls.Model.MeasurementSet.total, 0), 2);
            });
        }

        /// <summary>Takes the application's log messages (HIPAA audit entries among them).</summary>
        internal sealed class Audit : lornevia.application.core.interfaces.Logger.Handler
        {
            public readonly System.Collections.Generic.List<lornevia.application.core.utilities.LogMessage> entries = new System.Collections.Generic.List<lornevia.application.core.utilities.LogMessage>();

            public void handle(object message)
            {
                if (message is lornevia.application.core.utilities.LogMessage)
                    lock (entries)
                        entries.Add((lornevia.application.core.utilities.LogMessage)message);
            }

            public bool Has(string action, string key, string value)
            {
                lock (entries)
                    return entries.Exists(m => action.Equals(m.getExtras().get("#Action")) && value.Equals(m.getExtras().get(key)));
            }
        }

        /// <summary>Clicks OK in the folder dialogs that open on the UI thread, keeping the folder they propose.</summary>
        internal static void AcceptFolderDialogs()
        {
            Ui.Post(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (o, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        if (form.Text == "Browse For Folder")
                            foreach (Button button in Controls(form).OfType<Button>())
                                if (button.Text == "OK")
                                    button.PerformClick();
                };
                timer.Start();
            });
        }

        private static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandchild in Controls(child))
                    yield return grandchild;
            }
        }

        /// <summary>The product with the series of the files loaded as the study list loads them (into its data context).</summary>
        private static IResponse StartWithSeries(bool fullUI, params string[] files)
        {
            IResponse product = Start(fullUI);
            Ui.Call(() => product.getDataContext().loadData(files));
            return product;
        }

        [Fact]
        public void SeriesIsSavedAndExportedToADicomNode()
        {
            string dir = TempDir(), data = TempDir(), received = TempDir();
            string study = "1.2.826.0.1.3680043.9.7.2", series = study + ".1";
            string[] files = new string[3];
            for (int i = 0; i < files.Length; i++)
                files[i] = Image(dir, "MR", study, series, series + "." + (i + 1), i + 1, 16, 16);
            lornevia.util.Platform.setSystemProperty("lornevia/application/mirror/DataDirectory", data);
            IResponse product = StartWithSeries(false, files);
            Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Review), "no review page");
            Audit audit = new Audit();
            Ui.Call(() => ((lornevia.application.core.interfaces.Logger)ContextBroker.bindToObject("@Application.Logger")).addHandler(audit));

            // Save: a series handed to the product's output port (as the layer and diffusion controls hand theirs) is
            // written as Part-10 files into the folder chosen (the data directory proposed), and audited.
            AcceptFolderDialogs();
            DataNode loaded = Ui.Call(() => ((DataNode)product.getMirrorContext().getSource().content().iterator().next()).getParent());
            Ui.Call(() => product.port("#OutputPort").connect(loaded));
            Assert.True(Ui.Until(() => Directory.GetFiles(data).Length == 3 && audit.Has("New series created", "#SeriesId", series)), "the series was not saved: " + string.Join(",", Directory.GetFiles(data)) + " / " + string.Join(";", audit.entries.Select(m => m.getExtras().ToString())));
            Assert.Equal(Pixels(files[0]), Pixels(Path.Combine(data, series + ".1.dcm")));

            // Export to the DICOM node that fromP10ToDicomServer names, chosen from the File menu.
            int port = FreePort(), local = FreePort();
            lornevia.util.Platform.setSystemProperty("lornevia/application/iresponse/fromP10ToDicomServer", "NODE/127.0.0.1:" + port + "/MIRROR/localhost:" + local);
            using (System.Diagnostics.Process node = StartPeer("storescp", "--aetitle NODE -od " + received + " " + port, port))
                try
                {
                    Ui.Call(() => ((DataSet)product.getModel().select("product:child/product:Child[product:childName='#MainMenu']")[0]).setAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, "#File.ExportToDicomNode"));
                    Assert.True(Ui.Until(() => Directory.GetFiles(received).Length == 3), "the series did not reach the node");
                }
                finally
                {
                    node.Kill();
                }
            Assert.Equal(Pixels(files[1]), Pixels(Path.Combine(received, "MR." + series + ".2")));
        }

        /// <summary>The pixel data of a Part-10 file, as dcmtk's dcmdump writes it out.</summary>
        internal static byte[] Pixels(string file)
        {
            string dir = TempDir();
            Assert.Equal(0, Run("dcmdump", "-q +W " + dir + " " + file));
            return File.ReadAllBytes(Directory.GetFiles(dir, "*.raw").Single());
        }

        /// <summary>
        /// A new DbS database (the dbserver stand-in on a free port, a new root, as the program's settings name it:
        /// DbPort, DbRoot) holding a study of one series whose images are the given files, copied onto the DbS's storage
        /// volume (1, the folder p10files beside the root) as its writer files them.
        /// </summary>
        private static void Database(string study, string modality, params string[] files)
        {
            string root = Path.Combine(TempDir(), "dbs"), volume = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(root), "p10files")).FullName;
            foreach (string file in files)
                File.Copy(file, Path.Combine(volume, Path.GetFileName(file)));
            int port = FreePort();
            lornevia.util.Platform.setSystemProperty("lornevia/application/services/iap/DbPort", "" + port);
            lornevia.util.Platform.setSystemProperty("lornevia/application/services/iap/DbRoot", root);
            lornevia.toolkit.database.DatabaseConnection connection = new lornevia.toolkit.database.DatabaseConnection("localhost:" + port, lornevia.toolkit.PostmasterImpl.newInstance(null), root, (java.io.Reader)null);
            int p = DbsTests.Store(connection, "Patient", DbsTests.Value(0x00100020, "PID9"), DbsTests.Value(0x00100010, "Doe^Jane"));
            int st = DbsTests.Store(connection, "Study", DbsTests.Value(0x0020000D, study), DbsTests.Value(0x00210020, p), DbsTests.Value(0x00100020, "PID9"), DbsTests.Value(0x00100010, "Doe^Jane"),
                DbsTests.Value(0x00081030, "Brain"), DbsTests.Value(0x00080020, "20240102"));
            int se = DbsTests.Store(connection, "Series", DbsTests.Value(0x0020000E, study + ".1"), DbsTests.Value(0x00310020, st), DbsTests.Value(0x0020000D, study), DbsTests.Value(0x00080060, modality));
            for (int i = 0; i < files.Length; i++)
                DbsTests.Store(connection, "Image", DbsTests.Value(0x00080018, study + ".1." + (i + 1)), DbsTests.Value(0x0020000E, study + ".1"), DbsTests.Value(0x00290002, se),
                    DbsTests.Value(0x00651340, Path.GetFileName(files[i])), DbsTests.Value(0x00041130, "1"));
            lornevia.toolkit.database.Transaction flush = connection.beginTransaction(lornevia.toolkit.database.Transaction.Type.UPDATE);
            flush.commit();
            connection.wait(flush, 20000, false);
            connection.dispose();
        }

        private static int FreePort()
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A dcmtk peer, once it listens on its port.</summary>
        private static System.Diagnostics.Process StartPeer(string program, string arguments, int port)
        {
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(program, arguments) { UseShellExecute = false });
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new System.Net.Sockets.TcpClient("127.0.0.1", port))
                        return process;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            process.Kill();
            throw new InvalidOperationException(program + " didn't start");
        }

        /// <summary>
        /// Image validity: a series whose pixels aren't square is reviewed only when the user accepts the warning (it
        /// names the problem); refused, the data is cleared. With the data problems warning turned off it is refused
        /// without asking.
        /// </summary>
        [Fact]
        public void InvalidImagesAreReviewedOnlyWhenTheUserAcceptsThem()
        {
            string dir = TempDir(), study = "1.2.826.0.1.3680043.9.7.6";
            string[] files = new string[2];
            for (int i = 0; i < files.Length; i++)
                files[i] = Image(dir, "MR", study, study + ".1", study + ".1." + (i + 1), i + 1, 16, 16, "1\\2");
            IResponse product = Start(false);
            Func<int> loaded = () => Ui.Call(() => product.getMirrorContext().getSource().content().size());
            using (Dialogs dialogs = new Dialogs("No"))
            {
                Ui.Call(() => product.getDataContext().loadData(files));
                Assert.True(Ui.Until(() => dialogs.Texts().Length > 0), "no warning");
                Assert.Equal(0, loaded());

                dialogs.answer = "Yes";
                Ui.Call(() => product.getDataContext().loadData(files));
                Assert.Equal(2, dialogs.Texts().Length);
                Assert.Equal(2, loaded());
                Assert.Equal(MainUI.Page.Review, Ui.Call(() => product.getMainUI().getCurrentPage()));

                Ui.Call(() => product.getDataContext().clearData());
                lornevia.util.Preference.setString(java.lang.Class.FromType(typeof(IResponse)), IResponse.DATAWARNING_PREFERENCE, "false");
                try
                {
                    Ui.Call(() => product.getDataContext().loadData(files));
                    Assert.Equal(0, loaded());
                    Assert.Equal(2, dialogs.Texts().Length);
                }
                finally
                {
                    lornevia.util.Preference.setString(java.lang.Class.FromType(typeof(IResponse)), IResponse.DATAWARNING_PREFERENCE, "true");
                }
            }
        }

        /// <summary>
        /// The clinical trial rule that the host sets on the product (TrialsRules) gives the lesion measurements its
        /// limits: the number of RECIST lesions and their allowed lengths. A rule the site doesn't define leaves the
        /// limits as they were; without a rule none apply but the lesion count preference.
        /// </summary>
        [Fact]
        public void HostsTrialRuleLimitsTheLesions()
        {
            IResponse product = Start(false);
            lornevia.application.mirror.imaging.utilities.LesionManager free = Ui.Call(() => new lornevia.application.mirror.imaging.utilities.LesionManager());
            Assert.Equal(10, free.getMaxNumRECIST());
            Assert.True(free.isRECISTValid(5));

            Ui.Call(() => product.setProperty(IResponse.TRIALS_RULES_PROPERTY, "PhaseII"));
            lornevia.application.mirror.imaging.utilities.LesionManager trial = Ui.Call(() => new lornevia.application.mirror.imaging.utilities.LesionManager());
            Assert.Equal(2, trial.getMaxNumRECIST());
            Assert.False(trial.isRECISTValid(5));
            Assert.True(trial.isRECISTValid(50));
            Assert.False(trial.isRECISTValid(150));
            Assert.Equal("PhaseII", Lornevia.Tests.MirrorProductTests.Choices(product, IResponse.TRIALS_RULES_PROPERTY).Single());

            Ui.Call(() => product.setProperty(IResponse.TRIALS_RULES_PROPERTY, "PhaseIII"));
            Assert.Equal(2, trial.getMaxNumRECIST());
            Assert.False(trial.isRECISTValid(5));
        }

        /// <summary>
        /// The full product reviewing a series (its Review page the first built), then its Load page opened for the first
        /// time: the workflow listens to the product's output port (where it saves the data) once.
        /// </summary>
        [Fact]
        public void OutputPortIsListenedToOnceWhenLoadFollowsReview()
        {
            string dir = TempDir(), study = "1.2.826.0.1.3680043.9.7.14";
            IResponse product = StartWithSeries(true, Image(dir, "MR", study, study + ".1", study + ".1.1", 1, 16, 16));
            Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Review), "no review page");
            object sink = Field<object>(Field<MainWorkflow>(product, "mainWorkflow"), "outputPortSink");
            Func<int> listening = () => Ui.Call(() =>
            {
                object multi = typeof(Port).GetField("multi", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(product.port("#OutputPort"));
                return ((object[])multi.GetType().GetMethod("invocations").Invoke(multi, null)).Count(l => l == sink);
            });
            Assert.Equal(1, listening());
            Ui.Call(() => product.getMainUI().selectPage(MainUI.Page.Load));
            Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Load), "no load page");
            Assert.Equal(1, listening());
        }

        /// <summary>
        /// A series loaded and then a second series of its study loaded beside it (the data source changing a second
        /// time): the product's series list holds each series once.
        /// </summary>
        [Fact]
        public void SeriesLoadedBesideEarlierOnesAreListedOnce()
        {
            string dir = TempDir(), study = "1.2.826.0.1.3680043.9.7.13";
            Func<string, string[]> series = uid => new[] { Image(dir, "MR", study, uid, uid + ".1", 1, 16, 16), Image(dir, "MR", study, uid, uid + ".2", 2, 16, 16) };
            IResponse product = StartWithSeries(false, series(study + ".1"));
            Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Review), "no review page");
            Ui.Call(() => product.getDataContext().loadData(series(study + ".2")));
            Assert.True(Ui.Until(() => product.getMirrorContext().getSource().content().size() == 4), "the second series was not loaded");
            Assert.Equal(2, Ui.Call(() => product.getMirrorContext().seriesList().size()));
        }

        /// <summary>
        /// A series' phases: an image without position (a phase of its own, as a multiframe image's) and two images at
        /// 5 and 10 mm; the two positioned images make one phase, apart from the unpositioned one.
        /// </summary>
        [Fact]
        public void PositionedImagesMakeAPhaseApartFromTheUnpositionedOnes()
        {
            DataNode series = (DataNode)ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Series);
            DataNode unpositioned = (DataNode)ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Image);
            unpositioned.setParent(series);
            foreach (double z in new[] { 5.0, 10 })
            {
                DataNode image = (DataNode)ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Image);
                image.set(lornevia.data.dicom.Dicom.imagePositionPatient, new double[] { 0, 0, z });
                image.set(lornevia.data.dicom.Dicom.imageOrientationPatient, new double[] { 1, 0, 0, 0, 1, 0 });
                image.setParent(series);
            }
            lornevia.application.mirror.data.utilities.PhaseSplitter phases = new lornevia.application.mirror.data.utilities.PhaseSplitter(series);
            Assert.Equal(2, phases.getPhaseCount());
            Assert.Equal(new[] { 1, 2 }, new[] { phases.getPhaseImages(0).size(), phases.getPhaseImages(1).size() });
            Assert.True(phases.getPhaseImages(0).contains(unpositioned));
        }

        private static string[] Choices(IResponse product, string property)
        {
            return (string[])Result.resolve(Ui.Call(() => product.getPropertyChoices(property)));
        }

        internal static string TempDir()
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
        internal static string Image(string dir, string modality, string study, string series, string sop, int number, int columns, int rows, string spacing = "1\\1", int value = -1, int location = 0, string orientation = "1\\0\\0\\0\\1\\0")
        {
            byte[] pixels = new byte[columns * rows * 2];
            for (int i = 0; i < columns * rows; i++)
            {
                int pixel = value < 0 ? i * 7 : value;
                pixels[2 * i] = (byte)pixel;
                pixels[2 * i + 1] = (byte)(pixel >> 8 & 0x0F);
            }
            if (location == 0)
                location = number * 5;
            string raw = Path.Combine(dir, sop + ".raw");
            File.WriteAllBytes(raw, pixels);
            string sopClass = modality == "PT" ? "=PositronEmissionTomographyImageStorage" : modality == "CT" ? "=CTImageStorage" : "=MRImageStorage";
            string dump = Path.Combine(dir, sop + ".dump");
            File.WriteAllText(dump, "(0002,0001) OB 00\\01\n(0002,0002) UI " + sopClass + "\n(0002,0003) UI [" + sop + "]\n(0002,0010) UI =LittleEndianExplicit\n"
                + "(0008,0016) UI " + sopClass + "\n(0008,0018) UI [" + sop + "]\n(0008,0020) DA [20240102]\n(0008,0060) CS [" + modality + "]\n"
                + "(0008,103e) LO [" + modality + " series]\n(0010,0010) PN [Doe^Jane]\n(0010,0020) LO [PID9]\n(0020,000d) UI [" + study + "]\n"
                + "(0020,000e) UI [" + series + "]\n(0020,0011) IS [1]\n(0020,0013) IS [" + number + "]\n(0020,0032) DS [0\\0\\" + location + "]\n"
                + "(0020,0037) DS [" + orientation + "]\n(0020,1041) DS [" + location + "]\n(0028,0002) US 1\n(0028,0004) CS [MONOCHROME2]\n"
                + "(0028,0010) US " + rows + "\n(0028,0011) US " + columns + "\n(0028,0030) DS [" + spacing + "]\n(0018,0050) DS [5]\n(0028,0100) US 16\n(0028,0101) US 12\n"
                + "(0028,0102) US 11\n(0028,0103) US 0\n(7fe0,0010) OW =" + raw + "\n");
            string file = Path.Combine(dir, sop + ".dcm");
            Assert.Equal(0, Run("dump2dcm", dump + " " + file));
            return file;
        }
}
}
