using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using lornevia.application.mirror;
using lornevia.core;
using lornevia.data.model;
using Xunit;

namespace Lornevia.Tests
{
    public class MirrorReportTests
    {
        internal static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                System.Reflection.FieldInfo field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Job 4: with Crystal Reports installed (its installer path set) the product makes the report page and connects
        /// it to itself. The lesion controls of a review protocol (made and wired here as a protocol wires them: the
        /// product, the layer controls as layer manager) measure the loaded series when Compare is clicked and mark the
        /// report data; the report page then fills the lesion report's data set (the patient of the series) and hands
        /// it to the report, which the Crystal viewer shows. The View menu's Report item shows the page.
        /// </summary>
        [Fact]
        public void ReportPageFillsItsDataSetsAndHandsThemToTheReport()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MirrorProductTests).TypeHandle);
            java.lang.Class root = java.lang.Class.FromType(typeof(lornevia.application.Root));
            lornevia.util.Preference.setString(root, "Install_CrystalReportsInstallerPath", "crystal");
            try
            {
                string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.8";
                string[] files = new string[2];
                for (int i = 0; i < files.Length; i++)
                    files[i] = MirrorProductTests.Image(dir, "CT", study, study + ".1", study + ".1." + (i + 1), i + 1, 16, 16);
                IResponse product = MirrorProductTests.Start(false);
                Ui.Call(() => product.getDataContext().loadData(files));
                Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Review), "no review page");
                lornevia.application.mirror.ui.reportpage.ReportPageCLR page = (lornevia.application.mirror.ui.reportpage.ReportPageCLR)Ui.Call(() => product.getMainUI().getReportPage());
                Assert.NotNull(page);

                Form protocol = Ui.Call(() =>
                {
                    Form form = new Form();
                    lornevia.application.mirror.ui.layercontrols.LayerControlsCLR layers = new lornevia.application.mirror.ui.layercontrols.LayerControlsCLR();
                    lornevia.application.mirror.ui.lesioncontrols.LesionControlsCLR lesions = new lornevia.application.mirror.ui.lesioncontrols.LesionControlsCLR();
                    form.Controls.Add(layers);
                    form.Controls.Add(lesions);
                    layers.port("#ModelPort").connect(ContextBroker.infospace().createDataSet(lornevia.data.Config.Element));
                    layers.port("#ProductPort").connect(product);
                    lesions.port("#ModelPort").connect(ContextBroker.infospace().createDataSet(lornevia.data.Config.Element));
                    lesions.port("#ProductPort").connect(product);
                    lesions.port("#LayerManagerPort").connect(layers);
                    lesions.port("#LesionManagerPort").connect(new lornevia.application.mirror.imaging.utilities.LesionManager());
                    form.Show();
                    Field<Button>(lesions, "compareButton").PerformClick();
                    return form;
                });
                try
                {
                    Ui.Call(() =>
                    {
                        lornevia.application.mirror.ui.reportpage.ReportPageCore core = Field<lornevia.application.mirror.ui.reportpage.ReportPageCore>(page, "core");
                        System.Data.DataSet data = core.getLesionDataSet();
                        Assert.NotNull(data);
                        Assert.Same(data, core.getCurrentDataSet());
                        Assert.Contains(data.Tables.Cast<System.Data.DataTable>().SelectMany(t => t.Rows.Cast<System.Data.DataRow>()).SelectMany(r => r.ItemArray), v => "Doe^Jane".Equals(v));
                        CrystalDecisions.CrystalReports.Engine.ReportClass report = core.getCurrentReport();
                        Assert.IsType<lornevia.application.mirror.ui.reportpage.LesionReport>(report);
                        Assert.Same(report, Field<CrystalDecisions.Windows.Forms.CrystalReportViewer>(page, "crystalReportViewer1").ReportSource);
                    });
                    Ui.Call(() => ((DataSet)product.getModel().select("product:child/product:Child[product:childName='#MainMenu']")[0]).setAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, "#View.Report"));
                    Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Report), "no report page");
                }
                finally
                {
                    Ui.Call(() => protocol.Dispose());
                }
            }
            finally
            {
                lornevia.util.Preference.setString(root, "Install_CrystalReportsInstallerPath", "");
            }
        }
    }
}
