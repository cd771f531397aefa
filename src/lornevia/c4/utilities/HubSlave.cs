/*
 * Runs the hub for a process that talks to the master over a single conversation. It announces its
 * own local entities to the master. When the master replies with a Register carrying an assigned
 * address, it starts a listening channel there to serve the local object. Registers for other
 * entities are only recorded and later reached through getEntity. Unregistering goes through the
 * master, whose reply does the actual removal, and losing the conversation drops every entity.
 */
using System;
using java.util;

namespace lornevia.c4.utilities
{
	
	/// <summary>* Hub in multi-machine configurations.
	/// </summary>
	public partial class HubSlave:Hub
	{
		
		private const int NUM_RETRIES = 50;
		private const int RETRY_SLEEP = 200;
		
		private static System.String hostName;
		
		/// <summary>
		/// The single conversation with the master; null while disconnected.
		/// </summary>
		private System.String conversation;
		/// <summary>
		/// Entities hosted by this process, keyed by guid; they are re-announced whenever a
		/// conversation starts.
		/// </summary>
		private java.util.Map local;
		/// <summary>
		/// Set by kill; while set, conversationEnded leaves the entity map and listeners alone, and
		/// a second kill throws.
		/// </summary>
		private bool dying;
		
		public HubSlave()
		{
			conversation = null;
			local = new java.util.HashMap();
			dying = false;
			connect();
		}
		
		public virtual void  killLocals()
		{
			lock (local)
			{
				java.util.Iterator locals = local.values().iterator();
				while (locals.hasNext())
				{
					Hub.Entity entity = (Hub.Entity) locals.next();
					entity.stop();
				}
				local.clear();
			}
		}
		
		/// <summary>
		/// Rejects unknown guids, makes sure the channel is up, then asks the master; the entity
		/// stays registered until the master's Unregister arrives.
		/// </summary>
		override public void unregister(System.String guid)
		{
			lock (entities)
			{
				if (!entities.containsKey(guid))
				{
					throw new java.lang.IllegalArgumentException("Specified entity [" + guid + "] not registered with hub.");
				}
			}
			connect();
			say(conversation, Hub.Request.Unregister, new System.String[]{guid});
		}
		
		override public void  kill()
		{
			if (dying)
			{
				throw new java.lang.IllegalStateException("HubSlave already dying!");
			}
			dying = true;
			killLocals();
			base.kill();
		}
		
		/// <summary>
		/// A second conversation throws, because a slave talks to only one master.
		/// </summary>
		public override void  conversationStarted(System.String conversation)
		{
			base.conversationStarted(conversation);
			if (this.conversation != null)
			{
				throw new java.lang.IllegalStateException("Non-master hub received >1 conversations.");
			}
			this.conversation = conversation;
			lock (local)
			{
				java.util.Iterator locals = local.values().iterator();
				while (locals.hasNext())
				{
					Hub.Entity entity = (Hub.Entity) locals.next();
					say(this.conversation, Hub.Request.Register, entity.toArguments());
				}
			}
		}
		
		public override void  conversationEnded(System.String conversation)
		{
			base.conversationEnded(conversation);
			if (this.conversation != null)
			{
				this.conversation = null;
				if (!dying)
				{
					killLocals();
					java.util.List deadGuids = null;
					lock (entities)
					{
						deadGuids = new ArrayList((java.util.Collection) entities.keySet());
						entities.clear();
					}
					java.util.Iterator iter = deadGuids.iterator();
					while (iter.hasNext())
					{
						System.String guid = (System.String) iter.next();
						raiseUnregisteredEvent(guid);
					}
				}
			} // else no-op
		}
		
		/// <summary>
		/// Always replies with an empty string. For a guid hosted here, the entity adopts the
		/// master's address and a non-initiator channel is started there to serve its object; for
		/// any other guid only the record is stored. The lock order, local then entities, matches
		/// respondToUnregister and must stay the same in both.
		/// </summary>
		public override System.String respondToRegister(System.String conversation, System.String[] arguments)
		{
			System.String response = "";
			System.String guid = arguments[0];
			System.String type = arguments[1];
			System.String name = arguments[2];
			System.String connect = arguments[3];
			bool contains = false;
			lock (entities)
			{
				contains = entities.containsKey(guid);
			}
			if (!contains)
			{
				lock (local)
				{
					if (local.containsKey(guid))
					{
						Hub.Entity entity = (Hub.Entity) local.get(guid);
						entity.setConnect(connect);
						lock (entities)
						{
							entities.put(guid, entity);
						}
						Channel channel = ChannelFactory.getInstance().create();
						channel.setInitiator(false);
						channel.setName(entity.getName());
						channel.start(entity.getConnect());
						entity.setHouse(new ProxyHouse(entity.getObject(), guid, channel));
					}
					else
					{
						lock (entities)
						{
							entities.put(guid, new Hub.Entity(this, guid, type, name, connect, this.conversation));
						}
					}
				}
				raiseRegisteredEvent(guid);
			} // else no-op
			return response;
		}
		
		/// <summary>
		/// Removes the entity from both maps and stops its channel if it has one, then notifies
		/// listeners.
		/// </summary>
		public override System.String respondToUnregister(System.String conversation, System.String[] arguments)
		{
			System.String response = "";
			System.String guid = arguments[0];
			bool contains = false;
			lock (entities)
			{
				contains = entities.containsKey(guid);
			}
			if (contains)
			{
				lock (local)
				{
					Hub.Entity entity = null;
					lock (entities)
					{
						entity = (Hub.Entity) entities.remove(guid);
					}
					if (local.containsKey(guid))
					{
						local.remove(guid);
					}
					entity.stop();
				}
				raiseUnregisteredEvent(guid);
			} // else no-op
			return response;
		}
	}
}
