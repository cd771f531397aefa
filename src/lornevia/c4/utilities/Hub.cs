/*
 * Acts as the shared registry of named entities reached over a Channel, built as a process-wide
 * singleton that is a HubMaster or a HubSlave depending on a static flag set before first access.
 * Channel callbacks arrive through HubChannelHandler. hear decodes each message and passes its
 * arguments to the subclass's respondToRegister or respondToUnregister. The entities map, keyed by
 * guid, is always read or changed under its own lock, and the listener list under its own.
 * Listeners learn of registrations, unregistrations and conversations through the raise and
 * conversation methods.
 */
using System;
using java.util;

namespace lornevia.c4.utilities
{
	
	/// <summary>* Coordinates startup and adds/removes entities between stages.
	/// </summary>
	public abstract partial class Hub
	{
		/// <summary>
		/// Configuration keys: the first names the master's connect address, the second an
		/// inclusive port range written "low-high" that HubMaster splits on the dash; the range
		/// default yields 23 ports, 4411 through 4433.
		/// </summary>
		public const System.String HUB_CONNECT_PROPERTY = "lornevia.c4.Hub.Connect";
		public const System.String HUB_CONNECTS_PROPERTY = "lornevia.c4.Hub.Ports";
		
		public const System.String HUB_CONNECT_DEFAULT = "4477";
		public const System.String HUB_CONNECTS_DEFAULT = "4411-4433";
		
		/// <summary>
		/// Typed seed for toArray so that getEntities returns a String array rather than an Object
		/// array.
		/// </summary>
		public static readonly System.String[] EMPTY_STRING_ARRAY = new System.String[0];
		
		public Logger logger;
		public Channel channel;
		public java.util.Map entities;
		
		public static System.String connectOverride;
		public java.util.List listeners;

		/// <summary>
		/// The handler is created first because the new channel is given it below; subclass
		/// constructors then call connect(), after all these fields exist.
		/// </summary>
		public Hub()
		{
			handler = new HubChannelHandler(this);
			logger = new Logger(this.GetType().FullName);
			channel = ChannelFactory.getInstance().create();
			entities = new java.util.HashMap();
			listeners = new java.util.ArrayList();
			channel.setHandler(handler);
		}

        private readonly Channel.ChannelHandler handler;

        public abstract System.String register(System.Object entity, System.String name, System.String guid);

        public abstract void unregister(System.String guid);

        public abstract void connect();

        public abstract System.String respondToRegister(System.String conversation, System.String[] arguments);

        public abstract System.String respondToUnregister(System.String conversation, System.String[] arguments);
		
		/// <summary>
		/// Both statics are read only on the first getInstance call, so their setters throw once
		/// the instance exists rather than silently doing nothing.
		/// </summary>
		private static bool isMaster;
        private static Hub instance;
		
		public static void  setConnect(System.String connect)
		{
            if (Hub.instance != null)
			{
				throw new java.lang.IllegalStateException("Can only set connect override before hub singleton accessed.");
			}
			Hub.connectOverride = connect;
		}
		
		public static void  setIsMaster(bool isMaster)
		{
            if (Hub.instance != null)
			{
				throw new java.lang.IllegalStateException("Hub.setIsMaster() will have no effect as instance has been created.");
			}
			Hub.isMaster = isMaster;
		}
		
		/// <summary>
		/// Builds the singleton on first call only; later calls return the same object whatever
		/// isMaster holds, and the chosen subclass's constructor starts the channel straight away.
		/// </summary>
		public static Hub getInstance()
		{
            if (Hub.instance == null)
			{
				if (isMaster)
				{
                    Hub.instance = new HubMaster();
				}
				else
				{
                    Hub.instance = new HubSlave();
				}
			}
            return Hub.instance;
		}
		
		public virtual void  addListener(Listener listener)
		{
			lock (listeners)
			{
				if (!listeners.contains(listener))
				{
					listeners.add(listener);
				}
			}
		}
		
		public virtual void  removeListener(Listener listener)
		{
			lock (listeners)
			{
				if (listeners.contains(listener))
				{
					listeners.remove((System.Object) listener);
				}
			}
		}
		
		public virtual bool isActive()
		{
			return channel.isActive();
		}
		
		public virtual System.String register(System.Object entity, System.String name)
		{
			return register(entity, name, Guid.generate());
		}
		
		public virtual System.String[] getEntities()
		{
            lock (entities)
			{
                return (System.String[]) entities.keySet().toArray(EMPTY_STRING_ARRAY);
			}
		}
		
