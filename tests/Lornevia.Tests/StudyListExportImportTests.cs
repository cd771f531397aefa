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
    /// The study list browser's File / DICOM Media import and export (part 026): a folder's Part-10 file,
    /// imported into the DbS stand-in through the import form while the list is open, appears in it; the listed study,
    /// exported through the export form to a folder, gives its Part-10 file (under DICOM, with a DICOMDIR).
    /// </summary>
    public class StudyListExportImportTests : IDisposable
    {
        private readonly DcServer dcs = new DcServer();

        public void Dispose()
        {
            dcs.Dispose();
        }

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

        /// <summary>A CT image (its Pixel Spacing and Image Position (Patient) multi-valued DS) as a Part-10 file, by dcmtk's dump2dcm.</summary>
        private static void Image(string folder)
        {
            string dump = Path.Combine(folder, "image.dump");
            File.WriteAllText(dump, string.Join("\n",
                "(0008,0016) UI =CTImageStorage", "(0008,0018) UI [1.2.826.0.1.3680043.9.7.1.1.1]", "(0008,0020) DA [20240105]",
                "(0008,0060) CS [CT]", "(0008,1030) LO [Head]", "(0010,0010) PN [Doe^Jane]", "(0010,0020) LO [PAT1]",
                "(0020,000d) UI [1.2.826.0.1.3680043.9.7.1]", "(0020,000e) UI [1.2.826.0.1.3680043.9.7.1.1]", "(0020,0010) SH [1]",
                "(0020,0013) IS [1]", "(0020,0032) DS [-125\\-125\\40.5]", "(0028,0002) US 1", "(0028,0004) CS [MONOCHROME2]",
                "(0028,0010) US 2", "(0028,0011) US 2", "(0028,0030) DS [0.5\\0.5]",
                "(0028,0100) US 16", "(0028,0101) US 12", "(0028,0102) US 11", "(0028,0103) US 0", "(7fe0,0010) OW 0001\\0002\\0003\\0004", ""));
            Process dump2dcm = Process.Start(new ProcessStartInfo("dump2dcm", "\"" + dump + "\" \"" + Path.Combine(folder, "IM1.dcm") + "\"") { UseShellExecute = false });
            dump2dcm.WaitForExit();
            File.Delete(dump);
            Assert.Equal(0, dump2dcm.ExitCode);
        }

        private static bool Part10(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            return bytes.Length > 132 && System.Text.Encoding.ASCII.GetString(bytes, 128, 4) == "DICM";
        }

        [Fact]
        public void DbsImporterWritesEveryQueuedFileBeyondOneTransactionsLimit()
        {
            // Five files of one study at two files a transaction: the queue drains (three transactions), and the
            // study's queued count comes down to 0.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(lornevia.application.services.iap.IAPMgr).TypeHandle);
            AppUiTests.Database();
            string source = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "slb-in-" + Guid.NewGuid())).FullName;
            Image(source);
            java.lang.Class iap = java.lang.Class.FromType(typeof(lornevia.application.services.iap.IAPMgr));
            DbsP10importer importer = new DbsP10importer();
            importer.connectDataSource(lornevia.util.Preference.getString(iap, "DbRoot", ""), lornevia.util.Preference.getString(iap, "DbPort", ""), false);
            importer.setMaxFilesPerTransaction(2);
            java.util.ArrayList files = new java.util.ArrayList();
            for (int i = 0; i < 5; i++)
                files.add(Path.Combine(source, "IM1.dcm"));
            importer.asyncImportFiles(files, "1.2.826.0.1.3680043.9.7.1");
            Assert.True(Ui.Until(() => importer.getNumQueueItems() == 0, 30000), "queued: " + importer.getNumQueueItems());
            Assert.Equal(0, importer.countFilesInQueue("1.2.826.0.1.3680043.9.7.1"));
        }

        [Fact]
        public void StudyListImportsAFoldersPartTenFilesAndExportsTheStudyToAFolder()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(lornevia.application.services.iap.IAPMgr).TypeHandle);
            AppUiTests.Database();
            // DICOM as it is once DicomContext's licence ("oe.dicom.base" 1.0, refused by the licence stand-in) is granted.
            typeof(lornevia.data.dicom.DicomContext).GetField("dicomLic", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
            string source = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "slb-in-" + Guid.NewGuid())).FullName;
            Image(source);

            Form form = StartedProduct.MainWindow;
            Control page = Ui.Call(() => (Control)((lornevia.application.ui.utilities.PageMaker)ContextBroker.bindToObject("@Application.PageMaker")).createSubPage("load", form));
            StudyListBrowserCLR browser = Ui.Call(() => (StudyListBrowserCLR)ProductUtil.createControl(page, typeof(StudyListBrowserCLR).FullName));
            Ui.Call(() => browser.setModel(ContextBroker.infospace().createDataSet("studylistbrowser:StudyListBrowser")));
            CStudyListForm list = (CStudyListForm)Get(browser, "browser");
            ListView rows = (ListView)Get(Get(list, "m_DataListView"), "m_ListView");

            // File / DICOM Media / Import Studies: the folder as the import's source lists its study; importing it
            // puts it into the DbS (its file on the DbS's volume), and the open study list shows it.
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
            Assert.True(Ui.Until(() => found.Items.Count == 1), "studies found: " + Ui.Call(() => found.Items.Count));
            Ui.Call(() => { found.Items[0].Selected = true; Call(import, "importBtn_Click"); });
            Assert.True(Ui.Until(() => !import.IsImporting() && rows.Items.Count == 1), "rows: " + Ui.Call(() => rows.Items.Count));
            Assert.Equal("Head", Ui.Call(() => rows.Items[0].SubItems[rows.Columns.Cast<ColumnHeader>().First(c => c.Text == "Study Description").Index].Text));
            Ui.Call(() => ((Form)Get(list, "m_frmImportForm")).Close());

            // File / DICOM Media / Export Studies: the selected study to a folder gives its Part-10 file and a DICOMDIR.
            string target = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "slb-out-" + Guid.NewGuid())).FullName;
            DicomExportControlsCLR export = Ui.Call(() =>
            {
                rows.Items[0].Selected = true;
                Call(list, "ExportStudiesMenu_Click");
                DicomExportControlsCLR control = (DicomExportControlsCLR)Get(Get(list, "m_frmExportForm"), "exportStudiesControl");
                ((TextBox)Get(control, "m_pathText")).Text = target;
                Call(control, "exportBtn_Click");
                return control;
            });
            string folder = Path.Combine(target, "DICOM");
            Assert.True(Ui.Until(() => Directory.Exists(folder) && Directory.GetFiles(folder).Length == 1 && Part10(Directory.GetFiles(folder)[0])), "exported: "
                + Ui.Call(() => ((DicomExportControlsCore)Get(export, "core")).getStatusText()) + " " + string.Join(", ", Directory.GetFiles(target, "*", SearchOption.AllDirectories)));
            Assert.True(File.Exists(Path.Combine(target, "DICOMDIR")));
            // Its multi-valued DS (Pixel Spacing), retrieved from the DbS as text, comes back as its values.
            Assert.Contains("0.5\\0.5", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(Directory.GetFiles(folder)[0])));
            Ui.Call(() => ((Form)Get(list, "m_frmExportForm")).Close());
            Ui.Call(() => { page.Visible = false; page.Dispose(); });
        }
    }
}
