/*
 * Exercises the 3D volume pipeline and its editors end to end on synthetic data. Slices builds a
 * series whose every pixel value is known, Rendered builds an image that carries a render set on a
 * base plane, and Render wires both onto a Renderer3D. Each test then pumps the message loop so
 * that the volume context can build the volume before it reads aspects or measurements. Most tests
 * expect values traced by hand from the formula 100 z + 10 y + x. All of them except the opacity
 * test run their body through Ui.Call.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.volume;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// 3D imaging and the volume UI, set up as a 3D protocol sets them up: the slices of a
    /// series on a 3D renderer's input, images carrying a render (a volume, its series and a base plane) on its render
    /// port, activated by its model. The renderer's context ("#VolumeContext") builds the volume from the slices
    /// on the imaging server (the stand-in), which reformats and measures it.
    /// </summary>
    public class Volume3DTests
    {
        /// <summary>
        /// Attribute keys for the volume data sets, passed to set, setAt and add as they stand;
        /// Rendered and the tests build the render, geometry and plane tree from them.
        /// </summary>
        private const int Series = 537350400, Volume = 537350403, Geometry = 537350402, Render3D = 537350401, Type = 537350473;
        private const int BasePlane = 537350408, Center = 537350422, Normal = 537350423, Up = 537350424;
        private const int Instance = 537350471, BoxClip = 537350758, BoxExtents = 537350725, Classification = 537350757;

        /// <summary>
        /// The static constructor forces ImagingTests' static constructor to run first, so its
        /// set-up exists before any volume test touches the infospace.
        /// </summary>
        static Volume3DTests()
        {
            // the imaging tests' set-up: the infospace, the licence primed, the toolkit's invoke listener, the UI thread
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ImagingTests).TypeHandle);
        }

        /// <summary>An 8-slice series of 16x16 slices, 1 mm apart and 1 mm pixels: value = 100 slice + 10 row + column.</summary>
        internal static DataViewlet Slices(params int[] order)
        {
            // Every slice is read into this one cluster, so its content ends up holding all the
            // slices that were requested.
            DataCluster cluster = new DataCluster(ContextBroker.infospace());
            // Slices are written in the order given, and gaps are allowed: Slices(0, 1, 2, 4)
            // leaves no slice at 3 mm, which the resampling tests rely on.
            foreach (int z in order)
            {
                // Row-major 16x16 buffer, filled so that a value names its own voxel. For example,
                // z = 3, y = 4, x = 11 gives 300 + 40 + 11 = 351.
                ushort[] pixels = new ushort[16 * 16];
                for (int y = 0; y < 16; y++)
                    for (int x = 0; x < 16; x++)
                        pixels[y * 16 + x] = (ushort)(100 * z + 10 * y + x);
                // Slice z gets the UID suffix and number z + 1 and the position (0, 0, z). Its 1
                // mm spacing therefore comes only from the positions, and the removal test finds a
                // slice again by that z.
                new DcmReader().read(cluster, Part10.Write("1.2.3.5." + (z + 1), z + 1, 16, 16, pixels, "400", "800", new double[] { 0, 0, z }, "1.2.3.5", "1\\1"));
            }
            DataViewlet slices = new DataViewlet();
            // beginUpdate and endUpdate bracket the puts, so listeners see the whole series as one
            // change rather than one slice at a time.
            slices.beginUpdate();
            for (java.util.Iterator it = cluster.content().iterator(); it.hasNext(); )
            {
                DataNode image = (DataNode)it.next();
                // Each image goes in with its own derived presentation, the same pairing that
                // Render and the browser tests use.
                slices.put(image, SoftcopyPresentation.derive(image));
            }
            slices.endUpdate();
            return slices;
        }

        /// <summary>An image rendering the volume of the series: a reformat or a volume render, on a base plane.</summary>
        internal static DataSet Rendered(DataSet series, DataSet volume, string type, int rows, int columns, double[] center, double[] normal, double[] up)
        {
            Infospace space = ContextBroker.infospace();
            // The image size and 1 mm pixel spacing set the extent of the rendered plane: 8 rows
            // by 16 columns covers 8 mm by 16 mm.
            DataSet image = space.createDataSet(Dicom.Image);
            image.setAt(Dicom.rows, 0, rows);
            image.setAt(Dicom.columns, 0, columns);
            image.set(Dicom.pixelSpacing, new double[] { 1, 1 });
            // The plane is placed by its center, normal and up vectors. For the coronal MPR,
            // normal (0, 1, 0) and up (0, 0, 1) make the image rows run along z.
            DataSet plane = space.createDataSet("volume:BasePlane");
            plane.set(Center, center);
            plane.set(Normal, normal);
            plane.set(Up, up);
            DataSet geometry = space.createDataSet("volume:Geometry");
            geometry.add(BasePlane, plane);
            DataSet render = space.createDataSet("volume:Render3D");
            render.add(Geometry, geometry);
            // The render refers to the series and volume sets by identity. The tests later read
            // aspects from the same objects to see what the context built.
            render.setAt(Series, 0, series);
            render.setAt(Volume, 0, volume);
            // A null type leaves Type unset, and the tests use such images as volume renders;
            // "REFORMAT" marks an MPR.
            if (type != null)
                render.setAt(Type, 0, type);
            image.add(Render3D, render);
            return image;
        }

        /// <summary>A 3D renderer with the slices on its input and the images on its render port, all activated.</summary>
        internal static DataViewlet Render(DataViewlet slices, params DataSet[] images)
        {
            Renderer3D renderer = new Renderer3D();
            // The model gets one activation per image on pin "0", with point i. This activates
            // position i of the render port, in the same order as the images are put on the output
            // below.
            DataSet model = ContextBroker.infospace().createDataSet(Config.Element);
            for (int i = 0; i < images.Length; i++)
            {
                DataSet activation = ContextBroker.infospace().createDataSet(Config.Activation);
                activation.setAt(Config.pin, 0, "0");
                activation.set(Config.point, new[] { i });
                model.add(Config.activation, activation);
            }
            renderer.setModel(model);
            // Input and render port are connected before the images are added. Putting them on the
            // output afterwards is the change that starts the renderer's work.
            renderer.port(Renderer3D.INPUT).connect("0", slices);
            DataViewlet output = new DataViewlet();
            renderer.port(Renderer3D.RENDER).connect("0", output);
            output.beginUpdate();
            foreach (DataSet image in images)
                output.put((DataNode)image, SoftcopyPresentation.derive((DataNode)image));
            output.endUpdate();
            return output;
        }

        /// <summary>
        /// Runs the Windows message loop for about the given time, in 20 ms steps, so that queued
        /// work (volume building, repaints, timers) can finish before the next assertions.
        /// </summary>
        internal static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// A data set of the given type whose Instance is the given string. The tests pair a series
        /// and a volume under the same instance.
        /// </summary>
        internal static DataSet Named(string name, string instance)
        {
            DataSet set = ContextBroker.infospace().createDataSet(name);
            set.setAt(Instance, 0, instance);
            return set;
        }

        [Fact]
        public void VolumeFromSlicesGivesItsMprPlaneBoxClippedStatisticsAndAVolumeRender()
        {
            Ui.Call(() =>
            {
                // The series and volume start empty; the assertions below check what the context
                // stored on them once the slices arrive.
                DataSet series = Named("volume:Series", "0"), volume = Named("volume:Volume", "0");
                // a coronal plane through row 5 (its rows run down the slices, its columns right to left), and a volume render
                DataSet mpr = Rendered(series, volume, "REFORMAT", 8, 16, new[] { 7.5, 5, 3.5 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 });
                // The center (7.5, 7.5, 3.5) is the middle of the 16x16x8 stack, which spans 0-15,
                // 0-15 and 0-7.
                DataSet vr = Rendered(series, volume, null, 32, 32, new[] { 7.5, 7.5, 3.5 }, new double[] { 0, 0, 1 }, new double[] { 0, 1, 0 });
                Render(Slices(0, 1, 2, 3, 4, 5, 6, 7), mpr, vr);
                // Wait for the volume to be built before the context's aspects are read.
                Pump(500);
                ContextAspectFactory context = (ContextAspectFactory)ContextBroker.bindToObject("#VolumeContext");

                // the series' 3D geometry, from the slices' positions and spacing
                Assert.Equal(new[] { 8 }, (int[])series.aspects(context).get(20));
                Assert.Equal(new double[] { 1, 1, 1 }, (double[])series.aspects(context).get(3));
                Assert.Equal(new double[] { 0, 0, 0, 15, 15, 7 }, (double[])series.aspects(context).get(5));

                // the plane through the volume
                Measurer measurer = new Measurer();
                // Checked points: (0, 0) gives 0 + 50 + 15 = 65; (3, 4) gives 300 + 50 + 11 = 361;
                // (7, 15) gives 700 + 50 + 0 = 750.
                foreach (int[] at in new[] { new[] { 0, 0 }, new[] { 3, 4 }, new[] { 7, 15 } })
                    Assert.Equal(100 * at[0] + 50 + (15 - at[1]), measurer.pixelValue(mpr, at[0], at[1]), 6);

                // the volume render reaches the imaging server: its image is the render pipe's refinement
                ContextAspectFactory imaging = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
                // The raster is taken from the imaging aspect of the VR image, and its input type
                // is what shows the volume render's refinement stage feeds it.
                lornevia.toolkit.imaging.Raster raster = (lornevia.toolkit.imaging.Raster)((ImagingAspect)imaging.bind(vr)).get(ToolkitAttribute.Raster);
                Assert.IsType<lornevia.toolkit.imaging.Prefine>(raster.getInput());

                // a box clip of the volume (columns 2-5, rows 3-6, slices 1-4) measured in 3D
                DataSet box = ContextBroker.infospace().createDataSet("volume:BoxClip");
                // Extents are given as two corners, (2, 3, 1) and (5, 6, 4), so each axis is
                // inclusive over 4 voxels.
                box.set(BoxExtents, new double[] { 2, 3, 1, 5, 6, 4 });
                volume.add(BoxClip, box);
                // The clip is added after the volume exists, and this pump lets the volume context
                // take it up before measuring.
                Pump(200);
                Measurer3D measurer3D = new Measurer3D();
                Measurer3D.Reply.Statistics statistics = measurer3D.pixelStatistics(box);
                // Worked values: 4 x 4 x 4 = 64 voxels. The mean is 100 x 2.5 + 10 x 4.5 + 3.5 =
                // 298.5 (the mid-index on each axis). The minimum is 100 + 30 + 2 = 132 and the
                // maximum 400 + 60 + 5 = 465. With 1 mm voxels, the shape volume equals the count,
                // 64.
                Assert.Equal(64, statistics.getCount());
                Assert.Equal(100 * 2.5 + 10 * 4.5 + 3.5, statistics.getMean(), 6);
                Assert.Equal(132, statistics.getMinimum());
                Assert.Equal(465, statistics.getMaximum());
                Assert.Equal(64, measurer3D.shapeVolume(box).getVolume());
            });
        }

        [Fact]
        public void VolumeRendersAgilePerspectiveProjectorDrawsAtALowerQualityThanItsQualityOne()
        {
            Ui.Call(() =>
            {
                DataSet series = Named("volume:Series", "0"), volume = Named("volume:Volume", "0");
                // Same volume render set-up as the first test, but here it is the only image on
                // the render port.
                DataSet vr = Rendered(series, volume, null, 32, 32, new[] { 7.5, 7.5, 3.5 }, new double[] { 0, 0, 1 }, new double[] { 0, 1, 0 });
                Render(Slices(0, 1, 2, 3, 4, 5, 6, 7), vr);
                Pump(500);
                // the render's perspective projectors: 1 of its quality pipe, 4 of its agile pipe
                DataSet.ContextAspects render = vr.aspects((ContextAspectFactory)ContextBroker.bindToObject("#VolumeContext"));
                // Compares only the relative quality of the two projectors; no absolute value is
                // assumed.
                double quality = ((lornevia.toolkit.imaging.PerspectiveProjector)render.get(1)).getQuality();
                Assert.True(((lornevia.toolkit.imaging.PerspectiveProjector)render.get(4)).getQuality() < quality);
            });
        }

        [Fact]
        public void SeriesWhoseLastSliceIsFartherApartIsResampledToEquallySpacedSlicesForMeasuring()
        {
            Ui.Call(() =>
            {
                // slices at 0, 1, 2 and 4 mm: measured on five slices 1 mm apart
                DataSet series = Named("volume:Series", "0"), volume = Named("volume:Volume", "0");
                // The MPR center's z of 2 is inside the 0-4 mm stack.
                Render(Slices(0, 1, 2, 4), Rendered(series, volume, "REFORMAT", 8, 16, new[] { 7.5, 5, 2 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 }));
                Pump(500);
                // 0 to 4 mm at 1 mm steps gives 5 slices, one more than were supplied.
                Assert.Equal(5, VolumeMeasurerUtility.interpolatedSliceStack(series).getInputs().Length);
            });
        }

        [Fact]
        public void SliceResampledBetweenUnevenlySpacedSlicesLiesOnTheStacksAxis()
        {
            Ui.Call(() =>
            {
                // slices at 0, 1, 2 and 4 mm: the slice resampled at 3 mm lies over the others, its origin (0, 0, 3)
                DataSet series = Named("volume:Series", "0"), volume = Named("volume:Volume", "0");
                Render(Slices(0, 1, 2, 4), Rendered(series, volume, "REFORMAT", 8, 16, new[] { 7.5, 5, 2 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 }));
                Pump(500);
                // Input 3 is the slice at 3 mm, the one with no original. Frame element 0 is taken
                // as its origin, and it should lie on the stack axis at (0, 0, 3).
                lornevia.toolkit.utility.Vector origin = VolumeMeasurerUtility.interpolatedSliceStack(series).getInputs()[3].getFrame()[0];
                Assert.Equal(new double[] { 0, 0, 3 }, new[] { origin.x(), origin.y(), origin.z() });
            });
        }

        [Fact]
        public void TotalVolumeDeviationCountsTheVoxelsOfTheRangesTopDensity()
        {
            Ui.Call(() =>
            {
                // five voxels of density 0 and five of 10, the range 0-10: mean 5, sample deviation sqrt(250 / 9)
                lornevia.toolkit.imaging.Measure3.Reply.HistogramReply reply = new lornevia.toolkit.imaging.Measure3.Reply.HistogramReply(0, 10, 1, 11);
                reply.fscalar = 1;
                // Five voxels each at densities 0 and 10: mean (0 + 50) / 10 = 5. The squared
                // deviations sum to 10 x 25 = 250, and the sample variance divides by n - 1 = 9.
                reply.bins[0] = reply.bins[10] = 5;
                VolumeMeasurerUtility.TotalVolumeMeasurer measurer = new VolumeMeasurerUtility.TotalVolumeMeasurer(null);
                VolumeMeasurerUtility.Reply.Statistics statistics = measurer.calculate(new Measurer3D.Reply.Histogram(reply),
                    new VolumeMeasurerUtility.VolumeMeasurer.QueryToken(measurer, null, new double[] { 0, 10 }, true));
                Assert.Equal(5, statistics.getMean(), 6);
                Assert.Equal(Math.Sqrt(250.0 / 9), statistics.getStandardDeviation(), 6);
            });
        }

        [Fact]
        public void FuzzyRegionGrowClipsQualityVolumeIsBoundedToTheSeriesExtents()
        {
            Ui.Call(() =>
            {
                // a tissue clipped by a fuzzy region grow, on the volume before its slices come: its quality volume spans
                // the 16x16x8 stack
                DataSet series = Named("volume:Series", "0"), volume = Named("volume:Volume", "0");
                // The clip is added to a tissue, and the tissue to the volume, before Render
                // supplies the slices. So the clip exists before the volume has any extents.
                DataSet tissue = ContextBroker.infospace().createDataSet("volume:Classification");
                DataSet clip = ContextBroker.infospace().createDataSet("volume:FuzzyRegionGrowClip");
                tissue.add(537350791, clip);
                volume.add(Classification, tissue);
                Render(Slices(0, 1, 2, 3, 4, 5, 6, 7), Rendered(series, volume, null, 32, 32, new[] { 7.5, 7.5, 3.5 }, new double[] { 0, 0, 1 }, new double[] { 0, 1, 0 }));
                Pump(500);
                ContextAspectFactory context = (ContextAspectFactory)ContextBroker.bindToObject("#VolumeContext");
                // Aspect 2 of the clip is read as a binary volume. Its bounding box must match the
                // stack's extents (0-15, 0-15, 0-7) once the slices arrive.
                lornevia.toolkit.utility.Extents box = ((lornevia.toolkit.imaging.BinaryVolume)clip.aspects(context).get(2)).getBoundingBox();
                Assert.Equal(new double[] { 0, 0, 0, 15, 15, 7 }, new[] { box.getCorner().x(), box.getCorner().y(), box.getCorner().z(), box.getOtherCorner().x(), box.getOtherCorner().y(), box.getOtherCorner().z() });
            });
        }

        [Fact]
        public void ResetterTakesAnObliqueImageWhosePlaneHasNoDirectionsYet()
        {
            Ui.Call(() =>
            {
                // an image of no view type (so oblique) without a base plane yet, its series without geometry yet
                DataSet image = ContextBroker.infospace().createDataSet(Dicom.Image);
                // Only rows and columns are set; the image has no render, view type or base plane.
                image.setAt(Dicom.rows, 0, 8);
                image.setAt(Dicom.columns, 0, 8);
                DataViewlet view = new DataViewlet();
                view.put((DataNode)image, SoftcopyPresentation.derive((DataNode)image));
                // The Resetter gets a fresh renderer and a viewlet holding just this image.
                lornevia.application.imaging.utilities.Resetter resetter = new lornevia.application.imaging.utilities.Resetter(new Renderer3D(), view);
                resetter.resetAllVOIGLTrafo();
                resetter.resetOrientation(image);
                // Resetting orientation must not invent a normal for a plane that had no
                // directions.
                Assert.False(lornevia.application.imaging.utilities.Resetter.getBasePlane(image).contains(Normal));
            });
        }

        [Fact]
        public void SeriesDensityRangeSpansItsSlicesStoredRangesThroughTheirRescale()
        {
            Ui.Call(() =>
            {
                // three slices declaring their smallest and largest stored values, rescaled by 1000 - stored
                DataViewlet slices = Slices(0, 1, 2);
                // Per-slice stored ranges, applied in the viewlet's iteration order. Across the
                // three slices the smallest is 10 and the largest 1200.
                int[][] ranges = { new[] { 40, 900 }, new[] { 10, 700 }, new[] { 60, 1200 } };
                int i = 0;
                for (java.util.Iterator it = slices.content().iterator(); it.hasNext(); i++)
                {
                    DataSet image = (DataSet)it.next();
                    image.setAt(Dicom.smallestImagePixelValue, 0, ranges[i][0]);
                    image.setAt(Dicom.largestImagePixelValue, 0, ranges[i][1]);
                    // Intercept 1000 with slope -1 maps stored s to 1000 - s. This reverses order,
                    // so the stored maximum becomes the modality minimum.
                    image.setAt(Dicom.rescaleIntercept, 0, 1000.0);
                    image.setAt(Dicom.rescaleSlope, 0, -1.0);
                }
                DataSet series = Named("volume:Series", "0"), volume = Named("volume:Volume", "0");
                Render(slices, Rendered(series, volume, "REFORMAT", 8, 16, new[] { 7.5, 5, 1 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 }));
                Pump(500);
                ContextAspectFactory context = (ContextAspectFactory)ContextBroker.bindToObject("#VolumeContext");

                // stored: the smallest and largest of all slices; modality: the same through the falling rescale
                Assert.Equal(new[] { 10 }, (int[])series.aspects(context).get(7));
                Assert.Equal(new[] { 1200 }, (int[])series.aspects(context).get(8));
                Assert.Equal(new[] { 1000 - 1200 }, (int[])series.aspects(context).get(12));
                Assert.Equal(new[] { 1000 - 10 }, (int[])series.aspects(context).get(13));
            });
        }

        [Fact]
        public void ClassificationEditorColourDialogAndBrowsersOpenOnAVolume()
        {
            Ui.Call(() =>
            {
                DataSet series = Named("volume:Series", "0"), volume = Named("volume:Volume", "0");
                DataSet vr = Rendered(series, volume, null, 32, 32, new[] { 7.5, 7.5, 3.5 }, new double[] { 0, 0, 1 }, new double[] { 0, 1, 0 });
                // The output viewlet is kept so that the image browser can be connected to it
                // later in the test.
                DataViewlet output = Render(Slices(0, 1, 2, 3, 4, 5, 6, 7), vr);
                // one red tissue, transparent at density 0 and opaque at 1000
                DataSet tissue = ContextBroker.infospace().createDataSet("volume:Classification");
                tissue.setAt(Config.name, 0, "bone");
                tissue.set(537350784, new double[] { 0, 1, 1000, 1 });
                tissue.set(537350785, new double[] { 0, 0, 1000, 0 });
                tissue.set(537350786, new double[] { 0, 0, 1000, 0 });
                tissue.set(537350787, new double[] { 0, 0, 1000, 1 });
                volume.set(537350752, new[] { 0, 1000 });
                volume.add(Classification, tissue);
                // The form sits at screen origin so the editor is visible on screen, where the
                // screenshot below copies it from.
                Form form = new Form { ClientSize = new Size(700, 480), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
                form.Show();

                // the classification editor draws the tissue's opacity curve in its colour
                ClassificationEditor editor = new ClassificationEditor();
                editor.setVolumeModel(volume);
                editor.Dock = DockStyle.Left;
                form.Controls.Add(editor);
                Pump(300);
                int red = 0;
                // Captures the editor's on-screen pixels and counts strongly red ones (R over 150,
                // G and B under 80). More than 100 is taken as the tissue curve having been drawn.
                using (Bitmap shot = new Bitmap(editor.Width, editor.Height))
                {
                    using (Graphics g = Graphics.FromImage(shot))
                        g.CopyFromScreen(editor.PointToScreen(Point.Empty), Point.Empty, shot.Size);
                    for (int y = 0; y < shot.Height; y++)
                        for (int x = 0; x < shot.Width; x++)
                        {
                            Color c = shot.GetPixel(x, y);
                            if (c.R > 150 && c.G < 80 && c.B < 80)
                                red++;
                        }
                }
                Assert.True(red > 100, "no tissue curve drawn");
                // the pointer rests on it (its hover) and moves on: the tooltip's timer raises nothing
                Cursor.Position = editor.PointToScreen(new Point(editor.Width / 2, editor.Height / 2));
                Pump(700);
                InteractionTests.Send(editor, 0x200, 0, (editor.Height / 2 << 16) | (editor.Width / 2));
                Pump(300);
                // The cursor is moved to the screen's bottom-right corner, off the editor.
                Cursor.Position = new Point(Screen.PrimaryScreen.Bounds.Right - 1, Screen.PrimaryScreen.Bounds.Bottom - 1);

                // its colour dialog opens with the tissue's colours (and is taken as it stands)
                java.awt.Color[] shown = null;
                // The timer starts before changeClassificationColor. While that call is showing
                // the dialog, the timer polls every 200 ms for a visible MultiColorDialog, records
                // its colours and closes it with OK. If no dialog appears, shown stays null and
                // the NotNull assertion fails.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    MultiColorDialog dialog = Application.OpenForms.OfType<MultiColorDialog>().FirstOrDefault(d => d.Visible);
                    if (dialog == null)
                        return;
                    timer.Stop();
                    shown = dialog.getNodeColors();
                    dialog.DialogResult = DialogResult.OK;
                };
                timer.Start();
                editor.changeClassificationColor(tissue);
                Assert.NotNull(shown);
                // Each node colour must be pure red, (255, 0, 0).
                Assert.All(shown, c => Assert.Equal(new[] { 255, 0, 0 }, new[] { c.getRed(), c.getGreen(), c.getBlue() }));

                // the image browser lists the rendered image and its tissue
                ImageBrowser images = new ImageBrowser();
                // The browser gets the same one-activation model as Render's, activating position
                // 0 of the rendered output.
                images.port(BaseBrowser.DATA).connect("0", output);
                DataSet browse = ContextBroker.infospace().createDataSet(Config.Element);
                DataSet activation = ContextBroker.infospace().createDataSet(Config.Activation);
                activation.setAt(Config.pin, 0, "0");
                activation.set(Config.point, new[] { 0 });
                browse.add(Config.activation, activation);
                images.setModel(browse);
                form.Controls.Add((Control)images.getControl());
                // Exactly one TreeView is expected inside the browser's control; Single throws
                // otherwise.
                TreeView tree = ((Control)images.getControl()).Controls.OfType<TreeView>().Single();
                Assert.Contains("bone", Texts(tree.Nodes));

                // the protocol browser lists a protocol's CT image and its new tissue
                ProtocolContext protocol = new ProtocolContext();
                // The protocol gets one CT image before the browser is connected to it.
                protocol.createImage("CT", true);
                ProtocolBrowser protocols = new ProtocolBrowser();
                protocols.port(BaseBrowser.PROTOCOL).connect(protocol);
                protocols.setModel(ContextBroker.infospace().createDataSet(Config.Element));
                ((DataSet)protocols.getModel().select(".//config:Property[config:name='#modality']")[0]).setAt(Config.value, 0, "CT");
                TreeView protocolTree = ((Control)protocols.getControl()).Controls.OfType<TreeView>().Single();
                // Texts flattens the tree in pre-order, so the nesting reads modality, then
                // protocol, then tissue.
                Assert.Equal(new[] { "CT", "new protocol", "new tissue" }, Texts(protocolTree.Nodes));
                form.Close();
            });
        }

        [Fact]
        public void ClassificationEditorOnAVolumeWithoutTissuesFindsNoneToGetOrRemove()
        {
            Ui.Call(() =>
            {
                ClassificationEditor editor = new ClassificationEditor();
                editor.setVolumeModel(Named("volume:Volume", "0"));
                // With no tissues, index 0 yields null, and removing a tissue that was never added
                // returns false.
                Assert.Null(editor.getClassification(0));
                Assert.False(editor.removeClassification(ContextBroker.infospace().createDataSet("volume:Classification")));
            });
        }

        /// <summary>
        /// Counts every call to updateUI and updateConfig, so a test can tell whether the editor
        /// still reacts to changes.
        /// </summary>
        private sealed class CountingClassificationEditor : ClassificationEditor
        {
            public int updates;
            public override void updateUI() { updates++; base.updateUI(); }
            public override void updateConfig(java.util.Vector propertyPaths) { updates++; base.updateConfig(propertyPaths); }
        }

        [Fact]
        public void DisposedClassificationEditorNoLongerFollowsItsVolumeOrConfig()
        {
            Ui.Call(() =>
            {
                DataSet volume = Named("volume:Volume", "0");
                CountingClassificationEditor editor = new CountingClassificationEditor();
                editor.setVolumeModel(volume);
                editor.dispose();
                // The count is reset after dispose, so only calls caused by the two changes below
                // are counted.
                editor.updates = 0;
                volume.set(537350752, new[] { 0, 1000 });
                ((DataSet)editor.getModel().select(".//config:Property[config:name='#Scale'][1]")[0]).set(1074221075, new[] { 0, 500 });
                Assert.Equal(0, editor.updates);
            });
        }

        [Fact]
        public void MprPlaneSpanAlongATiltedNormalIsTheStacksChordThroughThePlane()
        {
            Ui.Call(() =>
            {
                // a plane through (5, 5, 5) of a stack spanning 0-10 mm on each axis, its normal tilted (0.6, 0, 0.8):
                // the normal's line meets the faces z = 0 and z = 10 at -6.25 and 6.25, a span of 12.5
                DataSet series = Named("volume:Series", "span"), volume = Named("volume:Volume", "span");
                DataSet image = Rendered(series, volume, "REFORMAT", 8, 8, new double[] { 5, 5, 5 }, new double[] { 0.6, 0, 0.8 }, new double[] { 0, 1, 0 });
                ContextAspectFactory context = (ContextAspectFactory)ContextBroker.bindToObject("#VolumeContext");
                // The extents are written straight into the series aspect (0-10 mm on each axis),
                // with no slices or rendering.
                series.aspects(context).set(5, new double[] { 0, 0, 0, 10, 10, 10 });
                lornevia.application.imaging.utilities.MPRPlaneMgr planes = new lornevia.application.imaging.utilities.MPRPlaneMgr();
                // Along the normal (0.6, 0, 0.8) from (5, 5, 5), z reaches 0 and 10 at t = -6.25
                // and 6.25. x would only reach its faces at t = ±8.33, so z limits the span: 12.5.
                planes.calBasePlaneCenter((DataNode)image, 0);
                Assert.Equal(12.5, planes.tSpan, 6);
            });
        }

        [Fact]
        public void TissueOverlayOpacityIsScaledOnceByTheCurvesPeak()
        {
            // a tissue curve rising to 0.5 and falling to 0.25 before it ends: its peak becomes 1, the rest keeps its ratio
            lornevia.imaging.overlay.OverlayOpacity.OpacityMap.PwlVector map = new lornevia.imaging.overlay.OverlayOpacity.OpacityMap.PwlVector(4);
            // Four points, with the peak of 0.5 at 100.
            foreach (float[] point in new[] { new float[] { 0, 0 }, new float[] { 100, 0.5f }, new float[] { 200, 0.25f }, new float[] { 300, 0 } })
                map.add(new lornevia.imaging.overlay.OverlayOpacity.OpacityMap.PwlElement(point[0], point[1]));
            // Dividing by the peak of 0.5 doubles each value: 0, 1, 0.5, 0.
            lornevia.imaging.overlay.OverlayOpacity.OpacityMap.normalizedMap(map);
            Assert.Equal(new[] { 0f, 1f, 0.5f, 0f }, Enumerable.Range(0, 4).Select(i => map.getPwl(i).getFx()).ToArray());
        }

        /// <summary>
        /// Returns each node's text followed, recursively, by those of its children, which is
        /// depth-first pre-order.
        /// </summary>
        private static string[] Texts(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n.Text }.Concat(Texts(n.Nodes))).ToArray();
        }

        [Fact]
        public void ProtocolBrowserGivenItsModalityBeforeItsProtocolListsTheProtocolOnceConnected()
        {
            Ui.Call(() =>
            {
                // the browser's model names the modality first; the protocol port connects after it
                ProtocolContext protocol = new ProtocolContext();
                protocol.createImage("MR", true);
                ProtocolBrowser protocols = new ProtocolBrowser();
                protocols.setModel(ContextBroker.infospace().createDataSet(Config.Element));
                ((DataSet)protocols.getModel().select(".//config:Property[config:name='#modality']")[0]).setAt(Config.value, 0, "MR");
                // The protocol port is connected after the modality is set, the reverse of the
                // order in the earlier browser test.
                protocols.port(BaseBrowser.PROTOCOL).connect(protocol);
                TreeView protocolTree = ((Control)protocols.getControl()).Controls.OfType<TreeView>().Single();
                // The tree must still list the MR protocol and its tissue, in the same pre-order
                // as before.
                Assert.Equal(new[] { "MR", "new protocol", "new tissue" }, Texts(protocolTree.Nodes));
            });
        }

        [Fact]
        public void SliceTakenOutOfTheSeriesLeavesItsVolume()
        {
            Ui.Call(() =>
            {
                // the first test's coronal plane through row 5: its row 7 is slice 7, until that slice leaves the series
                DataSet series = Named("volume:Series", "0"), volume = Named("volume:Volume", "0");
                // The same MPR as the first test: pixel (r, c) = 100 r + 65 - c.
                DataSet mpr = Rendered(series, volume, "REFORMAT", 8, 16, new[] { 7.5, 5, 3.5 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 });
                DataViewlet slices = Slices(0, 1, 2, 3, 4, 5, 6, 7);
                Render(slices, mpr);
                Pump(500);
                ContextAspectFactory context = (ContextAspectFactory)ContextBroker.bindToObject("#VolumeContext");
                Assert.Equal(new[] { 8 }, (int[])series.aspects(context).get(20));
                Measurer measurer = new Measurer();
                // Row 7, column 0 is slice 7: 700 + 50 + 15 = 765.
                Assert.Equal(100 * 7 + 50 + 15, measurer.pixelValue(mpr, 7, 0), 6);
                DataNode last = null;
                for (java.util.Iterator it = slices.content().iterator(); it.hasNext(); )
                {
                    DataNode image = (DataNode)it.next();
                    // The slice to remove is found by its z position of 7, as set by Slices.
                    if (((double[])image.get(Dicom.imagePositionPatient).toArray())[2] == 7)
                        last = image;
                }
                // Removing a slice from the viewlet is the change the volume must follow; after
                // the pump the count drops from 8 to 7.
                slices.remove(last);
                Pump(500);
                Assert.Equal(new[] { 7 }, (int[])series.aspects(context).get(20));
                // slice 6 stays; beyond it the plane is outside the stack (0)
                Assert.Equal(100 * 6 + 50 + 15, measurer.pixelValue(mpr, 6, 0), 6);
                Assert.Equal(0, measurer.pixelValue(mpr, 7, 0), 6);
            });
        }
    }
}
