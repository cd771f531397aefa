using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Net.Sockets;
using lornevia.application.plugin;
using lornevia.application.ui.dicomnodeeditor;
using lornevia.application.ui.studylistbrowser;
using lornevia.application.ui.studylistbrowser.filters;
using lornevia.application.ui.tagbrowser;
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.database;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The application UI components (part 026) as the program opens them, on a WinForms thread of
    /// their own under Xvfb, over the program's infospace and locale resource manager (its settings bind both).
    /// </summary>
    public class AppUiTests : IDisposable
    {
        private readonly DcServer dcs = new DcServer();

        public void Dispose()
        {
            dcs.Dispose();
        }

        /// <summary>Runs open on the UI thread, whose message loop (a modal dialog's or its own) calls act with the first
        /// open form of type T until act returns true; that form is then closed.</summary>
        private static void OnForm<T>(Action open, Func<T, bool> act) where T : Form
        {
            Exception error = null;
            ManualResetEvent closed = new ManualResetEvent(false);
            Ui.Post(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                    if (form == null)
                        return;
                    try
                    {
                        if (!act(form))
                            return;
                    }
                    catch (Exception x)
                    {
                        error = x;
                    }
                    timer.Stop();
                    form.Close();
                    closed.Set();
                };
                timer.Start();
                try
                {
                    open();
                }
                catch (Exception x)
                {
                    error = error ?? x;
                    closed.Set();
                }
            });
            Assert.True(closed.WaitOne(120000), "the form did not close");
            if (error != null)
                throw new Exception("on the UI thread", error);
        }

        private static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); ; type = type.BaseType)
            {
                System.Reflection.FieldInfo field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
        }

        /// <summary>A new DbS database (the dbserver stand-in on a free port, a new root) holding the given
        /// patient/study/series/image levels, as the program's settings name it (DbPort, DbRoot).</summary>
        internal static void Database(params string[][] images)
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "slb-" + Guid.NewGuid(), "dbase")).FullName;
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            lornevia.util.Platform.setSystemProperty("lornevia/application/services/iap/DbPort", "" + port);
            lornevia.util.Platform.setSystemProperty("lornevia/application/services/iap/DbRoot", root);
            DatabaseConnection connection = new DatabaseConnection("localhost:" + port, PostmasterImpl.newInstance(null), root, (java.io.Reader)null);
            foreach (string[] image in images)
            {
                int p = DbsTests.Store(connection, "Patient", DbsTests.Value(0x00100020, image[0]), DbsTests.Value(0x00100010, image[1]));
                int s = DbsTests.Store(connection, "Study", DbsTests.Value(0x0020000D, image[2]), DbsTests.Value(0x00210020, p), DbsTests.Value(0x00100020, image[0]), DbsTests.Value(0x00100010, image[1]),
                    DbsTests.Value(0x00081030, image[3]), DbsTests.Value(0x00080020, image[4]));
                int r = DbsTests.Store(connection, "Series", DbsTests.Value(0x0020000E, image[2] + ".1"), DbsTests.Value(0x00310020, s), DbsTests.Value(0x0020000D, image[2]), DbsTests.Value(0x00080060, image[5]));
                DbsTests.Store(connection, "Image", DbsTests.Value(0x00080018, image[2] + ".1.1"), DbsTests.Value(0x0020000E, image[2] + ".1"), DbsTests.Value(0x00290002, r));
            }
            Transaction flush = connection.beginTransaction(Transaction.Type.UPDATE);
            flush.commit();
            connection.wait(flush, 20000, false);
            connection.dispose();
        }

        /// <summary>Calls an event handler of a control as its event does.</summary>
        private static void Raise(object owner, string handler, EventArgs e)
        {
            owner.GetType().GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(owner, new object[] { null, e });
        }

        private static string[] Column(ListView rows, string header)
        {
            int column = rows.Columns.Cast<ColumnHeader>().First(c => c.Text == header).Index;
            return rows.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
        }

        [Fact]
        public void StudyListBrowserListsFiltersSortsAndGroupsTheDatabasesStudies()
        {
            // A product registers with the server manager as it starts, which then answers the toolkit's connections.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(lornevia.application.services.iap.IAPMgr).TypeHandle);
            // The study list's configuration (its columns, filters and filter fields), a copy of the one the program
            // ships, into which it saves its filters.
            string config = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "slb-config-" + Guid.NewGuid())).FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(MonoProcess.Out, "data", "config")))
                File.Copy(file, Path.Combine(config, Path.GetFileName(file)));
            lornevia.util.Platform.setSystemProperty("lornevia/application/ui/studylistbrowser/data/config", config);
            Database(new[] { "PAT1", "Doe^Jane", "1.2.1", "Head", "20240105", "CT" }, new[] { "PAT2", "Roe^Rick", "1.2.2", "Chest", "20240210", "MR" },
                new[] { "PAT1", "Doe^Jane", "1.2.3", "Knee", "20240301", "MR" });
            // The browser on a page of the product's main window, as the products place it.
            Form form = StartedProduct.MainWindow;
            Control page;
            CStudyListForm list;
            ListView rows = StudyListRows(form, out page, out list);
            Assert.Equal(new[] { "Head", "Knee", "Chest" }, Ui.Call(() => Column(rows, "Study Description")));

            // Sorting by a column's header, one way, then the other on a second click.
            ColumnClickEventArgs description = Ui.Call(() => new ColumnClickEventArgs(rows.Columns.Cast<ColumnHeader>().First(c => c.Text == "Study Description").Index));
            Ui.Call(() => Raise(rows, "NetListView_ColumnClick", description));
            string[] sorted = Ui.Call(() => Column(rows, "Study Description"));
            Assert.Contains(sorted, new[] { new[] { "Chest", "Head", "Knee" }, new[] { "Knee", "Head", "Chest" } });
            Ui.Call(() => Raise(rows, "NetListView_ColumnClick", description));
            Assert.Equal(Enumerable.Reverse(sorted).ToArray(), Ui.Call(() => Column(rows, "Study Description")));

            // The quick search by patient id filters the list, and an empty search shows every study again.
            QuickSearchCtrl search = Field<QuickSearchCtrl>(list, "m_QuickSearchCtrl");
            Ui.Call(() => { Field<TextBox>(search, "m_PatientIDEdit").Text = "PAT1"; Raise(search, "Search_Click", EventArgs.Empty); });
            Assert.Equal(new[] { "Doe,Jane", "Doe,Jane" }, Ui.Call(() => Column(rows, "Patient Name")));
            Ui.Call(() => { Field<TextBox>(search, "m_PatientIDEdit").Text = ""; Raise(search, "Search_Click", EventArgs.Empty); });
            Assert.Equal(3, Ui.Call(() => rows.Items.Count));

            // The studies of a patient are selected together.
            Ui.Call(() =>
            {
                ListViewItem knee = rows.Items.Cast<ListViewItem>().First(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(t => t.Text == "Knee"));
                knee.Selected = true;
                list.OnClick_ListViewItem_SelectSamePatient(knee, "SelectSamePatient");
            });
            Assert.Equal(new[] { "Doe,Jane", "Doe,Jane" }, Ui.Call(() => rows.SelectedItems.Cast<ListViewItem>().Select(i => i.SubItems[rows.Columns.Cast<ColumnHeader>().First(c => c.Text == "Patient Name").Index].Text).ToArray()));
            // Manage filters > New...: the new filter (with its priors) opens in the filter editor, whose summary reads
            // its fields in words; with one modality chosen, Save keeps the filter, which the manager then lists with
            // its summary.
            ManageFiltersForm manage = null;
            FilterEditorForm editor = null;
            string[] summary = null;
            Func<Control, string[]> words = owner => Field<RichTextBox>(Field<FilterDescriptionControl>(owner, "m_FilterDescription"), "m_Description").Text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Script(() => Raise(list, "ManageFiltersMenuItem_Click", EventArgs.Empty),
                () =>
                {
                    if ((manage = Open<ManageFiltersForm>()) == null)
                        return false;
                    Click(manage, "m_NewBtn_Click");
                    return true;
                },
                () =>
                {
                    if ((editor = Open<FilterEditorForm>()) == null)
                        return false;
                    ModalityPane modality = Field<ModalityPane>(editor, "m_ModalityPane");
                    modality.m_JustThese.Checked = true;
                    // A click on CT in the pane's list: its mouse messages, WM_LBUTTONDOWN (0x201) and WM_LBUTTONUP (0x202).
                    System.Drawing.Rectangle ct = modality.m_List.GetItemRectangle(modality.m_List.Items.IndexOf("CT"));
                    foreach (int message in new[] { 0x201, 0x202 })
                        typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .Invoke(modality.m_List, new object[] { Message.Create(modality.m_List.Handle, message, (IntPtr)(message == 0x201 ? 1 : 0), (IntPtr)(((ct.Y + ct.Height / 2) << 16) | (ct.X + 30))) });
                    summary = words(editor);
                    Click(editor, "m_SaveBtn_Click");
                    return true;
                },
                () => Open<FilterEditorForm>() == null && Field<ListView>(manage, "m_FiltersListView").SelectedItems.Cast<ListViewItem>().Any(i => i.Text == "Filter 1"));
            Assert.Equal(new[] { "Modality is CT", "With priors" }, summary);
            Assert.Equal(summary, Ui.Call(() => words(manage)));
            Ui.Call(() => Raise(manage, "m_OK_Click", EventArgs.Empty));
            System.Xml.XmlDocument saved = new System.Xml.XmlDocument();
            saved.Load(Path.Combine(config, "Filter.xml"));
            Assert.Equal("CT", saved.SelectSingleNode("/Filters/Filter[@Name='Filter 1']/T00080060").InnerText);
            // Chosen from the filter list button's menu, the saved filter lists the CT study alone: its priors ask for
            // other studies of the patient, no condition on the study.
            Ui.Call(() => Field<ContextMenu>(list, "m_FilterContextMenu").MenuItems.Cast<MenuItem>().First(i => i.Text == "Filter 1").PerformClick());
            Assert.Equal(new[] { "Head" }, Ui.Call(() => Column(rows, "Study Description")));
            // Leaving the page (hidden, as the products leave a page) takes the study list's menu off the main window.
            Ui.Call(() => page.Visible = false);
            Assert.True(Ui.Until(() => form.Menu == null || !form.Menu.MenuItems.Cast<MenuItem>().Any()), "the study list's menu stayed");
            Ui.Call(() => page.Dispose());
        }

        /// <summary>
        /// Runs open on the UI thread; each step runs on a timer tick of the UI thread's message loop (a modal
        /// dialog's too) until it returns true, and then the next step. Steps post their clicks, since a click may open
        /// a modal dialog.
        /// </summary>
        private static void Script(Action open, params Func<bool>[] steps)
        {
            Exception error = null;
            clickError = null;
            int next = 0;
            ManualResetEvent done = new ManualResetEvent(false);
            Ui.Post(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    try
                    {
                        if (clickError != null)
                            throw new Exception("a click failed", clickError);
                        if (next < steps.Length && steps[next]())
                            next++;
                    }
                    catch (Exception x)
                    {
                        error = x;
                        next = steps.Length;
                    }
                    if (next == steps.Length)
                    {
                        timer.Stop();
                        done.Set();
                    }
                };
                timer.Start();
                open();
            });
            Assert.True(done.WaitOne(120000), "stopped at step " + next + "; open: " + Ui.Call(() => string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " '" + f.Text + "'"))));
            if (error != null)
                throw new Exception("at step " + next, error);
        }

        private static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().FirstOrDefault();
        }

        /// <summary>The first failure of a posted click, which the running script reports.</summary>
        private static Exception clickError;

        private static void Click(Control owner, string handler)
        {
            owner.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    Raise(owner, handler, EventArgs.Empty);
                }
                catch (Exception x)
                {
                    clickError = clickError ?? x;
                }
            }));
        }

        private static void Type(Control owner, string box, string text)
        {
            TextBox field = Field<TextBox>(owner, box);
            field.Text = text;
            field.Modified = true;
        }

        [Fact]
        public void DicomNodeEditorAddsEditsEchoesAndSavesANode()
        {
            string config = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "nodes-" + Guid.NewGuid())).FullName;
            File.Copy(Path.Combine(MonoProcess.Out, "data", "config", "DCconfig"), Path.Combine(config, "DCconfig"));
            lornevia.util.Platform.setSystemProperty("lornevia/application/services/iap/DcConfigPath", config);
            // The site's DICOM services file, a copy of the one that the program ships, into which the editor saves its nodes.
            string services = Path.Combine(config, "dcmservices.xml");
            using (Stream shipped = typeof(DicomNodeEditorCore).Assembly.GetManifestResourceStream("lornevia.application.ui.dicomnodeeditor.resources.lornevia.application.dcmservices.xml"), copy = File.Create(services))
                shipped.CopyTo(copy);
            lornevia.util.Platform.setSystemProperty("lornevia/application/ui/dicomnodeeditor/DcmServicesFile", services);
            // The echo starts just behind DicomContext's licence check, on the DICOM services that the program ships.
            Dcmtk.Prime();
            int port = Dcmtk.FreePort();
            Peer scp = Dcmtk.Start("storescp", "--aetitle ECHOSCP " + port, port);
            try
            {
                DicomNodesFormCLR nodes = null;
                Control editor = null;
                ListView list = null;
                string message = null;
                Script(() => new DicomNodesFormCLR(false).ShowDialog(),
                    () => (nodes = Open<DicomNodesFormCLR>()) != null,
                    () =>
                    {
                        editor = Field<Control>(nodes, "dicomNodeEditorCLR");
                        list = Field<ListView>(editor, "listView1");
                        Assert.Contains("LORNEVIA", list.Items.Cast<ListViewItem>().Select(i => i.Text));
                        Click(editor, "buttonAdd_Click");
                        return true;
                    },
                    () =>
                    {
                        NewDicomNode node = Open<NewDicomNode>();
                        if (node == null)
                            return false;
                        Type(node, "textBoxTitle", "ECHOSCP");
                        Type(node, "textBoxHost", "127.0.0.1");
                        Type(node, "textBoxPort", "" + port);
                        Click(node, "buttonOK_Click");
                        return true;
                    },
                    () =>
                    {
                        ListViewItem added = list.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == "ECHOSCP");
                        if (added == null)
                            return false;
                        added.Selected = true;
                        Click(editor, "buttonModify_Click");
                        return true;
                    },
                    () =>
                    {
                        NewDicomNode node = Open<NewDicomNode>();
                        if (node == null)
                            return false;
                        Assert.Equal("" + port, Field<TextBox>(node, "textBoxPort").Text);
                        Type(node, "textBoxDesc", "Echo peer");
                        Click(node, "buttonOK_Click");
                        return true;
                    },
                    () =>
                    {
                        ListViewItem edited = list.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == "ECHOSCP" && i.SubItems[2].Text == "Echo peer");
                        if (edited == null)
                            return false;
                        edited.Selected = true;
                        Click(editor, "buttonVerify_Click");
                        return true;
                    },
                    () =>
                    {
                        // The verification's message box.
                        Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Verify");
                        if (box == null)
                            return false;
                        message = string.Join("|", box.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                            .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)));
                        box.Close();
                        return true;
                    },
                    () =>
                    {
                        Click(nodes, "buttonOK_Click");
                        return true;
                    },
                    () =>
                    {
                        // Save the changes: the editor restarts the DcS and rewrites the node files.
                        Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains("MessageBox") && f.Text == "DICOM nodes");
                        if (box == null)
                            return false;
                        box.DialogResult = DialogResult.Yes;
                        return true;
                    });
                Assert.Contains("Dicom node ECHOSCP -- Connection verified", message);
                Assert.True(Ui.Until(() => File.ReadAllText(services).Contains("<application name=\"ECHOSCP\" presAddress=\"127.0.0.1:" + port + "\"")), "the node was not saved into the services file");
                // The saved node reads back as a valid node (as the editor reads it when it opens again).
                Assert.True(DicomNodeUtility.getDicomNode(Path.Combine(config, "DCconfig"), "ECHOSCP").isValidNode(), "the saved node does not read back");
                Assert.True(Ui.Until(() => { try { new TcpClient("127.0.0.1", dcs.Port).Close(); return true; } catch (SocketException) { return false; } }), "the DcS did not restart");
            }
            finally
            {
                scp.Dispose();
            }
        }

        /// <summary>A double click on the node list with no row selected opens nothing and fails nothing.</summary>
        [Fact]
        public void DicomNodeEditorIgnoresADoubleClickWithNoRowSelected()
        {
            DicomNodesFormCLR nodes = null;
            Script(() => new DicomNodesFormCLR(false).ShowDialog(),
                () => (nodes = Open<DicomNodesFormCLR>()) != null,
                () =>
                {
                    Control editor = Field<Control>(nodes, "dicomNodeEditorCLR");
                    Assert.Empty(Field<ListView>(editor, "listView1").SelectedItems);
                    Click(editor, "listView1_DoubleClick");
                    Click(nodes, "buttonCancel_Click");
                    return true;
                },
                () => Open<DicomNodesFormCLR>() == null);
            Assert.Null(Ui.Call(() => Open<NewDicomNode>()));
        }

        /// <summary>
        /// The login, the main menu and the status bar with its progress panel on a page of the product's main window, as
        /// the products place them (ProductUtil.createControl), each on its model; the login asks the product's
        /// authentication service of the local setup, over the user roles that a product binds (#UserRoleManager).
        /// </summary>
        [Fact]
        public void LoginMainMenuStatusAndProgressBarsOpenAndAct()
        {
            string roles = Path.Combine(Path.GetTempPath(), "roles-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(roles, "<userrolemanager:UserRoleManager xmlns:userrolemanager='urn:UserRoleManager_InfosetStrings' xmlns:config='urn:lornevia.data.Config/config.xml'>"
                + "<userrolemanager:role><userrolemanager:Role><config:name>Reader</config:name><userrolemanager:user>alice</userrolemanager:user>"
                + "<userrolemanager:password>secret</userrolemanager:password></userrolemanager:Role></userrolemanager:role></userrolemanager:UserRoleManager>");
            lornevia.util.Platform.setSystemProperty("lornevia/application/mirror/data/utilities/UserRoleManager.graft", "file://" + roles);
            Form form = StartedProduct.MainWindow;
            PlugInProduct product = StartedProduct.Product;
            Control page = Ui.Call(() => (Control)((lornevia.application.ui.utilities.PageMaker)ContextBroker.bindToObject("@Application.PageMaker")).createSubPage("main", form));
            Ui.Call(() =>
            {
                lornevia.application.mirror.data.utilities.UserRoleManager manager = new lornevia.application.mirror.data.utilities.UserRoleManager();
                manager.setModel(lornevia.application.mirror.data.utilities.UserRoleManager.Model.template());
                ContextBroker.supersede("#UserRoleManager", manager);
            });

            // A user of the site's roles logs in.
            Control login = Ui.Call(() => (Control)ProductUtil.createControl(page, typeof(lornevia.application.ui.login.LoginCLR).FullName));
            DataSet credentials = lornevia.application.ui.login.Login.Model.template();
            Ui.Call(() =>
            {
                ((Portal)login).port(lornevia.application.ui.login.Login.HOST).connect(product);
                ((Actor)login).setModel(credentials);
                Field<TextBox>(login, "txtUserID").Text = "alice";
                Field<TextBox>(login, "txtPassword").Text = "secret";
            });
            Ui.Post(() => Field<Button>(login, "btnLogin").PerformClick());
            Assert.True(Ui.Until(() => credentials.getStringAt(lornevia.application.ui.login.Login.Model.action, 0, "") == "login", 20000), "not logged in");
            Assert.Equal("alice", credentials.getStringAt(lornevia.application.ui.login.Login.Model.userID, 0, ""));

            // The main menu's items become the window's menu; choosing one names it in the model.
            Control menu = Ui.Call(() => (Control)ProductUtil.createControl(page, typeof(lornevia.application.ui.mainmenu.MainMenuCLR).FullName));
            DataSet items = Ui.Call(() =>
            {
                DataSet model = ContextBroker.infospace().createDataSet("mainmenu:MainMenu");
                DataSet file = ContextBroker.infospace().createDataSet("mainmenu:Item");
                file.setAt(lornevia.data.Config.name, 0, "File");
                file.setAt(lornevia.application.ui.mainmenu.MainMenu.Model.Item.text, 0, "File");
                DataSet exit = ContextBroker.infospace().createDataSet("mainmenu:Item");
                exit.setAt(lornevia.data.Config.name, 0, "Exit");
                exit.setAt(lornevia.application.ui.mainmenu.MainMenu.Model.Item.text, 0, "Exit");
                file.add(lornevia.application.ui.mainmenu.MainMenu.Model.item, exit);
                model.add(lornevia.application.ui.mainmenu.MainMenu.Model.item, file);
                ((Actor)menu).setModel(model);
                return model;
            });
            Assert.True(Ui.Until(() => form.Menu != null && form.Menu.MenuItems.Count == 1 && form.Menu.MenuItems[0].MenuItems.Count == 1), "no menu");
            Assert.Equal("Exit", Ui.Call(() => form.Menu.MenuItems[0].MenuItems[0].Text));
            Ui.Call(() => form.Menu.MenuItems[0].MenuItems[0].PerformClick());
            Assert.True(Ui.Until(() => items.getStringAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, "") != ""), "nothing chosen");
            Assert.Contains("Exit", items.getStringAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, ""));

            // The status bar's progress panel shows the progress of an entry of its model.
            Control status = Ui.Call(() => (Control)ProductUtil.createControl(page, typeof(lornevia.application.ui.statusbar.StatusBarCLR).FullName));
            Ui.Call(() => ((Actor)status).setModel(lornevia.application.ui.statusbar.StatusBar.Model.template()));
            Assert.True(Ui.Until(() => ((Portal)status).port("#PanelPort").pin("#Progress").wire() != null), "no progress panel");
            Control progress = Ui.Call(() => (Control)((Portal)status).port("#PanelPort").pin("#Progress").wire());
            Ui.Call(() =>
            {
                DataSet bar = lornevia.application.ui.progressbar.ProgressBar.Model.template();
                ((Actor)progress).setModel(bar);
                DataSet loading = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
                loading.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.name, 0, "DataLoading");
                loading.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.count, 0, 3);
                loading.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.total, 0, 10);
                loading.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.message, 0, "Loading: {c} of {t}, {p}%");
                bar.add(lornevia.application.ui.progressbar.ProgressBar.Model.progress, loading);
            });
            lornevia.application.ui.progressbar.ProgressBar core = Field<lornevia.application.ui.progressbar.ProgressBar>(progress, "core");
            Assert.True(Ui.Until(() => core.getMessage() == "Loading: 3 of 10, 30%"), "progress: " + Ui.Call(() => core.getMessage()));
            Ui.Call(() => page.Dispose());
        }

        [Fact]
        public void TagBrowserShowsTheTagsOfItsTree()
        {
            OnForm<TagBrowserDialogCLR>(() => TagBrowserDialogCLR.main(new string[0]), dialog =>
            {
                ListView list = Field<ListView>(Field<TagBrowserCLR>(dialog, "tagBrowser"), "lvTags");
                string[] rows = list.Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + "|" + i.SubItems[1].Text + "|" + i.SubItems[2].Text).ToArray();
                Assert.Contains(rows, r => r.EndsWith("|0010,0010|blah"));
                Assert.Contains(rows, r => r.EndsWith("|0008,0020|XXXXXX"));
                Assert.Contains(rows, r => r.EndsWith("|0028,0010|128"));
                return true;
            });
        }

        [Fact]
        public void ColourBarImageStreamReadsOnToItsEnd()
        {
            // The colour bar's 2 by 2 image (4 bytes) read 3 bytes at a time: 3, then 1, then 0 at the end.
            lornevia.data.BulkStream stream = new lornevia.application.ui.colourbar.ColourBarCell.ColourBarCellImageStreaming().getStream();
            IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(64);
            try
            {
                int total = 0, n, reads = 0;
                while ((n = stream.read(buffer.ToInt64() + total, 3)) > 0 && ++reads < 10)
                    total += n;
                Assert.Equal(4, total);
                byte[] bytes = new byte[4];
                System.Runtime.InteropServices.Marshal.Copy(buffer, bytes, 0, 4);
                Assert.Equal(new byte[] { 255, 255, 0, 0 }, bytes);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>Choosing a radio item of the main menu checks it in the configured menu and clears its sibling.</summary>
        [Fact]
        public void MainMenuRadioChoiceClearsItsSibling()
        {
            Control menu = Ui.Call(() => new lornevia.application.ui.mainmenu.MainMenuCLR());
            DataSet[] radios = Ui.Call(() =>
            {
                DataSet model = ContextBroker.infospace().createDataSet("mainmenu:MainMenu");
                DataSet view = ContextBroker.infospace().createDataSet("mainmenu:Item");
                view.setAt(lornevia.data.Config.name, 0, "View");
                DataSet[] items = new DataSet[2];
                for (int i = 0; i < 2; i++)
                {
                    items[i] = ContextBroker.infospace().createDataSet("mainmenu:Item");
                    items[i].setAt(lornevia.data.Config.name, 0, "Layout" + i);
                    items[i].setAt(lornevia.application.ui.mainmenu.MainMenu.Model.Item.style, 0, "radio");
                    items[i].setAt(lornevia.application.ui.mainmenu.MainMenu.Model.Item.@checked, 0, 1 - i);
                    view.add(lornevia.application.ui.mainmenu.MainMenu.Model.item, items[i]);
                }
                model.add(lornevia.application.ui.mainmenu.MainMenu.Model.item, view);
                ((Actor)menu).setModel(model);
                return items;
            });
            lornevia.application.ui.mainmenu.MainMenuCore core = Field<lornevia.application.ui.mainmenu.MainMenuCore>(menu, "core");
            // As a click on the menu item does: the merged item is selected.
            Ui.Call(() => core.itemSelected(core.getNormalizedModel().getDataSetAt(lornevia.application.ui.mainmenu.MainMenu.Model.item, 0).getDataSetAt(lornevia.application.ui.mainmenu.MainMenu.Model.item, 1)));
            Assert.Equal(new[] { 0, 1 }, Ui.Call(() => radios.Select(r => r.getIntAt(lornevia.application.ui.mainmenu.MainMenu.Model.Item.@checked, 0, -1)).ToArray()));
            Ui.Call(() => menu.Dispose());
        }

        /// <summary>
        /// The volume protocol's segmentation controls on a page of the product's main window: the busy dialog's Cancel
        /// enables the window again when the control sits in a panel, and Escape in the advanced segmentation dialog
        /// presses that dialog's own Cancel.
        /// </summary>
        [Fact]
        public void SegmentationDialogsCancelTheirOwnSession()
        {
            Form form = StartedProduct.MainWindow;
            Control page = Ui.Call(() => (Control)((lornevia.application.ui.utilities.PageMaker)ContextBroker.bindToObject("@Application.PageMaker")).createSubPage("segmentation", form));
            Func<Form> dialog = () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Controls.OfType<lornevia.application.ui.volumeprotocol.SegmentationControl>().Any());
            try
            {
                lornevia.application.ui.volumeprotocol.FuzzySegmentationControl fuzzy = Ui.Call(() =>
                {
                    Panel panel = new Panel();
                    page.Controls.Add(panel);
                    lornevia.application.ui.volumeprotocol.FuzzySegmentationControl control = new lornevia.application.ui.volumeprotocol.FuzzySegmentationControl();
                    panel.Controls.Add(control);
                    control.setBusy(true);
                    return control;
                });
                Assert.False(Ui.Call(() => form.Enabled));
                Ui.Call(() => Raise(fuzzy, "cancelBusy", EventArgs.Empty));
                Assert.True(Ui.Call(() => form.Enabled), "the window stays disabled");

                lornevia.application.ui.volumeprotocol.AdvancedSegmentationControl advanced = Ui.Call(() =>
                {
                    lornevia.application.ui.volumeprotocol.AdvancedSegmentationControl control = new lornevia.application.ui.volumeprotocol.AdvancedSegmentationControl();
                    page.Controls.Add(control);
                    return control;
                });
                Ui.Post(() => Raise(advanced, "advancedSelected", EventArgs.Empty));
                Assert.True(Ui.Until(() => dialog() != null, 20000), "no dialog");
                Assert.Same(Ui.Call(() => dialog().Controls.OfType<lornevia.application.ui.volumeprotocol.SegmentationControl>().Single().cancelButton), Ui.Call(() => dialog().CancelButton));
            }
            finally
            {
                Ui.Call(() =>
                {
                    dialog()?.Close();
                    form.Enabled = true;
                    page.Dispose();
                });
            }
        }

        /// <summary>The spy's core (which the spy control wraps) on a spy model, over the product's data context: the
        /// current data set names the model it shows, and a change of showBrowser tells its listeners to reconfigure.</summary>
        [Fact]
        public void SpyShowsTheModelItsCurrentDataSetNames()
        {
            Assert.NotNull(StartedProduct.MainWindow);
            lornevia.application.data.DataContext context = (lornevia.application.data.DataContext)ContextBroker.bindToObject("@Application.DataBackbone");
            SpyChanges changes = new SpyChanges();
            DataSet shown = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
            lornevia.application.ui.spy.SpyCore spy = Ui.Call(() =>
            {
                lornevia.application.ui.spy.SpyCore core = new lornevia.application.ui.spy.SpyCore(null);
                core.addListener(changes);
                core.setModel(ContextBroker.infospace().createDataSet("spy:Spy"));
                context.addModel("SpyTest", shown);
                core.getModel().setAt(lornevia.application.ui.spy.Spy.Model.current, 0, "SpyTest");
                return core;
            });
            Assert.Same(shown, Ui.Call(() => spy.getEntity()));
            int before = changes.Count;
            Ui.Call(() => spy.getModel().setAt(lornevia.application.ui.spy.Spy.Model.showBrowser, 0, "false"));
            Assert.True(Ui.Until(() => changes.Count > before, 10000), "no change told");
            Ui.Call(() => context.removeModel("SpyTest"));
        }

        /// <summary>The spy's core lists the data context's control model and DICOM cluster as its primary data sets, once
        /// however often its model connects, and shows the one its current data set names.</summary>
        [Fact]
        public void SpyListsItsBuiltInModelsOnceAndShowsThem()
        {
            Assert.NotNull(StartedProduct.MainWindow);
            lornevia.application.data.DataContext context = (lornevia.application.data.DataContext)ContextBroker.bindToObject("@Application.DataBackbone");
            Ui.Call(() =>
            {
                lornevia.application.ui.spy.SpyCore spy = new lornevia.application.ui.spy.SpyCore(null);
                DataSet model = ContextBroker.infospace().createDataSet("spy:Spy");
                spy.setModel(model);
                spy.setModel(null);
                spy.setModel(model);
                SequenceAttribute sets = (SequenceAttribute)model.get(lornevia.application.ui.spy.Spy.Model.dataset);
                Assert.Equal(new[] { "ControlModel", "DicomModel" }, Enumerable.Range(0, sets.size()).Select(i => sets.get(i))
                    .Where(d => d.getStringAt(lornevia.application.ui.spy.Spy.Model.DataSet.primary, 0, "") == "true").Select(d => d.getStringAt(lornevia.application.ui.spy.Spy.Model.DataSet.name, 0, "")).ToArray());
                model.setAt(lornevia.application.ui.spy.Spy.Model.current, 0, "ControlModel");
                Assert.Same(context.getModel(), spy.getEntity());
                model.setAt(lornevia.application.ui.spy.Spy.Model.current, 0, "DicomModel");
                Assert.Same(context.getCluster().getRoot(), spy.getEntity());
            });
        }

        private sealed class SpyChanges : lornevia.application.ui.spy.events.SpyListener
        {
            public int Count;

            public void occurred(lornevia.application.ui.spy.events.SpyEvent e)
            {
                Count++;
            }
        }

        /// <summary>The fuzzy segmentation control's Cancel tells the controller's listeners which segmentation it cancelled.</summary>
        [Fact]
        public void SegmentationCancelTellsTheCancelledSegmentation()
        {
            SegmentationCancels cancels = new SegmentationCancels();
            lornevia.application.ui.volumeprotocol.FuzzySegmentationControl control = Ui.Call(() => new lornevia.application.ui.volumeprotocol.FuzzySegmentationControl());
            try
            {
                DataSet started = Ui.Call(() =>
                {
                    DataSet model = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
                    DataSet defaults = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
                    defaults.setAt(lornevia.data.Config.name, 0, "#FuzzyDefault");
                    defaults.add(lornevia.data.Config.element, ContextBroker.infospace().createDataSet(lornevia.data.Config.Element));
                    model.add(lornevia.data.Config.element, defaults);
                    control.setModel(model);
                    control.getController().addListener(cancels);
                    control.getController().start(true);
                    return control.getController().getCurrentSegmentationRoot();
                });
                Ui.Call(() => control.cancelSelected(null, EventArgs.Empty));
                Assert.NotNull(started);
                Assert.Equal(new[] { started }, cancels.Cancelled);
            }
            finally
            {
                Ui.Call(() => control.Dispose());
            }
        }

        private sealed class SegmentationCancels : lornevia.application.ui.volumeprotocol.SegmentationController.Listener
        {
            public readonly System.Collections.Generic.List<DataSet> Cancelled = new System.Collections.Generic.List<DataSet>();

            public void startingAnew(lornevia.application.ui.volumeprotocol.SegmentationController sender) { }

            public void ready(lornevia.application.ui.volumeprotocol.SegmentationController sender, DataSet segmentation) { }

            public void finished(lornevia.application.ui.volumeprotocol.SegmentationController sender) { }

            public void cancelled(lornevia.application.ui.volumeprotocol.SegmentationController sender, DataSet segmentation)
            {
                Cancelled.Add(segmentation);
            }
        }

        [Fact]
        public void FiltersAreSavedOnAFirstRunUnderAQuotedNameAndTheLastDeletedLeavesOne()
        {
            // A first run: the study list's configuration without its Filter.xml.
            string config = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "slb-config-" + Guid.NewGuid())).FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(MonoProcess.Out, "data", "config")).Where(f => Path.GetFileName(f) != "Filter.xml"))
                File.Copy(file, Path.Combine(config, Path.GetFileName(file)));
            lornevia.util.Platform.setSystemProperty("lornevia/application/ui/studylistbrowser/data/config", config);
            FilterCollection filters = new FilterCollection();
            filters.LoadFilters();
            Filter quoted = filters.AddNewFilter("Say \"CT\"", null);
            filters.Serialize();
            // Saved again once it exists, the filter is found by its name.
            quoted.setDefault(true);
            filters.Serialize();
            Func<string[]> saved = () =>
            {
                System.Xml.XmlDocument file = new System.Xml.XmlDocument();
                file.Load(Path.Combine(config, "Filter.xml"));
                return file.SelectNodes("/Filters/Filter").Cast<System.Xml.XmlElement>().Select(f => f.GetAttribute("Name") + (f.HasAttribute("Default") ? " (*)" : "")).ToArray();
            };
            Assert.Equal(new[] { "All", "Say \"CT\" (*)" }, saved());
            foreach (Filter filter in filters.Cast<Filter>().ToArray())
                filters.DeleteFilter(filter);
            Assert.Equal(new[] { "All" }, filters.Cast<Filter>().Select(f => f.getName()).ToArray());
            Assert.Empty(saved());
        }

        /// <summary>The filter editor's Reset unchecks each modality checked since the filter was saved.</summary>
        [Fact]
        public void FilterResetUnchecksEveryModalityCheckedSinceTheSave()
        {
            string config = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "slb-config-" + Guid.NewGuid())).FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(MonoProcess.Out, "data", "config")))
                File.Copy(file, Path.Combine(config, Path.GetFileName(file)));
            lornevia.util.Platform.setSystemProperty("lornevia/application/ui/studylistbrowser/data/config", config);
            FilterCollection filters = new FilterCollection();
            filters.LoadFilters();
            Filter all = filters.GetFilter("All");
            Assert.Empty(Ui.Call(() =>
            {
                ModalityPane modality = new ModalityPane(new object(), all);
                for (int i = 0; i < 3; i++)
                    modality.m_List.SetItemChecked(i, true);
                all.Reset();
                modality.UpdateData();
                return modality.m_List.CheckedItems.Cast<object>().ToArray();
            }));
        }

        /// <summary>The long-term storage dialog answers each of its buttons apart: Retrieve, Wait and Cancel.</summary>
        [Fact]
        public void LongTermStorageDialogTellsItsButtonsApart()
        {
            Assert.Equal(new[] { DialogResult.OK, DialogResult.No, DialogResult.Cancel }, new[] { "m_StartDearchiving", "m_Wait", "m_Cancel" }.Select(button => Ui.Call(() =>
            {
                using (LongTermStorageForm form = new LongTermStorageForm())
                {
                    form.Show();
                    Field<Button>(form, button).PerformClick();
                    return form.DialogResult;
                }
            })).ToArray());
        }

        [Fact]
        public void StudyListComparerTiesRowsLackingTheColumnOrADate()
        {
            // Either order gives the same tie: rows without the sorted column, and rows whose dates are empty or unreadable.
            CListViewItemComparer byDate = new CListViewItemComparer(1, CListViewItemComparer.eComparerType.DateComparer, SortOrder.Ascending);
            ListViewItem[][] ties = { new[] { new ListViewItem("a"), new ListViewItem("b") }, new[] { new ListViewItem(new[] { "c", "" }), new ListViewItem(new[] { "d", "" }) },
                new[] { new ListViewItem(new[] { "e", "n/a" }), new ListViewItem(new[] { "f", "?" }) } };
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0 }, ties.SelectMany(t => new[] { byDate.Compare(t[0], t[1]), byDate.Compare(t[1], t[0]) }).ToArray());
        }

        [Fact]
        public void StudyListSelectsTheStudiesOfAPatientWhoseNameHoldsAQuote()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(lornevia.application.services.iap.IAPMgr).TypeHandle);
            Database(new[] { "PAT7", "O\"Neil^Pat", "1.2.7", "Head", "20240105", "CT" }, new[] { "PAT8", "Roe^Rick", "1.2.8", "Chest", "20240210", "MR" },
                new[] { "PAT7", "O\"Neil^Pat", "1.2.9", "Knee", "20240301", "MR" });
            Form form = StartedProduct.MainWindow;
            Control page;
            CStudyListForm list;
            ListView rows = StudyListRows(form, out page, out list);
            Ui.Call(() =>
            {
                ListViewItem knee = rows.Items.Cast<ListViewItem>().First(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(t => t.Text == "Knee"));
                knee.Selected = true;
                list.OnClick_ListViewItem_SelectSamePatient(knee, "SelectSamePatient");
            });
            Assert.Equal(new[] { "Head", "Knee" }, Ui.Call(() => rows.SelectedItems.Cast<ListViewItem>().Select(i => i.SubItems[rows.Columns.Cast<ColumnHeader>().First(c => c.Text == "Study Description").Index].Text).OrderBy(t => t).ToArray()));
            Ui.Call(() => page.Dispose());
        }

        /// <summary>The study list browser on a page of the main window, as the products place it, once it lists the three rows.</summary>
        private static ListView StudyListRows(Form form, out Control page, out CStudyListForm list)
        {
            Control subPage = Ui.Call(() => (Control)((lornevia.application.ui.utilities.PageMaker)ContextBroker.bindToObject("@Application.PageMaker")).createSubPage("load", form));
            StudyListBrowserCLR browser = Ui.Call(() => (StudyListBrowserCLR)ProductUtil.createControl(subPage, typeof(StudyListBrowserCLR).FullName));
            Ui.Call(() => browser.setModel(ContextBroker.infospace().createDataSet("studylistbrowser:StudyListBrowser")));
            list = Field<CStudyListForm>(browser, "browser");
            ListView rows = Field<ListView>(Field<CDataListView>(list, "m_DataListView"), "m_ListView");
            Assert.True(Ui.Until(() => rows.Items.Count == 3), "rows: " + Ui.Call(() => rows.Items.Count));
            page = subPage;
            return rows;
        }
    }
}

