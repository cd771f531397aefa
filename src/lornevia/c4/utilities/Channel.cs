/*
 * Runs a named message channel over TCP sockets. Each connection becomes a Conversation with its
 * own daemon thread and request/response queues. The conversations map, keyed by conversation
 * name, is shared between threads and guarded by locking on the map itself. Outgoing frames are
 * serialized under a lock on each conversation's output stream. Incoming requests and id-0
 * responses are handed to the shared static postmaster rather than handled on the reading thread.
 * Handler callbacks such as conversationStarted run inside Runnable wrappers that log and swallow
 * exceptions.
 */
namespace lornevia.c4.utilities
{
	using System;
	using EncodingHelper = System.Text.Encoding;
	public partial class Channel
	{
		/// <summary>
		/// Our protocol version; getProtocolVersion(conversation) returns it when the peer's
		/// version is not known.
		/// </summary>
		private const string PROTOCOL_VERSION = "1.1";
		private static readonly string[] EMPTY_CONVERSATION_ARRAY;
		private static readonly Postmaster postmaster;
		public Logger logger;
		public string name;
		public bool initiator;
		public string connect;
		public ChannelHandler handler;
		private string host;
		private int port;
		private java.net.ServerSocket socket;
		private java.lang.Thread thread;
		private long conversationId;
		/// <summary>
		/// Conversation name to Conversation; every access that iterates or looks up under
		/// contention locks on this map object.
		/// </summary>
		private java.util.Map conversations;
		public Channel()
		{
			// Defaults: the name is unique per instance only as far as GetHashCode is, initiator
			// starts true, and port -1 means no port has been set.
			logger = new Logger(GetType().FullName);
			name = "channel_" + GetHashCode();
			initiator = true;
			connect = null;
			handler = null;
			host = null;
			port = -1;
			socket = null;
			thread = null;
			conversationId = 0;
			conversations = new java.util.HashMap();
		}
		public virtual void setName(string name)
		{
			this.name = name;
			setThreadName();
		}
		public virtual string getName()
		{
			return name;
		}
		/// <summary>
		/// Changing the role of a running channel restarts it: stop, flip the flag, then start
		/// again with the stored connect string. Setting the same value does nothing, and an
		/// inactive channel just records the flag.
		/// </summary>
		public virtual void setInitiator(bool initiator)
		{
			if (this.initiator != initiator)
			{
				bool wasActive = isActive();
				if (wasActive)
				{
					stop();
				}
				this.initiator = initiator;
				if (wasActive)
				{
					start(connect);
				}
			}
		}
		public virtual bool getInitiator()
		{
			return initiator;
		}
		/// <summary>
		/// A channel counts as active while it holds a listening socket or any open conversation,
		/// so an outbound-only channel with live conversations is still active.
		/// </summary>
		public virtual bool isActive()
		{
			return socket != null || conversations.size() > 0;
		}
		public virtual void setHandler(ChannelHandler handler)
		{
			this.handler = handler;
		}
		/// <summary>
		/// Copies the key set to an array under the map lock, so callers get a snapshot they can
		/// walk without holding the lock.
		/// </summary>
		public virtual string[] getConversations()
		{
			string[] retvalConversations = null;
			object lockObject = conversations;
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				retvalConversations = (string[])conversations.keySet().toArray(EMPTY_CONVERSATION_ARRAY);
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			return retvalConversations;
		}
		public virtual string getProtocolVersion()
		{
			return PROTOCOL_VERSION;
		}
		/// <summary>
		/// Unknown conversation names fall back to our own version; a known conversation whose
		/// version field is still unset returns null.
		/// </summary>
		public virtual string getProtocolVersion(string conversation)
		{
			string retval = PROTOCOL_VERSION;
			if (conversations.containsKey(conversation))
			{
				Conversation c = (Conversation)conversations.get(conversation);
				retval = c.theirProtocolVersion();
			}
			return retval;
		}
		/// <summary>
		/// Only the lookup happens under the map lock; the send runs after release so a slow socket
		/// write does not block other threads reading the map.
		/// </summary>
		public virtual ChannelResult say(string conversation, sbyte[] message)
		{
			ChannelResult retval = null;
			Conversation c = null;
			object lockObject = conversations;
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				if (conversations.containsKey(conversation))
				{
					c = (Conversation)conversations.get(conversation);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			if (c != null)
			{
				retval = c.say(message);
			}
			else
			{
				// An unknown name is an error rather than a null result, so callers cannot mistake
				// it for a pending reply.
				throw new java.lang.IllegalArgumentException("Unknown conversation [" + conversation + "].");
			}
			return retval;
		}
		/// <summary>
		/// Does nothing until the channel thread exists. For name "hub" with no connect string the
		/// thread becomes "hub(?)". Each conversation then rebuilds its own thread name, because
		/// those names embed the channel name.
		/// </summary>
		private void setThreadName()
		{
			if (thread != null)
			{
				string tn = name + "(";
				tn += connect == null ? "?" : connect;
				tn += ")";
				thread.setName(tn);
				java.util.Iterator i;
				Conversation c;
				object lockObject = conversations;
				System.Threading.Monitor.Enter(lockObject);
				try
				{
					for (i = conversations.values().iterator(); i.hasNext(); )
					{
						c = (Conversation)i.next();
						c.refreshName();
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		/// <summary>
		/// Hands out "c_0", "c_1" and so on; the counter is read before it is incremented, so the
		/// first name uses 0.
		/// </summary>
		private string nextConversationName()
		{
			string retval = "c_" + System.Convert.ToString(conversationId);
			conversationId++;
			return retval;
		}
		private partial class Conversation
		{
			private long nextId;
			private string name;
			private string version;
			private java.net.Socket socket;
			private java.io.DataInputStream input;
			private java.io.DataOutputStream output;
			private java.lang.Thread thread;
			private MessageQueue requests;
			private MessageQueue responses;
			private java.util.Map waiting;
			private Channel innerChannel;
			/// <summary>
			/// Opens a TCP connection to host:port and passes a null name, so the private
			/// constructor waits for the peer to supply the name.
			/// </summary>
			public Conversation(Channel innerChannel, string host, int port) : this(innerChannel, null, new java.net.Socket(host, port))
			{
				this.innerChannel = innerChannel;
			}
			/// <summary>
			/// Used for an accepted socket: the conversation takes the next generated name and
			/// announces it to the peer.
			/// </summary>
			public Conversation(Channel innerChannel, java.net.Socket socket) : this(innerChannel, innerChannel.nextConversationName(), socket)
			{
				this.innerChannel = innerChannel;
			}
			/// <summary>
			/// The listener thread must be started before the name exchange. On the null-name path
			/// the loop depends on that thread to set name or clear socket, and without it the loop
			/// would never end. The thread is a daemon, so it does not keep the process alive.
			/// </summary>
			private Conversation(Channel innerChannel, string name, java.net.Socket socket)
			{
				this.innerChannel = innerChannel;
				nextId = 1;
				this.name = name;
				version = null;
				this.socket = socket;
				input = new java.io.DataInputStream(new java.io.BufferedInputStream(this.socket.getInputStream()));
				output = new java.io.DataOutputStream(this.socket.getOutputStream());
				thread = new java.lang.Thread(new ClientListener(this));
				requests = new RequestQueue(this);
				responses = new ResponseQueue(this);
				waiting = new java.util.HashMap();
				thread.setDaemon(true);
				thread.start();
				if (this.name == null)
				{
					while (this.name == null && this.socket != null)
					{
						Channel.postmaster.yieldStrMessages();
					}
				}
				else
				{
					// The name goes out as a request with id 0, encoded with the platform default
					// encoding.
					say(true, 0, (sbyte[])(object)EncodingHelper.Default.GetBytes(this.name));
				}
				refreshName();
			}
			public virtual string getName()
			{
				return name;
			}
			public virtual string ourProtocolVersion()
			{
				return PROTOCOL_VERSION;
			}
			public virtual string theirProtocolVersion()
			{
				return version;
			}
			/// <summary>
			/// Produces names like "hub_c_0(port=5000)"; getPort is the remote port of the
			/// connected socket.
			/// </summary>
			public virtual void refreshName()
			{
				if (thread != null)
				{
					thread.setName(innerChannel.name + "_" + name + "(port=" + System.Convert.ToString(socket.getPort()) + ")");
				}
			}
			/// <summary>
			/// Frame layout: a 2-byte char ('&gt;' request, '&lt;' response), an 8-byte id, a
			/// 4-byte length, then the payload. A 5-byte message takes 2+8+4+5 = 19 bytes. The lock
			/// on output keeps frames from different threads from interleaving.
			/// </summary>
			private void say(bool request, long id, sbyte[] message)
			{
				innerChannel.logger.log("trace", "Conversation [" + getName() + "] issuing a " + (request ? "request" : "response") + "] for id [" + System.Convert.ToString(id) + "] of length [" + System.Convert.ToString(message.Length) + "].");
				object lockObject = output;
				System.Threading.Monitor.Enter(lockObject);
				try
				{
					output.writeChar(request ? '>' : '<');
					output.writeLong(id);
					output.writeInt(message.Length);
					output.write(message);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			private sbyte[] getHandshake()
			{
				// For conversation "c_0" this yields "c_0 1.1".
				string handshake = name + " " + PROTOCOL_VERSION;
				return (sbyte[])(object)EncodingHelper.Default.GetBytes(handshake);
			}
			/// <summary>
			/// Holds messages in a TreeMap keyed by id, so they are kept in ascending id order;
			/// queueing an id already present replaces the earlier message.
			/// </summary>
			private abstract class MessageQueue : java.lang.Runnable
			{
				public java.util.Map messages;
				private Conversation innerConversation;
				public MessageQueue(Conversation innerConversation)
				{
					this.innerConversation = innerConversation;
					messages = new java.util.TreeMap();
				}
				public abstract void run();
				public virtual void queue(long id, sbyte[] message)
				{
					innerConversation.innerChannel.logger.log("trace", "Queueing message [" + System.Convert.ToString(id) + "], length [" + System.Convert.ToString(message.Length) + "] for conversation [" + innerConversation.getName() + "] class [" + GetType().FullName + "].");
					object lockObject = messages;
					System.Threading.Monitor.Enter(lockObject);
					try
					{
						messages.put(new java.lang.Long(id), message);
					}
					finally
					{
						System.Threading.Monitor.Exit(lockObject);
					}
				}
			}
			private partial class RequestQueue : MessageQueue
			{
				private Conversation enclosingInstance;
				public RequestQueue(Conversation enclosingInstance) : base(enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
				}
				public override void queue(long id, sbyte[] message)
				{
					base.queue(id, message);
					// After storing the request, the queue posts itself to the postmaster, which
					// runs it away from the thread that queued it.
					Channel.postmaster.post(this);
				}
				public partial class RequestResultListener : AsyncResult.Listener
				{
					private RequestQueue enclosingInstance;
					public RequestResultListener(RequestQueue enclosingInstance)
					{
						this.enclosingInstance = enclosingInstance;
					}
				}
			}
			private partial class ResponseQueue : MessageQueue
			{
				private Conversation enclosingInstance;
				public ResponseQueue(Conversation enclosingInstance) : base(enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
				}
				public override void queue(long id, sbyte[] message)
				{
					base.queue(id, message);
					// Id 0 is the name-exchange slot and is deferred to the postmaster; any other
					// response is processed right away on the calling thread.
					if (id == 0)
					{
						Channel.postmaster.post(this);
					}
					else
					{
						run();
					}
				}
			}
			/// <summary>
			/// Body of the conversation's daemon thread; it hands control to clientListen.
			/// </summary>
			public class ClientListener : java.lang.Runnable
			{
				private Conversation enclosingInstance;
				public virtual void run()
				{
					enclosingInstance.clientListen();
				}
				public ClientListener(Conversation enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
				}
			}
			public class EmptyResponse : java.lang.Runnable
			{
				private Conversation enclosingInstance;
				public readonly ChannelResult channelResult;
				/// <summary>
				/// Completes the result with a zero-length encoded message; setMessage rejects
				/// null, so an empty array is how an empty reply is expressed.
				/// </summary>
				public virtual void run()
				{
					channelResult.setMessage((sbyte[])(object)EncodingHelper.Default.GetBytes(""));
				}
				public EmptyResponse(Conversation enclosingInstance, ChannelResult channelResult)
				{
					this.enclosingInstance = enclosingInstance;
					this.channelResult = channelResult;
				}
			}
		}
		/// <summary>
		/// Body of the channel thread; it hands control to serverListen.
		/// </summary>
		public class ServerListener : java.lang.Runnable
		{
			private Channel enclosingInstance;
			public virtual void run()
			{
				enclosingInstance.serverListen();
			}
			public ServerListener(Channel enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}
		public class ConversationStartedNotifier : java.lang.Runnable
		{
			private Channel enclosingInstance;
			public readonly string conversation;
			/// <summary>
			/// A null handler is skipped. Any exception from the handler is logged as a warning and
			/// swallowed, so it cannot escape into whichever thread runs this notifier.
			/// </summary>
			public virtual void run()
			{
				if (enclosingInstance.handler != null)
				{
					try
					{
						enclosingInstance.handler.conversationStarted(conversation);
					}
					catch (System.Exception t)
					{
						enclosingInstance.logger.log("warning", "serverListen(): handler.conversationStarted() threw an exception (" + t + ").");
					}
				}
			}
			public ConversationStartedNotifier(Channel enclosingInstance, string conversation)
			{
				this.enclosingInstance = enclosingInstance;
				this.conversation = conversation;
			}
		}
		/// <summary>
		/// Callbacks a channel owner supplies; hear returns a ChannelResult that carries the reply
		/// asynchronously.
		/// </summary>
		public interface ChannelHandler
		{
			void conversationStarted(string conversation);

			void conversationEnded(string conversation);

			ChannelResult hear(string conversation, sbyte[] message);
		}
	}
}
