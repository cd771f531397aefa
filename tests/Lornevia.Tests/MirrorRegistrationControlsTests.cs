using System;
using System.IO;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror;
using lornevia.core;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The registration controls of the review page's Compare view, as the review protocol builds them
    /// beside the two viewers with their registration manager.
    /// </summary>
    public class MirrorRegistrationControlsTests : IDisposable
    {
        public MirrorRegistrationControlsTests()
        {
            MirrorProductTests.Unbind();
        }

        public void Dispose()
        {
            MirrorProductTests.Unbind();
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// The registration manager handed to the controls (the review page built with two series loaded) keeps their
        /// registration points through the controls' point persistence and takes the stored schedule (by default
        /// Quality.par, shipped with six landmark pairs), which the controls' schedule list shows chosen.
        /// </summary>
        [Fact]
        public void RegistrationControlsGiveTheirManagerTheStoredScheduleAndTheirPointStore()
        {
            string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.12";
            string[] files = new string[6];
            for (int i = 0; i < 3; i++)
            {
                files[i] = MirrorProductTests.Image(dir, "MR", study, study + ".1", study + ".1." + (i + 1), i + 1, 16, 16);
                files[3 + i] = MirrorProductTests.Image(dir, "MR", study, study + ".2", study + ".2." + (i + 1), i + 1, 16, 16);
            }
            lornevia.application.imaging.viewpage.ProtocolPage page;
            MirrorReviewTests.Review(files, out page);
            Portal controls = (Portal)Ui.Call(() => page.getObjects().get("RegistrationControls"));
            RegistrationManager manager = (RegistrationManager)Ui.Call(() => page.getObjects().get("RegistrationManager"));
            Assert.True(Ui.Call(() => controls.port("#RegistrationManagerPort").containsWire(manager)), "the controls were not given the registration manager");
            Assert.True(Ui.Call(() => manager.port(RegistrationManager.PERSISTENCE).containsWire(Field<object>(Field<object>(controls, "core"), "pointPersistor"))), "the manager keeps no points through the controls");
            Assert.Equal(6, Ui.Call(() => manager.getnumRegPoints()));
            System.Windows.Forms.ComboBox list = Field<System.Windows.Forms.ComboBox>(controls, "scheduleComboBox");
            Assert.Equal("Quality.par", Ui.Call(() => (string)list.SelectedItem));
        }

        /// <summary>
        /// The review page's Registration view (the View menu's Registration) on two series of the study, slices at
        /// 5-15 mm and at 10-20 mm: their thumbnails (the bar's tiles, each showing its series' image) dragged with the pointer onto its two volume viewers, which show a reformat of each
        /// series' volume (the 3D renderer on the dropped images, its engine centring the planes); the registration
        /// controls enabled. Gives the centre of the plane a viewer shows.
        /// </summary>
        private static IResponse Registration(string study, out lornevia.application.imaging.viewpage.ProtocolPage page, out lornevia.imaging.viewer.Viewer left, out lornevia.imaging.viewer.Viewer right, out Func<lornevia.imaging.viewer.Viewer, double[]> centre)
        {
            string dir = MirrorProductTests.TempDir();
            // a registration of these series saved by an earlier run would be loaded in place of the initial one
            string saved = lornevia.application.core.utilities.Locator.getAbsolutePath(lornevia.application.data.utilities.Janitor.REGISTRATION_PATH_DEFAULT);
            if (Directory.Exists(saved))
                foreach (string file in Directory.GetFiles(saved, study + ".*", SearchOption.AllDirectories))
                    File.Delete(file);
            string[] files = new string[6];
            for (int i = 0; i < 3; i++)
            {
                files[i] = MirrorProductTests.Image(dir, "MR", study, study + ".1", study + ".1." + (i + 1), i + 1, 16, 16);
                files[3 + i] = MirrorProductTests.Image(dir, "MR", study, study + ".2", study + ".2." + (i + 1), i + 1, 16, 16, location: (i + 2) * 5);
            }
            IResponse product = MirrorReviewTests.Review(files, out page);
            lornevia.application.imaging.viewpage.ProtocolPage shown = page;
            Ui.Call(() => ((lornevia.data.model.DataSet)product.getModel().select("product:child/product:Child[product:childName='#MainMenu']")[0]).setAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, "#View.Registration"));
            Assert.True(Ui.Until(() => "Registration".Equals(shown.getCurrentComposite())), "the Registration view was not chosen");
            lornevia.imaging.viewer.Viewer[] viewers = { (lornevia.imaging.viewer.Viewer)Ui.Call(() => shown.getObjects().get("LeftVolumeViewer")), (lornevia.imaging.viewer.Viewer)Ui.Call(() => shown.getObjects().get("RightVolumeViewer")) };
            lornevia.application.mirror.ui.thumbnailbar.ThumbnailBarCore bar = Field<lornevia.application.mirror.ui.thumbnailbar.ThumbnailBarCore>(Ui.Call(() => shown.getObjects().get("ThumbnailBar")), "core");
            Assert.True(Ui.Until(() => bar.groupCount() == 1 && bar.thumbnailCount(0) == 2), "no thumbnails of the two series");
            for (int i = 0; i < 2; i++)
            {
                System.Windows.Forms.Control tile = InteractionTests.DragTile((System.Windows.Forms.Control)Ui.Call(() => shown.getObjects().get("ThumbnailBar")), 0, i, (System.Windows.Forms.Control)viewers[i]);
                // the tile shows its series' image, dark at the top, light at the bottom
                Assert.True(Ui.Call(() => InteractionTests.Grey(tile, new System.Drawing.Point(tile.Width / 2, tile.Height / 4)) + 60 < InteractionTests.Grey(tile, new System.Drawing.Point(tile.Width / 2, tile.Height * 3 / 4))), "no image on the tile");
            }
            // each viewer shows a reformat of its series' volume, through the middle of its slices (the engine's reset)
            Func<lornevia.imaging.viewer.Viewer, lornevia.data.model.DataSet> plane = viewer => Ui.Call(() => (lornevia.data.model.DataSet)((lornevia.data.DataView)viewer.port("#DataPort").pin("0").wire()).image(new lornevia.data.DataPoint(0)).select(".//volume:BasePlane")[0]);
            Func<lornevia.imaging.viewer.Viewer, double[]> at = viewer => Ui.Call(() => (double[])plane(viewer).get(537350422).toArray());
            Assert.True(Ui.Until(() => at(viewers[0])[2] == 10 && at(viewers[1])[2] == 15), "the volumes' planes were not centred: " + string.Join(" ", at(viewers[0])) + " / " + string.Join(" ", at(viewers[1])));
            Portal controls = (Portal)Ui.Call(() => shown.getObjects().get("RegistrationControls"));
            Assert.True(Ui.Until(() => ((System.Windows.Forms.Control)controls).Enabled), "the registration controls are not enabled");
            left = viewers[0];
            right = viewers[1];
            centre = at;
            return product;
        }

        /// <summary>
        /// The Registration view on the two series (see <see cref="Registration"/>). Two landmark pairs placed (as the point tool places them), the homologous viewer
        /// focused, choosing the first landmark in the controls moves the homologous plane through it, and leaves the
        /// reference plane; the viewing controls' reset puts it where the data registration's initial registration puts
        /// the reference's, and Register with six landmark pairs links it to the reference's by the computed one.
        /// </summary>
        [Fact]
        public void RegistrationControlsMoveTheHomologousPlaneOfTheDroppedSeries()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            lornevia.imaging.viewer.Viewer left, right;
            Func<lornevia.imaging.viewer.Viewer, double[]> centre;
            IResponse product = Registration("1.2.826.0.1.3680043.9.7.13", out page, out left, out right, out centre);
            lornevia.imaging.viewer.Viewer[] viewers = { left, right };
            Portal controls = (Portal)Ui.Call(() => page.getObjects().get("RegistrationControls"));

            RegistrationManager manager = (RegistrationManager)Ui.Call(() => page.getObjects().get("RegistrationManager"));
            Ui.Call(() =>
            {
                foreach (double[] landmark in new[] { new double[] { 4, 5, 17 }, new double[] { 9, 6, 12 } })
                    foreach (lornevia.imaging.viewer.Viewer viewer in viewers)
                    {
                        RegistrationPoint point = manager.getNewPoint(viewer);
                        point.setPoint(new lornevia.toolkit.utility.Vector(landmark[0], landmark[1], landmark[2]));
                        manager.updatePoint(point);
                    }
                right.cell(0).focus();
            });
            System.Windows.Forms.ComboBox list = Field<System.Windows.Forms.ComboBox>(controls, "registrationPointsComboBox");
            Assert.Equal(2, Ui.Call(() => list.Items.Count));
            double[] before = centre(left);
            Ui.Call(() => list.SelectedIndex = 0);
            Assert.Equal(17, centre(right)[2]);
            Assert.Equal(before, centre(left));
            // the viewing controls' reset of the focused (homologous) viewer goes through the page's render engine and
            // its resetter, the controls, whose data registration puts the homologous plane where the initial
            // registration (the series' centres 5 mm apart) puts the reference's
            Ui.Call(() => ((lornevia.application.mirror.ui.viewingcontrols.ToolbarCore)ContextBroker.bindToObject("@Application.ToolbarCore")).resetCurrentImage());
            Assert.Equal(centre(left)[2] + 5, centre(right)[2]);

            // Register with six landmark pairs (the same points in both series): the computed registration is applied
            // to the homologous view, whose plane now follows the reference's with no offset
            Ui.Call(() =>
            {
                foreach (double[] landmark in new[] { new double[] { 3, 10, 11 }, new double[] { 12, 4, 13 }, new double[] { 7, 12, 14 }, new double[] { 11, 11, 10 } })
                    foreach (lornevia.imaging.viewer.Viewer viewer in viewers)
                    {
                        RegistrationPoint point = manager.getNewPoint(viewer);
                        point.setPoint(new lornevia.toolkit.utility.Vector(landmark[0], landmark[1], landmark[2]));
                        manager.updatePoint(point);
                    }
            });
            System.Windows.Forms.Button start = Field<System.Windows.Forms.Button>(controls, "startButton");
            Ui.Call(() => start.PerformClick());
            Assert.True(Ui.Until(() => Field<System.Windows.Forms.Button>(controls, "saveTransformationButton").Enabled), "the registration did not finish");
            double[] reference = centre(left), homologous = centre(right);
            for (int i = 0; i < 3; i++)
                Assert.True(Math.Abs(reference[i] - homologous[i]) < 0.01, "the homologous plane does not follow the reference's: " + string.Join(" ", reference) + " / " + string.Join(" ", homologous));
        }
        /// <summary>
        /// The Registration view on the two series (see <see cref="Registration"/>), Reg. Rotate chosen: a drag on the
        /// homologous viewer that starts at its centre (no angle to turn by) leaves its plane's up vector as it was.
        /// </summary>
        [Fact]
        public void RegistrationRotateFromTheCentreLeavesThePlane()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            lornevia.imaging.viewer.Viewer left, right;
            Func<lornevia.imaging.viewer.Viewer, double[]> centre;
            IResponse product = Registration("1.2.826.0.1.3680043.9.7.15", out page, out left, out right, out centre);
            // the plane's up vector (2007,5118)
            Func<double[]> up = () => Ui.Call(() => (double[])((lornevia.data.model.DataSet)((lornevia.data.DataView)right.port("#DataPort").pin("0").wire()).image(new lornevia.data.DataPoint(0)).select(".//volume:BasePlane")[0]).get(0x20075118).toArray());
            double[] before = up();
            Choose(product, "registration.rotate");
            Drag(right, 40, 0);
            double[] after = up();
            for (int i = 0; i < 3; i++)
                Assert.True(Math.Abs(after[i] - before[i]) < 1e-6, "the up vector turned: " + string.Join(" ", after));
        }

        /// <summary>The toolbar's button of the tool (enabled), clicked through its click handler.</summary>
        private static void Choose(IResponse product, string tool)
        {
            object toolbar = product.getMainUI().getViewingControls();
            System.Windows.Forms.ToolStripItem button = (System.Windows.Forms.ToolStripItem)Field<java.util.HashMap>(toolbar, "toolMap").get(tool);
            Assert.True(Ui.Until(() => button.Enabled), tool + " is not enabled");
            Ui.Call(() => toolbar.GetType().GetMethod("onToolbarClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(toolbar, new object[] { button, EventArgs.Empty }));
        }

        /// <summary>A left drag across the viewer's image area, by the given screen pixels from its centre (or from fromX pixels
        /// right of it), as its window messages.</summary>
        private static void Drag(lornevia.imaging.viewer.Viewer viewer, int dx, int dy, int fromX = 0)
        {
            Ui.Call(() =>
            {
                lornevia.toolkit.imaging.ScreenWindow window = ((lornevia.imaging.viewer.FormsViewer)viewer).portal.getRenderSource().getCookie(0) as lornevia.toolkit.imaging.ScreenWindow;
                System.Windows.Forms.Control area = System.Windows.Forms.Control.FromHandle((IntPtr)window.getWindowHandle());
                int x = area.Left + area.Width / 2 + fromX, y = area.Top + area.Height / 2;
                InteractionTests.Drag(area.Parent, x, y, x + dx, y + dy);
            });
        }

        /// <summary>
        /// The Registration view's tools, chosen on the toolbar (the volume viewers' interaction scheme offers them): with
        /// Reg. Points a drag on each volume viewer places a landmark there (the registration manager's, handed the
        /// point interactor), which makes the controls' first landmark pair. With Reg. Pan a drag on the homologous
        /// (right) viewer moves its plane against the drag, and leaves the reference plane; at the drag's end the
        /// controls take the manual registration and link the viewers by it. With Reg. Rotate a drag an eighth of a turn
        /// round the homologous viewer's centre turns its plane's up vector so, and with Rotate a drag down the reference
        /// viewer tilts its plane's normal.
        /// </summary>
        [Fact]
        public void RegistrationToolsPlaceLandmarksAndPanTheHomologousPlane()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            lornevia.imaging.viewer.Viewer left, right;
            Func<lornevia.imaging.viewer.Viewer, double[]> centre;
            IResponse product = Registration("1.2.826.0.1.3680043.9.7.14", out page, out left, out right, out centre);
            Portal controls = (Portal)Ui.Call(() => page.getObjects().get("RegistrationControls"));
            RegistrationManager manager = (RegistrationManager)Ui.Call(() => page.getObjects().get("RegistrationManager"));
            System.Windows.Forms.ComboBox list = Field<System.Windows.Forms.ComboBox>(controls, "registrationPointsComboBox");

            Choose(product, "registration.point");
            Drag(left, 10, 5);
            Drag(right, -5, 10);
            Assert.True(Ui.Until(() => list.Items.Count == 1), "no landmark pair: " + Ui.Call(() => list.Items.Count));
            Assert.Equal(new[] { 1, 1 }, Ui.Call(() => new[] { manager.getNumberOfPoints(left), manager.getNumberOfPoints(right) }));

            double[] reference = centre(left), homologous = centre(right);
            Choose(product, "registration.pan");
            Drag(right, 40, 0);
            Assert.True(Ui.Until(() => centre(right)[0] < homologous[0] - 1), "the homologous plane did not move: " + string.Join(" ", centre(right)));
            Assert.Equal(homologous[1], centre(right)[1], 3);
            Assert.Equal(reference, centre(left));
            Assert.True(Ui.Until(() => Field<lornevia.application.mirror.ui.registrationcontrols.RegistrationControlsCore>(controls, "core").viewersLinked()), "the viewers are not linked");

            // the plane's normal (2007,5117) and up vector (2007,5118)
            Func<lornevia.imaging.viewer.Viewer, int, double[]> vector = (viewer, tag) => Ui.Call(() => (double[])((lornevia.data.model.DataSet)((lornevia.data.DataView)viewer.port("#DataPort").pin("0").wire()).image(new lornevia.data.DataPoint(0)).select(".//volume:BasePlane")[0]).get(tag).toArray());
            Choose(product, "registration.rotate");
            Drag(right, 0, 40, fromX: 40);
            Assert.True(Ui.Until(() => Math.Abs(vector(right, 0x20075118)[0] - Math.Sqrt(0.5)) < 0.01), "the homologous plane did not turn: " + string.Join(" ", vector(right, 0x20075118)));
            Assert.Equal(new double[] { 0, 1, 0 }, vector(left, 0x20075118));
            Choose(product, "volume.tilt");
            Drag(left, 0, 40);
            Assert.True(Ui.Until(() => vector(left, 0x20075117)[1] > 0.1), "the reference plane did not tilt: " + string.Join(" ", vector(left, 0x20075117)));
        }

        /// <summary>
        /// The Registration view on the two series (see <see cref="Registration"/>), fully automatic registration on: Load
        /// (no landmarks placed) turns it off, and the schedule and landmark editors are offered again.
        /// </summary>
        [Fact]
        public void LoadingLandmarksInFullyAutomaticModeOffersTheirEditors()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            lornevia.imaging.viewer.Viewer left, right;
            Func<lornevia.imaging.viewer.Viewer, double[]> centre;
            Registration("1.2.826.0.1.3680043.9.7.15", out page, out left, out right, out centre);
            Portal controls = (Portal)Ui.Call(() => page.getObjects().get("RegistrationControls"));
            System.Windows.Forms.CheckBox automatic = Field<System.Windows.Forms.CheckBox>(controls, "fullyAutomatedCheckBox");
            Ui.Call(() => automatic.Checked = true);
            Assert.False(Ui.Call(() => Field<System.Windows.Forms.GroupBox>(controls, "pointsGroupBox").Enabled));
            Ui.Call(() => controls.GetType().GetMethod("loadPointsButton_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(controls, new object[] { null, EventArgs.Empty }));
            Assert.False(Ui.Call(() => automatic.Checked));
            Assert.True(Ui.Call(() => Field<System.Windows.Forms.GroupBox>(controls, "pointsGroupBox").Enabled && Field<System.Windows.Forms.GroupBox>(controls, "scheduleGroupBox").Enabled), "the editors stay off");
        }
    }
}