namespace Lornevia.Tests
{
    /// <summary>
    /// The program's UI thread in the tests: it runs a message loop, and the program's postmaster
    /// ("#Postmaster"), which dispatches on the thread that makes it, is made there.
    /// </summary>
    internal static class Ui
    {
        private static readonly Control invoker;

        static Ui()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Control control = null;
            ManualResetEvent stopped = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                lornevia.core.ContextBroker.supersede("#Postmaster", lornevia.toolkit.PostmasterImpl.newInstance(null));
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
                stopped.Set();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            ready.WaitOne();
            invoker = control;
            // The loop ends before the test domain unloads: the products' pages, still building in the background, would
            // otherwise go on working on the UI thread while the unload aborts threads and the shutdown hooks close
            // the program's connections.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) =>
            {
                // A job still running on it (a toolkit call waiting on its server) finishes first: up to half a minute.
                invoker.BeginInvoke((MethodInvoker)Application.ExitThread);
                stopped.WaitOne(30000);
            };
        }

        public static void Post(Action action)
        {
            invoker.BeginInvoke(action);
        }

        public static T Call<T>(Func<T> function)
        {
            T result = default(T);
            Exception error = null;
            invoker.Invoke((MethodInvoker)(() =>
            {
                try
                {
                    result = function();
                }
                catch (Exception x)
                {
                    error = x;
                }
            }));
            if (error != null)
                throw new Exception("on the UI thread", error);
            return result;
        }

