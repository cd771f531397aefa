using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using lornevia.application.imaging.interactors;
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
    /// The tools of an interaction scheme act on a viewer. The scheme's interactions come from the
    /// default interaction model (InteractionMgr), their interactors' modes from the interactors' templates; the scheme
    /// joins the viewer on its interactor port (and makes itself its arbitrator), and a left drag in the viewer's pane (as its image area's window messages fire it)
    /// goes to the current interaction's interactor. Viewer and image as in <see cref="ImagingTests"/>.
    /// </summary>
    public class InteractionTests
    {
        internal const string Scheme =
            "<interactionscheme:InteractionScheme xmlns:interactionscheme=\"urn:lornevia.application.imaging.interactors.InteractionScheme$Infoset/InteractionSchemeInfoset.xml\" xmlns:config=\"urn:lornevia.data.Config/config.xml\">" +
            "<interactionscheme:configuration><interactionscheme:Configuration><interactionscheme:current>greyscale.wl</interactionscheme:current>" +
            "<interactionscheme:group><interactionscheme:Group><config:name>Tools</config:name><config:index>0</config:index><interactionscheme:label>Tools</interactionscheme:label>" +
            "<interactionscheme:interaction>{0}</interactionscheme:interaction></interactionscheme:Group></interactionscheme:group>" +
            "</interactionscheme:Configuration></interactionscheme:configuration></interactionscheme:InteractionScheme>";

        internal const string Item =
            "<interactionscheme:Interaction><config:name>{0}</config:name><config:index>{1}</config:index><interactionscheme:label>{0}</interactionscheme:label></interactionscheme:Interaction>";

        /// <summary>Pumps messages until the condition holds (or the time is up).</summary>
        internal static bool Until(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                if (condition())
                    return true;
                System.Threading.Thread.Sleep(50);
            }
            return condition();
        }

        private static string Value(DataSet ds, int tag)
        {
            return ds.get(tag).getAt(0).ToString();
        }

        /// <summary>A window message through the image area's WndProc.</summary>
        internal static void Send(Control area, int msg, int wParam, int lParam)
        {
            typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(area, new object[] { Message.Create(area.Handle, msg, (IntPtr)wParam, (IntPtr)lParam) });
        }

        /// <summary>A wheel turn by delta (toward the user below 0) on the image area, the pointer (where the area takes
        /// the turn) resting on the area's centre, then in the screen's corner again.</summary>
        internal static void Wheel(Control area, int delta)
        {
            Cursor.Position = area.PointToScreen(new Point(area.Width / 2, area.Height / 2));
            // WM_MOUSEWHEEL, the delta in wParam's high word
            Send(area, 0x20A, delta << 16, 0);
            Cursor.Position = new Point(Screen.PrimaryScreen.Bounds.Right - 1, Screen.PrimaryScreen.Bounds.Bottom - 1);
        }

        /// <summary>A key pressed and let go on the image area (WM_KEYDOWN, WM_KEYUP of its virtual key).</summary>
        internal static void Key(Control area, int vk)
        {
            Send(area, 0x100, vk, 1);
            Send(area, 0x101, vk, unchecked((int)0xC0000001));
        }

        /// <summary>Types into the text box that a viewer's tool opened last (a text's or a graphic's label editor; the object
        /// menu's label editor, an inset of its image area) once it has the focus, and ends the edit with Return (unless told not to).</summary>
        internal static void Type(FormsViewer viewer, string text, bool end = true)
        {
            TextBox box = null;
            Assert.True(Until(() => (box = viewer.Controls.OfType<TextBox>().Concat(Area(viewer).Controls.OfType<TextBox>()).LastOrDefault()) != null && box.Focused, 10), "no text box took the focus");
            box.Text = text;
            // WM_KEYUP (0x101) of Return
            if (end)
                Send(box, 0x101, 0x0D, 0);
        }

        /// <summary>A left drag in the pane from one point to another, then a move, as window messages through its image area's WndProc (in the area's coordinates);
        /// with rest, the pointer rests a moment after the press (the hover that Mono then posts, the button held); without
        /// release, the button stays held at the end (<see cref="Release"/>).</summary>
        internal static void Drag(Control pane, int x0, int y0, int x1, int y1, bool rest = false, bool release = true)
        {
            // WM_LBUTTONDOWN (0x201) and WM_MOUSEMOVE (0x200) with the button held (MK_LBUTTON), WM_LBUTTONUP (0x202)
            Send(pane, 0x201, 1, x0, y0);
            if (rest)
                Send(pane, 0x2A1, 1, x0, y0);
            for (int i = 1; i <= 4; i++)
                Send(pane, 0x200, 1, x0 + (x1 - x0) * i / 4, y0 + (y1 - y0) * i / 4);
            if (release)
                Release(pane, x1, y1);
        }

        /// <summary>The left button released at a point of the pane, and the pointer moves on (no button).</summary>
        internal static void Release(Control pane, int x, int y)
        {
            Send(pane, 0x202, 0, x, y);
            Send(pane, 0x200, 0, x + 1, y);
        }

        /// <summary>
        /// The thumbnail bar's tile of the given thumbnail dragged with the pointer onto the viewer and dropped there:
        /// xdotool's input to the X server, so the tile's own mouse handlers start the drag and Mono's X11 drag loop
        /// carries it to the viewer's drop handlers. Gives the tile.
        /// </summary>
        internal static Control DragTile(Control bar, int group, int thumbnail, Control viewer, Func<bool> dropped = null)
        {
            Control tile = null;
            // a drag that the bar's rebuilding of its tiles (as more images come) cut short is made again
            for (int attempt = 0; attempt < 3; attempt++)
            {
                Assert.True(Ui.Until(() => (tile = bar.Controls.OfType<lornevia.application.mirror.ui.thumbnailbar.ThumbnailViewer>().FirstOrDefault(t => t.Visible && t.getGroup() == group && t.getThumbnail() == thumbnail)) != null), "no tile of thumbnail " + thumbnail);
                Point from = Ui.Call(() => tile.PointToScreen(new Point(tile.Width / 2, tile.Height / 2))), to = Ui.Call(() => viewer.PointToScreen(new Point(viewer.Width / 2, viewer.Height / 2)));
                using (System.Diagnostics.Process xdotool = System.Diagnostics.Process.Start("xdotool", string.Format(
                    "mousemove {0} {1} sleep 0.3 mousedown 1 sleep 0.3 mousemove {2} {1} sleep 0.3 mousemove {3} {4} sleep 0.5 mousemove {5} {4} sleep 0.5 mouseup 1 sleep 0.5 mousemove 1279 1023",
                    from.X, from.Y, from.X + 10, to.X, to.Y, to.X + 2)))
                    xdotool.WaitForExit();
                if (dropped == null || Ui.Until(dropped, 10000))
                    return tile;
            }
            Assert.True(false, "the tile's drag did not reach the viewer");
            return tile;
        }

        /// <summary>A viewer's screen window (its image area), once it has one.</summary>
        internal static Control Area(FormsViewer viewer)
        {
            lornevia.toolkit.imaging.ScreenWindow window = viewer.portal.getRenderSource()?.getCookie(0) as lornevia.toolkit.imaging.ScreenWindow;
            return window == null ? null : Control.FromHandle((IntPtr)window.getWindowHandle());
        }

        /// <summary>Where the image's column x, row y lies in the image area (the square image, of the given size, fit into it).</summary>
        internal static Point At(Control area, int x, int y, int size = 64)
        {
            double w = area.ClientSize.Width, h = area.ClientSize.Height, unit = Math.Min(w, h) / size;
            return new Point((int)(w / 2 + (x - size / 2) * unit), (int)(h / 2 + (y - size / 2) * unit));
        }

        /// <summary>The grey a control shows on the screen at a point of it.</summary>
        internal static int Grey(Control control, Point point)
        {
            Color c = Colour(control, point);
            return (c.R + c.G + c.B) / 3;
        }

        /// <summary>The colour a control shows on the screen at a point of it.</summary>
        internal static Color Colour(Control control, Point point)
        {
            using (Bitmap shot = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(shot))
                    g.CopyFromScreen(control.PointToScreen(point), Point.Empty, shot.Size);
                return shot.GetPixel(0, 0);
            }
        }

        /// <summary>Clicks a viewing controls toolbar's item (enabled) of the given action through its click handler.</summary>
        internal static void Click(object toolbar, string tool)
        {
            ToolStripItem button = (ToolStripItem)((java.util.HashMap)toolbar.GetType().GetField("toolMap", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(toolbar)).get(tool);
            Assert.True(button.Enabled, tool);
            toolbar.GetType().GetMethod("onToolbarClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(toolbar, new object[] { button, EventArgs.Empty });
        }

        /// <summary>The right button pressed with xdotool's pointer on the viewer's image (square, of the given size) at column
        /// x, row y opens the graphic annotation interactor's object menu there, and its item (the menu's field, Delete by
        /// default) is clicked with the pointer; onUi runs a call on the product's UI thread.</summary>
        internal static void WithTheMenu(Func<Func<object>, object> onUi, FormsViewer viewer, int x, int y, int size, string field = "deleteObjectMenuItem", string text = "Delete")
        {
            lornevia.application.mirror.imaging.interactors.GraphicAnnotationExt interactor = (lornevia.application.mirror.imaging.interactors.GraphicAnnotationExt)onUi(() => viewer.port("#InteractorPort").pin(typeof(lornevia.application.mirror.imaging.interactors.GraphicAnnotationExt).FullName).wire());
            Point side = (Point)onUi(() => Area(viewer).PointToScreen(At(Area(viewer), x, y, size)));
            Xdotool("mousemove " + side.X + " " + side.Y + " sleep 0.3 mousedown 3 sleep 0.2 mouseup 3");
            MenuItem chosen = (MenuItem)onUi(() => typeof(lornevia.application.mirror.imaging.utilities.ObjectContextMenu)
                .GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(interactor.getContextMenu()));
            // Mono's popup window of the menu, while it is shown
            Control popup = null;
            for (int i = 0; i < 100 && popup == null; i++, System.Threading.Thread.Sleep(100))
                popup = onUi(() => typeof(Menu).GetField("Wnd", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(chosen.Parent)) as Control;
            Assert.True(popup != null, "no menu on the object");
            Assert.Equal(text, chosen.Text);
            Point item = (Point)onUi(() =>
            {
                Rectangle bounds = (Rectangle)typeof(MenuItem).GetField("bounds", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(chosen);
                return popup.PointToScreen(new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2));
            });
            Xdotool("mousemove " + item.X + " " + item.Y + " sleep 0.3 click 1 sleep 0.3 mousemove 1279 1023");
        }

        /// <summary>xdotool's pointer (and keys), as a user's.</summary>
        internal static void Xdotool(string actions)
        {
            using (System.Diagnostics.Process xdotool = System.Diagnostics.Process.Start("xdotool", actions))
                xdotool.WaitForExit();
        }

        /// <summary>The presentation of the image a viewer shows (in its first cell).</summary>
        internal static DataSet Shown(FormsViewer viewer)
        {
            DataView shown = (DataView)viewer.port(FormsViewer.DATA).pin(0).wire();
            return shown.presentation(shown.image(viewer.cell(0).getDataPoint()));
        }

        private static void Send(Control pane, int msg, int keys, int x, int y)
        {
            Control area = pane.Controls["imageArea"];
            Send(area, msg, keys, ((y - area.Top) << 16) | ((x - area.Left) & 0xFFFF));
        }

        /// <summary>
        /// The viewing controls' tool chosen through the toolbar's click handler (its button enabled), then a left drag
        /// made of the image area's window messages on the viewer's image (square, of the given size) from column x0,
        /// row y0 to x1, y1.
        /// </summary>
        internal static void DragWith(object toolbar, string tool, FormsViewer viewer, int size, int x0, int y0, int x1, int y1, bool rest = false)
        {
            Click(toolbar, tool);
            Control area = Area(viewer);
            Point from = At(area, x0, y0, size), to = At(area, x1, y1, size);
            Drag(area.Parent, from.X + area.Left, from.Y + area.Top, to.X + area.Left, to.Y + area.Top, rest);
        }

        /// <summary>A viewer in a form at the screen's corner, showing the images of the data view, once it has its screen window.</summary>
        private static FormsViewer Showing(Form form, DataViewlet images)
        {
            FormsViewer viewer = new FormsViewer { Dock = DockStyle.Fill };
            form.Controls.Add(viewer);
            viewer.port(FormsViewer.MODEL).connect(Viewer.Model.template());
            viewer.port(FormsViewer.DATA).connect("0", images);
            form.Show();
            Assert.True(Until(() => Area(viewer) != null && Area(viewer).Width > 100, 20), "no screen window");
            return viewer;
        }

        /// <summary>A 2D image with its presentation, as a data view.</summary>
        private static DataViewlet Viewlet(DataNode image, DataNode presentation)
        {
            DataViewlet viewlet = new DataViewlet();
            viewlet.beginUpdate();
            viewlet.put(image, presentation);
            viewlet.endUpdate();
            return viewlet;
        }

        /// <summary>A mouse event of the given type in the viewer's first cell, as the viewer hands it to an interactor.</summary>
        private static lornevia.imaging.viewer.events.MouseEvent Mouse(FormsViewer viewer, int type)
        {
            return new lornevia.imaging.viewer.events.MouseEvent(type, lornevia.imaging.viewer.events.MouseEvent.BUTTON1, 10, 10, 0, viewer.cell(0), null);
        }

        [Fact]
        public void EdgeEnhancementGainStepsStayOnThePresentation()
        {
            DataNode image = ImagingTests.Image((x, y) => x);
            Ui.Call(() =>
            {
                Form form = new Form { ClientSize = new Size(300, 280), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
                DataNode presentation = SoftcopyPresentation.derive(image);
                FormsViewer viewer = Showing(form, Viewlet(image, presentation));
                EdgeEnhancement edge = new EdgeEnhancement();
                edge.m_event = Mouse(viewer, lornevia.imaging.viewer.events.MouseEvent.MOUSE_PRESSED);
                edge.action("gaininc", "#start");
                edge.action("gaininc", "#start");
                DataSet parameter = presentation.getDataSetAt(Dicom.preprocessingSequence, 0, null).getDataSetAt(Dicom.preprocessingParameterSequence, 0, null);
                Assert.Equal(1.0, parameter.getDoubleAt(Dicom.preprocessingDouble, 0, -1));
                form.Close();
            });
        }

        [Fact]
        public void MprPlaneWheelStepsMoveTheReformatPlaneAlongItsNormal()
        {
            Ui.Call(() =>
            {
                DataSet series = Volume3DTests.Named("volume:Series", "0"), volume = Volume3DTests.Named("volume:Volume", "0");
                DataSet mpr = Volume3DTests.Rendered(series, volume, "REFORMAT", 8, 16, new[] { 7.5, 5, 3.5 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 });
                DataViewlet output = Volume3DTests.Render(Volume3DTests.Slices(0, 1, 2, 3, 4, 5, 6, 7), mpr);
                // the stack's range, once the volume is built from the slices
                ContextAspectFactory context = (ContextAspectFactory)ContextBroker.bindToObject("#VolumeContext");
                Assert.True(Until(() => series.aspects(context).get(5) != null, 20), "no stack range");
                Form form = new Form { ClientSize = new Size(300, 280), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
                FormsViewer viewer = Showing(form, output);
                DataSet plane = lornevia.application.data.utilities.Render3dModel.getBasePlane((DataNode)mpr);
                Func<double> y = () => ((double[])plane.get(537350422).toArray())[1];
                MPRPlane interactor = new MPRPlane();
                interactor.m_event = Mouse(viewer, lornevia.imaging.viewer.events.MouseEvent.MOUSE_WHEEL_DOWN);
                interactor.action("mprPlane", "#start");
                Assert.True(y() < 5, "the plane did not move back");
                interactor.m_event = Mouse(viewer, lornevia.imaging.viewer.events.MouseEvent.MOUSE_WHEEL_UP);
                interactor.action("mprPlane", "#start");
                Assert.Equal(5, y(), 6);
                form.Close();
            });
        }

        [Fact]
        public void WindowLevelZoomAndPanToolsActOnTheViewerThroughTheScheme()
        {
            DataNode image = ImagingTests.Image((x, y) => x >= 24 && x < 40 && y >= 24 && y < 40 ? 900 : 100);
            InteractionScheme.Model.template();
            string file = Path.Combine(AppFixture.NewFolder(), "scheme.xml");
            File.WriteAllText(file, string.Format(Scheme, string.Format(Item, "greyscale.wl", 0) + string.Format(Item, "displayedarea.zoom", 1) + string.Format(Item, "displayedarea.pan", 2)));
            Ui.Call(() =>
            {
                Form form = new Form { ClientSize = new Size(300, 280), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
                FormsViewer viewer = new FormsViewer { Dock = DockStyle.Fill };
                form.Controls.Add(viewer);
                viewer.port(FormsViewer.MODEL).connect(Viewer.Model.template());
                viewer.port(FormsViewer.DATA).connect("0", new DataViewlet());
                form.Show();
                DataNode presentation = SoftcopyPresentation.derive(image);
                DataViewlet viewlet = (DataViewlet)viewer.port(FormsViewer.DATA).pin(0).wire();
                viewlet.beginUpdate();
                viewlet.clear();
                viewlet.put(image, presentation);
                viewlet.endUpdate();

                InteractionScheme scheme = new InteractionScheme();
                scheme.setModel(lornevia.application.data.utilities.DataSetUtil.readModel(file));
                viewer.port(FormsViewer.INTERACTOR).connect("scheme", scheme);
                Assert.True(viewer.port(FormsViewer.INTERACTOR).contains(typeof(GreyScale).FullName));
                Assert.True(viewer.port(FormsViewer.INTERACTOR).contains(typeof(lornevia.application.imaging.interactors.DisplayedArea).FullName));

                Control pane = null;
                Assert.True(Until(() =>
                {
                    lornevia.toolkit.imaging.ScreenWindow window = viewer.portal.getRenderSource()?.getCookie(0) as lornevia.toolkit.imaging.ScreenWindow;
                    Control area = window == null ? null : Control.FromHandle((IntPtr)window.getWindowHandle());
                    pane = area?.Parent;
                    return area != null && area.Width > 100;
                }, 20), "no screen window");
                int cx = pane.Width / 2, cy = pane.Height / 2;

                // window/level: the current interaction (a left drag changes the presentation's window)
                DataSet voi = presentation.getDataSetAt(Dicom.softcopyVoiLutSequence, 0, null);
                string center = Value(voi, Dicom.windowCenter), width = Value(voi, Dicom.windowWidth);
                Drag(pane, cx, cy, cx + 40, cy + 20);
                Assert.True(Until(() => Value(voi, Dicom.windowCenter) != center && Value(voi, Dicom.windowWidth) != width, 10), "window/level unchanged");

                // zoom: dragging up shrinks the displayed area (1,1)-(64,64) about its centre
                DataSet area = presentation.getDataSetAt(Dicom.displayedAreaSelectionSequence, 0, null);
                Func<double[]> corners = () => new[] { GeomTrafo.getTLHC(area).getX(), GeomTrafo.getBRHC(area).getX() };
                Assert.Equal(new[] { 1.0, 64 }, corners());
                scheme.setCurrentInteraction("displayedarea.zoom");
                center = Value(voi, Dicom.windowCenter);
                Drag(pane, cx, cy, cx, cy - 8);
                Assert.True(Until(() => corners()[0] > 1 && corners()[1] < 64, 10), "zoom unchanged");
                Assert.Equal(65, corners()[0] + corners()[1], 3);
                Assert.Equal(center, Value(voi, Dicom.windowCenter));

                // pan: dragging right moves the displayed area left over the image by the image pixels the drag covers at
                // this zoom (some 4.6 screen pixels an image pixel), keeping its size: the image follows the pointer
                double[] zoomed = corners();
                Func<int, double> imageX = x => viewer.cell(0).cellToImage(new java.awt.Point(x, cy)).getX();
                double covered = imageX(cx + 120) - imageX(cx);
                scheme.setCurrentInteraction("displayedarea.pan");
                Drag(pane, cx, cy, cx + 120, cy);
                Assert.True(Until(() => corners()[0] < zoomed[0], 10), "pan unchanged");
                Assert.InRange(corners()[0], zoomed[0] - covered - 0.5, zoomed[0] - covered + 0.5);
                Assert.Equal(zoomed[1] - zoomed[0], corners()[1] - corners()[0], 3);
                form.Close();
            });
        }

        /// <summary>Images of one series (a bright block on each), as a data view; each a CT image (a secondary capture takes no measures).</summary>
        private static DataNode[] Stack(int count)
        {
            ImagingTests.Image((x, y) => 0);
            DataNode[] images = new DataNode[count];
            for (int z = 0; z < count; z++)
            {
                ushort[] pixels = new ushort[64 * 64];
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = (ushort)(i % 64 >= 24 && i % 64 < 40 && i / 64 >= 24 && i / 64 < 40 ? 900 : 100);
                DataCluster cluster = new DataCluster(ContextBroker.infospace());
                new DcmReader().read(cluster, Part10.Write("1.2.3.30." + (z + 1), z + 1, 64, 64, pixels, "500", "1000", new double[] { 0, 0, z * 2.0 }, "1.2.3.30"));
                images[z] = (DataNode)cluster.content().iterator().next();
                images[z].setAt(Dicom.sopClassUid, 0, "1.2.840.10008.5.1.4.1.1.2");
            }
            return images;
        }

        [Fact]
        public void MeasureAndScrollToolsActOnTheViewerThroughTheScheme()
        {
            DataNode[] images = Stack(4);
            InteractionScheme.Model.template();
            string file = Path.Combine(AppFixture.NewFolder(), "scheme.xml");
            File.WriteAllText(file, string.Format(Scheme, string.Format(Item, "greyscale.wl", 0) + string.Format(Item, "graphicannotation.measure", 1) + string.Format(Item, "scroll.down", 2)));
            Ui.Call(() =>
            {
                Form form = new Form { ClientSize = new Size(300, 280), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
                FormsViewer viewer = new FormsViewer { Dock = DockStyle.Fill };
                form.Controls.Add(viewer);
                viewer.port(FormsViewer.MODEL).connect(Viewer.Model.template());
                viewer.port(FormsViewer.DATA).connect("0", new DataViewlet());
                form.Show();
                DataViewlet viewlet = (DataViewlet)viewer.port(FormsViewer.DATA).pin(0).wire();
                DataNode presentation = SoftcopyPresentation.derive(images[0]);
                viewlet.beginUpdate();
                viewlet.clear();
                viewlet.put(images[0], presentation);
                for (int z = 1; z < images.Length; z++)
                    viewlet.put(images[z], SoftcopyPresentation.derive(images[z]));
                viewlet.endUpdate();
                InteractionScheme scheme = new InteractionScheme();
                scheme.setModel(lornevia.application.data.utilities.DataSetUtil.readModel(file));
                viewer.port(FormsViewer.INTERACTOR).connect("scheme", scheme);
                Assert.True(viewer.port(FormsViewer.INTERACTOR).contains(typeof(lornevia.application.imaging.interactors.GraphicAnnotation).FullName));
                Assert.True(viewer.port(FormsViewer.INTERACTOR).contains(typeof(Scroll).FullName));

                Control pane = null;
                Assert.True(Until(() =>
                {
                    lornevia.toolkit.imaging.ScreenWindow window = viewer.portal.getRenderSource()?.getCookie(0) as lornevia.toolkit.imaging.ScreenWindow;
                    Control area = window == null ? null : Control.FromHandle((IntPtr)window.getWindowHandle());
                    pane = area?.Parent;
                    return area != null && area.Width > 100;
                }, 20), "no screen window");
                int cx = pane.Width / 2, cy = pane.Height / 2;

                // measure: a left drag draws a line on the image, made a measurement with its result text
                scheme.setCurrentInteraction("graphicannotation.measure");
                Drag(pane, cx - 40, cy, cx + 40, cy);
                Assert.True(Until(() => presentation.sizeOf(Dicom.graphicAnnotationSequence) > 0, 10), "no measurement");
                DataSet annotation = presentation.getDataSetAt(Dicom.graphicAnnotationSequence, 0, null);
                Assert.Equal(lornevia.application.imaging.utilities.GraphicUtils.GraphicTypes.measurement, annotation.getIntAt(lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0, 0));
                // its result line (measured in the background) gives the line's length
                Func<string> lines = () => string.Join("|", Array.ConvertAll(annotation.select(".//dicom:Text"), t => ((DataSet)t).getStringAt(Dicom.unformattedTextValue, 0, "")));
                Assert.True(Until(() => lines().Contains("mm"), 10), lines());

                // scroll: dragging down pages the viewer on through the series, an image a step
                lornevia.application.imaging.utilities.DataIndexer indexer = new lornevia.application.imaging.utilities.DataIndexer(viewer);
                Assert.Equal(0, indexer.getOffset());
                scheme.setCurrentInteraction("scroll.down");
                Drag(pane, cx, cy - 20, cx, cy + 20);
                Assert.True(Until(() => indexer.getOffset() > 0, 10), "scroll unchanged");
                Assert.InRange(indexer.getOffset(), 1, images.Length - 1);
                form.Close();
            });
        }
    }
}
