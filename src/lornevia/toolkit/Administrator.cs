using System;
using System.Collections;

using lornevia.util;

using lornevia.toolkit.utility;

using Vector = java.util.Vector;

namespace lornevia.toolkit
{
	/// <summary>
	/// An <see cref="Administrator">administrator connection</see> provides a client with the ability to
	/// manage and monitor <see cref="Core.getServer">servers</see> and <see cref="Core.getProcess">processes</see>.
	/// </summary>
	public partial class Administrator : Single
	{
		/// <summary>
		/// One of a set of Administrator Connections and Proxies use to
		/// establish the association between them.
		/// </summary>
		const String INSTANCE = "..oereserved.lornevia.toolkit.Administrator@instance";

		/// <summary>
		/// A private Factory for instantiating Administrator Connections and
		/// their Proxies on demand through the workings of Connection.getAssociation().
		/// </summary>
		private static readonly Association.Factory FACTORY = new AdministratorFactory();

		/// <summary>
		/// Implementation of Factory.newInstance that creates an Administrator
		/// for the Connection passed as the argument.
		/// </summary>
		public class AdministratorFactory : Association.Factory
		{
			public virtual Object newInstance(String key, Object arg)
			{
				// arg is the Connection that getInstance passes through the association. Anything
				// else fails the cast with an InvalidCastException.
				return new Administrator((Connection) arg);
            }
        }

		/// <summary>
		/// Returns the shared Administrator Connection and Proxies for a Connection.
		/// 
		/// </summary>
		/// <param name="connection">
		/// The Connection to the appropriate host on which the
		/// Administrator Connection can be shared.
		/// </param>
		/// <returns>
		/// The shared Administrator Connection and Proxies.
		/// </returns>
		
		public static Administrator getInstance(Connection connection)
		{
			/// <summary>
			/// Get an Administrator Connection from the global association.
			/// This will create a new Connection and Proxies, or return a
			/// previously created instance.
			/// 
			/// </summary>
			Administrator admin = (Administrator) connection.getAssociation().get(INSTANCE, FACTORY, connection);
			// The association keys on INSTANCE. The factory runs only when no Administrator exists
			// yet for this key, so repeated calls for the same connection share one instance.
			return admin;
		}

		/******************/
		/* CONTROL VALUES */
		/******************/
		private const int CTL_INQUIRE = 499;
		private const int CTL_INFO = 51;
		private const int CTL_DROP_CLIENT = 5;
		private const int CTL_COPYRIGHT = 4;
		private const int CTL_USER_INFO = 17;
		private const int CTL_SERVER_INFO = 18;
		private const int CTL_MEM_GLBL = 6;
		private const int CTL_MEM_SWAP = 14;
		private const int CTL_MEM_HEAP = 23;
		private const int KB = 1024;
		private const int HOST_DOMAIN = 0;
		private const int CTL_MEM_BLOCK_EXT = 20;
		private const int szCARD32 = 4;
		private const int CTL_MEM_BLOCKE = 12;
		private const int CTL_MEM_POOL_EXT = 21;
		private const int CTL_MEM_POOLS_IMPORTED = 22;
		private const int CTL_INF_LIST = 10;
		private const int CTL_SUP_LIST = 11;
		private const int CTL_ORPHAN_LIST = 24;
		private const int CTL_CHILDLESS_LIST = 25;
		private const int CTL_CONN_SEARCH = 9;
		private const int CTL_RUN = 3;
		private const int CTL_RUN_QUEUE = 13;
		private static readonly RunQueueReply.Entry[] EMPTY = new RunQueueReply.Entry[0];
		private const int CTL_MEM_DISPOSE = 30;
		private static readonly int[] emptyFilter = new int[0];
		private const int szDisposal = 20;
		private const int CTL_TRIGGER = 53;
		private const int CTL_TRIGGER_RMV = 497;
		private const int CTL_TRIGGER_ADD = 496;
		private const int CTL_T_MEM_ALLOC = 27;
		private const int CTL_T_MEM_SWAP = 16;

		/// <summary>
		/// Create an Administrator controller.
		/// See Proxy.Proxy(Connection, int, int).
		/// </summary>
		/// <param name="connection">The Connection to the Administrator.</param>
		
		public Administrator(Connection connection):base(connection, 100, 1014)
		{
        }

		/// <summary>
		/// Replies are dispatched on the request type and then on a subtype peeked from the body.
		/// </summary>
		public override Proxy.Reply constructReply(int type, ReadBuffer message)
		{
			/// <summary>Dispatch the reply message processor via a switch.</summary>
			
			if (type == CTL_INFO)
			{
				/// <summary>
				/// We are interested in reading the structure type
				/// from the message buffer.The structure type may now also be
				/// used to help with respect to the discrimination between reply
				/// types.
				/// </summary>
				int infoType = Reply.readInfoType(message);
				// INF, SUP, ORPHAN and CHILDLESS list replies share one parser, so they must keep
				// the same handle/type pair layout.
				switch (infoType)
				{
					case CTL_DROP_CLIENT:
						return new DropClientReply(this, this, message);

					case CTL_COPYRIGHT:
						return new CopyrightReply(this, message);

					case CTL_USER_INFO:
						return new UserInfoReply(this, message);

					case CTL_SERVER_INFO:
						return new ServerInfoReply(this, message);

					case CTL_MEM_GLBL:
						return new GlobalMemoryReply(this, this, message);

					case CTL_MEM_SWAP:
						return new SwapReply(this, this, message);

					case CTL_MEM_HEAP:
						return new HeapReply(this, this, message);

					case CTL_MEM_POOL_EXT:
						return new MemoryPoolReply(this, message);

					case CTL_MEM_BLOCK_EXT:
						return new MemoryBlockReply(this, message);

					case CTL_MEM_BLOCKE:
						return new MemoryHandleReply(this, message);

					case CTL_RUN:
						return new RunReply(this, message);

					case CTL_RUN_QUEUE:
						return new RunQueueReply(this, this, message);

					case CTL_MEM_POOLS_IMPORTED:
						return new ImportedMemoryReply(this, message);

					case CTL_INF_LIST:
						return new ObjectListReply(this, message);

					case CTL_SUP_LIST:
						return new ObjectListReply(this, message);

					case CTL_ORPHAN_LIST:
						return new ObjectListReply(this, message);

					case CTL_CHILDLESS_LIST:
						return new ObjectListReply(this, message);

					case CTL_CONN_SEARCH:
						return new ConnectionPathReply(this, message);

					case CTL_MEM_DISPOSE:
						return new MemDisposalReply(this, message);
				}

			}
			else if (type == CTL_TRIGGER)
			{
				int triggerType = TriggerReply.readTriggerType(message);
				// Only swap and allocation triggers are recognised. Any other trigger type falls
				// through to the null return.
				switch (triggerType)
				{
					case CTL_T_MEM_SWAP:
						return new SwapTrigger(this, message);

					case CTL_T_MEM_ALLOC:
						return new AllocatedTrigger(this, message);
				}

			}

			// null is returned for any type or subtype not handled above.
			return null;
		}

		/// <summary>
		/// Drop a client from the core service whereby any and all requests made by
		/// that client will be aborted.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="client">The handle for the client to drop.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		
		public virtual AsyncResult dropClient(Object token, int client)
		{
			/// <summary>
			/// Send a CTL_DROP_CLIENT request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_DROP_CLIENT, Core.Format.Bits32, 1)).pack(client).send();
			return ar;
		}

		/// <summary>
		/// Query the copyright of the communication server.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryCopyright(Object token)
		{
			/// <summary>
			/// Send a CTL_COPYRIGHT request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_COPYRIGHT)).send();
			return ar;
		}

		/// <summary>
		/// Query a list of all of the current users of the core service.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryUserInfo(Object token)
		{
			/// <summary>
			/// Send a CTL_USER_INFO request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_USER_INFO)).send();
			return ar;
		}

		/// <summary>
		/// Query a variety of information about the core service.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryServerInfo(Object token)
		{
			/// <summary>
			/// Send a CTL_SERVER_INFO request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_SERVER_INFO)).send();
			return ar;
		}

		/// <summary>
		/// Query a variety of information about virtual memory usage by the core service.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryGlobalMemory(Object token)
		{
			/// <summary>
			/// Send a CTL_MEM_GLBL request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_MEM_GLBL)).send();
			return ar;
		}

