using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using lornevia.application.plugin;
using lornevia.application.ui.dicomcontrols;
using lornevia.application.ui.studylistbrowser;
using lornevia.core;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The study list browser's File / DICOM Media import and export (part 026, issue 9 job 1): Part-10 files of a
    /// folder imported into the DbS stand-in through the import form are listed, and a listed study exported through
    /// the export form to a folder gives its Part-10 files.
    /// </summary>
    public class StudyListExportImportTests
    {
        private static object Get(object owner, string name)
        {
            for (Type type = owner.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return field.GetValue(owner);
            }
        }

        private static void Call(object owner, string method)
        {
            owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, new object[] { null, EventArgs.Empty });
        }

        /// <summary>A CT image as a Part-10 file, written by dcmtk's dump2dcm.</summary>
        private static void Image(string folder)
        {
            string dump = Path.Combine(folder, "image.dump");
            File.WriteAllText(dump, string.Join("\n",
                "(0008,0016) UI =CTImageStorage", "(0008,0018) UI [1.2.826.0.1.3680043.9.7.1.1.1]", "(0008,0020) DA [20240105]",
                "(0008,0060) CS [CT]", "(0008,1030) LO [Head]", "(0010,0010) PN [Doe^Jane]", "(0010,0020) LO [PAT1]",
                "(0020,000d) UI [1.2.826.0.1.3680043.9.7.1]", "(0020,000e) UI [1.2.826.0.1.3680043.9.7.1.1]", "(0020,0010) SH [1]",
                "(0020,0013) IS [1]", "(0028,0002) US 1", "(0028,0004) CS [MONOCHROME2]", "(0028,0010) US 2", "(0028,0011) US 2",
                "(0028,0100) US 16", "(0028,0101) US 12", "(0028,0102) US 11", "(0028,0103) US 0", "(7fe0,0010) OW 0001\\0002\\0003\\0004", ""));
            Process dump2dcm = Process.Start(new ProcessStartInfo("dump2dcm", "\"" + dump + "\" \"" + Path.Combine(folder, "IM1.dcm") + "\"") { UseShellExecute = false });
            dump2dcm.WaitForExit();
            File.Delete(dump);
            Assert.Equal(0, dump2dcm.ExitCode);
        }

        static string ReadErr(string folder)
        {
            try { lornevia.data.DataCluster c = new lornevia.data.DataCluster(); new lornevia.data.dicom.DcmReader().read(c, Path.Combine(folder, "IM1.dcm")); return "ok " + c.getRoot().children().size(); } catch (Exception e) { return e.ToString(); }
        }

        static string WriteErr(string file)
        {
            try
            {
                string root = lornevia.util.Platform.getSystemProperty("lornevia/application/services/iap/DbRoot");
                string port = lornevia.util.Platform.getSystemProperty("lornevia/application/services/iap/DbPort");
                lornevia.toolkit.database.DatabaseConnection connection = new lornevia.toolkit.database.DatabaseConnection("localhost:" + port, new lornevia.data.dbs.DbsMaster(), root, (java.io.Reader)null);
                lornevia.data.dbs.DbsWriter w = new lornevia.data.dbs.DbsWriter(connection);
                w.writeDataSet(file);
                lornevia.toolkit.database.Transaction t = w.transaction();
                w.execute();
                connection.wait(t, 20000, false);
                return "wrote " + t.state();
            }
            catch (Exception e) { return e.ToString(); }
        }

        static string CaretErr(DbsP10importer imp, string file)
        {
            try
            {
                var w = new DbsP10importer.ImportTask.CaretWriter(new DbsP10importer.ImportTask(imp), (lornevia.toolkit.database.DatabaseConnection)Get(imp, "connection"));
                w.writeDataSet(file);
                return "ok";
            }
            catch (Exception e) { return e.ToString(); }
        }

        [Fact]
        public void StudyListImportsAFoldersPartTenFilesAndExportsAStudyToAFolder()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(lornevia.application.services.iap.IAPMgr).TypeHandle);
            AppUiTests.Database();
            // DICOM as it is once DicomContext's licence ("oe.dicom.base" 1.0, refused by the licence stand-in) is granted.
            typeof(lornevia.data.dicom.DicomContext).GetField("dicomLic", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
            string source = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "slb-in-" + Guid.NewGuid())).FullName;
            string target = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "slb-out-" + Guid.NewGuid())).FullName;
            Image(source);

            Form form = StartedProduct.MainWindow;
            Control page = Ui.Call(() => (Control)((lornevia.application.ui.utilities.PageMaker)ContextBroker.bindToObject("@Application.PageMaker")).createSubPage("load", form));
            StudyListBrowserCLR browser = Ui.Call(() => (StudyListBrowserCLR)ProductUtil.createControl(page, typeof(StudyListBrowserCLR).FullName));
            Ui.Call(() => browser.setModel(ContextBroker.infospace().createDataSet("studylistbrowser:StudyListBrowser")));
            CStudyListForm list = (CStudyListForm)Get(browser, "browser");
            ListView rows = (ListView)Get(Get(list, "m_DataListView"), "m_ListView");

            // File / DICOM Media / Import Studies: the folder as the import's source lists its study; importing it
            // puts it into the DbS, and the study list shows it.
            DicomImportControlsCLR import = Ui.Call(() =>
            {
                Call(list, "ImportStudiesMenu_Click");
                DicomImportControlsCLR control = (DicomImportControlsCLR)Get(Get(list, "m_frmImportForm"), "importStudiesControl");
                ComboBox sources = (ComboBox)Get(control, "m_sourceComboBox");
                Type item = typeof(DicomImportControlsCLR).GetNestedType("SourceItem", BindingFlags.NonPublic);
                sources.SelectedIndex = sources.Items.Add(Activator.CreateInstance(item, control, DicomImportControlsCLR.SourceType.LOCAL_FILES, source));
                return control;
            });
            ListView found = (ListView)Get(import, "m_StudyListView");
            Assert.True(Ui.Until(() => found.Items.Count == 1, 15000), "studies found: " + Ui.Call(() => found.Items.Count) + " DBG " + Ui.Call(() => { object w = Get(import, "fileListWorker"); object fl = Get(w, "fileList"); return (fl == null ? "null" : ((java.util.List)fl).size() + "") + " cur=" + Get(w, "current") + " upd=" + Get(w, "clusterUpdating") + " status=" + ((StatusBar)Get(import, "m_statusBar")).Text + " sel=" + ((ComboBox)Get(import, "m_sourceComboBox")).SelectedItem + " added=" + ((System.Collections.ArrayList)Get(import, "dataNodesAdded")).Count + " cl=" + ((lornevia.data.DataCluster)Get(import, "cluster")).getRoot().children().size() + " rd=" + ReadErr(source); }));
            Ui.Call(() => { found.Items[0].Selected = true; Call(import, "importBtn_Click"); });
            // A study list opened afterwards lists it.
            Assert.True(Ui.Until(() => !import.IsImporting() && Directory.GetFiles(lornevia.util.Platform.getSystemProperty("lornevia/application/services/iap/DbRoot"), "*.row", SearchOption.AllDirectories).Length == 4, 20000), "not imported");
            Ui.Call(() => { ((Form)Get(list, "m_frmImportForm")).Close(); page.Visible = false; page.Dispose(); });
            page = Ui.Call(() => (Control)((lornevia.application.ui.utilities.PageMaker)ContextBroker.bindToObject("@Application.PageMaker")).createSubPage("load", form));
            browser = Ui.Call(() => (StudyListBrowserCLR)ProductUtil.createControl(page, typeof(StudyListBrowserCLR).FullName));
            Ui.Call(() => browser.setModel(ContextBroker.infospace().createDataSet("studylistbrowser:StudyListBrowser")));
            list = (CStudyListForm)Get(browser, "browser");
            rows = (ListView)Get(Get(list, "m_DataListView"), "m_ListView");
            Assert.True(Ui.Until(() => rows.Items.Count == 1), "rows: " + Ui.Call(() => rows.Items.Count));

            // File / DICOM Media / Export Studies: the selected study to the folder gives its Part-10 files.
            DicomExportControlsCLR export = Ui.Call(() =>
            {
                rows.Items[0].Selected = true;
                Call(list, "ExportStudiesMenu_Click");
                DicomExportControlsCLR control = (DicomExportControlsCLR)Get(Get(list, "m_frmExportForm"), "exportStudiesControl");
                ((TextBox)Get(control, "m_pathText")).Text = target;
                Call(control, "exportBtn_Click");
                return control;
            });
            Assert.True(Ui.Until(() => !export.IsExporting() && Directory.GetFiles(target, "*", SearchOption.AllDirectories).Length >= 2), "exported: "
                + string.Join(", ", Directory.GetFiles(target, "*", SearchOption.AllDirectories)));
            string[] files = Directory.GetFiles(target, "*", SearchOption.AllDirectories);
            Assert.Contains(files, f => Path.GetFileName(f) == "DICOMDIR");
            string image = files.First(f => Path.GetFileName(f) != "DICOMDIR");
            byte[] head = File.ReadAllBytes(image).Skip(128).Take(4).ToArray();
            Assert.Equal("DICM", System.Text.Encoding.ASCII.GetString(head));
            Ui.Call(() => { ((Form)Get(list, "m_frmExportForm")).Close(); page.Visible = false; page.Dispose(); });
        }
    }
}
