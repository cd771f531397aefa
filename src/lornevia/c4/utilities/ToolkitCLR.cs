namespace lornevia.c4.utilities
{
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.Drawing;
	using java.util;
	using java.lang;

	/** Windows.Forms based Toolkit implementation. */
	public partial class ToolkitCLR : Toolkit
	{
		private static readonly UInt32 STRING_MESSAGE_START;
		private static readonly UInt32 STRING_MESSAGE_END;

		private static readonly UInt32 PM_NOREMOVE = 0x0000;
		private static readonly UInt32 PM_REMOVE = 0x0001;

		private const String NAME = "Forms.Window.Toolkit";
		private ToolkitCLR.DispatchDelegate dispatchDelegate;
		private List jobs;
		private static readonly Control peer;
		private static Form hostForm = null;

		[DllImport("user32.dll")]
		private static extern bool PeekMessage(MSG lpMsg, IntPtr hWnd, UInt32 wMsgFilterMin, UInt32 wMsgFilterMax, UInt32 wRemoveMsg);
		[DllImport("user32.dll")]
		private static extern IntPtr DispatchMessage(MSG lpMsg);

		public ToolkitCLR()
		{
			this.dispatchDelegate = new DispatchDelegate(dispatch);
			this.jobs = new ArrayList();
		}

		public override String name()
		{
			return NAME;
		}

		public override void yield()
		{
			// DoEvents only runs on the thread that owns peer. From any other thread, yield does
			// nothing.
			if (!peer.InvokeRequired)
			{
				Application.DoEvents();
			}
		}

		/** This method knows about the Visual Basic String Message range and does
		 * not dispatch those messages. */
		public override void yield(int events)
		{
			// This method does not dispatch Visual Basic string messages.
			// This could cause the GUI to hang while waiting for a Visual Basic
			// server to respond to a message.

			if (!peer.InvokeRequired)
			{
				// Get all messages in the queue
				MSG message = new MSG();
				message.hWnd = IntPtr.Zero;
				message.message = 0;
				message.wParam = IntPtr.Zero;
				message.lParam = IntPtr.Zero;
				message.time = 0;
				message.pt.X = 0;
				message.pt.Y = 0;

				// Filter out VB Message IDs (so we don't dispatch Message Boxes etc.)
				// Without user32 (Mono) the posted jobs, which Windows delivers in this message
				// range, are dispatched directly.
				if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				{
					this.dispatch();
				}
				else while (PeekMessage(message, IntPtr.Zero, 0xC000, 0xFFFF, PM_REMOVE))
				{
					DispatchMessage(message);
				}
			}
		}

		public override void post(Runnable job)
		{
			// jobs is reached from several threads, so every add and remove holds its lock.
			lock(this.jobs)
			{
				this.jobs.add(job);
			}
			// From another thread the dispatch is marshalled onto peer's thread. Before peer has a
			// handle, the job stays in jobs and nothing is invoked now.
			if (peer.InvokeRequired)
			{
				// Dispatching jobs on the UI thread.
				if (peer.IsHandleCreated)
				{
					peer.BeginInvoke(this.dispatchDelegate);
				}
			}
			else
			{
				this.dispatch();
			}
		}

		public override bool unpost(Runnable job)
		{
			// Returns true only when the job was still in jobs.
			bool found = false;
			lock(this.jobs)
			{
				if (this.jobs.contains(job))
				{
					this.jobs.remove(job);
					found = true;
				}
			}
			return found;
		}

		public override void message(String caption, String message)
		{
			MessageBox.Show(message, caption);
		}

		/**
		 * Launch the application event loop.
		 */
		public override void start()
		{
			// Application.Run with no form runs until Application.Exit, which stop() calls.
			Application.Run();
		}

		/**
		 * Stop the application event loop.
		 */
		public override void stop()
		{
			Application.Exit();
		}

		public override Object window(Object @object)
		{
			IntPtr pointer = IntPtr.Zero;
			// Only a Control maps to a handle; anything else yields IntPtr.Zero. Reading Handle
			// creates the handle if it does not exist yet.
			if (@object is Control)
			{
				pointer = ((Control) @object).Handle;
			}
			return pointer;
		}

		public override String getImplementation()
		{
			return null;
		}

		public override int getHostWindow()
		{
			// The host form is created and shown on the first call, then reused by every later
			// call.
			if (hostForm == null)
			{
				hostForm = new Form();
				hostForm.Show();
			}
			return hostForm.Handle.ToInt32();
		}

		/// <summary>
		/// The sequential layout follows the field order of the native MSG structure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class MSG
		{
			public IntPtr hWnd;
			public int message;
			public IntPtr wParam;
			public IntPtr lParam;
			public int time;
			public Point pt;
		}

		private delegate bool DispatchDelegate();
	}
}