		/// <summary>
		/// Query a variety of information about physical memory usage by the core service.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult querySwap(Object token)
		{
			/// <summary>
			/// Send a CTL_MEM_SWAP request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_MEM_SWAP)).send();
			return ar;
		}

		/// <summary>
		/// Query a variety of information about heap memory usage by the core service.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryHeap(Object token)
		{
			/// <summary>
			/// Send a CTL_MEM_HEAP request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_MEM_HEAP)).send();
			return ar;
		}

		/// <summary>
		/// Query information about a specific block in a particular memory pool.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="pool">The memory pool that contains the block.</param>
		/// <param name="block">The block number within that pool.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryMemoryBlock(Object token, int pool, int block)
		{
			/// <summary>
			/// Send a CTL_MEM_BLOCK_EXT request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_MEM_BLOCK_EXT, Core.Format.Bits32, 3)).pack(0).pack(pool).pack(block).send();
			return ar;
		}

		/// <summary>
		/// Query information about a particular handle.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="handle">The handle of the block.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryMemoryHandle(Object token, int handle)
		{
			/// <summary>
			/// Send a CTL_MEM_BLOCKE request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_MEM_BLOCKE, Core.Format.Bits32, 2)).pack(0).pack(handle).send();
			return ar;
		}

		/// <summary>
		/// Query information about a specific memory pool.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="pool">The memory pool.</param>
		/// <param name="start">The first block number for which information is desired (used as an index to begin scanning).</param>
		/// <param name="num">The maximum number of block blocks to retrieve (must be greater than 0).</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryMemoryPool(Object token, int pool, int start, int num)
		{
			/// <summary>
			/// Send a CTL_MEM_POOL_EXT request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_MEM_POOL_EXT, Core.Format.Bits32, 4)).pack(0).pack(pool).pack(start).pack(num).send();
			return ar;
		}

		/// <summary>
		/// Query information about imported memory.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryImportedMemory(Object token)
		{
			/// <summary>
			/// Send a CTL_MEM_POOLS_IMPORTED request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_MEM_POOLS_IMPORTED)).send();
			return ar;
		}

		/// <summary>
		/// Query the list of objects directly below a particular part of the core hierarchy.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="ext">A memory block/handle in the virtual memory subsystem or an array of subsystem indices into which the server should place the requested list.</param>
		/// <param name="type">The type of object with which to filter the list.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryInferiorList(Object token, int ext, int type)
		{
			/// <summary>
			/// Send a CTL_INF_LIST request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_INF_LIST, Core.Format.Bits32, 2)).pack(ext).pack(type).send();
			return ar;
		}

		/// <summary>
		/// Query the list of objects directly below a particular part of the core hierarchy.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="ext">A memory block/handle in the virtual memory subsystem or an array of subsystem indices into which the server should place the requested list.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryInferiorList(Object token, int ext)
		{
			// The type filter is 0 here.
			return queryInferiorList(token, ext, 0);
		}

		/// <summary>
		/// Query the list of objects directly above a particular part of the core hierarchy.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="ext">a memory block/handle in the virtual memory subsystem or an array of subsystem indices into which the server should place the requested list.</param>
		/// <param name="type">The type of object with which to filter the list.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult querySuperiorList(Object token, int ext, int type)
		{
			/// <summary>
			/// Send a CTL_SUP_LIST request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_SUP_LIST, Core.Format.Bits32, 2)).pack(ext).pack(type).send();
			return ar;
		}

		/// <summary>
		/// Query the list of objects directly above a particular part of the core hierarchy.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="ext">A memory block/handle in the virtual memory subsystem or an array of subsystem indices into which the server should place the requested list.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult querySuperiorList(Object token, int ext)
		{
			// The type filter is 0 here.
			return querySuperiorList(token, ext, 0);
		}

		/// <summary>
		/// Query the list of objects directly above a particular part of the core hierarchy.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="depth">The maximum depth to search for retained orphans.</param>
		/// <param name="type">The type of object with which to filter the list.</param>
		/// <param name="parent">The entity to ignore when determining orphanage (a handle if parentType is SUBSYSTEM_GLOBAL, otherwise an index).</param>
		/// <param name="parentType">The type of object which the server should ignore when determining orphanage.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryOrphanList(Object token, int depth, int type, int parent, int parentType)
		{
			/// <summary>
			/// Send a CTL_ORPHAN_LIST request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_ORPHAN_LIST, Core.Format.Bits32, 4)).pack(depth).pack(type).pack(parentType).pack(parent).send();
			return ar;
		}

		/// <summary>
		/// Query the list of objects directly above a particular part of the core hierarchy.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="depth">The maximum depth to search for retained children, 0 for unlimited depth.</param>
		/// <param name="type">The type of object with which to filter the list.</param>
		/// <param name="parent">The entity to ignore when determining childless objects (a handle if parentType is SUBSYSTEM_GLOBAL, otherwise an index).</param>
		/// <param name="parentType">The type of object which the server should ignore when determining childlessness.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryChildlessList(Object token, int depth, int type, int parent, int parentType)
		{
			/// <summary>
			/// Send a CTL_CHILDLESS_LIST request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_CHILDLESS_LIST, Core.Format.Bits32, 4)).pack(depth).pack(type).pack(parentType).pack(parent).send();
			return ar;
		}

		/// <summary>
		/// Query the communications connections and known core hierarchy reachable from the specified connection.
		/// 
		/// To find the conduits between server processes, query each endpoint of those
		/// conduits and relate the two tables based on the handles that are returned
		/// in the Edge.connection fields.
		/// 
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="start">The handle of a connection from which to begin a search for connections.</param>
		/// <param name="depth">The tiers of connections reachable beyond start to report.</param>
		/// <param name="direction">The direction in which to scan for connections.</param>
		/// <returns>An AsyncResult that provides a reference to an AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		public virtual AsyncResult queryConnectionPath(Object token, int start, int depth, Flow direction)
		{
			/// <summary>
			/// Send a CTL_CONN_SEARCH request via Specific.
			/// 
			/// </summary>
			AsyncReply ar = new AsyncReply(this);
			(new Specific(this, addListener(ar, token), CTL_CONN_SEARCH, Core.Format.Bits32, 3)).pack(start).pack(depth).pack(direction.value).send();
			return ar;
		}

		/// <summary>
		/// Query information about activity in the core service.
		/// </summary>
		/// <param name="listener">The recipient of an AsyncReply response.</param>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		
		public virtual void queryRun(Proxy.Listener listener, Object token)
		{
			(new Specific(this, addListener(listener, token), CTL_RUN)).send();
		}

		public virtual AsyncResult queryRun(Object token)
		{
			AsyncReply ar = new AsyncReply(this);
			// The AsyncReply acts as the listener, so the result is filled in when the reply
			// arrives.
			queryRun(ar, token);
			return ar;
		}

		/// <summary>
		/// Query information about foreground and background messages on the
		/// static message queue in the core service.
		/// </summary>
		/// <param name="listener">The recipient of an AsyncReply response.</param>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="max">The maximum number of message queue entries to retrieve</param>
		/// <see cref="lornevia.toolkit.Administrator.RunQueueReply">
		/// </see>
		
		public virtual void queryRunQueue(Proxy.Listener listener, Object token, int max)
		{
			(new Specific(this, addListener(listener, token), CTL_RUN_QUEUE, Core.Format.Bits32, 1)).pack(max).send();
		}

		public virtual AsyncResult queryRunQueue(Object token, int max)
		{
			AsyncReply ar = new AsyncReply(this);
			// max is sent as the single 32-bit element.
			queryRunQueue(ar, token, max);
			return ar;
		}

		/// <summary>
		/// Destroy and rebalance the specified memory hierarchy.
		/// </summary>
		/// <param name="listener">The recipient of an AsyncReply response.</param>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="handle">The root handle of the memory block/handle hierarchy to rebalance.</param>
		/// <param name="depth">The maximum depth to traverse (smaller depths are generally faster).</param>
		/// <param name="threshold">The maximum level below which LorneVia does not disturb memory objects.</param>
		/// <param name="filter">An array of OBJ.TYPE_ types to except from disposal.</param>
		
		public virtual void memDispose(Proxy.Listener listener, Object token, int handle, int depth, int threshold, int[] filter)
		{
			// A null filter is treated as an empty one, so the request carries just handle, depth
			// and threshold.
			if (filter == null)
			{
				filter = emptyFilter;
			}
			(new Specific(this, addListener(listener, token), CTL_MEM_DISPOSE, 3 + filter.Length)).pack(handle).pack(depth).pack(threshold).pack(filter).send();
		}

