namespace lornevia.application.c4.services.util
{
	using System;

	/// <summary>
	/// The postmaster of a service: the jobs posted to it run one after another on a thread of
	/// its own (a daemon), started when it is made; stop ends that thread.
	/// </summary>
	public class ServiceMaster : lornevia.services.utility.ServiceRunner
	{
		public ServiceMaster()
		{
			java.lang.Thread thread = new java.lang.Thread(this, "ServiceMaster");
			thread.setDaemon(true);
			thread.start();
		}
	}
}