		public virtual System.String getType(System.String guid)
		{
			System.String type = null;
			lock (entities)
			{
				if (entities.containsKey(guid))
				{
					type = ((Entity) entities.get(guid)).getType();
				} // else no-op
			}
			return type;
		}
		
		public virtual System.String getName(System.String guid)
		{
			System.String name = null;
			lock (entities)
			{
				if (entities.containsKey(guid))
				{
					name = ((Entity) entities.get(guid)).getName();
				} // else no-op
			}
			return name;
		}
		
		/// <summary>
		/// For an entity with no house yet, opens a channel as initiator to the entity's connect
		/// address and caches it in a ProxyHouse, so only the first lookup connects. The result is
		/// that house's head object, or null for an unknown guid. Everything runs under the
		/// entities lock, so two callers cannot open two channels for one entity.
		/// </summary>
		public virtual System.Object getEntity(System.String guid)
		{
			System.Object entityObject = null;
			lock (entities)
			{
				if (entities.containsKey(guid))
				{
					Entity entity = (Entity) entities.get(guid);
					if (entity.getHouse() == null)
					{
						Channel shortChannel = ChannelFactory.getInstance().create();
						shortChannel.setInitiator(true);
						shortChannel.setName(entity.getName());
						shortChannel.start(entity.getConnect());
						entity.setHouse(new ProxyHouse(shortChannel));
					}
					entityObject = entity.getHouse().getHead();
				}
			}
			return entityObject;
		}
		
		public virtual System.String[] getConversations()
		{
			return channel.getConversations();
		}
		
		public virtual void  kill()
		{
			channel.stop();
		}
		
        public virtual void conversationStarted(System.String conversation)
        {
			lock (listeners)
			{
				java.util.Iterator iter = this.listeners.iterator();
				while (iter.hasNext())
				{
					Listener listener = (Listener) iter.next();
					listener.conversationStarted(this, conversation);
				}
			}
		}
		
        /// <summary>
        /// Listeners are walked over a copy, so a listener that removes itself during the callback
        /// does not disturb the iteration.
        /// </summary>
        public virtual void conversationEnded(System.String conversation)
        {
			lock (listeners)
			{
				java.util.List working = new java.util.ArrayList((java.util.Collection) listeners);
				java.util.Iterator iter = working.iterator();
				while (iter.hasNext())
				{
					Listener listener = (Listener) iter.next();
					listener.conversationEnded(this, conversation);
				}
			}
		}
		
		/// <summary>
		/// Decodes a message as backslash-separated text in the platform default encoding. The
		/// first field must be a decimal request code and the rest become arguments. For example
		/// "1\g\t\n\h" gives code 1 (Register) with arguments g, t, n, h. Other codes, or an empty
		/// split, produce an empty reply.
		/// </summary>
		private ChannelResult hear(System.String conversation, sbyte[] message)
		{
			ChannelResult result = new ChannelResult(this);
			System.String response = "";
            System.String rawHeard = System.Text.Encoding.Default.GetString((byte[]) (System.Array) message);
			System.String[] rawArray = StringUtil.split(rawHeard, "\\");
			if (rawArray.Length > 0)
			{
				int request = java.lang.Integer.parseInt(rawArray[0]);
				// Copies every field after the code, so a message carrying only the code gives an
				// empty argument array.
				System.String[] requestArguments = new System.String[(rawArray.Length - 1)];
				for (int i = 1; i < rawArray.Length; i++)
				{
					requestArguments[i - 1] = rawArray[i];
				}
				switch (request)
				{
					
					case Request.Register: 
						response = respondToRegister(conversation, requestArguments);
						break;
					
					case Request.Unregister: 
						response = respondToUnregister(conversation, requestArguments);
						break;
					
					default: 
						break;
					
				}
			} // else no-op
			result.setMessage((sbyte[]) (System.Array) System.Text.Encoding.Default.GetBytes(response));
			return result;
		}

        /// <summary>
        /// Sends to the preferred conversation first, then to every other open conversation; a null
        /// preference simply broadcasts. With conversations A, B, C and preference B the order is
        /// B, A, C.
        /// </summary>
        public virtual void say(int request, System.String[] arguments, System.String conversationPreference)
        { 
			// send to the conversation from which we heard this requester
			if (conversationPreference != null)
			{
				say(conversationPreference, request, arguments);
			}
			// now broadcast to all the rest of the conversations
            System.String[] conversations = channel.getConversations();
			for (int i = 0; i < conversations.Length; i++)
			{
				// Skips the preferred conversation so it isn't sent the same request twice.
				if (conversationPreference == null || conversations[i] != conversationPreference)
				{
					say(conversations[i], request, arguments);
				}
			}
		}
		