		/// <summary>
		/// Destroy and rebalance the specified memory hierarchy.
		/// </summary>
		/// <param name="token">The identity value used to reconcile an asynchronous request with its responses.</param>
		/// <param name="handle">The root handle of the memory block/handle hierarchy to rebalance.</param>
		/// <param name="depth">The maximum depth to traverse (smaller depths are generally faster).</param>
		/// <param name="threshold">The maximum level below which LorneVia does not disturb memory objects.</param>
		/// <param name="filter">An array of OBJ.TYPE_ types to except from disposal.</param>
		/// <returns>An AsyncResult that provides a reference to a AsyncReply response.</returns>
		/// <see cref="lornevia.util.AsyncResult">
		/// </see>
		/// <see cref="lornevia.util.AsyncReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.MemDisposalReply">
		/// </see>
		public virtual AsyncResult memDispose(Object token, int handle, int depth, int threshold, int[] filter)
		{
			AsyncReply ar = new AsyncReply(this);
			// The filter is passed through unchanged, and a null filter is sent as empty.
			memDispose(ar, token, handle, depth, threshold, filter);
			return ar;
		}

		/// <summary>
		/// Remove a previously registered trigger.
		/// </summary>
		/// <param name="cookie">The unique handle returned from an earlier trigger method (addSwapTrigger, addAllocatedTrigger, etc.).</param>
		
		public virtual void removeTrigger(int cookie)
		{
			(new Proxy.Specific(me(), CTL_TRIGGER_RMV)).pack(cookie).send();

			///
			/// <summary> Remove the association.</summary>
			removeListener(cookie);
		}

		/// <summary>
		/// Establish a continuous percentage allocation check that will notify the given listener when the core has
		/// utilized the given percentage of its available memory.
		/// </summary>
		/// <param name="listener">A reference to the Listener for the notification when the trigger event occurs.</param>
		/// <param name="token">An Object identifying the recipient on the client side or a Long identifier.</param>
		/// <param name="percentage">The percentage at which to trigger the notification.</param>
		/// <param name="when">OnRising or OnFalling; the latter is useful to denote resource recovery.</param>
		/// <returns>A Long cookie identifying the trigger.</returns>
		/// <see cref="lornevia.toolkit.Administrator.removeTrigger">
		/// </see>
		
		public virtual int addAllocatedTrigger(Proxy.Listener listener, Object token, int percentage, Condition when)
		{
			/// <summary>
			/// Reliant on access to Proxy.addListener(Listener, Object)
			/// to restrict direct invocation of the constructor.
			/// 
			/// </summary>
			int cookie = addListener(listener, token);
			///
			/// <summary> Clamp the percetage at 1 - 99% inclusive.</summary>
			int clamp = (percentage >= 1 && percentage <= 99) ? percentage : (percentage < 1 ? 1 : 99);
			(new Trigger(this, cookie, clamp, CTL_T_MEM_ALLOC, when)).send();
			///
			/// <summary> Send it to the server.</summary>
			return cookie;
		}

		/// <summary>
		/// Establish a continuous swap check that will notify the given listener when the core has utilized the
		/// given percentage of its available virtual memory.
		/// </summary>
		/// <param name="listener">A reference to the Listener for the notification when the trigger event occurs.</param>
		/// <param name="token">An Object identifying the recipient on the client side or a Long identifier.</param>
		/// <param name="percentage">The percentage at which to trigger the notification.</param>
		/// <param name="when">OnRising or OnFalling; the latter is useful to denote resource recovery.</param>
		/// <returns>A Long cookie identifying the trigger.</returns>
		/// <see cref="lornevia.toolkit.Administrator.removeTrigger">
		/// </see>
		
		public virtual int addSwapTrigger(Proxy.Listener listener, Object token, int percentage, Condition when)
		{
			/// <summary>
			/// Reliant on access to Proxy.addListener(Listener, Object)
			/// to restrict direct invocation of the constructor.
			/// 
			/// </summary>
			int cookie = addListener(listener, token);
			///
			/// <summary> Clamp the percetage at 1 - 99% inclusive.</summary>
			int clamp = (percentage >= 1 && percentage <= 99) ? percentage : (percentage < 1 ? 1 : 99);
			(new Trigger(this, cookie, clamp, CTL_T_MEM_SWAP, when)).send();
			///
			/// <summary> Send it to the server.</summary>
			return cookie;
		}

		/// <summary>
		/// Build the Administrator specific error for a major error code, or
		/// defer to the base Proxy for all other codes.
		/// </summary>
		/// <param name="major">The major error code.</param>
		/// <param name="minor">The minor error code.</param>
		/// <param name="message">The message containing the error.</param>
		public override Proxy.Error constructError(int major, int minor, ReadBuffer message)
		{
			// Only the two trigger-related codes get Administrator warnings. Every other major
			// code, including IAP_ERR_CTL, goes to the base Proxy.
			switch (major)
			{
				case BaseError.UnknownTrigger:
					return new UnknownTriggerWarning(this, message);

				case BaseError.UnknownCookie:
					return new UnknownCookieWarning(this, message);

				default:
					return base.constructError(major, minor, message);
			}
		}

		/// <summary>
		/// A CTL_INQUIRE request carrying the request key, the control type,
		/// the format and the number of elements that follow.
		/// </summary>
		private class Specific : Proxy.Specific
		{
			/// <summary>
			/// The request header is key (int), then the control type, format and element count
			/// (shorts), then a zero short and a zero int. That is 16 bytes, mirroring the reply
			/// header that Reply reads. The elements the caller packs follow it.
			/// </summary>
			public Specific(Administrator outerInstance, int key, int type, Core.Format format, int num) : base(outerInstance.me(), CTL_INQUIRE)
			{
				pack(key);
				packShort(type);
				packShort(format.value);
				packShort(num);
				packShort(0);
				pack(0);
			}

			/// <summary>
			/// A request with no arguments is sent as an 8-bit format with zero elements.
			/// </summary>
			public Specific(Administrator outerInstance, int key, int type) : this(outerInstance, key, type, Core.Format.Bits8, 0)
			{
			}

			/// <summary>
			/// Used by memDispose, where the element count varies with the filter length.
			/// </summary>
			public Specific(Administrator outerInstance, int key, int type, int num) : this(outerInstance, key, type, Core.Format.Bits32, num)
			{
			}
		}

		/****************************/
		/* REPLY MESSAGE PROCESSORS */
		/****************************/
		
		/// <summary>
		/// Abstract base class for all Administrator proxy message processors.  This
		/// class provides some additional common data items.
		/// </summary>
		/// <see cref="lornevia.toolkit.Administrator.DropClientReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.CopyrightReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.UserInfoReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.ServerInfoReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.GlobalMemoryReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.SwapReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.HeapReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.MemoryBlockReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.MemoryHandleReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.MemoryPoolReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.ImportedMemoryReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.ObjectListReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.ConnectionPathReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.RunReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.RunQueueReply">
		/// </see>
		/// <see cref="lornevia.toolkit.Administrator.MemDisposalReply">
		/// </see>
		public abstract class Reply : Proxy.Reply
		{
			/// <summary>
			/// The key identifying the object of the request.
			/// 
			/// </summary>
			public readonly int key;

			/// <summary> The constant type of reply.</summary>
			public readonly short type;

			/// <summary> The format used in the reply message.</summary>
			public readonly short format;

			/// <summary> The number of elements contained in the reply.</summary>
			public readonly short num;
			
			/// <summary> The Status type for the reply message.</summary>
			public readonly Status status;
			
			/// <summary>
			/// Retain portions of a reply message in the data items for use
			/// by the dispatchee.  Any subclasses pare this down as
			/// appropriate to the subclass type.
			/// 
			/// </summary>
			/// <param name="source">An identification of the source Proxy of the response.</param>
			/// <param name="message">The message containing the response.</param>
			public Reply(Proxy source, ReadBuffer message) : base(source, message)
			{
				// The header is read in wire order: key (int), type, format, num, status (shorts),
				// then a reserved int that is skipped. Subclasses start reading their body right
				// after these 16 bytes, so this order must match what Specific packs.
				key = message.getInt();
				type = message.getShort();
				format = message.getShort();
				num = message.getShort();
				// Status.lookup maps the raw short to one of the declared statuses. Subclasses
				// only parse a body when this equals Status.Okay.
				status = Status.lookup(message.getShort());
				message.skipInt();
			}
			
