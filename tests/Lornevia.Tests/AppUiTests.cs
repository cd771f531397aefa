using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Net.Sockets;
using lornevia.application.plugin;
using lornevia.application.ui.studylistbrowser;
using lornevia.application.ui.tagbrowser;
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.database;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The application UI components (part 026, issue 9 jobs 1-3) as the program opens them, on a WinForms thread of
    /// their own under Xvfb, over the program's infospace and locale resource manager (its settings bind both).
    /// </summary>
    public class AppUiTests
    {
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
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "slb-" + Guid.NewGuid())).FullName;
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            lornevia.util.Platform.setSystemProperty("lornevia/application/services/iap/DbPort", "" + port);
            lornevia.util.Platform.setSystemProperty("lornevia/application/services/iap/DbRoot", root);
            DatabaseConnection connection = new DatabaseConnection("localhost:" + port, PostmasterImpl.newInstance(null), root, (java.io.Reader)null);
            foreach (string[] image in images)
            {
                int p = Store(connection, "Patient", Value(0x00100020, image[0]), Value(0x00100010, image[1]));
                int s = Store(connection, "Study", Value(0x0020000D, image[2]), Value(0x00210020, p), Value(0x00100020, image[0]), Value(0x00100010, image[1]),
                    Value(0x00081030, image[3]), Value(0x00080020, image[4]));
                int r = Store(connection, "Series", Value(0x0020000E, image[2] + ".1"), Value(0x00310020, s), Value(0x0020000D, image[2]), Value(0x00080060, image[5]));
                Store(connection, "Image", Value(0x00080018, image[2] + ".1.1"), Value(0x0020000E, image[2] + ".1"), Value(0x00290002, r));
            }
            Transaction flush = connection.beginTransaction(Transaction.Type.UPDATE);
            flush.commit();
            connection.wait(flush, 20000, false);
            connection.dispose();
        }

        private static DataAttribute Value(int tag, object value)
        {
            DataAttribute attribute = ContextBroker.infospace().createDataAttribute(tag);
            attribute.add(value);
            return attribute;
        }

        private static int Store(DatabaseConnection connection, string table, params DataAttribute[] values)
        {
            StoreCommand command = new StoreCommand(connection.schema.table(table));
            foreach (DataAttribute value in values)
                command.set(value);
            StoreCommand.Result result = command.store(null);
            connection.wait(result, 20000, false);
            return result.uid().get(0);
        }

        [Fact]
        public void StudyListBrowserListsTheDatabasesStudies()
        {
            // A product registers with the server manager as it starts, which then answers the toolkit's connections.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(lornevia.application.services.iap.IAPMgr).TypeHandle);
            Database(new[] { "PAT1", "Doe^Jane", "1.2.1", "Head", "20240105", "CT" }, new[] { "PAT2", "Roe^Rick", "1.2.2", "Chest", "20240210", "MR" });
            // The browser on a page of the product's main window, as the products place it.
            Form form = StartedProduct.MainWindow;
            Control page = Ui.Call(() => (Control)((lornevia.application.ui.utilities.PageMaker)ContextBroker.bindToObject("@Application.PageMaker")).createSubPage("load", form));
            StudyListBrowserCLR browser = Ui.Call(() => (StudyListBrowserCLR)ProductUtil.createControl(page, typeof(StudyListBrowserCLR).FullName));
            Ui.Call(() => browser.setModel(ContextBroker.infospace().createDataSet("studylistbrowser:StudyListBrowser")));
            CStudyListForm list = Field<CStudyListForm>(browser, "browser");
            ListView rows = Field<ListView>(Field<CDataListView>(list, "m_DataListView"), "m_ListView");
            Assert.True(Ui.Until(() => rows.Items.Count == 2), "rows: " + Ui.Call(() => rows.Items.Count) + " core nav " + Field<object>(Field<object>(browser, "core"), "dsNavigator") + " form nav " + Field<object>(list, "dsNavigator") + " conn " + Field<object>(Field<object>(browser, "core"), "connection"));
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
            Thread ui = new Thread(() =>
            {
                lornevia.core.ContextBroker.supersede("#Postmaster", lornevia.toolkit.PostmasterImpl.newInstance(null));
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            ready.WaitOne();
            invoker = control;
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
}
