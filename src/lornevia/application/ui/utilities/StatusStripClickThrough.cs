using System.Windows.Forms;

namespace lornevia.application.ui.utilities
{
    /// <summary>
    /// A status strip that does not swallow the click that activates its window, so that click
    /// reaches its items.
    /// </summary>
    public class StatusStripClickThrough : StatusStrip
    {
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            ClickThrough.WndProc(ref m);
        }
    }
}
