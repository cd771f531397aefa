using System;
using System.Linq;
using System.Windows.Forms;
using lornevia.application.imaging.viewpage;
using lornevia.application.plugin;
using lornevia.application.ui.pageselector;
using lornevia.application.ui.viewpageselector;
using lornevia.core;
using lornevia.data.model;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The application UI's selectors (part 026, issue 9 job 3): the page selector and the view page selector, on a page
    /// of the product's main window, as the products place their controls.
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
            Assert.True(Ui.Until(() => protocols.Items.Count == 1 && protocols.Enabled), "protocols: " + Ui.Call(() => protocols.Items.Count));
            Assert.Equal("2D", Ui.Call(() => protocols.Items[0].ToString()));
            // Choosing it shows that protocol and its composite on the view page.
            Ui.Call(() => protocols.SelectedIndex = 0);
            Assert.Equal("2D", Ui.Call(() => model.getStringAt(ViewPage.Model.protocol, 0, "")));
            Assert.Equal("2D", Ui.Call(() => model.getStringAt(ViewPage.Model.composite, 0, "")));
            Ui.Call(() => page.Dispose());
        }
    }
}
