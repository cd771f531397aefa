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
        /// <summary>Runs open on a new STA thread, whose message loop (a modal dialog's or Application.Run) calls act
        /// with the first open form of type T until act returns true; act then closes what it opened.</summary>
        private static void OnForm<T>(Action open, Func<T, bool> act) where T : Form
        {
            Exception error = null;
            Thread ui = new Thread(() =>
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
                };
                timer.Start();
                try
                {
                    open();
                }
                catch (Exception x)
                {
                    error = error ?? x;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(ui.Join(120000), "the form did not close");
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
