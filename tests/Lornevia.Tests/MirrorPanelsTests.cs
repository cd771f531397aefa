using System;
using System.Linq;
using System.Windows.Forms;
using lornevia.application.fdm;
using lornevia.application.mirror;
using lornevia.application.mirror.ui.segmentcontrols;
using lornevia.core;
using lornevia.data.model;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The segmentation panel (SegmentControls) of the review page's Segmentation view (the View menu's
    /// Segmentation), as the review protocol places and wires it (the product, the layer controls as layer manager, the
    /// reference and compare viewers and the series dropped on them), on series that the product loaded and that reader
    /// alice contoured on her layer. Its calculator checks the "fdm.base" licence, which the licence stand-in refuses (the
    /// mirror panels' own assembly, which the check let pass, is now the program's one assembly): the panel refuses, and
    /// the tests go on just behind that check. And the contouring tools' segmentation with the product's segmentation
    /// parameters.
    /// </summary>
    public class MirrorPanelsTests : IDisposable
    {
        public MirrorPanelsTests()
        {
            MirrorProductTests.Unbind();
        }

        public void Dispose()
        {
            MirrorProductTests.Unbind();
        }

        private const System.Reflection.BindingFlags Any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;

        private static object Call(object owner, string method, params object[] arguments)
        {
            foreach (System.Reflection.MethodInfo info in owner.GetType().GetMethods(Any))
                if (info.Name == method && info.GetParameters().Length == arguments.Length && (arguments.Length == 0 || info.GetParameters()[0].ParameterType.IsInstanceOfType(arguments[0])))
                    return info.Invoke(owner, arguments);
            throw new MissingMethodException(owner.GetType().Name, method);
        }

        private static void Set(object owner, string field, object value)
        {
            owner.GetType().GetField(field, Any).SetValue(owner, value);
        }

        /// <summary>
        /// What the core's initSegmentation does once its calculator is made: the calculator as its constructor leaves
        /// it past the licence check, the reference's series data, the units and change threshold, the reference's
        /// images (their pixels and alice's contours) started alone, or set as reference and the first compare started.
        /// </summary>
        private static void Granted(SegmentControlsCore core, string units, bool diffusion)
        {
            fDMCalculator calculator = (fDMCalculator)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(fDMCalculator));
            Set(calculator, "listeners", new java.util.ArrayList());
            Set(calculator, "threshold", typeof(fDMCalculator).GetField("defaultThreshold", Any).GetValue(null));
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = (int)typeof(fDMCalculator).GetField("timerInterval", Any).GetValue(null) };
            timer.Tick += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), calculator, "timerTick");
            Set(calculator, "timer", timer);
            Set(core, "m_calculator", calculator);

            Call(core, "getSeriesInfo", core.m_inputDataView1);
            Set(core, "m_units", units);
            Set(core, "m_unitDecimals", 0);
            double threshold = lornevia.util.Preference.getDouble(java.lang.Class.FromType(typeof(SegmentControlsCore)), "DiffusionThreshold", 55.0);
            Set(core, "m_scatterThreshold", threshold);
            calculator.setThreshold(threshold);
            Image[] images = (Image[])Call(core, "getImages", core.m_inputDataView1);
            calculator.addListener(MirrorReportTests.Field<fDMCalculator.ProgressListener>(core, "progressListener"));
            Call(core, "updateSegmentationProgress");
            if (diffusion)
            {
                calculator.setReferenceImages(images);
                Call(core, "startCompare");
            }
            else
                calculator.start(images);
        }

        /// <summary>Alice's contour, the square [4, 12) x [4, 12), on her layer "Lesion" in the image of the view.</summary>
        private static void Contour(lornevia.data.DataView view, int image)
        {
            DataSet annotation = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
            annotation.setAt(lornevia.data.dicom.Dicom.graphicLayer, 0, "Lesion@alice");
            annotation.setAt(lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0, 0);
            annotation.add(lornevia.data.dicom.Dicom.graphicObjectSequence, ImagingTests.Graphic("POLYGON", 4, 4, 12, 4, 12, 12, 4, 12));
            view.presentation(new lornevia.data.DataPoint(image)).add(lornevia.data.dicom.Dicom.graphicAnnotationSequence, annotation);
        }

        /// <summary>
        /// The product with the MR series loaded (one a study, each slice of the value given), alice logged in and her
        /// contour in the first two slices of each, its review page built.
        /// </summary>
        private static IResponse Loaded(out lornevia.application.imaging.viewpage.ProtocolPage page, params int[][] seriesValues)
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MirrorProductTests).TypeHandle);
            string dir = MirrorProductTests.TempDir();
            System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();
            for (int s = 0; s < seriesValues.Length; s++)
            {
                string study = "1.2.826.0.1.3680043.9.7.1" + (s + 1), series = study + ".1";
                for (int i = 0; i < seriesValues[s].Length; i++)
                    files.Add(MirrorProductTests.Image(dir, "MR", study, series, series + "." + (i + 1), i + 1, 16, 16, value: seriesValues[s][i]));
            }
            // The pixel values of the tumour go into text files there.
            lornevia.util.Platform.setSystemProperty("lornevia/application/mirror/ui/segmentcontrols/PixelDataDirectory", dir);
            IResponse product = MirrorReviewTests.Review(files.ToArray(), out page);
            Assert.True(Ui.Until(() => product.getMirrorContext().seriesList().size() == seriesValues.Length), "the series were not loaded");
            Ui.Call(() =>
            {
                for (int s = 0; s < seriesValues.Length; s++)
                {
                    Contour(Review(product, s), 0);
                    Contour(Review(product, s), 1);
                }
            });
            return product;
        }

        /// <summary>
        /// The overlay plane of the image the review viewer shows, made for the overlays (see below), whose updater for alice's
        /// Tumor contour 1 is asked for twice: the plane's graphics show its mask once, the chain holds no second copy.
        /// </summary>
        [Fact]
        public void AnOverlayUpdaterAskedForAgainIsChainedOnce()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            MirrorReviewTests.Review(1, out page);
            lornevia.imaging.viewer.Viewer viewer = Ui.Call(() => page.getCurrentViewer());
            Assert.True(Ui.Until(() => viewer.cell(0).getDataPoint() != null), "the viewer shows no image");
            Assert.True(Ui.Call(() =>
            {
                lornevia.data.DataView view = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
                DataNode image = view.image(new lornevia.data.DataPoint(0));
                ContextAspectFactory factory = (ContextAspectFactory)viewer.context();
                DataSet plane = lornevia.application.mirror.imaging.utilities.OverlayData.getOverlayPlane(factory, image, view.presentation(image), true);
                lornevia.application.mirror.imaging.utilities.OverlayData data = (lornevia.application.mirror.imaging.utilities.OverlayData)plane.getAspect(lornevia.application.mirror.imaging.utilities.OverlayData.context(), 1);
                data.createOverlayPlaneUpdater("Tumor@alice", 1, true);
                data.createOverlayPlaneUpdater("Tumor@alice", 1, true);
                lornevia.toolkit.imaging.Bitplane graphics = (lornevia.toolkit.imaging.Bitplane)plane.aspects(factory).get(1074598152);
                return graphics.getSource() != null && graphics.getModifier() == null;
            }), "the updater's mask is chained twice");
        }

        /// <summary>
        /// The presentation of the image the review viewer shows holds an overlay plane of its own: the overlays get a plane
        /// of their own, which carries their overlay data, and leave that one alone.
        /// </summary>
        [Fact]
        public void TheOverlaysMakeTheirOwnPlaneBesideAnotherOne()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            MirrorReviewTests.Review(1, out page);
            lornevia.imaging.viewer.Viewer viewer = Ui.Call(() => page.getCurrentViewer());
            Assert.True(Ui.Until(() => viewer.cell(0).getDataPoint() != null), "the viewer shows no image");
            Assert.True(Ui.Call(() =>
            {
                lornevia.data.DataView view = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
                DataNode image = view.image(new lornevia.data.DataPoint(0));
                DataSet presentation = view.presentation(image);
                DataSet other = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.OverlayPlane);
                presentation.add(536940645, other);
                DataSet plane = lornevia.application.mirror.imaging.utilities.OverlayData.getOverlayPlane((ContextAspectFactory)viewer.context(), image, (DataNode)presentation, true);
                return plane != other && plane.getAspect(lornevia.application.mirror.imaging.utilities.OverlayData.context(), 1) != null;
            }), "the overlays took the presentation's other plane");
        }

        private static lornevia.data.DataView Review(IResponse product, int series)
        {
            lornevia.application.mirror.data.MirrorContext context = product.getMirrorContext();
            return context.getPartition((DataNode)context.seriesList().get(series)).review();
        }

        /// <summary>
        /// The review page's Segmentation view, chosen in the View menu, with the bar's tile of each series given (its
        /// source, the series' review) dragged with the pointer onto the viewer named with it; its panel of the name given, once the viewing
        /// controls have handed it the product.
        /// </summary>
        internal static T Segmentation<T>(IResponse product, lornevia.application.imaging.viewpage.ProtocolPage page, string panel, params Tuple<lornevia.data.DataView, string>[] drops)
        {
            Ui.Call(() => ((DataSet)product.getModel().select("product:child/product:Child[product:childName='#MainMenu']")[0]).setAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, "#View.Segmentation"));
            Assert.True(Ui.Until(() => "Segmentation".Equals(page.getCurrentComposite())), "the Segmentation view was not chosen");
            lornevia.application.mirror.ui.thumbnailbar.ThumbnailBarCore bar = MirrorReportTests.Field<lornevia.application.mirror.ui.thumbnailbar.ThumbnailBarCore>(Ui.Call(() => page.getObjects().get("ThumbnailBar")), "core");
            foreach (Tuple<lornevia.data.DataView, string> series in drops)
            {
                int[] at = null;
                Assert.True(Ui.Until(() => (at = Enumerable.Range(0, bar.groupCount()).SelectMany(g => Enumerable.Range(0, bar.thumbnailCount(g)).Where(t => bar.getThumbnailSource(g, t) == series.Item1).Select(t => new[] { g, t })).FirstOrDefault()) != null), "no thumbnail of the series");
                lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer)Ui.Call(() => page.getObjects().get(series.Item2));
                InteractionTests.DragTile((Control)Ui.Call(() => page.getObjects().get("ThumbnailBar")), at[0], at[1], (Control)viewer, () => viewer.port("#DataPort").pin("0")?.wire() == series.Item1);
            }
            Portal portal = (Portal)Ui.Call(() => page.getObjects().get(panel));
            Assert.True(Ui.Until(() => portal.port("#ProductPort").containsWire(product)), "the viewing controls did not hand the panel the product");
            return (T)portal;
        }

        /// <summary>The report data (of the product's report page) that the panel filled, once it has.</summary>
        private static DataSet Report(IResponse product)
        {
            DataSet report = null;
            Assert.True(Ui.Until(() =>
            {
                DataEntity[] data = product.getModel().select("//config:element/config:Element[config:name='ReportData']");
                report = data.Length == 0 ? null : (DataSet)data[0];
                return report != null && report.contains(SegmentControls.Model.tumorVolume);
            }), "no report data");
            return report;
        }

        /// <summary>
        /// The segmentation of a lesion: the series dropped on the reference viewer, alice's contour in two 5 mm slices of
        /// 1 mm pixels, all of value 300, is the tumour of 2 x 64 voxels, 0.64 ml, of mean 300, its values written out;
        /// Single segment refuses at the calculator's licence.
        /// </summary>
        [Fact]
        public void SegmentationPanelMeasuresTheContouredLesion()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = Loaded(out page, new[] { 300, 300, 300 });
            SegmentControlsCLR panel = Segmentation<SegmentControlsCLR>(product, page, "SegmentControls", Tuple.Create(Review(product, 0), "ReferenceViewer"));
            Assert.True(Ui.Until(() => panel.getCore().m_inputDataView1 == Review(product, 0)), "the panel was not given the reference series");
            Exception refusal = Assert.Throws<Exception>(() => Ui.Call(() => MirrorReportTests.Field<Button>(panel, "singleSegmentButton").PerformClick()));
            Assert.Contains("fDM.base license", refusal.InnerException.Message);

            Ui.Call(() => Granted(panel.getCore(), "", false));
            DataSet report = Report(product);
            Ui.Call(() =>
            {
                Assert.Equal(0.64, report.getDoubleAt(SegmentControls.Model.tumorVolume, 0), 6);
                Assert.Equal(300.0, report.getDoubleAt(SegmentControls.Model.mean, 0), 6);
                Assert.Equal(300, report.getIntAt(SegmentControls.Model.histogramStart, 0));
                Assert.Equal(new[] { 128 }, (int[])report.get(SegmentControls.Model.histogramBins).toArray());
                Assert.False(panel.getCore().inProgress());
                string values = System.IO.Path.Combine(lornevia.util.Platform.getSystemProperty("lornevia/application/mirror/ui/segmentcontrols/PixelDataDirectory"), "1.2.826.0.1.3680043.9.7.11.1_reference_0.txt");
                Assert.Equal(System.Linq.Enumerable.Repeat("300", 128), System.IO.File.ReadAllLines(values));
            });
        }

        /// <summary>
        /// The fDM panel: two MR studies of the lesion, the earlier one dropped on the reference viewer, the later one on
        /// the compare viewer, the later one's first slice 100 brighter (above the change threshold of 55) and its second
        /// slice the same; Multiple segment with functional data compares the later series with the reference: half of
        /// the lesion's voxels increase, half stay, as its map shows. A refused Multiple segment leaves the panel as it
        /// was: not in progress, its buttons on, Reset goes through, Single segment and Multiple segment refuse at the
        /// licence again.
        /// </summary>
        [Fact]
        public void FdmPanelMapsTheChangeBetweenTwoSeries()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = Loaded(out page, new[] { 1000, 1000, 1000 }, new[] { 1100, 1000, 1000 });
            SegmentControlsCLR panel = Segmentation<SegmentControlsCLR>(product, page, "SegmentControls", Tuple.Create(Review(product, 0), "ReferenceViewer"), Tuple.Create(Review(product, 1), "CompareViewer"));
            Assert.True(Ui.Until(() => panel.getCore().m_inputDataView1 == Review(product, 0)), "the panel was not given the reference series");
            Button single = MirrorReportTests.Field<Button>(panel, "singleSegmentButton"), multiple = MirrorReportTests.Field<Button>(panel, "multiSegmentButton");
            Exception refusal = Assert.Throws<Exception>(() => Ui.Call(() => multiple.PerformClick()));
            Assert.Contains("fDM.base license", refusal.InnerException.Message);
            Assert.False(Ui.Call(() => panel.getCore().inProgress()));
            Assert.True(Ui.Call(() => single.Enabled && multiple.Enabled));
            Ui.Call(() => MirrorReportTests.Field<Button>(panel, "resetButton").PerformClick());
            Assert.Contains("fDM.base license", Assert.Throws<Exception>(() => Ui.Call(() => single.PerformClick())).InnerException.Message);
            // (Multiple segment's click again sets up the compare, which it does before the licence check)
            Assert.Contains("fDM.base license", Assert.Throws<Exception>(() => Ui.Call(() => multiple.PerformClick())).InnerException.Message);

            Ui.Call(() => Granted(panel.getCore(), "ADC", true));
            DataSet report = Report(product);
            Ui.Call(() =>
            {
                Assert.Equal(new[] { 0.0, 50.0 }, (double[])report.get(SegmentControls.Model.increasingTumorValues).toArray());
                Assert.Equal(new[] { 0.0, 50.0 }, (double[])report.get(SegmentControls.Model.stableTumorValues).toArray());
                Assert.Equal(new[] { 0.0, 0.0 }, (double[])report.get(SegmentControls.Model.decreasingTumorValues).toArray());
                Assert.Equal(new[] { 0.64, 0.64 }, (double[])report.get(SegmentControls.Model.tumorVolume).toArray());
                Assert.Equal("ADC", report.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.units, 0, ""));
                // The map over the later series: red where the lesion rose, green where it stayed, clear outside.
                lornevia.data.DataView map = panel.getCore().getOverlayDataView(Review(product, 1));
                Func<int, int[]> colours = image => MirrorReportTests.Field<int[]>(map.image(new lornevia.data.DataPoint(image)).getBulkAt(lornevia.data.dicom.Dicom.PixelData, 0), "pixels");
                Assert.Equal(new[] { fDMCalculator.OverlayColor.TRANSPARENT, fDMCalculator.OverlayColor.RED }, new[] { colours(0)[0], colours(0)[8 * 16 + 8] });
                Assert.Equal(fDMCalculator.OverlayColor.GREEN, colours(1)[8 * 16 + 8]);
                Assert.Equal(new int[16 * 16], colours(2));
            });
        }

        /// <summary>An MR image (32 x 32 of value 100) of the study's series 1 with a lesion of value 1000 round (16, 16), radius 6.</summary>
        private static string Lesion(string dir, string study, int number)
        {
            string series = study + ".1";
            string file = MirrorProductTests.Image(dir, "MR", study, series, series + "." + number, number, 32, 32, value: 100);
            // The lesion in the pixel data that ends the file.
            byte[] bytes = System.IO.File.ReadAllBytes(file);
            for (int x = 0; x < 32; x++)
                for (int y = 0; y < 32; y++)
                    if ((x - 16) * (x - 16) + (y - 16) * (y - 16) <= 36)
                    {
                        bytes[bytes.Length - 2 * 32 * 32 + 2 * (32 * y + x)] = 1000 & 0xFF;
                        bytes[bytes.Length - 2 * 32 * 32 + 2 * (32 * y + x) + 1] = 1000 >> 8;
                    }
            System.IO.File.WriteAllBytes(file, bytes);
            return file;
        }

        /// <summary>
        /// A contour drawn on the Segmentation view reaches the segmentation panel: the lesion's series dropped on the
        /// reference viewer, whose interaction scheme offers the contouring tools (the toolbar keeps Segment off: the
        /// "contouring.base" licence, refused, stays in force; the test chooses it in the scheme, as the toolbar would,
        /// just behind that check). A left drag across the lesion (its rough diameter) on the reference viewer's image
        /// area outlines it on alice's active layer, Tumor (the scheme's segment interactor is handed the layer controls,
        /// the panel's layer manager); the panel, just behind its own licence check, measures the outlines drawn so in
        /// two slices: a tumour of some 2 x 113 voxels of 5 mm, of mean 1000. Then Isocontour, which the toolbar offers (no
        /// licence check), outlines the lesion within the ellipse a drag spans (the imaging server finds the maximum in it
        /// and grows the bright region from there). Then a Freehand loop lands on the layer too.
        /// </summary>
        [Fact]
        public void ContourDrawnOnTheSegmentationViewReachesThePanel()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MirrorProductTests).TypeHandle);
            string dir = MirrorProductTests.TempDir();
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = MirrorReviewTests.Review(new[] { Lesion(dir, "1.2.826.0.1.3680043.9.7.22", 1), Lesion(dir, "1.2.826.0.1.3680043.9.7.22", 2) }, out page);
            Assert.True(Ui.Until(() => product.getMirrorContext().seriesList().size() == 1), "the series was not loaded");
            SegmentControlsCLR panel = Segmentation<SegmentControlsCLR>(product, page, "SegmentControls", Tuple.Create(Review(product, 0), "ReferenceViewer"));
            Assert.True(Ui.Until(() => panel.getCore().m_inputDataView1 == Review(product, 0)), "the panel was not given the reference series");
            lornevia.imaging.viewer.FormsViewer viewer = (lornevia.imaging.viewer.FormsViewer)Ui.Call(() => page.getObjects().get("ReferenceViewer"));
            lornevia.application.imaging.interactors.InteractionScheme scheme = (lornevia.application.imaging.interactors.InteractionScheme)Ui.Call(() => page.getObjects().get("SegmentationScheme"));
            java.util.HashMap tools = MirrorReportTests.Field<java.util.HashMap>(product.getMainUI().getViewingControls(), "toolMap");
            Assert.True(Ui.Until(() => page.getCurrentViewer() == viewer && ((ToolStripItem)tools.get("greyscale.wl")).Enabled), "the toolbar does not follow the reference viewer's scheme");
            Assert.False(Ui.Call(() => ((ToolStripItem)tools.get("segment.draw")).Enabled));
            Ui.Call(() => scheme.setCurrentInteraction("segment.draw"));
            for (int image = 0; image < 2; image++)
            {
                Ui.Call(() =>
                {
                    lornevia.application.mirror.imaging.utilities.ImageUtils.scrollToOffset(viewer, image);
                    lornevia.toolkit.imaging.ScreenWindow window = viewer.portal.getRenderSource().getCookie(0) as lornevia.toolkit.imaging.ScreenWindow;
                    Control area = Control.FromHandle((IntPtr)window.getWindowHandle());
                    java.awt.Point from = viewer.cell(0).imageToCell(new java.awt.geom.Point2D.Double(9, 16)), to = viewer.cell(0).imageToCell(new java.awt.geom.Point2D.Double(23, 16));
                    InteractionTests.Drag(area.Parent, from.x + area.Left, from.y + area.Top, to.x + area.Left, to.y + area.Top);
                });
                DataSet presentation = Ui.Call(() => (DataSet)Review(product, 0).presentation(new lornevia.data.DataPoint(image)));
                Assert.True(Ui.Until(() => presentation.select(".//dicom:GraphicAnnotation[dicom:graphicLayer='Tumor@alice']//dicom:Graphic[dicom:graphicType='POLYGON']").Length == 1), "no contour on alice's layer in image " + image);
            }
            Exception refusal = Assert.Throws<Exception>(() => Ui.Call(() => MirrorReportTests.Field<Button>(panel, "singleSegmentButton").PerformClick()));
            Assert.Contains("fDM.base license", refusal.InnerException.Message);
            Ui.Call(() => Granted(panel.getCore(), "", false));
            DataSet report = Report(product);
            Ui.Call(() =>
            {
                Assert.InRange(report.getDoubleAt(SegmentControls.Model.tumorVolume, 0), 0.8, 1.6);
                Assert.Equal(1000.0, report.getDoubleAt(SegmentControls.Model.mean, 0), 6);
            });
            // Isocontour (no licence check: the toolbar offers it): a drag from corner to corner of an ellipse round the
            // lesion in image 0 outlines the bright region in it, the lesion's 113 pixels, on alice's layer.
            Ui.Call(() => ((ToolStripItem)tools.get("isocontour.select")).PerformClick());
            Assert.Equal("isocontour.select", Ui.Call(() => scheme.getCurrentInteraction()));
            Ui.Call(() =>
            {
                lornevia.application.mirror.imaging.utilities.ImageUtils.scrollToOffset(viewer, 0);
                lornevia.toolkit.imaging.ScreenWindow window = viewer.portal.getRenderSource().getCookie(0) as lornevia.toolkit.imaging.ScreenWindow;
                Control area = Control.FromHandle((IntPtr)window.getWindowHandle());
                java.awt.Point from = viewer.cell(0).imageToCell(new java.awt.geom.Point2D.Double(2, 2)), to = viewer.cell(0).imageToCell(new java.awt.geom.Point2D.Double(30, 30));
                InteractionTests.Drag(area.Parent, from.x + area.Left, from.y + area.Top, to.x + area.Left, to.y + area.Top);
            });
            DataSet first = Ui.Call(() => (DataSet)Review(product, 0).presentation(new lornevia.data.DataPoint(0)));
            Func<DataEntity[]> outlines = () => first.select(".//dicom:GraphicAnnotation[dicom:graphicLayer='Tumor@alice']//dicom:Graphic[dicom:graphicType='POLYGON']");
            Assert.True(Ui.Until(() => outlines().Length == 2), "no isocontour on alice's layer");
            float[] points = Ui.Call(() => (float[])((DataSet)outlines()[1]).get(lornevia.data.dicom.Dicom.graphicData).toArray());
            double twiceArea = 0;
            for (int i = 0; i < points.Length; i += 2)
            {
                Assert.InRange(Math.Sqrt(Math.Pow(points[i] - 16.5, 2) + Math.Pow(points[i + 1] - 16.5, 2)), 4, 7);
                twiceArea += points[i] * points[(i + 3) % points.Length] - points[(i + 2) % points.Length] * points[i + 1];
            }
            Assert.Equal(113, Math.Abs(twiceArea) / 2, 3);
            Freehand(product, viewer, () => outlines().Length == 3);
        }

        /// <summary>
        /// The object menu of a contour on the Segmentation view: a Contours > Freehand loop on the reference
        /// viewer (its scheme's own graphic annotation interactor; the loop's row in the measure controls), then
        /// window/level chosen; a right press on the loop's right side with xdotool's pointer opens the loop's menu, whose
        /// Delete, clicked with the pointer, takes the loop off the image and its row out of the measure controls.
        /// </summary>
        [Fact]
        public void DeleteOnTheSegmentationViewsContourMenuRemovesIt()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MirrorProductTests).TypeHandle);
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = MirrorReviewTests.Review(new[] { Lesion(MirrorProductTests.TempDir(), "1.2.826.0.1.3680043.9.7.24", 1) }, out page);
            Segmentation<SegmentControlsCLR>(product, page, "SegmentControls", Tuple.Create(Review(product, 0), "ReferenceViewer"));
            lornevia.imaging.viewer.FormsViewer viewer = (lornevia.imaging.viewer.FormsViewer)Ui.Call(() => page.getObjects().get("ReferenceViewer"));
            lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore core = MirrorReportTests.Field<lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore>(Ui.Call(() => page.getObjects().get("MeasureControls")), "core");
            Assert.True(Ui.Until(() => InteractionTests.Area(viewer) != null && viewer.cell(0).getDataPoint() != null), "the viewer shows no image");
            DataSet presentation = Ui.Call(() => InteractionTests.Shown(viewer));
            Func<int> loops = () => Ui.Call(() => presentation.select(".//dicom:Graphic[dicom:graphicType='POLYGON']").Length);
            Freehand(product, viewer, () => loops() == 1);
            Assert.True(Ui.Until(() => core.getNumberOfRows() == 2), "no row for the loop");
            Ui.Call(() => InteractionTests.Click(product.getMainUI().getViewingControls(), "greyscale.wl"));
            InteractionTests.WithTheMenu(body => Ui.Call(body), viewer, 10, 6, 32);
            Assert.True(Ui.Until(() => loops() == 0), "the loop is still on the image");
            Assert.True(Ui.Until(() => core.getNumberOfRows() == 0), "the loop's row is still there");
        }

        /// <summary>
        /// Contours > Freehand chosen through the toolbar's click handler, a closed loop in the image's top left corner
        /// dragged on the viewer's image area: the polygon lands on alice's active layer (the viewer's mirror graphic
        /// annotation interactor, handed to the layer controls) and reaches the lesion manager, whose measure controls
        /// take it at once (their volume's fDM calculator, refused, leaves its row without values).
        /// </summary>
        private static void Freehand(IResponse product, lornevia.imaging.viewer.FormsViewer viewer, Func<bool> drawn)
        {
            Ui.Call(() =>
            {
                InteractionTests.Click(product.getMainUI().getViewingControls(), "graphicannotation.draw.polygon");
                Control area = InteractionTests.Area(viewer);
                double[] loop = { 2, 2, 10, 2, 10, 10, 2, 10, 2, 3 };
                int at = 0;
                for (int i = 0; i < loop.Length; i += 2)
                {
                    java.awt.Point point = viewer.cell(0).imageToCell(new java.awt.geom.Point2D.Double(loop[i], loop[i + 1]));
                    at = (point.y << 16) | point.x;
                    InteractionTests.Send(area, i == 0 ? 0x201 : 0x200, 1, at);
                }
                InteractionTests.Send(area, 0x202, 0, at);
            });
            Assert.True(Ui.Until(drawn), "no freehand contour on alice's layer");
        }

        /// <summary>
        /// Isocontour on the review page (the toolbar's Contours > Isocontour, through its click handler): a drag spanning an
        /// ellipse round the lesion on the viewer's image area outlines it on alice's active layer, Tumor (the lesion
        /// chain hands the viewer's isocontour interactor to the layer controls); then a Freehand loop.
        /// </summary>
        [Fact]
        public void IsocontourOnTheReviewPageOutlinesTheLesion()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MirrorProductTests).TypeHandle);
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = MirrorReviewTests.Review(new[] { Lesion(MirrorProductTests.TempDir(), "1.2.826.0.1.3680043.9.7.23", 1) }, out page);
            lornevia.imaging.viewer.FormsViewer viewer = (lornevia.imaging.viewer.FormsViewer)Ui.Call(() => page.getCurrentViewer());
            Assert.True(Ui.Until(() => InteractionTests.Area(viewer) != null && viewer.cell(0).getDataPoint() != null), "the viewer shows no image");
            Ui.Call(() => InteractionTests.DragWith(product.getMainUI().getViewingControls(), "isocontour.select", viewer, 32, 2, 2, 30, 30));
            DataSet presentation = Ui.Call(() => InteractionTests.Shown(viewer));
            Assert.True(Ui.Until(() => presentation.select(".//dicom:GraphicAnnotation[dicom:graphicLayer='Tumor@alice']//dicom:Graphic[dicom:graphicType='POLYGON']").Length == 1), "no isocontour on alice's layer");
            Freehand(product, viewer, () => presentation.select(".//dicom:GraphicAnnotation[dicom:graphicLayer='Tumor@alice']//dicom:Graphic[dicom:graphicType='POLYGON']").Length == 2);
        }

        /// <summary>
        /// The segmentation of the contouring tools (segment.live: a lesion outlined from its rough diameter) with the
        /// product's segmentation parameters: the Tools menu offers the parameter sets (the template's Default), the
        /// one chosen is current, and the contour generation segments with it. The tools stay off (the
        /// "contouring.base" licence, refused by the licence stand-in); the generation's segmentation runs as the tool
        /// starts it, just behind that check, on the loaded image of a lesion of radius 6 and its presentation at the
        /// viewer's window.
        /// </summary>
        [Fact]
        public void ContouringSegmentsWithTheChosenParameters()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MirrorProductTests).TypeHandle);
            string file = Lesion(MirrorProductTests.TempDir(), "1.2.826.0.1.3680043.9.7.21", 1);
            IResponse product = MirrorProductTests.Start(false);
            Ui.Call(() => product.getDataContext().loadData(new[] { file }));
            Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Review), "no review page");
            Assert.False(Ui.Call(() => product.checkFeatureLicense("contouring.base 1.0")));

            lornevia.application.mirror.imaging.utilities.SegmentationParameters parameters = lornevia.application.mirror.imaging.utilities.SegmentationParameters.getInstance();
            Ui.Call(() =>
            {
                DataSet menu = (DataSet)product.getModel().select("product:child/product:Child[product:childName='#MainMenu']")[0];
                DataEntity[] sets = menu.select(".//mainmenu:Item[config:name='#Tools.SegmentationParams']/mainmenu:item/mainmenu:Item");
                Assert.Equal("Default", ((DataSet)sets.Single()).getStringAt(lornevia.application.ui.mainmenu.MainMenu.Model.Item.text, 0, ""));
                parameters.getModel().setAt(lornevia.application.mirror.imaging.utilities.SegmentationParameters.Model.current, 0, "");
                menu.setAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, "#Tools.SegmentationParams.2-E1");
            });
            Assert.True(Ui.Until(() => parameters.getModel().getStringAt(lornevia.application.mirror.imaging.utilities.SegmentationParameters.Model.current, 0, "") == "2-E1"), "the parameter set was not chosen");

            System.Drawing.PointF[] outline = Ui.Call(() =>
            {
                lornevia.data.DataView review = Review(product, 0);
                DataNode image = review.image(new lornevia.data.DataPoint(0));
                DataNode presentation = review.presentation(image);
                DataSet window = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.VOIGLTrafo);
                window.setAt(lornevia.data.dicom.Dicom.windowCenter, 0, 550.0);
                window.setAt(lornevia.data.dicom.Dicom.windowWidth, 0, 900.0);
                presentation.set(lornevia.data.dicom.Dicom.softcopyVoiLutSequence, window);
                // The rough diameter, drawn across the lesion from (9, 16) to (23, 16) on alice's layer.
                DataSet annotation = lornevia.application.imaging.utilities.GraphicUtils.getGraphicAnnotation(presentation);
                annotation.setAt(lornevia.data.dicom.Dicom.graphicLayer, 0, "Lesion@alice");
                DataSet graphic = ImagingTests.Graphic("POLYLINE", 9, 16, 23, 16);
                annotation.add(lornevia.data.dicom.Dicom.graphicObjectSequence, graphic);
                lornevia.application.mirror.imaging.utilities.ContourUtils.GenerationParameters generation = new lornevia.application.mirror.imaging.utilities.ContourUtils.GenerationParameters(image, presentation, annotation, graphic, "snake1", null);
                // As the generator segments it.
                Lornevia.Segmentation.LesionContouring.SegmentedItem item = new Lornevia.Segmentation.LesionContouring.SegmentedItem();
                generation.lesionSegmenter.Segment(generation.getImage2D(), new System.Drawing.PointF(9, 16), new System.Drawing.PointF(23, 16), generation.getWindowCenter(), generation.getWindowWidth(), ref item);
                return item.GetContour();
            });
            Assert.True(outline.Length >= 8);
            foreach (System.Drawing.PointF p in outline)
                Assert.InRange(Math.Sqrt((p.X - 16) * (p.X - 16) + (p.Y - 16) * (p.Y - 16)), 5, 7.5);
        }
    }
}
