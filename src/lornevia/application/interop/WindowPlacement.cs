/*
 * start records a baseline position and show command, then a WorkProcedure calls Watcher.run every
 * 250 ms, which calls check. check compares the window with the baseline, updates it and tells a
 * snapshot of the listeners what changed. When the handle no longer names a window, watching stops
 * and listeners receive closed.
 */
using System;
using System.Runtime.InteropServices;
using lornevia.application.core.utilities;

namespace lornevia.application.interop
{
	/// <summary>
	/// Watches a window by its handle (one of another process, which no Control stands for):
	/// while started it looks at the window every quarter second and tells its listeners when the
	/// window moved or resized, was minimized, maximized or restored, or is gone. It also reads
	/// and sets the window's position, {x, y, width, height}.
	/// </summary>
	public class WindowPlacement
	{
		public interface Listener
		{
			void positionChanged(int[] position);

			void minimized();

			void maximized();

			void restored();

			void closed();
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct POINT
		{
			public int x;
			public int y;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct WINDOWPLACEMENT
		{
			public int length;
			public int flags;
			public int showCmd;
			public POINT ptMinPosition;
			public POINT ptMaxPosition;
			public RECT rcNormalPosition;
		}

		/// <summary>
		/// These are the showCmd values that GetWindowPlacement reports for a minimized or
		/// maximized window.
		/// </summary>
		private const int SW_SHOWMINIMIZED = 2;
		private const int SW_SHOWMAXIMIZED = 3;

		[DllImport("user32.dll")] private static extern bool IsWindow(IntPtr window);
		[DllImport("user32.dll")] private static extern bool GetWindowRect(IntPtr window, out RECT rect);
		[DllImport("user32.dll")] private static extern bool GetWindowPlacement(IntPtr window, ref WINDOWPLACEMENT placement);
		[DllImport("user32.dll")] private static extern bool MoveWindow(IntPtr window, int x, int y, int width, int height, bool repaint);

		private readonly IntPtr handle;
		private readonly java.util.List listeners;
		private WorkProcedure watch;
		/// <summary>
		/// The last position seen, which is the baseline for the next comparison; showCmd plays the
		/// same role for the window state.
		/// </summary>
		private int[] position;
		private int showCmd;

		public WindowPlacement(IntPtr handle)
		{
			this.handle = handle;
			this.listeners = new java.util.ArrayList();
			this.watch = null;
		}

		public virtual void addListener(Listener listener)
		{
			// Duplicates are ignored, so a listener is never told twice about the same change.
			if (!listeners.contains(listener))
			{
				listeners.add(listener);
			}
		}

		public virtual void removeListener(Listener listener)
		{
			listeners.remove(listener);
		}

		/// <summary>
		/// Starts watching from the window's present position and state.
		/// </summary>
		public virtual void start()
		{
			// A second start while watching does nothing and does not refresh the baseline.
			if (watch == null)
			{
				position = getPosition();
				showCmd = getShowCommand();
				watch = new WorkProcedure(new Watcher(this), 250);
				watch.active(true);
			}
		}

		public virtual void stop()
		{
			if (watch != null)
			{
				watch.active(false);
				watch = null;
			}
		}

		public virtual int[] getPosition()
		{
			RECT rect;
			GetWindowRect(handle, out rect);
			// Corners become width and height: left 100 and right 900 give a width of 800.
			return new int[] { rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top };
		}

		public virtual void setPosition(int[] position)
		{
			// The array is read as {x, y, width, height}, the same layout getPosition returns, and
			// needs at least 4 entries.
			MoveWindow(handle, position[0], position[1], position[2], position[3], true);
		}

		private int getShowCommand()
		{
			WINDOWPLACEMENT placement = new WINDOWPLACEMENT();
			// Win32 requires length to be set to the structure's size before GetWindowPlacement is
			// called.
			placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
			GetWindowPlacement(handle, ref placement);
			return placement.showCmd;
		}

		private void check()
		{
			// Working from a copy lets listeners add or remove listeners during their callbacks.
			Listener[] current = (Listener[]) listeners.toArray(new Listener[0]);
			if (!IsWindow(handle))
			{
				// Stopping first ensures no further checks run after closed is reported.
				stop();
				for (int i = 0; i < current.Length; i++)
				{
					current[i].closed();
				}
				return;
			}
			int[] now = getPosition();
			if (now[0] != position[0] || now[1] != position[1] || now[2] != position[2] || now[3] != position[3])
			{
				position = now;
				for (int i = 0; i < current.Length; i++)
				{
					// Each listener gets its own copy, so changing it cannot alter the baseline or
					// another listener's array.
					current[i].positionChanged((int[]) now.Clone());
				}
			}
			int command = getShowCommand();
			if (command != showCmd)
			{
				showCmd = command;
				for (int i = 0; i < current.Length; i++)
				{
					if (command == SW_SHOWMINIMIZED)
					{
						current[i].minimized();
					}
					else if (command == SW_SHOWMAXIMIZED)
					{
						current[i].maximized();
					}
					else
					{
						// Every other show command counts as restored, for example a change from 3
						// to the normal state.
						current[i].restored();
					}
				}
			}
		}

		private class Watcher : WorkProcedure.Listener
		{
			private readonly WindowPlacement owner;

			public Watcher(WindowPlacement owner)
			{
				this.owner = owner;
			}

			public virtual void run(WorkProcedure sender)
			{
				owner.check();
			}
		}
	}
}
