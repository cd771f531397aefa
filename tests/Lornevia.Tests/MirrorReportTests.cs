/*
 * One xUnit test drives the product's report page from start to end. It turns on a Crystal Reports
 * preference, writes two CT images into one series and loads them, and puts a RECIST line into the
 * first image's presentation. It then builds layer and lesion controls, wires them through their
 * ports and clicks Compare. Private fields read by reflection show what the report page then
 * holds, and a write to the main menu's model switches to the Report page. Nested finally blocks
 * dispose the form and clear the preference, even when an assertion fails.
 */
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
        /// <summary>
        /// Reads an instance field by name, public or not, starting at the object's runtime type
        /// and walking up through its base types. GetField on one type does not return private
        /// fields declared on its base classes, so the walk is needed. A field on a derived type
        /// wins over a base field of the same name. If no type declares the field,
        /// MissingFieldException names the runtime type, and a field of another type makes the cast
        /// throw.
        /// </summary>
        internal static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                System.Reflection.FieldInfo field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            // Reached only after every type up to object has been searched.
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// With Crystal Reports installed (its installer path set) the product makes the report page and connects
        /// it to itself. The lesion controls of a review protocol (made and wired here as a protocol wires them: the
        /// product, a lesion manager, the layer controls on the loaded data as layer manager) measure the user's RECIST
        /// lesion in the loaded series when Compare is clicked and mark the report data; the report page then fills the
        /// lesion report's data set (the patient, user, the lesion's length and the series' total) and hands it to the
        /// report, which the Crystal viewer shows. The View menu's Report item shows the page.
        /// </summary>
        [Fact]
        public void ReportPageFillsItsDataSetsAndHandsThemToTheReport()
        {
            // Forces MirrorProductTests' static constructor to run before any preference is set
            // here.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MirrorProductTests).TypeHandle);
            java.lang.Class root = java.lang.Class.FromType(typeof(lornevia.application.Root));
            // This must be set before Start, and the outer finally clears it again.
            lornevia.util.Preference.setString(root, "Install_CrystalReportsInstallerPath", "crystal");
            try
            {
                string dir = MirrorProductTests.TempDir(), study = "1.2.826.0.1.3680043.9.7.8";
                string[] files = new string[2];
                // Both files share the series UID study.1 and differ only in instance UID and
                // number (1 and 2), so they load as one series of two 16 x 16 images.
                for (int i = 0; i < files.Length; i++)
                    files[i] = MirrorProductTests.Image(dir, "CT", study, study + ".1", study + ".1." + (i + 1), i + 1, 16, 16);
                IResponse product = MirrorProductTests.Start(false);
                Ui.Call(() => product.getDataContext().loadData(files));
                // Loading switches the main UI to the Review page, and nothing below is valid
                // until that happens.
                Assert.True(Ui.Until(() => product.getMainUI().getCurrentPage() == MainUI.Page.Review), "no review page");
                lornevia.application.mirror.ui.reportpage.ReportPageCLR page = (lornevia.application.mirror.ui.reportpage.ReportPageCLR)Ui.Call(() => product.getMainUI().getReportPage());
                Assert.NotNull(page);

                // Reader alice logs in and measures a RECIST lesion on her layer "Lesion" in the first image of the
                // series (its presentation in the series' review view): a line 5 pixels (of 1 mm) long.
                Ui.Call(() =>
                {
                    ((lornevia.application.mirror.data.utilities.UserRoleManager)ContextBroker.bindToObject("#UserRoleManager")).login("alice", "Reader");
                    lornevia.application.mirror.data.MirrorContext context = product.getMirrorContext();
                    // This is the first series' review view, and DataPoint(0) below addresses its
                    // first image.
                    lornevia.data.DataView review = context.getPartition((DataNode)context.seriesList().get(0)).review();
                    DataSet annotation = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
                    annotation.setAt(lornevia.data.dicom.Dicom.graphicLayer, 0, "Lesion@alice");
                    annotation.setAt(lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0, 5);
                    DataSet line = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Graphic);
                    line.setAt(lornevia.data.dicom.Dicom.graphicAnnotationUnits, 0, "PIXEL");
                    line.setAt(lornevia.data.dicom.Dicom.graphicDimensions, 0, 2);
                    line.setAt(lornevia.data.dicom.Dicom.numberOfGraphicPoints, 0, 2);
                    // The two points are (2,2) and (5,6), so dx is 3 and dy is 4, giving a length
                    // of sqrt(9+16) = 5 pixels. At 1 mm a pixel this becomes the "5.00" and "5.00
                    // mm" checked below.
                    line.set(lornevia.data.dicom.Dicom.graphicData, new float[] { 2, 2, 5, 6 });
                    line.setAt(lornevia.data.dicom.Dicom.graphicType, 0, "POLYLINE");
                    line.setAt(0x2001109B, 0, 1);
                    annotation.add(lornevia.data.dicom.Dicom.graphicObjectSequence, line);
                    review.presentation(new lornevia.data.DataPoint(0)).add(lornevia.data.dicom.Dicom.graphicAnnotationSequence, annotation);
                });
                Form protocol = Ui.Call(() =>
                {
                    Form form = new Form();
                    lornevia.application.mirror.ui.layercontrols.LayerControlsCLR layers = new lornevia.application.mirror.ui.layercontrols.LayerControlsCLR();
                    lornevia.application.mirror.ui.lesioncontrols.LesionControlsCLR lesions = new lornevia.application.mirror.ui.lesioncontrols.LesionControlsCLR();
                    form.Controls.Add(layers);
                    form.Controls.Add(lesions);
                    // The layer controls get a model, the product and the data source. The lesion
                    // controls get a model, the product, these layer controls as their layer
                    // manager and a new lesion manager.
                    layers.port("#ModelPort").connect(ContextBroker.infospace().createDataSet(lornevia.data.Config.Element));
                    layers.port("#ProductPort").connect(product);
                    layers.port("#InputPort").connect(product.getDataContext().getSource());
                    lesions.port("#ModelPort").connect(ContextBroker.infospace().createDataSet(lornevia.data.Config.Element));
                    lesions.port("#ProductPort").connect(product);
                    lesions.port("#LayerManagerPort").connect(layers);
                    lesions.port("#LesionManagerPort").connect(new lornevia.application.mirror.imaging.utilities.LesionManager());
                    form.Show();
                    // The button is a private field, so Field finds it. PerformClick runs its
                    // handler at once, inside this same UI call.
                    Field<Button>(lesions, "compareButton").PerformClick();
                    return form;
                });
                // The inner finally disposes the protocol form even if a report assertion fails.
                try
                {
                    Ui.Call(() =>
                    {
                        lornevia.application.mirror.ui.reportpage.ReportPageCore core = Field<lornevia.application.mirror.ui.reportpage.ReportPageCore>(page, "core");
                        System.Data.DataSet data = core.getLesionDataSet();
                        Assert.NotNull(data);
                        // The current data set must be the same object as the lesion one, not an
                        // equal copy.
                        Assert.Same(data, core.getCurrentDataSet());
                        // Every cell of every row of every table is flattened into one array, so
                        // the checks below do not depend on which table or column holds each
                        // value.
                        object[] values = data.Tables.Cast<System.Data.DataTable>().SelectMany(t => t.Rows.Cast<System.Data.DataRow>()).SelectMany(r => r.ItemArray).ToArray();
                        Assert.Contains(values, v => "Doe^Jane".Equals(v));
                        Assert.Contains(values, v => "Lesion 1".Equals(v));
                        Assert.Contains(values, v => "alice".Equals(v));
                        Assert.Contains(values, v => "5.00".Equals(v));
                        Assert.Contains(values, v => "5.00 mm".Equals(v));
                        CrystalDecisions.CrystalReports.Engine.ReportClass report = core.getCurrentReport();
                        Assert.IsType<lornevia.application.mirror.ui.reportpage.LesionReport>(report);
                        // The viewer must show exactly the report the core holds.
                        Assert.Same(report, Field<CrystalDecisions.Windows.Forms.CrystalReportViewer>(page, "crystalReportViewer1").ReportSource);
                    });
                    // The query selects the MainMenu child of the product's model. Writing
                    // "#View.Report" into its chosen attribute works as picking View > Report
                    // would.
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
