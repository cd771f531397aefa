using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using lornevia.application.mirror;
using lornevia.application.mirror.imaging.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.hardcopy;
using Xunit;

namespace Lornevia.Tests
{
    public class MirrorPrintTests
    {
        private static T Field<T>(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).GetValue(owner is Type ? null : owner);
        }

        private static void Click(object control, string button)
        {
            control.GetType().GetMethod(button + "_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { null, EventArgs.Empty });
        }

        /// <summary>A study of two series of 8 images of 32x32 loaded, the 2D review page's viewer holding all 16.</summary>
        private static IResponse Review(out lornevia.imaging.viewer.Viewer viewer)
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MirrorProductTests).TypeHandle);
            string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.11";
            string[] files = new string[16];
            for (int i = 0; i < files.Length; i++)
                files[i] = MirrorProductTests.Image(dir, "MR", study, study + "." + (i / 8 + 1), study + "." + (i / 8 + 1) + "." + (i % 8 + 1), i % 8 + 1, 32, 32);
            IResponse product = MirrorProductTests.Start(false);
            Ui.Call(() => product.getDataContext().loadData(files));
            lornevia.application.imaging.viewpage.ViewPageUI viewPage = (lornevia.application.imaging.viewpage.ViewPageUI)Ui.Call(() => product.getMainUI().getViewPage());
            Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Review && viewPage.getCurrentPage() != null && viewPage.getCurrentPage().isConstructed()), "no 2D review page");
            // The viewer's data view holds every image, more than the viewer has shown (and so bound).
            lornevia.imaging.viewer.Viewer shown = viewer = Ui.Call(() => viewPage.getCurrentPage().getCurrentViewer());
            Assert.True(Ui.Until(() => shown.port("#DataPort").count() > 0 && ((lornevia.data.DataView)shown.port("#DataPort").pin(0).wire()).content().size() == files.Length), "the viewer does not hold the series");
            return product;
        }

        /// <summary>File > Print from the product's main menu: the film composer it opens.</summary>
        private static FilmComposer Print(IResponse product)
        {
            Ui.Call(() => ((DataSet)product.getModel().select("product:child/product:Child[product:childName='#MainMenu']")[0]).setAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, "#File.Print"));
            return Ui.Call(() => Field<FilmComposer>(typeof(PrintUtils), "filmComposer"));
        }

        /// <summary>
        /// Print: File > Print on the 2D review page (a study of two series of 8 images) opens the film composer on
        /// the page's protocol and viewers.
        /// The viewer's current cell captured (Capture Cell, the default) is the first sheet, shown ("Sheet 1 of 1"); the
        /// protocol captured (the composer's "protocol" capture choice) is a sheet of its own, printed as a
        /// printable copy of that protocol by the filmer to the hardcopy server's Disk printer, into the film file.
        /// The composer's texts come from the hardcopy resource bundle: its title, its capture choices and its sheet label.
        /// </summary>
        [Fact]
        public void ReviewPageIsPrintedOnFilm()
        {
            lornevia.imaging.viewer.Viewer viewer;
            IResponse product = Review(out viewer);
            string film = Path.Combine(MirrorProductTests.TempDir(), "review.pnm");

            // The jobs of the hardcopy queue printed before.
            string[] printed = ContextBroker.isBound("#Hardcopy.Queue") ? ((JobQueue)ContextBroker.bindToObject("#Hardcopy.Queue")).getJobSet() : new string[0];
            FilmComposer composer = Print(product);
            Assert.NotNull(composer);
            Ui.Call(() =>
            {
                FilmComposerUserControl control = (FilmComposerUserControl)composer.Controls[0];
                FilmComposerController controller = composer.getController();
                Assert.Equal("Print", composer.Text);
                ComboBox choices = Field<ComboBox>(control, "cmbCapture");
                Assert.Equal(new[] { "Capture Cell", "Capture Page", "Capture All", "Quick Capture", "Capture Protocol" }, choices.Items.Cast<string>());
                Assert.Equal("Capture Cell", choices.Text);
                Click(control, "cmdCapture");
                Assert.Equal(1, controller.getPageCount());
                Assert.Equal("Sheet 1 of 1", Field<Label>(control, "lblSheet").Text);
                choices.SelectedItem = "Capture Protocol";
                Assert.Equal("Capture Protocol", Field<Button>(control, "cmdCapture").Text);
                Click(control, "cmdCapture");
                Assert.Equal(2, controller.getPageCount());
                Assert.Equal("Sheet 2 of 2", Field<Label>(control, "lblSheet").Text);

                controller.setPrinter("Disk");
                controller.hpjModel.setFile(film);
                Ui.Post(() => Click(control, "cmdPrint"));
            });
            Assert.True(System.Threading.SpinWait.SpinUntil(() => File.Exists(film), 30000), "no film");
            JobQueue queue = (JobQueue)ContextBroker.bindToObject("#Hardcopy.Queue");
            Assert.True(Ui.Until(() => queue.getJobSet().Except(printed).Count(job => queue.getJobDetails(job).getStatus() == Queue.Status.COMPLETED) == 1, 30000), "job not completed");
            Assert.Null(Ui.Call(() => Field<FilmComposer>(typeof(PrintUtils), "filmComposer")));
            // The frame the printer received, as a colour image of the printer's frame size (the Disk printer's 2048x2560).
            byte[] pixels = File.ReadAllBytes(film);
            Assert.StartsWith("P6\n2048 2560\n", System.Text.Encoding.ASCII.GetString(pixels, 0, 13));
            // It holds the image through its window (its grey levels up to white), not a black sheet.
            Assert.True(pixels.Skip(17).Count(b => b >= 250) > 10000, "black film");
        }

        /// <summary>
        /// Capture All from the review viewer laid out in 4x4 (its toolbar's layout menu) onto a 2x2 film: four sheets
        /// whose cells show the viewer's 16 images in the viewer's order, sheet 1 its first four cells.
        /// </summary>
        [Fact]
        public void EveryCellOfTheViewerIsCapturedInOrder()
        {
            lornevia.imaging.viewer.Viewer viewer;
            IResponse product = Review(out viewer);
            java.util.HashMap tools = Field<java.util.HashMap>(product.getMainUI().getViewingControls(), "toolMap");
            Assert.True(Ui.Until(() => tools.get("layout@4x4") != null), "no layout menu for the viewer");
            Ui.Call(() => ((ToolStripItem)tools.get("layout@4x4")).PerformClick());
            Assert.True(Ui.Until(() => viewer.cellCount() == 16), "the viewer was not laid out in 4x4");
            FilmComposer composer = Print(product);
            Ui.Call(() =>
            {
                FilmComposerUserControl control = (FilmComposerUserControl)composer.Controls[0];
                Field<ComboBox>(control, "cmbLayout").SelectedItem = "2x2";
                Field<ComboBox>(control, "cmbCapture").SelectedItem = "Capture All";
                Click(control, "cmdCapture");
                Assert.Equal("Sheet 1 of 4", Field<Label>(control, "lblSheet").Text);
                ProtocolPreview preview = (ProtocolPreview)composer.getController().getPreview();
                Assert.Equal(Enumerable.Range(0, 16).Select(i => viewer.cell(i).getDataPoint().get(0)), Enumerable.Range(0, 16).Select(i => preview.getViewer(i / 4, i % 4).cell(0).getDataPoint().get(0)));
                Click(control, "cmdCancel");
            });
        }
    }
}
