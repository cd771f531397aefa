using System;
using System.Linq;
using System.Windows.Forms;
using lornevia.application.imaging.viewpage;
using lornevia.application.plugin;
using lornevia.application.ui.pageselector;
using lornevia.application.ui.thumbnailbar;
using lornevia.application.ui.viewpageselector;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The application UI's selectors (part 026): the thumbnail bar, the page selector and the view page
    /// selector, on a page of the product's main window, as the products place their controls.
    /// </summary>
    public class AppUiSelectorsTests
    {
        private static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); ; type = type.BaseType)
            {
                System.Reflection.FieldInfo field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
        }

        private static Control Page()
        {
            Form form = StartedProduct.MainWindow;
            return Ui.Call(() => (Control)((lornevia.application.ui.utilities.PageMaker)ContextBroker.bindToObject("@Application.PageMaker")).createSubPage("selectors", form));
        }

        [Fact]
        public void PageSelectorShowsAButtonPerPageAndSelectsTheClickedOne()
        {
            Control page = Page();
            PageSelectorCLR selector = Ui.Call(() => (PageSelectorCLR)ProductUtil.createControl(page, typeof(PageSelectorCLR).FullName));
            DataSet model = Ui.Call(() =>
            {
                DataSet m = ContextBroker.infospace().createDataSet("pageselector:PageSelector");
                string[] names = { "Load", "Review", "Report" };
                for (int i = 0; i < names.Length; i++)
                {
                    DataSet p = ContextBroker.infospace().createDataSet(PageSelector.Model.Page.Name);
                    p.setAt(PageSelector.Model.Page.name, 0, names[i]);
                    p.setAt(PageSelector.Model.Page.index, 0, 3 - i);
                    p.setAt(PageSelector.Model.Page.text, 0, names[i] + " page");
                    p.setAt(PageSelector.Model.Page.visible, 0, names[i] == "Report" ? 0 : 1);
                    m.add(PageSelector.Model.page, p);
                }
                m.setAt(PageSelector.Model.orientation, 0, "horizontal");
                selector.setModel(m);
                return m;
            });
            // A button for each visible page, in the pages' order; a page is selected, its button alone checked.
            CheckBox[] buttons = Ui.Call(() => selector.Controls.OfType<CheckBox>().OrderBy(b => b.Left).ToArray());
            Assert.Equal(new[] { "Review page", "Load page" }, Ui.Call(() => buttons.Select(b => b.Text).ToArray()));
            int selected = Ui.Call(() => model.getStringAt(PageSelector.Model.selectedPage, 0, "")) == "Review" ? 0 : 1;
            Assert.True(Ui.Call(() => buttons[selected].Checked && !buttons[1 - selected].Checked));

            // Clicking the other page's button selects that page: the model names it, its button alone is checked.
            Ui.Call(() => buttons[1 - selected].Checked = true);
            Assert.Equal(selected == 0 ? "Load" : "Review", Ui.Call(() => model.getStringAt(PageSelector.Model.selectedPage, 0, "")));
            Assert.True(Ui.Call(() => !buttons[selected].Checked && buttons[1 - selected].Checked));
            Ui.Call(() => page.Dispose());
        }

        [Fact]
        public void ViewPageSelectorListsTheViewPagesProtocolsAndChoosesOne()
        {
            // The view page's "2D" review protocol is I-Response's: its layer controls ask the user role manager
            // (bound as I-Response binds it) for the user.
            Ui.Call(() =>
            {
                lornevia.application.mirror.data.utilities.UserRoleManager users = new lornevia.application.mirror.data.utilities.UserRoleManager();
                users.setModel(lornevia.application.mirror.data.utilities.UserRoleManager.Model.template());
                ContextBroker.supersede("#UserRoleManager", users);
                users.login("alice", "Reader");
            });
            // The page stays hidden: the chosen protocol's viewer takes no pointer events without the product's
            // viewing controls.
            Control page = Page();
            Ui.Call(() => page.Visible = false);
            // The application UI's thumbnail bar, opened first, loads the thumbnail bar infoset that the protocol names.
            Ui.Call(() => ProductUtil.createControl(page, typeof(ThumbnailBarCLR).FullName));
            ViewPageCLR viewPage = Ui.Call(() => (ViewPageCLR)ProductUtil.createControl(page, typeof(ViewPageCLR).FullName));
            ViewPageSelectorCLR selector = Ui.Call(() => (ViewPageSelectorCLR)ProductUtil.createControl(page, typeof(ViewPageSelectorCLR).FullName));
            DataSet model = Ui.Call(() =>
            {
                DataSet m = ContextBroker.infospace().createDataSet("viewpage:ViewPage");
                m.add(ViewPage.Model.protocols, "2D");
                viewPage.setModel(m);
                // Attached to the view page, as the products attach their workflow selector to it.
                viewPage.addPort(new Port.Definition("#ViewPageSelectorPort"));
                viewPage.port("#ViewPageSelectorPort").connect("0", selector);
                return m;
            });
            ComboBox protocols = Field<ComboBox>(selector, "protocolCombo");
            // The protocol's four composites (the review, its Compare, Registration and Segmentation view), each named with its protocol.
            Assert.True(Ui.Until(() => protocols.Items.Count == 4 && protocols.Enabled), "protocols: " + Ui.Call(() => protocols.Items.Count));
            string[] items = Ui.Call(() => protocols.Items.Cast<object>().Select(i => i.ToString()).ToArray());
            Assert.Equal(new[] { "2D: 2D", "2D: Compare", "2D: Registration", "2D: Segmentation" }, items.OrderBy(i => i).ToArray());
            // Choosing the review shows that protocol and its composite on the view page.
            Ui.Call(() => protocols.SelectedIndex = Array.IndexOf(items, "2D: 2D"));
            Assert.Equal("2D", Ui.Call(() => model.getStringAt(ViewPage.Model.protocol, 0, "")));
            Assert.Equal("2D", Ui.Call(() => model.getStringAt(ViewPage.Model.composite, 0, "")));
            Ui.Call(() => page.Dispose());
        }

        /// <summary>A data view of one image of the given series (a Part-10 file as the DICOM reader reads it).</summary>
        private static DataViewlet Series(string seriesUid, int value)
        {
            ushort[] pixels = Enumerable.Repeat((ushort)value, 16 * 16).ToArray();
            string file = Part10.Write(seriesUid + ".1", 1, 16, 16, pixels, "500", "1000", null, seriesUid);
            DataCluster cluster = new DataCluster(ContextBroker.infospace());
            new DcmReader().read(cluster, file);
            DataNode image = (DataNode)cluster.content().iterator().next();
            DataViewlet view = new DataViewlet();
            view.put(image, SoftcopyPresentation.derive(image));
            return view;
        }

        [Fact]
        public void ThumbnailBarShowsAThumbnailPerSeriesAndSelectsTheClickedOne()
        {
            // DICOM as it is once DicomContext's licence ("oe.dicom.base" 1.0, refused by the licence stand-in) is granted.
            typeof(DicomContext).GetField("dicomLic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
            Control page = Page();
            ThumbnailBarCLR bar = Ui.Call(() => (ThumbnailBarCLR)ProductUtil.createControl(page, typeof(ThumbnailBarCLR).FullName));
            Ui.Call(() =>
            {
                bar.Dock = DockStyle.Top;
                bar.Height = 100;
                // A thumbnail for each series; the chosen one goes out on the output "viewer".
                DataSet model = ThumbnailBar.Model.template();
                DataSet display = ContextBroker.infospace().createDataSet(ThumbnailBar.Model.Display.Name);
                display.add(ThumbnailBar.Model.Display.group, "dicom:seriesInstanceUid");
                model.add(ThumbnailBar.Model.display, display);
                DataSet output = ContextBroker.infospace().createDataSet(ThumbnailBar.Model.Output.Name);
                output.setAt(ThumbnailBar.Model.Output.outputPin, 0, "viewer");
                output.setAt(ThumbnailBar.Model.Output.active, 0, "true");
                model.add(ThumbnailBar.Model.output, output);
                bar.setModel(model);
                bar.port(ThumbnailBar.Ports.INPUT).connect("0", Series("1.2.3.4.1", 100));
                bar.port(ThumbnailBar.Ports.INPUT).connect("1", Series("1.2.3.4.2", 900));
            });
            ThumbnailBarCore core = Field<ThumbnailBarCore>(bar, "core");
            Func<ThumbnailViewer[]> viewers = () => bar.Controls.OfType<ThumbnailViewer>().Where(v => v.Visible).ToArray();
            Assert.True(Ui.Until(() => viewers().Length == 2), "thumbnails: " + Ui.Call(() => viewers().Length));

            // A left click on a thumbnail selects it (the default left click policy loads the thumbnail).
            ThumbnailViewer second = Ui.Call(() => viewers()[1]);
            Ui.Call(() => typeof(ThumbnailViewer).GetMethod("mouseUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(second, new object[] { second, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) }));
            Assert.True(Ui.Until(() => core.isThumbnailSelected(second.getGroup(), second.getThumbnail())), "not selected");
            Assert.False(Ui.Call(() => core.isThumbnailSelected(viewers()[0].getGroup(), viewers()[0].getThumbnail())));
            // Its series' image is the output's content.
            Func<DataSource, string[]> sops = source => source.content().toArray().Cast<DataSet>().Select(i => i.getStringAt(0x00080018, 0, "")).ToArray();
            string[] clicked = Ui.Call(() => sops(core.getThumbnailSource(second.getGroup(), second.getThumbnail())));
            Assert.Single(clicked);
            Assert.Equal(clicked, Ui.Call(() => sops((DataSource)bar.port(ThumbnailBar.Ports.OUTPUT).pin("viewer").wire())));
            Ui.Call(() => page.Dispose());
        }
    }
}
