using System;
using System.IO;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror;
using lornevia.core;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// Issue 10 job 2, the registration controls of the review page's Compare view, as the review protocol builds them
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
        /// 5-15 mm and at 10-20 mm: their thumbnails dropped on its two volume viewers, which show a reformat of each
        /// series' volume (the 3D renderer on the dropped images, its engine centring the planes), the registration
        /// controls are enabled. Two landmark pairs placed (as the point tool places them), the homologous viewer
        /// focused, choosing the first landmark in the controls moves the homologous plane through it, and leaves the
        /// reference plane; the viewing controls' reset puts it where the data registration's initial registration puts
        /// the reference's, and Register with six landmark pairs links it to the reference's by the computed one.
        /// </summary>
        [Fact]
        public void RegistrationControlsMoveTheHomologousPlaneOfTheDroppedSeries()
        {
            string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.13";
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
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = MirrorReviewTests.Review(files, out page);
            Ui.Call(() => ((lornevia.data.model.DataSet)product.getModel().select("product:child/product:Child[product:childName='#MainMenu']")[0]).setAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, "#View.Registration"));
            Assert.True(Ui.Until(() => "Registration".Equals(page.getCurrentComposite())), "the Registration view was not chosen");
            lornevia.imaging.viewer.Viewer left = (lornevia.imaging.viewer.Viewer)Ui.Call(() => page.getObjects().get("LeftVolumeViewer"));
            lornevia.imaging.viewer.Viewer right = (lornevia.imaging.viewer.Viewer)Ui.Call(() => page.getObjects().get("RightVolumeViewer"));
            lornevia.application.mirror.ui.thumbnailbar.ThumbnailBarCore bar = Field<lornevia.application.mirror.ui.thumbnailbar.ThumbnailBarCore>(Ui.Call(() => page.getObjects().get("ThumbnailBar")), "core");
            Assert.True(Ui.Until(() => bar.groupCount() == 1 && bar.thumbnailCount(0) == 2), "no thumbnails of the two series");
            lornevia.application.mirror.ui.datadrop.DataDropCLR drop = (lornevia.application.mirror.ui.datadrop.DataDropCLR)Ui.Call(() => page.getObjects().get("DataDrop"));
            lornevia.imaging.viewer.Viewer[] viewers = { left, right };
            for (int i = 0; i < 2; i++)
            {
                System.Windows.Forms.DragEventArgs e = new System.Windows.Forms.DragEventArgs(new System.Windows.Forms.DataObject("DataSource", Ui.Call(() => bar.getThumbnailSource(0, i))), 0, 0, 0, System.Windows.Forms.DragDropEffects.Copy, System.Windows.Forms.DragDropEffects.Copy);
                Ui.Call(() => drop.viewerDragEnter(viewers[i], e));
                Ui.Call(() => drop.viewerDragDrop(viewers[i], e));
            }
            // each viewer shows a reformat of its series' volume, through the middle of its slices (the engine's reset)
            Func<lornevia.imaging.viewer.Viewer, lornevia.data.model.DataSet> plane = viewer => Ui.Call(() => (lornevia.data.model.DataSet)((lornevia.data.DataView)viewer.port("#DataPort").pin("0").wire()).image(new lornevia.data.DataPoint(0)).select(".//volume:BasePlane")[0]);
            Func<lornevia.imaging.viewer.Viewer, double[]> centre = viewer => Ui.Call(() => (double[])plane(viewer).get(537350422).toArray());
            Assert.True(Ui.Until(() => centre(left)[2] == 10 && centre(right)[2] == 15), "the volumes' planes were not centred: " + string.Join(" ", centre(left)) + " / " + string.Join(" ", centre(right)));
            Portal controls = (Portal)Ui.Call(() => page.getObjects().get("RegistrationControls"));
            Assert.True(Ui.Until(() => ((System.Windows.Forms.Control)controls).Enabled), "the registration controls are not enabled");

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
    }
}
