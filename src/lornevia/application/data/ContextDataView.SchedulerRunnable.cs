/*
 * Timer callback for one load step: it advances the owner only if unschedule has not cleared
 * posted since the step was queued.
 */
namespace lornevia.application.data
{
	public partial class ContextDataView
	{
		public class SchedulerRunnable : java.lang.Runnable
		{
			private ContextDataView owner;
			
			public virtual void run()
			{
				if (owner.posted)
				{
					owner.posted = false;
					owner.advanceInternal(false);
				}
			}
			
			public SchedulerRunnable(ContextDataView owner)
			{
				this.owner = owner;
			}
		}
	}
}
