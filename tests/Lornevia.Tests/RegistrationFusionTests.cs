using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using lornevia.application.imaging.interactors;
using lornevia.application.imaging.utilities;
using lornevia.application.imaging.utilities.mprimagegenerator;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// Two series registered by hand (the registration manager guided by the landmarks
    /// placed on a 3D viewer of each series, its schedule naming their number), two series fused in one view (a viewer showing both of its inputs through its
    /// renderer's colour blend, as the viewing controls set it, the fusion tool of an interaction scheme changing the
    /// blend), and an MPR image series generated from a plan (the MPR image generator's batch: each planned plane
    /// reformatted by its 3D renderer and captured into an image of the output series). Viewer, scheme and images as
    /// in <see cref="InteractionTests"/>, the volume, the planes and the imaging server as in <see cref="Volume3DTests"/>.
    /// </summary>
    public class RegistrationFusionTests
    {
        static RegistrationFusionTests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ImagingTests).TypeHandle);
        }

        private static Bitmap Screenshot(Control control)
        {
            Bitmap shot = new Bitmap(control.ClientSize.Width, control.ClientSize.Height);
            using (Graphics g = Graphics.FromImage(shot))
                g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, shot.Size);
            return shot;
        }

        /// <summary>A series' image: 900 left of column 32 (or right of it), 100 elsewhere.</summary>
        private static DataNode Image(string uid, bool left)
        {
            ushort[] pixels = new ushort[64 * 64];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = (ushort)((i % 64 < 32) == left ? 900 : 100);
            DataCluster cluster = new DataCluster(ContextBroker.infospace());
            new DcmReader().read(cluster, Part10.Write(uid + ".1", 1, 64, 64, pixels, "500", "1000", new double[] { 0, 0, 0 }, uid));
            return (DataNode)cluster.content().iterator().next();
        }

        /// <summary>A viewer of a series' volume: an axial reformat through its middle (the 3D renderer on its slices).</summary>
        private static FormsViewer Viewer3D(DataViewlet slices)
        {
            DataSet series = Volume3DTests.Named("volume:Series", "0"), volume = Volume3DTests.Named("volume:Volume", "0");
            DataSet reformat = Volume3DTests.Rendered(series, volume, "REFORMAT", 32, 32, new[] { 8, 8, 7.0 }, new double[] { 0, 0, 1 }, new double[] { 0, 1, 0 });
            FormsViewer viewer = new FormsViewer();
            viewer.port(FormsViewer.MODEL).connect(Viewer.Model.template());
            viewer.port(FormsViewer.DATA).connect("0", Volume3DTests.Render(slices, reformat));
            return viewer;
        }

        [Fact]
        public void ManualRegistrationFromLandmarksFindsTheShiftBetweenTwoSeries()
        {
            ImagingTests.Image((x, y) => 0);
            Assert.NotNull(AppFixture.Context);
            DataViewlet reference = RegistrationTests.Series("1.2.3.50", 8), homologous = RegistrationTests.Series("1.2.3.51", 12);
            Ui.Call(() =>
            {
                FormsViewer viewer1 = Viewer3D(reference), viewer2 = Viewer3D(homologous);
                Volume3DTests.Pump(300);
                RegistrationManager manager = new RegistrationManager();
                manager.setModel(RegistrationManager.Model.template());
                manager.port(RegistrationManager.INPUT1).connect("0", reference);
                manager.port(RegistrationManager.INPUT2).connect("0", homologous);
                // the shipped schedule of the manual registrations: its third line's seventh value is the number of landmark pairs
                manager.setSchedule("Quality.par");
                Assert.Equal(6, manager.getnumRegPoints());

                // the block's corners in each (columns 8-17 or 12-21 of 0.5 mm, rows 10-21, slices 2-5 of 2 mm)
                double[][] corners = { new[] { 4.0, 5, 4 }, new[] { 8.5, 5, 4 }, new[] { 4.0, 10.5, 10 }, new[] { 8.5, 10.5, 7 }, new[] { 4.0, 10.5, 4 }, new[] { 8.5, 5, 10 } };
                foreach (double[] c in corners)
                {
                    foreach (FormsViewer viewer in new[] { viewer1, viewer2 })
                    {
                        RegistrationPoint point = manager.getNewPoint(viewer);
                        point.setPoint(new lornevia.toolkit.utility.Vector(c[0] + (viewer == viewer2 ? 2 : 0), c[1], c[2]));
                        manager.updatePoint(point);
                    }
                }
                Assert.Equal(6, manager.getNumberOfPoints(viewer1));
                Assert.Equal(6, manager.getNumberOfPoints(viewer2));

                RegistrationTests.Finished finished = new RegistrationTests.Finished();
                manager.addListener(finished);
                manager.startRegistration();
                DateTime end = DateTime.Now.AddSeconds(60);
                while (finished.Result == null && DateTime.Now < end)
                    Volume3DTests.Pump(20);
                Assert.NotNull(finished.Result);
                Assert.True(finished.Result.succeeded(), finished.Result.getErrorMessage());
                double[] t = manager.getTranslation();
                // the landmarks (and the block) lie 2 mm further right in the homologous series
                Assert.InRange(Math.Abs(t[0]), 1.5, 2.5);
                Assert.InRange(Math.Abs(t[1]), 0, 0.5);
                Assert.InRange(Math.Abs(t[2]), 0, 0.5);
            });
        }

        [Fact]
        public void TwoSeriesFuseInOneViewWhichTheFusionToolBlends()
        {
            ImagingTests.Image((x, y) => 0);
            DataNode reference = Image("1.2.3.40", true), homologous = Image("1.2.3.41", false);
            InteractionScheme.Model.template();
            string file = Path.Combine(AppFixture.NewFolder(), "scheme.xml");
            File.WriteAllText(file, string.Format(InteractionTests.Scheme, string.Format(InteractionTests.Item, "Fusion", 0)).Replace(">greyscale.wl<", ">Fusion<"));
            Ui.Call(() =>
            {
                Form form = new Form { ClientSize = new Size(300, 280), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
                FormsViewer viewer = new FormsViewer { Dock = DockStyle.Fill };
                form.Controls.Add(viewer);
                viewer.port(FormsViewer.MODEL).connect(Viewer.Model.template());
                foreach (DataNode image in new[] { reference, homologous })
                {
                    DataViewlet view = new DataViewlet();
                    view.put(image, SoftcopyPresentation.derive(image));
                    viewer.port(FormsViewer.DATA).connect(image == reference ? "0" : "1", view);
                }
                form.Show();
                InteractionScheme scheme = new InteractionScheme();
                scheme.setModel(lornevia.application.data.utilities.DataSetUtil.readModel(file));
                viewer.port(FormsViewer.INTERACTOR).connect("scheme", scheme);

                Control area = null;
                Assert.True(InteractionTests.Until(() =>
                {
                    lornevia.toolkit.imaging.ScreenWindow window = viewer.portal.getRenderSource()?.getCookie(0) as lornevia.toolkit.imaging.ScreenWindow;
                    area = window == null ? null : Control.FromHandle((IntPtr)window.getWindowHandle());
                    return area != null && area.Width > 100;
                }, 20), "no screen window");
                // both inputs through the colour blend (the viewing controls' fused input)
                DataSet renderer = (DataSet)viewer.getModel().select(".//viewer:Renderer")[0];
                renderer.setAt(1074221569, 0, "ColorBlend");
                renderer.set(1074221570, new[] { "0", "1" });
                // the left and right of the image: 900 shows as 229, 100 as 26 (window 500/1000), half of each blended
                Func<Bitmap, double, int> at = (shot, fx) => shot.GetPixel((int)(area.ClientSize.Width / 2 + fx * area.ClientSize.Height), area.ClientSize.Height / 2).G;
                Func<int, int, bool> shows = (left, right) => { using (Bitmap s = Screenshot(area)) return Math.Abs(at(s, -0.25) - left) <= 3 && Math.Abs(at(s, 0.25) - right) <= 3; };
                Assert.True(InteractionTests.Until(() => shows(128, 128), 30), "no blend of the two series");

                // the fusion tool: a drag down (a third of the cell's height) turns the blend to the second series
                Control pane = area.Parent;
                InteractionTests.Drag(pane, pane.Width / 2, pane.Height / 2 - pane.Height / 6, pane.Width / 2, pane.Height / 2 + pane.Height / 6);
                DataSet alpha = (DataSet)viewer.getModel().select("//viewer:Renderer/viewer:fusion/viewer:Fusion/config:element/viewer:Operation[config:name='ColorBlend']/config:parameter/config:Parameter[config:name='alpha']")[0];
                Assert.True(InteractionTests.Until(() => double.Parse(alpha.getStringAt(Config.value, 0), System.Globalization.CultureInfo.InvariantCulture) > 0.7, 10), "blend unchanged");
                double weight = double.Parse(alpha.getStringAt(Config.value, 0), System.Globalization.CultureInfo.InvariantCulture);
                Assert.True(InteractionTests.Until(() => shows((int)Math.Round(229 * (1 - weight) + 26 * weight), (int)Math.Round(26 * (1 - weight) + 229 * weight)), 10), "blend not shown");
                form.Close();
            });
        }

        /// <summary>
        /// The review's fusion data view, its input connected to a view that already holds an image: it shows that image
        /// at once, without waiting for the input to change.
        /// </summary>
        [Fact]
        public void FusionDataViewShowsTheImagesOfTheViewConnectedToIt()
        {
            ImagingTests.Image((x, y) => 0);
            DataNode image = Image("1.2.3.42", true);
            Ui.Call(() =>
            {
                DataViewlet view = new DataViewlet();
                view.put(image, SoftcopyPresentation.derive(image));
                lornevia.application.mirror.imaging.utilities.FusionDataView fusion = new lornevia.application.mirror.imaging.utilities.FusionDataView();
                fusion.port(lornevia.application.mirror.imaging.utilities.FusionDataView.INPUT).connect(view);
                Assert.Equal(1, fusion.length(0));
                Assert.Same(image, fusion.image(new DataPoint(0)));
            });
        }

        [Fact]
        public void MprImageGeneratorLetsGoOfItsOutputWithItsSeries()
        {
            Ui.Call(() =>
            {
                MPRImageGenerator generator = new MPRImageGenerator();
                generator.setModel(MPRImageGenerator.Model.template());
                DataNode output = new DataNode(ContextBroker.infospace().getDataSetDefinition(Dicom.Series));
                generator.port(MPRImageGenerator.SERIES).connect(output);
                generator.startReformat();
                generator.port(MPRImageGenerator.SERIES).disconnect(output);
                Assert.Null(generator.getOutput());
                Assert.Equal(0, generator.port(MPRImageGenerator.OUTPUT).count());
                // the next reformat wires its own viewlet alone
                generator.startReformat();
                Assert.Equal(1, generator.port(MPRImageGenerator.OUTPUT).count());
                Assert.Same(generator.getOutput(), generator.port(MPRImageGenerator.OUTPUT).pin(0).wire());
            });
        }

        [Fact]
        public void MprImageGeneratorMakesASeriesOfThePlannedPlanes()
        {
            Ui.Call(() =>
            {
                DataViewlet slices = Volume3DTests.Slices(0, 1, 2, 3, 4, 5, 6, 7);
                DataSet series = Volume3DTests.Named("volume:Series", "plan"), volume = Volume3DTests.Named("volume:Volume", "0");
                // two coronal planes, through rows 5 and 9
                DataViewlet plan = new DataViewlet();
                plan.beginUpdate();
                foreach (double row in new[] { 5.0, 9.0 })
                {
                    DataNode planned = (DataNode)Volume3DTests.Rendered(series, volume, "REFORMAT", 8, 16, new[] { 7.5, row, 3.5 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 });
                    plan.put(planned, SoftcopyPresentation.derive(planned));
                }
                plan.endUpdate();
                DataNode output = new DataNode(ContextBroker.infospace().getDataSetDefinition(Dicom.Series));

                MPRImageGenerator generator = new MPRImageGenerator();
                generator.port(MPRImageGenerator.INPUT).connect(slices);
                generator.port(MPRImageGenerator.LIVE).connect(plan);
                generator.port(MPRImageGenerator.SERIES).connect(output);
                generator.setModel(MPRImageGenerator.Model.template());
                generator.getModel().setAt(MPRImageGenerator.Model.action, 0, MPRImageGenerator.Model.Actions.start);
                // the batch ends with its action back at none, every plane done
                DateTime end = DateTime.Now.AddSeconds(30);
                while (generator.getModel().getStringAt(MPRImageGenerator.Model.action, 0, "") != MPRImageGenerator.Model.Actions.none && DateTime.Now < end)
                    Volume3DTests.Pump(50);
                Assert.Equal(new[] { 2, 2 }, (int[])generator.getModel().get(MPRImageGenerator.Model.progress).toArray());
                Assert.Equal(2, output.children().size());
                Assert.Equal(2, generator.getOutput().length(0));

                // each image of the series holds its plane's captured pixels: row r, column c of the plane through
                // row y is slice r's value at row y, column 15 - c
                for (int i = 0; i < 2; i++)
                {
                    DataSet image = generator.getOutput().image(new DataPoint(i));
                    Assert.Equal(new[] { 8, 16 }, new[] { image.getIntAt(Dicom.rows, 0), image.getIntAt(Dicom.columns, 0) });
                    lornevia.util.AsyncResult result = ((DeferredBulk)image.getAt(Dicom.pixelData, 0)).provide();
                    end = DateTime.Now.AddSeconds(10);
                    while (!result.isCompleted() && DateTime.Now < end)
                        Volume3DTests.Pump(20);
                    BulkMapping mapping = (BulkMapping)result.state();
                    short[] pixels = new short[8 * 16];
                    System.Runtime.InteropServices.Marshal.Copy(new IntPtr(mapping.obtainAddress()), pixels, 0, pixels.Length);
                    mapping.releaseAddress();
                    int y = i == 0 ? 5 : 9;
                    foreach (int[] at in new[] { new[] { 0, 0 }, new[] { 3, 4 }, new[] { 7, 15 } })
                        Assert.Equal(100 * at[0] + 10 * y + (15 - at[1]), pixels[at[0] * 16 + at[1]]);
                }
            });
        }

        [Fact]
        public void MprImageGeneratorFilesEachImageWithItsPlanesPresentation()
        {
            Ui.Call(() =>
            {
                DataViewlet slices = Volume3DTests.Slices(0, 1, 2, 3, 4, 5, 6, 7);
                DataSet series = Volume3DTests.Named("volume:Series", "plan"), volume = Volume3DTests.Named("volume:Volume", "0");
                // two coronal planes, through rows 5 and 9, each with a presentation labelled by its plane
                DataViewlet plan = new DataViewlet();
                plan.beginUpdate();
                foreach (double row in new[] { 5.0, 9.0 })
                {
                    DataNode planned = (DataNode)Volume3DTests.Rendered(series, volume, "REFORMAT", 8, 16, new[] { 7.5, row, 3.5 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 });
                    DataNode presentation = SoftcopyPresentation.derive(planned);
                    presentation.setAt(Dicom.presentationLabel, 0, "ROW" + row);
                    plan.put(planned, presentation);
                }
                plan.endUpdate();
                DataNode output = new DataNode(ContextBroker.infospace().getDataSetDefinition(Dicom.Series));

                MPRImageGenerator generator = new MPRImageGenerator();
                generator.port(MPRImageGenerator.INPUT).connect(slices);
                generator.port(MPRImageGenerator.LIVE).connect(plan);
                generator.port(MPRImageGenerator.SERIES).connect(output);
                generator.setModel(MPRImageGenerator.Model.template());
                generator.getModel().setAt(MPRImageGenerator.Model.action, 0, MPRImageGenerator.Model.Actions.start);
                DateTime end = DateTime.Now.AddSeconds(30);
                while (generator.getModel().getStringAt(MPRImageGenerator.Model.action, 0, "") != MPRImageGenerator.Model.Actions.none && DateTime.Now < end)
                    Volume3DTests.Pump(50);
                Assert.Equal(2, generator.getOutput().length(0));

                // each image of the series comes with (a copy of) its own plane's presentation
                Assert.Equal(new[] { "ROW5", "ROW9" }, new[] { 0, 1 }.Select(i => generator.getOutput().presentation(new DataPoint(i)).getStringAt(Dicom.presentationLabel, 0, "")));
            });
        }
    }
}
