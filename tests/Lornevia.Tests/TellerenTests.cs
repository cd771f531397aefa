using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using lornevia.application.telleren;
using lornevia.application.telleren.net;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.embryos.client.data;
using lornevia.net.client;
using lornevia.toolkit;
using lornevia.util;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The Telleren product (parts 021, 022, 023, 005). It is made as c4's product factory makes it; its
    /// certificate is refused by the factory's ProductValidator, so the test goes on just behind that check, as the
    /// factory does with a valid product: its c4 parent hosts and initializes it. Its studies come over HTTP from a
    /// server on 127.0.0.1 (the test's own, answering in the wire format of 032's HTTP client) named by the gateway's
    /// setting http.context; the load request reaches the product's requestor on the local port of its setting
    /// http.port. Reading the slices starts just behind DicomContext's licence check, which the licence stand-in
    /// refuses: the context is primed as it stands once the licence is granted. The archive of the request tells the
    /// markup's user, permissions and save address (and, once a GSPS was saved there, its read address); markups go to
    /// the server as GSPS and AIM XML (parts 022, 006).
    /// </summary>
    public class TellerenTests
    {
        internal const string SeriesUid = "1.2.3.4", SopUid = "1.2.3.4.5", SopUid2 = "1.2.3.4.6";
        /// <summary>A second series of the study, and its first image.</summary>
        private const string NextSeriesUid = "1.2.3.7", NextSopUid = "1.2.3.7.5";
        private const int Size = 64;
        private static readonly Postmaster postmaster;
        /// <summary>The server of the tests, and the product, started once: c4 hosts one Telleren in a process.</summary>
        internal static readonly Server server = new Server(Archive);
        private static Started started;
        /// <summary>Whether the archive lets the user write the markup.</summary>
        private static volatile bool writable = true;

        static TellerenTests()
        {
            ContextBroker.supersede(ContextBroker.DEFAULT_INFOSPACE, java.lang.Class.FromType(typeof(DataSpace)));
            typeof(lornevia.data.dicom.DicomContext).GetField("dicomLic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
            // The imaging server (the stand-in, started by the toolkit's connection) on a free port, not on the default
            // one, where the server of a product that has just ended may still be going.
            java.lang.System.setProperty("lornevia/imaging/ImagingContext.imaging", "localhost:" + FreePort());
            // The product runs on the thread of the postmaster and its message loop, as on the program's main thread.
            ManualResetEvent bound = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                ContextBroker.bindToObject(ContextBroker.POSTMASTER);
                bound.Set();
                System.Windows.Forms.Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            bound.WaitOne();
            postmaster = (Postmaster)ContextBroker.bindToObject(ContextBroker.POSTMASTER);
        }

        [Fact]
        public void TellerenStartsLoadsAStudyFromTheServerAndShowsReview()
        {
            Started started = Product();
            Assert.Equal(MainUI.Page.Review, OnUi(() => started.product.getMainUI().getCurrentPage()));

            Load(started);
            Assert.Contains(Requests(), r => r.StartsWith("/stack?") && Get(r, "get") == "slices" && Get(r, "id") == SeriesUid);
            OnUi(() =>
            {
                // The study is the product's active data, wired to the review page's data port.
                DataSource active = started.product.getDataContext().getSource();
                Assert.True(active.content().size() > 0);
                Portal viewPage = (Portal)started.product.getMainUI().getViewPage();
                Assert.True(viewPage.port("#DataPort").containsWire(active));
                Assert.Equal(MainUI.Page.Review, started.product.getMainUI().getCurrentPage());
                return 0;
            });
            // The viewer's first image, its pixels fetched over /render, drawn by the imaging server in the viewer's
            // screen window (window centre 500, width 1000): its bright square (900) as 229, the dark rest (100) as 26.
            for (int i = 0; i < 300 && !OnUi(() => Shows(started, 32, 32, 229) && Shows(started, 12, 32, 26)); i++)
                Thread.Sleep(100);
            Assert.Contains(Requests(), r => r.StartsWith("/render?") && Get(r, "sop") == SopUid);
            Assert.True(OnUi(() => Shows(started, 32, 32, 229) && Shows(started, 12, 32, 26)), "the image is not drawn");

            // A second series loaded the same way takes the viewer's place of the first: its first image, bright all
            // over, is drawn from its pixels.
            Load(started, NextSeriesUid);
            for (int i = 0; i < 300 && !OnUi(() => Shows(started, 12, 32, 229)); i++)
                Thread.Sleep(100);
            Assert.Contains(Requests(), r => r.StartsWith("/render?") && Get(r, "sop") == NextSopUid);
            Assert.True(OnUi(() => Shows(started, 12, 32, 229) && Shows(started, 32, 32, 229)), "the second series is not drawn");
        }

        /// <summary>
        /// A user draws a lesion line: RECIST (offered by the viewer's interaction scheme) chosen on the toolbar (its click
        /// handler), a left drag on the viewer's image across the bright square (16 pixels of 1 mm), made of the image
        /// area's window messages. The measure controls give the line a row in alice's active layer: Tumor 1 (the lesion
        /// controls' first lesion, also when window/level was dragged first), some 16 mm (the drag's ends are screen
        /// pixels), its length and its label under it drawn beside the line's end, they and the line in the layer's colour
        /// that the line carries (the imaging server is given it as a hex colour). Window/level chosen back on the
        /// toolbar: a drag below the line widens the shown image's window again.
        /// </summary>
        [Fact]
        public void ALesionLineDrawnWithTheToolbarsRecistToolIsMeasured()
        {
            Started started = Product();
            Load(started);
            for (int i = 0; i < 300 && !OnUi(() => Shows(started, 32, 32, 229)); i++)
                Thread.Sleep(100);
            lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore core = Measure(started);
            Func<double> width = () => OnUi(() =>
            {
                DataView shown = (DataView)Viewer(started).port("#DataPort").pin(0).wire();
                return shown.presentation(shown.image(Viewer(started).cell(0).getDataPoint())).getDataSetAt(lornevia.data.dicom.Dicom.softcopyVoiLutSequence, 0).getDoubleAt(lornevia.data.dicom.Dicom.windowWidth, 0);
            });
            // Window/level first, the image's cell taking the focus as a click gives it: the lesion controls number the
            // next lesion for window/level (none), then follow the change to RECIST.
            Use(started, "greyscale.wl", 24, 32, 40, 32);
            OnUi(() => { Viewer(started).cell(0).focus(); return 0; });
            for (int i = 0; i < 100 && width() <= 1000; i++)
                Thread.Sleep(100);
            double first = width();
            Use(started, "recist.drawtarget", 24, 32, 40, 32);
            for (int i = 0; i < 100 && OnUi(() => core.getNumberOfRows()) < 2; i++)
                Thread.Sleep(100);
            string[] row = OnUi(() => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, core.getNumberOfColumns()), c => core.getCellValue(1, c))));
            Assert.Contains("Tumor 1", row);
            Assert.Contains(row, v => v.EndsWith(" mm") && Math.Abs(double.Parse(v.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture) - 16) < 1);
            // Its length and, under it, its label are drawn at the line's end (both attached there), right of the square;
            // they and the line across the square are drawn in the colour of alice's layer that the line carries (the labels
            // take the line's colour).
            System.Drawing.Color layer = System.Drawing.Color.FromArgb(OnUi(() => ((DataSet)System.Linq.Enumerable.First(InteractionTests.Shown(Viewer(started)).select(".//dicom:Graphic"),
                g => ((DataSet)g).contains(lornevia.data.dicom.Dicom.graphicLineColor))).getIntAt(lornevia.data.dicom.Dicom.graphicLineColor, 0)));
            Func<System.Drawing.Point, bool> coloured = at => { System.Drawing.Color c = InteractionTests.Colour(Area(started), at); return Math.Abs(c.R - layer.R) + Math.Abs(c.G - layer.G) + Math.Abs(c.B - layer.B) < 60; };
            Func<int, bool> lit = top => OnUi(() => System.Linq.Enumerable.Any(System.Linq.Enumerable.Range(0, 192), p => coloured(InteractionTests.At(Area(started), 44 + p % 16, top + p / 16))));
            for (int i = 0; i < 100 && !lit(34); i++)
                Thread.Sleep(100);
            Assert.True(lit(19) && lit(34), "no length and label beside the line in its layer's colour " + layer);
            System.Drawing.Point middle = OnUi(() => InteractionTests.At(Area(started), 32, 32));
            Assert.True(OnUi(() => System.Linq.Enumerable.Any(System.Linq.Enumerable.Range(-8, 17), d => coloured(new System.Drawing.Point(middle.X, middle.Y + d)))), "the line is not in its layer's colour " + layer);

            // Back to window/level on the toolbar: a drag below the line (a press on it would modify it) widens the window
            // of the image the viewer shows again.
            Use(started, "greyscale.wl", 24, 48, 40, 48);
            for (int i = 0; i < 100 && width() <= first; i++)
                Thread.Sleep(100);
            Assert.True(first > 1000 && width() > first, "window/level unchanged");
        }

        /// <summary>
        /// Zoom chosen on the toolbar (its click handler): the first drag up the image, the pointer resting a moment after
        /// the press, zooms in (the shown image's displayed area, 64 pixels wide, narrows).
        /// </summary>
        [Fact]
        public void AZoomDragRightAfterTheToolbarClickZooms()
        {
            Started started = Product();
            Load(started);
            for (int i = 0; i < 300 && !OnUi(() => Shows(started, 32, 32, 229)); i++)
                Thread.Sleep(100);
            Func<double> width = () => OnUi(() =>
            {
                DataView shown = (DataView)Viewer(started).port("#DataPort").pin(0).wire();
                DataSet area = shown.presentation(shown.image(Viewer(started).cell(0).getDataPoint())).getDataSetAt(lornevia.data.dicom.Dicom.displayedAreaSelectionSequence, 0, null);
                return area == null ? 64 : lornevia.imaging.GeomTrafo.getBRHC(area).getX() - lornevia.imaging.GeomTrafo.getTLHC(area).getX() + 1;
            });
            Assert.Equal(64, width(), 3);
            Use(started, "displayedarea.zoom", 32, 40, 32, 24, true);
            for (int i = 0; i < 100 && width() > 63; i++)
                Thread.Sleep(100);
            Assert.InRange(width(), 8, 63);
        }

        /// <summary>
        /// Paging through the loaded series (its two images) on the review viewer, whatever the tool: a wheel notch toward
        /// the user (the image area's wheel message, the pointer resting on the image) shows image 2 (dark all over), a
        /// notch away image 1 again, and PageDown (the image area's key messages) the series' last image, 2.
        /// </summary>
        [Fact]
        public void TheWheelAndPageDownOnTheImagePageThroughTheSeries()
        {
            Started started = Product();
            Load(started);
            for (int i = 0; i < 300 && !OnUi(() => Shows(started, 32, 32, 229)); i++)
                Thread.Sleep(100);
            Func<int, bool> shows = image => OnUi(() => Viewer(started).cell(0).getDataPoint().get(0) == image && Shows(started, 32, 32, image == 0 ? 229 : 26));
            OnUi(() => { InteractionTests.Wheel(Area(started), -120); return 0; });
            for (int i = 0; i < 100 && !shows(1); i++)
                Thread.Sleep(100);
            Assert.True(shows(1), "the wheel did not page on");
            OnUi(() => { InteractionTests.Wheel(Area(started), 120); return 0; });
            for (int i = 0; i < 100 && !shows(0); i++)
                Thread.Sleep(100);
            Assert.True(shows(0), "the wheel did not page back");
            // VK_NEXT
            OnUi(() => { InteractionTests.Key(Area(started), 0x22); return 0; });
            for (int i = 0; i < 100 && !shows(1); i++)
                Thread.Sleep(100);
            Assert.True(shows(1), "PageDown did not page on");
        }

        /// <summary>
        /// The graphic tools of the toolbar (Measure, Graphics and Telleren's Contours menus, from the viewer's scheme): the
        /// graphic annotation interactor draws the shape that the chosen interaction names. Measure > Line dragged along the
        /// image's dark top (32 pixels of 1 mm) is labelled some 32 mm and drawn dashed in the colour of alice's active layer
        /// that the layer controls give the interactor (the lesion chain hands it to them), and the editor of its own label
        /// opens, where alice types M1 and clicks on empty image with xdotool's pointer, which ends the edit; a right press on
        /// the line then opens its object menu, whose Delete takes it away (the editor held the pointer, and a quick click's
        /// release, reported to it, was lost when it was gone before the release came in: the left button stayed held and
        /// no right press matched a mode until another left click); its Edit Label, chosen twice with the focus off the viewer,
        /// opens the label's editor each time, and the typed label is the line's (the editor's cell was the viewer's focused
        /// one, none without the focus, which the first editor took and did not give back); Graphics > Arrow draws an arrow (its
        /// line and head, six points). Telleren's own Contours > Freehand item and its coordinate probe choose the
        /// interactions they name without their "telleren." prefix.
        /// </summary>
        [Fact]
        public void TheToolbarsMeasureAndDrawToolsDrawTheirShapesOnTheImage()
        {
            Started started = Product();
            Load(started);
            for (int i = 0; i < 300 && !OnUi(() => Shows(started, 32, 32, 229)); i++)
                Thread.Sleep(100);
            Use(started, "graphicannotation.measure.line", 16, 8, 48, 8);
            Func<string[]> texts = () => OnUi(() => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(InteractionTests.Shown(Viewer(started)).select(".//dicom:Text"), t => ((DataSet)t).getStringAt(lornevia.data.dicom.Dicom.unformattedTextValue, 0, ""))));
            Func<string, bool> measured = v => System.Text.RegularExpressions.Regex.IsMatch(v, "^[0-9]+: [0-9.]+ mm$") && Math.Abs(double.Parse(v.Split(' ')[1], System.Globalization.CultureInfo.InvariantCulture) - 32) < 1.5;
            for (int i = 0; i < 100 && !System.Linq.Enumerable.Any(texts(), measured); i++)
                Thread.Sleep(100);
            Assert.Contains(texts(), v => measured(v));
            System.Drawing.Color layer = System.Drawing.Color.FromArgb(OnUi(() => ((lornevia.application.mirror.imaging.utilities.LayerManager)((lornevia.imaging.protocol.Composer)((lornevia.application.imaging.viewpage.ViewPageUI)started.product.getMainUI().getViewPage()).getCurrentPage().getObjects().get("Review.1")).component("LayerControlsCLR")).getActiveColor()));
            System.Drawing.Point middle = OnUi(() => InteractionTests.At(Area(started), 32, 8));
            // dashed, as measurements are: 13 columns hold a dash
            Func<bool> drawn = () => OnUi(() => System.Linq.Enumerable.Any(System.Linq.Enumerable.Range(0, 13 * 17), d =>
            {
                System.Drawing.Color c = InteractionTests.Colour(Area(started), new System.Drawing.Point(middle.X + d / 17 - 6, middle.Y + d % 17 - 8));
                return Math.Abs(c.R - layer.R) + Math.Abs(c.G - layer.G) + Math.Abs(c.B - layer.B) < 60;
            }));
            for (int i = 0; i < 100 && !drawn(); i++)
                Thread.Sleep(100);
            Assert.True(drawn(), "the measured line is not drawn in alice's layer colour " + layer);
            // The measurement's own label: its editor opens at the line's end; alice types M1 and clicks on empty image.
            OnUi(() => { InteractionTests.Type(Viewer(started), "M1", false); return 0; });
            System.Drawing.Point empty = OnUi(() => Area(started).PointToScreen(InteractionTests.At(Area(started), 32, 48)));
            // a quick click: the button up a millisecond after it went down
            Xdotool("mousemove " + empty.X + " " + empty.Y + " sleep 0.3 mousedown 1 sleep 0.001 mouseup 1");
            Func<string, bool> labelled = label => OnUi(() => System.Linq.Enumerable.Any(InteractionTests.Shown(Viewer(started)).select(".//dicom:GraphicAnnotation"), a =>
                System.Linq.Enumerable.Any(((DataSet)a).select(".//dicom:Text"), t => ((DataSet)t).getStringAt(lornevia.data.dicom.Dicom.unformattedTextValue, 0, "") == label)
                && System.Linq.Enumerable.Any(((DataSet)a).select(".//dicom:Graphic"), g => ((DataSet)g).getStringAt(lornevia.data.dicom.Dicom.graphicLineStyle, 0, "") == "DASHED")));
            for (int i = 0; i < 50 && !labelled("M1"); i++)
                Thread.Sleep(100);
            Assert.True(labelled("M1"), "no dashed line labelled M1");
            // Edit Label on the line's menu, twice: alice types L2, then L3, each ended with Return; the focus is off the viewer
            // first (the window's own, as another control's), where the first edit had left it
            foreach (string label in new[] { "L2", "L3" })
            {
                OnUi(() => Viewer(started).FindForm().Focus());
                WithTheMenu(started, 32, 8, "addEditLabelMenuItem", "Edit Label");
                OnUi(() => { InteractionTests.Type(Viewer(started), label); return 0; });
                for (int i = 0; i < 50 && !labelled(label); i++)
                    Thread.Sleep(100);
                Assert.True(labelled(label), "no dashed line labelled " + label);
            }
            Assert.True(OnUi(() => Area(started).Focused), "the label's editor did not give the image its focus back");
            WithTheMenu(started, 32, 8);
            for (int i = 0; i < 50 && labelled("L3"); i++)
                Thread.Sleep(100);
            Assert.False(labelled("L3"), "the measured line is still there");

            Use(started, "graphicannotation.draw.arrow", 16, 56, 48, 56);
            Assert.True(OnUi(() => System.Linq.Enumerable.Any(InteractionTests.Shown(Viewer(started)).select(".//dicom:Graphic"), g => ((DataSet)g).getStringAt(0x20011071, 0, "") == "ARROW"
                && ((DataSet)g).getIntAt(lornevia.data.dicom.Dicom.numberOfGraphicPoints, 0, 0) == 6)), "no arrow");

            lornevia.application.imaging.interactors.InteractionScheme scheme = OnUi(() => (lornevia.application.imaging.interactors.InteractionScheme)Viewer(started).port("#Arbitrator").pin(0).wire());
            foreach (string tool in new[] { "telleren.graphicannotation.draw.polygon", "telleren.coordinateprober.query" })
                Assert.Equal(tool.Substring("telleren.".Length), OnUi(() =>
                {
                    InteractionTests.Click(started.product.getMainUI().getViewingControls(), tool);
                    return scheme.getCurrentInteraction();
                }));
        }

        /// <summary>
        /// Measure > Ellipse ROI dragged inside the image's bright square (900, pixels of 1 mm) over 14 x 14 pixels: its
        /// result line gives the area, about 154 mm², and the mean, minimum and maximum of the pixels inside, 900, which the
        /// imaging server takes from the pixels it holds (within the measurement worker's wait of a second).
        /// The header of the result lines is anchored one line above the first of them, and a window/level drag begun on it
        /// changes the window (the text interactor took the press, as if the header were a user's text to move).
        /// </summary>
        [Fact]
        public void AnEllipseMeasuredWithTheToolbarsRoiToolGivesItsAreaAndStatistics()
        {
            Started started = Product();
            Load(started);
            for (int i = 0; i < 300 && !OnUi(() => Shows(started, 32, 32, 229)); i++)
                Thread.Sleep(100);
            Use(started, "graphicannotation.measure.ellipse", 25, 25, 39, 39);
            Func<string> texts = () => OnUi(() => string.Join("|", System.Linq.Enumerable.Select(InteractionTests.Shown(Viewer(started)).select(".//dicom:Text"), t => ((DataSet)t).getStringAt(lornevia.data.dicom.Dicom.unformattedTextValue, 0, ""))));
            for (int i = 0; i < 100 && !texts().Contains("900"); i++)
                Thread.Sleep(100);
            Assert.Matches(@"1: 1[56]\d mm2 +HU +900 +900 +900", texts());
            // the lines' header (graphic number 0) has a place of its own, one line above the first of them (it went on from
            // whichever string the imaging server drew before it, e.g. under the measured line's label)
            Assert.True(OnUi(() =>
            {
                DataSet[] shown = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<DataSet>(InteractionTests.Shown(Viewer(started)).select(".//dicom:Text")));
                DataSet header = Array.Find(shown, t => t.getIntAt(lornevia.data.dicom.Dicom.graphicNumber, 0, -1) == 0), line = Array.Find(shown, t => t.getStringAt(lornevia.data.dicom.Dicom.unformattedTextValue, 0, "").StartsWith("1: "));
                Func<DataSet, float> y = t => ((float[])t.get(lornevia.data.dicom.Dicom.anchorPoint).toArray(new float[0]))[1];
                return header != null && header.contains(lornevia.data.dicom.Dicom.anchorPoint) && Math.Abs(y(header) - y(line) + lornevia.application.imaging.utilities.MeasureUtils.defaultSpacing) < 0.001;
            }), "the result lines' header has no place above them");
            // a drag that begins on the header goes to the current tool, window/level, and leaves the header where it is (the
            // text interactor moved it, adding the drag's image pixels to its place in fractions of the window)
            Func<float[]> header = () => OnUi(() => (float[])System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<DataSet>(InteractionTests.Shown(Viewer(started)).select(".//dicom:Text")),
                t => t.getIntAt(lornevia.data.dicom.Dicom.graphicNumber, 0, -1) == 0).get(lornevia.data.dicom.Dicom.anchorPoint).toArray(new float[0]));
            Func<double> width = () => OnUi(() => InteractionTests.Shown(Viewer(started)).getDataSetAt(lornevia.data.dicom.Dicom.softcopyVoiLutSequence, 0).getDoubleAt(lornevia.data.dicom.Dicom.windowWidth, 0));
            float[] at = (float[])header().Clone();
            double window = width();
            OnUi(() =>
            {
                System.Windows.Forms.Control area = Area(started);
                int y = area.Top + (int)(at[1] * area.ClientSize.Height) + 5;
                InteractionTests.Click(started.product.getMainUI().getViewingControls(), "greyscale.wl");
                InteractionTests.Drag(area.Parent, area.Left + 20, y, area.Left + 60, y);
                return 0;
            });
            for (int i = 0; i < 50 && width() == window; i++)
                Thread.Sleep(100);
            Assert.Equal(at, header());
            Assert.True(width() != window, "the drag on the result lines did not reach window/level");
        }

        /// <summary>
        /// A right press on a drawn object opens its menu, whose Delete removes it: a Contours > Freehand loop
        /// (the image area's window messages) round the bright square, labelled Tumor 1 in the measure controls; the right
        /// button pressed on its right side with xdotool's pointer (through the viewer's own event path, window/level the
        /// current tool) opens the graphic annotation interactor's object menu there, and Delete, clicked with the pointer,
        /// takes the loop off the image's presentation and its row out of the measure controls.
        /// </summary>
        [Fact]
        public void DeleteOnADrawnContoursMenuRemovesIt()
        {
            Started started = Product();
            Load(started);
            for (int i = 0; i < 300 && !OnUi(() => Shows(started, 32, 32, 229)); i++)
                Thread.Sleep(100);
            lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore core = Measure(started);
            int rows = OnUi(() => core.getNumberOfRows());
            Func<int> loops = () => OnUi(() => System.Linq.Enumerable.Count(InteractionTests.Shown(Viewer(started)).select(".//dicom:Graphic"), g => ((DataSet)g).getStringAt(lornevia.data.dicom.Dicom.graphicType, 0, "") == "POLYGON"));
            OnUi(() =>
            {
                InteractionTests.Click(started.product.getMainUI().getViewingControls(), "telleren.graphicannotation.draw.polygon");
                System.Windows.Forms.Control area = Area(started);
                // WM_LBUTTONDOWN, WM_MOUSEMOVE (the button held) round the square's corners, WM_LBUTTONUP
                int[] corners = { 20, 20, 44, 20, 44, 44, 20, 44, 20, 21 };
                for (int c = 0; c < corners.Length; c += 2)
                    for (int s = c == 0 ? 0 : 1; s <= (c == 0 ? 0 : 4); s++)
                    {
                        System.Drawing.Point p = c == 0 ? InteractionTests.At(area, corners[0], corners[1])
                            : InteractionTests.At(area, corners[c - 2] + (corners[c] - corners[c - 2]) * s / 4, corners[c - 1] + (corners[c + 1] - corners[c - 1]) * s / 4);
                        InteractionTests.Send(area, c == 0 ? 0x201 : 0x200, 1, (p.Y << 16) | p.X);
                    }
                System.Drawing.Point end = InteractionTests.At(area, 20, 21);
                InteractionTests.Send(area, 0x202, 0, (end.Y << 16) | end.X);
                InteractionTests.Click(started.product.getMainUI().getViewingControls(), "greyscale.wl");
                return 0;
            });
            for (int i = 0; i < 100 && OnUi(() => core.getNumberOfRows()) == rows; i++)
                Thread.Sleep(100);
            Assert.True(loops() > 0, "no loop drawn");
            Assert.True(OnUi(() => core.getNumberOfRows()) > rows, "no row for the loop");

            WithTheMenu(started, 44, 32);
            for (int i = 0; i < 100 && loops() > 0; i++)
                Thread.Sleep(100);
            Assert.Equal(0, loops());
            Assert.Equal(rows, OnUi(() => core.getNumberOfRows()));
        }

        /// <summary>The right button pressed with xdotool's pointer on the review image's column x, row y opens the graphic
        /// annotation interactor's object menu there, and its item (Delete unless told) is clicked with the pointer.</summary>
        private static void WithTheMenu(Started started, int x, int y, string field = "deleteObjectMenuItem", string text = "Delete")
        {
            InteractionTests.WithTheMenu(body => OnUi(body), OnUi(() => Viewer(started)), x, y, Size, field, text);
        }

        /// <summary>xdotool's pointer (and keys), as a user's.</summary>
        private static void Xdotool(string actions)
        {
            InteractionTests.Xdotool(actions);
        }

        /// <summary>
        /// The text tool (Graphics > Text): a click on the image opens the text's editor there, which takes the focus; the
        /// typed text, ended with Return, is the text of the image's presentation, anchored where it was clicked. Then a
        /// click on the image (window/level) gives it the focus (where Mono sends the wheel), and a wheel notch pages on.
        /// </summary>
        [Fact]
        public void ATextAddedWithTheToolbarsTextToolIsOnTheImage()
        {
            Started started = Product();
            Load(started);
            for (int i = 0; i < 300 && !OnUi(() => Shows(started, 32, 32, 229)); i++)
                Thread.Sleep(100);
            Use(started, "textannotation.add", 20, 12, 20, 12);
            OnUi(() => { InteractionTests.Type(Viewer(started), "Hello"); return 0; });
            DataSet text = OnUi(() => (DataSet)System.Linq.Enumerable.FirstOrDefault(InteractionTests.Shown(Viewer(started)).select(".//dicom:Text"), t => ((DataSet)t).getStringAt(lornevia.data.dicom.Dicom.unformattedTextValue, 0, "") == "Hello"));
            Assert.NotNull(text);
            float[] anchor = OnUi(() => (float[])text.get(lornevia.data.dicom.Dicom.anchorPoint).toArray(new float[0]));
            Assert.InRange(anchor[0], 19, 21);
            Assert.InRange(anchor[1], 11, 13);
            Use(started, "greyscale.wl", 40, 40, 40, 40);
            Assert.True(OnUi(() => Area(started).Focused), "the click did not give the image the focus");
            OnUi(() => { InteractionTests.Wheel(Area(started), -120); return 0; });
            for (int i = 0; i < 100 && OnUi(() => Viewer(started).cell(0).getDataPoint().get(0)) != 1; i++)
                Thread.Sleep(100);
            Assert.Equal(1, OnUi(() => Viewer(started).cell(0).getDataPoint().get(0)));
        }

        /// <summary>
        /// A text on the image is dragged to another place: added with the text tool, it is pressed and dragged
        /// with window/level the current tool (the image area's window messages), and its anchor follows the drag (25 image
        /// pixels right, 3 down); the shown image's window is unchanged: the press on the text moved the text.
        /// </summary>
        [Fact]
        public void ATextIsDraggedToAnotherPlace()
        {
            Started started = Product();
            Load(started);
            for (int i = 0; i < 300 && !OnUi(() => Shows(started, 32, 32, 229)); i++)
                Thread.Sleep(100);
            Use(started, "textannotation.add", 12, 50, 12, 50);
            OnUi(() => { InteractionTests.Type(Viewer(started), "Note"); return 0; });
            DataSet text = OnUi(() => (DataSet)System.Linq.Enumerable.FirstOrDefault(InteractionTests.Shown(Viewer(started)).select(".//dicom:Text"), t => ((DataSet)t).getStringAt(lornevia.data.dicom.Dicom.unformattedTextValue, 0, "") == "Note"));
            Func<double> width = () => OnUi(() => InteractionTests.Shown(Viewer(started)).getDataSetAt(lornevia.data.dicom.Dicom.softcopyVoiLutSequence, 0).getDoubleAt(lornevia.data.dicom.Dicom.windowWidth, 0));
            Func<float[]> anchor = () => OnUi(() => (float[])text.get(lornevia.data.dicom.Dicom.anchorPoint).toArray(new float[0]));
            double window = width();
            float[] from = anchor();
            Use(started, "greyscale.wl", 15, 53, 40, 56);
            for (int i = 0; i < 100 && anchor()[0] < from[0] + 20; i++)
                Thread.Sleep(100);
            Assert.InRange(anchor()[0] - from[0], 24, 26);
            Assert.InRange(anchor()[1] - from[1], 2, 4);
            Assert.Equal(window, width());
        }

        /// <summary>The toolbar's tool chosen through its click handler, then a left drag on the review image from column x0,
        /// row y0 to column x1, row y1 (the image area's window messages); with rest, the pointer rests a moment after the press.</summary>
        private static void Use(Started started, string tool, int x0, int y0, int x1, int y1, bool rest = false)
        {
            OnUi(() =>
            {
                InteractionTests.DragWith(started.product.getMainUI().getViewingControls(), tool, Viewer(started), Size, x0, y0, x1, y1, rest);
                return 0;
            });
        }

        /// <summary>The review page's measure controls.</summary>
        private static lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore Measure(Started started)
        {
            object measure = OnUi(() => ((lornevia.application.imaging.viewpage.ViewPageUI)started.product.getMainUI().getViewPage()).getCurrentPage().getObjects().get("MeasureControls"));
            return (lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore)typeof(lornevia.application.mirror.ui.measurecontrols.MeasureControlsCLR)
                .GetField("core", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(measure);
        }

        /// <summary>The review viewer.</summary>
        private static lornevia.imaging.viewer.FormsViewer Viewer(Started started)
        {
            lornevia.application.imaging.viewpage.ViewPageUI viewPage = (lornevia.application.imaging.viewpage.ViewPageUI)started.product.getMainUI().getViewPage();
            return (lornevia.imaging.viewer.FormsViewer)((lornevia.imaging.protocol.Composer)viewPage.getCurrentPage().getObjects().get("Review.1")).component("Viewer.2D");
        }

        /// <summary>The review viewer's screen window (its image area).</summary>
        private static System.Windows.Forms.Control Area(Started started)
        {
            return InteractionTests.Area(Viewer(started));
        }

        /// <summary>Whether the review viewer's screen window shows the grey at the image's column x, row y.</summary>
        private static bool Shows(Started started, int x, int y, int grey)
        {
            System.Windows.Forms.Control area = Area(started);
            return area != null && Math.Min(area.ClientSize.Width, area.ClientSize.Height) >= Size && Math.Abs(InteractionTests.Grey(area, InteractionTests.At(area, x, y)) - grey) <= 3;
        }

        [Fact]
        public void MarkupsDrawnOnReviewAreSavedToTheServerAsGspsAndAimAndLoadBack()
        {
            Preference.setBoolean(java.lang.Class.FromType(typeof(NetMarkupManager)), NetMarkupManager.OUTPUT_AIM_PREFERENCE, true);
            Started started = Product();
            Load(started);
            OnUi(() =>
            {
                // A line on the review page's image, in the current user's layer, as the drawing tools leave it.
                DataSet presentation = Review(started).presentation(Review(started).image(new DataPoint(0)));
                DataSet annotation = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
                annotation.setAt(NetContext.GRAPHIC_CREATED_BY, 0, "MEASURE@alice");
                DataSet line = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Graphic);
                line.setAt(lornevia.data.dicom.Dicom.graphicAnnotationUnits, 0, "PIXEL");
                line.setAt(lornevia.data.dicom.Dicom.graphicDimensions, 0, 2);
                line.setAt(lornevia.data.dicom.Dicom.numberOfGraphicPoints, 0, 2);
                line.set(lornevia.data.dicom.Dicom.graphicData, new float[] { 0.5f, 1, 2.5f, 2 });
                line.setAt(lornevia.data.dicom.Dicom.graphicType, 0, "POLYLINE");
                annotation.add(lornevia.data.dicom.Dicom.graphicObjectSequence, line);
                presentation.add(NetContext.GRAPHIC_ANNOTATION, annotation);
                // Saved as the layer controls save (unconfirmed): the series of each review composer of the page.
                ((NetContext)started.product.getDataContext()).saveMarkups(false);
                return 0;
            });
            for (int i = 0; i < 100 && Saved("text/xml") == null; i++)
                Thread.Sleep(100);
            byte[] gsps = Saved("application/dicom");
            Assert.Contains("1.2.840.10008.5.1.4.1.1.11.1", Encoding.ASCII.GetString(gsps));
            string aim = Encoding.UTF8.GetString(Saved("text/xml"));
            Assert.Contains("MEASURE@alice", aim);
            Assert.Contains("xsi:type=\"Polyline\"", aim);
            Assert.Contains("sopInstanceUID=\"" + SopUid + "\"", aim);

            // Loaded again, the series has the saved line on its image.
            Load(started);
            OnUi(() =>
            {
                DataSet presentation = Review(started).presentation(Review(started).image(new DataPoint(0)));
                DataSet annotation = presentation.getDataSetAt(NetContext.GRAPHIC_ANNOTATION, 0, null);
                Assert.Equal("MEASURE@alice", annotation.getStringAt(NetContext.GRAPHIC_CREATED_BY, 0, ""));
                DataSet line = annotation.getDataSetAt(lornevia.data.dicom.Dicom.graphicObjectSequence, 0, null);
                Assert.Equal(new float[] { 0.5f, 1, 2.5f, 2 }, (float[])line.get(lornevia.data.dicom.Dicom.graphicData).toArray());
                return 0;
            });
        }

        /// <summary>AIM XML without an XML declaration is read: each annotation under its Annotations root.</summary>
        [Fact]
        public void AimAnnotationsWithoutAnXmlDeclarationAreRead()
        {
            valnenor.AnnotationProxy[] annotations = lornevia.application.telleren.net.imaging.utilities.AIMUtils.ReadAnnotationsFromString(
                "<Annotations><ImageAnnotation name=\"a\"/><ImageAnnotation name=\"b\"/></Annotations>");
            Assert.Equal(2, annotations.Length);
        }

        /// <summary>
        /// A markup line with fractional points, written as AIM, reads back with the same points where the culture's
        /// decimal separator is a comma (AIM writes its numbers in XML's invariant form).
        /// </summary>
        [Fact]
        public void AMarkupsFractionalPointsReadBackFromAimUnderACommaCulture()
        {
            Product();
            Infospace infospace = ContextBroker.infospace();
            DataSet state = infospace.createDataSet(lornevia.data.dicom.Dicom.PresentationState);
            state.set(0x0020000D, "1.2.3");
            DataSet series = infospace.createDataSet(lornevia.data.dicom.Dicom.ImagesPerSeriesReference);
            series.set(0x0020000E, SeriesUid);
            state.add(0x00081115, series);
            DataSet annotation = infospace.createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
            DataSet image = infospace.createDataSet(lornevia.data.dicom.Dicom.ImageReference);
            image.set(0x00081150, "1.2.840.10008.5.1.4.1.1.2");
            image.set(0x00081155, SopUid);
            annotation.add(0x00081140, image);
            DataSet line = infospace.createDataSet(lornevia.data.dicom.Dicom.Graphic);
            line.setAt(lornevia.data.dicom.Dicom.graphicType, 0, "POLYLINE");
            line.set(lornevia.data.dicom.Dicom.graphicData, new float[] { 0.5f, 1, 2.5f, 2 });
            annotation.add(lornevia.data.dicom.Dicom.graphicObjectSequence, line);
            state.add(0x00700001, annotation);
            string aim = lornevia.application.telleren.net.imaging.utilities.AIMUtils.WriteAnnotationsToString(
                lornevia.application.telleren.net.imaging.utilities.AIMUtils.createAnnotationsFromPresentationState((DataNode)state));
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                DataSet read = lornevia.application.telleren.net.imaging.utilities.AIMUtils.createPresentationStateFromAim(aim);
                DataSet readLine = read.getDataSetAt(0x00700001, 0, null).getDataSetAt(lornevia.data.dicom.Dicom.graphicObjectSequence, 0, null);
                Assert.Equal(new float[] { 0.5f, 1, 2.5f, 2 }, (float[])readLine.get(lornevia.data.dicom.Dicom.graphicData).toArray());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// A RECIST line drawn across the square (16 pixels of 1 mm) and the layer controls' Save All clicked with xdotool's
        /// pointer (the product's window enlarged, so that the button shows): the server is sent the series' GSPS, whose
        /// measurement sequence (6509,1801, items of the data set dicom:Measurement), read as a markup is read, holds the
        /// line: its series and image, type 0 (a lesion), alice's layer, lesion number 1 and its length, some 16 mm.
        /// The server then serves what it served before.
        /// </summary>
        [Fact]
        public void SaveAllAfterARecistLinePostsAGspsWhoseMeasurementsHoldItsLength()
        {
            Started started = Product();
            Load(started);
            for (int i = 0; i < 300 && !OnUi(() => Shows(started, 32, 32, 229)); i++)
                Thread.Sleep(100);
            System.Windows.Forms.Form form = OnUi(() => Viewer(started).FindForm());
            System.Drawing.Size size = OnUi(() => form.Size);
            int posts;
            lock (server.requests)
                posts = server.posts.Count;
            try
            {
                OnUi(() => form.Size = new System.Drawing.Size(1100, 900));
                for (int i = 0; i < 100 && !OnUi(() => Shows(started, 32, 32, 229) && Area(started).Height > 300); i++)
                    Thread.Sleep(100);
                Use(started, "recist.drawtarget", 24, 32, 40, 32);
                System.Windows.Forms.Control save = OnUi(() => form.Controls.Find("saveButton", true)[0]);
                // enabled once the layer controls have the viewer, which a click on the image gives them
                OnUi(() => { Viewer(started).cell(0).focus(); return 0; });
                for (int i = 0; i < 100 && !OnUi(() => save.Enabled); i++)
                    Thread.Sleep(100);
                System.Drawing.Point button = OnUi(() => save.PointToScreen(new System.Drawing.Point(save.Width / 2, save.Height / 2)));
                Xdotool("mousemove " + button.X + " " + button.Y + " sleep 0.3 click 1 sleep 0.3 mousemove 1279 1023");
                byte[] gsps = null;
                for (int i = 0; i < 100 && gsps == null; i++, Thread.Sleep(100))
                    lock (server.requests)
                        gsps = server.posts.Count > posts ? server.posts.FindLast(p => p.type == "application/dicom")?.body : null;
                Assert.True(gsps != null, "no GSPS posted");
                DataCluster cluster = new DataCluster();
                new lornevia.data.dicom.codec.DcmChannelReader().read(cluster, new lornevia.data.dicom.channels.DcmInputByteBufferChannel(java.nio.ByteBuffer.wrap((sbyte[])(Array)gsps)));
                DataSet state = (DataSet)cluster.select(new DataSetDefinition[] { ContextBroker.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.PresentationState) }).get(0);
                DataSet measurement = state.getDataSetAt(NetContext.MEASUREMENT, 0, null);
                Assert.True(measurement != null, "no measurement sequence");
                Assert.Equal(SeriesUid, measurement.getStringAt(lornevia.data.dicom.Dicom.SERIES_INSTANCE_UID, 0, ""));
                Assert.Equal(1, measurement.getIntAt(lornevia.data.dicom.Dicom.INSTANCE_NUMBER, 0, -1));
                Assert.Equal(0, measurement.getIntAt(NetContext.MEASUREMENT_TYPE, 0, -1));
                Assert.EndsWith("@alice", measurement.getStringAt(NetContext.GRAPHIC_CREATED_BY, 0, ""));
                Assert.Equal(1, measurement.getIntAt(NetContext.LESION_NUMBER, 0, -1));
                Assert.InRange(measurement.getDoubleAt(NetContext.MEASUREMENT_VALUE, 0), 15, 17);

                // Loaded again after the next series (no markup: no rows), the series lists its saved
                // lesion in the measure table.
                lornevia.application.mirror.ui.measurecontrols.MeasureControlsCore core = Measure(started);
                Load(started, NextSeriesUid);
                Assert.Equal(0, OnUi(() => core.getNumberOfRows()));
                Load(started);
                for (int i = 0; i < 100 && OnUi(() => core.getNumberOfRows()) < 2; i++)
                    Thread.Sleep(100);
                string[] row = OnUi(() => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, core.getNumberOfColumns()), c => core.getNumberOfRows() < 2 ? "" : core.getCellValue(1, c))));
                Assert.Contains("Tumor 1", row);
                Assert.Contains(row, v => v.EndsWith(" mm") && Math.Abs(double.Parse(v.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture) - 16) < 1);
            }
            finally
            {
                lock (server.requests)
                    server.posts.RemoveRange(posts, server.posts.Count - posts);
                OnUi(() => form.Size = size);
            }
        }

        [Fact]
        public void OnlyAUserTheServerLetsWriteMarkupsMayDrawMeasurements()
        {
            Started started = Product();
            Load(started);
            Assert.True(OnUi(() => DrawMeasurements()));
            writable = false;
            try
            {
                Load(started);
                Assert.False(OnUi(() => DrawMeasurements()));
            }
            finally
            {
                writable = true;
            }
        }

        [Fact]
        public void DataDropWithoutAModelConnectsNoOutputs()
        {
            // The thumbnail bar's connection before any model: there is nothing to connect yet.
            lornevia.application.telleren.ui.datadrop.DataDropCore drop = OnUi(() => new lornevia.application.telleren.ui.datadrop.DataDropCore());
            OnUi(() => { drop.connectOutputData(); return true; });
            Assert.Null(drop.getModel());
        }

        [Fact]
        public void DataDropWithoutAModelTakesAViewer()
        {
            // A viewer connected before any model: its outputs wait for the model.
            lornevia.application.telleren.ui.datadrop.DataDropCore drop = OnUi(() => new lornevia.application.telleren.ui.datadrop.DataDropCore());
            OnUi(() =>
            {
                lornevia.imaging.viewer.FormsViewer viewer = new lornevia.imaging.viewer.FormsViewer();
                viewer.port(lornevia.imaging.viewer.FormsViewer.MODEL).connect(lornevia.imaging.viewer.Viewer.Model.template());
                drop.port("#ViewerPort").connect("0", viewer);
                return true;
            });
            Assert.Equal(1, OnUi(() => drop.port("#ViewerPort").count()));
        }

        private static bool DrawMeasurements()
        {
            lornevia.application.mirror.data.utilities.UserRoleManager roles = (lornevia.application.mirror.data.utilities.UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
            return roles.getModel().getBooleanAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.drawMeasurements, 0, false);
        }

        /// <summary>The review page's view of the loaded series.</summary>
        private static DataView Review(Started started)
        {
            NetContext context = (NetContext)started.product.getDataContext();
            lornevia.application.mirror.data.Study study = (lornevia.application.mirror.data.Study)context.studies().iterator().next();
            return ((lornevia.application.mirror.data.Series)study.series().iterator().next()).review();
        }

        /// <summary>The requests the server was sent so far, copied under the lock its threads take.</summary>
        internal static List<string> Requests()
        {
            lock (server.requests)
                return new List<string>(server.requests);
        }

        /// <summary>The last body of the given type that the server was sent.</summary>
        private static byte[] Saved(string type)
        {
            lock (server.requests)
                return server.posts.FindLast(p => p.type == type)?.body;
        }

        internal static Started Product()
        {
            return started ?? (started = Start());
        }

        /// <summary>The product as the factory makes it (new Telleren(parent)), hosted and initialized by its parent.</summary>
        private static Started Start()
        {
            string catalog = lornevia.c4.utilities.ProductCatalog.getUserCatalogLocation();
            Directory.CreateDirectory(catalog);
            File.Copy(Path.Combine(MonoProcess.Out, "catalog", "i-response_cs.xml"), Path.Combine(catalog, "i-response_cs.xml"), true);
            Preference.setString(java.lang.Class.FromType(typeof(HttpGateway)), "http.context", "http://127.0.0.1:" + server.port);
            int requestor = FreePort();
            Preference.setString(java.lang.Class.FromType(typeof(HttpRequestor)), "http.port", requestor.ToString());
            Telleren product = OnUi(() => new Telleren());
            lornevia.c4.AsyncResult result = OnUi(() => { product.setHost(new ParentHost()); return product.initialize(); });
            for (int i = 0; i < 600 && !result.isComplete(); i++)
                Thread.Sleep(100);
            Assert.True(result.isComplete());
            return new Started { product = product, requestorPort = requestor };
        }

        /// <summary>Asks the product's requestor to load the series, as a browser link does, and waits until it is read.</summary>
        private static void Load(Started started, string series = SeriesUid)
        {
            DataView before = OnUi(() => ReviewOrNull(started));
            byte[] gif = new WebClient().DownloadData("http://127.0.0.1:" + started.requestorPort + "/?host=http://127.0.0.1:" + server.port
                + "&archive=http://127.0.0.1:" + server.port + "/archive&uid=" + series);
            Assert.Equal("GIF89a", Encoding.ASCII.GetString(gif, 0, 6));
            // Once the markups of every series are read, the server's user is the current user.
            for (int i = 0; i < 300 && !OnUi(() => ReviewOrNull(started) != before && CurrentUser() == "alice"); i++)
                Thread.Sleep(100);
            Assert.NotSame(before, OnUi(() => ReviewOrNull(started)));
            Assert.Equal("alice", OnUi(() => CurrentUser()));
        }

        private static DataView ReviewOrNull(Started started)
        {
            return ((NetContext)started.product.getDataContext()).studies().size() == 0 ? null : Review(started);
        }

        private static string CurrentUser()
        {
            lornevia.application.mirror.data.utilities.UserRoleManager roles = (lornevia.application.mirror.data.utilities.UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
            return roles.getModel().getStringAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.currentUser, 0, "");
        }

        internal class Started
        {
            public Telleren product;
            public int requestorPort;
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The product's parent in c4, which hosts it: its own context and no services to hand out (so the
        /// product uses its own menu and data services).</summary>
        private class ParentHost : lornevia.c4.Host
        {
            private readonly lornevia.c4.utilities.Context context = new lornevia.c4.utilities.Context();
            public lornevia.c4.AsyncResult getDescription() { return new lornevia.c4.utilities.CompletedResult(this, "parent"); }
            public lornevia.c4.AsyncResult getServices() { return new lornevia.c4.utilities.CompletedResult(this, new string[0]); }
            public lornevia.c4.AsyncResult getService(string name, lornevia.c4.Context context) { return new lornevia.c4.utilities.CompletedResult(this, null); }
            public lornevia.c4.AsyncResult getContext() { return new lornevia.c4.utilities.CompletedResult(this, context); }
            public lornevia.c4.AsyncResult addListener(lornevia.c4.Host.Listener listener) { return new lornevia.c4.utilities.CompletedResult(this, null); }
            public lornevia.c4.AsyncResult removeListener(lornevia.c4.Host.Listener listener) { return new lornevia.c4.utilities.CompletedResult(this, null); }
        }

        private class Job : java.lang.Runnable
        {
            private readonly Func<object> body;
            public object value;
            public Exception error;
            public readonly ManualResetEventSlim done = new ManualResetEventSlim();
            public Job(Func<object> body) { this.body = body; }
            public void run()
            {
                try { value = body(); }
                catch (Exception e) { error = e; }
                done.Set();
            }
        }

        /// <summary>Runs on the postmaster's thread, as the product's own jobs do.</summary>
        internal static T OnUi<T>(Func<T> body)
        {
            Job job = new Job(() => body());
            postmaster.post(job);
            Assert.True(job.done.Wait(60000), "the UI job didn't finish");
            if (job.error != null)
                throw new Exception("on the UI thread", job.error);
            return (T)job.value;
        }

        /// <summary>The server's answer: the series from /stack, an image's pixels from /render, and the markup of a
        /// series from the archive, with the GSPS saved last (if any) to read.</summary>
        private static Response Archive(Request request)
        {
            if (request.target.StartsWith("/stack"))
                return Stack(2, Get(request.target, "get") == "slices" ? Slices(Get(request.target, "id")) : new byte[0]);
            if (request.target.StartsWith("/render"))
                return Render(Get(request.target, "sop"), int.Parse(Get(request.target, "of")), int.Parse(Get(request.target, "sz")));
            byte[] gsps = Saved("application/dicom");
            string id = Get(request.target, "id");
            if (request.target.StartsWith("/archive"))
                return new Response("text/plain", Encoding.ASCII.GetBytes("user=alice&write=" + (writable ? "true" : "false") + "&save=http%3A%2F%2F127.0.0.1%3A" + request.port + "%2Fsave%3Fid%3D" + id
                    + (gsps == null || id != SeriesUid ? "" : "&read=http%3A%2F%2F127.0.0.1%3A" + request.port + "%2Fmarkup%3Fid%3D" + SeriesUid)));
            if (request.target.StartsWith("/markup"))
                return new Response(null, gsps);
            return new Response("text/plain", new byte[0]);
        }

        private static string Get(string request, string key)
        {
            foreach (string item in request.Substring(request.IndexOf('?') + 1).Split('&'))
                if (item.StartsWith(key + "="))
                    return Uri.UnescapeDataString(item.Substring(key.Length + 1));
            return null;
        }

        private static byte[] Ints(params int[] values)
        {
            MemoryStream stream = new MemoryStream();
            foreach (int value in values)
                stream.Write(BitConverter.GetBytes(value), 0, 4);
            return stream.ToArray();
        }

        /// <summary>A /stack answer: status, count, total and the payload's length, then the payload.</summary>
        private static Response Stack(int status, byte[] payload)
        {
            MemoryStream stream = new MemoryStream();
            stream.Write(Ints(status, 2, 2, payload.Length), 0, 16);
            stream.Write(payload, 0, payload.Length);
            return new Response(null, stream.ToArray());
        }

        /// <summary>A /render answer: the requested range of the image's pixels, raw (OCTET: width, height, bits, then
        /// the 16-bit pixels), whose one part ends at its length. The first image holds a bright square (900) in the
        /// middle quarter of a dark image (100), the second is dark; the next series' first image is bright.</summary>
        private static Response Render(string sop, int offset, int size)
        {
            MemoryStream stream = new MemoryStream();
            stream.Write(Ints(5330, Size, Size, 16), 0, 16);
            for (int y = 0; y < Size; y++)
                for (int x = 0; x < Size; x++)
                    stream.Write(BitConverter.GetBytes((short)(sop == SopUid && x >= 24 && x < 40 && y >= 24 && y < 40 || sop == NextSopUid ? 900 : 100)), 0, 2);
            byte[] encoded = stream.ToArray(), range = new byte[Math.Min(size, encoded.Length - offset)];
            Array.Copy(encoded, offset, range, 0, range.Length);
            return new Response(null, range, "X-Content-Layout: " + encoded.Length + "\r\n");
        }

        /// <summary>The slices of the series: two CT images of 64 x 64 (instances .5 and .6 of the series' uid), each
        /// "DICM", explicit little-endian elements, the end-of-set tag.</summary>
        private static byte[] Slices(string series)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            Slice(writer, series, series + ".5", 1);
            Slice(writer, series, series + ".6", 2);
            return stream.ToArray();
        }

        private static void Slice(BinaryWriter writer, string series, string sop, int number)
        {
            writer.Write(Encoding.ASCII.GetBytes("DICM"));
            Element(writer, 0x00080016, "UI", "1.2.840.10008.5.1.4.1.1.2");
            Element(writer, 0x00080018, "UI", sop);
            Element(writer, 0x00080060, "CS", "CT");
            Element(writer, 0x00100010, "PN", "Doe^Jane");
            Element(writer, 0x00100020, "LO", "PID5");
            Element(writer, 0x0020000D, "UI", "1.2.3");
            Element(writer, 0x0020000E, "UI", series);
            Element(writer, 0x00200013, "IS", number.ToString());
            Element(writer, 0x00200032, "DS", "0\\0\\" + number);
            Element(writer, 0x00200037, "DS", "1\\0\\0\\0\\1\\0");
            Element(writer, 0x00280004, "CS", "MONOCHROME2");
            Element(writer, 0x00280010, "US", BitConverter.GetBytes((short)Size));
            Element(writer, 0x00280011, "US", BitConverter.GetBytes((short)Size));
            Element(writer, 0x00280030, "DS", "1\\1");
            Element(writer, 0x00280100, "US", BitConverter.GetBytes((short)16));
            Element(writer, 0x00280101, "US", BitConverter.GetBytes((short)12));
            Element(writer, 0x00280102, "US", BitConverter.GetBytes((short)11));
            Element(writer, 0x00280103, "US", BitConverter.GetBytes((short)0));
            Element(writer, 0x00281050, "DS", "500");
            Element(writer, 0x00281051, "DS", "1000");
            Element(writer, unchecked((int)0xFFFFEFEF), "CS", new byte[0]);
        }

        private static void Element(BinaryWriter writer, int tag, string vr, string value)
        {
            Element(writer, tag, vr, Encoding.ASCII.GetBytes(value.Length % 2 == 0 ? value : value + (vr == "UI" ? "\0" : " ")));
        }

        private static void Element(BinaryWriter writer, int tag, string vr, byte[] value)
        {
            writer.Write((short)(tag >> 16));
            writer.Write((short)tag);
            writer.Write(Encoding.ASCII.GetBytes(vr));
            writer.Write((short)value.Length);
            writer.Write(value);
        }

        internal class Request
        {
            public string method, target, type;
            public byte[] body;
            public int port;
        }

        internal class Response
        {
            public readonly string type, headers;
            public readonly byte[] body;
            public Response(string type, byte[] body, string headers = "") { this.type = type; this.body = body; this.headers = headers; }
        }

        /// <summary>An HTTP/1.1 server on 127.0.0.1 (a free port), keeping connections open; it records each request.</summary>
        internal class Server : IDisposable
        {
            public readonly int port;
            public readonly List<string> requests = new List<string>();
            public readonly List<Request> posts = new List<Request>();
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Func<Request, Response> answer;

            public Server(Func<Request, Response> answer)
            {
                this.answer = answer;
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                new Thread(Accept) { IsBackground = true }.Start();
            }

            private void Accept()
            {
                try
                {
                    for (; ; )
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }

            private void Serve(TcpClient client)
            {
                using (client)
                {
                    try
                    {
                        NetworkStream stream = client.GetStream();
                        for (string head; (head = Head(stream)) != null; )
                        {
                            string[] line = head.Split(' ');
                            Request request = new Request { method = line[0], target = line[1], port = port, type = Header(head, "Content-Type") };
                            string length = Header(head, "Content-Length");
                            request.body = new byte[length == null ? 0 : int.Parse(length)];
                            for (int read = 0; read < request.body.Length; )
                                read += stream.Read(request.body, read, request.body.Length - read);
                            lock (requests)
                            {
                                requests.Add(request.target);
                                if (request.method == "POST")
                                    posts.Add(request);
                            }
                            Response response = answer(request);
                            byte[] bytes = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + response.body.Length + "\r\n"
                                + (response.type == null ? "" : "Content-Type: " + response.type + "\r\n") + response.headers + "\r\n");
                            stream.Write(bytes, 0, bytes.Length);
                            stream.Write(response.body, 0, response.body.Length);
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            private static string Header(string head, string name)
            {
                foreach (string line in head.Split(new[] { "\r\n" }, StringSplitOptions.None))
                    if (line.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase))
                        return line.Substring(name.Length + 1).Trim();
                return null;
            }

            /// <summary>The request line and headers up to the empty line; null at the end of the stream.</summary>
            private static string Head(Stream stream)
            {
                StringBuilder head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n"))
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                        return null;
                    head.Append((char)b);
                }
                return head.ToString();
            }

            public void Dispose()
            {
                listener.Stop();
            }
        }
    }
}
