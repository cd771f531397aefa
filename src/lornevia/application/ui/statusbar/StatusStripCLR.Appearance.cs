using System;
using System.Windows.Forms;

namespace lornevia.application.ui.statusbar
{
    public partial class StatusStripCLR
    {
        /// <summary>
        /// Rebuilds the strip from the model: one label per panel, or the control of the panel's
        /// class, hosted on the strip and connected on the panel port under the panel's name.
        /// </summary>
        private void updateAppearance()
        {
            statusBar.SuspendLayout();
            statusBar.Items.Clear();
            panelToControl.clear();
            float fontSize = core.getFontSize();
            statusBar.Font = new System.Drawing.Font(statusBar.Font.FontFamily.Name, fontSize > 0 ? fontSize : statusBar.Font.Size,
                core.isBold() ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);
            for (int i = 0; i < core.getNumPanels(); i++)
            {
                ToolStripItem item;
                string klass = core.getPanelClass(i);
                if (klass.Length > 0)
                {
                    Control control = (Control)Activator.CreateInstance(Type.GetType(klass, true));
                    item = new ToolStripControlHost(control);
                    panelToControl.put(item, control);
                    core.port(StatusBar.PANEL).connect(core.getPanelName(i), control);
                }
                else
                {
                    item = new ToolStripStatusLabel();
                }
                statusBar.Items.Add(item);
                updatePanelAppearance(i, false);
            }
            statusBar.ResumeLayout();
            OnResize(null);
        }

        /// <summary>Brings the text and visibility of one panel in line with its model entry.</summary>
        private void updatePanelAppearance(int index, bool refresh)
        {
            if (index < 0 || index >= statusBar.Items.Count)
                return;
            ToolStripItem item = statusBar.Items[index];
            bool visible = core.isPanelVisible(index);
            if (!panelToControl.containsKey(item))
                item.Text = core.getPanelText(index);
            item.Visible = visible;
            if (refresh)
                OnResize(null);
        }
    }
}
