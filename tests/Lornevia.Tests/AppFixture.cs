using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using lornevia.application.data;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// What the application parts (013, 014, 015, 025) find set up when a product runs: the program's infospace
    /// (DataSpace, as its setting binds it), DICOM reading just behind DicomContext's licence check ("oe.dicom.base"
    /// 1.0, which the licence stand-in refuses; the context is primed as getContext leaves it once the licence is
    /// granted), the postmaster on a message loop of its own (as on the program's main thread) and the product's data
    /// context bound as "@Application.DataBackbone", as ApplicationBackbone binds it. DICOM files are made by dcmtk's
    /// dump2dcm from dumps.
    /// </summary>
    internal static class AppFixture
    {
        static AppFixture()
        {
            ContextBroker.supersede(ContextBroker.DEFAULT_INFOSPACE, java.lang.Class.FromType(typeof(DataSpace)));
            typeof(lornevia.data.dicom.DicomContext).GetField("dicomLic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
            ManualResetEvent bound = new ManualResetEvent(false);
            DataContext context = null;
            Thread ui = new Thread(() =>
            {
                ContextBroker.bindToObject(ContextBroker.POSTMASTER);
                context = new DataContext();
                ContextBroker.supersede("@Application.DataBackbone", context);
                bound.Set();
                System.Windows.Forms.Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            bound.WaitOne();
            Context = context;
        }

        public static Infospace Space => ContextBroker.infospace();

        /// <summary>The product's data context, bound as the application's data backbone.</summary>
        public static DataContext Context { get; private set; }

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        /// <summary>Runs something on the postmaster's thread and waits for it.</summary>
        public static void OnPostmaster(System.Action action)
        {
            System.Exception failure = null;
            ManualResetEvent done = new ManualResetEvent(false);
            ((lornevia.toolkit.Postmaster)ContextBroker.bindToObject(ContextBroker.POSTMASTER)).post(new Job(() =>
            {
                try { action(); }
                catch (System.Exception e) { failure = e; }
                done.Set();
            }), 0);
            Assert.True(done.WaitOne(30000));
            if (failure != null)
                throw new System.Exception("failed on the postmaster's thread", failure);
        }

        private sealed class Job : java.lang.Runnable
        {
            private readonly System.Action action;
            public Job(System.Action action) { this.action = action; }
            public void run() { action(); }
        }

        /// <summary>
        /// A part 10 file of a 2 x 2 image of 16 bits from dump lines ("(gggg,eeee) VR value"), with its SOP instance
        /// UID and the pixels given.
        /// </summary>
        public static string Dicom(string dir, string sopInstance, IEnumerable<string> lines, params int[] pixels)
        {
            List<string> dump = new List<string>(lines);
            dump.Add("(0008,0018) UI [" + sopInstance + "]");
            dump.Add("(0028,0002) US 1");
            dump.Add("(0028,0004) CS [MONOCHROME2]");
            dump.Add("(0028,0010) US 2");
            dump.Add("(0028,0011) US 2");
            dump.Add("(0028,0100) US 16");
            dump.Add("(0028,0101) US 16");
            dump.Add("(0028,0102) US 15");
            dump.Add("(0028,0103) US 0");
            dump.Add("(7fe0,0010) OW " + string.Join("\\", System.Array.ConvertAll(pixels, p => p.ToString("x4"))));
            string path = Path.Combine(dir, sopInstance + ".dcm");
            File.WriteAllLines(path + ".txt", dump);
            using (Process process = Process.Start(new ProcessStartInfo("dump2dcm", "-q \"" + path + ".txt\" \"" + path + "\"") { UseShellExecute = false, RedirectStandardError = true }))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, error);
            }
            return path;
        }

        /// <summary>The lines of an image of a series (patient, study, series, position along z).</summary>
        public static List<string> Image(string sopClass, string modality, string seriesUid, int instance, double z, params string[] more)
        {
            List<string> lines = new List<string>
            {
                "(0008,0016) UI [" + sopClass + "]",
                "(0008,0060) CS [" + modality + "]",
                "(0010,0010) PN [Doe^Jane]",
                "(0010,0020) LO [PID1]",
                "(0020,000d) UI [1.2.3]",
                "(0020,000e) UI [" + seriesUid + "]",
                "(0020,0013) IS [" + instance + "]",
                "(0020,0032) DS [0\\0\\" + z.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]",
                "(0020,0037) DS [1\\0\\0\\0\\1\\0]",
                "(0028,0030) DS [2\\2]",
            };
            lines.AddRange(more);
            return lines;
        }

        public static List<T> Items<T>(java.util.Collection content)
        {
            List<T> items = new List<T>();
            for (java.util.Iterator it = content.iterator(); it.hasNext(); )
                items.Add((T)it.next());
            return items;
        }
    }
}