        /// <summary>
        /// Listeners run while the listener lock is held, so add and remove from other threads wait
        /// until every callback returns.
        /// </summary>
        public virtual void raiseRegisteredEvent(System.String guid)
        {
			lock (listeners)
			{
				java.util.Iterator iter = this.listeners.iterator();
				while (iter.hasNext())
				{
					Listener listener = (Listener) iter.next();
					listener.entityRegistered(this, guid);
				}
			}
		}
		
		public virtual void raiseUnregisteredEvent(System.String guid)
		{
			lock (listeners)
			{
				java.util.Iterator iter = this.listeners.iterator();
				while (iter.hasNext())
				{
					Listener listener = (Listener) iter.next();
					listener.entityUnregistered(this, guid);
				}
			}
		}
		
		/// <summary>
		/// An override set through setConnect wins; otherwise the configured value is used, falling
		/// back to "4477".
		/// </summary>
		public virtual System.String getMasterConnect()
		{
			System.String connect = connectOverride;
			if (connect == null)
			{
				connect = Configuration.get(HUB_CONNECT_PROPERTY, HUB_CONNECT_DEFAULT);
			}
			return connect;
		}
		
		public sealed class Request
		{
			
			public const int Register = 1;
			public const int Unregister = 2;
			
			public Request()
			{
			}
		}
		/// <summary>
		/// One registered entity: its guid, type, name, connect address, the conversation it was
		/// registered over, and the ProxyHouse used to reach or serve it.
		/// </summary>
		public class Entity
		{
			private Hub enclosingInstance;
			private System.Object target;
			private System.String guid;
			private System.String type;
			private System.String name;
			private System.String connect;
			private System.String conversation;
			private System.String[] arguments;
			private ProxyHouse house;
			
			public Entity(Hub enclosingInstance, System.String guid, System.String type, System.String name, System.String connect, System.String conversation)
			{
				this.enclosingInstance = enclosingInstance;
				target = null;
				this.guid = guid;
				this.type = type;
				this.name = name;
				this.connect = connect;
				this.conversation = conversation;
				// The order guid, type, name, connect matches the indexes respondToRegister reads,
				// so toArguments can be sent as a Register request; this array keeps the connect
				// given here even after setConnect.
				this.arguments = new System.String[]{guid, type, name, connect};
				this.house = null;
			}
			
			public virtual System.Object getObject()
			{
				return target;
			}
			
			public virtual System.String getGuid()
			{
				return guid;
			}
			
			public virtual System.String getType()
			{
				return type;
			}
			
			public virtual System.String getName()
			{
				return name;
			}
			
			public virtual System.String getConnect()
			{
				return connect;
			}
			
			public virtual System.String getConversation()
			{
				return conversation;
			}
			
			public virtual System.String[] toArguments()
			{
				return arguments;
			}
			
			public virtual ProxyHouse getHouse()
			{
				return house;
			}
			
			public virtual void  setObject(System.Object target)
			{
				this.target = target;
			}
			
			public virtual void  setConnect(System.String connect)
			{
				this.connect = connect;
			}
			
			public virtual void  setHouse(ProxyHouse house)
			{
				this.house = house;
			}
			
			/// <summary>
			/// Stops the house's channel only when one exists; an entity never looked up or served
			/// has nothing to stop.
			/// </summary>
			public virtual void  stop()
			{
				if (house != null)
				{
					house.getChannel().stop();
				}
			}
		}
        
        public class HubChannelHandler : Channel.ChannelHandler
		{
			private Hub enclosingInstance;

			public HubChannelHandler(Hub enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual void conversationStarted(System.String conversation)
			{
                enclosingInstance.conversationStarted(conversation);
			}

            public virtual void conversationEnded(System.String conversation)
            {
                enclosingInstance.conversationEnded(conversation);
            }

			public virtual ChannelResult hear(System.String conversation, sbyte[] message)
			{
				return enclosingInstance.hear(conversation, message);
			}
		}
		
		/// <summary>
		/// Callbacks run on the thread that triggers each event, while the hub holds its listener
		/// lock.
		/// </summary>
		public interface Listener
		{
			void  entityRegistered(Hub hub, System.String guid);
			void  entityUnregistered(Hub hub, System.String guid);
			void  conversationStarted(Hub hub, System.String name);
			void  conversationEnded(Hub hub, System.String name);
		}
	}
}
