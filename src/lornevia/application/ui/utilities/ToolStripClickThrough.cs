using System.Windows.Forms;

namespace lornevia.application.ui.utilities
{
    /// <summary>
    /// A tool strip that does not swallow the click that activates its window, so that click
    /// reaches its items.
    /// </summary>
    public class ToolStripClickThrough : ToolStrip
    {
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            ClickThrough.WndProc(ref m);
        }
    }
}
