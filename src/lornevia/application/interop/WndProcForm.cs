using System;
using System.Windows.Forms;

namespace lornevia.application.interop
{
    /// <summary>
    /// A form that shows every window message it gets to wndProc before handling it itself.
    /// </summary>
    public class WndProcForm : Form
    {
        public const int WM_QUERYENDSESSION = 0x0011;
        public const int WM_ENDSESSION = 0x0016;

        protected virtual void wndProc(int message)
        {
        }

        protected override void WndProc(ref Message m)
        {
            wndProc(m.Msg);
            base.WndProc(ref m);
        }
    }
}
