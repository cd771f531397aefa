/*
 * Covers the imaging layer: Part10.Write writes a monochrome Part 10 file, Image reads it through
 * DcmReader into a new DataCluster and returns its first node, and the tests build presentations,
 * annotations, viewers and interactors on that node. The static constructor must run first,
 * because it replaces the default infospace, fills the DICOM licence field and sets the imaging
 * server address. Every test that builds viewers or ports does so inside OnUiThread. The viewer
 * test reads pixels back from the screen. The measurement tests compare with closed-form values,
 * and the rest check model entries after ports are wired.
 */
using System;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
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
    /// 2D imaging through the imaging context the program binds ("#ImagingContext"), whose
    /// toolkit connection starts the imaging server (prserver.exe, the stand-in) on a free port named by the
    /// context's setting. Images are Part 10 files the tests write and the DICOM reader reads (just behind
    /// DicomContext's licence check, primed as getContext leaves it once the licence is granted).
    /// </summary>
    public class ImagingTests
    {
        /// <summary>
        /// The side length of every test image in pixels. Centre column 32 and unit h/Size in the
        /// viewer test both follow from it.
        /// </summary>
        private const int Size = 64;

        static ImagingTests()
        {
            // DataSpace becomes the default infospace, so every ContextBroker.infospace() call in
            // these tests creates data sets there.
            ContextBroker.supersede(ContextBroker.DEFAULT_INFOSPACE, java.lang.Class.FromType(typeof(DataSpace)));
            // GetUninitializedObject makes a License without running any constructor. Storing it
            // in the private static dicomLic field means the reader finds a licence already
            // present.
            typeof(DicomContext).GetField("dicomLic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
            lornevia.toolkit.Connection.notify(new lornevia.toolkit.Connection.DefaultInvokeListener());
            Ui.Call(() => { });
            // The imaging server address is set only when absent, so an address given from outside
            // the tests wins over a new free port.
            if (java.lang.System.getProperty("lornevia/imaging/ImagingContext.imaging") == null)
                java.lang.System.setProperty("lornevia/imaging/ImagingContext.imaging", "localhost:" + FreePort());
        }

        /// <summary>
        /// The port is released before returning, so the imaging server can bind it when the
        /// context starts it.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A 64x64 12-bit image of 0.5 mm pixels: value(x, y) in the pixel of column x, row y.</summary>
        internal static DataNode Image(Func<int, int, int> value)
        {
            // Pixels are stored row by row: the value for column x, row y goes to index y * 64 +
            // x. For example x = 3, y = 2 gives index 131.
            ushort[] pixels = new ushort[Size * Size];
            for (int y = 0; y < Size; y++)
                for (int x = 0; x < Size; x++)
                    pixels[y * Size + x] = (ushort)value(x, y);
            // The file gets instance 0 and a default window of centre 500, width 1000. The viewer
            // test relies on that window.
            string file = Part10.Write("1.2.3.4.5", 0, Size, Size, pixels, "500", "1000");
            DataCluster cluster = new DataCluster(ContextBroker.infospace());
            new DcmReader().read(cluster, file);
            // The new cluster holds only what this one file produced, so its first content node is
            // the image.
            return (DataNode)cluster.content().iterator().next();
        }

        /// <summary>Runs a job on the tests' UI thread (see <see cref="Ui"/>), which owns the program's postmaster.</summary>
        private static void OnUiThread(Action job)
        {
            Ui.Call(job);
        }

        /// <summary>Pumps messages until the condition holds (or the time is up).</summary>
        private static bool Until(Func<bool> condition, int seconds)
        {
            // The deadline uses wall-clock time. Application.DoEvents runs before each check so
            // that work queued for this thread's message loop can finish.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                if (condition())
                    return true;
                Thread.Sleep(50);
            }
            // One last check after the deadline catches a condition that became true during the
            // final sleep.
            return condition();
        }

        /// <summary>What the screen shows of a control (its client area).</summary>
        private static Bitmap Screenshot(Control control)
        {
            // CopyFromScreen copies what is actually on the screen, so the control must be shown
            // and uncovered; a window on top would be captured instead.
            Bitmap shot = new Bitmap(control.ClientSize.Width, control.ClientSize.Height);
            using (Graphics g = Graphics.FromImage(shot))
                g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, shot.Size);
            return shot;
        }

        /// <summary>
        /// fx and fy are fractions of the bitmap's size. For example, 0.5 on a 300-pixel width
        /// reads column 150. The grey level is the plain mean of R, G and B.
        /// </summary>
        private static int Grey(Bitmap shot, double fx, double fy)
        {
            Color c = shot.GetPixel((int)(fx * shot.Width), (int)(fy * shot.Height));
            return (c.R + c.G + c.B) / 3;
        }

        [Fact]
        public void ViewerShowsTheImageThroughItsWindowLevelZoomPanAndTextOverlay()
        {
            // a bright square (900) in the middle quarter of a dark image (100)
            DataNode image = Image((x, y) => x >= 24 && x < 40 && y >= 24 && y < 40 ? 900 : 100);
            OnUiThread(() =>
            {
                // A fixed place at the screen origin keeps the form where Screenshot can capture
                // it.
                Form form = new Form { ClientSize = new Size(300, 280), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
                FormsViewer viewer = new FormsViewer { Dock = DockStyle.Fill };
                form.Controls.Add(viewer);
                viewer.port(FormsViewer.MODEL).connect(Viewer.Model.template());
                viewer.port(FormsViewer.DATA).connect("0", new DataViewlet());
                // an activator port, as a viewable joined onto the viewer gives it, with the patient's name on it
                viewer.addPort(new Port.Definition(FormsViewer.ACTIVATOR, true));
                lornevia.imaging.activator.Demographic demographic = new lornevia.imaging.activator.Demographic();
                DataSet model = lornevia.imaging.activator.Demographic.Model.template();
                ((DataSet)model.select(".//activator:Line")[0]).set(Config.value, new[] { "Patient {0}", "dicom:patientName" });
                demographic.setModel(model);
                form.Show();
                // The image goes in with its derived presentation inside one beginUpdate/endUpdate
                // pair, so the viewer receives the pair together.
                DataNode presentation = SoftcopyPresentation.derive(image);
                DataViewlet viewlet = (DataViewlet)viewer.port(FormsViewer.DATA).pin(0).wire();
                viewlet.beginUpdate();
                viewlet.clear();
                viewlet.put(image, presentation);
                viewlet.endUpdate();
                viewer.port(FormsViewer.ACTIVATOR).connect("Demographic", demographic);

                // the cell's screen window is drawn in the window of its image area
                Control area = null;
                // The screen window only exists once the render source hands out its cookie.
                // Polling until the area is wider than 100 pixels waits for the control to be
                // created and laid out.
                Assert.True(Until(() =>
                {
                    lornevia.toolkit.imaging.ScreenWindow window = viewer.portal.getRenderSource()?.getCookie(0) as lornevia.toolkit.imaging.ScreenWindow;
                    area = window == null ? null : Control.FromHandle((IntPtr)window.getWindowHandle());
                    return area != null && area.Width > 100;
                }, 20), "no screen window");
                // With h = 256, unit is 4, so image column 44 lands 48 screen pixels right of the
                // area's centre.
                double w = area.ClientSize.Width, h = area.ClientSize.Height, unit = h / Size;
                // column x, row y of the image (scaled to fit the square image into the area's height)
                Func<Bitmap, double, double, int> at = (shot, x, y) => Grey(shot, (w / 2 + (x - 32) * unit) / w, (h / 2 + (y - 32) * unit) / h);

                // window centre 500, width 1000: 100 shows as 26, 900 as 229 (PS3.3 C.11.2.1.2)
                Assert.True(Until(() => { using (Bitmap s = Screenshot(area)) return Math.Abs(at(s, 32, 32) - 229) <= 3 && Math.Abs(at(s, 12, 32) - 26) <= 3; }, 30), "image not shown");
                using (Bitmap shot = Screenshot(area))
                {
                    // Column 44 lies outside the bright square (columns 24–39), so it must show
                    // the dark level near 26.
                    Assert.InRange(at(shot, 44, 32), 23, 29);
                    // the demographic text at the top left of the cell
                    int bright = 0;
                    // The square sits in the middle of the image, so bright pixels in the top 16
                    // rows of the left half can only be overlay text.
                    for (int y = 0; y < 16; y++)
                        for (int x = 0; x < w / 2; x++)
                            if (shot.GetPixel(x, y).R > 200)
                                bright++;
                    Assert.True(bright > 20, "no text overlay");
                }

                // window/level as the W/L tool sets it: centre 100, width 200 shows 100 as 128 and 900 as white
                DataSet voi = presentation.getDataSetAt(Dicom.softcopyVoiLutSequence, 0, null);
                voi.setAt(Dicom.windowCenter, 0, "100");
                voi.setAt(Dicom.windowWidth, 0, "200");
                // With centre 100, width 200, pixel 100 gives (0.5 / 199 + 0.5) × 255 ≈ 128.1.
                // Pixel 900 lies above 99.5 + 99.5 = 199 and shows as 255.
                Assert.True(Until(() => { using (Bitmap s = Screenshot(area)) return Math.Abs(at(s, 12, 32) - 128) <= 3 && at(s, 32, 32) >= 252; }, 20), "window/level not applied");

                // zoom (the displayed area shrinks by 16 pixels each side) and pan (8 pixels to the right)
                GeomTrafo trafo = new GeomTrafo(presentation.getDataSetAt(Dicom.displayedAreaSelectionSequence, 0, null),
                    presentation.getDataSetAt(Dicom.spatialTransformationSequence, 0, null));
                // Shrinking the displayed area by 16 on each side leaves 32 of the 64 pixels, so
                // each image pixel spans two screen units.
                trafo.zoom(16f);
                // twice the size: what was 6 pixels right of the centre (in the square) now lies 12 pixels out
                Assert.True(Until(() => { using (Bitmap s = Screenshot(area)) return at(s, 44, 32) >= 252 && Math.Abs(at(s, 52, 32) - 128) <= 3; }, 20), "zoom not applied");
                trafo.pan(new java.awt.geom.Point2D.Double(8, 0));
                // the image moves right by 8 of its pixels (16 at this zoom): the square's left part now lies right of the centre
                Assert.True(Until(() => { using (Bitmap s = Screenshot(area)) return Math.Abs(at(s, 14, 32) - 128) <= 3 && at(s, 52, 32) >= 252; }, 20), "pan not applied");
                form.Close();
            });
        }

        /// <summary>A presentation of the image with one graphic annotation holding the given graphics.</summary>
        internal static DataSet Annotated(DataNode image, params DataSet[] graphics)
        {
            // Every graphic goes into one annotation on the "MEASURE" layer, in the order given.
            DataSet presentation = SoftcopyPresentation.derive(image);
            DataSet annotation = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
            annotation.setAt(Dicom.graphicLayer, 0, "MEASURE");
            foreach (DataSet graphic in graphics)
                annotation.add(Dicom.graphicObjectSequence, graphic);
            presentation.add(Dicom.graphicAnnotationSequence, annotation);
            ((ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext")).bind(presentation);
            return presentation;
        }

        /// <summary>A graphic in image pixels (column, row pairs).</summary>
        internal static DataSet Graphic(string type, params float[] points)
        {
            DataSet graphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
            graphic.setAt(Dicom.graphicAnnotationUnits, 0, "PIXEL");
            graphic.setAt(Dicom.graphicDimensions, 0, 2);
            // Points come as column, row pairs, so the count is half the array length; 4 floats
            // make 2 points.
            graphic.setAt(Dicom.numberOfGraphicPoints, 0, points.Length / 2);
            graphic.set(Dicom.graphicData, points);
            graphic.setAt(Dicom.graphicType, 0, type);
            return graphic;
        }

        [Fact]
        public void DistanceAngleAndRoiStatisticsOfAKnownImage()
        {
            // value = 10 * column + row
            DataNode image = Image((x, y) => 10 * x + y);
            DataSet line = Graphic("POLYLINE", 10, 10, 40, 50);
            DataSet angle = Graphic("ANGLE", 20, 10, 10, 10, 20, 20);
            DataSet roi = Graphic("POLYGON", 10, 20, 20, 20, 20, 30, 10, 30, 10, 20);
            Annotated(image, line, angle, roi);
            Measurer measurer = new Measurer();

            // The line runs 30 across and 40 down, a 3-4-5 triangle, so its length is 50.
            Assert.Equal(50, measurer.length(line), 6);
            // The middle point (10, 10) is the vertex. Its arms point along (10, 0) and (10, 10),
            // which meet at 45°.
            Assert.Equal(45, measurer.angle(angle), 6);
            // the ROI holds the pixels of columns 10-19 and rows 20-29
            Assert.Equal(100, measurer.area(roi), 6);
            // The 10 × 10 square covers columns 10–19 and rows 20–29 (half-open edges), so the
            // count is 100, the same as the area.
            Assert.Equal(100, measurer.pixelCount(image, roi));
            // The mean of 10x + y is 10 × 14.5 + 24.5 = 169.5. The minimum is 10 × 10 + 20 = 120
            // and the maximum is 10 × 19 + 29 = 219.
            Assert.Equal(10 * 14.5 + 24.5, measurer.pixelMean(image, roi), 6);
            Assert.Equal(120, measurer.pixelMinimum(image, roi), 6);
            Assert.Equal(219, measurer.pixelMaximum(image, roi), 6);
            // Columns and rows vary independently, and 10 consecutive integers have population
            // variance 8.25. The variance is therefore 100 × 8.25 + 8.25 = 833.25, and its root is
            // about 28.87.
            Assert.Equal(Math.Sqrt(100 * 8.25 + 8.25), measurer.pixelStandardDeviation(image, roi), 6);
        }

        [Fact]
        public void GraphicTypesAreMeasuredAsTheShapesTheyStandFor()
        {
            DataNode image = Image((x, y) => 10 * x + y);
            // a polyline ending where it starts is a polygon: the pixels of columns 10-19, rows 20-29
            DataSet ring = Graphic("POLYLINE", 10, 20, 20, 20, 20, 30, 10, 30, 10, 20);
            // a polygon constrained to a rectangle is its points' bounding box: columns 1-3, rows 2-6 (not the triangle)
            DataSet rectangle = Graphic("POLYGON", 1, 5, 4, 2, 3, 7);
            rectangle.setAt(Dicom.graphicConstraint, 0, "RECTANGLE");
            // a circle by its centre and a point on its rim (radius 5)
            DataSet circle = Graphic("CIRCLE", 30, 30, 33, 34);
            // an ellipse by its major axis (points 0-1, upright: 20 long) and its minor axis (points 2-3: 10 long)
            DataSet ellipse = Graphic("ELLIPSE", 40, 30, 40, 50, 35, 40, 45, 40);
            Annotated(image, ring, rectangle, circle, ellipse);
            Measurer measurer = new Measurer();

            Assert.Equal(100, measurer.pixelCount(image, ring));
            Assert.Equal(10 * 14.5 + 24.5, measurer.pixelMean(image, ring), 6);
            // The points span x 1–4 and y 2–7, a 3 × 5 box: area 15, with mean 10 × 2 + 4 at
            // centre column 2 and row 4.
            Assert.Equal(15, measurer.area(rectangle), 6);
            Assert.Equal(15, measurer.pixelCount(image, rectangle));
            Assert.Equal(10 * 2 + 4, measurer.pixelMean(image, rectangle), 6);
            // The rim point is 3 across and 4 down from the centre, so the radius is 5 and the
            // area 25π.
            Assert.Equal(25 * Math.PI, measurer.area(circle), 6);
            // Semi-axes 10 and 5 give π × 10 × 5 = 50π.
            Assert.Equal(50 * Math.PI, measurer.area(ellipse), 6);
            // the ellipse lies along its major axis: 10 wide, 20 high
            lornevia.toolkit.utility.Extents extents = measurer.extents(ellipse);
            // Values are rounded to 6 places before comparing, so floating-point noise from the
            // extents does not matter.
            Assert.Equal(new[] { 35.0, 30, 45, 50 }, new[] { extents.getCorner().x(), extents.getCorner().y(), extents.getOtherCorner().x(), extents.getOtherCorner().y() }.Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void ColourMapBlendsEachChannelOnItsOwn()
        {
            // red to blue over the 256 entries: halfway is half red and half blue, no green
            string[] map = lornevia.application.imaging.utilities.Colour.expandMap(new[] { "#FF0000", "#0000FF" });
            // Green is 00 at both ends, so it stays 00 halfway; red and blue each come out at 7F.
            Assert.Equal("#7F007F", map[128]);
        }

        [Fact]
        public void CineWithNoViewerSelectedHasNoCurrentViewer()
        {
            // the cine dialog's play asks this before any viewer was selected, to tell the user so
            Assert.False(new lornevia.application.imaging.utilities.CineControlCore().hasCurrentViewer());
        }

        [Fact]
        public void PersonNameOfSeveralComponentGroupsFormatsItsFirstGroup()
        {
            // five components in the alphabetic group, then an ideographic group
            Assert.Equal("Doe, John", lornevia.application.imaging.utilities.PersonNameEvaluator.formatPersonName("Doe^John^A^Dr^Jr=Do^Jo", "FAMILY_NAME, GIVEN_NAME"));
        }

        [Fact]
        public void LabelOfAnArrowOfOnePointSitsOnThatPoint()
        {
            DataSet arrow = Graphic("POLYLINE", 10, 20);
            arrow.setAt(0x20011071, 0, "ARROW");
            DataSet text = ContextBroker.infospace().createDataSet(Dicom.Text);
            lornevia.application.imaging.utilities.GraphicUtils.setLabelPosition(arrow, text);
            // With one point there is no direction, so the label anchor must be that point, (10,
            // 20).
            Assert.Equal(new float[] { 10, 20 }, (float[])text.get(Dicom.anchorPoint).toArray());
        }

        [Fact]
        public void SingleCellCineLetsGoOfItsInsetWhenItsViewerOrModelGoes()
        {
            OnUiThread(() =>
            {
                // The alias must point to FormsViewer before the cine is created.
                ContextBroker.supersede("VIEWER_ALIAS", java.lang.Class.FromType(typeof(FormsViewer)));
                lornevia.application.imaging.utilities.singlecellcine.SingleCellCine cine = new lornevia.application.imaging.utilities.singlecellcine.SingleCellCine();
                DataSet model = lornevia.application.imaging.utilities.singlecellcine.SingleCellCine.Model.template();
                DataSet site = ContextBroker.infospace().createDataSet("viewer:InsetSite");
                model.setAt(lornevia.application.imaging.utilities.singlecellcine.SingleCellCine.Model.insetSite, 0, site);
                cine.setModel(model);
                FormsViewer viewer = new FormsViewer();
                viewer.port(FormsViewer.MODEL).connect(Viewer.Model.template());
                viewer.addPort(new Port.Definition("Cine"));
                // the inset site (4007,5321) joins the viewer's model while the cine is attached
                Func<int> sites = () => viewer.getModel().contains(1074221857) ? viewer.getModel().sizeOf(1074221857) : 0;
                viewer.port("Cine").connect("cine", cine);
                // The count is checked after attach, detach, re-attach and clearing the model: the
                // site must come and go with each, never piling up.
                Assert.Equal(1, sites());
                viewer.port("Cine").disconnect(cine);
                Assert.Equal(0, sites());
                viewer.port("Cine").connect("cine", cine);
                Assert.Equal(1, sites());
                cine.setModel(null);
                Assert.Equal(0, sites());
            });
        }

        [Fact]
        public void ViewerColourMapKeepsAMapSetWhileTheViewerHasNoScheme()
        {
            OnUiThread(() =>
            {
                FormsViewer viewer = new FormsViewer();
                viewer.port(FormsViewer.MODEL).connect(Viewer.Model.template());
                // the viewer's renderer without a scheme (4007,5205) and without fusion
                DataSet renderer = viewer.getModel().getDataSetAt(1074221312, 0);
                renderer.remove(1074221573);
                renderer.remove(1074221569);
                new lornevia.application.imaging.utilities.ViewerColourMap(viewer).setColourMap(new[] { "#000000", "#FF0000" });
                DataSet scheme = renderer.getDataSetAt(1074221573, 0, null);
                Assert.NotNull(scheme);
                Assert.Equal(new[] { "#000000", "#FF0000" }, (string[])scheme.get(1074221060).toArray());
            });
        }

        [Fact]
        public void ClearingAPresentationPassesOverAnAnnotationOfNoViewer()
        {
            OnUiThread(() =>
            {
                DataNode image = Image((x, y) => x);
                DataSet presentation = SoftcopyPresentation.derive(image);
                // the presentation is shown in a viewer (aspect 809); its one graphic annotation is in none
                presentation.aspects(presentation).set(809, new FormsViewer());
                presentation.add(Dicom.graphicAnnotationSequence, ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation));
                lornevia.application.imaging.utilities.ImageAnnotator.clearGraphicAnnotations(presentation);
                Assert.False(presentation.contains(Dicom.graphicAnnotationSequence));
            });
        }

        [Fact]
        public void ImageAssociatorWaitsForAnInputImage()
        {
            OnUiThread(() =>
            {
                lornevia.application.imaging.utilities.ImageAssociator.Infoset.init();
                lornevia.application.imaging.utilities.ImageAssociator associator = new lornevia.application.imaging.utilities.ImageAssociator();
                DataSet model = ContextBroker.infospace().createDataSet("imageassociator:ImageAssociator");
                DataSet association = ContextBroker.infospace().createDataSet("imageassociator:Association");
                association.setAt(lornevia.application.imaging.utilities.ImageAssociator.Model.Association.pinIn, 0, "in");
                association.setAt(lornevia.application.imaging.utilities.ImageAssociator.Model.Association.pinOut, 0, "out");
                model.add(lornevia.application.imaging.utilities.ImageAssociator.Model.association, association);
                associator.setModel(model);
                DataNode outImage = Image((x, y) => x);
                DataViewlet input = new DataViewlet(), output = new DataViewlet();
                output.put(outImage, SoftcopyPresentation.derive(outImage));
                associator.port(lornevia.application.imaging.utilities.ImageAssociator.DATA).connect("out", output);
                // the input view holds no image yet
                associator.port(lornevia.application.imaging.utilities.ImageAssociator.DATA).connect("in", input);
                DataNode inImage = Image((x, y) => y);
                input.put(inImage, SoftcopyPresentation.derive(inImage));
                // Setting the model to null and back rebuilds the association, now that the input
                // has an image.
                associator.setModel(null);
                associator.setModel(model);
                // The input image's aspect under the association key must be exactly the output
                // image.
                Assert.Same(outImage, inImage.aspects(inImage).get(lornevia.application.imaging.utilities.ImageAssociator.Model.association));
            });
        }

        [Fact]
        public void ViewerWhoseModelIsConnectedAgainFollowsItsLayout()
        {
            OnUiThread(() =>
            {
                FormsViewer viewer = new FormsViewer();
                DataSet model = Viewer.Model.template();
                viewer.port(FormsViewer.MODEL).connect(model);
                viewer.port(FormsViewer.MODEL).disconnect(model);
                // with no model a point lies in no cell
                Assert.Equal(-1, viewer.pointToCell(new DataPoint(new int[] { 0 })));
                viewer.port(FormsViewer.MODEL).connect(model);
                // the outline (4007,5011) of the model's layout (4007,5101) set to three cells
                model.getDataSetAt(1074221313, 0).setAt(1074221073, 0, "3x1/0");
                Assert.Equal(3, viewer.cellCount());
            });
        }

        [Fact]
        public void CineSynchronizerTakesAViewerWithoutCineAndStillStartsTheOthers()
        {
            OnUiThread(() =>
            {
                CineSynchronizer synchronizer = new CineSynchronizer();
                DataSet model = CineSynchronizer.Model.template();
                // its active flag (4007,518F) off
                model.setAt(1074221455, 0, 0);
                synchronizer.port(CineSynchronizer.Model.DATA).connect(model);
                // a viewer whose renderer (4007,5100) has no cine section (4007,5203), then one that has
                FormsViewer bare = new FormsViewer(), other = new FormsViewer();
                bare.port(FormsViewer.MODEL).connect(Viewer.Model.template());
                bare.getModel().getDataSetAt(1074221312, 0).remove(1074221571);
                other.port(FormsViewer.MODEL).connect(Viewer.Model.template());
                // The bare viewer is attached first, so turning the flag on has to pass it without
                // failing before it reaches the other viewer.
                synchronizer.port(CineSynchronizer.Model.PORT_SLAVE).connect("bare", bare);
                synchronizer.port(CineSynchronizer.Model.PORT_SLAVE).connect("other", other);
                model.setAt(1074221455, 0, 1);
                DataSet cine = other.getModel().getDataSetAt(1074221312, 0).getDataSetAt(1074221571, 0);
                Assert.Equal(java.lang.Boolean.TRUE, cine.aspects((Context)ContextBroker.bindToObject("#ImagingContext")).get(12));
            });
        }

        /// <summary>
        /// image() returns the chosen field, so solicit can be tested on any image without a
        /// viewer.
        /// </summary>
        private sealed class Navigator : lornevia.application.imaging.interactors.VolumeNavigator
        {
            public DataNode shown;
            public override DataNode image() { return shown; }
        }

        private sealed class Seeder : lornevia.application.imaging.interactors.MPRSeeder
        {
            public DataNode shown;
            public override DataNode image() { return shown; }
        }

        [Fact]
        public void VolumeOnlyModeIsOfferedOnAVolumeRenderOnlyAndAPlainImageTakesTheOthers()
        {
            OnUiThread(() =>
            {
                Navigator navigator = new Navigator { shown = Image((x, y) => x) };
                DataSet model = ContextBroker.infospace().createDataSet("interactor:Model");
                DataSet mode = ContextBroker.infospace().createDataSet("interactor:Mode");
                mode.setAt(Config.name, 0, "moveThrough");
                model.add(0x400753A2, mode);
                navigator.setModel(model);
                // a plain image (no Render3D) is no volume render
                Assert.Null(navigator.solicit(new[] { "moveThrough" }));
                // a reformat (Render3D of type (2007,5149) REFORMAT) is none either; a volume render is
                DataSet render = ContextBroker.infospace().createDataSet("volume:Render3D");
                render.setAt(0x20075149, 0, "REFORMAT");
                Navigator rendered = new Navigator { shown = Image((x, y) => x) };
                rendered.shown.add(0x20075101, render);
                rendered.setModel(model);
                // The render is attached to the image's own data, so changing its type below
                // changes what solicit sees on the same node.
                Assert.Null(rendered.solicit(new[] { "moveThrough" }));
                render.setAt(0x20075149, 0, "VOLUME");
                Assert.Equal("moveThrough", rendered.solicit(new[] { "moveThrough" }));
                // a mode whose volumeOnly (4007,5399) is n is offered on it, as the MPR seeder's mode
                mode.setAt(0x40075399, 0, "n");
                Assert.Equal("moveThrough", navigator.solicit(new[] { "moveThrough" }));
                Assert.Equal("seed", new Seeder { shown = navigator.shown }.solicit(new[] { "seed" }));
            });
        }

        [Fact]
        public void EdgeEnhancementStaysOnThePresentation()
        {
            OnUiThread(() =>
            {
                DataNode image = Image((x, y) => x);
                DataNode presentation = SoftcopyPresentation.derive(image);
                // Mask 4 and strength 2.5 must end up in the presentation and not in the image.
                lornevia.application.imaging.utilities.ImageUtil.edgeEnhance(image, presentation, 4, 2.5);
                // its preprocessing item (2001,106B): function (2007,5200), mask (2007,5201) and strength (2007,5204 > 520D)
                DataSet preprocessing = presentation.getDataSetAt(0x2001106B, 0, null);
                Assert.NotNull(preprocessing);
                Assert.Equal("enhancedunsharp", preprocessing.getStringAt(0x20075200, 0, ""));
                Assert.Equal(4, preprocessing.getIntAt(0x20075201, 0, 0));
                Assert.Equal(2.5, preprocessing.getDataSetAt(0x20075204, 0).getDoubleAt(0x2007520D, 0, 0));
            });
        }

        [Fact]
        public void InverseTransformTakesAPointBack()
        {
            // a quarter turn about z and a shift, applied as the registration applies them (R * p + t):
            // (1, 0, 0) goes to (10, 21, 30)
            lornevia.application.imaging.utilities.Xform inverse = new lornevia.application.imaging.utilities.Xform(
                new double[] { 0, -1, 0, 1, 0, 0, 0, 0, 1 }, new double[] { 10, 20, 30 }, null).makeInverse();
            double[] r = inverse.getRotation(), t = inverse.getTranslation(), p = { 10, 21, 30 };
            double[] back = new double[3];
            for (int i = 0; i < 3; i++)
                back[i] = r[3 * i] * p[0] + r[3 * i + 1] * p[1] + r[3 * i + 2] * p[2] + t[i];
            Assert.Equal(new double[] { 1, 0, 0 }, back);
        }

        [Fact]
        public void CineScrollerReportsTheCineViewerItScrolls()
        {
            OnUiThread(() =>
            {
                Func<int, string[], FormsViewer> viewer = (count, active) =>
                {
                    FormsViewer v = new FormsViewer();
                    v.port(FormsViewer.MODEL).connect(Viewer.Model.template());
                    // the renderer's (4007,5100) active pins (4007,5202)
                    v.getModel().getDataSetAt(1074221312, 0).set(1074221570, active);
                    DataViewlet data = new DataViewlet();
                    for (int i = 0; i < count; i++)
                    {
                        DataNode image = Image((x, y) => x);
                        data.put(image, SoftcopyPresentation.derive(image));
                    }
                    v.port(FormsViewer.DATA).connect("0", data);
                    v.addPort(new Port.Definition("Scroller"));
                    return v;
                };
                // the cine viewer (3 images on its control pin), and one of 5 whose first active pin is none of its own
                FormsViewer cine = viewer(3, new string[0]), other = viewer(5, new[] { "1", "0" });
                lornevia.application.imaging.utilities.DataIndexer indexer = new lornevia.application.imaging.utilities.DataIndexer(cine);
                Assert.NotNull(indexer.controlIndexer());
                Assert.Null(new lornevia.application.imaging.utilities.DataIndexer(other).controlIndexer());
                // The other viewer has no control indexer, yet it still counts its 5 images.
                Assert.Equal(5, new lornevia.application.imaging.utilities.DataIndexer(other).getNumPoints());
                lornevia.application.imaging.utilities.ScrollerCineSync scroller = new lornevia.application.imaging.utilities.ScrollerCineSync();
                DataSet model = lornevia.application.imaging.utilities.Scroller.Model.template();
                scroller.setModel(model);
                cine.port("Scroller").connect("scroller", scroller);
                other.port("Scroller").connect("scroller", scroller);
                indexer.setOffset(2);
                // Offset 2 is the last of the cine viewer's 3 images, so maximum and current both
                // become 2. The 5-image viewer does not set the maximum.
                Assert.Equal(2, model.getIntAt(lornevia.application.imaging.utilities.Scroller.Model.maximum, 0, -1));
                Assert.Equal(2, model.getIntAt(lornevia.application.imaging.utilities.Scroller.Model.current, 0, -1));
                Assert.Equal(2, indexer.getOffset());
            });
        }

        /// <summary>
        /// A loading cluster (the mirror's source cluster) cleared while the lazy read of an image's pixels has ended on
        /// its loader's thread, and waits for the dispatch thread to merge it, does not take the image back.
        /// </summary>
        [Fact]
        public void ClearedLoadingClusterTakesNoImageBackFromAReadUnderWay()
        {
            string file = Part10.Write("1.2.3.4.7", 0, Size, Size, new ushort[Size * Size], "500", "1000");
            DataCluster read = new DataCluster(ContextBroker.infospace());
            new DcmReader().read(read, file);
            DataNode image = (DataNode)read.content().iterator().next();
            // Dropping the pixel data and recording the file path leaves only a reference, so the
            // pixels must be read again lazily from the file.
            image.remove(Dicom.pixelData);
            image.setAt(Dicom.referencedFilePath, 0, file);
            LoadingCluster cluster = null;
            OnUiThread(() =>
            {
                cluster = new LoadingCluster();
                cluster.beginUpdate();
                cluster.adoptDataNode(image);
                cluster.endUpdate();
                DataNode lazy = (DataNode)cluster.content().iterator().next();
                AbstractLoadMaster.AbstractBulk bulk = (AbstractLoadMaster.AbstractBulk)lazy.getBulkAt(Dicom.pixelData, 0, null);
                cluster.loader().start(java.lang.Thread.NORM_PRIORITY);
                cluster.loader().express(lazy);
                // Waits at most 200 × 50 ms = 10 s for the loader thread to finish reading.
                for (int i = 0; i < 200 && !bulk.isReadDone(); i++)
                    Thread.Sleep(50);
                Assert.True(bulk.isReadDone());
                // The cluster is cleared while this job still runs, so the finished read is
                // cleared before the merge.
                cluster.clear();
            });
            // Sleeping outside OnUiThread lets any pending merge run before the cluster is
            // checked.
            Thread.Sleep(1000);
            OnUiThread(() => Assert.Equal(0, cluster.content().size()));
        }

        [Fact]
        public void TextNumberOfTenMillionKeepsItsExponent()
        {
            // the 12-byte number field a text's position or box is sent to the imaging server in
            System.Reflection.MethodInfo field = typeof(lornevia.toolkit.imaging.Text).GetMethod("double2string",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static, null, new[] { typeof(double) }, null);
            // The result is cast through Array so it works whatever byte element type the method
            // returns. Trailing NULs fill the 12-byte field and are trimmed.
            string sent = Encoding.ASCII.GetString((byte[])(Array)field.Invoke(null, new object[] { 12345678.9 })).TrimEnd('\0');
            // The range only holds if the text keeps its exponent. Digits cut to 12 characters
            // without it would parse to the wrong magnitude.
            Assert.InRange(double.Parse(sent, System.Globalization.CultureInfo.InvariantCulture), 1.2345e7, 1.2346e7);
        }
    }

    /// <summary>Part 10 files of monochrome images (implicit VR little endian), written as a modality would.</summary>
    internal static class Part10
    {
        public static string Write(string sopInstance, int instance, int rows, int columns, ushort[] pixels, string center, string width,
            double[] position = null, string seriesUid = "1.2.3.4", string spacing = "0.5\\0.5")
        {
            // The meta group is built in memory first because its group length element, written
            // first, needs the byte count.
            MemoryStream meta = new MemoryStream();
            Explicit(meta, 0x00020001, "OB", new byte[] { 0, 1 });
            // Meta elements use explicit VR. The transfer syntax UID below selects implicit VR
            // little endian for everything after the meta group.
            Explicit(meta, 0x00020002, "UI", Text(StandardSOPClasses.SCImage, '\0'));
            Explicit(meta, 0x00020003, "UI", Text(sopInstance, '\0'));
            Explicit(meta, 0x00020010, "UI", Text("1.2.840.10008.1.2", '\0'));
            MemoryStream data = new MemoryStream();
            Implicit(data, 0x00080016, Text(StandardSOPClasses.SCImage, '\0'));
            Implicit(data, 0x00080018, Text(sopInstance, '\0'));
            Implicit(data, 0x00080060, Text("OT", ' '));
            Implicit(data, 0x00100010, Text("Doe^Jane", ' '));
            Implicit(data, 0x00100020, Text("PID7", ' '));
            Implicit(data, 0x0020000D, Text("1.2.3", '\0'));
            Implicit(data, 0x0020000E, Text(seriesUid, '\0'));
            Implicit(data, 0x00200013, Text(instance.ToString(), ' '));
            // Position and a fixed orientation are written only when a position is given.
            if (position != null)
            {
                Implicit(data, 0x00200032, Text(string.Join("\\", Array.ConvertAll(position, p => p.ToString(System.Globalization.CultureInfo.InvariantCulture))), ' '));
                Implicit(data, 0x00200037, Text("1\\0\\0\\0\\1\\0", ' '));
            }
            Implicit(data, 0x00280002, new byte[] { 1, 0 });
            Implicit(data, 0x00280004, Text("MONOCHROME2", ' '));
            Implicit(data, 0x00280010, BitConverter.GetBytes((short)rows));
            Implicit(data, 0x00280011, BitConverter.GetBytes((short)columns));
            Implicit(data, 0x00280030, Text(spacing, ' '));
            // Each sample takes 16 bits, 12 of them used, high bit 11, unsigned, matching the 64 ×
            // 64 12-bit images.
            Implicit(data, 0x00280100, new byte[] { 16, 0 });
            Implicit(data, 0x00280101, new byte[] { 12, 0 });
            Implicit(data, 0x00280102, new byte[] { 11, 0 });
            Implicit(data, 0x00280103, new byte[] { 0, 0 });
            Implicit(data, 0x00281050, Text(center, ' '));
            Implicit(data, 0x00281051, Text(width, ' '));
            byte[] bytes = new byte[pixels.Length * 2];
            // BlockCopy copies the ushorts in the machine's byte order, 2 bytes each.
            Buffer.BlockCopy(pixels, 0, bytes, 0, bytes.Length);
            Implicit(data, 0x7FE00010, bytes);
            string path = Path.GetTempFileName();
            using (FileStream file = File.Create(path))
            {
                // The file starts with the 128-byte zero preamble and "DICM", then the group
                // length, then the meta group and the data set.
                file.Write(new byte[128], 0, 128);
                file.Write(Encoding.ASCII.GetBytes("DICM"), 0, 4);
                // The group length is the size of the meta bytes only. "UL" takes the short form:
                // tag 4 + VR 2 + length 2 + value 4 = 12 bytes.
                Explicit(file, 0x00020000, "UL", BitConverter.GetBytes((int)meta.Length));
                meta.WriteTo(file);
                data.WriteTo(file);
            }
            return path;
        }

        internal static byte[] Text(string value, char pad)
        {
            // Values of odd length get one pad byte. For example, "1.2.840.10008.1.2" has 17
            // characters and becomes 18 with a NUL.
            return Encoding.ASCII.GetBytes(value.Length % 2 == 0 ? value : value + pad);
        }

        internal static void Explicit(Stream s, int tag, string vr, byte[] value)
        {
            Tag(s, tag);
            s.Write(Encoding.ASCII.GetBytes(vr), 0, 2);
            // OB uses the long form: 2 reserved zero bytes and a 4-byte length. Other VRs here use
            // a 2-byte length.
            if (vr == "OB")
                s.Write(new byte[2], 0, 2);
            s.Write(vr == "OB" ? BitConverter.GetBytes(value.Length) : BitConverter.GetBytes((short)value.Length), 0, vr == "OB" ? 4 : 2);
            s.Write(value, 0, value.Length);
        }

        internal static void Implicit(Stream s, int tag, byte[] value)
        {
            Tag(s, tag);
            // Implicit elements carry no VR, only the tag and a 4-byte length.
            s.Write(BitConverter.GetBytes(value.Length), 0, 4);
            s.Write(value, 0, value.Length);
        }

        internal static void Tag(Stream s, int tag)
        {
            // The group is written before the element, each as a 2-byte value in machine order.
            // For example, 0x7FE00010 becomes E0 7F 10 00 on a little-endian host.
            s.Write(BitConverter.GetBytes((short)(tag >> 16)), 0, 2);
            s.Write(BitConverter.GetBytes((short)tag), 0, 2);
        }
    }
}
