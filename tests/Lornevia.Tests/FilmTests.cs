using System.IO;
using System.Net;
using System.Net.Sockets;
using lornevia.application.data;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.hardcopy;
using lornevia.toolkit.hardcopy;
using lornevia.toolkit.imaging;
using lornevia.util;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// A film sheet rendered on the imaging server's virtual window (prserver.exe's stand-in), handed by
    /// 037's Submitter to a printer of the hardcopy server (hcserver.exe's stand-in, whose Disk printer writes each
    /// film to a file); the C4 XML and CDM documents that 014's DataContext builds from its cluster and loads back
    /// (C4XmlContext and CdmContext over 037's writers and readers).
    /// </summary>
    public class FilmTests
    {
        static FilmTests()
        {
            Dcmtk.Prime();
            lornevia.toolkit.Connection.notify(new lornevia.toolkit.Connection.DefaultInvokeListener());
        }

        private static DataCluster ReadImage(string file)
        {
            DataCluster cluster = new DataCluster(ContextBroker.infospace());
            Assert.Null(new DcmReader().read(cluster, file).state());
            return cluster;
        }

        private static DataSet Image(DataCluster cluster)
        {
            DataEntity[] images = cluster.getRoot().select("//dicom:Image");
            Assert.Single(images);
            return (DataSet)images[0];
        }

        [Fact]
        public void C4XmlAndCdmDocumentsOfAStudyAreWrittenAndReadBack()
        {
            byte[] pixels = Dcmtk.Pattern(8, 8);
            DataCluster source = ReadImage(Dcmtk.Image(Dcmtk.TempDir(), "1.2.3.4.7.1", 8, 8, pixels));

            string xml = C4XmlContext.getInstance().build(source);
            DataCluster c4 = new DataCluster(ContextBroker.infospace());
            C4XmlContext.getInstance().load(c4, xml);
            DataSet image = Image(c4);
            Assert.Equal("1.2.3.4.7.1", image.getStringAt(0x00080018, 0));
            Assert.Equal(8, image.getIntAt(0x00280010, 0, 0));
            Assert.Equal("Doe^Jane", ((DataNode)image).getParent().getParent().getParent().getStringAt(0x00100010, 0));
            Assert.Equal(pixels, Dcmtk.Pixels(image.getBulkAt(0x7FE00010, 0, null)));

            string cdm = CdmContext.getInstance().build(source);
            DataCluster fromCdm = new DataCluster(ContextBroker.infospace());
            CdmContext.getInstance().load(fromCdm, cdm);
            image = Image(fromCdm);
            Assert.Equal("1.2.3.4.7.1", image.getStringAt(0x00080018, 0));
            Assert.Equal("PID9", ((DataNode)image).getParent().getParent().getParent().getStringAt(0x00100020, 0));
            Assert.Equal(pixels, Dcmtk.Pixels(image.getBulkAt(0x7FE00010, 0, null)));
        }

        /// <summary>The submitter's model as a hardcopy sheet makes it: printer and output file of the job.</summary>
        private static DataSet SheetModel(string printer, string file)
        {
            DataSet model = ContextBroker.infospace().createDataSet(Config.Element);
            ConfigHelper.setProperty(model, 1074221089, "printer", printer);
            ConfigHelper.setProperty(model, 1074221089, "file", file);
            return model;
        }

        [Fact]
        public void FilmSheetIsSubmittedToTheHardcopyPrinter()
        {
            lornevia.toolkit.Postmaster postmaster = lornevia.toolkit.PostmasterImpl.newInstance(null);
            ImagingConnection imaging = new ImagingConnection("localhost:" + Dcmtk.FreePort(), postmaster);
            HardcopyConnection hardcopy = new HardcopyConnection("localhost:" + Dcmtk.FreePort(), postmaster);
            try
            {
                Picture sheet = Picture.grab(new VirtualWindow(imaging), new java.awt.Dimension(64, 48));
                Assert.Equal(64, sheet.width());
                Assert.Equal(48, sheet.height());

                string film = Path.Combine(Dcmtk.TempDir(), "film.pnm");
                Submitter submitter = new Submitter(hardcopy);
                submitter.setModel(SheetModel("Disk", film));
                Submitter.SubmitResult result = submitter.submit(sheet);
                hardcopy.wait(result, 20000, false);
                Assert.True(result.isSucceded());
                Assert.True(result.getJobId() > 0);

                // The printer writes the film when the job is done (its header first).
                for (int i = 0; i < 100 && !(File.Exists(film) && new FileInfo(film).Length >= 16); i++)
                    System.Threading.Thread.Sleep(100);
                byte[] bytes = File.ReadAllBytes(film);
                Assert.StartsWith("P", System.Text.Encoding.ASCII.GetString(bytes, 0, 2));
                Assert.Contains("\n64 48\n255\n", System.Text.Encoding.ASCII.GetString(bytes, 0, 16));

                // A printer the server doesn't have is refused before any job is made.
                submitter.setModel(SheetModel("NoSuchPrinter", film));
                Assert.Throws<java.lang.IllegalArgumentException>(() => submitter.submit(sheet));
                sheet.dispose();
            }
            finally
            {
                hardcopy.dispose();
                imaging.dispose();
            }
        }

        [Fact]
        public void StringListPropertyOfPartOfAnArrayIsStoredAsThatPart()
        {
            lornevia.toolkit.Postmaster postmaster = lornevia.toolkit.PostmasterImpl.newInstance(null);
            ImagingConnection imaging = new ImagingConnection("localhost:" + Dcmtk.FreePort(), postmaster);
            try
            {
                VirtualWindow window = new VirtualWindow(imaging);
                int name = new lornevia.toolkit.utility.Atoms(imaging).get("Strings");
                // the first two strings of three: each with its terminator, then the list's terminator
                window.setProperty(name, 0, true, new[] { "ab", "cd", "efgh" }, 0, 2);
                AsyncResult result = window.queryProperty(name, 0, null);
                imaging.wait(result, 20000, false);
                sbyte[] stored = ((lornevia.toolkit.Proxy.PropertyReply)result.state()).getByteBuffer().array();
                Assert.Equal(new sbyte[] { 97, 98, 0, 99, 100, 0, 0 }, stored);
            }
            finally
            {
                imaging.dispose();
            }
        }
    }
}
