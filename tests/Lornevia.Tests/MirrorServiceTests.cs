using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using lornevia.application.c4.services.dicom;
using lornevia.application.mirror.data.utilities;
using lornevia.application.mirror.services.authentication;
using lornevia.application.mirror.services.dicom;
using lornevia.c4.services;
using CompletedResult = lornevia.c4.utilities.CompletedResult;
using Result = lornevia.c4.utilities.Result;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// Part 002, the mirror services: the product's DICOM output services take the C4 XML of a study
    /// as 017's MainWorkflow writes it and queue it; the P10 exporter writes it as Part-10 files into a folder, the
    /// store SCU sends it to a DICOM node (dcmtk's storescp on 127.0.0.1). DICOM starts just behind DicomContext's
    /// licence check ("oe.dicom.base" 1.0), which the licence stand-in refuses: the context is primed as getContext
    /// leaves it once the licence is granted. The authentication service checks users against the product's roles.
    /// </summary>
    public class MirrorServiceTests
    {
        private const string SC = "1.2.840.10008.5.1.4.1.1.7";

        static MirrorServiceTests()
        {
            ContextBroker.supersede(ContextBroker.DEFAULT_INFOSPACE, java.lang.Class.FromType(typeof(DataSpace)));
            typeof(DicomContext).GetField("dicomLic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
            // The store SCU tells its progress on the application's postmaster, which runs its jobs on the message
            // loop of the thread that makes it, as on the program's main thread. So does the c4 toolkit, which c4's
            // Result (the services' results) makes on first use: made on a test thread, whose loop never runs, it
            // would hold every job posted to it (the hub's events in C4Tests among them).
            ManualResetEvent bound = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                ContextBroker.bindToObject(ContextBroker.POSTMASTER);
                lornevia.c4.utilities.Toolkit.getInstance();
                bound.Set();
                System.Windows.Forms.Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            bound.WaitOne();
        }

        [Fact]
        public void StudyIsQueuedAndWrittenAsPart10FilesToAFolder()
        {
            DataNode series = Series("1.2.826.0.1.7", "1.2.826.0.1.7.1", 2);
            string dir = TempDir();
            P10Exporter exporter = new P10Exporter();
            // As MainWorkflow.setDestination sets the service up.
            exporter.getModel().setAt(DicomService.Model.progressInterval, 0, 1);
            exporter.getModel().setAt(DicomService.Model.p10ExportDestination, 0, dir);
            Progress progress = new Progress();

            Assert.True(Outcome(exporter.output(Xml(series), progress)));

            Assert.Equal(new[] { "inprocess", "succeeded" }, progress.statuses);
            Assert.Equal(new[] { "1/2", "2/2" }, progress.steps);
            for (int i = 1; i <= 2; i++)
            {
                string file = Path.Combine(dir, "1.2.826.0.1.7.1." + i + ".dcm");
                Assert.Equal(0, Run("dcmftest", file));
                DataSet image = Read(file);
                Assert.Equal(SC, image.getStringAt(Dicom.sopClassUid, 0));
                Assert.Equal("1.2.826.0.1.7", ((DataNode)image).getParent().getParent().getStringAt(Dicom.studyInstanceUid, 0));
            }
            Assert.Equal(2, Directory.GetFiles(dir).Length);
        }

        [Fact]
        public void StudyIsSentToADicomNode()
        {
            int port = FreePort(), local = FreePort();
            string dir = TempDir();
            using (Process node = Start("storescp", "--aetitle NODE -od " + dir + " " + port, port))
            {
                // As MainWorkflow.exportDataToDicomServer sets the service up from fromP10ToDicomServer.
                StoreSCU service = new StoreSCU();
                service.getModel().setAt(DicomService.Model.destinationAE, 0, "NODE");
                service.getModel().setAt(DicomService.Model.destinationAddress, 0, "127.0.0.1:" + port);
                service.getModel().setAt(DicomService.Model.sourceAE, 0, "MIRROR");
                service.getModel().setAt(DicomService.Model.sourceAddress, 0, "localhost:" + local);
                Progress progress = new Progress();

                Assert.True(Outcome(service.output(Xml(Series("1.2.826.0.1.8", "1.2.826.0.1.8.1", 2)), progress)));
                Assert.Equal("succeeded", progress.statuses[progress.statuses.Count - 1]);
                node.Kill();
            }
            for (int i = 1; i <= 2; i++)
                Assert.Equal("1.2.826.0.1.8.1." + i, Read(Path.Combine(dir, "SC.1.2.826.0.1.8.1." + i)).getStringAt(Dicom.sopInstanceUid, 0));
        }

        /// <summary>
        /// An instance written to a file (its referenced file path set, as MainWorkflow sets it on a presentation state
        /// it saves) is copied from that file as it is; a file already in the export folder is not written again.
        /// </summary>
        [Fact]
        public void InstanceOfAFileIsCopiedAndAFileInTheFolderIsNotWrittenAgain()
        {
            string source = TempDir(), dir = TempDir();
            DataNode series = Series("1.2.826.0.1.9", "1.2.826.0.1.9.1", 2);
            DataSet first = (DataSet)series.children().get(0);
            new DcmWriter(Path.Combine(source, "IMG1")).encodeObject((DataNode)first, null);
            first.setAt(0x65092002, 0, Path.Combine(source, "IMG1"));
            first.setAt(Dicom.instanceNumber, 0, 9);
            File.WriteAllText(Path.Combine(dir, "1.2.826.0.1.9.1.2.dcm"), "kept");
            P10Exporter exporter = new P10Exporter();
            exporter.getModel().setAt(DicomService.Model.p10ExportDestination, 0, dir);

            Assert.True(Outcome(exporter.output(Xml(series))));

            Assert.Equal(File.ReadAllBytes(Path.Combine(source, "IMG1")), File.ReadAllBytes(Path.Combine(dir, "1.2.826.0.1.9.1.1.dcm")));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(dir, "1.2.826.0.1.9.1.2.dcm")));
        }

        /// <summary>A request that fails ends failed, and the request queued behind it still runs.</summary>
        [Fact]
        public void FailedExportEndsFailedAndTheNextRequestStillRuns()
        {
            string dir = TempDir();
            P10Exporter exporter = new P10Exporter();
            exporter.getModel().setAt(DicomService.Model.p10ExportDestination, 0, Path.Combine(dir, "missing"));
            Progress progress = new Progress();
            lornevia.c4.AsyncResult first = exporter.output(Xml(Series("1.2.826.0.1.10", "1.2.826.0.1.10.1", 1)), progress);
            Assert.False(Outcome(first));
            Assert.Equal("failed", progress.statuses[progress.statuses.Count - 1]);

            exporter.getModel().setAt(DicomService.Model.p10ExportDestination, 0, dir);
            Assert.True(Outcome(exporter.output(Xml(Series("1.2.826.0.1.11", "1.2.826.0.1.11.1", 1)))));
            Assert.True(File.Exists(Path.Combine(dir, "1.2.826.0.1.11.1.1.dcm")));
        }

        /// <summary>
        /// The authentication service, as the login page asks it: a user and password that the product's roles list
        /// get the user's id as token; any other gets none.
        /// </summary>
        [Fact]
        public void UserIsAuthenticatedAgainstTheProductsRoles()
        {
            UserRoleManager manager = new UserRoleManager();
            DataSet model = UserRoleManager.Model.template();
            DataSet role = ContextBroker.infospace().createDataSet(UserRoleManager.Infoset.instance.getDataSetDefinition("Role"));
            role.setAt(Config.name, 0, "Reader");
            role.set(UserRoleManager.Model.RoleData.user, new string[] { "alice", "bob" });
            role.set(UserRoleManager.Model.RoleData.password, new string[] { "secret", "other" });
            model.set(UserRoleManager.Model.role, new DataSet[] { role });
            manager.setModel(model);
            ContextBroker.supersede("#UserRoleManager", manager);
            AuthenticationService service = new IRAuthenticateService();

            Assert.Equal("alice", Result.resolveAsString(service.authenticate("alice", "secret")));
            Assert.Null(Result.resolveAsString(service.authenticate("alice", "other")));
            Assert.Null(Result.resolveAsString(service.authenticate("carol", "secret")));
        }

        /// <summary>Tells the statuses and progress of a request as they come.</summary>
        private sealed class Progress : OutputService.OutputStatus.Listener
        {
            public readonly List<string> statuses = new List<string>(), steps = new List<string>();

            public lornevia.c4.AsyncResult progress(OutputService.OutputStatus outputStatus, int[] progress)
            {
                lock (this.steps)
                    this.steps.Add(progress[0] + "/" + progress[1]);
                return new CompletedResult(this, null);
            }

            public lornevia.c4.AsyncResult status(OutputService.OutputStatus outputStatus, string status)
            {
                lock (this.statuses)
                    this.statuses.Add(status);
                return new CompletedResult(this, null);
            }
        }

        private sealed class Done : lornevia.c4.AsyncResult.Listener
        {
            public readonly ManualResetEvent done = new ManualResetEvent(false);

            public void complete(lornevia.c4.AsyncResult result)
            {
                this.done.Set();
            }
        }

        /// <summary>Whether the request succeeded, once it has ended.</summary>
        private static bool Outcome(lornevia.c4.AsyncResult result)
        {
            Done done = new Done();
            result.notify(done);
            Assert.True(done.done.WaitOne(60000), "the request didn't end");
            return Result.resolveAsBoolean(result);
        }

        /// <summary>A series of secondary capture images below its study and patient.</summary>
        private static DataNode Series(string study, string series, int images)
        {
            Infospace space = ContextBroker.infospace();
            DataNode patient = (DataNode)space.createDataSet(Dicom.Patient);
            patient.setAt(Dicom.patientId, 0, "PID2");
            patient.setAt(Dicom.patientName, 0, "Doe^Jane");
            DataNode studyNode = (DataNode)space.createDataSet(Dicom.Study);
            studyNode.setAt(Dicom.studyInstanceUid, 0, study);
            studyNode.setParent(patient);
            DataNode seriesNode = (DataNode)space.createDataSet(Dicom.Series);
            seriesNode.setAt(Dicom.seriesInstanceUid, 0, series);
            seriesNode.setAt(Dicom.modality, 0, "OT");
            seriesNode.setParent(studyNode);
            for (int i = 1; i <= images; i++)
            {
                DataSet image = space.createDataSet(Dicom.Image);
                image.setAt(Dicom.sopClassUid, 0, SC);
                image.setAt(Dicom.sopInstanceUid, 0, series + "." + i);
                image.setAt(Dicom.instanceNumber, 0, i);
                ((DataNode)image).setParent(seriesNode);
            }
            return seriesNode;
        }

        /// <summary>The C4 XML of a node, as MainWorkflow.getXmlString writes it.</summary>
        private static string Xml(DataNode node)
        {
            java.io.StringWriter text = new java.io.StringWriter();
            C4XmlWriter writer = new C4XmlWriter();
            writer.setLossless(true);
            writer.write(text, node);
            return text.ToString();
        }

        private static DataSet Read(string file)
        {
            DataCluster cluster = new DataCluster(ContextBroker.infospace());
            Assert.Null(new DcmReader().read(cluster, file).state());
            java.util.Iterator it = cluster.content().iterator();
            return (DataSet)it.next();
        }

        private static string TempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static int Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>A dcmtk peer, once it listens on its port.</summary>
        private static Process Start(string program, string arguments, int port)
        {
            Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false });
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return process;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            process.Kill();
            throw new InvalidOperationException(program + " didn't start");
        }
    }
}
