using System;
using System.Windows.Forms;

namespace lornevia.application.ui.statusbar
{
    public partial class StatusBarCLR
    {
        /// <summary>
        /// Brings one panel in line with its model entry: its text, its width ("spring",
        /// "contents" or empty, or pixels), whether it shows, and the control of its class, which
        /// is created once, laid over the panel and connected on the panel port under the panel's
        /// name.
        /// </summary>
        private void updatePanelAppearance(int index, bool refresh)
        {
            if (index < 0 || index >= statusBar.Panels.Count)
                return;
            StatusBarPanel panel = statusBar.Panels[index];
            bool visible = core.isPanelVisible(index);
            string width = core.getPanelWidth(index);
            panel.Text = visible ? core.getPanelText(index) : "";
            if (!visible)
            {
                panel.AutoSize = StatusBarPanelAutoSize.None;
                panel.MinWidth = 0;
                panel.Width = 0;
            }
            else if (width.Equals("spring", StringComparison.OrdinalIgnoreCase))
                panel.AutoSize = StatusBarPanelAutoSize.Spring;
            else if (width.Length == 0 || width.Equals("contents", StringComparison.OrdinalIgnoreCase))
                panel.AutoSize = StatusBarPanelAutoSize.Contents;
            else
            {
                panel.AutoSize = StatusBarPanelAutoSize.None;
                panel.Width = java.lang.Integer.parseInt(width);
            }
            Control control = (Control)panelToControl.get(panel);
            string klass = core.getPanelClass(index);
            if (control == null && klass.Length > 0)
            {
                control = (Control)Activator.CreateInstance(Type.GetType(klass, true));
                panelToControl.put(panel, control);
                statusBar.Controls.Add(control);
                core.port(StatusBar.PANEL).connect(core.getPanelName(index), control);
            }
            if (control != null)
                control.Visible = visible;
            if (refresh)
                OnResize(null);
        }
    }
}
