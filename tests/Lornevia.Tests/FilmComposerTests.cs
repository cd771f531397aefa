using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.plugin;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.hardcopy;
using lornevia.imaging.viewer;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The film composer as the products' Print command opens it (019's PrintUtils.openFilmComposer): a cell of
    /// the source viewer captured onto the film layout and printed as a HardcopyPrintJob through the hardcopy queue,
    /// whose filmer (the application backbone's "@Application.Filming") renders the sheet and hands it to the
    /// hardcopy server (hcserver.exe's stand-in, whose Disk printer writes the film it receives to a file).
    /// </summary>
    public class FilmComposerTests
    {
        static FilmComposerTests()
        {
            ContextBroker.supersede(ContextBroker.DEFAULT_INFOSPACE, java.lang.Class.FromType(typeof(DataSpace)));
            typeof(DicomContext).GetField("dicomLic", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
            lornevia.toolkit.Connection.notify(new lornevia.toolkit.Connection.DefaultInvokeListener());
            Ui.Call(() => { });
            java.lang.System.setProperty("lornevia/imaging/ImagingContext.imaging", "localhost:" + FreePort());
            java.lang.System.setProperty("lornevia/imaging/ImagingContext.hardcopy", "localhost:" + FreePort());
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool Until(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                if (condition())
                    return true;
                Thread.Sleep(50);
            }
            return condition();
        }

        private static T Field<T>(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                .GetValue(owner is Type ? null : owner);
        }

        private static void Click(object control, string button)
        {
            control.GetType().GetMethod(button + "_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Closes the message boxes that open on the UI thread (until the timer is stopped), keeping what they said.</summary>
        private static System.Collections.Generic.List<string> CloseMessageBoxes(out System.Windows.Forms.Timer timer)
        {
            System.Collections.Generic.List<string> said = new System.Collections.Generic.List<string>();
            timer = new System.Windows.Forms.Timer { Interval = 200 };
            System.Windows.Forms.Timer closer = timer;
            closer.Tick += (o, e) =>
            {
                foreach (Form form in new System.Collections.Generic.List<Form>(Application.OpenForms.Cast<Form>()))
                    if (form.GetType().Name.Contains("MessageBox"))
                    {
                        said.Add(form.Text + ": " + form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form));
                        form.Close();
                    }
            };
            closer.Start();
            return said;
        }


        [Fact]
        public void CapturedCellIsPrintedOnFilmByTheHardcopyServer()
        {
            DataNode image = ImagingTests.Image((x, y) => x < 32 ? 100 : 900);
            string film = Path.Combine(Dcmtk.TempDir(), "composed.pnm");
            Ui.Call(() =>
            {
                Form form;
                FormsViewer viewer = Showing(image, out form);

                System.Windows.Forms.Timer closer;
                System.Collections.Generic.List<string> said = CloseMessageBoxes(out closer);
                // The filming service, as the application backbone makes it from the products' aliases.
                lornevia.application.core.utilities.Aliases.getInstance().addClasses(java.lang.Class.FromType(typeof(lornevia.application.mirror.IResponse)));
                Filmer filmer = (Filmer)new BackboneFactory(this, "Film").construct("@Application.Filming");
                Assert.NotNull(filmer);

                // The products' Print command (mode 0), here without a view page: the composer is
                // given the viewer as its source, as the print manager gives it the page's viewers.
                PrintUtils.openFilmComposer(0, null, null);
                FilmComposer composer = Field<FilmComposer>(typeof(PrintUtils), "filmComposer");
                composer.setSourceViewers(new Viewer[] { viewer });
                FilmComposerUserControl control = (FilmComposerUserControl)composer.Controls[0];
                FilmComposerController controller = composer.getController();
                // The source viewer's current cell captured onto the film layout (1x1: one sheet).
                Click(control, "cmdCapture");
                Assert.Equal(1, controller.getPageCount());

                // Printed to the hardcopy server's Disk printer, into the film file.
                controller.setPrinter("Disk");
                controller.hpjModel.setFile(film);
                Click(control, "cmdPrint");
                Assert.True(Until(() => File.Exists(film), 30), "no film: " + string.Join("; ", said));
                // The printed composer closes, and the job's sheet is done in the hardcopy queue.
                Assert.Null(Field<FilmComposer>(typeof(PrintUtils), "filmComposer"));
                JobQueue queue = (JobQueue)ContextBroker.bindToObject("#Hardcopy.Queue");
                Assert.True(Until(() => queue.getJobDetails(queue.getJobSet()[0]).getStatus() == Queue.Status.COMPLETED, 30), "job not completed");
                Assert.Equal(1, queue.getJobDetails(queue.getJobSet()[0]).getNumSheets());
                Assert.Empty(said);
                closer.Stop();
                filmer.dispose();
                form.Close();
            });
            // The frame the printer received, as a colour image of the printer's frame size (the Disk printer's 2048x2560).
            Assert.StartsWith("P6\n2048 2560\n", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(film), 0, 13));
        }

        [Fact]
        public void DeleteCellWithNoCellSelectedKeepsTheCapturedCell()
        {
            DataNode image = ImagingTests.Image((x, y) => x < 32 ? 100 : 900);
            Ui.Call(() =>
            {
                Form form;
                FormsViewer viewer = Showing(image, out form);

                PrintUtils.openFilmComposer(0, null, null);
                FilmComposer composer = Field<FilmComposer>(typeof(PrintUtils), "filmComposer");
                composer.setSourceViewers(new Viewer[] { viewer });
                FilmComposerUserControl control = (FilmComposerUserControl)composer.Controls[0];
                FilmComposerController controller = composer.getController();
                Click(control, "cmdCapture");
                // The Delete button's default choice (the current cell), while no cell of the sheet is selected.
                Click(control, "cmdDelete");
                Assert.Equal(1, controller.getPageCount());
                Assert.Same(image, controller.getHeaderFooterData((ProtocolPreview)controller.getPrintJobEditor(), 0));
                PrintUtils.closePrintDialog();
                form.Close();
            });
        }

        [Fact]
        public void PrintDataViewShowsTheImagesItsModelNamesAfterItIsConnected()
        {
            string file = Part10.Write("1.2.3.4.73", 0, 8, 8, new ushort[64], "500", "1000");
            DataSet bundleModel = ContextBroker.infospace().createDataSet(lornevia.imaging.protocol.PresentationEngine.Model.Component.Name);
            DataSet reference = ContextBroker.infospace().createDataSet(DataBundle.Model.DataReference.Name);
            reference.setAt(DataBundle.Model.DataReference.referencedSopInstanceUid, 0, "1.2.3.4.73");
            reference.setAt(DataBundle.Model.DataReference.referencedSopClassUid, 0, StandardSOPClasses.SCImage);
            reference.setAt(DataBundle.Model.DataReference.referencedFileId, 0, file);
            bundleModel.add(DataBundle.Model.dataReferenceSequence, reference);
            Ui.Call(() =>
            {
                DataBundle bundle = new DataBundle();
                bundle.setModel(bundleModel);
                PrintDataView view = new PrintDataView();
                view.port(PrintDataView.Ports.DATA_BUNDLE).connect(bundle);
                DataSet model = ContextBroker.infospace().createDataSet(lornevia.imaging.protocol.PresentationEngine.Model.Component.Name);
                view.setModel(model);
                // the image and its presentation (none cached), named once the film's data view is cached
                lornevia.util.ConfigHelper.setProperty(model, Config.textValue, PrintDataView.Model.Property.STATE_IMAGE_PAIR, new[] { "1.2.3.4.73", "1.2.3.4.74" });
                Assert.True(Until(() => view.length(0) == 1, 5), "image not shown");
            });
        }

        /// <summary>A form's viewer showing the image, as the source viewer of the print manager.</summary>
        private static FormsViewer Showing(DataNode image, out Form form)
        {
            form = new Form { ClientSize = new System.Drawing.Size(300, 280) };
            FormsViewer viewer = new FormsViewer { Dock = DockStyle.Fill };
            form.Controls.Add(viewer);
            viewer.port(FormsViewer.MODEL).connect(Viewer.Model.template());
            viewer.port(FormsViewer.DATA).connect("0", new DataViewlet());
            form.Show();
            DataViewlet viewlet = (DataViewlet)viewer.port(FormsViewer.DATA).pin(0).wire();
            viewlet.beginUpdate();
            viewlet.clear();
            viewlet.put(image, SoftcopyPresentation.derive(image));
            viewlet.endUpdate();
            return viewer;
        }
    }
}
