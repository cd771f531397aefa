using System.IO;
using System.Net;
using System.Net.Sockets;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.database;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The DbS study store through part 035's client (lornevia.toolkit.database): the connection starts the server
    /// (dbserver.exe, the stand-in) on a free port and a new root folder, reads its schema, and the commands store,
    /// select and retrieve rows as the DbS writer and the study list do.
    /// </summary>
    public class DbsTests
    {
        private const int PatientId = 0x00100020, PatientName = 0x00100010, PatientKey = 0x00110010;
        private const int StudyUid = 0x0020000D, StudyDescription = 0x00081030, StudyPatient = 0x00210020;
        private const int SeriesUid = 0x0020000E, SeriesStudy = 0x00310020, Modality = 0x00080060;
        private const int SopUid = 0x00080018, ImageSeries = 0x00290002;

        static DbsTests()
        {
            // The infospace the program sets up; the DICOM dictionary when the tree ships it, the store's own
            // column definitions otherwise.
            if (ContextBroker.infospace() == null)
            {
                ContextBroker.supersede(ContextBroker.DEFAULT_INFOSPACE, new SynchronizedInfospace());
                DcmInfoset.load(ContextBroker.infospace());
            }
            if (ContextBroker.infospace().getInfosetByPrefix("dicom") == null)
                ContextBroker.infospace().createInfoset("dicom", DcmInfoset.urn);
            Connection.notify(new Connection.DefaultInvokeListener());
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static DatabaseConnection Open(string root)
        {
            return new DatabaseConnection("localhost:" + FreePort(), PostmasterImpl.newInstance(null), root, (java.io.Reader)null);
        }

        internal static DataAttribute Value(int tag, object value)
        {
            DataAttribute attribute = ContextBroker.infospace().createDataAttribute(tag);
            attribute.add(value);
            return attribute;
        }

        internal static int Store(DatabaseConnection connection, string table, params DataAttribute[] values)
        {
            StoreCommand command = new StoreCommand(connection.schema.table(table));
            foreach (DataAttribute value in values)
                command.set(value);
            StoreCommand.Result result = command.store(null);
            connection.wait(result, 20000, false);
            Assert.True(result.isCompleted());
            return result.uid().get(0);
        }

        private static SelectCommand.Result Select(DatabaseConnection connection, string table, string query)
        {
            SelectCommand.Result result = new SelectCommand(connection.schema.table(table)).select(query);
            connection.wait(result, 20000, false);
            Assert.True(result.isCompleted());
            return result;
        }

        /// <summary>The levels of one image, each keyed to the one above as the DbS writer stores them.</summary>
        private static void StoreImage(DatabaseConnection connection, string patient, string study, string series, string sop)
        {
            int p = Store(connection, "Patient", Value(PatientId, patient), Value(PatientName, "Doe^Jane"));
            int s = Store(connection, "Study", Value(StudyUid, study), Value(StudyPatient, p), Value(PatientId, patient), Value(StudyDescription, "Head"));
            int r = Store(connection, "Series", Value(SeriesUid, series), Value(SeriesStudy, s), Value(StudyUid, study), Value(Modality, "OT"));
            Store(connection, "Image", Value(SopUid, sop), Value(SeriesUid, series), Value(ImageSeries, r));
        }

        [Fact]
        public void StoredStudiesAreListedAndRetrievedBack()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dbs-" + System.Guid.NewGuid())).FullName;
            DatabaseConnection connection = Open(root);
            StoreImage(connection, "PAT001", "1.2.3", "1.2.3.4", "1.2.3.4.5");

            // The study list's source: every image of the store, then its series and the series' study.
            SelectCommand.Result images = Select(connection, "Image", "");
            Assert.Equal(1, images.size());
            RetrieveCommand.Result image = new RetrieveCommand(images.get(0).table()).add(SeriesUid).add(SopUid).retrieve(images.get(0));
            connection.wait(image, 20000, false);
            Assert.Equal("1.2.3.4.5", image.get(ContextBroker.infospace().getAttributeDefinition(SopUid)).toDcmString());
            string seriesUid = image.get(ContextBroker.infospace().getAttributeDefinition(SeriesUid)).toDcmString();

            SelectCommand.Result studies = Select(connection, "Study", "dicom:studyInstanceUid='1.2.3'");
            Assert.Equal(1, studies.size());
            RetrieveCommand.Result study = new RetrieveCommand(studies.get(0).table()).add(StudyDescription).add(StudyPatient).retrieve(studies.get(0));
            connection.wait(study, 20000, false);
            Assert.Equal("Head", study.get(ContextBroker.infospace().getAttributeDefinition(StudyDescription)).toDcmString());
            Assert.Equal(1, Select(connection, "Series", "dicom:seriesInstanceUid='" + seriesUid + "'").size());
            connection.dispose();
        }

        [Fact]
        public void StoringTheSameKeysAgainFindsTheStoredRecord()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dbs-" + System.Guid.NewGuid())).FullName;
            DatabaseConnection connection = Open(root);
            int first = Store(connection, "Patient", Value(PatientId, "PAT002"));
            int again = Store(connection, "Patient", Value(PatientId, "PAT002"));
            int other = Store(connection, "Patient", Value(PatientId, "PAT003"));
            Assert.Equal(first, again);
            Assert.NotEqual(first, other);
            Assert.Equal(2, Select(connection, "Patient", "").size());
            connection.dispose();
        }

        [Fact]
        public void AnotherServerOnTheSameRootServesTheStoredRecords()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dbs-" + System.Guid.NewGuid())).FullName;
            DatabaseConnection first = Open(root);
            StoreImage(first, "PAT004", "2.1", "2.1.1", "2.1.1.1");
            Transaction flush = first.beginTransaction(Transaction.Type.UPDATE);
            flush.commit();
            first.wait(flush, 20000, false);
            first.dispose();

            // A connection on another port starts a second server, which reads the root folder.
            DatabaseConnection second = Open(root);
            SelectCommand.Result patients = Select(second, "Patient", "dicom:patientId='PAT004'");
            Assert.Equal(1, patients.size());
            RetrieveCommand.Result patient = new RetrieveCommand(patients.get(0).table()).add(PatientName).add(PatientKey).retrieve(patients.get(0));
            second.wait(patient, 20000, false);
            Assert.Equal("Doe^Jane", patient.get(ContextBroker.infospace().getAttributeDefinition(PatientName)).toDcmString());
            second.dispose();
        }

        /// <summary>A volume whose folder is gone (unmounted, removed) holds no bytes, as the DbS monitor sums its volumes.</summary>
        [Fact]
        public void AVolumeWhoseFolderIsGoneHoldsNoBytes()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dbs-" + System.Guid.NewGuid())).FullName;
            lornevia.data.dbs.DataSizeCalculator calculator = new lornevia.data.dbs.DataSizeCalculator(PostmasterImpl.newInstance(null), root);
            Directory.Delete(root);
            Assert.Equal(0L, calculator.calcSize());
        }

        /// <summary>Files written into a volume while its size is summed are counted once, then exactly.</summary>
        [Fact]
        public void FilesWrittenWhileAVolumeIsSummedAreNotCountedTwice()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dbs-" + System.Guid.NewGuid())).FullName;
            foreach (string series in new[] { "b", "c" })
                File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(root, series)).FullName, "1.dcm"), new byte[100]);
            lornevia.data.dbs.DataSizeCalculator calculator = new lornevia.data.dbs.DataSizeCalculator(new StoringPostmaster(root), root);
            // The first series' file is summed, then one file comes into each series: 500 bytes in all.
            Assert.InRange(calculator.calcSize(), 0L, 500L);
            Assert.Equal(500L, calculator.calcSize());
        }

        /// <summary>Writes a file into each series folder during the first pause of a traversal.</summary>
        private class StoringPostmaster : Postmaster
        {
            private readonly string root;
            private bool stored;

            public StoringPostmaster(string root) { this.root = root; }
            public override void doEvents() { }
            public override void peerNotify() { }
            public override void wait(int msec, bool blockUI)
            {
                if (stored)
                    return;
                stored = true;
                foreach (string series in new[] { "b", "c" })
                    File.WriteAllBytes(Path.Combine(root, series, "2.dcm"), new byte[150]);
                System.Threading.Thread.Sleep(1500);
            }
        }

        [Fact]
        public void ACommentLongerThanOneMessageIsStoredAndReadBack()
        {
            // PatientComments (0010,4000) is text without a length limit; 70000 characters go out in two messages
            // of the server's 64 KB, the second from where the first ended
            const int PatientComments = 0x00104000;
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dbs-" + System.Guid.NewGuid())).FullName;
            DatabaseConnection connection = Open(root);
            string comment = new string('a', 40000) + new string('b', 30000);
            Store(connection, "Patient", Value(PatientId, "PAT005"), Value(PatientComments, comment));
            SelectCommand.Result patients = Select(connection, "Patient", "dicom:patientId='PAT005'");
            Assert.Equal(1, patients.size());
            RetrieveCommand.Result patient = new RetrieveCommand(patients.get(0).table()).add(PatientComments).retrieve(patients.get(0));
            connection.wait(patient, 20000, false);
            Assert.Equal(comment, patient.get(ContextBroker.infospace().getAttributeDefinition(PatientComments)).toDcmString());
            connection.dispose();
        }

        /// <summary>
        /// A record's update takes an array longer than its message's room, whether that room is a multiple of the
        /// element size or not (a byte value before the array): the elements that fit go out, the rest in further
        /// messages, and the server goes on answering.
        /// </summary>
        [Fact]
        public void AnArrayLongerThanTheRoomOfAnUpdateGoesOutInSeveralMessages()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dbs-" + System.Guid.NewGuid())).FullName;
            DatabaseConnection connection = Open(root);
            for (int bytes = 0; bytes < 2; bytes++)
            {
                lornevia.toolkit.database.Record.Update update = new lornevia.toolkit.database.Record.Update(lornevia.toolkit.database.Record.newInstance(connection));
                if (bytes > 0)
                    update.append(PatientKey, (short)1, new sbyte[] { 1 });
                update.append(PatientKey, (short)3, new int[20000]);
                update.send();
            }
            Store(connection, "Patient", Value(PatientId, "PAT006"));
            Assert.Equal(1, Select(connection, "Patient", "").size());
            connection.dispose();
        }
    }
}
