using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace lornevia.application.interop
{
    /// <summary>
    /// The window-manager calls of the list views and forms. They are answered through Windows Forms
    /// (the control behind a handle, its hit tests and the process windows), so that they work where
    /// no user32 is at hand.
    /// </summary>
    public class Win32
    {
        public const int WM_NOTIFY = 0x004E;
        public const int LVM_FIRST = 0x1000;
        public const int LVM_SUBITEMHITTEST = LVM_FIRST + 57;
        public const int HDM_FIRST = 0x1200;
        public const int HDM_HITTEST = HDM_FIRST + 6;
        public const string HEADER_CLASS = "SysHeader32";

        private Win32() {}

        /// <summary>The screen position of the cursor, x in the low and y in the high word.</summary>
        public static int GetMessagePos()
        {
            Point pt = Control.MousePosition;
            return (pt.Y << 16) | (pt.X & 0xFFFF);
        }

        public static bool ScreenToClient(IntPtr hWnd, ref Point pt)
        {
            Control control = Control.FromChildHandle(hWnd);
            if (control == null)
                return false;
            pt = control.PointToClient(pt);
            return true;
        }

        /// <summary>
        /// The child window at a client point of the parent: a list view's column header, another
        /// child control, or the parent itself; zero outside the parent.
        /// </summary>
        public static IntPtr ChildWindowFromPoint(IntPtr hWndParent, Point pt)
        {
            Control parent = Control.FromHandle(hWndParent);
            if (parent == null || !parent.ClientRectangle.Contains(pt))
                return IntPtr.Zero;
            WndProcListView listView = parent as WndProcListView;
            if (listView != null)
            {
                Control header = listView.getHeader();
                if (header != null && header.Visible && header.Bounds.Contains(pt))
                    return header.Handle;
            }
            Control child = parent.GetChildAtPoint(pt);
            return child != null ? child.Handle : hWndParent;
        }

        public static int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount)
        {
            Control control = Control.FromChildHandle(hWnd);
            if (control == null)
                return 0;
            WndProcListView listView = control.Parent as WndProcListView;
            string name = listView != null && listView.getHeader() == control ? HEADER_CLASS : control.GetType().Name;
            if (name.Length >= maxCount)
                name = name.Substring(0, maxCount - 1);
            className.Length = 0;
            className.Append(name);
            return name.Length;
        }

        /// <summary>LVM_SUBITEMHITTEST: the item and subitem under a client point of a list view.</summary>
        public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref LVHITTESTINFO info)
        {
            ListView listView = Control.FromHandle(hWnd) as ListView;
            info.iItem = -1;
            info.iSubItem = -1;
            if (msg != LVM_SUBITEMHITTEST || listView == null)
                return -1;
            ListViewHitTestInfo hit = listView.HitTest(info.pt);
            if (hit.Item == null)
                return -1;
            info.iItem = hit.Item.Index;
            info.iSubItem = hit.SubItem != null ? hit.Item.SubItems.IndexOf(hit.SubItem) : 0;
            return info.iItem;
        }

        /// <summary>HDM_HITTEST: the column under a point of a list view's header.</summary>
        public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref HDHITTESTINFO info)
        {
            Control header = Control.FromChildHandle(hWnd);
            ListView listView = header as ListView ?? (header != null ? header.Parent as ListView : null);
            info.iItem = -1;
            if (msg != HDM_HITTEST || listView == null)
                return -1;
            int x = info.pt.X;
            ColumnHeader[] ordered = new ColumnHeader[listView.Columns.Count];
            foreach (ColumnHeader column in listView.Columns)
                ordered[column.DisplayIndex] = column;
            int left = 0;
            foreach (ColumnHeader column in ordered)
            {
                if (x >= left && x < left + column.Width)
                {
                    info.iItem = column.Index;
                    break;
                }
                left += column.Width;
            }
            return info.iItem;
        }

        /// <summary>
        /// SetMenu: gives the form its menu bar and lays the form out in the client area below the bar, as Windows
        /// does. Mono's Form.Menu takes the bar's height off the client size it last knew, at every menu set, and
        /// lays nothing out, so the docked pages ran below the window: the client size is read again from the window.
        /// </summary>
        public static void SetMenu(Form form, MainMenu menu)
        {
            form.Menu = menu;
            typeof(Control).GetMethod("UpdateBounds", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(form, null);
            form.PerformLayout();
        }

        /// <summary>Brings the form behind a window handle of this process to the front.</summary>
        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (form == null)
                return false;
            if (form.WindowState == FormWindowState.Minimized)
                form.WindowState = FormWindowState.Normal;
            form.Activate();
            return true;
        }
    }

    /// <summary>The notification codes of the common controls.</summary>
    public class NM
    {
        public const int NM_FIRST = 0;
        public const int NM_CLICK = NM_FIRST - 2;
        public const int NM_DBLCLK = NM_FIRST - 3;
        public const int NM_RCLICK = NM_FIRST - 5;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NMHDR
    {
        public IntPtr hwndFrom;
        public IntPtr idFrom;
        public int code;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LVHITTESTINFO
    {
        public Point pt;
        public int flags;
        public int iItem;
        public int iSubItem;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct HDHITTESTINFO
    {
        public Point pt;
        public int flags;
        public int iItem;
    }
}
