namespace lornevia.imaging.hardcopy
{
	using lornevia.toolkit.hardcopy;

	public sealed partial class PrinterManager
	{
		/// <summary>
		/// Sets how often, in milliseconds, resuming suspended printers is tried; 0 turns it off.
		/// The schedule restarts, and runs only while printers wait to be resumed.
		/// </summary>
		public void setResumeInterval(int interval)
		{
			resumeInterval = interval;
			if (resumeTimer != null)
			{
				resumeTimer.cancel();
				resumeTimer = null;
				resumeTask = null;
			}
			if (interval > 0 && suspendedPrinters.size() > 0)
			{
				resumeTimer = new java.util.Timer(true);
				resumeTask = new ResumerTask(this);
				resumeTimer.schedule(resumeTask, interval, interval);
			}
		}

		private void firePrinterSuspended(Device prn, System.String reason)
		{
			if (multicaster == null)
				return;
			foreach (Listener listener in multicaster.invocations())
				listener.printerSuspended(prn.printer(), reason);
		}

		private void firePrinterOperatorInfo(Device prn, System.String message)
		{
			if (multicaster == null)
				return;
			foreach (Listener listener in multicaster.invocations())
				listener.printerOperatorInfo(prn.printer(), message);
		}

		private void firePrinterStatusChange(Device prn)
		{
			if (multicaster == null)
				return;
			foreach (Listener listener in multicaster.invocations())
				listener.printerStatusChange(prn.printer());
		}

		private void fireJobFinish(Device prn, int id)
		{
			if (multicaster == null)
				return;
			foreach (Listener listener in multicaster.invocations())
				listener.jobFinish(prn.printer(), id);
		}

		private partial class ResumerTask
		{
			/// <summary>
			/// Tries to resume every printer waiting for it, once; a printer that fails again is
			/// queued anew by its error event.
			/// </summary>
			public override void run()
			{
				lock (manager.suspendedPrinters)
				{
					for (int i = 0; i < manager.suspendedPrinters.size(); i++)
					{
						try
						{
							((Printer) manager.suspendedPrinters.get(i)).resume();
						}
						catch (System.Exception e)
						{
							logger.warn("resume failed (" + com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e) + ")");
						}
					}
					manager.suspendedPrinters.clear();
					cancel();
				}
			}
		}
	}
}
