/*
 * A Windows Forms UserControl that shows the status-bar model in a System.Windows.Forms.StatusBar.
 * All Portal and model members pass straight through to an inner StatusBarImpl, whose refresh
 * calls updateAppearance and whose refreshPanel calls updatePanelAppearance. panelToControl links
 * StatusBarPanel objects to child controls laid over them, and OnResize positions those controls.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace lornevia.application.ui.statusbar
{
    using core = lornevia.core;
    using data = lornevia.data.model;

    public partial class StatusBarCLR : UserControl, core.Portal, core.Actor, core.Viewable
    {
        /// <summary>
        /// Inset in pixels on each side of a control placed over a panel.
        /// </summary>
        private const int PanelBorder = 2;
        private readonly StatusBar core;
        private System.Windows.Forms.StatusBar statusBar;
        private java.util.Map panelToControl;
        private Container components;

        /// <summary>
        /// InitializeComponent must run first because updateAppearance uses statusBar. The map must
        /// also exist before updateAppearance clears it.
        /// </summary>
        public StatusBarCLR()
        {
            components = null;
            InitializeComponent();

            core = new StatusBarImpl(this, this);
            panelToControl = new java.util.HashMap();
            updateAppearance();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Walks the panels left to right, adding up their widths as x, and fits each mapped
        /// control inside its panel. For example, with panel widths 100 and 150, the second panel's
        /// control goes at x=102, y=6 with width 146 and height statusBar.Height - 8.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int x = 0;
            for (int i = 0; i < statusBar.Panels.Count; ++i)
            {
                StatusBarPanel panel = statusBar.Panels[i];
                if (panelToControl.containsKey(panel))
                {
                    var component = (Control) panelToControl.get(panel);
                    component.Location = new Point(x + PanelBorder, 6);
                    component.Size = new Size(
                        panel.Width - 2 * PanelBorder,
                        statusBar.Height - 8);
                }

                x += panel.Width;
            }
        }

        public virtual java.util.Iterator ports()
        {
            return core.ports();
        }

        public virtual core.Port port(string name)
        {
            return core.port(name);
        }

        public virtual void addPort(core.Port.Definition defn)
        {
            core.addPort(defn);
        }

        public virtual bool containsPort(string role)
        {
            return core.containsPort(role);
        }

        public virtual void clear()
        {
            core.clear();
        }

        public virtual void addListener(core.Portal.Listener listener)
        {
            core.addListener(listener);
        }

        public virtual void removeListener(core.Portal.Listener listener)
        {
            core.removeListener(listener);
        }

        public virtual data.DataSet getModel()
        {
            return core.getModel();
        }

        public virtual void setModel(data.DataSet model)
        {
            core.setModel(model);
        }

        /// <summary>
        /// Full rebuild. It removes every mapped child control, clears the map and all panels, and
        /// applies the font: the model's size if above 0, else the current size, bold when the
        /// model says so. It then adds one empty panel per model panel and fills each through
        /// updatePanelAppearance, passing false as the second argument, where refreshPanel passes
        /// true. It ends with a resize pass so child controls match the new panel widths.
        /// </summary>
        private void updateAppearance()
        {
            statusBar.SuspendLayout();
            java.util.Iterator controls = panelToControl.values().iterator();
            while (controls.hasNext())
            {
                statusBar.Controls.Remove((Control) controls.next());
            }

            panelToControl.clear();
            statusBar.Panels.Clear();

            statusBar.ShowPanels = true;
            Font font = statusBar.Font;
            float fontSize = core.getFontSize();
            statusBar.Font = new Font(
                font.FontFamily.Name,
                fontSize > 0 ? fontSize : font.Size,
                core.isBold() ? FontStyle.Bold : FontStyle.Regular);

            for (int i = 0; i < core.getNumPanels(); i++)
            {
                var panel = new StatusBarPanel();
                statusBar.Panels.Add(panel);
                updatePanelAppearance(i, false);
            }

            statusBar.ResumeLayout();

            OnResize(null);
        }

        #region Nested type: StatusBarImpl

        /// <summary>
        /// Binds the abstract StatusBar to this control. The control is passed as the portal owner,
        /// so the ports belong to the visible control.
        /// </summary>
        public class StatusBarImpl : StatusBar
        {
            private readonly StatusBarCLR statusBarCLR;

            public StatusBarImpl(StatusBarCLR statusBarCLR, core.Portal portal)
                : base(portal)
            {
                this.statusBarCLR = statusBarCLR;
            }

            public override void refresh()
            {
                statusBarCLR.updateAppearance();
            }

            public override void refreshPanel(int panelIndex)
            {
                statusBarCLR.updatePanelAppearance(panelIndex, true);
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This method is autogenerated.")]
        void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(StatusBarCLR));
            statusBar = new System.Windows.Forms.StatusBar();

            SuspendLayout();

            // 
            // statusBar
            // 
            resources.ApplyResources(statusBar, "statusBar");
            statusBar.Name = "statusBar";

            Controls.Add(statusBar);

            // 
            // StatusBarCLR
            // 
            Name = "StatusBarCLR";

            ResumeLayout(false);
        }

        #endregion
    }
}
