using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using lornevia.application.ui.dicomnodeeditor;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.dicom.codec;
using lornevia.data.model;
using lornevia.util;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The DICOM network of part 035 over 030's upper layer, against dcmtk peers on 127.0.0.1:
    /// the node editor's echo, a store as 017's StoreSCU worker sends it, the study list's DICOM source
    /// (DcmMsgNavigator: C-FIND, then C-MOVE into its own store SCP) and the file storage node's store SCP. The
    /// program loads its default context from the services file that DcmServicesFile names: here a copy of the one it
    /// ships, holding this AE's port and the peers (PEER, QRSCP, at one port) as the node editor writes them. DICOM
    /// starts just behind DicomContext's licence check ("oe.dicom.base" 1.0, refused by the licence stand-in), primed
    /// as getContext leaves it once the licence is granted.
    /// </summary>
    public class DicomNetworkTests
    {
        private static readonly int LocalPort = Dcmtk.FreePort(), PeerPort = Dcmtk.FreePort();

        static DicomNetworkTests()
        {
            Dcmtk.Prime();
            string file = Path.Combine(Dcmtk.TempDir(), "dcmservices.xml");
            using (Stream shipped = typeof(DicomNodeEditorCore).Assembly.GetManifestResourceStream("lornevia.application.ui.dicomnodeeditor.resources.lornevia.application.dcmservices.xml"))
            using (Stream copy = File.Create(file))
                shipped.CopyTo(copy);
            DcmServicesXML services = new DcmServicesXML(file);
            services.updateTitle("LORNEVIA", "localhost", "" + LocalPort);
            services.updateTitle("PEER", "127.0.0.1", "" + PeerPort);
            services.updateTitle("QRSCP", "127.0.0.1", "" + PeerPort);
            services.save();
            Platform.setSystemProperty("lornevia/application/ui/dicomnodeeditor/DcmServicesFile", file);
        }

        private static DicomContext Context()
        {
            return DicomContext.getContext(DicomContext.DEFAULT);
        }

        private static DataSet Read(string file)
        {
            DataCluster cluster = new DataCluster(ContextBroker.infospace());
            Assert.Null(new DcmReader().read(cluster, file).state());
            java.util.Iterator it = cluster.content().iterator();
            return (DataSet)it.next();
        }

        /// <summary>The instance stored as 017's StoreSCU worker stores it; the result once it has ended.</summary>
        private static DcmOperationResult Store(DicomContext ctx, string file)
        {
            DcmStoreSCU scu = new DcmStoreSCU(ctx);
            scu.setRemoteAE("PEER");
            scu.setAutoNegotiation(true);
            scu.addImage((DataNode)Read(file));
            DcmOperationResult operation = scu.store(null, true);
            ctx.getPostmaster().wait(operation, 20000, false);
            Assert.True(operation.isCompleted());
            return operation;
        }

        /// <summary>The first child node of the given name, as the study list walks the tree (the query runs on the way).</summary>
        private static DataNavigator Child(DataNavigator parent, string name)
        {
            DataNavigator child = (DataNavigator)parent.MemberwiseClone();
            Assert.True(child.moveToFirstChild());
            while (child.name() != name)
                Assert.True(child.moveToNext());
            return child;
        }

        /// <summary>A dcmtk Q/R node (AE QRSCP) holding the given files, which moves to this AE (in one process, so that
        /// no forked child outlives it).</summary>
        private static Peer QueryRetrieveNode(int port, params string[] files)
        {
            string dir = Dcmtk.TempDir();
            Directory.CreateDirectory(Path.Combine(dir, "db"));
            File.WriteAllText(Path.Combine(dir, "dcmqrscp.cfg"), "NetworkTCPPort = " + port + "\nMaxPDUSize = 16384\nMaxAssociations = 16\n"
                + "HostTable BEGIN\nlornevia = (LORNEVIA, 127.0.0.1, " + LocalPort + ")\nHostTable END\nVendorTable BEGIN\nVendorTable END\n"
                + "AETable BEGIN\nQRSCP " + Path.Combine(dir, "db") + " RW (200, 1024mb) ANY\nAETable END\n");
            foreach (string file in files)
            {
                string copy = Path.Combine(dir, "db", Path.GetFileName(file));
                File.Copy(file, copy);
                Assert.Equal(0, Dcmtk.Run("dcmqridx", Path.Combine(dir, "db") + " " + copy));
            }
            return Dcmtk.Start("dcmqrscp", "--single-process -c " + Path.Combine(dir, "dcmqrscp.cfg"), port);
        }

        [Fact]
        public void NodeEditorEchoReachesTheNode()
        {
            int port = PeerPort;
            using (Peer peer = Dcmtk.Start("storescp", "--aetitle PEER " + port, port))
            {
                Assert.Null(DicomNodeEditorCore.doEcho("LORNEVIA", "PEER", "127.0.0.1:" + port));
            }
        }

        /// <summary>
        /// A services file that can't be read fails each use of the default context (the node editor's Verify too),
        /// naming the file, until it can be read. The context is taken out first, as a new process finds it.
        /// </summary>
        [Fact]
        public void AMissingServicesFileFailsEachUseUntilItCanBeRead()
        {
            string file = Platform.getSystemProperty("lornevia/application/ui/dicomnodeeditor/DcmServicesFile");
            string missing = Path.Combine(Dcmtk.TempDir(), "missing.xml");
            ((java.util.Hashtable)typeof(DicomContext).GetField("contexts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .GetValue(null)).remove(DicomContext.DEFAULT);
            Platform.setSystemProperty("lornevia/application/ui/dicomnodeeditor/DcmServicesFile", missing);
            try
            {
                Assert.Contains(missing, Assert.ThrowsAny<System.Exception>(() => Context()).Message);
                Assert.Contains(missing, Assert.ThrowsAny<System.Exception>(() => DicomNodeEditorCore.doEcho("LORNEVIA", "PEER", "127.0.0.1:" + PeerPort)).Message);
            }
            finally
            {
                Platform.setSystemProperty("lornevia/application/ui/dicomnodeeditor/DcmServicesFile", file);
            }
            Assert.NotNull(Context().getAE("PEER"));
        }

        [Fact]
        public void ImageIsStoredOnTheNode()
        {
            int port = PeerPort;
            string dir = Dcmtk.TempDir();
            byte[] pixels = Dcmtk.Pattern(16, 8);
            string file = Dcmtk.Image(dir, "1.2.3.4.5.1", 16, 8, pixels);
            Directory.CreateDirectory(dir + "/in");
            using (Peer peer = Dcmtk.Start("storescp", "--aetitle PEER -od " + dir + "/in " + port, port))
            {
                DcmOperationResult operation = Store(Context(), file);
                Assert.True(operation.succeeded());
            }
            DataSet stored = Read(Path.Combine(dir, "in", "SC.1.2.3.4.5.1"));
            Assert.Equal("Doe^Jane", ((DataNode)stored).getParent().getParent().getParent().getStringAt(0x00100010, 0));
            Assert.Equal(pixels, Dcmtk.Pixels(stored.getBulkAt(0x7FE00010, 0, null)));
        }

        /// <summary>The static store helper with auto-negotiation releases its association: storescp, serving one at a
        /// time, then answers an echo.</summary>
        [Fact]
        public void StoreHelperWithAutoNegotiationReleasesItsAssociation()
        {
            string file = Dcmtk.Image(Dcmtk.TempDir(), "1.2.3.4.5.6", 4, 4, Dcmtk.Pattern(4, 4));
            using (Peer peer = Dcmtk.Start("storescp", "--aetitle PEER -od " + Dcmtk.TempDir() + " " + PeerPort, PeerPort))
            {
                DcmOperationResult operation = DcmStoreSCU.storeObjects(new[] { (DataNode)Read(file) }, "PEER", null, true);
                Context().getPostmaster().wait(operation, 20000, false);
                Assert.True(operation.succeeded());
                Assert.Equal(0, Dcmtk.Run("echoscu", "-ta 10 -aec PEER 127.0.0.1 " + PeerPort));
            }
        }

        /// <summary>The study list's source for a remote archive: patients and studies found, the images moved in.</summary>
        [Fact]
        public void StudyListOfARemoteNodeFindsAndMovesItsImages()
        {
            int port = PeerPort;
            byte[] pixels = Dcmtk.Pattern(8, 8);
            string file = Dcmtk.Image(Dcmtk.TempDir(), "1.2.3.4.5.2", 8, 8, pixels);
            using (Peer node = QueryRetrieveNode(port, file))
            {
                DcmMsgNavigator navigator = new DcmMsgNavigator(new DataCluster(ContextBroker.infospace()), null, "QRSCP");
                try
                {
                    Assert.True(navigator.moveToFirstChild());
                    DataNavigator patient = Child(navigator, "dicom:Patient");
                    Assert.Equal("PID9", ((DataSet)patient.dataEntity()).getStringAt(0x00100020, 0));
                    DataSourceNavigator study = (DataSourceNavigator)Child(patient, "dicom:Study");
                    Assert.Equal("1.2.3", ((DataSet)study.dataEntity()).getStringAt(0x0020000D, 0));

                    DataCluster images = new DataCluster(ContextBroker.infospace());
                    study.readTo(images);
                    java.util.Iterator it = images.content().iterator();
                    DataSet image = (DataSet)it.next();
                    Assert.Equal("1.2.3.4.5.2", image.getStringAt(0x00080018, 0));
                    Assert.Equal(pixels, Dcmtk.Pixels(image.getBulkAt(0x7FE00010, 0, null)));
                }
                finally
                {
                    navigator.releaseSource();
                }
            }
        }

        [Fact]
        public void FileStorageNodeReceivesAStoreIntoItsDicomdir()
        {
            string dir = Dcmtk.TempDir();
            byte[] pixels = Dcmtk.Pattern(8, 4);
            string file = Dcmtk.Image(Dcmtk.TempDir(), "1.2.3.4.5.3", 8, 4, pixels);
            DcmFileStorage storage = new DcmFileStorage(Path.Combine(dir, "DICOMDIR"), Context());
            storage.open();
            try
            {
                Assert.Equal(0, Dcmtk.Run("storescu", "-aec LORNEVIA 127.0.0.1 " + LocalPort + " " + file));
            }
            finally
            {
                storage.close();
            }

            DcmDirReader dicomdir = new DcmDirReader(Path.Combine(dir, "DICOMDIR"));
            DataSet record = null;
            for (object[] children = dicomdir.childRecords(); children.Length > 0; children = dicomdir.childRecords())
            {
                dicomdir.moveToChild(children[0]);
                record = dicomdir.readRecord(null);
            }
            string stored = Path.Combine(dir, (string)dicomdir.getAttribute(0x00041500));
            dicomdir.close();
            Assert.Equal("1.2.3.4.5.3", record.getStringAt(0x00080018, 0));
            Assert.Equal(pixels, Dcmtk.Pixels(Read(stored).getBulkAt(0x7FE00010, 0, null)));
        }

        /// <summary>Refusals end the operation with the peer's reason, and a query without match finds nothing.</summary>
        [Fact]
        public void RefusedAssociationsFailWithTheirReasonAndAQueryWithoutMatchFindsNothing()
        {
            string file = Dcmtk.Image(Dcmtk.TempDir(), "1.2.3.4.5.4", 4, 4, Dcmtk.Pattern(4, 4));
            int port = PeerPort;
            DicomContext ctx = Context();
            Assert.Contains("Connection refused", Store(ctx, file).getFailedResult().getErrorComment());
            using (Peer peer = Dcmtk.Start("storescp", "--refuse " + port, port))
            {
                Assert.Equal("Reject: source Service User, reason No reason given, result Permanent", Store(ctx, file).getFailedResult().getErrorComment());
            }
            // dcmqrscp knows its own AE title only: PEER is rejected, QRSCP's archive holds no such patient.
            using (Peer node = QueryRetrieveNode(port))
            {
                Assert.Contains("Called AE title not recognized", Store(ctx, file).getFailedResult().getErrorComment());
                DcmMsgNavigator navigator = new DcmMsgNavigator(new DataCluster(ContextBroker.infospace()), null, "QRSCP");
                try
                {
                    navigator.setFilter("0x00100020=NONE");
                    Assert.False(navigator.moveToFirstChild() && navigator.moveToFirstChild());
                }
                finally
                {
                    navigator.releaseSource();
                }
            }
        }

        /// <summary>A study root find by a patient's and a study's keys asks at the study's level: the node answers the study.</summary>
        [Fact]
        public void AFindByPatientAndStudyKeysAsksAtTheStudyLevel()
        {
            string file = Dcmtk.Image(Dcmtk.TempDir(), "1.2.3.4.5.5", 4, 4, Dcmtk.Pattern(4, 4));
            using (Peer node = QueryRetrieveNode(PeerPort, file))
            {
                DcmQueryRetrieveSCU scu = new DcmQueryRetrieveSCU(Context());
                scu.setRemoteAE("QRSCP");
                scu.setKey(0x00100020, "PID9");
                scu.setKey(0x0020000D, "");
                DcmOperationResult operation = scu.find(true, null);
                Context().getPostmaster().wait(operation, 20000, false);
                DcmAsyncResult found = Assert.Single(operation.getResults(15));
                Assert.Equal("STUDY", ((DataSet)found.state()).getStringAt(0x00080052, 0));
                Assert.Equal("1.2.3", ((DataSet)found.state()).getStringAt(0x0020000D, 0));
            }
        }
    }

    /// <summary>A dcmtk peer process, ended when disposed (also when a test fails).</summary>
    internal sealed class Peer : System.IDisposable
    {
        private readonly Process process;

        public Peer(Process process)
        {
            this.process = process;
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
            process.Dispose();
        }
    }

    /// <summary>dcmtk's tools as peers and image makers, and the pixels of the program's bulks.</summary>
    internal static class Dcmtk
    {
        private static bool primed;

        /// <summary>The program's infospace setting, and DicomContext as it is once its licence is granted.</summary>
        public static void Prime()
        {
            lock (typeof(Dcmtk))
            {
                if (primed)
                    return;
                primed = true;
                ContextBroker.supersede(ContextBroker.DEFAULT_INFOSPACE, java.lang.Class.FromType(typeof(DataSpace)));
                typeof(DicomContext).GetField("dicomLic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
            }
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string TempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dcm-" + System.Guid.NewGuid())).FullName;
        }

        /// <summary>Starts a peer and waits until it listens on the port.</summary>
        public static Peer Start(string tool, string arguments, int port)
        {
            Peer peer = new Peer(Process.Start(new ProcessStartInfo(tool, arguments) { UseShellExecute = false }));
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (TcpClient probe = new TcpClient("127.0.0.1", port))
                        return peer;
                }
                catch (SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            return peer;
        }

        public static int Run(string tool, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(tool, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEndAsync();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public static byte[] Pattern(int columns, int rows, int bits = 8)
        {
            byte[] pixels = new byte[columns * rows * (bits > 8 ? 2 : 1)];
            for (int y = 0, i = 0; y < rows; y++)
                for (int x = 0; x < columns; x++, i++)
                {
                    int v = ((x * 7 + y * 11) ^ (x * y)) & ((1 << bits) - 1);
                    if (bits > 8)
                    {
                        pixels[2 * i] = (byte)v;
                        pixels[2 * i + 1] = (byte)(v >> 8);
                    }
                    else
                        pixels[i] = (byte)v;
                }
            return pixels;
        }

        /// <summary>A secondary capture image (multi-frame with several frames) of patient PID9, study 1.2.3, series 1.2.3.4, written by dump2dcm.</summary>
        public static string Image(string dir, string sopInstance, int columns, int rows, byte[] pixels, int bits = 8, int frames = 1)
        {
            File.WriteAllBytes(Path.Combine(dir, "pixels.raw"), pixels);
            int allocated = bits > 8 ? 16 : 8;
            string sopClass = frames > 1 ? "=MultiframeGrayscaleByteSecondaryCaptureImageStorage" : "=SecondaryCaptureImageStorage";
            File.WriteAllText(Path.Combine(dir, "image.dump"),
                "(0002,0001) OB 00\\01\n(0002,0002) UI " + sopClass + "\n(0002,0003) UI [" + sopInstance + "]\n"
                + "(0002,0010) UI =LittleEndianExplicit\n(0008,0016) UI " + sopClass + "\n(0008,0018) UI [" + sopInstance + "]\n"
                + "(0008,0020) DA [20240102]\n(0008,0060) CS [OT]\n(0010,0010) PN [Doe^Jane]\n(0010,0020) LO [PID9]\n"
                + "(0020,000d) UI [1.2.3]\n(0020,000e) UI [1.2.3.4]\n(0020,0013) IS [1]\n(0028,0002) US 1\n(0028,0004) CS [MONOCHROME2]\n"
                + (frames > 1 ? "(0028,0008) IS [" + frames + "]\n" : "")
                + "(0028,0010) US " + rows + "\n(0028,0011) US " + columns + "\n(0028,0100) US " + allocated + "\n(0028,0101) US " + bits + "\n"
                + "(0028,0102) US " + (bits - 1) + "\n(0028,0103) US 0\n(7fe0,0010) " + (bits > 8 ? "OW" : "OB") + " =" + Path.Combine(dir, "pixels.raw") + "\n");
            string file = Path.Combine(dir, sopInstance + ".dcm");
            Assert.Equal(0, Run("dump2dcm", Path.Combine(dir, "image.dump") + " " + file));
            return file;
        }

        /// <summary>The bytes of a bulk as the program hands them on (mapped, streamed or in a buffer).</summary>
        public static byte[] Pixels(Bulk bulk)
        {
            if (bulk is DcmByteBufferBulk)
            {
                java.nio.ByteBuffer buffer = ((DcmByteBufferBulk)bulk).getByteBuffer();
                byte[] bytes = new byte[buffer.remaining()];
                for (int i = 0; i < bytes.Length; i++)
                    bytes[i] = (byte)buffer.get(buffer.position() + i);
                return bytes;
            }
            if (bulk is BulkStreaming)
            {
                BulkStream stream = ((BulkStreaming)bulk).getStream();
                byte[] bytes = new byte[stream.getLength()];
                GCHandle pin = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                try
                {
                    Assert.Equal(bytes.Length, stream.read(pin.AddrOfPinnedObject().ToInt64(), bytes.Length));
                }
                finally
                {
                    pin.Free();
                }
                return bytes;
            }
            BulkMapping mapping = (BulkMapping)bulk;
            byte[] mapped = new byte[mapping.getLength()];
            Marshal.Copy(new System.IntPtr(mapping.obtainAddress()), mapped, 0, mapped.Length);
            mapping.releaseAddress();
            return mapped;
        }
    }
}
