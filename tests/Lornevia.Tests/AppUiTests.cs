using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using lornevia.application.ui.tagbrowser;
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
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner);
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
