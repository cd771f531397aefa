/*
 * Fires a listener once after a delay, unless cancel was called first. The wrapper never runs the
 * job itself: the listener receives the wrapper and can fetch the job through job().
 */
namespace lornevia.c4.utilities
{
	using java.lang;
	using System;
	using System.Threading;

	public class TimerWrapper
	{
		private TimerWrapper.Listener listener;
		private Runnable runnable;
		private Timer timer;
		private bool cancelled;

		public TimerWrapper(Runnable job, Int32 delay, TimerWrapper.Listener listener)
		{
			this.listener = listener;
			this.runnable = job;

			// A period of -1 means the timer never repeats. The state argument is not read by run.
			this.timer = new Timer(new TimerCallback(this.run), this, delay, -1);
			this.cancelled = false;
		}

		public virtual Runnable job()
		{
			return this.runnable;
		}

		public virtual void cancel()
		{
			this.cancelled = true;
		}

 		// The threading timer must return void so we can't extend Runnable.
		private void run(Object wrapper)
		{
			if (!this.cancelled)
			{
				if (this.listener != null)
				{
					this.listener.fired(this);
				}
			}
		}

		public interface Listener
		{
			void fired(TimerWrapper timerWrapper);
		}
	}
}
