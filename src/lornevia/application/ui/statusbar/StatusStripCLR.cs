/*
 * A Windows Forms UserControl that shows the status-bar model in a StatusStrip, delegating Portal
 * and model members to an inner StatusBarImpl, as StatusBarCLR does. Back and fore colours come
 * from preferences at construction. OnResize sizes each strip item from the model's width string:
 * hidden items get 0, "spring" items share the leftover space, "contents" or empty auto-size, and
 * anything else is parsed as a pixel count.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace lornevia.application.ui.statusbar
{
    using core = lornevia.core;
    using data = lornevia.data.model;

    public partial class StatusStripCLR : UserControl, core.Portal, core.Actor, core.Viewable
    {
        private const int PANEL_BORDER = 2;
        private readonly StatusBar core;
        private StatusStrip statusBar;
        private java.util.Map panelToControl;
        private Container components;

        public StatusStripCLR()
        {
            components = null;
            InitializeComponent();

            core = new StatusBarImpl(this, this);
            panelToControl = new java.util.HashMap();
            updateAppearance();
            // Colours are looked up under this control's runtime type, with "black" and
            // "gainsboro" as defaults. A preference that is blank after trimming leaves the
            // strip's colour unchanged.
            var backColour =
                lornevia.util.Preference.getString(java.lang.Class.FromType(GetType()), "BackColour", "black");
            var foreColour =
                lornevia.util.Preference.getString(java.lang.Class.FromType(GetType()), "ForeColour", "gainsboro");
            if (!backColour.Trim().Equals(""))
                statusBar.BackColor = getColour(backColour);
            if (!foreColour.Trim().Equals(""))
                statusBar.ForeColor = getColour(foreColour);
            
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
        /// The string is split by StringUtil.split with ", ". One part is treated as a colour name,
        /// three parts as red, green, blue integers, for example "0, 128, 255". Any other count
        /// gives Color.Yellow.
        /// </summary>
        public virtual Color getColour(String c)
        {
            var colours = application.core.utilities.StringUtil.split(c, ", ");
            if (colours.Length == 1)
                return Color.FromName(colours[0]);
            else if (colours.Length == 3)
                return
                    Color.FromArgb(
                        java.lang.Integer.parseInt(colours[0]),
                        java.lang.Integer.parseInt(colours[1]),
                        java.lang.Integer.parseInt(colours[2]));
            return Color.Yellow;
        }

        /// <summary>
        /// The first loop sets fixed and auto widths and collects spring items, summing the widths
        /// spent in availableWidth. Auto-sized items add their current Width. The second part
        /// splits the rest equally among springs.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int availableWidth = 0;
            int springWidth = 0;
            var springs = new java.util.ArrayList();
            for (int i = 0; i < statusBar.Items.Count; ++i)
            {
                var panel = statusBar.Items[i];
                var panelWidth = core.getPanelWidth(i);
                if (!core.isPanelVisible(i))
                {
                    panel.Width = 0;
                }
                else if (panelWidth.Equals("spring", StringComparison.OrdinalIgnoreCase))
                {
                    springs.add(panel);
                }
                else if (panelWidth.Equals("contents", StringComparison.OrdinalIgnoreCase) ||
                    panelWidth.Equals(""))
                {
                    panel.AutoSize = true;
                    availableWidth += panel.Width;
                }
                else
                {
                    var wValue = java.lang.Integer.parseInt(panelWidth);
                    availableWidth += wValue;
                    panel.Width = wValue;
                }
            }

            System.Drawing.Rectangle r = statusBar.ClientRectangle;
            var w = r.Width;
            var sizeGripWidth = statusBar.SizeGripBounds.Width;
            // Counts one margin per item plus one, on top of the size grip and a 5-pixel
            // allowance.
            var margin = statusBar.Margin.Size.Width * (statusBar.Items.Count + 1);
            var totalWidth = w - sizeGripWidth - margin - 5;
            if (availableWidth < totalWidth &&
                springs.size() > 0)
            {
                // Integer division. For example, client width 800, grip 12, margin 8 for 3 items
                // gives 775 total. With 300 already used and two springs, each gets 237. When
                // nothing is left, springWidth stays 0 and springs collapse.
                springWidth = (totalWidth - availableWidth)/springs.size();
            }

            var el = springs.iterator();
            while (el.hasNext())
            {
                var panel = (ToolStripItem) el.next();
                panel.Width = springWidth;
            }
        }

        /// <summary>
        /// Creates the strip as a StatusStripClickThrough rather than a plain StatusStrip. It must
        /// run before the inner core and updateAppearance use statusBar.
        /// </summary>
        private void InitializeComponent()
        {
            var resources =
                new ComponentResourceManager(typeof (StatusStripCLR));
            statusBar = new lornevia.application.ui.utilities.StatusStripClickThrough();
            SuspendLayout();
            // 
            // statusBar
            // 
            resources.ApplyResources(statusBar, "statusBar");
            statusBar.Name = "statusBar";
            Controls.Add(statusBar);
            // 
            // StatusStripCLR
            // 
            Name = "StatusStripCLR";
            ResumeLayout(false);
            PerformLayout();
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
        /// Binds the abstract StatusBar to this control. refresh rebuilds the whole strip through
        /// updateAppearance, and refreshPanel updates one item through updatePanelAppearance.
        /// </summary>
        public class StatusBarImpl : StatusBar
        {
            private readonly StatusStripCLR statusStripCLR;

            public StatusBarImpl(StatusStripCLR statusStripCLR, core.Portal portal)
                : base(portal)
            {
                this.statusStripCLR = statusStripCLR;
            }

            public override void refresh()
            {
                statusStripCLR.updateAppearance();
            }

            public override void refreshPanel(int panelIndex)
            {
                statusStripCLR.updatePanelAppearance(panelIndex, true);
            }
        }
    }
}
