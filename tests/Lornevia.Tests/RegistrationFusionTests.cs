using System;
using lornevia.application.imaging.utilities.mprimagegenerator;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// Issue 8 job 4, the rest of it: an MPR image series generated from a plan (the MPR image generator's batch: each
    /// planned plane reformatted by its 3D renderer and captured into an image of the output series). The volume, the
    /// planes and the imaging server as in <see cref="Volume3DTests"/>.
    /// </summary>
    public class RegistrationFusionTests
    {
        static RegistrationFusionTests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ImagingTests).TypeHandle);
        }

        [Fact]
        public void MprImageGeneratorMakesASeriesOfThePlannedPlanes()
        {
            Ui.Call(() =>
            {
                DataViewlet slices = Volume3DTests.Slices(0, 1, 2, 3, 4, 5, 6, 7);
                DataSet series = Volume3DTests.Named("volume:Series", "plan"), volume = Volume3DTests.Named("volume:Volume", "0");
                // two coronal planes, through rows 5 and 9
                DataViewlet plan = new DataViewlet();
                plan.beginUpdate();
                foreach (double row in new[] { 5.0, 9.0 })
                {
                    DataNode planned = (DataNode)Volume3DTests.Rendered(series, volume, "REFORMAT", 8, 16, new[] { 7.5, row, 3.5 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 });
                    plan.put(planned, SoftcopyPresentation.derive(planned));
                }
                plan.endUpdate();
                DataNode output = new DataNode(ContextBroker.infospace().getDataSetDefinition(Dicom.Series));

                MPRImageGenerator generator = new MPRImageGenerator();
                generator.port(MPRImageGenerator.INPUT).connect(slices);
                generator.port(MPRImageGenerator.LIVE).connect(plan);
                generator.port(MPRImageGenerator.SERIES).connect(output);
                generator.setModel(MPRImageGenerator.Model.template());
                generator.getModel().setAt(MPRImageGenerator.Model.action, 0, MPRImageGenerator.Model.Actions.start);
                // the batch ends with its action back at none, every plane done
                DateTime end = DateTime.Now.AddSeconds(30);
                while (generator.getModel().getStringAt(MPRImageGenerator.Model.action, 0, "") != MPRImageGenerator.Model.Actions.none && DateTime.Now < end)
                    Volume3DTests.Pump(50);
                Assert.Equal(new[] { 2, 2 }, (int[])generator.getModel().get(MPRImageGenerator.Model.progress).toArray());
                Assert.Equal(2, output.children().size());
                Assert.Equal(2, generator.getOutput().length(0));

                // each image of the series holds its plane's captured pixels: row r, column c of the plane through
                // row y is slice r's value at row y, column 15 - c
                for (int i = 0; i < 2; i++)
                {
                    DataSet image = (DataSet)generator.getOutput().image(new DataPoint(i));
                    Assert.Equal(new[] { 8, 16 }, new[] { image.getIntAt(Dicom.rows, 0), image.getIntAt(Dicom.columns, 0) });
                    lornevia.util.AsyncResult result = ((DeferredBulk)image.getAt(Dicom.pixelData, 0)).provide();
                    end = DateTime.Now.AddSeconds(10);
                    while (!result.isCompleted() && DateTime.Now < end)
                        Volume3DTests.Pump(20);
                    BulkMapping mapping = (BulkMapping)result.state();
                    short[] pixels = new short[8 * 16];
                    System.Runtime.InteropServices.Marshal.Copy(new IntPtr(mapping.obtainAddress()), pixels, 0, pixels.Length);
                    mapping.releaseAddress();
                    int y = i == 0 ? 5 : 9;
                    foreach (int[] at in new[] { new[] { 0, 0 }, new[] { 3, 4 }, new[] { 7, 15 } })
                        Assert.Equal(100 * at[0] + 10 * y + (15 - at[1]), pixels[at[0] * 16 + at[1]]);
                }
            });
        }
    }
}
