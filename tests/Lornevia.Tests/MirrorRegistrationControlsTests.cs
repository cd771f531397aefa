using System;
using System.IO;
using System.Linq;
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
        /// Quality.par, here one of six landmark pairs among the schedules on offer), which the controls' schedule list
        /// shows chosen.
        /// </summary>
        [Fact]
        public void RegistrationControlsGiveTheirManagerTheStoredScheduleAndTheirPointStore()
        {
            string schedules = lornevia.application.core.utilities.Locator.getAbsolutePath(RegistrationManager.SCHEDULES_DEFAULT);
            Directory.CreateDirectory(schedules);
            File.WriteAllText(Path.Combine(schedules, "Fast.par"), "landmarks\nrigid\n1 1 1 0 0 0 3\n");
            File.WriteAllText(Path.Combine(schedules, "Quality.par"), "landmarks\nrigid\n1 1 1 0 0 0 6\n");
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
            Assert.Contains("Fast.par", Ui.Call(() => list.Items.Cast<string>().ToArray()));
        }
    }
}
