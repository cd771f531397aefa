using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using lornevia.application.mirror;
using lornevia.core;
using lornevia.data.model;
using Xunit;

namespace Lornevia.Tests
{
    public class MirrorDiffusionTests : IDisposable
    {
        public MirrorDiffusionTests()
        {
            MirrorProductTests.Unbind();
        }

        public void Dispose()
        {
            MirrorProductTests.Unbind();
        }

        /// <summary>
        /// The ADC generator as it is past its licence check ("fdm.base", refused by the licence stand-in; the mirror
        /// panels' own assembly, which the check let pass, is now the program's one assembly): what its constructor
        /// does after the check, and what the panel does with the generator it makes (its progress listener, the
        /// threshold policy of its preference).
        /// </summary>
        private static lornevia.application.fdm.ADCGenerator Granted(lornevia.application.mirror.ui.diffusioncontrols.DiffusionControlsCore core)
        {
            Type type = typeof(lornevia.application.fdm.ADCGenerator);
            lornevia.application.fdm.ADCGenerator generator = (lornevia.application.fdm.ADCGenerator)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
            Action<string, object> set = (name, value) => type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(generator, value);
            set("highBValue", 1000);
            set("listeners", new java.util.ArrayList(1));
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 500 };
            timer.Tick += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), generator, "timerTick");
            set("timer", timer);
            generator.addListener(MirrorReportTests.Field<lornevia.application.fdm.ADCGenerator.ProgressListener>(core, "progressListener"));
            generator.setPolicy(lornevia.application.fdm.ADCGenerator.Policy.AbsLowMinusHigh);
            typeof(lornevia.application.mirror.ui.diffusioncontrols.DiffusionControlsCore).GetField("m_generator", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(core, generator);
            return generator;
        }

        /// <summary>Keeps the maps that the generator finishes with.</summary>
        private sealed class Maps : lornevia.application.fdm.ADCGenerator.ProgressListener
        {
            private readonly System.Collections.Generic.List<float[]> maps;

            public Maps(System.Collections.Generic.List<float[]> maps)
            {
                this.maps = maps;
            }

            public void report(int total, int count)
            {
            }

            public void finished(lornevia.application.fdm.Image[] images)
            {
                foreach (lornevia.application.fdm.Image image in images)
                    maps.Add(image.getPixelData());
            }
        }

        /// <summary>
        /// The ADC panel: a diffusion series of two slices, each taken at b 0 (signal 1000) and b 1000 (signal
        /// 368), is loaded and split by the product into its two phases. Its thumbnail dropped on the reference viewer of
        /// the review page's Segmentation view, the diffusion controls there (given by the protocol's phase selector the
        /// series' high b phase as view 1, its low b phase as view 2) create the ADC series on Create from the phases'
        /// pixels: ln(1000/368)/(1000 - 0) scaled by 100000 is 100 in every pixel of each slice's map. Once the maps are
        /// in the series' images, Save stores the series.
        /// </summary>
        [Fact]
        public void DiffusionControlsCreateTheAdcSeries()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MirrorProductTests).TypeHandle);
            string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.9", series = study + ".1";
            string[] files = new string[4];
            for (int i = 0; i < files.Length; i++)
                files[i] = MirrorProductTests.Image(dir, "MR", study, series, series + "." + (i + 1), i + 1, 16, 16, value: i < 2 ? 1000 : 368, location: 5 + 5 * (i % 2));
            string data = MirrorProductTests.TempDir();
            lornevia.util.Platform.setSystemProperty("lornevia/application/mirror/DataDirectory", data);
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = MirrorReviewTests.Review(files, out page);
            lornevia.application.mirror.data.Partition partition = Ui.Call(() => product.getMirrorContext().getPartition((DataNode)product.getMirrorContext().seriesList().get(0)));
            lornevia.application.mirror.ui.diffusioncontrols.DiffusionControlsCLR adc = MirrorPanelsTests.Segmentation<lornevia.application.mirror.ui.diffusioncontrols.DiffusionControlsCLR>(product, page, "DiffusionControls", Tuple.Create(Ui.Call(() => partition.review()), "ReferenceViewer"));
            Assert.True(Ui.Until(() => adc.port("#DataView1Port").containsWire(partition.review(1)) && adc.port("#DataView2Port").containsWire(partition.review(0))), "the controls were not given the series' phases");

            System.Collections.Generic.List<float[]> maps = new System.Collections.Generic.List<float[]>();
            Ui.Call(() =>
            {
                Granted(adc.getCore()).addListener(new Maps(maps));
                MirrorReportTests.Field<Button>(adc, "createADCButton").PerformClick();
            });
            Assert.True(Ui.Until(() => maps.Count == 2), "no ADC maps");
            Ui.Call(() =>
            {
                // The ADC series: a copy of the high b phase's images, which take the maps.
                DataNode adcSeries = MirrorReportTests.Field<DataNode>(adc.getCore(), "m_adcSeries");
                Assert.Equal("ADCSeries", adcSeries.getStringAt(lornevia.data.dicom.Dicom.SeriesDescription, 0, ""));
                Assert.Equal(2, adcSeries.children().size());
            });
            foreach (float[] map in maps)
            {
                Assert.Equal(16 * 16, map.Length);
                Assert.All(map, value => Assert.Equal(100, (int)Math.Round(value)));
            }

            // Saved (Save): the ADC series, handed to the product's output port, is written as Part-10 files into
            // the folder chosen (the data directory proposed), its pixels the maps' values.
            MirrorProductTests.Audit audit = new MirrorProductTests.Audit();
            Ui.Call(() => ((lornevia.application.core.interfaces.Logger)ContextBroker.bindToObject("@Application.Logger")).addHandler(audit));
            string adcSeries = Ui.Call(() => MirrorReportTests.Field<DataNode>(adc.getCore(), "m_adcSeries").getStringAt(lornevia.data.dicom.Dicom.SeriesInstanceUID, 0));
            // (the maps are written into the series' images asynchronously: Save once they hold them)
            Assert.True(Ui.Until(() => MirrorReportTests.Field<DataNode>(adc.getCore(), "m_adcSeries").children().toArray().All(image => ((DataSet)image).getAt(lornevia.data.dicom.Dicom.PixelData, 0, null) != null)));
            MirrorProductTests.AcceptFolderDialogs();
            Ui.Call(() => MirrorReportTests.Field<Button>(adc, "saveADCButton").PerformClick());
            Assert.True(Ui.Until(() => Directory.GetFiles(data, "*.dcm").Length == 2 && audit.Has("New series created", "#SeriesId", adcSeries)), "the ADC series was not saved");
            byte[] pixels = MirrorProductTests.Pixels(Directory.GetFiles(data, "*.dcm")[0]);
            Assert.Equal(16 * 16 * 2, pixels.Length);
            Assert.All(Enumerable.Range(0, 16 * 16), i => Assert.Equal(100, BitConverter.ToInt16(pixels, 2 * i)));
        }
    }
}
