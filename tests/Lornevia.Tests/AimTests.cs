/*
 * Builds an AIM image annotation in memory, writes it to XML with XmlModelProxy, reads it into a
 * fresh annotation and queries the XML. The annotation holds a DICOM image reference down to one
 * image, an ellipse and a polyline, and a text label with connector points. The round trip must
 * keep the name, comment and UID, supply the AIM version, and write identical XML a second time.
 * The XML is then searched with XPath under the AIM and XML Schema instance namespaces to check
 * element order, xsi:type names, shape identifiers and coordinate values.
 */
using System.Xml;
using valnenor;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The AIM annotation wrappers (part 006): an image annotation built the way the markup export builds one,
    /// written as AIM XML and read back.
    /// </summary>
    public class AimTests
    {
        [Fact]
        public void ImageAnnotationWrittenAsAimXmlReadsBack()
        {
            // The reference nests image, series, study and reference, and the XPath query below
            // walks the same chain in the XML, matching each level by its UID.
            ImageProxy image = new ImageProxy();
            image.setSopClassUID("1.2.840.10008.5.1.4.1.1.2");
            image.setSopInstanceUID("1.2.3.4.5");
            ImageSeriesProxy series = new ImageSeriesProxy();
            series.setInstanceUID("1.2.3.4");
            series.setImageCollection(new ImageProxy[] { image });
            ImageStudyProxy study = new ImageStudyProxy();
            study.setInstanceUID("1.2.3");
            study.setSeries(series);
            DicomImageReferenceProxy reference = new DicomImageReferenceProxy();
            reference.setImageStudy(study);

            EllipseProxy ellipse = new EllipseProxy();
            // Eight values with a count of 8 come out as four SpatialCoordinate elements, so the
            // values are taken as x, y pairs.
            ellipse.SetSpatialCoordinateCollection(new float[] { 10, 20, 30, 20, 20, 15, 20, 25 }, 8);
            ellipse.SetShapeID(2);
            PolylineProxy polyline = new PolylineProxy();
            // No shape ID is set on the polyline, and its XML carries shapeIdentifier 0. Its first
            // point is (1.5, 2.25).
            polyline.SetSpatialCoordinateCollection(new float[] { 1.5f, 2.25f, 3, 4 }, 4);
            MultiPointProxy connector = new MultiPointProxy();
            // Points (40, 50) and (60, 70). The last assertion reads y of the second point, 70.
            connector.SetSpatialCoordinateCollection(new float[] { 40, 50, 60, 70 }, 4);
            TextAnnotationProxy text = new TextAnnotationProxy();
            text.SetText("Lesion 3");
            text.SetConnectorPoints(connector);

            ImageAnnotationProxy annotation = new ImageAnnotationProxy();
            annotation.SetName("lesion");
            annotation.SetComment("left lobe");
            annotation.SetUID("3");
            annotation.SetTextAnnotationCollection(new TextAnnotationProxy[] { text });
            // Shapes are written in collection order, so the ellipse is the first GeometricShape
            // and the polyline the second.
            annotation.SetGeometricShapeCollection(new GeometricShapeProxy[] { ellipse, polyline });
            annotation.SetImageReferenceCollection(new ImageReferenceProxy[] { reference });

            XmlModelProxy model = new XmlModelProxy();
            string xml = model.WriteAnnotationToString(annotation);
            ImageAnnotationProxy read = new ImageAnnotationProxy();
            model.ReadFromXmlString(read, xml);
            // The AIM version is never set above, so 3.0 is supplied by the write or the read.
            Assert.Equal(new[] { "lesion", "left lobe", "3", "3.0" }, new[] { read.GetName(), read.GetComment(), read.GetUID(), read.GetAimVersion() });
            // Writing the read annotation again must give the same XML, so nothing is dropped or
            // reordered on the way through.
            Assert.Equal(xml, model.WriteAnnotationToString(read));

            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            XmlNamespaceManager nsm = new XmlNamespaceManager(document.NameTable);
            // The written elements use this namespace URI, so XPath names only match with the aim
            // prefix mapped to it.
            nsm.AddNamespace("aim", "gme://caCORE.caCORE/3.2/edu.northwestern.radiology.AIM");
            nsm.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            XmlNode root = document.SelectSingleNode("/aim:ImageAnnotation", nsm);
            // The schema's order: image references, shapes, then texts.
            Assert.Equal(new[] { "imageReferenceCollection", "geometricShapeCollection", "textAnnotationCollection" },
                new[] { root.ChildNodes[0].LocalName, root.ChildNodes[1].LocalName, root.ChildNodes[2].LocalName });
            XmlNode img = root.SelectSingleNode("aim:imageReferenceCollection/aim:ImageReference[@xsi:type='DICOMImageReference']" +
                "/aim:imageStudy/aim:ImageStudy[@instanceUID='1.2.3']/aim:imageSeries/aim:ImageSeries[@instanceUID='1.2.3.4']" +
                "/aim:imageCollection/aim:Image", nsm);
            Assert.Equal("1.2.3.4.5", img.Attributes["sopInstanceUID"].Value);
            XmlNodeList shapes = root.SelectNodes(".//aim:GeometricShape", nsm);
            Assert.Equal("Ellipse", shapes[0].Attributes["xsi:type"].Value);
            Assert.Equal("2", shapes[0].Attributes["shapeIdentifier"].Value);
            Assert.Equal(4, shapes[0].SelectNodes(".//aim:SpatialCoordinate", nsm).Count);
            // The polyline's first coordinate, which should carry its first pair of values.
            XmlNode second = shapes[1].SelectNodes(".//aim:SpatialCoordinate", nsm)[0];
            Assert.Equal(new[] { "Polyline", "0", "1.5", "2.25" }, new[] { shapes[1].Attributes["xsi:type"].Value,
                shapes[1].Attributes["shapeIdentifier"].Value, second.Attributes["x"].Value, second.Attributes["y"].Value });
            XmlNode label = root.SelectSingleNode(".//aim:TextAnnotation", nsm);
            Assert.Equal("Lesion 3", label.Attributes["text"].Value);
            Assert.Equal("70", label.SelectNodes("aim:multiPoint/aim:MultiPoint//aim:SpatialCoordinate", nsm)[1].Attributes["y"].Value);
        }
    }
}
