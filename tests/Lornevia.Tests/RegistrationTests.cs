/*
 * Builds two synthetic eight-slice series whose bright blocks differ only in their starting
 * column. They go to RegistrationManager in fully automated mode, and a listener waits for the
 * finish event. The recovered translation and angles are then checked against the known shift with
 * loose tolerances.
 */
using System;
using lornevia.application.imaging.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// Automatic registration of two series by the registration manager (its engine,
    /// Lornevia_Registration), on the program's imaging context and data backbone (<see cref="AppFixture"/>,
    /// <see cref="ImagingTests"/>). Series are Part 10 files the test writes.
    /// </summary>
    public class RegistrationTests
    {
        /// <summary>
        /// Each slice is 32 by 32 pixels, and a series has 8 slices.
        /// </summary>
        private const int Size = 32, Slices = 8;

        /// <summary>A series of a bright block (900 on 100) whose columns start at x0, as a data view.</summary>
        internal static DataViewlet Series(string uid, int x0)
        {
            DataViewlet view = new DataViewlet();
            view.beginUpdate();
            for (int z = 0; z < Slices; z++)
            {
                // The block covers columns x0 to x0+9, rows 10 to 21 and slices 2 to 5. For x0 of
                // 8 and 12 the two blocks overlap on columns 12 to 17.
                ushort[] pixels = new ushort[Size * Size];
                for (int y = 0; y < Size; y++)
                    for (int x = 0; x < Size; x++)
                        pixels[y * Size + x] = (ushort)(x >= x0 && x < x0 + 10 && y >= 10 && y < 22 && z >= 2 && z < 6 ? 900 : 100);
                // Each slice gets UID uid.(z+1), number z+1 and a third coordinate of z*2.0. It is
                // written to a file and read straight back, so the image comes through the DICOM
                // reader.
                string file = Part10.Write(uid + "." + (z + 1), z + 1, Size, Size, pixels, "500", "1000", new double[] { 0, 0, z * 2.0 }, uid);
                DataCluster cluster = new DataCluster(ContextBroker.infospace());
                new DcmReader().read(cluster, file);
                // The first node of the freshly read cluster's content is taken as the slice's
                // image.
                DataNode image = (DataNode)cluster.content().iterator().next();
                view.put(image, SoftcopyPresentation.derive(image));
            }
            view.endUpdate();
            return view;
        }

        /// <summary>
        /// Keeps only the finish event and ignores point and progress events, so Result stays null
        /// until registration ends.
        /// </summary>
        internal sealed class Finished : RegistrationManager.Listener
        {
            public RegistrationManager.RegistrationEvent Result;
            public void occurred(RegistrationManager.PointEvent e) { }
            public void registrationFinished(RegistrationManager.RegistrationEvent e) { Result = e; }
            public void registrationProgress(RegistrationManager.RegistrationProgressEvent e) { }
        }

        [Fact]
        public void AutomaticRegistrationFindsTheShiftBetweenTwoSeries()
        {
            ImagingTests.Image((x, y) => 0);
            Assert.NotNull(AppFixture.Context);
            DataViewlet reference = Series("1.2.3.10", 8), homologous = Series("1.2.3.20", 12);
            Ui.Call(() =>
            {
                RegistrationManager manager = new RegistrationManager();
                DataSet model = RegistrationManager.Model.template();
                model.setAt(RegistrationManager.Model.fullyAutomated, 0, "true");
                manager.setModel(model);
                manager.port(RegistrationManager.INPUT1).connect("0", reference);
                manager.port(RegistrationManager.INPUT2).connect("0", homologous);
                Finished finished = new Finished();
                manager.addListener(finished);
                manager.startRegistration();
                // Pumps the Windows Forms message queue for up to 60 seconds, so work and events
                // posted to this thread can run while it waits.
                DateTime end = DateTime.Now.AddSeconds(60);
                while (finished.Result == null && DateTime.Now < end)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.NotNull(finished.Result);
                // On failure, the event's error message becomes the assertion text.
                Assert.True(finished.Result.succeeded(), finished.Result.getErrorMessage());
                double[] t = manager.getTranslation(), angles = manager.getAngles();
                // the uniform block lies 4 columns (of 0.5 mm) further right in the homologous series, turned not at all
                Assert.InRange(Math.Abs(t[0]), 1.75, 2.25);
                Assert.InRange(Math.Abs(t[1]), 0, 0.25);
                Assert.InRange(Math.Abs(t[2]), 0, 0.25);
                // Each angle must stay within 1 of zero.
                foreach (double angle in angles)
                    Assert.InRange(Math.Abs(angle), 0, 1);
            });
        }
    }
}
