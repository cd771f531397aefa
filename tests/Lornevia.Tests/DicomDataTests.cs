/*
 * Tests the data model, DICOM Part-10 reading and writing, DICOMDIR indexing, XML, TIFF import,
 * preferences, logging and the service bus, all against the infospace that the static constructor
 * binds. The static constructor is the state every test shares: it runs once before any test uses
 * the class, so Space and DicomContext are ready whatever order xUnit picks. Most DICOM tests
 * build a file with WriteImplicitFile, read it with DcmReader into a fresh DataCluster, and gather
 * the image nodes through Nodes, whose sort makes index-based assertions stable. Two tests run
 * dcmtk programs through Run and pass only on a zero exit code. The TIFF tests build their files
 * with WriteTiff.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The data model and DICOM over the program's infospace (its setting binds
    /// "#Dicom.Infospace" to DataSpace, which reads the infoset documents). DICOM reading and writing start just
    /// behind DicomContext's licence check ("oe.dicom.base" 1.0), which the licence stand-in refuses: the context
    /// is primed as getContext leaves it once the licence is granted.
    /// </summary>
    public class DicomDataTests
    {
        /// <summary>
        /// Both steps must happen before the first use of Space or of any DICOM reader or writer,
        /// and a static constructor guarantees that for every test in the class.
        /// </summary>
        static DicomDataTests()
        {
            // From here on, ContextBroker.infospace() resolves to a DataSpace, so every
            // DataCluster and createDataSet call below works over the infoset documents it reads.
            ContextBroker.supersede(ContextBroker.DEFAULT_INFOSPACE, java.lang.Class.FromType(typeof(DataSpace)));
            // The private static dicomLic field is found by reflection and set to a License built
            // by GetUninitializedObject, which runs no constructor. If the field were left unset,
            // DICOM reading and writing would stop at the licence check.
            typeof(DicomContext).GetField("dicomLic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
        }

        /// <summary>
        /// Evaluated on each access, so every use goes back to ContextBroker rather than keeping
        /// its own reference.
        /// </summary>
        private static Infospace Space => ContextBroker.infospace();

        /// <summary>
        /// The file holds one image whose data set encodes rows as the little-endian bytes {2, 0},
        /// which is 2. Its pixel spacing "0.5\0.25" is two backslash-separated values, so index 1
        /// reads 0.25.
        /// </summary>
        [Fact]
        public void Part10FileIsReadIntoTheDataModelAndFoundByTagAndXPath()
        {
            string file = WriteImplicitFile("1.2.3.9", "7", "0.5\\0.25");
            DataCluster cluster = new DataCluster(Space);
            Assert.Null(new DcmReader().read(cluster, file).state());

            DataNode image = Assert.Single(Nodes(cluster.content()));
            Assert.Equal("dicom:Image", image.name());
            Assert.Equal("1.2.3.9", image.getStringAt(Dicom.sopInstanceUid, 0));
            Assert.Equal(2, image.getIntAt(Dicom.rows, 0));
            Assert.Equal(7, image.getIntAt(Dicom.instanceNumber, 0));
            Assert.Equal(0.25, image.getDoubleAt(Dicom.pixelSpacing, 1));
            // Image, series, study and patient are chained by parents, so the patient data set
            // sits three levels above the image.
            DataSet patient = image.getParent().getParent().getParent();
            Assert.Equal("Doe^Jane", patient.getStringAt(Dicom.patientName, 0));

            // The path starts at the cluster root, whose Patient child carries the name. The
            // second select finds the same image object through an attribute predicate anywhere in
            // the tree.
            DataEntity[] names = cluster.getRoot().select("dicom:Patient/dicom:patientName");
            Assert.Equal("Doe^Jane", ((DataAttribute)Assert.Single(names)).getAt(0));
            Assert.Same(image, Assert.Single(cluster.getRoot().select("//dicom:Image[dicom:sopInstanceUid='1.2.3.9']")));
        }

        /// <summary>
        /// The image and its chain are written with DcmWriter, read back and compared level by
        /// level. The file is then indexed by dcmtk's dcmmkdir and walked through DcmDirReader.
        /// </summary>
        [Fact]
        public void DataSetIsWrittenAsPart10FileReadBackEqualAndIndexedInADicomdir()
        {
            // Chain gives patient, study and series nodes but no root, so the compare loop below
            // ends when the patient's parent is null.
            DataNode image = Chain("PID7", "1.2.3", "1.2.3.4");
            image.setAt(Dicom.sopClassUid, 0, StandardSOPClasses.SCImage);
            image.setAt(Dicom.sopInstanceUid, 0, "1.2.3.4.5");
            image.setAt(Dicom.instanceNumber, 0, 3);
            image.set(Dicom.imagePositionPatient, new double[] { 1.5, -2, 40 });
            // A fresh random directory keeps the DICOMDIR that dcmmkdir writes apart from other
            // runs, and the file name IMG1 becomes the referenced file id.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string file = Path.Combine(dir, "IMG1");
            new DcmWriter(file).encodeObject(image, null);

            DataCluster cluster = new DataCluster(Space);
            new DcmReader().read(cluster, file);
            DataNode read = Assert.Single(Nodes(cluster.content()));
            // The walk follows the written chain upward and steps through the read chain in
            // lockstep. At each level it checks the name, the attribute count, and that each
            // attribute compares equal (compareTo gives 0) to the attribute with the same tag on
            // the read side.
            for (DataNode a = image, b = read; a != null; a = a.getParent(), b = b.getParent())
            {
                Assert.Equal(a.name(), b.name());
                Assert.Equal(a.size(), b.size());
                for (int i = 0; i < a.size(); i++)
                    Assert.Equal(0, a.getAt(i).compareTo(b.get(a.getAt(i).tag())));
            }

            // Run sets dir as the working directory, so dcmmkdir finds IMG1 by its bare name and
            // writes DICOMDIR beside it. The test fails unless the exit code is 0.
            Assert.Equal(0, Run("dcmmkdir", "--general-purpose +I IMG1", dir));
            DcmDirReader dicomdir = new DcmDirReader(Path.Combine(dir, "DICOMDIR"));
            List<string> records = new List<string>();
            DataSet record = null;
            // Each pass moves to the first child of the current record and reads it, until a
            // record has no children. The hierarchy is therefore walked depth-first down one
            // branch, giving four records for one image.
            for (object[] children = dicomdir.childRecords(); children.Length > 0; children = dicomdir.childRecords())
            {
                dicomdir.moveToChild(children[0]);
                records.Add(dicomdir.name());
                record = dicomdir.readRecord(null);
                // Only the first record read is the patient record, so only it is checked for the
                // patient id.
                if (records.Count == 1)
                    Assert.Equal("PID7", record.getStringAt(Dicom.patientId, 0));
            }
            dicomdir.close();
            Assert.Equal(new[] { "PATIENT", "STUDY", "SERIES", "IMAGE" }, records);
            // After the loop, record holds the deepest record read, the image, which must point
            // back to the file by its relative id.
            Assert.Equal("dicom:Image", record.name());
            Assert.Equal("IMG1", record.getStringAt(Dicom.referencedFileId, 0));
        }

        /// <summary>The steps of 026's TagBrowserDialogCLR.main, with 029's DataCluster drawing the tree out.</summary>
        [Fact]
        public void DataModelIsBuiltWiredToAPortAndItsPatientStudySeriesImageTreeExtracted()
        {
            // A config element with _int 3 hangs under the image, so the extracted tree must carry
            // nested data sets as well as plain attributes.
            DataSet config = Space.createDataSet(Config.Element);
            config.setAt(Config._int, 0, 3);
            DataNode image = (DataNode)Space.createDataSet(Dicom.Image);
            image.setAt(Dicom.rows, 0, 128);
            image.setAt(Dicom.columns, 0, 64);
            image.set(Config.element, new DataSet[] { config });
            DataNode series = (DataNode)Space.createDataSet(Dicom.Series);
            series.setAt(Dicom.seriesNumber, 0, 123);
            DataNode study = (DataNode)Space.createDataSet(Dicom.Study);
            study.setAt(Dicom.studyDate, 0, "XXXXXX");
            DataNode patient = (DataNode)Space.createDataSet(Dicom.Patient);
            patient.setAt(Dicom.patientName, 0, "blah");
            image.setParent(series);
            series.setParent(study);
            study.setParent(patient);
            // Unlike Chain, this chain ends in a Root node, as the tree adoptDataNode takes in.
            patient.setParent((DataNode)Space.createDataSet(Dicom.Root));

            DataCluster cluster = new DataCluster(Space);
            // adoptDataNode returns a node named dicom:Image. The final NotSame shows that the
            // cluster's image is a different object from the one built here.
            Assert.Equal("dicom:Image", cluster.adoptDataNode(image).name());
            // One port, "#SourcePort", whose definition takes DataSet values. Connecting the
            // cluster root and reading the wire of pin 0 yields that root as a DataSet.
            PortalImpl portal = new PortalImpl(new Port.Definition[] { new Port.Definition("#SourcePort", true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }) });
            portal.port("#SourcePort").connect(cluster.getRoot());
            DataSet root = (DataSet)portal.port("#SourcePort").pin(0).wire();

            // The predicates match each level by the values set above. Series number is compared
            // as the number 123, and the study date as the string "XXXXXX".
            DataSet tree = (DataSet)Assert.Single(root.select("dicom:Patient[dicom:patientName='blah']/dicom:Study[dicom:studyDate='XXXXXX']/dicom:Series[dicom:seriesNumber=123]/dicom:Image"));
            Assert.Equal(64, tree.getIntAt(Dicom.columns, 0));
            Assert.Equal(3, tree.getDataSetAt(Config.element, 0).getIntAt(Config._int, 0));
            Assert.NotSame(image, tree);
        }

        [Fact]
        public void PreferencesOfEachTypeAreWrittenAndReadAndLogRecordsFollowLoggingConfig()
        {
            // Preferences are keyed by this test class, so these keys do not collide with those of
            // other classes.
            java.lang.Class klass = java.lang.Class.FromType(typeof(DicomDataTests));
            Preference.setString(klass, "text", "a b");
            Preference.setInt(klass, "count", -4);
            // 1L << 40 is 1099511627776. It is read back as a string, which shows the long is
            // stored as its decimal text.
            Preference.setLong(klass, "size", 1L << 40);
            Preference.setBoolean(klass, "on", true);
            Preference.setDouble(klass, "scale", 0.125);
            Assert.Equal("a b", Preference.getString(klass, "text", null));
            Assert.Equal(-4, Preference.getInt(klass, "count", 0));
            Assert.Equal((1L << 40).ToString(), Preference.getString(klass, "size", null));
            Assert.True(Preference.getBoolean(klass, "on", false));
            Assert.Equal(0.125, Preference.getDouble(klass, "scale", 0));
            // A key never set returns the default passed in, here 9.
            Assert.Equal(9, Preference.getInt(klass, "missing", 9));

            // Each event reaches the file through FileHandler as one line of "level logger
            // message". The debug call must not appear, because the configured level filters it
            // out before the handlers.
            string path = Path.GetTempFileName();
            Logger logger = Logger.getLogger("lornevia.tests.info");
            FileHandler handler = new FileHandler(path);
            Logger.getRootLogger().addHandler(handler);
            logger.debug("below the configured level");
            logger.warn("record one");
            // The handler is removed so that records from later tests do not go on appending to
            // this temporary file.
            Logger.getRootLogger().removeHandler(handler);
            string log = File.ReadAllText(path);
            Assert.Contains("WARN lornevia.tests.info record one\n", log);
            Assert.DoesNotContain("below the configured level", log);
        }

        /// <summary>The rules the jobs rest on: the documents keep the tags the code fixes.</summary>
        [Fact]
        public void InfosetDocumentsKeepTheTagsTheCodeFixes()
        {
            // Each assertion ties a constant or name fixed in code to the definition read from the
            // infoset documents. If a document changes a tag, name, value representation,
            // transient flag or parent, the matching assertion fails.
            Assert.Equal(Config.name, Space.getAttributeDefinition("config:name").getTag());
            Assert.Equal("frameNumber", Space.getAttributeDefinition(Dicom.frameNumber).getName());
            Assert.Equal(ValueRepresentation.OW_OB, Space.getAttributeDefinition("dicom:pixelData").getValueRepresentation());
            AttributeDefinition scope = Space.getAttributeDefinition("config:scope");
            Assert.True(scope.hasTransientTag());
            Assert.Same(scope, Space.getAttributeDefinition(Config.scope));
            Assert.Equal("affectedSOPClassUID", Space.getAttributeDefinition(Dicom.affectedSOPClassUID).getName());
            // The Image definition's parent must be the same object as the Series definition,
            // which is the rule that chains images under series.
            Assert.Same(Space.getDataSetDefinition(Dicom.Series), Space.getDataSetDefinition(Dicom.Image).getParent());
        }

        /// <summary>The holders' tags and templates come from the documents shipped beside them.</summary>
        [Fact]
        public void HoldersFindTheirInfosetsAndTemplates()
        {
            // The tag is compared with the fixed number given here, so the indexer document must
            // keep it.
            Assert.Equal(0x40075122, Space.getAttributeDefinition("indexer:trail").getTag());
            // KernelInteractor.Infoset.tag looks up by bare name the same tag that the infospace
            // gives for "interactor:wheelStep".
            Assert.Equal(Space.getAttributeDefinition("interactor:wheelStep").getTag(), lornevia.imaging.viewer.KernelInteractor.Infoset.tag("wheelStep"));
            Assert.Equal("lornevia.imaging.viewer.Renderer", lornevia.imaging.viewer.Viewer.Model.template().getDataSetAt(lornevia.imaging.viewer.Viewer.Model.renderer, 0).getStringAt(Config.klass, 0));
            // The template's first arrangement is read as a data set, and its matrix must be the
            // exact string "1x1/0".
            Assert.Equal("1x1/0", ((DataSet)lornevia.imaging.viewer.Viewer.Model.template().getAt(lornevia.imaging.viewer.Viewer.Model.arrangements, 0)).getStringAt(lornevia.imaging.viewer.Viewer.Model.matrix, 0));
            Assert.Equal(1, lornevia.imaging.planner.BasePlanner.Model.template().getDataSetAt(lornevia.imaging.planner.BasePlanner.Model.stackGeometry, 0).getIntAt(lornevia.imaging.planner.BasePlanner.Model.StackGeometry.numberOfSlices, 0));
            Assert.Equal("volume:Render3D", lornevia.imaging.volume.Renderer3D.Render.template().name());
        }

        /// <summary>
        /// WriteImplicitFile fixes the study and series UIDs for every file, so two files differing
        /// only in SOP instance UID and instance number must land under one series node.
        /// </summary>
        [Fact]
        public void ImagesOfOneSeriesShareTheirSeriesNode()
        {
            DataCluster cluster = new DataCluster(Space);
            new DcmReader().read(cluster, WriteImplicitFile("1.2.3.9", "1", "1"));
            new DcmReader().read(cluster, WriteImplicitFile("1.2.3.10", "2", "1"));
            List<DataNode> images = Nodes(cluster.content());
            Assert.Equal(2, images.Count);
            Assert.Same(images[0].getParent(), images[1].getParent());
            Assert.Single(cluster.getRoot().select("dicom:Patient/dicom:Study/dicom:Series"));
        }

        /// <summary>The progressive source of a multi-frame file's pixel data serves every frame, as its length says.</summary>
        [Fact]
        public void ProgressiveSourceOfAMultiFrameImageServesEveryFrame()
        {
            // With 3 frames the file's pixel data is 12 bytes, 1 to 12. The buffer is sized by the
            // source's length, so the read can fill it only if the length covers every frame.
            ProgressiveBulkResolver.DeferredBulkSource source = new ProgressiveBulkResolver.DeferredBulkSource(WriteImplicitFile("1.2.3.12", "1", "1", 3), null, null);
            lornevia.data.dicom.channels.DcmInputChannel channel = source.open(null);
            java.nio.ByteBuffer pixels = java.nio.ByteBuffer.allocate(source.length());
            // Reading stops when the buffer is full or a read returns no bytes, so a source
            // shorter than its length leaves the position below 12.
            while (pixels.hasRemaining() && channel.read(pixels) > 0)
            {
            }
            channel.close();
            Assert.Equal(new sbyte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, pixels.array());
            Assert.Equal(12, pixels.position());
        }

        /// <summary>
        /// Writes one line per event to the file at path, in the form the logging test searches
        /// for.
        /// </summary>
        private sealed class FileHandler : Logger.Handler
        {
            private readonly string path;

            public FileHandler(string path)
            {
                this.path = path;
            }

            public override void handle(Logger.Event e)
            {
                // AppendAllText opens and closes the file on each event, so the test can read it
                // as soon as the handler is removed.
                File.AppendAllText(path, e.getLevel() + " " + e.getLoggerName() + " " + e.getMessage() + "\n");
            }
        }

        /// <summary>
        /// Builds an image under series, study and patient nodes that carry the UIDs, modality,
        /// date, time and patient values a Part-10 writer needs. It returns the image, whose
        /// parents reach the patient but no root.
        /// </summary>
        private static DataNode Chain(string patientId, string study, string series)
        {
            DataNode image = (DataNode)Space.createDataSet(Dicom.Image);
            DataNode seriesNode = (DataNode)Space.createDataSet(Dicom.Series);
            seriesNode.setAt(Dicom.seriesInstanceUid, 0, series);
            seriesNode.setAt(Dicom.modality, 0, "OT");
            DataNode studyNode = (DataNode)Space.createDataSet(Dicom.Study);
            studyNode.setAt(Dicom.studyInstanceUid, 0, study);
            studyNode.setAt(Dicom.studyDate, 0, "20240102");
            studyNode.setAt(Dicom.studyTime, 0, "101500");
            DataNode patient = (DataNode)Space.createDataSet(Dicom.Patient);
            patient.setAt(Dicom.patientId, 0, patientId);
            patient.setAt(Dicom.patientName, 0, "Doe^John");
            image.setParent(seriesNode);
            seriesNode.setParent(studyNode);
            studyNode.setParent(patient);
            return image;
        }

        private static List<DataNode> Nodes(java.util.Collection content)
        {
            List<DataNode> nodes = new List<DataNode>();
            for (java.util.Iterator it = content.iterator(); it.hasNext(); )
                nodes.Add((DataNode)it.next());
            nodes.Sort((a, b) => string.CompareOrdinal(a.getStringAt(Dicom.sopInstanceUid, 0), b.getStringAt(Dicom.sopInstanceUid, 0)));
            return nodes;
        }

        /// <summary>A Part-10 file of a 2x2 secondary capture image whose data set is in implicit VR little endian; frame i's
        /// pixels are 4i+1 to 4i+4.</summary>
        private static string WriteImplicitFile(string sopInstance, string instanceNumber, string pixelSpacing, int frames = 1)
        {
            // Group 2 file meta elements use explicit VR, as Part 10 requires. The data set uses
            // implicit VR, matching the transfer syntax "1.2.840.10008.1.2" that the meta
            // declares.
            MemoryStream meta = new MemoryStream();
            Part10.Explicit(meta, 0x00020001, "OB", new byte[] { 0, 1 });
            // UIDs are passed to Text with '\0' as the pad character, and text values below with a
            // space.
            Part10.Explicit(meta, 0x00020002, "UI", Part10.Text(StandardSOPClasses.SCImage, '\0'));
            Part10.Explicit(meta, 0x00020003, "UI", Part10.Text(sopInstance, '\0'));
            Part10.Explicit(meta, 0x00020010, "UI", Part10.Text("1.2.840.10008.1.2", '\0'));
            MemoryStream data = new MemoryStream();
            Part10.Implicit(data, 0x00080016, Part10.Text(StandardSOPClasses.SCImage, '\0'));
            Part10.Implicit(data, 0x00080018, Part10.Text(sopInstance, '\0'));
            Part10.Implicit(data, 0x00080060, Part10.Text("OT", ' '));
            Part10.Implicit(data, 0x00100010, Part10.Text("Doe^Jane", ' '));
            Part10.Implicit(data, 0x00100020, Part10.Text("PID9", ' '));
            Part10.Implicit(data, 0x0020000D, Part10.Text("1.2.3", '\0'));
            Part10.Implicit(data, 0x0020000E, Part10.Text("1.2.3.4", '\0'));
            Part10.Implicit(data, 0x00200013, Part10.Text(instanceNumber, ' '));
            // Binary values are two-byte little-endian integers: {1, 0} is 1, {2, 0} is 2 and {8,
            // 0} is 8.
            Part10.Implicit(data, 0x00280002, new byte[] { 1, 0 });
            // The frame-count element is written only for multi-frame files, so single-frame files
            // carry none.
            if (frames > 1)
                Part10.Implicit(data, 0x00280008, Part10.Text(frames.ToString(), ' '));
            Part10.Implicit(data, 0x00280004, Part10.Text("MONOCHROME2", ' '));
            Part10.Implicit(data, 0x00280010, new byte[] { 2, 0 });
            Part10.Implicit(data, 0x00280011, new byte[] { 2, 0 });
            Part10.Implicit(data, 0x00280030, Part10.Text(pixelSpacing, ' '));
            Part10.Implicit(data, 0x00280100, new byte[] { 8, 0 });
            Part10.Implicit(data, 0x00280101, new byte[] { 8, 0 });
            Part10.Implicit(data, 0x00280102, new byte[] { 7, 0 });
            Part10.Implicit(data, 0x00280103, new byte[] { 0, 0 });
            // Frame i holds bytes 4i+1 to 4i+4. For example, with 3 frames the values run 1 to 12.
            // Pixel data is written last, so it ends the file, which
            // ImageWithEmptyPixelDataIsReadWithoutIt relies on.
            byte[] pixels = new byte[4 * frames];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = (byte)(i + 1);
            Part10.Implicit(data, 0x7FE00010, pixels);
            string path = Path.GetTempFileName();
            using (FileStream file = File.Create(path))
            {
                // A 128-byte zero preamble and the "DICM" prefix come before the meta group, as
                // the Part-10 format lays out.
                file.Write(new byte[128], 0, 128);
                file.Write(Encoding.ASCII.GetBytes("DICM"), 0, 4);
                // The group length counts only the meta bytes after it, so it is computed from
                // meta.Length before meta is copied out.
                Part10.Explicit(file, 0x00020000, "UL", System.BitConverter.GetBytes((int)meta.Length));
                meta.WriteTo(file);
                data.WriteTo(file);
            }
            return path;
        }

        /// <summary>
        /// Starts a program in the given directory and returns its exit code. Process.Start throws
        /// if the program cannot be found.
        /// </summary>
        private static int Run(string program, string arguments, string directory)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { WorkingDirectory = directory, UseShellExecute = false, RedirectStandardError = true }))
            {
                // Standard error is drained before WaitForExit. A child that fills the redirected
                // pipe would otherwise block, and the wait would never end.
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// The document carries an xml:lang attribute on its root. The read must still succeed and
        /// reach the child's text.
        /// </summary>
        [Fact]
        public void XmlWithAnXmlLangAttributeIsRead()
        {
            lornevia.xml.xpath.XPath.Root root = lornevia.xml.xpath.XPath.Root.read(
                new java.io.StringReader("<a xml:lang=\"en\"><b>t</b></a>"), new lornevia.xml.XmlNamespaceManager());
            Assert.Equal("t", root.element().child("b").value());
        }

        [Fact]
        public void XmlWriterKeepsEachNodeInItsNamespaceAndWritesCharactersBeyondTheBasicPlane()
        {
            java.io.StringWriter text = new java.io.StringWriter();
            lornevia.xml.XmlWriter writer = new lornevia.xml.XmlWriter(text);
            // p is in urn:a and carries attribute n in urn:a. c is started without a namespace, so
            // it must be written with xmlns="" to leave p's default namespace.
            writer.writeStartElement("p", "urn:a");
            writer.writeAttributeString("n", "urn:a", "1");
            writer.writeStartElement("c");
            // A character outside the basic plane, which the writer must emit as the single
            // reference &#x1f600; rather than as two surrogate halves.
            writer.writeString("\U0001F600");
            writer.writeEndElement();
            writer.writeStartElement("d");
            // Giving d an xmlns attribute of urn:b puts d in that namespace. writeEndDocument must
            // close both d and p, or LoadXml fails.
            writer.writeAttributeString("xmlns", "urn:b");
            writer.writeEndDocument();
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(text.ToString());
            Assert.NotNull(doc.DocumentElement.GetAttributeNode("n", "urn:a"));
            Assert.Contains("<c xmlns=\"\">&#x1f600;</c>", text.ToString());
            // d is the last child of p, so its namespace URI shows that the xmlns attribute took
            // effect.
            Assert.Equal("urn:b", doc.DocumentElement.LastChild.NamespaceURI);
        }

        /// <summary>A batch that closes a nested update in one call (endUpdate(2)) still reaches the listeners.</summary>
        [Fact]
        public void ChangesOfANestedUpdateReachListenersWhenItEndsInOneCall()
        {
            DataSet image = Space.createDataSet(Dicom.Image);
            EventCounter counter = new EventCounter();
            image.addListener(counter);
            // Depth 2 is opened and closed by one call each. One changed attribute must yield
            // exactly one event once the update ends.
            image.beginUpdate(2);
            image.setAt(Dicom.instanceNumber, 0, 4);
            image.endUpdate(2);
            Assert.Equal(1, counter.count);
        }

        /// <summary>An occurs range whose minimum exceeds its maximum is refused; zero minimums stay valid.</summary>
        [Fact]
        public void OccursRangeWithMinimumAboveMaximumIsRefused()
        {
            // "n" as the maximum parses to int.MaxValue.
            Assert.Equal(new[] { 0, int.MaxValue, 1 }, InfosetReader.parseOccurs("0-n"));
            Assert.Throws<java.text.ParseException>(() => InfosetReader.parseOccurs("3-1"));
        }

        /// <summary>Nodes inserted at an index keep their order, and setting a node into its own slot keeps its siblings.</summary>
        [Fact]
        public void ChildNodesInsertedAtAnIndexKeepTheirOrder()
        {
            // After add, the list is [a]. addAll at index 0 gives [b, c, a]. Setting b into slot
            // 0, where it already is, must leave c and a in place.
            DataNode series = (DataNode)Space.createDataSet(Dicom.Series);
            DataNode a = (DataNode)Space.createDataSet(Dicom.Image), b = (DataNode)Space.createDataSet(Dicom.Image), c = (DataNode)Space.createDataSet(Dicom.Image);
            series.children().add(a);
            Assert.True(series.children().addAll(0, java.util.Arrays.asList(new object[] { b, c })));
            series.children().set(0, b);
            Assert.Equal(new object[] { b, c, a }, series.children().toArray());
        }

        /// <summary>
        /// Counts state change events. The field is public so the test can read it directly.
        /// </summary>
        private sealed class EventCounter : StateChangeListener
        {
            public int count;

            public void occurred(object source, StateChangeEvent e)
            {
                count++;
            }
        }

        /// <summary>A view sorted by instance number and by the second pixel spacing: an image read after the others,
        /// whose two values each have a place already, takes its point, and the view's tuples walk its whole grid.</summary>
        [Fact]
        public void ImageReadIntoATwoDimensionalViewTakesItsPointAndTheTuplesWalkTheGrid()
        {
            // The cluster feeds the scope, which feeds the view's port. Images read into the
            // cluster later flow through to the view without further calls.
            DataCluster cluster = new DataCluster(Space);
            DataScope scope = new DataScope();
            scope.port(DataScope.SOURCE).connect(cluster);
            DataViewActor view = new DataViewActor();
            view.port(DataViewActor.SCOPE).connect("scope", scope);
            DataSet model = Space.createDataSet(Config.Element);
            view.setModel(model);
            foreach (int[] sort in new[] { new[] { Dicom.instanceNumber, 0 }, new[] { Dicom.pixelSpacing, 1 } })
            {
                // Taken up as the model changes; no sorting order, so ascending.
                DataSet dimension = Space.createDataSet(Dicom.Dimension);
                dimension.set(DataViewActor.Model.Dimension.sortingTag, new[] { sort[0] });
                dimension.set(DataViewActor.Model.Dimension.sortingIndex, new[] { sort[1] });
                model.add(DataViewActor.Model.dimensionSequence, dimension);
            }
            new DcmReader().read(cluster, WriteImplicitFile("1.2.3.9", "1", "1\\1"));
            new DcmReader().read(cluster, WriteImplicitFile("1.2.3.10", "2", "1\\2"));
            Assert.Equal("1.2.3.10", view.image(new DataPoint(1, 1)).getStringAt(Dicom.sopInstanceUid, 0));
            new DcmReader().read(cluster, WriteImplicitFile("1.2.3.11", "1", "1\\2"));
            List<string> walked = new List<string>();
            for (java.util.Iterator it = view.tuples().iterator(); it.hasNext(); )
            {
                DataTuple tuple = (DataTuple)it.next();
                walked.Add(tuple.isEmpty() ? "-" : tuple.image().getStringAt(Dicom.sopInstanceUid, 0));
            }
            Assert.Equal(new[] { "1.2.3.9", "1.2.3.11", "-", "1.2.3.10" }, walked);
        }

        /// <summary>A web address with a query of its own keeps it, and the reference's parameters after it are read back.</summary>
        [Fact]
        public void WebReferenceWithItsOwnQueryIsReadBackWithItsParameters()
        {
            // Only the offset parameter is given. It must come back as 5 even though the path
            // already holds its own "?a=b".
            java.util.HashMap parameters = new java.util.HashMap();
            parameters.put(DataReference.Parameter.OFFSET, "5");
            DataReference reference = DataReference.parse(DataReference.build(DataReference.Type.APPLICATION_DICOM, DataReference.Scheme.HTTP, "http://host/wado?a=b", parameters));
            Assert.Equal("http://host/wado?a=b", reference.getFilePath());
            Assert.Equal(5, reference.getOffset());
        }

        /// <summary>An image whose pixel data element is empty is read whole, without pixel data.</summary>
        [Fact]
        public void ImageWithEmptyPixelDataIsReadWithoutIt()
        {
            string file = WriteImplicitFile("1.2.3.11", "1", "1");
            // The pixel data (7FE0,0010) ends the file: its 4 bytes go and its length becomes 0.
            byte[] bytes = File.ReadAllBytes(file);
            // The last 12 bytes are the pixel data tag, its 4-byte length and 4 pixel bytes.
            // Cutting 4 bytes leaves the length as the last 4 bytes, and its little-endian low
            // byte goes from 4 to 0.
            System.Array.Resize(ref bytes, bytes.Length - 4);
            bytes[bytes.Length - 4] = 0;
            File.WriteAllBytes(file, bytes);
            DataCluster cluster = new DataCluster(Space);
            AsyncResult read = new DcmReader().read(cluster, file);
            // The read must be completed on return with a null state, and the image must keep its
            // other attributes, such as rows 2.
            Assert.True(read.isCompleted());
            Assert.Null(read.state());
            DataSet image = Assert.Single(Nodes(cluster.content()));
            Assert.Equal(2, image.getIntAt(Dicom.rows, 0));
            Assert.False(image.contains(Dicom.pixelData));
        }

        /// <summary>
        /// The channel writer's explicit VR big endian as dcmtk reads it: each header's VR in its order, and the file
        /// meta information's group length little endian as the rest of group 2.
        /// </summary>
        [Fact]
        public void DataSetWrittenInExplicitBigEndianIsReadByDcmtk()
        {
            // Rows 258 needs both bytes of a US value (0x0102), so any byte-order error in the
            // big-endian data set shows in dcmdump's parse.
            DataSet image = Space.createDataSet(Dicom.Image);
            image.setAt(Dicom.sopClassUid, 0, StandardSOPClasses.SCImage);
            image.setAt(Dicom.sopInstanceUid, 0, "1.2.3.4.6");
            image.setAt(Dicom.rows, 0, 258);
            ByteBufferWriter output = new ByteBufferWriter(8192);
            // The string is the transfer syntax passed to encodeComposite. The output buffer
            // starts at 8192 bytes.
            lornevia.data.dicom.codec.DcmChannelWriter.encodeComposite(image, "1.2.840.10008.1.2.2", output);
            java.nio.ByteBuffer written = output.toByteBuffer();
            // The remaining bytes are copied into an sbyte array. The runtime lets that array be
            // treated as byte[] through the System.Array cast without copying.
            sbyte[] bytes = new sbyte[written.remaining()];
            written.get(bytes);
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, (byte[])(System.Array)bytes);
            // dcmdump's exit code is the only check. The file is named with its full path, so the
            // working directory does not matter.
            Assert.Equal(0, Run("dcmdump", "-dc " + file, Path.GetTempPath()));
        }

        /// <summary>An encapsulated frame of a known odd size is padded to even length, and its item's length counts the pad.</summary>
        [Fact]
        public void EncapsulatedFrameOfAnOddKnownSizeHasItsPaddedItemLength()
        {
            string file = Path.GetTempFileName();
            EncapsulatedFrameEncoder encoder = new EncapsulatedFrameEncoder();
            encoder.setDestination(new DcmIO(file, false, true), 1);
            // The frame size 3 is declared before any data arrives, so the item length must be
            // fixed up front with the pad byte counted.
            encoder.beginFrame(3);
            // The array is pinned so that its address stays valid while addPixelData reads from
            // it. The pin is released only after that call returns.
            System.Runtime.InteropServices.GCHandle pin = System.Runtime.InteropServices.GCHandle.Alloc(new byte[] { 1, 2, 3 }, System.Runtime.InteropServices.GCHandleType.Pinned);
            encoder.addPixelData(pin.AddrOfPinnedObject().ToInt64(), 3);
            pin.Free();
            encoder.endFrame();
            byte[] bytes = File.ReadAllBytes(file);
            // the pixel data header and empty offset table (20 bytes), the item's tag, length and data, the delimiter
            Assert.Equal(20 + 8 + 4 + 8, bytes.Length);
            // Offset 24 skips the 20 header bytes and the item's 4-byte tag, landing on the item
            // length, which must be 4, not 3.
            Assert.Equal(4, System.BitConverter.ToInt32(bytes, 24));
        }

        /// <summary>The composite transformer stores the frame of a multi-frame image numbered from 0 (the infospace's image holds one).</summary>
        [Fact]
        public void CompositeTransformerStoresAFrameNumberedZero()
        {
            // Attributes are fed between beginDataset and endDataset, inside one update, in the
            // order a reader would pass them.
            lornevia.data.imagemanager.CompositeTransformer transformer = new lornevia.data.imagemanager.CompositeTransformer(true);
            Bulk frame = new lornevia.data.dicom.codec.DcmByteBufferBulk(java.nio.ByteBuffer.wrap(new sbyte[] { 1 }));
            transformer.beginUpdate();
            transformer.beginDataset("Image");
            transformer.addAttribute(Dicom.frameNumber, new java.lang.Integer(0));
            transformer.addAttribute(Dicom.framePixelData, frame);
            transformer.endDataset();
            transformer.endUpdate();
            // The bulk object stored must be the same instance that was passed in with frame
            // number 0.
            Assert.Same(frame, transformer.getData().getBulkAt(Dicom.framePixelData, 0));
        }

        /// <summary>A TIFF reader that has read a multi-plane (MetaMorph) file reads a later single-plane file's pixels as its pixel data.</summary>
        [Fact]
        public void TiffReaderReadsASinglePlaneFileAfterAMultiPlaneOneAsItsPixelData()
        {
            // The first read uses a file with one extra entry and 8 zero bytes, and leaves the
            // reader in its multi-plane state. The second, plain file must yield exactly the bytes
            // 1 to 8.
            byte[] pixels = { 1, 2, 3, 4, 5, 6, 7, 8 };
            lornevia.data.imageio.TiffReader reader = lornevia.data.imageio.TiffReader.newInstance();
            reader.read(new DataCluster(Space), WriteTiff(new byte[8], new[] { 33629, 4, 2, 0 }));
            DataCluster cluster = new DataCluster(Space);
            reader.read(cluster, WriteTiff(pixels));
            DataSet image = Assert.Single(Nodes(cluster.content()));
            Assert.Equal(pixels, Dcmtk.Pixels(image.getBulkAt(Dicom.pixelData, 0, null)));
        }

        /// <summary>The TIFF splicer makes an image of each of the red, green and blue planes of a file whose planes are apart.</summary>
        [Fact]
        public void TiffSplicerSplitsAnRgbFileOfSeparatePlanesIntoItsPlanes()
        {
            // 24 bytes, 0 to 23, form three planes of 8 bytes each for the 4x2 image.
            byte[] planes = new byte[24];
            for (int i = 0; i < planes.Length; i++)
                planes[i] = (byte)i;
            DataCluster cluster = new DataCluster(Space);
            new lornevia.data.imageio.TiffSplicer(new PlaneSequencer()).read(cluster, WriteTiff(planes, new[] { 262, 3, 1, 2 }, new[] { 284, 3, 1, 2 }));
            List<DataNode> images = Nodes(cluster.content());
            Assert.Equal(3, images.Count);
            // Nodes sorts the images as 1.2.3.4.1 to 1.2.3.4.3. PlaneSequencer numbers them in the
            // order it is called, so image i is expected to carry bytes 8i to 8i+7.
            for (int i = 0; i < 3; i++)
                Assert.Equal<byte>(new System.ArraySegment<byte>(planes, 8 * i, 8), Dcmtk.Pixels(images[i].getBulkAt(Dicom.pixelData, 0, null)));
        }

        /// <summary>The service bus's connection cache (over the infospace's bus infoset): once the last address of a URI is
        /// cancelled, the URI's connector is revoked and a later closing of it reaches no dropped channel.</summary>
        [Fact]
        public void ConnectionCacheRevokesTheConnectorOfAUriWhoseLastAddressIsCancelled()
        {
            // BusContext runs no scheduled work, so the cache acts only through the calls made
            // here.
            lornevia.services.utility.ConnectionCache cache = new lornevia.services.utility.ConnectionCache(new BusContext());
            lornevia.services.messaging.Bus.Address address = new lornevia.services.messaging.Bus.Address("iap://127.0.0.1:1/queue");
            // A null listener is passed. The subscription alone makes the cache create a connector
            // for the address's URI, which instance then finds.
            cache.subscribe(address, null);
            lornevia.services.messaging.Connector connector = lornevia.services.messaging.Connector.instance(address.uri());
            cache.cancel(address);
            // The closed event is raised after the cancel, so it reaches a connector the cache has
            // already revoked.
            connector.raiseClosedEvent();
            Assert.Null(lornevia.services.messaging.Connector.instance(address.uri()));
        }

        /// <summary>A service runner whose thread is interrupted while it waits for work ends its loop.</summary>
        [Fact]
        public void ServiceRunnerInterruptedWhileWaitingEnds()
        {
            // The thread is a daemon, so a runner that never ends cannot keep the test process
            // alive.
            java.lang.Thread thread = new java.lang.Thread(new lornevia.services.utility.ServiceRunner(), "runner");
            thread.setDaemon(true);
            thread.start();
            // The 300 ms pause gives the runner time to reach its wait before the interrupt. The
            // test depends on that timing.
            System.Threading.Thread.Sleep(300);
            thread.interrupt();
            // join waits at most 5000 ms. A runner still alive after that fails the assertion
            // rather than hanging the test.
            thread.join(5000L);
            Assert.False(thread.isAlive());
        }

        /// <summary>A service context that runs no scheduled work.</summary>
        private sealed class BusContext : lornevia.services.ServiceContext
        {
            public java.net.URI domain() { return null; }
            public void schedule(java.lang.Runnable worker) { }
            public void schedule(java.lang.Runnable worker, int delay) { }
            public void subscribe(lornevia.services.messaging.Bus.Address address, lornevia.services.messaging.Bus.Listener listener) { }
            public lornevia.services.messaging.Connection connection(lornevia.services.messaging.Bus.Address address) { return null; }
            public void post(java.lang.Runnable e) { }
            public void post(java.lang.Runnable e, int msec) { }
            public void wait(AsyncResult result, int msec, bool blockUI) { }
            public void wait(int msec, bool blockUI) { }
        }

        /// <summary>
        /// Gives each spliced image the same patient, study and series, and a SOP instance UID
        /// ending in a counter that rises on each identify call.
        /// </summary>
        private sealed class PlaneSequencer : lornevia.data.imageio.TiffSplicer.Sequencer
        {
            private int images;

            public string getSopClass()
            {
                return StandardSOPClasses.SCImage;
            }

            public void identify(DataTransformer cluster, lornevia.data.imageio.TiffDecoder.Directory dir)
            {
                cluster.addAttribute(Dicom.patientId, "PID9");
                cluster.addAttribute(Dicom.studyInstanceUid, "1.2.3");
                cluster.addAttribute(Dicom.seriesInstanceUid, "1.2.3.4");
                // The prefix increment makes the first image "1.2.3.4.1".
                cluster.addAttribute(Dicom.sopInstanceUid, "1.2.3.4." + ++images);
            }

            public void begin(string channel)
            {
            }
        }

        /// <summary>A little endian TIFF of a 4x2 image, its one strip at offset 256, with the further entries given
        /// ({tag, type: 3 short or 4 long, count, value: in the entry, a short in its first two bytes}).</summary>
        private static string WriteTiff(byte[] pixels, params int[][] entries)
        {
            // The four fixed entries give width 4, height 2, a strip offset of 256 and a strip
            // byte count equal to pixels.Length. Extra entries are appended in the order given.
            List<int[]> all = new List<int[]> { new[] { 256, 3, 1, 4 }, new[] { 257, 3, 1, 2 }, new[] { 273, 4, 1, 256 }, new[] { 279, 4, 1, pixels.Length } };
            all.AddRange(entries);
            MemoryStream tiff = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(tiff);
            // Written little endian, this is "II" followed by 42. The next value puts the first
            // directory at offset 8.
            writer.Write(0x002A4949);
            writer.Write(8);
            writer.Write((short)all.Count);
            // Each entry is 12 bytes: a short tag, a short type, an int count and an int value. A
            // short value lands in the first two bytes because the int is written little endian.
            foreach (int[] entry in all)
            {
                writer.Write((short)entry[0]);
                writer.Write((short)entry[1]);
                writer.Write(entry[2]);
                writer.Write(entry[3]);
            }
            // A next-directory offset of 0 ends the directory chain.
            writer.Write(0);
            // The stream is padded with zeros up to 256, where the strip begins. The directory
            // must fit below that, so 8 + 2 + 12n + 4 ≤ 256 allows at most 20 entries. The six
            // used here take 86 bytes.
            tiff.SetLength(256);
            tiff.Position = 256;
            writer.Write(pixels);
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, tiff.ToArray());
            return path;
        }
    }
}
