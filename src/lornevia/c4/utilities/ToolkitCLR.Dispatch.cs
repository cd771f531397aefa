namespace lornevia.c4.utilities
{
	using System;
	using global::System.Windows.Forms;
	using java.lang;

	public partial class ToolkitCLR
	{
		/// <summary>
		/// The peer control belongs to the thread that first uses the toolkit; its handle is made
		/// at once so that jobs posted from other threads can be invoked onto that thread.
		/// STRING_MESSAGE_START..END is the range of registered (string) window messages.
		/// </summary>
		static ToolkitCLR()
		{
			STRING_MESSAGE_START = 0xC000;
			STRING_MESSAGE_END = 0xFFFF;
			peer = new Control();
			IntPtr handle = peer.Handle;
		}

		/// <summary>
		/// Runs the posted jobs in the order they were posted, on peer's thread. A job may yield,
		/// which dispatches the jobs after it from inside it.
		/// </summary>
		private bool dispatch()
		{
			bool dispatched = false;
			Runnable job;
			do
			{
				job = null;
				lock(this.jobs)
				{
					if (this.jobs.size() > 0)
					{
						job = (Runnable) this.jobs.remove(0);
					}
				}
				if (job != null)
				{
					// A failing job is logged, so the jobs after it still run.
					try
					{
						job.run();
					}
					catch (global::System.Exception e)
					{
						Logger.getRootLogger().log("error", "ToolkitCLR.dispatch(): job threw an exception (" + e + ").");
					}
					dispatched = true;
				}
			} while (job != null);
			return dispatched;
		}
	}
}