			/// <summary>
			/// ofsType describes the offset to the structure type within the
			/// information structure.  There is a structural assumption behind
			/// all of the reply's that provides for random access to the type
			/// field of the info structure.  CTL_INFO is guaranteed to provide
			/// a number of shorts prior to the data that ensures this property.
			/// </summary>
			private static readonly int ofsType = 8;

			/// <summary>
			/// Read the structure type identification from a reply message.
			/// </summary>
			/// <param name="message">The reply with the structure type of interest.</param>
			/// <returns>The type of structure.</returns>
			
			public static int readInfoType(ReadBuffer message)
			{
				// The structure type sits ofsType bytes into the reply from its type field (byte 12
				// of the message), just after the key. The value is peeked so the Reply constructor
				// can still read the header from the start.
				return message.peekShort(12 + ofsType);
			}
			
			/// <summary>
			/// A type-safe enumeration of the reply status codes for Administrator
			/// Proxy methods.
			/// </summary>
			public class Status : Ordinal
			{
				private static readonly Vector ordinals = new Vector();
				public static readonly Status Okay = new Status("Okay");
				public static readonly Status NoSpace = new Status("NoSpace");
				public static readonly Status Unknown = new Status("Unknown");
				public static readonly Status NoPermission = new Status("NoPermission");
				public static readonly Status NoClient = new Status("NoClient");
				public static readonly Status NoSuicide = new Status("NoSuicide");
				public static readonly Status ParameterError = new Status("ParameterError");
				public static readonly Status Overflow = new Status("Overflow");

				private Status(System.String name):base(name, ordinals)
				{
				}
				
				/// <summary>
				/// Maps a raw status short to its declared instance.
				/// </summary>
				public static Status lookup(int value)
				{
					return (Status) lookup(value, ordinals);
				}
				
				public override System.Object MemberwiseClone()
				{
					// Cloning is refused so that each status stays a single shared instance.
					throw new System.NotSupportedException();
				}
			}
		}

		/// <summary>
		/// Represents the DropClient type of the Administrator Proxy reply message.
		/// </summary>
		
		public class DropClientReply : Reply
		{
			/// <summary>
			/// Specialization of the base super class, Reply</summary>
			/// <param name="source">An identification of the source Proxy of the response.</param>
			/// <param name="message">The message containing the response.</param>

			public DropClientReply(Administrator outerInstance, Proxy source, ReadBuffer message) : base(source, message)
			{
			}
		}
		
		/// <summary>
		/// Represents the Copyright type of the Administrator Proxy reply message.
		/// </summary>
		public sealed class CopyrightReply : Reply
		{
			public readonly System.String copyright;
			
			/// <summary>
			/// Specialization of the base super class, Reply.</summary>
			/// <param name="source">An identification of the source Proxy of the response.</param>
			/// <param name="message">The message containing the response.</param>
			public CopyrightReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				this.copyright = status != Status.Okay?null:message.getString();
			}
		}
		
		/// <summary>
		/// Represents the UserInfo type of the Administrator Proxy reply message.
		/// </summary>
		public sealed class UserInfoReply : Reply
		{
			public readonly User[] users;
			private static readonly User[] noUsers = new User[0];
			
			/// <summary>
			/// Specialization of the base super class, Reply.</summary>
			/// <param name="source">An identification of the source Proxy of the response.</param>
			/// <param name="message">The message containing the response.</param>
			public UserInfoReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				if (status == Status.Okay)
				{
					ArrayList v = new ArrayList();
					int remaining = this.num;
					// num is used here as a byte budget: each User subtracts the number of bytes
					// it consumed. Parsing stops once one byte or less is left. An entry whose
					// strings overrun the budget still gets added, because the check only runs
					// before each entry.
					while (remaining > 1)
					{
						User u = new User(message);
						v.Add(u);
						remaining -= u.len;
					}
					// The array is sized to the number of entries actually parsed.
					this.users = new User[v.Count];
					// Copies every collected user into the exact-size array.
					Array.Copy(v.ToArray(), 0, this.users, 0, this.users.GetUpperBound(0) - this.users.GetLowerBound(0) + 1);
				}
				else
				{
					// users is a shared empty array on failure, never null.
					this.users = noUsers;
				}
			}
			
			/// <summary>
			/// Denotes a particular user in the users array.  This class provides
			/// the fields describing a particular user in the server user information
			/// list.
			/// </summary>
			public sealed class User
			{
				public readonly int handle;
				/// <summary>
				/// The strings are read in order: name, host, uid, process.
				/// </summary>
				public readonly System.String name;
				public readonly System.String host;
				public readonly System.String uid;
				public readonly System.String process;
				
				public readonly int len;
				
				/// <summary>
				/// Unmarshal and initialize a user entry. The length of the entry
				/// in bytes will be bound to the local final reference, len.
				/// </summary>
				/// <param name="message">A reference to the ReadBuffer containing a User entry.</param>
				public User(ReadBuffer message)
				{
					// The buffer offset is captured before the first string so len can report the
					// exact bytes this entry used. UserInfoReply relies on len to know when to
					// stop.
					int ofs = message.offset();
					/// <summary>
					/// Get the string that represents the handle.
					/// parseInt requires its Integer representation
					/// of the String representation of the handle.
					/// </summary>
					String sValue = message.getString();
					// The handle travels as a decimal string rather than an int. Int32.Parse
					// throws a FormatException or OverflowException on text that is not a valid
					// 32-bit integer, and that aborts the whole reply.
					this.handle = Int32.Parse(sValue);
					this.name = message.getString();
					this.host = message.getString();
					this.uid = message.getString();
					this.process = message.getString();
					/// <summary>Determine the number of bytes read.</summary>
					this.len = message.offset() - ofs;
				}
				
				public System.Object MemberwiseClone()
				{
					// Cloning is refused.
					throw new System.NotSupportedException();
				}
				
