namespace lornevia.toolkit.imaging
{
	using System;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;

	using lornevia.toolkit.utility;
	using lornevia.util;




	/** This class is the proxy for the remote timekeeper on the server.
	 * It provides the following features:
	 *<ul>
	 *<li>adds and removes timers bound to a source proxy
	 *<li>accepts timer status queries
	 *<li>reports event loop idle status
	 *<li>sets and cancels the shutdown grace period
	 *</ul>
	 *
	 * <p> See the {@link TimerReply} object as well.
	 */
	public class RemoteTimer : Proxy
	{
		/// <summary>
		/// Per-connection cache of server atoms for property names and value types. A field value
		/// of 0 means it has not been resolved yet.
		/// </summary>
		[JavaFlags(42)]
		private class Names : Atoms
		{
			private static readonly String[] names = {
				"RemoteTimer.setShutdown",
				"RemoteTimer.setIgnoredMxStates",
				"IAP_INTEGER",
				"IAP_INTEGERS"
			};
			public int REMOTETIMER_SHUTDOWN_PROP_NAME = 0;
			public int REMOTETIMER_MX_STATES_IGNORE_PROP_NAME = 0;
			public int IAP_INTEGER = 0;
			public int IAP_INTEGERS = 0;
			private const String KEY = "..oereserved.RemoteTimer.Names";
			[InnerAttribute]
			[JavaInterfaces("1;lornevia/toolkit/Association+Factory;")]
			[JavaFlags(32)]
			public class NamesFactory : Association.Factory
			{
				public virtual Object newInstance(String key, Object args)
				{
					return new Names((Connection) args);
				}

				public NamesFactory() : base()
				{
				}

				[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[JavaFlags(4227077)]
				public virtual Object MemberwiseClone()
				{
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				/**
				 * @java.lang.Override
				 */
				[JavaFlags(4227073)]
				public override String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}

			private static readonly Association.Factory FACTORY = new NamesFactory();

			private Names(Connection connection) : base(connection)
			{
				// Preloading all four names lets init resolve them without one round trip each.
				preload(names);
			}

			/// <summary>
			/// Resolves only the fields still at 0, so repeated calls on a shared instance do no
			/// extra work.
			/// </summary>
			public virtual void init() // should be done once per connection
			{
				if (REMOTETIMER_SHUTDOWN_PROP_NAME == 0)
				{
					REMOTETIMER_SHUTDOWN_PROP_NAME = get("RemoteTimer.setShutdown");
				}
				if (REMOTETIMER_MX_STATES_IGNORE_PROP_NAME == 0)
				{
					REMOTETIMER_MX_STATES_IGNORE_PROP_NAME = get("RemoteTimer.setIgnoredMxStates");
				}
				if (IAP_INTEGER == 0)
				{
					IAP_INTEGER = get("IAP_INTEGER");
				}
				if (IAP_INTEGERS == 0)
				{
					IAP_INTEGERS = get("IAP_INTEGERS");
				}
			}

			[JavaFlags(8)]
			public static Names getInstance(Connection connection)
			{
				// The association keeps one Names per connection under KEY, and the factory
				// creates it on first use.
				Object obj = connection.getAssociation().get(KEY, FACTORY, connection);
				return (Names) obj;
			}
		}



		/// <summary>
		/// Association key under which getInstance keeps the one shared timer proxy for a
		/// connection.
		/// </summary>
		const String INSTANCE = "..oereserved.RemoteTimer.INSTANCE";

		[InnerAttribute]
		[JavaInterfaces("1;lornevia/toolkit/Association+Factory;")]
		[JavaFlags(32)]
		public class InstanceFactory : Association.Factory
		{
			public virtual Object newInstance(String key, Object arg)
			{
				return RemoteTimer.newInstance((ImagingConnection) arg);
			}

			public InstanceFactory() : base()
			{
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/**
			 * @java.lang.Override
			 */
			[JavaFlags(4227073)]
			public override String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		private static readonly Association.Factory INSTANCE_FACTORY = new InstanceFactory();

		[JavaFlags(34)]
		[InnerAttribute]
		private class Specific : Proxy.Specific
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			RemoteTimer outer;

			[JavaFlags(0)]
			public Specific(RemoteTimer owner, int type) : base(owner.me(), type)
			{
				outer = owner;
				if (owner == null)
				{
					ObjectImpl.getClass(owner);
				}
			}
		}

		#region Messages

