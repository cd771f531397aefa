/*
 * Lets callers move, show, restyle, enable and reparent windows given as a toolkit object, an
 * Integer, Long, numeric String or IntPtr, each turned into a handle by objectToWindow; a zero
 * handle makes the public setters do nothing. The private helpers with user32 names act on the
 * Windows Forms control of this process that owns the handle. Styles are a bit mask that
 * GetWindowLong builds from control properties and SetWindowLong maps back, so setStyle, getStyle
 * and setDecorations read the mask, edit bits and write it whole. Enumeration, window lookup and
 * atoms go to user32 and kernel32.
 */
namespace lornevia.c4.utilities
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using java.util;
    using lornevia.c4.utilities;
    using java.lang;

	/** WindowingUtil contains native methods used to manipulate HWNDs */
	public sealed class WindowingUtil
	{
	    /// <summary>
	    /// The only style index the helpers accept; any other index gives 0 from GetWindowLong and
	    /// no change from SetWindowLong.
	    /// </summary>
	    private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_MINIMIZEBOX = 0x00020000;
        private const int WS_THICKFRAME  = 0x00040000;
        private const int WS_SYSMENU     = 0x00080000;
        private const int WS_BORDER      = 0x00800000;
        /// <summary>
        /// The caption mask holds two bits, one of them WS_BORDER, so it comes to 0x00C00000.
        /// Setting or clearing the caption therefore sets or clears the border bit too.
        /// </summary>
        private const int WS_CAPTION     = WS_BORDER | 0x00400000;
        private const int WS_CHILD       = 0x40000000;
        /// <summary>
        /// The value exceeds int.MaxValue, so unchecked makes it a negative int holding the same
        /// bit pattern.
        /// </summary>
        private const int WS_POPUP       = unchecked((int)0x80000000);

        /// <summary>
        /// ShowWindow makes the control visible for every one of these except SW_HIDE. For a form,
        /// values 1 to 3 also choose its WindowState.
        /// </summary>
        private const int SW_HIDE        = 0;
        private const int SW_SHOWNORMAL  = 1;
        private const int SW_SHOWMINIMIZED  = 2;
        private const int SW_SHOWMAXIMIZED  = 3;
        private const int SW_SHOW        = 5;

        /// <summary>
        /// SetWindowPos here tests only NOSIZE, NOMOVE and NOZORDER; any other flag bits passed to
        /// it have no effect.
        /// </summary>
        private const int SWP_NOSIZE     = 0x0001;
        private const int SWP_NOMOVE     = 0x0002;
        private const int SWP_NOZORDER   = 0x0004;
        private const int SWP_DRAWFRAME  = 0x0020;
        private const int SWP_ASYNCWINDOWPOS = 0x4000;

        /// <summary>
        /// SetWindowPos compares insertAfter against these values, and it treats HWND_TOPMOST the
        /// same as HWND_TOP.
        /// </summary>
        private static readonly IntPtr HWND_TOP         = new IntPtr(0);
        private static readonly IntPtr HWND_TOPMOST     = new IntPtr(-1);
        private static readonly IntPtr HWND_BOTTOM      = new IntPtr(1);

		/// <summary>
		/// GetWindowLong reports these two bits from Enabled and Visible, and SetWindowLong writes
		/// them back.
		/// </summary>
		private const int WS_DISABLED    = 0x08000000;
		private const int WS_VISIBLE     = 0x10000000;

		/// <summary>
		/// The user32 window calls this class was written against, answered through Windows Forms: the
		/// window of a handle is the control of this process behind it, so that they work where no user32
		/// is at hand. A handle of no control here is no window (false, 0).
		/// </summary>
		private static global::System.Windows.Forms.Control control(IntPtr window)
		{
			// Returns null when no control in this process has the handle, and each helper then
			// returns its false or zero result.
			return global::System.Windows.Forms.Control.FromHandle(window);
		}

		private static bool ShowWindow(IntPtr window, int show)
		{
			global::System.Windows.Forms.Control control = WindowingUtil.control(window);
			if (control == null)
				return false;
			// The earlier visibility is the return value.
			bool wasVisible = control.Visible;
			global::System.Windows.Forms.Form form = control as global::System.Windows.Forms.Form;
			// SW_SHOW and SW_HIDE leave a form's WindowState as it is. SW_SHOWNORMAL, or any value
			// other than 2 and 3, restores Normal.
			if (form != null && show != SW_HIDE && show != SW_SHOW)
				form.WindowState = show == SW_SHOWMINIMIZED ? global::System.Windows.Forms.FormWindowState.Minimized : show == SW_SHOWMAXIMIZED ? global::System.Windows.Forms.FormWindowState.Maximized : global::System.Windows.Forms.FormWindowState.Normal;
			control.Visible = show != SW_HIDE;
			return wasVisible;
		}

		private static bool MoveWindow(IntPtr window, int x, int y, int width, int height, bool repaint)
		{
			global::System.Windows.Forms.Control control = WindowingUtil.control(window);
			if (control == null)
				return false;
			// Bounds sets location and size in one step. When repaint is true, Invalidate queues a
			// redraw.
			control.Bounds = new global::System.Drawing.Rectangle(x, y, width, height);
			if (repaint)
				control.Invalidate();
			return true;
		}

		/// <summary>True when the window was disabled before.</summary>
		private static bool EnableWindow(IntPtr window, bool enable)
		{
			global::System.Windows.Forms.Control control = WindowingUtil.control(window);
			if (control == null)
				return false;
			bool wasDisabled = !control.Enabled;
			control.Enabled = enable;
			return wasDisabled;
		}

		/// <summary>The style (GWL_STYLE) of the control: child or pop-up, visible, disabled and, for a
		/// form, the frame and boxes of its border style.</summary>
		private static int GetWindowLong(IntPtr window, int index)
		{
			global::System.Windows.Forms.Control control = WindowingUtil.control(window);
			if (control == null || index != GWL_STYLE)
				return 0;
			// The child or pop-up bit comes from whether the control has a parent. For example, a
			// visible, enabled top-level form that is Sizable and has a control box, a maximize
			// box and a minimize box yields 0x90CF0000.
			int style = (control.Parent != null ? WS_CHILD : WS_POPUP) | (control.Visible ? WS_VISIBLE : 0) | (control.Enabled ? 0 : WS_DISABLED);
			global::System.Windows.Forms.Form form = control as global::System.Windows.Forms.Form;
			// A control that is not a form, or a form with no border, gets no caption, frame or
			// box bits.
			if (form != null && form.FormBorderStyle != global::System.Windows.Forms.FormBorderStyle.None)
			{
				// Only Sizable and SizableToolWindow count as a thick frame. Any other border
				// style except None reports just the caption bits.
				bool sizeable = form.FormBorderStyle == global::System.Windows.Forms.FormBorderStyle.Sizable || form.FormBorderStyle == global::System.Windows.Forms.FormBorderStyle.SizableToolWindow;
				style |= WS_CAPTION | (sizeable ? WS_THICKFRAME : 0) | (form.ControlBox ? WS_SYSMENU : 0) | (form.MaximizeBox ? WS_MAXIMIZEBOX : 0) | (form.MinimizeBox ? WS_MINIMIZEBOX : 0);
			}
			return style;
		}

		/// <summary>Sets the style (GWL_STYLE): visible and disabled, and a form's border style and boxes;
		/// gives the style before.</summary>
		private static int SetWindowLong(IntPtr window, int index, int newLong)
		{
			// The style is read before anything changes, so the return value describes the control
			// as it was.
			int old = GetWindowLong(window, index);
			global::System.Windows.Forms.Control control = WindowingUtil.control(window);
			if (control == null || index != GWL_STYLE)
				return old;
			global::System.Windows.Forms.Form form = control as global::System.Windows.Forms.Form;
			if (form != null)
			{
				// The border is chosen as follows: no caption bits and no thick frame gives None;
				// a thick frame gives Sizable; anything else gives FixedSingle. A mask with only
				// WS_BORDER set matches the caption mask and so gives FixedSingle.
				if ((newLong & (WS_CAPTION | WS_THICKFRAME)) == 0)
					form.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.None;
				else
					form.FormBorderStyle = (newLong & WS_THICKFRAME) != 0 ? global::System.Windows.Forms.FormBorderStyle.Sizable : global::System.Windows.Forms.FormBorderStyle.FixedSingle;
				form.ControlBox = (newLong & WS_SYSMENU) != 0;
				form.MaximizeBox = (newLong & WS_MAXIMIZEBOX) != 0;
				form.MinimizeBox = (newLong & WS_MINIMIZEBOX) != 0;
			}
			// The child and pop-up bits are not applied here; only SetParent changes parentage.
			// Enabled and visible are written for every control, so a caller must keep WS_VISIBLE
			// in the mask or the window is hidden.
			control.Enabled = (newLong & WS_DISABLED) == 0;
			control.Visible = (newLong & WS_VISIBLE) != 0;
			return old;
		}

		private static bool SetForegroundWindow(IntPtr window)
		{
			global::System.Windows.Forms.Control control = WindowingUtil.control(window);
			if (control == null)
				return false;
			// The form that contains the control is activated. BringToFront then raises the
			// control among its siblings.
			global::System.Windows.Forms.Form form = control.FindForm();
			if (form != null)
				form.Activate();
			control.BringToFront();
			return true;
		}

		private static bool SetWindowPos(IntPtr window, IntPtr insertAfter, int x, int y, int width, int height, int flags)
		{
			global::System.Windows.Forms.Control control = WindowingUtil.control(window);
			if (control == null)
				return false;
			// Z-order changes only when NOZORDER is clear and insertAfter is one of the three
			// sentinels; IntPtr.Zero leaves the order unchanged.
			if ((flags & SWP_NOZORDER) == 0)
			{
				if (insertAfter.Equals(HWND_BOTTOM))
					control.SendToBack();
				else if (insertAfter.Equals(HWND_TOP) || insertAfter.Equals(HWND_TOPMOST))
					control.BringToFront();
			}
			if ((flags & SWP_NOMOVE) == 0)
				control.Location = new global::System.Drawing.Point(x, y);
			if ((flags & SWP_NOSIZE) == 0)
				control.Size = new global::System.Drawing.Size(width, height);
			return true;
		}

		/// <summary>Makes the child a child control of the parent (or, with no parent, of none); gives the
		/// parent before.</summary>
		private static IntPtr SetParent(IntPtr child, IntPtr parent)
		{
			global::System.Windows.Forms.Control control = WindowingUtil.control(child);
			if (control == null)
				return IntPtr.Zero;
			// The old parent's handle is returned, or zero when there was no parent.
			IntPtr old = control.Parent != null ? control.Parent.Handle : IntPtr.Zero;
			// If the parent handle matches no control, the lookup gives null and the child is
			// detached.
			control.Parent = WindowingUtil.control(parent);
			return old;
		}

		private static bool IsWindow(IntPtr window)
		{
			global::System.Windows.Forms.Control control = WindowingUtil.control(window);
			// A control that has been disposed no longer counts as a window.
			return control != null && !control.IsDisposed;
		}
        /// <summary>
        /// These calls go straight to user32 and kernel32 and do not use the control lookup.
        /// FindWindow returns its handle as an int.
        /// </summary>
        [DllImport("user32.dll")]public static extern int EnumWindows(EnumWindowsCB cb, IntPtr param);
        [DllImport("user32.dll")]public static extern int FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll")]public static extern int GetWindowText(int hwnd, StringBuilder title,int nMaxCount);
        [DllImport("kernel32.dll")]public static extern int GlobalAddAtom(string atomString);
        [DllImport("kernel32.dll")]public static extern int GlobalDeleteAtom(int atom);
    
		public static IntPtr objectToWindow(Object @object)
		{
			// The toolkit is asked first; ToolkitCLR gives a Control's Handle, or zero for any
			// other object. Its result is unboxed as an IntPtr.
			IntPtr window = (IntPtr)(Toolkit.getInstance().window(@object));
			if (window.Equals(IntPtr.Zero))
			{
				// Only when the toolkit gives zero are numeric forms tried. For example, Integer
				// 1234 or the string "1234" become handle 1234. Any other type stays zero, which
				// callers treat as no window.
				if (@object is Integer)
				{
					window = new IntPtr(((Integer)@object).intValue());
				}
				else if (@object is Long)
				{
					window = new IntPtr(((Long)@object).longValue());
				}
				else if (@object is String)
				{
					// The string must parse as a decimal int.
					window = new IntPtr(Integer.valueOf((String)@object).intValue());
				}
				else if (@object is IntPtr)
				{
					window = (IntPtr) @object;
				}
			}
			return window;
		}

		public static String windowToString(Object window)
		{
            IntPtr hWnd = WindowingUtil.objectToWindow(window);
            // The text is the handle's decimal value, so stringToWindow turns it back into the
            // same handle.
            return hWnd.ToString();
		}

		public static Object stringToWindow(String @string)
		{
			return WindowingUtil.objectToWindow(@string);
		}

		public static int windowToInt(Object window)
		{
            IntPtr hWnd = WindowingUtil.objectToWindow(window);
			return hWnd.ToInt32();
		}

		public static Object intToWindow(int integer)
		{
			return WindowingUtil.objectToWindow(new Integer(integer));
		}

		/// <summary>
		/// Both the child and the parent must resolve to live controls before reparenting happens.
		/// If the parent does not resolve, the child keeps its current parent and only the style is
		/// rewritten. Because SetWindowLong ignores the child and pop-up bits, the style calls
		/// re-apply visibility, enabled state and form border from the current mask.
		/// </summary>
		public static void setParent(Object window, Object parent)
		{
			IntPtr child = WindowingUtil.objectToWindow(window);
			if (!child.Equals(IntPtr.Zero)  && IsWindow(child))
			{
				IntPtr newParent = WindowingUtil.objectToWindow(parent);
				if (!newParent.Equals(IntPtr.Zero) && IsWindow(newParent))
				{
					SetParent(child, newParent);
					WindowingUtil.setStyle(child, WS_POPUP, false);
					WindowingUtil.setStyle(child, WS_CHILD, true);
				}
				else
				{
					WindowingUtil.setStyle(child, WS_POPUP, true);
					WindowingUtil.setStyle(child, WS_CHILD, false);
				}
			}
		}

		public static void enableWindow(Object window, bool enable)
		{
			IntPtr hWnd = WindowingUtil.objectToWindow(window);
			if (!hWnd.Equals(IntPtr.Zero))
			{
				// The earlier enabled state that EnableWindow returns is discarded.
				EnableWindow(hWnd, enable);
			}
		}

		public static void setState(Object window, String state)
		{
            IntPtr hWnd = WindowingUtil.objectToWindow(window);
			if (!hWnd.Equals(IntPtr.Zero))
			{
				// The match ignores case. Any other text, "normal" included, restores the window.
				// Each branch also makes the window visible.
				if (state.Equals("minimized", StringComparison.OrdinalIgnoreCase))
				{
					ShowWindow(hWnd, SW_SHOWMINIMIZED);
				}
				else if (state.Equals("maximized", StringComparison.OrdinalIgnoreCase))
				{
					ShowWindow(hWnd, SW_SHOWMAXIMIZED);
				}
				else
				{
                    ShowWindow(hWnd, SW_SHOWNORMAL);
				}
			}
		}

		public static void setVisible(Object window, bool visible)
		{
			IntPtr hWnd = WindowingUtil.objectToWindow(window);
			if (!hWnd.Equals(IntPtr.Zero))
			{
				ShowWindow(hWnd, visible ? SW_SHOW : SW_HIDE);
			}
		}

		public static void setPosition(Object window, int[] position)
		{
			IntPtr hWnd = WindowingUtil.objectToWindow(window);
			if (!hWnd.Equals(IntPtr.Zero))
			{
				// The array is read as x, y, width, height, and missing entries count as 0.
				int x = position.Length > 0 ? position[0] : 0;
				int y = position.Length > 1 ? position[1] : 0;
				int width = position.Length > 2 ? position[2] : 0;
				int height = position.Length > 3 ? position[3] : 0;
				// A width or height below 1 falls back to 800 by 600. For example, {10, 20} moves
				// the window to (10, 20) with size 800 by 600.
				width = width >= 1 ? width : 800;
				height = height >= 1 ? height : 600;
				MoveWindow(hWnd, x, y, width, height, true);
			}
		}

		public static void setTopMost(Object window)
		{
			IntPtr hWnd = WindowingUtil.objectToWindow(window);
			if (!hWnd.Equals(IntPtr.Zero))
			{
                // Here HWND_TOPMOST only brings the control to the front, as HWND_TOP does.
                // SetForegroundWindow then activates the containing form.
                SetWindowPos(hWnd, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);
                SetForegroundWindow(hWnd);
			}
		}

		public static void bringToFront(Object window)
		{
			IntPtr hWnd = WindowingUtil.objectToWindow(window);
			if (!hWnd.Equals(IntPtr.Zero))
			{
				SetWindowPos(hWnd, HWND_TOP, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);
			}
		}

		public static void sendToBack(Object window)
		{
			IntPtr hWnd = WindowingUtil.objectToWindow(window);
			if (!hWnd.Equals(IntPtr.Zero))
			{
				SetWindowPos(hWnd, HWND_BOTTOM, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);
			}
		}

		 /// <summary>
		 /// Builds the whole decoration mask from the names given, and any name left out clears its
		 /// bit. For example, {"title", "border", "sizeable"} sets the caption and thick frame and
		 /// clears the system menu and both boxes, which gives a Sizable form with no control box.
		 /// An empty array clears all of them, which gives FormBorderStyle None.
		 /// </summary>
		 public static void setDecorations(Object window, String[] decorations)
		{
            IntPtr hWnd = WindowingUtil.objectToWindow(window);
			if (!hWnd.Equals(IntPtr.Zero))
			{
				List list = new ArrayList();
				for (int index = 0; index< decorations.Length; ++index)
				{
					list.add(decorations[index]);
				}
				int style = GetWindowLong(hWnd, GWL_STYLE);
				if (list.contains("title"))
				{
					style |= WS_CAPTION;
				}
				else
				{
					style &= ~WS_CAPTION;
				}
				if (list.contains("controlBox"))
				{
					style |= WS_SYSMENU;
				}
				else
				{
					style &= ~WS_SYSMENU;
				}
				if (list.contains("maximizeBox"))
				{
					style |= WS_MAXIMIZEBOX;
				}
				else
				{
					style &= ~WS_MAXIMIZEBOX;
				}
				if (list.contains("minimizeBox"))
				{
					style |= WS_MINIMIZEBOX;
				}
				else
				{
					style &= ~WS_MINIMIZEBOX;
				}
				if (list.contains("border"))
				{
					// "sizeable" matters only together with "border". The bit that is not chosen
					// keeps the value it was read with.
					style |= list.contains("sizeable") ? WS_THICKFRAME : WS_BORDER;
				}
				else
				{
					// With a title, only the thick frame is cleared, so the WS_BORDER half of the
					// caption stays set.
					style &= list.contains("title") ? ~WS_THICKFRAME : ~(WS_BORDER | WS_THICKFRAME);
				}
				SetWindowLong(hWnd, GWL_STYLE, style);
			}
		}

		public static void setTitle(Object window, bool title)
		{
			// WS_CAPTION has two bits, so this also sets or clears WS_BORDER.
			WindowingUtil.setStyle(window, WS_CAPTION, title);
		}

		public static void setBorder(Object window, bool border)
		{
			IntPtr hWnd = WindowingUtil.objectToWindow(window);
			if (!hWnd.Equals(IntPtr.Zero))
			{
				if (border)
				{
					// If either frame bit is missing, the thick frame is turned on; WS_BORDER is
					// never set here.
					if (!WindowingUtil.getStyle(window, WS_THICKFRAME) || !WindowingUtil.getStyle(window, WS_BORDER))
					{
						WindowingUtil.setStyle(window, WS_THICKFRAME, true);
					}
				}
				else
				{
					// A form becomes borderless only if the other caption bit is also clear.
					// Otherwise SetWindowLong still maps the mask to FixedSingle.
					WindowingUtil.setStyle(window, WS_THICKFRAME, false);
					WindowingUtil.setStyle(window, WS_BORDER, false);
				}
                // With all three NO flags set, SetWindowPos changes neither z-order, location nor
                // size; the visible change comes from the style writes above.
                SetWindowPos(hWnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOZORDER | SWP_NOSIZE | SWP_NOMOVE | SWP_DRAWFRAME);
			}
		}

		public static void setSizeable(Object window, bool sizeable)
		{
			IntPtr hWnd = WindowingUtil.objectToWindow(window);
			if (!hWnd.Equals(IntPtr.Zero))
			{
				// Acts only on a window that already has a border or thick frame, and swaps one
				// for the other.
				if (WindowingUtil.getStyle(window, WS_BORDER) || WindowingUtil.getStyle(window, WS_THICKFRAME))
				{
					if (sizeable)
					{
						WindowingUtil.setStyle(window, WS_BORDER, false);
						WindowingUtil.setStyle(window, WS_THICKFRAME, true);
					}
					else
					{
						WindowingUtil.setStyle(window, WS_THICKFRAME, false);
						WindowingUtil.setStyle(window, WS_BORDER, true);
					}
                    SetWindowPos(hWnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOZORDER | SWP_NOSIZE | SWP_NOMOVE | SWP_DRAWFRAME);
				}
			}
		}

		public static void setControlBox(Object window, bool controlBox)
		{
			WindowingUtil.setStyle(window, WS_SYSMENU, controlBox);
		}

		public static void setMaximizeBox(Object window, bool maximizeBox)
		{
			WindowingUtil.setStyle(window, WS_MAXIMIZEBOX, maximizeBox);
		}

		public static void setMinimizeBox(Object window, bool minimizeBox)
		{
			WindowingUtil.setStyle(window, WS_MINIMIZEBOX, minimizeBox);
		}

		public static void setCloseBox(Object window, bool closeBox)
		{
			// Not supported
		}

		/// <summary>
		/// Reads the current mask, edits the bits and writes it back, so all other bits are kept.
		/// For example, setting WS_SYSMENU on 0x90C40000 gives 0x90CC0000.
		/// </summary>
		private static void setStyle(Object window, int style, bool set)
		{
			IntPtr hWnd = WindowingUtil.objectToWindow(window);
			if (!hWnd.Equals(IntPtr.Zero))
			{

				int ws = GetWindowLong(hWnd, GWL_STYLE);
				if (set)
				{
					ws |= style;
				}
				else
				{
					ws &= ~style;
				}

				SetWindowLong(hWnd, GWL_STYLE, ws);
			}
		}

		private static bool getStyle(Object window, int style)
		{
			bool result = false;
            IntPtr hWnd = WindowingUtil.objectToWindow(window);
			if (!hWnd.Equals(IntPtr.Zero))
			{
				// True when any of the given bits is set, which matters for the two-bit
				// WS_CAPTION. A zero handle gives false.
				result = (GetWindowLong(hWnd, GWL_STYLE) & style) != 0 ? true : false;
			}
			return result;
		}

		public static void enumerateWindows(EnumWindowsCB cb)
		{
            // The parameter passed is zero. The callback ends enumeration by returning false.
            EnumWindows(cb, default(IntPtr));
		}

		/** EnumWindows callback delegate.  Returns true iff the callback should continue enumeration */
		public delegate bool EnumWindowsCB(int hwnd, IntPtr param);
	}
}