				public override System.String ToString()
				{
					return base.ToString();
				}
			}
		}
		
		/// <summary>
		/// Represents the ServerInfo type of the Administrator Proxy reply message.
		/// </summary>
		public sealed class ServerInfoReply : Reply
		{
			public readonly System.String name;
			public readonly System.String host;
			public readonly System.String uid;
			public readonly System.String process;
			
			/// <summary>
			/// Specialization of the base super class, Reply.</summary>
			/// <param name="source">An identification of the source Proxy of the response.</param>
			/// <param name="message">The message containing the response.</param>
			public ServerInfoReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				if (status == Status.Okay)
				{
					// The strings are read in the same order as in UserInfoReply.User, minus the
					// handle.
					this.name = message.getString();
					this.host = message.getString();
					this.uid = message.getString();
					this.process = message.getString();
				}
				else
				{
					// Every string field is null on a non-Okay status.
					this.name = null;
					this.host = null;
					this.uid = null;
					this.process = null;
				}
			}
		}
		
		/// <summary>
		/// Represents the GlobalMemory type of the Administrator Proxy reply message.
		/// </summary>
		
		public class GlobalMemoryReply : Reply
		{
			public readonly int max;
			public readonly int ext;
			public readonly int allocated;
			public readonly int mapped;
			public readonly int locked;
			public readonly int pools;
			public readonly int blocks;
			public readonly int writes;
			public readonly int reads;
			
			/// <summary>
			/// Specialization of the base super class, Reply.</summary>
			/// <param name="source">An identification of the source Proxy of the response.</param>
			/// <param name="message">The message containing the response.</param>
			public GlobalMemoryReply(Administrator outerInstance, Proxy source, ReadBuffer message) : base(source, message)
			{
				if (status == Status.Okay)
				{
					// There are nine ints in fixed wire order. Reordering these reads shifts every
					// later field.
					this.max = message.getInt();
					this.ext = message.getInt();
					this.allocated = message.getInt();
					this.mapped = message.getInt();
					this.locked = message.getInt();
					this.pools = message.getInt();
					this.blocks = message.getInt();
					this.writes = message.getInt();
					this.reads = message.getInt();
				}
				else
				{
					// On failure all counters read 0, which cannot be told apart from a real zero
					// without checking status.
					this.max = 0;
					this.ext = 0;
					this.allocated = 0;
					this.mapped = 0;
					this.locked = 0;
					this.pools = 0;
					this.blocks = 0;
					this.writes = 0;
					this.reads = 0;
				}
			}
		}
		
		/// <summary>
		/// Represents the Swap type of the Administrator Proxy reply message.
		/// </summary>
		public class SwapReply : Reply
		{
			public readonly int blocks;
			
			public readonly int swapKB;
			
			public readonly int availableKB;
			
			/// <summary>
			/// Specialization of the base super class, Reply.</summary>
			/// <param name="source">An identification of the source Proxy of the response.</param>
			/// <param name="message">The message containing the response.</param>
			public SwapReply(Administrator outerInstance, Proxy source, ReadBuffer message) : base(source, message)
			{
				if (status == Status.Okay)
				{
					this.blocks = message.getInt();
					// Values are in kilobytes.
					this.swapKB = message.getInt();
					this.availableKB = message.getInt();
				}
				else
				{
					// All values are 0 on failure.
					this.blocks = 0;
					this.swapKB = 0;
					this.availableKB = 0;
				}
			}
			
			public override System.String ToString()
			{
				// The swap figures arrive already in kilobytes, so unlike HeapReply no conversion
				// is applied here.
				return new System.Text.StringBuilder(((Proxy) this.source).connection.name).Append(" - Swap: ").Append("blocks = ").Append(this.blocks).Append("swap = ").Append(this.swapKB).Append(" KB ").Append("available = ").Append(this.availableKB).Append(" KB ").ToString();
			}
		}
		
		/// <summary>
		/// Represents the Heap type of the Administrator Proxy reply message.
		/// </summary>
		public class HeapReply : Reply
		{
			public readonly int used;
			
			public readonly int free;
			
			public readonly int buffered;
			
			/// <summary>
			/// Specialization of the base super class, Reply.</summary>
			/// <param name="source">An identification of the source Proxy of the response.</param>
			/// <param name="message">The message containing the response.</param>
			public HeapReply(Administrator outerInstance, Proxy source, ReadBuffer message) : base(source, message)
			{
				if (status == Status.Okay)
				{
					// Values are in bytes and converted by toKB only when printing.
					this.used = message.getInt();
					this.free = message.getInt();
					this.buffered = message.getInt();
				}
				else
				{
					// All values are 0 on failure.
					this.used = 0;
					this.free = 0;
					this.buffered = 0;
				}
			}
			
			private int toKB(int bytes)
			{
				// Rounds up to whole kilobytes, so any nonzero byte count shows as at least 1 KB.
				// For example, 1 byte gives 1 KB, 1024 gives 1, and 1025 gives 2. The intermediate
				// sum can overflow for byte counts near Int32.MaxValue.
				return (bytes + KB - 1) / KB;
			}
			
			public override System.String ToString()
			{
				// Each figure is rounded up to whole kilobytes.
				return new System.Text.StringBuilder(((Proxy) this.source).connection.name).Append(" - Heap: ").Append("used = ").Append(toKB(this.used)).Append(" KB ").Append("free = ").Append(toKB(this.free)).Append(" KB ").Append("buffered = ").Append(toKB(this.buffered)).Append(" KB ").ToString();
			}
		}
		
		/// <summary>
		/// A collecter class definiting a memory block.
		/// </summary>
		public class MemoryHandleBlock
		{
			/* domain (ignored) */
			public readonly int domain;
			public readonly int pool;
			public readonly int block;
			public readonly int ownerHandle;
			public readonly int ownerType;
			public readonly int unlockSequence;
			public readonly int lockCount;
			public readonly int lockTotal;
			public readonly int requestSize;
			public readonly int currentSize;
			public readonly int resizeTotal;
			public readonly int writes;
			public readonly int reads;
			public readonly int[] watches;
			
			public MemoryHandleBlock(ReadBuffer message)
			{
				// There are thirteen fixed ints before the watch count.
				this.domain = message.getInt();
				this.pool = message.getInt();
				this.block = message.getInt();
				this.ownerHandle = message.getInt();
				this.ownerType = message.getInt();
				this.unlockSequence = message.getInt();
				this.lockCount = message.getInt();
				this.lockTotal = message.getInt();
				this.requestSize = message.getInt();
				this.currentSize = message.getInt();
				this.resizeTotal = message.getInt();
				this.writes = message.getInt();
				this.reads = message.getInt();
				int numWatches;
				// The server sends a count of watch pairs, so the number of ints to read is twice
				// that count. For example, a count of 3 reads 6 ints. A negative product is
				// rejected before allocating. A large count can overflow the multiplication and
				// wrap.
				numWatches = message.getInt() * 2;
				if (numWatches < 0)
				{
					throw new java.lang.NegativeArraySizeException();
				}
				// Zero watches gives an empty array.
				this.watches = new int[numWatches];
				for (int ii = 0; ii < watches.Length; ii++)
				{
					this.watches[ii] = message.getInt();
				}
			}
			
			/// <summary>
			/// We do not permit cloning.
			/// </summary>
			
			public virtual System.Object MemberwiseClone()
			{
				throw new System.NotSupportedException();
			}
			
			/// <summary>
			/// Override Object.toString in order to provide a more informative
			/// and human-readable representation better suited to a debugging
			/// style of development.
			/// </summary>
			public override System.String ToString()
			{
				return base.ToString();
			}
		}
		
		/// <summary>
		/// Represents the MemoryBlock type of the Administrator Proxy reply message.
		/// </summary>
		public sealed class MemoryBlock : MemoryHandleBlock
		{
			public readonly int offset;
			
			public readonly int offsetA;
			
			public MemoryBlock(ReadBuffer message) : base(message)
			{
				// This int is skipped so that offset and offsetA line up with the wire layout.
				message.skipInt(); /* bytes (ignored) */
				this.offset = message.getInt();
				this.offsetA = message.getInt();
			}
		}
		
		/// <summary>
		/// Represents the MemoryBlock Administrator reply message.
		/// </summary>
		public sealed class MemoryBlockReply : Reply
		{
			public readonly MemoryBlock block;
			
			public MemoryBlockReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				if (status == Status.Okay)
				{
					this.block = new MemoryBlock(message);
				}
				else
				{
					// block is null whenever the status is not Okay.
					this.block = null;
				}
			}
		}
		
		/// <summary>
		/// Represents the MemoryHandle Administrator reply message.
		/// </summary>
		public sealed class MemoryHandleReply : Reply
		{
			public readonly MemoryHandleBlock block;
			
			public MemoryHandleReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				if (status == Status.Okay)
				{
					this.block = new MemoryHandleBlock(message);
				}
				else
				{
					// block is null whenever the status is not Okay.
					this.block = null;
				}
			}
		}
		
		/// <summary>
		/// Represents the MemoryPool type of the Administrator Proxy reply message.
		/// </summary>
		public sealed class MemoryPoolReply : Reply
		{
			public readonly int domain;
			public readonly int pool;
			public readonly int size;
			public readonly int used;
			public readonly int total;
			public readonly int start;
			
			public readonly MemoryBlock[] blocks;
			
			public MemoryPoolReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				if (status == Status.Okay)
				{
					// The first int of the pool body is skipped before domain.
					message.skipInt();
					this.domain = message.getInt();
					this.pool = message.getInt();
					this.size = message.getInt();
					this.used = message.getInt();
					this.total = message.getInt();
					this.start = message.getInt();
					int numBlocks;
					// The block count must not be negative. Each entry is a full MemoryBlock: the
					// handle-block fields, its watches, then one skipped int and two offsets.
					numBlocks = message.getInt();
					if (numBlocks < 0)
					{
						throw new java.lang.NegativeArraySizeException();
					}
					// Zero blocks gives an empty array.
					this.blocks = new MemoryBlock[numBlocks];
					for (int ii = 0; ii < blocks.Length; ii++)
					{
						this.blocks[ii] = new MemoryBlock(message);
					}
				}
				else
				{
					this.domain = 0;
					this.pool = 0;
					this.size = 0;
					this.used = 0;
					this.total = 0;
					this.start = 0;
					// On a non-Okay status, blocks is null rather than empty, so callers must
					// check status or null before iterating.
					this.blocks = null;
				}
			}
		}
		
		/// <summary>
		/// Represents the ImportedMemory Administrator reply message.
		/// </summary>
		public sealed partial class ImportedMemoryReply : Reply
		{
			private static readonly Pool[] noPools = new Pool[0];
			public readonly Pool[] pools;
			
			/// <summary>
			/// Describes one imported memory pool.
			/// </summary>
			public sealed partial class Pool
			{
				private const int CTL_IMPORT_WCHAR_FNAME = 0x00000004;
				
				private const int CTL_IMPORT_READONLY = 0x00000002;
				
				/// <summary>
				/// The import flags are single bits and can be combined.
				/// </summary>
				private const int CTL_IMPORT_MAPPED = 0x00000001;
				
				private const long UINT_MASK = -1L;
				
				/// <summary>
				/// This masks the low 24 bits.
				/// </summary>
				private const int UINT24_MASK = 0x00ffffff;
				
				private const int szHEADER = 20;
				
				/// <summary>
				/// offset is the byte offset in the pool that bypasses the header
				/// created by LorneVia.
				/// </summary>
				public readonly long offset;
				
				/// <summary>
				/// size is the total size of the Imported Memory.
				/// </summary>
				public readonly long size;
				
				/// <summary>
				/// fname is the original file name of the imported pool.
				/// </summary>
				public readonly System.String fname;
				
				/// <summary>
				/// readonly is a flag setting determined from the checsMask.
				/// </summary>
				public readonly bool @readonly;
				
				/// <summary>
				/// mapped is a flag setting determined from the checsMask.
				/// </summary>
				public readonly bool mapped;
				
				/* export to LorneVia_PkgVersion.h */
				private const int IAP_BIG_ENDIAN = 66; /* 'B' */
				private const int IAP_LITTLE_ENDIAN = 108; /* 'l' */
				private static readonly int my_endian = System.BitConverter.IsLittleEndian ? IAP_LITTLE_ENDIAN : IAP_BIG_ENDIAN;
				
				/// <summary>
				/// Each pool is its flags (the low 24 bits), its size and its file name length, then
				/// the name as bytes or wide chars. A pool whose domain is marked in checkMask is
				/// reported read-only.
				/// </summary>
				public Pool(ReadBuffer message, int domain, bool[] checkMask)
				{
					int flags = message.getInt();
					flags &= UINT24_MASK;
					this.size = message.getInt() & 0xffffffffL;
					int length = message.getInt();
					this.fname = (flags & CTL_IMPORT_WCHAR_FNAME) != 0 ? message.getWideString(length) : message.getString(length);
					message.align(4);
					this.offset = szHEADER;
					this.mapped = (flags & CTL_IMPORT_MAPPED) != 0;
					this.@readonly = (flags & CTL_IMPORT_READONLY) != 0 || (domain < checkMask.Length && checkMask[domain]);
				}
				
				/// <summary>
				/// We do not permit cloning.
				/// </summary>
				
				public System.Object MemberwiseClone()
				{
					throw new System.NotSupportedException();
				}
				
				/// <summary>
				/// Override Object.toString in order to provide a more informative
				/// and human-readable representation better suited to a debugging
				/// style of development.
				/// </summary>
				public override System.String ToString()
				{
					return base.ToString();
				}
			}
			
			public ImportedMemoryReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				if (status == Status.Okay)
				{
					ArrayList v = new ArrayList();
					/// <summary>
					/// Required to stack indexed by domain index in the constants
					/// which are returned fron IapImportedPoolQuery.
					/// </summary>
					int numStack = 1; //IapMaxDomains
					// A single-entry mask is passed to every Pool, indexed by domain.
					bool[] checkMask = new bool[numStack];
					checkMask[0] = false; //IapMaxDomains
					int domain = 0;
					// Pools are parsed until the buffer is exhausted. Each one gets the next
					// domain number starting at 0, so the domain equals its position in pools.
					while (message.remaining() > 0)
					{
						v.Add(new Pool(message, domain++, checkMask));
					}
					// The array is sized to the number of pools actually parsed.
					this.pools = new Pool[v.Count];
					// The copy length is the array's length, written as its upper bound minus its
					// lower bound plus one.
					Array.Copy(v.ToArray(), 0, this.pools, 0, this.pools.GetUpperBound(0) - this.pools.GetLowerBound(0) + 1);
				}
				else
				{
					this.pools = noPools;
				}
			}
		}
		
		/// <summary>
		/// A specialization of Reply for handling the ObjectsList type of the
		/// Administrator Proxy reply message.
		/// </summary>
		public sealed class ObjectListReply : Reply
		{
			private static readonly int[] empty = new int[0];
			private int[] handle_and_type;
			
			public ObjectListReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				// Only an Okay reply carries pairs.
				if (status == Status.Okay)
				{
					int num = this.num;
					int pair = 0;
					if (num < 0)
					{
						throw new java.lang.NegativeArraySizeException();
					}
					// num counts ints, not pairs, so handles and types alternate: even indices are
					// handles and odd ones are types. An odd num leaves a trailing int that no
					// pair accessor reaches.
					this.handle_and_type = new int[num];
					for (pair = 0; pair < handle_and_type.Length; ++pair)
					{
						handle_and_type[pair] = message.getInt();
					}
				}
				else
				{
					// A failed reply shares one empty array, so total() returns 0.
					this.handle_and_type = empty;
				}
			}
			
			/// <summary>
			/// Give the total number of handle/type pairs in the reply.  Hence the
			/// index value for a get method is zero-based and can reference any
			/// pair.
			/// </summary>
			
			public int total()
			{
				// Integer division drops an unpaired trailing int. For example, 7 ints give 3
				// pairs.
				return handle_and_type.Length / 2;
			}
			
			/// <summary>
			/// Access the handle for the ith object in the result list.
			/// 
			/// Use total() to determine the correct range of values for the index
			/// "i"
			/// </summary>
			/// <param name="i">A zero-based index identifying one of the pairs.</param>
			
			public int getHandle(int i)
			{
				// Valid i runs from 0 to total() - 1. Any other value throws
				// IndexOutOfRangeException.
				return handle_and_type[2 * i];
			}
			
			/// <summary>
			/// Access the type for the ith object in the result list.
			/// 
			/// Use total() to determine the correct range of values for the index
			/// "i"
			/// </summary>
			/// <param name="i">A zero-based index identifying one of the pairs.</param>
			
			public int getType(int i)
			{
				// The type sits immediately after its handle, at index 2i + 1.
				return handle_and_type[2 * i + 1];
			}
		}
		
		/// <summary>
		/// Represents the upstream and downstream flows on the ConnectionPath type
		/// of the Administrator Proxy reply message.
		/// </summary>
		public sealed class Flow : Ordinal
		{
			private static readonly Vector ordinals = new Vector();
			
			/// <summary>Represents the upstream flow on the ConnectionPath type.</summary>
			public static readonly Flow Upstream = new Flow("Upstream", 0);
			/// <summary>Represents the downstream flow on the ConnectionPath type.</summary>
			public static readonly Flow Downstream = new Flow("Downstream", 1);
			
			private Flow(System.String name, int value) : base(name, value, ordinals)
			{
			}
			
			/// <summary>
			/// Maps a raw value to Upstream or Downstream.
			/// </summary>
			public static Flow lookup(int value)
			{
				// Flow values are looked up in their own ordinals list.
				return (Flow) lookup(value, ordinals);
			}
			
			public override System.Object MemberwiseClone()
			{
				throw new System.NotSupportedException();
			}
		}
		
		/// <summary>
		/// Represents the ConnectionPath type of the Administrator Proxy reply message.
		/// </summary>
		public sealed partial class ConnectionPathReply : Reply
		{
			/// <summary>Represents the number of tiers the reply contains.</summary>
			public readonly int depth;
			/// <summary>Represents the direction of the reply message.</summary>
			public readonly Flow direction;
			/// <summary>The tiers array is an array of the set of edges that connects the Nodes.</summary>
			public readonly Tier[] tiers;
			private static readonly Tier[] noMoreTiers = new Tier[0];
			
			/// <summary>
			/// The body is the depth and the direction, then one Tier per level.
			/// </summary>
			public ConnectionPathReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				if (status == Status.Okay)
				{
					this.depth = message.getInt();
					this.direction = Flow.lookup(message.getInt());
					this.tiers = depth > 0 ? new Tier[depth] : noMoreTiers;
					for (int tier = 0; tier < tiers.Length; tier++)
					{
						tiers[tier] = new Tier(message);
					}
				}
				else
				{
					this.depth = 0;
					this.direction = null;
					this.tiers = noMoreTiers;
				}
			}
			
			/// <summary>
			/// A collecter class that identifies the Connections between Objects in
			/// a ConnectionPathReply structure.
			/// </summary>
			public sealed class Edge
			{
				public readonly int connection;
				
				public readonly int handle;
				
				public readonly int type;
				
				public Edge(ReadBuffer message)
				{
					// Each edge is three ints: connection, object handle, type.
					this.connection = message.getInt();
					this.handle = message.getInt();
					this.type = message.getInt();
				}
				
				public override System.String ToString()
				{
					// Prints the connection handle and the object's handle and type.
					return new System.Text.StringBuilder(base.ToString()).Append(".. cn[").Append(connection).Append("] obj[").Append(handle).Append(", ").Append(type).Append("]").ToString();
				}
				
				public System.Object MemberwiseClone()
				{
					throw new System.NotSupportedException();
				}
			}
			
			/// <summary>
			/// A collector class that identifies the Objects in
			/// a ConnectionPathReply structure.
			/// </summary>
			public sealed class Node
			{
				private static readonly Edge[] noEdges = new Edge[0];
				private const int MAGIC = 1649372739;
				public readonly int type;
				public readonly int handle;
				public readonly Edge[] links;
				
				/// <summary>
				/// A node is the MAGIC word, its type and handle, the number of its edges and the
				/// edges.
				/// </summary>
				public Node(ReadBuffer message)
				{
					message.skipInt(); // MAGIC
					this.type = message.getInt();
					this.handle = message.getInt();
					int num = message.getInt();
					this.links = num > 0 ? new Edge[num] : noEdges;
					for (int link = 0; link < links.Length; link++)
					{
						links[link] = new Edge(message);
					}
				}
				
				public override System.String ToString()
				{
					// Prints the object's handle and type only; links are not listed.
					return new System.Text.StringBuilder(base.ToString()).Append(".. obj[").Append(handle).Append(", ").Append(type).Append("]").ToString();
				}
				
				public System.Object MemberwiseClone()
				{
					throw new System.NotSupportedException();
				}
			}
			
			/// <summary>
			/// A collector class that identifies a set of Nodes that are directly
			/// below a Node in the tree structure passed in a ConnectionPathReply.
			/// </summary>
			public sealed class Tier
			{
				private static readonly Node[] noNodes = new Node[0];
				public readonly Node[] nodes;
				
				public readonly int level;
				
				/// <summary>
				/// A tier is its level, the number of its nodes and the nodes.
				/// </summary>
				public Tier(ReadBuffer message)
				{
					this.level = message.getInt();
					int num = message.getInt();
					this.nodes = num > 0 ? new Node[num] : noNodes;
					for (int node = 0; node < nodes.Length; node++)
					{
						nodes[node] = new Node(message);
					}
				}
				
				/// <summary>
				/// Tiers with no nodes total 0.
				/// </summary>
				public int total()
				{
					int total = 0;
					for (int node = 0; node < nodes.Length; node++)
					{
						// Counts edges, not nodes: the sum of links across every node in this
						// tier.
						total += nodes[node].links.Length;
					}
					return total;
				}
				
				public override System.String ToString()
				{
					// Prints the level and node count.
					return new System.Text.StringBuilder(base.ToString()).Append("..level=").Append(level).Append(", ").Append(nodes.Length).Append(" nodes").ToString();
				}
				
				public System.Object MemberwiseClone()
				{
					throw new System.NotSupportedException();
				}
			}
		}
		
		/// <summary>
		/// Represents the Run type of the Administrator Proxy reply message.
		/// </summary>
		public class RunReply : Reply
		{
			public readonly int completed;
			public readonly int canceled;
			public readonly int waiting;
			public readonly int executing;
			
			public RunReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				if (status == Status.Okay)
				{
					this.completed = message.getInt();
					this.canceled = message.getInt();
					this.waiting = message.getInt();
					this.executing = message.getInt();
				}
				else
				{
					// All counters are 0 on failure.
					this.completed = 0;
					this.canceled = 0;
					this.waiting = 0;
					this.executing = 0;
				}
			}
			
			public override System.String ToString()
			{
				// Prints the four run counters in the order they were read.
				return new System.Text.StringBuilder("completed: ").Append(completed).Append(", canceled: ").Append(canceled).Append(", waiting: ").Append(waiting).Append(", executing: ").Append(executing).ToString();
			}
		}
		
		/// <summary>
		/// Represents the RunQueue type of the Administrator Proxy reply message.
		/// </summary>
		public class RunQueueReply : Reply
		{
			public readonly int completed;
			public readonly int canceled;
			public readonly int waiting;
			public readonly RunQueueReply.Entry[] entries;
			
			public RunQueueReply(Administrator outerInstance, Proxy source, ReadBuffer message) : base(source, message)
			{
				if (status == Status.Okay)
				{
					// Three counters precede the entry count.
					this.completed = message.getInt();
					this.canceled = message.getInt();
					this.waiting = message.getInt();
					// The status was already checked as Okay just above, so this always reads the
					// entry count from the message. A negative count is rejected below before any
					// array is allocated.
					int size = status != Status.Okay?0:message.getInt();
					int entry = 0;
					if (size < 0)
					{
						throw new java.lang.NegativeArraySizeException();
					}
					// Zero entries gives an empty array.
					this.entries = new RunQueueReply.Entry[size];
					for (entry = 0; entry < entries.Length; ++entry)
					{
						this.entries[entry] = new Entry(this, message);
					}
				}
				else
				{
					this.completed = 0;
					this.canceled = 0;
					this.waiting = 0;
					// entries is the shared EMPTY array on failure, never null.
					this.entries = EMPTY;
				}
			}
			
			public class Entry
			{
				public readonly int handle;
				public readonly int type;
				private readonly int domain; /* HARDWIRED 0 = DOMAIN_GLOBAL */
				public readonly int priority;
				
				public Entry(RunQueueReply outerInstance, ReadBuffer message)
				{
					// Each entry is four ints. domain is the third.
					this.handle = message.getInt();
					this.type = message.getInt();
					// The domain is read to keep the layout aligned but is not exposed.
					this.domain = message.getInt();
					this.priority = message.getInt();
				}
				
				public virtual System.Object MemberwiseClone()
				{
					throw new System.NotSupportedException();
				}
				
				public override System.String ToString()
				{
					return base.ToString();
				}
			}
		}
		
		/// <summary>
		/// Represents the MemDisposal Administrator reply message.
		/// </summary>
		public class MemDisposalReply : Reply
		{
			public readonly MemDisposalReply.Disposal[] disposals;
			
			public MemDisposalReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				int i;
				/// <summary>
				/// 20 = szDisposal = sizeof(Disposal):
				/// owner, type, handle, disposition, and size are five
				/// ints.
				/// </summary>
				int numDisposals = status != Status.Okay?0:message.remaining() / 20;
				if (numDisposals < 0)
				{
					throw new java.lang.NegativeArraySizeException();
				}
				// Zero disposals gives an empty array, never null.
				this.disposals = new Disposal[numDisposals];
				for (i = 0; i < disposals.Length; i++)
				{
					this.disposals[i] = new Disposal(message);
				}
			}
			
			public class Disposition : Ordinal
			{
				private static readonly Vector ordinals = new Vector();
				public static readonly Disposition Freed = new Disposition("Freed", 0);
				public static readonly Disposition SwappedReadWrite = new Disposition("SwappedReadWrite", 1);
				public static readonly Disposition SwappedReadOnly = new Disposition("SwappedReadOnly", 2);
				public static readonly Disposition Kept = new Disposition("Kept", 3);
				public static readonly Disposition Locked = new Disposition("Locked", 4);
				
				private Disposition(System.String name, int value) : base(name, value, ordinals)
				{
				}
				
				public static Disposition lookup(int value)
				{
					// Maps a raw disposition int to its declared instance.
					return (Disposition) lookup(value, ordinals);
				}
				
				public override System.Object MemberwiseClone()
				{
					throw new System.NotSupportedException();
				}
			}
			
			public class Disposal
			{
				public readonly int owner;
				public readonly int type;
				public readonly int handle;
				public readonly MemDisposalReply.Disposition disposition;
				public readonly int size;
				
				public Disposal(ReadBuffer message)
				{
					// The five ints appear in this order, matching the 20-byte record size used by
					// MemDisposalReply.
					this.owner = message.getInt();
					this.type = message.getInt();
					this.handle = message.getInt();
					// Disposition.lookup maps the raw int to one of the declared dispositions.
					this.disposition = Disposition.lookup(message.getInt());
					this.size = message.getInt();
				}
				
				public virtual System.Object MemberwiseClone()
				{
					throw new System.NotSupportedException();
				}
				
				public override System.String ToString()
				{
					return base.ToString();
				}
			}
		}
		
		/// <summary>
		/// Implertation of the Condition ordinal class used to specify a successive
		/// trigger event.
		/// </summary>
		public sealed class Condition : Ordinal
		{
			private static readonly Vector ordinals = new Vector();
			
			/// <summary>Condition used to trigger events on a rising edge of value.</summary>
			public static readonly Condition Rising = new Condition("Rising", 1);
			/// <summary>Condition used to trigger events on a falling edge of value.</summary>
			public static readonly Condition Falling = new Condition("Falling", 2);
			/// <summary>
			/// Condition used to trigger events on both
			/// rising and falling edges of value.
			/// </summary>
			public static readonly Condition Either = new Condition("Either", 3);
			
			private Condition(System.String name, int value) : base(name, value, ordinals)
			{
			}
			
			/// <summary>
			/// Maps a raw value to Rising, Falling or Either.
			/// </summary>
			public static Condition lookup(int value)
			{
				return (Condition) lookup(value, ordinals);
			}
			
			public override System.Object MemberwiseClone()
			{
				throw new System.NotSupportedException();
			}
		}
		
		/// <summary>
		/// Trigger provides a method that allows a process to define a new
		/// trigger for event notification.
		/// 
		/// Defines a trigger event to which notifications are sent where these
		/// notifications are either in a rising direction or a falling direction
		/// depending upon the status of the event.
		/// </summary>
		private class Trigger : Proxy.Specific
		{
			/// <summary>
			/// The trigger request is key (int), level (int), then type, condition, format and
			/// count (shorts). TriggerReply reads the same fields back after the echoed cookie.
			/// </summary>
			public Trigger(Administrator outerInstance, int key, int level, int type, Condition when, Core.Format format, int num) : base(outerInstance.me(), CTL_TRIGGER_ADD)
			{
				pack(key);
				pack(level);
				packShort(type);
				packShort(when.value);
				packShort(format.value);
				packShort(num);
			}
			
			public Trigger(Administrator outerInstance, int key, int level, int type, Condition when, Core.Format format) : this(outerInstance, key, level, type, when, format, 0)
			{
			}
			
			public Trigger(Administrator outerInstance, int key, int level, int type, Condition when) : this(outerInstance, key, level, type, when, Core.Format.Bits32)
			{
			}
		}
		
		/// <summary>
		/// Represents an abstract TPC/IP reply message made up of a series of
		/// shorts and ints.
		/// </summary>
		public abstract class TriggerReply : Proxy.Reply
		{
			public readonly int level;
			public readonly Condition when;
			public readonly Core.Format format;
			public readonly int type;
			public readonly int num;
			
			/// <summary>
			/// This is used within readInfoType implementations to provide
			/// a random access mechanism to the server message.  This
			/// permits the eventual assembly of a heterogenous reply message
			/// with random data structures within a Map of reply classes.
			/// </summary>
			private const int ofsTriggerType = 0x00000008;
			
			/// <summary>
			/// The reply starts with the echoed cookie, which is skipped; the listener association
			/// was already made when the cookie was issued. Subclasses read their body after the
			/// trailing reserved int.
			/// </summary>
			public TriggerReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				/// <summary>
				/// Specialization of the base class, Reply based upon
				/// class structures in AdministratorProxy.
				/// 
				/// </summary>
				message.skipInt(); /* cookie (echo) */
				this.level = message.getInt();
				this.type = message.getShort();
				// when and format are turned back into ordinals from their shorts.
				this.when = Condition.lookup(message.getShort());
				this.format = Core.Format.lookup(message.getShort());
				this.num = message.getShort();
				message.skipInt(); /* reserved */
			}
			
			/// <summary>
			/// The implemented structures on protocol the LorneVia trigger are
			/// referenced by an ordinal state value.  Such a state is read from
			/// the received reply message by using this structure type extractor.
			/// </summary>
			/// <param name="message">A read buffer containing the message to query.</param>
			/// <returns> A short ordinal for the trigger type in the reply message.</returns>
			public static int readTriggerType(ReadBuffer message)
			{
				// The trigger type is peeked, not read, so the read position stays put and
				// TriggerReply's constructor still starts at the echoed cookie. The offset used is
				// the value of CTL_ORPHAN_LIST, which is 24 bytes.
				return message.peekShort(CTL_ORPHAN_LIST);
			}
			
			public override void  dispatch()
			{
				// A trigger reply invokes its listener directly when dispatched.
				invoke();
			}
		}
		
		/// <summary>
		/// This method returns a descriptive object given the high-level structure
		/// obtained from using the readInfoType with a request id of CTL_TRIGGER.
		/// </summary>
		/// <param name="source">The origin of the message.</param>
		public class AllocatedTrigger : TriggerReply
		{
			public readonly int blocks;
			
			public readonly int allocatedKB;
			
			public readonly int freeKB;
			
			public AllocatedTrigger(Proxy source, ReadBuffer message) : base(source, message)
			{
				/// <summary>
				/// Specialization of the base class, Trigger, based upon
				/// class structures in AdministratorProxy.
				/// 
				/// </summary>
				this.blocks = message.getInt();
				// Values are in kilobytes.
				this.allocatedKB = message.getInt();
				this.freeKB = message.getInt();
			}
			
			public override System.String ToString()
			{
				// level is the percentage the trigger was set at.
				return ((Proxy) this.source).connection.name + " - Allocation trigger @" + this.level + "% " + "blocks = " + this.blocks + ' ' + "allocated = " + this.allocatedKB + " KB " + "free = " + this.freeKB + " KB ";
			}
		}
		
		/// <summary>
		/// This method returns a descriptive object given the high-level structure
		/// obtained from using the readInfoType with a request id of CTL_TRIGGER.
		/// </summary>
		/// <param name="source">The origin of the message.</param>
		public sealed class SwapTrigger : TriggerReply
		{
			public readonly int blocks;
			
			public readonly int swapKB;
			
			public readonly int availableKB;
			
			public SwapTrigger(Proxy source, ReadBuffer message) : base(source, message)
			{
				/// <summary>
				/// Specialization of the base class, Trigger, based upon
				/// class structures in AdministratorProxy.
				/// 
				/// </summary>
				this.blocks = message.getInt();
				// Values are in kilobytes.
				this.swapKB = message.getInt();
				this.availableKB = message.getInt();
			}
			
			public override System.String ToString()
			{
				// level is the percentage the trigger was set at.
				return ((Proxy) this.source).connection.name + " - Swap trigger @" + this.level + "% " + "blocks = " + this.blocks + ' ' + "swap = " + this.swapKB + " KB " + "available = " + this.availableKB + " KB ";
			}
		}
		
		/// <summary>
		/// Implementation of proxy.BaseError for Administrator proxy errors.
		/// </summary>
		public abstract class BaseError : Proxy.BaseError
		{
			/// <summary>
			/// the internal type of the error
			/// </summary>
			private const int IAP_ERR_CTL = 170;
			/// <summary>
			/// nonexistent or torn-down trigger
			/// </summary>
			public const int UnknownTrigger = 171;
			/// <summary>See lornevia.toolkit.exceptions.UnknownCookieWarning</summary>
			public const int UnknownCookie = 172;
			
			/// <summary>
			/// Shared constructor for the trigger and cookie warnings.
			/// </summary>
			public BaseError(Administrator owner, ReadBuffer message):base(owner, message)
			{
			}
		}
		
		/// <summary>
		/// Provides the mechanism to be warned when the reply message is warning
		/// about the Unknown Trigger of an event.
		/// </summary>
		/// <see cref="lornevia.toolkit.exceptions.UnknownTriggerWarning">
		/// </see>
		public sealed class UnknownTriggerWarning : BaseError
		{
			public UnknownTriggerWarning(Administrator owner, ReadBuffer message) : base(owner, message)
			{
			}
			
			public override System.String specific()
			{
				// The minor code is reported as the trigger it refers to.
				return new System.Text.StringBuilder().Append("... unknown trigger <").Append(getMinor()).Append(">").ToString();
			}
		}

		/// <summary>
		/// Provides the mechanism to be warned when the reply message is warning
		/// about the Unknown Cookie of an event.
		/// </summary>
		/// <see cref="lornevia.toolkit.exceptions.UnknownCookieWarning">
		/// </see>
		public sealed class UnknownCookieWarning : BaseError
		{
			public UnknownCookieWarning(Administrator owner, ReadBuffer message) : base(owner, message)
			{
			}
			
			public override System.String specific()
			{
				// The minor code is reported as the cookie it refers to.
				return new System.Text.StringBuilder().Append("... unknown cookie <").Append(getMinor()).Append(">").ToString();
			}
		}
	}
}