		/// <summary>
		/// Request types start at 20043101 and reply types at 20043201. Errors are based at
		/// 20043400.
		/// </summary>
		const int ADD_TIMER = 20043101;
		const int REMOVE_TIMER = 20043102;
		const int QUERY_TIMER = 20043103;
		const int TIMER_REPLY = 20043201;

		const int QUERY_RUN = 20043104;
		const int RUN_REPLY = 20043202;
		#endregion

	    /** A private resource name token cache. */
		private readonly Names	names;

		/** Creates a new timer proxy on the given connection. */
		public static RemoteTimer newInstance(ImagingConnection connection)
		{
			// Always creates a separate proxy. Use getInstance to share the one kept on the
			// connection.
			return new RemoteTimer(connection);
		}




		[JavaFlags(4)]
		public RemoteTimer(Connection connection)
			: base(connection, 200403)
		{
			// Resolving the atoms here means setShutdown can use them without checking again.
			names = Names.getInstance(connection);
			names.init();
		}




		public static RemoteTimer getInstance(ImagingConnection connection)
		{
			Object obj = connection.getAssociation().get(INSTANCE, INSTANCE_FACTORY, connection);
			return (RemoteTimer) obj;
		}




		/** Need to add our local ReplyStates to support RemoteTimerMessage specifics... */

		[JavaFlags(4)]
		public override Reply constructReply(int type, ReadBuffer message)
		{
			// Returns null for reply types not listed, leaving them unhandled by this proxy.
			Reply r;
			switch (type)
			{
				case RemoteTimer.RUN_REPLY:
					r = new IdleReply(this, message); break;
				case RemoteTimer.TIMER_REPLY:
					r = new TimerReply(this, message); break;
				default:
					r = null; break;
			}
			return r;
		}		




		/** Add a new timer connected to the given source. */
		public virtual void add(Proxy source, int type, int samples)
		{
			(new Specific(this, ADD_TIMER)).pack(source.handle).pack(type).pack(samples).send();
		}




		/** Add a new single-sample timer connected to the given source. */
		public virtual void add(Proxy source, int type)
		{
			// One sample is the default.
			add(source, type, 1);
		}



		public virtual void remove(Proxy source, int type)
		{
			(new Specific(this, REMOVE_TIMER)).pack(source.handle).pack(type).send();
		}




		public virtual void query(Proxy.Listener listener, Object token, Proxy source, int type)
		{
			// The listener is registered first, so its handle can go out as the request's
			// correlation value. The reply comes back with that handle as its first int.
			int handle = addListener(listener, token);
			(new Specific(this, QUERY_TIMER)).pack(handle).pack(source.handle).pack(type).send();
		}

		public virtual void queryIdle(Proxy.Listener listener, Object token)
		{
			int handle = addListener(listener, token);
			(new Specific(this, QUERY_RUN)).pack(handle).send();
		}

		public virtual AsyncResult queryIdle(Object token)
		{
			// The AsyncReply acts as the listener and is returned, so the caller can wait for the
			// IdleReply.
			AsyncReply response = new AsyncReply(this);

			queryIdle(response, token);
			return response;
		}




		[JavaFlags(4)]
		public override Error constructError(int major, int minor, ReadBuffer message)
		{
			Error e;
			switch (major)
			{
				// BadSource is 20043401 and NotFound is 20043402.
				case BadSourceWarning.BadSource:
					e = new BadSourceWarning(this, message);
					break;
				case BadSourceWarning.NotFound:
					e = new NotFoundWarning(this, message);     // remote has no such timer
					break;
				default:
					e = base.constructError(major, minor, message);
					break;
			}
			return e;
		}




		/** Sets the shutdown grace period. */
		public virtual void setShutdown(int grace)
		{
			setProperty(names.REMOTETIMER_SHUTDOWN_PROP_NAME, names.IAP_INTEGER, new int[]{grace});
		}




		/** Cancels a pending shutdown. */
		public virtual void cancelShutdown()
		{
			removeProperty(names.REMOTETIMER_SHUTDOWN_PROP_NAME);
		}




		/** Specify a set of ignored states.
		 * An empty array removes the property.
		 */
		public virtual void setIgnoredMxStates(int[] states)
		{
			// A null array throws here. An empty array removes the property instead of setting an
			// empty list.
			if (states.Length > 0)
			{
				setProperty((Names.getInstance(connection)).REMOTETIMER_MX_STATES_IGNORE_PROP_NAME, (Names.getInstance(connection)).IAP_INTEGERS, states);
			}
			else
			{
				removeProperty((Names.getInstance(connection)).REMOTETIMER_MX_STATES_IGNORE_PROP_NAME);
			}
		}




