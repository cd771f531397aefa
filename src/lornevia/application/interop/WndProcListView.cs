using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace lornevia.application.interop
{
    /// <summary>
    /// A list view that hands the notifications of its child windows (WM_NOTIFY, e.g. a right click
    /// on the column header) to wndProc before the list view handles them itself.
    /// </summary>
    public class WndProcListView : ListView
    {
        private Control header;

        /// <summary>Returns true when the notification is handled and the list view must skip it.</summary>
        public virtual bool wndProc(Int32 message, Object nmhdr)
        {
            return false;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == Win32.WM_NOTIFY && m.LParam != IntPtr.Zero)
            {
                NMHDR nmhdr = (NMHDR)Marshal.PtrToStructure(m.LParam, typeof(NMHDR));
                if (wndProc(m.Msg, nmhdr))
                    return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// The column header, where it is a child control of the list view's own (Mono's managed
        /// list view); a right click on it is notified as NM_RCLICK.
        /// </summary>
        public virtual Control getHeader()
        {
            if (header == null)
            {
                FieldInfo field = typeof(ListView).GetField("header_control", BindingFlags.NonPublic | BindingFlags.Instance);
                header = field != null ? field.GetValue(this) as Control : null;
                if (header != null)
                    header.MouseUp += new MouseEventHandler(header_MouseUp);
            }
            return header;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            getHeader();
        }

        private void header_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            NMHDR nmhdr = new NMHDR();
            nmhdr.hwndFrom = header.Handle;
            nmhdr.code = NM.NM_RCLICK;
            wndProc(Win32.WM_NOTIFY, nmhdr);
            // The context menu follows the notification, as WM_CONTEXTMENU does.
            if (ContextMenu != null)
                ContextMenu.Show(header, e.Location);
        }
    }
}
