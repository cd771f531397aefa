namespace lornevia.c4.utilities
{
	using System;
	using EncodingHelper = System.Text.Encoding;
	public partial class Channel
	{
		static Channel()
		{
			EMPTY_CONVERSATION_ARRAY = new string[0];
			postmaster = new Postmaster();
		}
		/// <summary>
		/// connect is "port" or "host:port"; without a host the channel talks to 127.0.0.1. An
		/// initiator opens one conversation to that address and returns once the peer has named
		/// it; otherwise a server socket listens on the port and every accepted connection becomes
		/// a conversation.
		/// </summary>
		public virtual void start(string connect)
		{
			if (isActive())
			{
				throw new java.lang.IllegalStateException("Channel [" + name + "] already started.");
			}
			this.connect = connect;
			int index = connect.LastIndexOf(':');
			host = index >= 0 ? connect.Substring(0, index) : "127.0.0.1";
			port = java.lang.Integer.parseInt(connect.Substring(index + 1).Trim());
			if (initiator)
			{
				Conversation c = new Conversation(this, host, port);
				object lockObject = conversations;
				System.Threading.Monitor.Enter(lockObject);
				try
				{
					conversations.put(c.getName(), c);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
				postmaster.post(new ConversationStartedNotifier(this, c.getName()));
			}
			else
			{
				socket = new java.net.ServerSocket(port);
				thread = new java.lang.Thread(new ServerListener(this));
				thread.setDaemon(true);
				thread.start();
			}
			setThreadName();
			logger.log("trace", "Channel [" + name + "] started on [" + connect + "] as " + (initiator ? "initiator." : "server."));
		}
		/// <summary>
		/// Closes the server socket and every conversation. The conversations are dropped at once,
		/// so the channel is inactive on return and no end is reported for them.
		/// </summary>
		public virtual void stop()
		{
			java.net.ServerSocket serverSocket = socket;
			socket = null;
			if (serverSocket != null)
			{
				try
				{
					serverSocket.close();
				}
				catch (System.Exception e)
				{
					logger.log("warning", "stop(): closing the server socket threw an exception (" + e + ").");
				}
			}
			java.util.List working;
			object lockObject = conversations;
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				working = new java.util.ArrayList(conversations.values());
				conversations.clear();
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			java.util.Iterator i = working.iterator();
			while (i.hasNext())
			{
				((Conversation)i.next()).close();
			}
		}
		/// <summary>
		/// Accepts connections until the server socket is closed.
		/// </summary>
		private void serverListen()
		{
			java.net.ServerSocket serverSocket = socket;
			try
			{
				while (socket == serverSocket)
				{
					java.net.Socket accepted = serverSocket.accept();
					Conversation c;
					try
					{
						c = new Conversation(this, accepted);
					}
					catch (System.Exception e)
					{
						// A conversation that fails while it is being made is dropped; the channel goes on listening.
						logger.log("trace", "serverListen(): Conversation on [" + connect + "] dropped (" + e + ").");
						continue;
					}
					object lockObject = conversations;
					System.Threading.Monitor.Enter(lockObject);
					try
					{
						conversations.put(c.getName(), c);
					}
					finally
					{
						System.Threading.Monitor.Exit(lockObject);
					}
					logger.log("trace", "serverListen(): Conversation [" + c.getName() + "] accepted on [" + connect + "].");
					postmaster.post(new ConversationStartedNotifier(this, c.getName()));
				}
			}
			catch (System.Exception e)
			{
				logger.log("trace", "serverListen(): Channel [" + name + "] stopped listening (" + e + ").");
			}
		}
		public class ConversationEndedNotifier : java.lang.Runnable
		{
			private Channel enclosingInstance;
			public readonly string conversation;
			public virtual void run()
			{
				if (enclosingInstance.handler != null)
				{
					try
					{
						enclosingInstance.handler.conversationEnded(conversation);
					}
					catch (System.Exception t)
					{
						enclosingInstance.logger.log("warning", "clientListen(): handler.conversationEnded() threw an exception (" + t + ").");
					}
				}
			}
			public ConversationEndedNotifier(Channel enclosingInstance, string conversation)
			{
				this.enclosingInstance = enclosingInstance;
				this.conversation = conversation;
			}
		}
		private partial class Conversation
		{
			/// <summary>
			/// Sends a request; the result completes with the peer's response, or with an empty
			/// message when the conversation ends first.
			/// </summary>
			public virtual ChannelResult say(sbyte[] message)
			{
				ChannelResult result = new ChannelResult(this);
				long id;
				object lockObject = waiting;
				System.Threading.Monitor.Enter(lockObject);
				try
				{
					id = nextId++;
					waiting.put(new java.lang.Long(id), result);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
				try
				{
					say(true, id, message);
				}
				catch (System.Exception e)
				{
					innerChannel.logger.log("warning", "Conversation [" + name + "] could not send request [" + id + "] (" + e + ").");
					System.Threading.Monitor.Enter(lockObject);
					try
					{
						waiting.remove(new java.lang.Long(id));
					}
					finally
					{
						System.Threading.Monitor.Exit(lockObject);
					}
					Channel.postmaster.post(new EmptyResponse(this, result));
				}
				return result;
			}
			public virtual void close()
			{
				java.net.Socket s = socket;
				if (s != null)
				{
					try
					{
						s.close();
					}
					catch (System.Exception)
					{
					}
				}
			}
			/// <summary>
			/// Reads frames until the socket fails. A request with id 0 is the name the accepting
			/// side gives us, answered with our handshake; other requests and all responses go to
			/// their queues.
			/// </summary>
			private void clientListen()
			{
				try
				{
					while (true)
					{
						char kind = input.readChar();
						long id = input.readLong();
						int length = input.readInt();
						sbyte[] message = new sbyte[length];
						input.readFully(message);
						if (kind == '>')
						{
							if (id == 0)
							{
								name = EncodingHelper.Default.GetString((byte[])(object)message);
								say(false, 0, getHandshake());
							}
							else
							{
								requests.queue(id, message);
							}
						}
						else
						{
							responses.queue(id, message);
						}
					}
				}
				catch (System.Exception e)
				{
					innerChannel.logger.log("trace", "clientListen(): Conversation [" + name + "] ended (" + e + ").");
				}
				ended();
			}
			/// <summary>
			/// Drops the conversation from its channel, answers every request still waiting with
			/// an empty response and reports the end to the handler.
			/// </summary>
			private void ended()
			{
				close();
				socket = null;
				bool removed = false;
				object lockObject = innerChannel.conversations;
				System.Threading.Monitor.Enter(lockObject);
				try
				{
					if (name != null && innerChannel.conversations.get(name) == this)
					{
						innerChannel.conversations.remove(name);
						removed = true;
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
				java.util.List unanswered;
				System.Threading.Monitor.Enter(waiting);
				try
				{
					unanswered = new java.util.ArrayList(waiting.values());
					waiting.clear();
				}
				finally
				{
					System.Threading.Monitor.Exit(waiting);
				}
				java.util.Iterator i = unanswered.iterator();
				while (i.hasNext())
				{
					Channel.postmaster.post(new EmptyResponse(this, (ChannelResult)i.next()));
				}
				if (removed)
				{
					Channel.postmaster.post(new ConversationEndedNotifier(innerChannel, name));
				}
			}
			private partial class RequestQueue
			{
				/// <summary>
				/// Hands each queued request, lowest id first, to the channel's handler and answers
				/// it when the handler's result completes.
				/// </summary>
				public override void run()
				{
					while (true)
					{
						java.lang.Long id;
						sbyte[] message;
						object lockObject = messages;
						System.Threading.Monitor.Enter(lockObject);
						try
						{
							if (messages.isEmpty())
							{
								break;
							}
							id = (java.lang.Long)messages.keySet().iterator().next();
							message = (sbyte[])messages.remove(id);
						}
						finally
						{
							System.Threading.Monitor.Exit(lockObject);
						}
						Channel channel = enclosingInstance.innerChannel;
						ChannelResult result = null;
						try
						{
							if (channel.handler != null)
							{
								result = channel.handler.hear(enclosingInstance.getName(), message);
							}
						}
						catch (System.Exception e)
						{
							channel.logger.log("error", "RequestQueue.run(): handler.hear() threw an exception (" + e + ").");
						}
						if (result == null)
						{
							result = new ChannelResult(enclosingInstance);
							result.setMessage(new sbyte[0]);
						}
						result.notify(new RequestResultListener(this, id.longValue()));
					}
				}
				public partial class RequestResultListener
				{
					private long id;
					public RequestResultListener(RequestQueue enclosingInstance, long id) : this(enclosingInstance)
					{
						this.id = id;
					}
					/// <summary>
					/// Sends the handler's message as the response to the request it answers.
					/// </summary>
					public virtual void complete(AsyncResult result)
					{
						Conversation conversation = enclosingInstance.enclosingInstance;
						sbyte[] message = (sbyte[])result.getState();
						try
						{
							conversation.say(false, id, message == null ? new sbyte[0] : message);
						}
						catch (System.Exception e)
						{
							conversation.innerChannel.logger.log("warning", "Conversation [" + conversation.getName() + "] could not answer request [" + id + "] (" + e + ").");
						}
					}
				}
			}
			private partial class ResponseQueue
			{
				/// <summary>
				/// Id 0 is the peer's handshake "name version" (a peer that sends no version speaks
				/// 1.0); any other id completes the request that waits for it.
				/// </summary>
				public override void run()
				{
					while (true)
					{
						java.lang.Long id;
						sbyte[] message;
						object lockObject = messages;
						System.Threading.Monitor.Enter(lockObject);
						try
						{
							if (messages.isEmpty())
							{
								break;
							}
							id = (java.lang.Long)messages.keySet().iterator().next();
							message = (sbyte[])messages.remove(id);
						}
						finally
						{
							System.Threading.Monitor.Exit(lockObject);
						}
						if (id.longValue() == 0)
						{
							string[] handshake = StringUtil.split(EncodingHelper.Default.GetString((byte[])(object)message), " ");
							enclosingInstance.version = handshake.Length > 1 ? handshake[handshake.Length - 1] : "1.0";
						}
						else
						{
							ChannelResult result;
							System.Threading.Monitor.Enter(enclosingInstance.waiting);
							try
							{
								result = (ChannelResult)enclosingInstance.waiting.remove(id);
							}
							finally
							{
								System.Threading.Monitor.Exit(enclosingInstance.waiting);
							}
							if (result != null)
							{
								result.setMessage(message);
							}
						}
					}
				}
			}
		}
	}
}
