using lornevia.application.data;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// Issue 6, job 4: the C4 XML and CDM documents that 014's DataContext builds from its cluster and loads back
    /// (C4XmlContext and CdmContext over 037's writers and readers).
    /// </summary>
    public class FilmTests
    {
        static FilmTests()
        {
            Dcmtk.Prime();
        }

        private static DataCluster ReadImage(string file)
        {
            DataCluster cluster = new DataCluster(ContextBroker.infospace());
            Assert.Null(((AsyncResult)new DcmReader().read(cluster, file)).state());
            return cluster;
        }

        private static DataSet Image(DataCluster cluster)
        {
            DataEntity[] images = ((DataSet)cluster.getRoot()).select("//dicom:Image");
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
            Assert.Equal("Doe^Jane", ((DataSet)((DataNode)image).getParent().getParent().getParent()).getStringAt(0x00100010, 0));
            Assert.Equal(pixels, Dcmtk.Pixels(image.getBulkAt(0x7FE00010, 0, null)));

            string cdm = CdmContext.getInstance().build(source);
            DataCluster fromCdm = new DataCluster(ContextBroker.infospace());
            CdmContext.getInstance().load(fromCdm, cdm);
            image = Image(fromCdm);
            Assert.Equal("1.2.3.4.7.1", image.getStringAt(0x00080018, 0));
            Assert.Equal("PID9", ((DataSet)((DataNode)image).getParent().getParent().getParent()).getStringAt(0x00100020, 0));
            Assert.Equal(pixels, Dcmtk.Pixels(image.getBulkAt(0x7FE00010, 0, null)));
        }
    }
}
