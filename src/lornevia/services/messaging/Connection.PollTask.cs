namespace lornevia.services.messaging
{
	using System;
	using lornevia.util;

	public abstract partial class Connection
	{
		public partial class PollTask
		{
			/// <summary>
			/// Runs at the poll pace: when the bus serial has moved since the last poll, the
			/// listeners are told that messages are pending.
			/// </summary>
			public virtual void  run()
			{
				try
				{
					System.String now = (System.String) outer.query("dsb:serial()");
					if ((System.Object) now == (System.Object) outer.serial || (now != null && now.Equals(outer.serial)))
						return ;
					outer.serial = now;
					outer.relay.pending(outer);
				}
				catch (System.Exception e)
				{
					Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(outer)).error(e);
				}
			}
		}
	}
}
