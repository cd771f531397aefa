using System;
using System.Linq;
using System.Windows.Forms;
using lornevia.application.mirror;
using lornevia.core;
using lornevia.data.model;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The review page's controls on the loaded series: the layout, the layer and measure controls,
    /// sync scrolling and the registration controls, as the review protocol and the viewing controls wire them.
    /// </summary>
    public class MirrorReviewTests : IDisposable
    {
        public MirrorReviewTests()
        {
            MirrorProductTests.Unbind();
        }

        public void Dispose()
        {
            // The focus leaves the product's viewers before its services are unbound: a viewer that had it would tell its
            // controls (which ask for the user's roles) once the next product's window takes it.
            Ui.Call(() => Application.OpenForms.Cast<Form>().ToList().ForEach(form => form.Focus()));
            MirrorProductTests.Unbind();
        }

        /// <summary>The product reviewing a series of the given number of MR images, reader alice logged in, its review page built
        /// (the viewing controls have handed its panels the product).</summary>
        internal static IResponse Review(int images, out lornevia.application.imaging.viewpage.ProtocolPage page)
        {
            string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.10";
            string[] files = new string[images];
            for (int i = 0; i < files.Length; i++)
                files[i] = MirrorProductTests.Image(dir, "MR", study, study + ".1", study + ".1." + (i + 1), i + 1, 16, 16);
            return Review(files, out page);
        }

        internal static IResponse Review(string[] files, out lornevia.application.imaging.viewpage.ProtocolPage page)
        {
            IResponse product = MirrorProductTests.Start(false);
            Ui.Call(() => ((lornevia.application.mirror.data.utilities.UserRoleManager)ContextBroker.bindToObject("#UserRoleManager")).login("alice", "Reader"));
            Ui.Call(() => product.getDataContext().loadData(files));
            lornevia.application.imaging.viewpage.ViewPageUI viewPage = (lornevia.application.imaging.viewpage.ViewPageUI)Ui.Call(() => product.getMainUI().getViewPage());
            Assert.True(Ui.Until(() => viewPage.getCurrentPage() != null && viewPage.getCurrentPage().isConstructed()), "the review page was not built");
            page = Ui.Call(() => viewPage.getCurrentPage());
            Portal layers = (Portal)Ui.Call(() => viewPage.getCurrentPage().getObjects().get("LayerControls"));
            Assert.True(Ui.Until(() => layers.port("#ProductPort").containsWire(product)), "the viewing controls did not hand the product on");
            // With no host window, the product goes into a window of its own once its grace period is over (ProductBasePlatform,
            // 0.5 to 1 s after it is made; the review page can be built before that): until then it is on no screen.
            Assert.True(Ui.Until(() => product.FindForm() != null && product.FindForm().Visible), "the product's window is not shown");
            return product;
        }

        /// <summary>
        /// The product's window, at the screen's corner, made large enough (1100 x 900) to show the viewer's image (square, of
        /// the given size) well. Gives the viewer's image area once the imaging server has drawn the image at the area's new
        /// size: the server maps the area's points to the image (its probes, which find what a press hits) by the size it
        /// last drew at. The area, painted anew, is black wherever the server's picture is not, and only a picture of the new
        /// size reaches the image's bottom right corner.
        /// </summary>
        private static Control Enlarge(lornevia.imaging.viewer.FormsViewer viewer, int size)
        {
            Control area = null;
            Assert.True(Ui.Until(() => (area = InteractionTests.Area(viewer)) != null && viewer.FindForm() != null), "the viewer is not shown");
            Ui.Call(() => viewer.FindForm().Bounds = new System.Drawing.Rectangle(0, 0, 1100, 900));
            Assert.True(Ui.Until(() =>
            {
                if (area.Height <= 300)
                    return false;
                area.Refresh();
                return InteractionTests.Grey(area, InteractionTests.At(area, size * 15 / 16, size * 15 / 16, size)) > 10;
            }), "the image is not shown");
            return area;
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner);
        }

        /// <summary>
        /// The viewing controls' layout menu: choosing 2x2 for the review page's viewer (the current one, handed on by
        /// the port chain) lays it out in four cells, which show the series' first four images. Its zoom, pan and
        /// window/level buttons are enabled and make their interactions the current ones of the viewer's scheme.
        /// </summary>
        [Fact]
        public void LayoutChoiceChangesTheViewersCells()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = Review(5, out page);
            lornevia.imaging.viewer.Viewer viewer = Ui.Call(() => page.getCurrentViewer());
            java.util.HashMap tools = Field<java.util.HashMap>(product.getMainUI().getViewingControls(), "toolMap");
            Assert.True(Ui.Until(() => viewer.cellCount() == 1 && tools.get("layout@2x2") != null), "no layout menu for the viewer");
            Ui.Call(() => ((System.Windows.Forms.ToolStripItem)tools.get("layout@2x2")).PerformClick());
            Assert.True(Ui.Until(() => viewer.cellCount() == 4), "the viewer was not laid out in 2x2: " + Ui.Call(() => viewer.cellCount()));
            Assert.Equal(new[] { 0, 1, 2, 3 }, Ui.Call(() => Enumerable.Range(0, 4).Select(i => viewer.cell(i).getDataPoint().get(0)).ToArray()));
            lornevia.application.imaging.interactors.InteractionScheme scheme = Ui.Call(() => (lornevia.application.imaging.interactors.InteractionScheme)page.getObjects().get("InteractionScheme"));
            foreach (string tool in new[] { "displayedarea.zoom", "displayedarea.pan", "greyscale.wl" })
                Ui.Call(() =>
                {
                    System.Windows.Forms.ToolStripItem button = (System.Windows.Forms.ToolStripItem)tools.get(tool);
                    Assert.True(button.Enabled, tool);
                    if (button is System.Windows.Forms.ToolStripSplitButton)
                        ((System.Windows.Forms.ToolStripSplitButton)button).PerformButtonClick();
                    else
                        button.PerformClick();
                    Assert.Equal(tool, scheme.getCurrentInteraction());
                });
        }

        /// <summary>
        /// The toolbar's permissions for a group of the review page's scheme whose RECIST tool is described as drawing and
        /// whose zoom after it needs no right, for a user without the draw right: RECIST is off, zoom stays on.
        /// </summary>
        [Fact]
        public void AToolNeedingNoRightStaysOnAfterADrawToolOfItsGroup()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            Review(1, out page);
            Ui.Call(() =>
            {
                var toolbar = (lornevia.application.mirror.ui.viewingcontrols.ToolbarCore)ContextBroker.bindToObject("@Application.ToolbarCore");
                lornevia.application.imaging.interactors.InteractionScheme scheme = toolbar.getInteractionScheme();
                var group = new lornevia.application.imaging.interactors.InteractionScheme.Group(scheme, "Tools", null, 0);
                group.addItem(new lornevia.application.imaging.interactors.InteractionScheme.GroupItem(scheme, "recist.drawtarget", "draw", "RECIST", 1, 0));
                group.addItem(new lornevia.application.imaging.interactors.InteractionScheme.GroupItem(scheme, "displayedarea.zoom", null, "Zoom", 1, 1));
                ((lornevia.application.mirror.data.utilities.UserRoleManager)ContextBroker.bindToObject("#UserRoleManager")).getModel()
                    .setAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.drawMeasurements, 0, "false");
                toolbar.updatePermissions(group);
                Assert.False(toolbar.isInteractionEnabled("recist.drawtarget"));
                Assert.True(toolbar.isInteractionEnabled("displayedarea.zoom"));
            });
        }

        /// <summary>
        /// Paging through the loaded series (three images) on the review viewer, whatever the tool: a wheel notch toward
        /// the user over the image (the image area's wheel message) shows the second image, PageDown (its key messages)
        /// the last, the Up arrow the second again.
        /// </summary>
        [Fact]
        public void TheWheelAndKeysOnTheImagePageThroughTheSeries()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            Review(3, out page);
            lornevia.imaging.viewer.FormsViewer viewer = (lornevia.imaging.viewer.FormsViewer)Ui.Call(() => page.getCurrentViewer());
            System.Windows.Forms.Control area = null;
            Assert.True(Ui.Until(() =>
            {
                lornevia.toolkit.imaging.ScreenWindow window = viewer.portal.getRenderSource()?.getCookie(0) as lornevia.toolkit.imaging.ScreenWindow;
                area = window == null ? null : System.Windows.Forms.Control.FromHandle((IntPtr)window.getWindowHandle());
                return area != null && area.Width > 8 && viewer.cell(0).getDataPoint() != null;
            }), "no screen window");
            Func<int, bool> shows = image => Ui.Until(() => viewer.cell(0).getDataPoint().get(0) == image, 10000);
            Ui.Call(() => InteractionTests.Wheel(area, -120));
            Assert.True(shows(1), "the wheel did not page on");
            // VK_NEXT, VK_UP
            Ui.Call(() => InteractionTests.Key(area, 0x22));
            Assert.True(shows(2), "PageDown did not page to the last image");
            Ui.Call(() => InteractionTests.Key(area, 0x26));
            Assert.True(shows(1), "Up did not page back");
        }

        /// <summary>
        /// The product reviewing one 64 x 64 MR image (pixel i's value 7 i, 12 bits stored; 1 mm pixels) in its window made
        /// large enough to show it; the toolbar's tool chosen through its click handler and the left button pressed and
        /// held at the centre of the image's pixel (x, y) (the image area's window messages). Gives the page's viewer, its
        /// image area and the point pressed (in the area's parent, the viewer's pane), where Release lets go.
        /// </summary>
        private static lornevia.imaging.viewer.FormsViewer Press(string tool, int x, int y, out Control area, out System.Drawing.Point at)
        {
            string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.12";
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = Review(new[] { MirrorProductTests.Image(dir, "MR", study, study + ".1", study + ".1.1", 1, 64, 64) }, out page);
            Assert.True(Ui.Until(() => page.getCurrentViewer() != null), "no viewer");
            lornevia.imaging.viewer.FormsViewer viewer = (lornevia.imaging.viewer.FormsViewer)Ui.Call(() => page.getCurrentViewer());
            Control shown = area = Enlarge(viewer, 64);
            System.Drawing.Point corner = InteractionTests.At(shown, x, y);
            int half = shown.ClientSize.Height / 128;
            System.Drawing.Point point = at = new System.Drawing.Point(corner.X + half + shown.Left, corner.Y + half + shown.Top);
            Ui.Call(() =>
            {
                InteractionTests.Click(product.getMainUI().getViewingControls(), tool);
                InteractionTests.Drag(shown.Parent, point.X, point.Y, point.X, point.Y, release: false);
            });
            return viewer;
        }

        /// <summary>The texts of the presentation of the image a viewer shows.</summary>
        private static string[] Texts(lornevia.imaging.viewer.FormsViewer viewer)
        {
            return Ui.Call(() => InteractionTests.Shown(viewer).select(".//dicom:Text").Select(t => ((DataSet)t).getStringAt(lornevia.data.dicom.Dicom.unformattedTextValue, 0, "")).ToArray());
        }

        /// <summary>
        /// The toolbar's Pixel Value: while the button is held on the image, its value under the pointer is shown on it (the
        /// raw value of an MR image); the release takes it away.
        /// </summary>
        [Fact]
        public void PixelValueToolShowsTheValueUnderThePointer()
        {
            Control area;
            System.Drawing.Point at;
            lornevia.imaging.viewer.FormsViewer viewer = Press("pixelvalue.report", 30, 20, out area, out at);
            java.awt.geom.Point2D point = Ui.Call(() => viewer.cell(0).cellToImage(new java.awt.Point(at.X, at.Y)));
            string value = "Value  " + (((int)point.getY() * 64 + (int)point.getX()) * 7 & 0xFFF);
            Assert.True(Ui.Until(() => Texts(viewer).Contains(value)), value + " not in " + string.Join("|", Texts(viewer)));
            Ui.Call(() => InteractionTests.Release(area.Parent, at.X, at.Y));
            Assert.True(Ui.Until(() => !Texts(viewer).Contains(value)), "the value stays");
        }

        /// <summary>
        /// The toolbar's Correlate (the coordinate prober): while the button is held on the image, the patient coordinates
        /// (mm) of the image point under the pointer are shown beside it; the release takes them away.
        /// </summary>
        [Fact]
        public void CoordinateProberShowsThePatientCoordinatesUnderThePointer()
        {
            Control area;
            System.Drawing.Point at;
            lornevia.imaging.viewer.FormsViewer viewer = Press("coordinateprober.query", 30, 20, out area, out at);
            java.awt.geom.Point2D point = Ui.Call(() => viewer.cell(0).cellToImage(new java.awt.Point(at.X, at.Y)));
            Func<string> coordinates = () => Texts(viewer).FirstOrDefault(t => t.StartsWith("("));
            Assert.True(Ui.Until(() => coordinates() != null), "no coordinates");
            double[] xyz = coordinates().Trim('(', ')').Split(',').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            // (the pointer's image point, at 1 mm a pixel, give or take the image area's border; the slice at 5 mm)
            Assert.InRange(xyz[0], point.getX() - 0.5, point.getX() + 0.5);
            Assert.InRange(xyz[1], point.getY() - 0.5, point.getY() + 0.5);
            Assert.Equal(5, xyz[2], 3);
            Ui.Call(() => InteractionTests.Release(area.Parent, at.X, at.Y));
            Assert.True(Ui.Until(() => coordinates() == null), "the coordinates stay");
        }

        /// <summary>
        /// The toolbar's Magnify: while the button is held on the image, the magnifying glass (a viewer of its own, its zoom
        /// written in it) is drawn over the viewer centred on the pointer, showing the image point under the pointer
        /// magnified (at the glass's centre the grey that the image shows there once the release has taken the glass away).
        /// </summary>
        [Fact]
        public void MagnifierShowsTheImageUnderThePointerMagnified()
        {
            Control area;
            System.Drawing.Point at;
            lornevia.imaging.viewer.FormsViewer viewer = Press("magnification.glass", 30, 20, out area, out at);
            Func<lornevia.application.imaging.interactors.FormsMagnifyingGlass> glass = () => viewer.Parent.Controls.OfType<lornevia.application.imaging.interactors.FormsMagnifyingGlass>().FirstOrDefault();
            Func<int> centre = () => InteractionTests.Grey(glass(), new System.Drawing.Point(glass().Width / 2, glass().Height / 2));
            // The glass drawn and still: its centre's grey above 10 and the same in every read for 300 ms.
            int grey = 0;
            System.Diagnostics.Stopwatch still = System.Diagnostics.Stopwatch.StartNew();
            Assert.True(Ui.Until(() =>
            {
                int now = glass() != null && glass().Visible && glass().Width > 100 ? centre() : 0;
                if (now != grey)
                    still.Restart();
                return (grey = now) > 10 && still.ElapsedMilliseconds >= 300;
            }), "no glass drawn");
            Assert.Contains("2x", Texts(Ui.Call(() => (lornevia.imaging.viewer.FormsViewer)glass().Controls[0])));
            Ui.Call(() => InteractionTests.Release(area.Parent, at.X, at.Y));
            Assert.True(Ui.Until(() => glass() == null), "the glass stays");
            // The glass's displayed area lies on whole image pixels, and the image's grey steps by a tenth of the range a
            // row: its centre shows the image within a pixel of the pointer, between the greys a pixel above and below.
            int pixel = area.ClientSize.Height / 64;
            Func<int, int> image = dy => InteractionTests.Grey(area.Parent, new System.Drawing.Point(at.X, at.Y + dy));
            Assert.True(Ui.Until(() => Math.Min(image(-pixel), image(pixel)) - 4 <= grey && grey <= Math.Max(image(-pixel), image(pixel)) + 4),
                "the glass showed " + grey + ", the image " + Ui.Call(() => image(-pixel) + " to " + image(pixel)) + " a pixel above and below the pointer");
        }

        /// <summary>
        /// A right press on the review viewer's image (the image area's window message) opens the image's menu (the
        /// scheme's always-on imagecontext.menu): the page's tools, Auto W/L, W/L Presets and Delete All. W/L Presets
        /// holds the presets of the image's modality (CT); Abdomen, chosen on it, gives the shown image its window, level
        /// 40 and width 400.
        /// </summary>
        [Fact]
        public void ARightPressOnTheImageOpensItsMenuWhosePresetSetsTheWindow()
        {
            string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.57";
            lornevia.application.imaging.viewpage.ProtocolPage page;
            Review(new[] { MirrorProductTests.Image(dir, "CT", study, study + ".1", study + ".1.1", 1, 64, 64) }, out page);
            lornevia.imaging.viewer.FormsViewer viewer = (lornevia.imaging.viewer.FormsViewer)Ui.Call(() => page.getCurrentViewer());
            Control area = null;
            Assert.True(Ui.Until(() => (area = InteractionTests.Area(viewer)) != null && area.Width > 8 && viewer.cell(0).getDataPoint() != null), "no screen window");
            object interactor = Ui.Call(() => ((lornevia.application.imaging.interactors.InteractionScheme)page.getObjects().get("InteractionScheme")).getInteractor("imagecontext.menu"));
            Func<double[]> window = () => Ui.Call(() =>
            {
                DataSet voi = InteractionTests.Shown(viewer).getDataSetAt(lornevia.data.dicom.Dicom.softcopyVoiLutSequence, 0);
                return new[] { voi.getDoubleAt(lornevia.data.dicom.Dicom.windowCenter, 0), voi.getDoubleAt(lornevia.data.dicom.Dicom.windowWidth, 0) };
            });
            Assert.NotEqual(new[] { 40.0, 400 }, window());
            // WM_RBUTTONDOWN (MK_RBUTTON) at the area's centre: the press returns once the menu, which runs its own message
            // loop, is closed.
            int centre = (area.Height / 2 << 16) | area.Width / 2;
            bool pressed = false;
            Ui.Post(() => { InteractionTests.Send(area, 0x204, 2, centre); pressed = true; });
            ContextMenu menu = null;
            Assert.True(Ui.Until(() =>
            {
                object shown = Field<object>(interactor, "contextMenu");
                menu = shown == null ? null : Field<ContextMenu>(shown, "contextMenu");
                return menu != null && menu.MenuItems.Count > 0 || pressed;
            }) && !pressed, "no menu opened");
            Ui.Call(() =>
            {
                string[] items = menu.MenuItems.Cast<MenuItem>().Select(item => item.Text).ToArray();
                foreach (string text in new[] { "WindowLevel", "RECIST", "Annotations", "Auto W/L", "W/L Presets", "Delete All" })
                    Assert.Contains(text, items);
                MenuItem presets = menu.MenuItems.Cast<MenuItem>().Single(item => item.Text == "W/L Presets");
                Assert.Equal(new[] { "Abdomen", "Lung", "Bone", "Brain" }, presets.MenuItems.Cast<MenuItem>().Select(item => item.Text).ToArray());
                // as a click on the item does (Mono's menu tracker): the item's click, and the menu closes
                presets.MenuItems.Cast<MenuItem>().Single(item => item.Text == "Abdomen").PerformClick();
                typeof(ContextMenu).GetMethod("Hide", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(menu, null);
            });
            Assert.True(Ui.Until(() => pressed), "the menu stays open");
            Ui.Call(() => InteractionTests.Send(area, 0x205, 0, centre));
            Assert.Equal(new[] { 40.0, 400 }, window());
        }

        /// <summary>
        /// The review viewer on a series of the given number of images in the product's window made large, the tool
        /// chosen on the toolbar; gives the centre of its image area on the screen and whether the image menu is shown.
        /// </summary>
        private static lornevia.imaging.viewer.FormsViewer Shown(int images, string tool, out System.Drawing.Point centre, out Func<bool> menu)
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = Review(images, out page);
            lornevia.imaging.viewer.FormsViewer viewer = (lornevia.imaging.viewer.FormsViewer)Ui.Call(() => page.getCurrentViewer());
            Control area = null;
            Assert.True(Ui.Until(() => (area = InteractionTests.Area(viewer)) != null && viewer.FindForm() != null && viewer.cell(0).getDataPoint() != null), "no screen window");
            Ui.Call(() => viewer.FindForm().Size = new System.Drawing.Size(1100, 900));
            Assert.True(Ui.Until(() => area.Height > 300), "the viewer was not enlarged");
            centre = Ui.Call(() => area.PointToScreen(new System.Drawing.Point(area.Width / 2, area.Height / 2)));
            Ui.Call(() => InteractionTests.Click(product.getMainUI().getViewingControls(), tool));
            object interactor = Ui.Call(() => ((lornevia.application.imaging.interactors.InteractionScheme)page.getObjects().get("InteractionScheme")).getInteractor("imagecontext.menu"));
            // Mono's popup window of the menu, while it is shown
            menu = () => Ui.Call(() => Field<object>(interactor, "contextMenu") != null && typeof(Menu).GetField("Wnd", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(Field<ContextMenu>(Field<object>(interactor, "contextMenu"), "contextMenu")) is Control popup && popup.Visible);
            return viewer;
        }

        /// <summary>
        /// The wheel turned over the image as the X server sends it (xdotool's button 5) pages on after the image menu,
        /// opened by a right press (xdotool's), was closed with Escape: the menu, shown inside the press, took
        /// the press's release, and the viewer kept the press pending, its menu interactor taking every wheel turn.
        /// </summary>
        [Fact]
        public void TheWheelPagesOnAfterTheImageMenuWasClosed()
        {
            System.Drawing.Point centre;
            Func<bool> menu;
            lornevia.imaging.viewer.FormsViewer viewer = Shown(3, "greyscale.wl", out centre, out menu);
            InteractionTests.Xdotool("mousemove " + centre.X + " " + centre.Y + " sleep 0.3 mousedown 3 sleep 0.2 mouseup 3");
            Assert.True(Ui.Until(menu, 10000), "no menu opened");
            InteractionTests.Xdotool("key Escape");
            Assert.True(Ui.Until(() => !menu(), 10000), "the menu stays open");
            InteractionTests.Xdotool("click 5 sleep 0.3 mousemove 1279 1023");
            Assert.True(Ui.Until(() => viewer.cell(0).getDataPoint().get(0) == 1, 10000), "the wheel did not page on");
        }

        /// <summary>
        /// With Zoom current (the toolbar's), a right press on the image (xdotool's) opens the image menu, also after it
        /// was closed with Escape and a zoom drag made (before, the viewer still waited for the menu's press's
        /// release, so the zoom kept the pointer after its drag and took the next right press).
        /// </summary>
        [Fact]
        public void ARightPressOnTheImageOpensItsMenuWithZoomCurrent()
        {
            System.Drawing.Point centre;
            Func<bool> menu;
            Shown(1, "displayedarea.zoom", out centre, out menu);
            for (int i = 0; i < 2; i++)
            {
                InteractionTests.Xdotool("mousemove " + centre.X + " " + centre.Y + " sleep 0.3 mousedown 3 sleep 0.2 mouseup 3");
                Assert.True(Ui.Until(menu, 10000), "no menu opened, time " + (i + 1));
                InteractionTests.Xdotool("key Escape");
                Assert.True(Ui.Until(() => !menu(), 10000), "the menu stays open");
                InteractionTests.Xdotool("mousedown 1 sleep 0.2 mousemove " + centre.X + " " + (centre.Y + 40) + " sleep 0.2 mouseup 1 sleep 0.3");
            }
            InteractionTests.Xdotool("mousemove 1279 1023");
        }

        /// <summary>
        /// The layer controls beside the viewer: alice's Delete (her active layer's "delete all graphics", confirmed)
        /// takes her lesion lines out of every image of the loaded series (the partition the viewer shows), and
        /// leaves bob's.
        /// </summary>
        [Fact]
        public void LayerControlsDeleteTheUsersGraphicsOfTheSeries()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = Review(2, out page);
            lornevia.data.DataView review = Ui.Call(() =>
            {
                lornevia.application.mirror.data.MirrorContext context = product.getMirrorContext();
                return context.getPartition((DataNode)context.seriesList().get(0)).review();
            });
            Func<int, string[]> layers = image => Ui.Call(() =>
            {
                DataSet presentation = review.presentation(new lornevia.data.DataPoint(image));
                return Enumerable.Range(0, presentation.sizeOf(lornevia.data.dicom.Dicom.graphicAnnotationSequence, 0))
                    .Select(i => presentation.getDataSetAt(lornevia.data.dicom.Dicom.graphicAnnotationSequence, i).getStringAt(lornevia.data.dicom.Dicom.graphicLayer, 0, "")).ToArray();
            });
            Ui.Call(() =>
            {
                foreach (string layer in new[] { "Lesion@alice", "Lesion@bob" })
                    for (int image = 0; image < 2; image++)
                    {
                        DataSet line = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
                        line.setAt(lornevia.data.dicom.Dicom.graphicLayer, 0, layer);
                        line.add(lornevia.data.dicom.Dicom.graphicObjectSequence, ImagingTests.Graphic("POLYLINE", 2, 2, 5, 6));
                        review.presentation(new lornevia.data.DataPoint(image)).add(lornevia.data.dicom.Dicom.graphicAnnotationSequence, line);
                    }
            });
            object controls = Ui.Call(() => page.getObjects().get("LayerControls"));
            // alice works in the viewer (its first cell takes the focus), which makes it the layer controls' current one.
            Ui.Call(() => page.getCurrentViewer().cell(0).focus());
            Assert.True(Ui.Until(() => Field<System.Windows.Forms.Button>(controls, "clearButton").Enabled), "Delete is not offered");
            using (MirrorProductTests.Dialogs dialogs = new MirrorProductTests.Dialogs("OK"))
            {
                Ui.Call(() => Field<System.Windows.Forms.Button>(controls, "clearButton").PerformClick());
                Assert.Single(dialogs.Texts());
            }
            Assert.Equal(new[] { "Lesion@bob" }, layers(0));
            Assert.Equal(new[] { "Lesion@bob" }, layers(1));
        }

        /// <summary>
        /// The mirror's thumbnail bar on the review page: the viewing controls give it the page's data (the loaded
        /// series), and it shows one group holding one thumbnail of the series, whose source is the series' review.
        /// </summary>
        [Fact]
        public void ThumbnailBarShowsTheLoadedSeries()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = Review(3, out page);
            object bar = Ui.Call(() => page.getObjects().get("ThumbnailBar"));
            lornevia.application.mirror.ui.thumbnailbar.ThumbnailBarCore core = Field<lornevia.application.mirror.ui.thumbnailbar.ThumbnailBarCore>(bar, "core");
            Assert.True(Ui.Until(() => core.groupCount() == 1 && core.thumbnailCount(0) == 1), "no thumbnail of the series");
            Assert.Equal(3, Ui.Call(() => core.getThumbnailSource(0, 0).content().size()));
        }
        /// <summary>
        /// The measure controls beside the viewer: a lesion line (numbered) that alice draws on an image of the loaded
        /// series (the lesion manager told of it) shows in her measurements table as a row, measured on
        /// that image (4 by 3 pixels of 1 mm: 5 mm).
        /// </summary>
        [Fact]
        public void MeasureControlsMeasureTheLesionsOfTheSeries()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = Review(2, out page);
            lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore core = Field<lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore>(Ui.Call(() => page.getObjects().get("MeasureControls")), "core");
            Assert.True(Ui.Until(() => core.hasInput()), "the measure controls have no input");
            Ui.Call(() =>
            {
                lornevia.application.mirror.data.MirrorContext context = product.getMirrorContext();
                lornevia.data.DataView review = context.getPartition((DataNode)context.seriesList().get(0)).review();
                DataSet line = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
                line.setAt(lornevia.data.dicom.Dicom.graphicLayer, 0, "Lesion@alice");
                line.setAt(lornevia.application.data.PrivateAttributes.graphicElementType, 0, "lesion");
                DataSet graphic = ImagingTests.Graphic("POLYLINE", 2, 2, 6, 5);
                graphic.setAt(0x2001109B, 0, 1);
                line.add(lornevia.data.dicom.Dicom.graphicObjectSequence, graphic);
                review.presentation(new lornevia.data.DataPoint(1)).add(lornevia.data.dicom.Dicom.graphicAnnotationSequence, line);
                // The page's lesion manager told that the series' lesions changed (as the image context menu tells it).
                ((lornevia.application.mirror.imaging.utilities.LesionManager)page.getObjects().get("LesionManager")).updateLesions(review);
            });
            Assert.True(Ui.Until(() => core.getNumberOfRows() == 2), "no row for the lesion");
            string[] row = Ui.Call(() => Enumerable.Range(0, core.getNumberOfColumns()).Select(c => core.getCellValue(1, c)).ToArray());
            Assert.Contains("Lesion 1", row);
            Assert.Contains(row, v => v.StartsWith("5.00 m"));
        }

        /// <summary>
        /// The layer controls' model makes a layer of bob, whom the controls do not list yet, the active one: bob becomes
        /// the active user, which the model records.
        /// </summary>
        [Fact]
        public void LayerControlsTakeTheActiveLayerOfAUserNotListedYet()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            Review(1, out page);
            lornevia.application.mirror.ui.layercontrols.LayerControlsCore core = Field<lornevia.application.mirror.ui.layercontrols.LayerControlsCore>(Ui.Call(() => page.getObjects().get("LayerControls")), "core");
            Assert.Null(Ui.Call(() => core.getUserData("bob")));
            Ui.Call(() => core.getModel().setAt(lornevia.application.mirror.ui.layercontrols.LayerControls.Model.activeLayer, 0, "Lesion@bob"));
            Assert.Equal("bob", Ui.Call(() => core.getActiveUserName()));
            Assert.Equal("bob", Ui.Call(() => core.getModel().getStringAt(lornevia.application.mirror.ui.layercontrols.LayerControls.Model.activeUser, 0, "")));
        }

        /// <summary>
        /// As above, after alice chose no layer in the layer controls: bob's layer becomes the active one.
        /// </summary>
        [Fact]
        public void LayerControlsWithNoLayerChosenTakeTheActiveLayerOfAUserNotListedYet()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            Review(1, out page);
            lornevia.application.mirror.ui.layercontrols.LayerControlsCore core = Field<lornevia.application.mirror.ui.layercontrols.LayerControlsCore>(Ui.Call(() => page.getObjects().get("LayerControls")), "core");
            Ui.Call(() => core.setActiveLayerName(""));
            Ui.Call(() => core.getModel().setAt(lornevia.application.mirror.ui.layercontrols.LayerControls.Model.activeLayer, 0, "Lesion@bob"));
            Assert.Equal("Lesion@bob", Ui.Call(() => core.getActiveLayerId()));
        }

        /// <summary>
        /// A data drop that no model is wired to knows no output pin of the review page's viewer connected to it.
        /// </summary>
        [Fact]
        public void DataDropWithoutAModelKnowsNoPinOfItsViewer()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            Review(1, out page);
            lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer)Ui.Call(() => page.getObjects().get("Viewer"));
            Assert.Null(Ui.Call(() =>
            {
                lornevia.application.mirror.ui.datadrop.DataDropCore drop = new lornevia.application.mirror.ui.datadrop.DataDropCore();
                drop.port("#ViewerPort").connect("0", viewer);
                return drop.getPin(viewer, lornevia.application.mirror.ui.datadrop.DataDrop.Model.Viewer.outputPin);
            }));
        }

        /// <summary>
        /// The measurement report of a layer whose RECIST lesions 1 (of structure S1) and 2 (of none) are measured: lesion 2
        /// is listed on its own, not as one of S1.
        /// </summary>
        [Fact]
        public void MeasureReportListsALesionOfNoStructureOnItsOwn()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            Review(1, out page);
            string[] labels = Ui.Call(() =>
            {
                DataSet report = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
                DataSet layer = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
                foreach (string[] lesion in new[] { new[] { "S1", "1", "10" }, new[] { null, "2", "20" } })
                {
                    DataSet set = ContextBroker.infospace().createDataSet(lornevia.application.mirror.ui.lesioncontrols.LesionControls.Model.MeasurementSet.Name);
                    if (lesion[0] != null)
                        set.set(lornevia.application.mirror.ui.lesioncontrols.LesionControls.Model.MeasurementSet.setId, lesion[0]);
                    set.setAt(lornevia.application.mirror.ui.lesioncontrols.LesionControls.Model.MeasurementSet.ids, 0, lesion[1]);
                    set.set(lornevia.application.mirror.ui.lesioncontrols.LesionControls.Model.MeasurementSet.values, new[] { lesion[2] });
                    layer.add(lornevia.application.mirror.ui.lesioncontrols.LesionControls.Model.recistSet, set);
                }
                report.add(0x40075006, layer);
                java.util.ArrayList rows = new java.util.ArrayList();
                lornevia.application.mirror.ui.measurecontrols.MeasureReportUtils.extractMeasurementValues(lornevia.application.mirror.ui.lesioncontrols.LesionControls.Model.recistSet, report, rows, false);
                return Enumerable.Range(0, rows.size()).Select(i => ((string[])rows.get(i))[1] + "=" + ((string[])rows.get(i))[2]).ToArray();
            });
            Assert.Equal(new[] { "1 S1=10", "2=20" }, labels);
        }

        /// <summary>
        /// The measure controls print their table, whose value column is wider than the page right of the two repeated
        /// columns: it is printed, cut at the page's edge, on one page, and printing ends.
        /// </summary>
        [Fact]
        public void PrintingTheMeasurementsEndsWhenAColumnIsWiderThanThePage()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            Review(1, out page);
            object controls = Ui.Call(() => page.getObjects().get("MeasureControls"));
            lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore core = Field<lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore>(controls, "core");
            Assert.True(Ui.Until(() => core.hasInput()), "the measure controls have no input");
            int pages = Ui.Call(() =>
            {
                java.util.ArrayList lines = new java.util.ArrayList();
                lines.add(new[] { "Type", "Lesion", "Value" });
                lines.add(new[] { "RECIST", "Lesion 1", new string('8', 400) });
                System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                controls.GetType().GetField("printLesionValues", any).SetValue(controls, lines);
                controls.GetType().GetField("printRow", any).SetValue(controls, 0);
                controls.GetType().GetField("printPage", any).SetValue(controls, 0);
                controls.GetType().GetField("printNumLines", any).SetValue(controls, lines.size());
                System.Reflection.MethodInfo onPrintPage = controls.GetType().GetMethod("onPrintPage", any);
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(850, 1100))
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    int printed = 0;
                    System.Drawing.Printing.PrintPageEventArgs e;
                    do
                    {
                        e = new System.Drawing.Printing.PrintPageEventArgs(graphics, new System.Drawing.Rectangle(100, 100, 650, 900), new System.Drawing.Rectangle(0, 0, 850, 1100), null);
                        onPrintPage.Invoke(controls, new object[] { null, e });
                        printed++;
                    } while (e.HasMorePages && printed < 20);
                    return printed;
                }
            });
            Assert.Equal(1, pages);
        }

        /// <summary>
        /// A volume measurement's image generation ends after the measurement that started it was stopped (none is
        /// current, none queued): the generator is free again for the next one.
        /// </summary>
        [Fact]
        public void AnImageGenerationEndingAfterItsMeasurementStoppedFreesTheGenerator()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            Review(1, out page);
            Type measurement = typeof(lornevia.application.mirror.ui.measurecontrols.Measurement);
            System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
            Ui.Call(() =>
            {
                measurement.GetField("generationInProgress", any).SetValue(null, true);
                measurement.GetField("currentMeasurement", any).SetValue(null, null);
                new lornevia.application.mirror.ui.measurecontrols.Measurement.ImageGeneratorListener().completed();
            });
            Assert.False((bool)measurement.GetField("generationInProgress", any).GetValue(null));
        }

        /// <summary>
        /// The toolbar's lesion tools on the review page's viewer: RECIST, crosshair and non-target, each chosen through
        /// the toolbar's click handler, then a left drag across the series' image (8 pixels of 1 mm) made of the image
        /// area's window messages. alice's measurements table shows a row of each kind: the RECIST line some 8 mm, the
        /// crosshair some 8 by 4 mm, the non-target lesion NT 1. A Measure > Freehand ROI beside them is a measurement,
        /// not a lesion: its result line gives its area, its label's editor opens (alice types R1), and no row is added.
        /// The product's window is made large enough that the lesions' lengths and labels leave the ROI's place free (a
        /// press on them modifies their lesion).
        /// </summary>
        [Fact]
        public void LesionToolsOfTheToolbarAddTheirRowsToTheMeasureControls()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = Review(2, out page);
            lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore core = Field<lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore>(Ui.Call(() => page.getObjects().get("MeasureControls")), "core");
            lornevia.imaging.viewer.FormsViewer viewer = (lornevia.imaging.viewer.FormsViewer)Ui.Call(() => page.getCurrentViewer());
            Assert.True(Ui.Until(() => core.hasInput()), "the measure controls have no input");
            Enlarge(viewer, 16);
            // alice works in the viewer: its first cell takes the focus, as her first click gives it.
            Ui.Call(() => viewer.cell(0).focus());
            string[] tools = { "recist.drawtarget", "crosshair.drawtarget", "lesion.drawnontarget" };
            for (int i = 0; i < 3; i++)
            {
                Ui.Call(() => InteractionTests.DragWith(product.getMainUI().getViewingControls(), tools[i], viewer, 16, 4, 3 + 5 * i, 12, 3 + 5 * i));
                Assert.True(Ui.Until(() => core.getNumberOfRows() == i + 2), "no row for " + tools[i]);
            }
            string[][] rows = Ui.Call(() => Enumerable.Range(1, 3).Select(r => Enumerable.Range(0, core.getNumberOfColumns()).Select(c => core.getCellValue(r, c)).ToArray()).ToArray());
            Func<string, string, double> value = (kind, unit) => rows.Where(row => row.Contains(kind)).SelectMany(row => row).Where(v => v.EndsWith(" " + unit))
                .Select(v => double.Parse(v.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture)).First();
            // The drag's ends are screen pixels; a new crosshair's minor axis is half its major one.
            Assert.InRange(value("RECIST", "mm"), 7, 9);
            Assert.InRange(value("Crosshair", "mm²"), 28, 36);
            Assert.Contains(rows, row => row.Contains("Non-target") && row.Contains("NT 1"));
            Ui.Call(() =>
            {
                InteractionTests.Click(product.getMainUI().getViewingControls(), "graphicannotation.measure.polygon");
                Control area = InteractionTests.Area(viewer);
                double[] loop = { 13, 5, 15, 5, 15, 11, 13, 11, 13, 6 };
                int at = 0;
                for (int i = 0; i < loop.Length; i += 2)
                {
                    java.awt.Point point = viewer.cell(0).imageToCell(new java.awt.geom.Point2D.Double(loop[i], loop[i + 1]));
                    at = (point.y << 16) | point.x;
                    InteractionTests.Send(area, i == 0 ? 0x201 : 0x200, 1, at);
                }
                InteractionTests.Send(area, 0x202, 0, at);
                InteractionTests.Type(viewer, "R1");
            });
            Assert.True(Ui.Until(() => Texts(viewer).Any(t => t.Contains(" mm2 "))), "the ROI's area is not shown");
            Assert.Contains("R1", Texts(viewer));
            Assert.Equal(4, Ui.Call(() => core.getNumberOfRows()));
        }

        /// <summary>
        /// A RECIST line's end dragged on: the line drawn with the toolbar's RECIST tool across the review image (24 pixels
        /// of 1 mm), then the crosshair tool chosen; a left drag from the line's end (a handle: the line is selected since
        /// it was drawn) 12 pixels on, made of the image area's window messages, modifies the line rather than drawing a
        /// crosshair: its row in alice's measurements table (no new one) grows from some 24 mm to some 36 mm, the length
        /// drawn beside the line with it (no other is left), and its label, Tumor 1, placed at the new end (its anchor
        /// point, the place the program gives it and a saved presentation keeps).
        /// </summary>
        [Fact]
        public void DraggingARecistLinesEndChangesItsLength()
        {
            string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.12";
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = Review(new[] { MirrorProductTests.Image(dir, "MR", study, study + ".1", study + ".1.1", 1, 64, 64) }, out page);
            lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore core = Field<lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore>(Ui.Call(() => page.getObjects().get("MeasureControls")), "core");
            lornevia.imaging.viewer.FormsViewer viewer = (lornevia.imaging.viewer.FormsViewer)Ui.Call(() => page.getCurrentViewer());
            Control area = Enlarge(viewer, 64);
            Func<string, double> number = v => { double d; return double.TryParse(v.Trim().Split(' ')[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : double.NaN; };
            Func<double, bool> measured = mm => Ui.Call(() => core.getNumberOfRows() == 2 && Enumerable.Range(0, core.getNumberOfColumns()).Any(c => core.getCellValue(1, c).EndsWith(" mm") && Math.Abs(number(core.getCellValue(1, c)) - mm) < 1));
            Ui.Call(() => InteractionTests.DragWith(product.getMainUI().getViewingControls(), "recist.drawtarget", viewer, 64, 16, 20, 40, 20));
            Assert.True(Ui.Until(() => measured(24)), "no row of the line");
            Ui.Call(() => InteractionTests.DragWith(product.getMainUI().getViewingControls(), "crosshair.drawtarget", viewer, 64, 40, 20, 52, 20));
            Assert.True(Ui.Until(() => measured(36)), "the line's row does not follow its end");
            double[] lengths = Texts(viewer).Select(number).ToArray();
            Assert.Contains(lengths, v => Math.Abs(v - 36) < 1);
            Assert.DoesNotContain(lengths, v => Math.Abs(v - 24) < 1);
            float[] label = Ui.Call(() => (float[])((DataSet)InteractionTests.Shown(viewer).select(".//dicom:Text").First(t => ((DataSet)t).getStringAt(lornevia.data.dicom.Dicom.unformattedTextValue, 0, "") == "Tumor 1"))
                .get(lornevia.data.dicom.Dicom.anchorPoint).toArray(new float[0]));
            Assert.InRange(label[0], 51, 53);
            Assert.InRange(label[1], 19, 21);
        }

        /// <summary>
        /// The lesion menu of a RECIST line: the line drawn with the toolbar's RECIST tool across the series' image (the
        /// product's window enlarged), then window/level chosen; a right press on the line (the image area's window message)
        /// opens the lesion menu over the viewer, whose Delete, clicked with the pointer (xdotool) once the menu's window is
        /// shown, takes the line, its length and label off the image and its row out of alice's measurements table.
        /// </summary>
        [Fact]
        public void TheLesionMenusDeleteRemovesARecistLineAndItsRow()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = Review(2, out page);
            lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore core = Field<lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore>(Ui.Call(() => page.getObjects().get("MeasureControls")), "core");
            lornevia.imaging.viewer.FormsViewer viewer = (lornevia.imaging.viewer.FormsViewer)Ui.Call(() => page.getCurrentViewer());
            Assert.True(Ui.Until(() => core.hasInput()), "the measure controls have no input");
            System.Windows.Forms.Control area = Enlarge(viewer, 16);
            Ui.Call(() => viewer.cell(0).focus());
            Ui.Call(() => InteractionTests.DragWith(product.getMainUI().getViewingControls(), "recist.drawtarget", viewer, 16, 4, 8, 12, 8));
            Assert.True(Ui.Until(() => core.getNumberOfRows() == 2), "no row for the line");
            Ui.Call(() => InteractionTests.Click(product.getMainUI().getViewingControls(), "greyscale.wl"));
            Func<int> overlays = () => Ui.Call(() => InteractionTests.Shown(viewer).select(".//dicom:Graphic").Length + InteractionTests.Shown(viewer).select(".//dicom:Text").Length);
            Assert.True(overlays() > 0);
            System.Drawing.Point on = Ui.Call(() => InteractionTests.At(area, 8, 8, 16));
            // WM_RBUTTONDOWN with MK_RBUTTON; the menu shows until it is chosen from
            Ui.Post(() => InteractionTests.Send(area, 0x204, 2, (on.Y << 16) | on.X));
            // Delete, its first item, clicked once the menu's window (Mono's "Menu PopUp") is on the screen
            using (System.Diagnostics.Process xdotool = System.Diagnostics.Process.Start("xdotool", "search --sync --onlyvisible --name \"^Menu PopUp$\" mousemove --window %1 20 10 sleep 0.3 click 1 sleep 0.3 mousemove 1279 1023"))
            {
                bool shown = xdotool.WaitForExit(60000);
                if (!shown)
                    xdotool.Kill();
                Assert.True(shown, "no menu opened");
            }
            // WM_RBUTTONUP
            Ui.Call(() => InteractionTests.Send(area, 0x205, 0, (on.Y << 16) | on.X));
            // (no row left: an empty table has no header row either)
            Assert.True(Ui.Until(() => core.getNumberOfRows() == 0), "the line's row is still there");
            Assert.Equal(0, overlays());
        }

        /// <summary>
        /// The product started; a PET image with no SUV information (no patient weight, dose or units): its pixel values in modality units are
        /// its stored ones (a ramp of 7 a pixel, 12 bits), not scaled by the missing SUV factor.
        /// </summary>
        [Fact]
        public void PetPixelsWithoutSuvInformationKeepTheirValues()
        {
            MirrorProductTests.Start(false);
            string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.58";
            lornevia.data.DataCluster cluster = new lornevia.data.DataCluster(ContextBroker.infospace());
            new lornevia.data.dicom.DcmReader().read(cluster, MirrorProductTests.Image(dir, "PT", study, study + ".1", study + ".1.1", 1, 4, 4));
            DataSet image = (DataSet)cluster.content().iterator().next();
            float[] values = Ui.Call(() => lornevia.application.mirror.imaging.utilities.ImageUtils.getPixelValuesInModalityUnits(image, ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Image)));
            Assert.Equal(new float[] { 0, 7, 14, 21 }, values.Take(4).ToArray());
        }

        /// <summary>The product started; a viewer with no model yet: scrolling it to a layer's contour finds no data view and leaves it as it is.</summary>
        [Fact]
        public void ScrollingAViewerWithoutModelToAContourDoesNothing()
        {
            MirrorProductTests.Start(false);
            Ui.Call(() =>
            {
                lornevia.imaging.viewer.FormsViewer viewer = new lornevia.imaging.viewer.FormsViewer();
                Assert.Null(lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer));
                lornevia.application.mirror.imaging.utilities.ImageUtils.scrollToContour(viewer, "Lesion@alice");
            });
        }

        /// <summary>
        /// The review page's Compare view (the View menu's Compare) on two series of the study, slices at 5-15 mm and
        /// at 10-20 mm, the same pixels in each slice: the thumbnail bar's two tiles dragged with the pointer onto its two viewers,
        /// which the viewing controls' link menu item (the given one) links; then the left viewer scrolled to its third slice (15 mm).
        /// Gives the slice location each viewer then shows.
        /// </summary>
        private static Func<double[]> Compare(string link)
        {
            string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.11";
            string[] files = new string[6];
            for (int i = 0; i < 3; i++)
            {
                files[i] = MirrorProductTests.Image(dir, "MR", study, study + ".1", study + ".1." + (i + 1), i + 1, 16, 16);
                files[3 + i] = MirrorProductTests.Image(dir, "MR", study, study + ".2", study + ".2." + (i + 1), i + 1, 16, 16, location: (i + 2) * 5);
            }
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = Review(files, out page);
            compared = page;
            Ui.Call(() => ((DataSet)product.getModel().select("product:child/product:Child[product:childName='#MainMenu']")[0]).setAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, "#View.Compare"));
            Assert.True(Ui.Until(() => "Compare".Equals(page.getCurrentComposite())), "the Compare view was not chosen");
            Portal scroller = (Portal)Ui.Call(() => page.getObjects().get("SyncScroller"));
            Assert.True(Ui.Until(() => scroller.port("#ViewerPort").count() == 2), "the viewers were not given to the sync scroller");
            lornevia.imaging.viewer.Viewer left = (lornevia.imaging.viewer.Viewer)Ui.Call(() => page.getObjects().get("LeftViewer"));
            lornevia.imaging.viewer.Viewer right = (lornevia.imaging.viewer.Viewer)Ui.Call(() => page.getObjects().get("RightViewer"));
            lornevia.application.mirror.ui.thumbnailbar.ThumbnailBarCore bar = Field<lornevia.application.mirror.ui.thumbnailbar.ThumbnailBarCore>(Ui.Call(() => page.getObjects().get("ThumbnailBar")), "core");
            Assert.True(Ui.Until(() => bar.groupCount() == 1 && bar.thumbnailCount(0) == 2), "no thumbnails of the two series");
            // The page's data (all images, no thumbnail's) is refused; each thumbnail's tile dragged onto its viewer.
            lornevia.application.mirror.ui.datadrop.DataDropCLR drop = (lornevia.application.mirror.ui.datadrop.DataDropCLR)Ui.Call(() => page.getObjects().get("DataDrop"));
            Func<lornevia.imaging.viewer.Viewer, object, System.Windows.Forms.DragEventArgs> drag = (viewer, source) =>
            {
                System.Windows.Forms.DragEventArgs e = new System.Windows.Forms.DragEventArgs(new System.Windows.Forms.DataObject("DataSource", source), 0, 0, 0, System.Windows.Forms.DragDropEffects.Copy, System.Windows.Forms.DragDropEffects.Copy);
                Ui.Call(() => drop.viewerDragEnter(viewer, e));
                return e;
            };
            Assert.Equal(System.Windows.Forms.DragDropEffects.None, drag(left, Ui.Call(() => page.getObjects().get("Data"))).Effect);
            lornevia.imaging.viewer.Viewer[] viewers = { left, right };
            for (int i = 0; i < 2; i++)
                InteractionTests.DragTile((System.Windows.Forms.Control)Ui.Call(() => page.getObjects().get("ThumbnailBar")), 0, i, (System.Windows.Forms.Control)viewers[i], () => viewers[i].port("#DataPort").pin("0")?.wire() == bar.getThumbnailSource(0, i));
            java.util.HashMap tools = Field<java.util.HashMap>(product.getMainUI().getViewingControls(), "toolMap");
            Assert.True(Ui.Until(() => tools.get(link) != null), "no link menu");
            Ui.Call(() => ((System.Windows.Forms.ToolStripItem)tools.get(link)).PerformClick());
            Func<lornevia.imaging.viewer.Viewer, double> location = viewer => Ui.Call(() => lornevia.application.mirror.imaging.utilities.ImageUtils.getSliceLocation(
                lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer).image(new lornevia.data.DataPoint(viewer.cell(0).getDataPoint().get(0)))));
            Assert.True(Ui.Until(() => location(left) == 5 && location(right) == 10), "the viewers do not start at their first slices");
            Ui.Call(() => lornevia.application.mirror.imaging.utilities.ImageUtils.scrollToOffset(left, 2));
            return () => new[] { location(left), location(right) };
        }

        /// <summary>The review page of the last Compare.</summary>
        private static lornevia.application.imaging.viewpage.ProtocolPage compared;

        /// <summary>
        /// The compared series linked by image position, the sync scroller's input tells of a change while it holds the
        /// same two series: each series is still once in the scroller and in its one link group, and the right viewer
        /// still follows the left one, to its first slice (10 mm).
        /// </summary>
        [Fact]
        public void SyncScrollerKeepsTheSeriesOnceWhenItsInputChanges()
        {
            Func<double[]> locations = Compare("linkviewers.imageposition");
            Assert.True(Ui.Until(() => locations().SequenceEqual(new double[] { 15, 15 })), "the right viewer did not follow: " + string.Join(" / ", locations()));
            object scroller = Ui.Call(() => compared.getObjects().get("SyncScroller"));
            Ui.Call(() => Field<lornevia.data.DataSource.ChangeListener>(scroller, "inputSourceChanged").occurred(null, null));
            java.util.ArrayList groups = Field<java.util.ArrayList>(scroller, "linkGroupList");
            Assert.Equal(2, Ui.Call(() => Field<java.util.ArrayList>(scroller, "seriesList").size()));
            Assert.Equal(1, Ui.Call(() => groups.size()));
            Assert.Equal(2, Ui.Call(() => ((lornevia.application.mirror.ui.syncscroller.LinkGroup)groups.get(0)).getSeriesList().size()));
            lornevia.imaging.viewer.Viewer left = (lornevia.imaging.viewer.Viewer)Ui.Call(() => compared.getObjects().get("LeftViewer"));
            Ui.Call(() => lornevia.application.mirror.imaging.utilities.ImageUtils.scrollToOffset(left, 1));
            Assert.True(Ui.Until(() => locations().SequenceEqual(new double[] { 10, 10 })), "the right viewer did not follow: " + string.Join(" / ", locations()));
        }

        /// <summary>
        /// Two series of the study whose planes lie 45 degrees apart (the second tilted about its rows): the sync scroller,
        /// which links planes up to 30 degrees apart, puts each in a link group of its own.
        /// </summary>
        [Fact]
        public void SyncScrollerGroupsSeriesTiltedBeyondItsToleranceApart()
        {
            string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.12";
            string[] files = new string[4];
            for (int i = 0; i < 2; i++)
            {
                files[i] = MirrorProductTests.Image(dir, "MR", study, study + ".1", study + ".1." + (i + 1), i + 1, 16, 16);
                files[2 + i] = MirrorProductTests.Image(dir, "MR", study, study + ".2", study + ".2." + (i + 1), i + 1, 16, 16, orientation: "1\\0\\0\\0\\0.7071068\\0.7071068");
            }
            lornevia.application.imaging.viewpage.ProtocolPage page;
            Review(files, out page);
            object scroller = Ui.Call(() => page.getObjects().get("SyncScroller"));
            Assert.True(Ui.Until(() => Field<java.util.ArrayList>(scroller, "seriesList").size() == 2), "the sync scroller was not given the two series");
            Assert.Equal(2, Ui.Call(() => Field<java.util.ArrayList>(scroller, "linkGroupList").size()));
        }

        /// <summary>
        /// Sync scrolling, the viewers linked by image position: the right viewer follows the left one to the slice at the
        /// same location, 15 mm (its second).
        /// </summary>
        [Fact]
        public void SyncScrollerScrollsTheComparedSeriesTogether()
        {
            Func<double[]> locations = Compare("linkviewers.imageposition");
            Assert.True(Ui.Until(() => locations().SequenceEqual(new double[] { 15, 15 })), "the right viewer did not follow: " + string.Join(" / ", locations()));
        }

        /// <summary>
        /// The registration controls: the viewers linked by registration (the link menu's Registration) follow the
        /// registration of the two series (the same pixels in every slice), which lays the right stack on the left one
        /// (not by location, as image position does): the right viewer follows the left one to its third slice, at 20 mm.
        /// </summary>
        [Fact]
        public void RegistrationLinksTheComparedSeriesByTheirContent()
        {
            Func<double[]> locations = Compare("linkviewers.registration");
            Assert.True(Ui.Until(() => locations().SequenceEqual(new double[] { 15, 20 })), "the right viewer did not follow the registration: " + string.Join(" / ", locations()));
        }
    }
}
