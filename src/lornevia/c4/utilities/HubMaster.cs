/*
 * Serves as the central hub. It listens for conversations at the master connect address and gives
 * each newly registered entity a connect address built from the requester's address plus a port
 * taken from a fixed pool. It broadcasts every registration and unregistration to all
 * conversations. Ports return to the pool when an entity is unregistered, whether on request or
 * because the conversation that registered it ended. A new conversation is sent the whole current
 * registry so it catches up.
 */
using System;
using java.util;

namespace lornevia.c4.utilities
{
	
	/// <summary>* Hub in single machine configurations.
	/// </summary>
	public class HubMaster:Hub
	{
		private System.String masterConnect;
		private int[] portRange;
		private java.util.List availablePorts;
		
		public HubMaster()
		{
			System.String[] hubConnectsRaw = StringUtil.split(Configuration.get(HUB_CONNECTS_PROPERTY, HUB_CONNECTS_DEFAULT), "-");
			masterConnect = getMasterConnect();
			// "4411-4433" splits into 4411 and 4433; the loop below fills the pool with both ends
			// included.
			portRange = new int[]{java.lang.Integer.parseInt(hubConnectsRaw[0]), java.lang.Integer.parseInt(hubConnectsRaw[1])};
			availablePorts = new ArrayList();
			for (int i = portRange[0]; i <= portRange[1]; i++)
			{
				availablePorts.add(new java.lang.Integer(i));
			}
			connect();
		}
		
		/// <summary>
		/// The master only answers requests from other hubs, so local register and unregister calls
		/// always throw.
		/// </summary>
		override public System.String register(System.Object entity, System.String name, System.String guid)
		{
			throw new java.lang.UnsupportedOperationException("Master does not handle register requests.");
		}
		
		override public void  unregister(System.String guid)
		{
			throw new java.lang.UnsupportedOperationException("Master does not handle unregister requests.");
		}
		
		public override void  connect()
		{
			if (!isActive())
			{
				channel.setInitiator(false);
				channel.setName("Master");
				channel.start(masterConnect);
			}
		}
		
		/// <summary>
		/// Entities are copied under the lock and sent outside it, so sends never hold the map
		/// lock.
		/// </summary>
		public override void  conversationStarted(System.String conversation)
		{
			base.conversationStarted(conversation);
			java.util.List working = null;
			lock (entities)
			{
				working = new ArrayList(entities.values());
			}
            java.util.Iterator iter = working.iterator();
            while (iter.hasNext())
			{
				Hub.Entity entity = (Hub.Entity) iter.next();
				say(conversation, Hub.Request.Register, entity.toArguments());
			}
		}
		
		/// <summary>
		/// Every entity registered over the ended conversation is dropped and its port freed; the
		/// null preference broadcasts each unregistration to all remaining conversations.
		/// </summary>
		public override void  conversationEnded(System.String conversation)
		{
			base.conversationEnded(conversation);
			java.util.List working = null;
			lock (entities)
			{
				working = new ArrayList(entities.values());
			}
			
            java.util.Iterator iter = working.iterator();
			while (iter.hasNext())
			{
				Hub.Entity entity = (Hub.Entity) iter.next();
				if (entity.getConversation().Equals(conversation))
				{
					unregisterEntity(entity, null);
				}
			}
		}
		
		/// <summary>
		/// Returns the entity's connect address, or an empty string when the pool is exhausted. A
		/// guid that is already known returns its existing address. A new guid takes the first port
		/// in the pool, so requester address "hostA" and port 4411 become "hostA:4411". The entity
		/// is then announced to the requester first and to all others after.
		/// </summary>
		public override System.String respondToRegister(System.String conversation, System.String[] arguments)
		{
			System.String response = "";
			Hub.Entity entity = null;
			System.String guid = arguments[0];
			System.String type = arguments[1];
			System.String name = arguments[2];
			System.String connect = arguments[3];
			lock (entities)
			{
				if (entities.containsKey(guid))
				{
					entity = (Hub.Entity) entities.get(guid);
				}
			} // else not there, ignore 
			if (entity == null)
			{
				java.lang.Integer port = null;
				lock (availablePorts)
				{
					if (availablePorts.size() > 0)
					{
						port = (java.lang.Integer) availablePorts.remove(0);
					}
				} // else no more ports :-(
				if (port != null)
				{
					entity = new Hub.Entity(this, guid, type, name, connect + ":" + port.ToString(), conversation);
					lock (entities)
					{
						entities.put(guid, entity);
					}
					say(Hub.Request.Register, entity.toArguments(), conversation);
					raiseRegisteredEvent(guid);
				}
				else
				{
					logger.log("error", "Ran out of ports for [" + type + ", " + name + "].");
				}
			} // else alrady there, no-op
			if (entity != null)
			{
				response = entity.getConnect();
			}
			return response;
		}
		
		/// <summary>
		/// Replies with the guid when the entity existed, otherwise with an empty string.
		/// </summary>
		public override System.String respondToUnregister(System.String conversation, System.String[] arguments)
		{
			System.String response = "";
			System.String guid = arguments[0];
			Hub.Entity entity = null;
			lock (entities)
			{
				if (entities.containsKey(guid))
				{
					entity = (Hub.Entity) entities.get(guid);
				} // else not there, ignore
			}
			if (entity != null)
			{
				unregisterEntity(entity, entity.getConversation());
				response = guid;
			} // else no-op
			return response;
		}
		
		/// <summary>
		/// The port is the part after the colon, or the whole string when there is none, and it
		/// goes back on the end of the pool. The map removal and the listener event both happen
		/// before the broadcast.
		/// </summary>
		private void  unregisterEntity(Hub.Entity entity, System.String conversation)
		{
			System.String[] connectParts = StringUtil.split(entity.getConnect(), ":");
			java.lang.Integer port = new java.lang.Integer(connectParts[(connectParts.Length > 1?1:0)]);
			lock (availablePorts)
			{
				availablePorts.add(port);
			}
            lock (entities)
                entities.remove(entity.getGuid());

			raiseUnregisteredEvent(entity.getGuid());
			say(Hub.Request.Unregister, new System.String[]{entity.getGuid()}, conversation);
		}
	}
}
