using System;
using java.util;

namespace lornevia.c4.utilities
{
	public partial class HubSlave
	{
		/// <summary>
		/// Opens the conversation with the master, trying NUM_RETRIES times RETRY_SLEEP ms apart
		/// while the master is not (yet) listening. Without a master the hub stays inactive.
		/// </summary>
		public override void connect()
		{
			if (!isActive())
			{
				System.String masterConnect = getMasterConnect();
				if (hostName == null)
				{
					// Entities hosted here are reached at the master's loopback address when the
					// master is on this machine, else at this machine's name.
					int index = masterConnect.LastIndexOf(':');
					System.String masterHost = index >= 0 ? masterConnect.Substring(0, index) : "127.0.0.1";
					hostName = (masterHost.Equals("127.0.0.1") || masterHost.Equals("localhost")) ? masterHost : System.Net.Dns.GetHostName();
				}
				for (int i = 0; !isActive() && i < NUM_RETRIES; i++)
				{
					try
					{
						channel.setInitiator(true);
						channel.setName("Slave");
						channel.start(masterConnect);
					}
					catch (System.Exception e)
					{
						logger.log("trace", "connect(): Master [" + masterConnect + "] not reached (" + e.Message + "), attempt " + (i + 1) + ".");
						System.Threading.Thread.Sleep(RETRY_SLEEP);
					}
				}
				if (!isActive())
				{
					logger.log("error", "connect(): Could not reach the master hub at [" + masterConnect + "].");
				}
			}
		}

		/// <summary>
		/// Keeps the entity as a local one and asks the master to register it; the master's
		/// Register broadcast gives it its connect, where respondToRegister then serves it.
		/// </summary>
		public override System.String register(System.Object entity, System.String name, System.String guid)
		{
			connect();
			Hub.Entity record = new Hub.Entity(this, guid, com.ms.vjsharp.lang.ObjectImpl.getClass(entity).getName(), name, hostName, conversation);
			record.setObject(entity);
			lock (this.local)
			{
				this.local.put(guid, record);
			}
			System.String current = conversation;
			if (current != null)
			{
				say(current, Hub.Request.Register, record.toArguments());
			} // else conversationStarted() registers it
			return guid;
		}
	}
}