        public static void Call(Action action)
        {
            Call<object>(() => { action(); return null; });
        }

        /// <summary>Waits (off the UI thread) until the condition, checked on the UI thread, holds.</summary>
        public static bool Until(Func<bool> condition, int timeoutMs = 60000)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (!Call(condition) && watch.ElapsedMilliseconds < timeoutMs)
                Thread.Sleep(50);
            return Call(condition);
        }
    }

    /// <summary>
    /// The DcS DICOM server that a study list on the DbS starts (IAPMgr.startDcS, its stand-in dcmtk's storescp), at a
    /// free port (DcPort) rather than the default; a test that makes one stops it when it ends.
    /// </summary>
    internal sealed class DcServer : lornevia.application.services.iap.IAPMgr.Listener, IDisposable
    {
        public readonly int Port = Dcmtk.FreePort();
        private volatile bool started;

        public DcServer()
        {
            lornevia.util.Platform.setSystemProperty("lornevia/application/services/iap/DcPort", "" + Port);
            lornevia.application.services.iap.IAPMgr.addListener(this);
        }

        public string serverStarting(lornevia.application.services.iap.IAPMgr.Server server, string options)
        {
            started |= server == lornevia.application.services.iap.IAPMgr.Server.DcS;
            return options;
        }

        public void Dispose()
        {
            lornevia.application.services.iap.IAPMgr.removeListener(this);
            if (!started)
                return;
            // Its start script (run on its own) ends once the DcS listens; the stop script stops the one it started.
            Func<bool> running = lornevia.application.services.iap.IAPMgr.isDcServerRunning;
            for (int i = 0; i < 200 && !running(); i++)
                Thread.Sleep(100);
            lornevia.application.services.iap.IAPMgr.stopDcS();
            for (int i = 0; i < 200 && running(); i++)
                Thread.Sleep(100);
            Assert.False(running(), "the DcS at " + Port + " did not stop");
        }
    }
}