		[JavaFlags(41)]
		public class BaseError : Proxy.BaseError
		{
			const int REMOTETIMER_ERR_BASE = 20043400;
			public const int BadSource = REMOTETIMER_ERR_BASE + 1;
			public const int NotFound = BadSource + 1;

			[JavaFlags(0)]
			public BaseError(RemoteTimer owner, ReadBuffer message) : base(owner, message)
			{
			}
		}


		[JavaFlags(41)]
		public class BadSourceWarning : RemoteTimer.BaseError
		{
			[JavaFlags(0)]
			public BadSourceWarning(RemoteTimer owner, ReadBuffer message) : base(owner, message)
			{
			}

			/**
			 * @java.lang.Override
			 */
			[JavaFlags(4)]
			public override String specific()
			{
				return new java.lang.StringBuffer().append("... no such source [").append(getMinor()).append("]").ToString();
			}
		}


		[JavaFlags(41)]
		public class NotFoundWarning : RemoteTimer.BaseError
		{
			[JavaFlags(0)]
			public NotFoundWarning(RemoteTimer owner, ReadBuffer message) : base(owner, message)
			{
			}

			/**
			 * @java.lang.Override
			 */
			[JavaFlags(4)]
			public override String specific()
			{
				return new java.lang.StringBuffer().append("... source not found [").append(getMinor()).append("]").ToString();
			}
		}


		/** A timer reply.
		 * This public inner class encapsulates access to timer reply properties.
		 *<ul>
		 *<li> valid -  whether the timer state is valid
		 *<li> interval -  the current polling interval of the timer
		 *<li> samples - the number of samples
		 *</ul>
		 * A reference to the object of this class is passed to the listener
		 * when a RemoteTimer.TIMER_REPLY message has been detected.
		 */
		[JavaFlags(41)]
		public class TimerReply : Proxy.Reply
		{
			/** <p>Indicates when the timer reply is valid/active. */
			public readonly bool		valid;

			/** <p>The current polling interval of the timer. */
			public readonly float		interval;

			/** <p>A proxy handle representing the source of the timer */
			public readonly Proxy		source;

			/** The type of the timer information. */
			public readonly int		type;

			/** The number of acquired samples. */
			public readonly int		samples;

			[JavaFlags(0)]
			public TimerReply(Proxy proxy, ReadBuffer message) : base(proxy, message)
			{
				// The first int is the handle from the query and is already used to route the
				// reply, so it is skipped.
				message.skipInt();                     // timer handle
				// The source arrives as a proxy handle and is mapped back to the local proxy on
				// this connection.
				source = proxy.connection.getProxyInstance(message.getInt());

				type = message.getInt();
				samples = message.getInt();	           // count of samples in timers

				// Any nonzero value counts as valid.
				valid = message.getInt() == 0 ? false : true;
				interval = message.getFloat();
			}
		}


		/** An object containing idleness data, such as
		 * current number of client messages waiting.
		 */
		[JavaFlags(41)]
		public class IdleReply : Proxy.Reply
		{
			public readonly int waiting;
			public readonly int executing;
			public readonly int canceled;
			public readonly int completed;
			public readonly int timeouts;
			public readonly int messages;
			public readonly int client;

			[JavaFlags(0)]
			public IdleReply(Proxy proxy, ReadBuffer message) : base(proxy, message)
			{
				// Counts follow in this fixed order: waiting, executing, canceled, completed,
				// timeouts, messages, client.
				message.skipInt();   // timer handle
				waiting = message.getInt();
				executing = message.getInt();
				canceled = message.getInt();
				completed = message.getInt();
				timeouts = message.getInt();
				messages = message.getInt();
				client = message.getInt();
			}

			/**
			 * @java.lang.Override
			 */
			public override String ToString()
			{
				return new java.lang.StringBuffer(base.ToString()).append("...").append(" executing: ").append(executing).append(" waiting: ").append(waiting).append(" canceled: ").append(canceled).append(" completed: ").append(completed).append(" timeouts: ").append(timeouts).append(" messages: ").append(messages).append(" client: ").append(client).ToString();
			}

			/// <summary>
			/// Canceled and completed are history, so they are left out. For example, with 5
			/// canceled and every other counter 0, the server counts as idle, but a single waiting
			/// message means it is not.
			/// </summary>
			public virtual bool idle()
			{
				return (waiting + executing + timeouts + messages + client == 0) ? true : false;
			}
		}
	}
}
