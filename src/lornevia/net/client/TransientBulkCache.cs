/*
 * Keeps one State per cipher, which the Master derives from each host data set, in an LRU map
 * trimmed to a capacity, and a Relay per cipher that weakly remembers the hosts using it. promote
 * queues incomplete states and lets the Provider pull them through PendingRequestor. When a state
 * reaches consume, its relay is posted and updates each remembered host's bulk, promoting again
 * while the host is current and its data still incomplete. One monitor guards both maps and the
 * pending list.
 */
namespace lornevia.net.client
{
	using java.lang;
	using System = global::System;
	using java.util;

	using com.ms.vjsharp.lang;
	using com.ms.vjsharp.util;
#pragma warning disable 1574
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.net.util;
	using lornevia.toolkit;
using lornevia.toolkit.imaging;
	using lornevia.util;
	
    public class TransientBulkCache : TransientBulk.Cache
	{
        private readonly TransientBulk.Provider provider;
		
        private readonly Master master;
		
        /// <summary>
        /// Cipher to the Relay of hosts sharing it; entries are removed together with the cipher's
        /// state.
        /// </summary>
        private readonly HashMap cipher2relay = new HashMap();
        private readonly LruMap cipher2state = new LruMap();

        /// <summary>
        /// Incomplete states awaiting the provider, most recently promoted first.
        /// </summary>
        private readonly LinkedList pending = new LinkedList();

		private readonly object monitor = new object();
		
		/// <summary>
		/// Floor for the limit; capacity raises smaller requests to it.
		/// </summary>
		private static System.Int32 minCapacity;
		
		private volatile System.Int32 limit;

		/// <summary>
		/// Tasks given to execute are queued on this pool.
		/// </summary>
		private SyncThreadPool executor = new SyncThreadPool(4, 4);

        /// <summary>
        /// Looked up by name; post and the relays posted by consume run through it.
        /// </summary>
        private readonly Postmaster postmaster = (Postmaster) lornevia.core.ContextBroker.bindToObject("#Postmaster");

        private readonly TransientBulk.Requestor requestor;
		
		public TransientBulkCache(Master master, TransientBulk.Provider provider, System.Int32 capacity)
		{
			this.requestor = new PendingRequestor(this);

			if (master == null || provider == null)
				throw new NullPointerException();
			
			this.master = master;
			this.provider = provider;
			
			this.capacity(capacity);		
		}
		
		public virtual bool contains(DataSet host)
		{
			// A host without a cipher is never cached.
			System.String cipher = this.cipher(host);
			if (cipher == null)
				return false;

			lock (this.monitor)
			{
				return this.cipher2state.containsKey(cipher);
			}
		}
		
		/// <summary>
		/// Creates the State on first request and registers the host with the cipher's relay, so
		/// later consume calls reach it; the trim at the end may evict other states.
		/// </summary>
		public virtual TransientBulk.State get(DataSet host)
		{
			System.String cipher = this.cipher(host);
			if (cipher == null)
				return null;
        		
			lock (this.monitor)
			{
				TransientBulk.State state;
                TransientBulkCache.Relay relay;
				
				state = (TransientBulk.State) this.cipher2state.get(cipher);
				if (state == null)
				{
					state = this.provider.newState(cipher);
					this.cipher2state.put(cipher, state);
				}
				
				relay = (TransientBulkCache.Relay) this.cipher2relay.get(cipher);
				if (relay == null)
				{
                    cipher2relay.put(cipher, relay = new Relay(this));
				}
				relay.add(host);
		        
				this.trim();
				
				return state;
			}
		}
		
		public virtual void execute(Runnable task)
		{
            executor.queueWorkItem(task);
		}

        public virtual void post(Runnable task)
		{
            this.postmaster.post(task);
		}
		
		public virtual void promote(DataSet host)
		{
			TransientBulk.State state;
			
			lock (this.monitor)
			{
				// get takes the same monitor again on this thread, so the host is registered
				// before queuing.
				state = this.get(host);
				if ((state == null))
					return ;
				else if (state.incomplete())
					this.pending.addFirst(state);
			}
			
			// The provider and requestor are called with the monitor released.
			if ((state.incomplete()))
			{
				this.provider.provide(this.requestor);
			}
			else
			{
				// A complete State skips the provider and goes straight to consume.
				this.requestor.consume(state);
			}
		}

        private void trim()
		{
			lock (this.monitor)
			{
				// With a limit of 2 and 3 states, the stalest one is evicted.
				while ((this.cipher2state.size() > this.limit))
				{
					this.evict((TransientBulk.State) this.cipher2state.stalest());
				}
			}
		}
		
		private void evict(TransientBulk.State state)
		{
			if ((state == null))
				return ;

			// Removing the state, its queue entry and its relay means a later get starts fresh for
			// this cipher.
			this.cipher2state.remove(state.cipher());
			this.pending.remove(state);
        	this.cipher2relay.remove(state.cipher());
		}
		
		private System.String cipher(DataSet host)
		{
            return this.master.cipher(host);
		}
		
		public virtual System.Int32 capacity()
		{
			return this.limit;
		}
		
		public virtual void  capacity(System.Int32 value)
		{
			// Lowering the limit trims at once.
			this.limit = (value < TransientBulkCache.minCapacity?TransientBulkCache.minCapacity:value);
			this.trim();
		}

        private class Relay : Runnable
        {
            private readonly Map hostMap;
            private readonly TransientBulkCache owner;

            public Relay(TransientBulkCache instance)
            {
                owner = instance;

                // Weak keys, so the relay does not keep host data sets alive; values are unused.
                this.hostMap = new WeakHashMap();
            }

            public virtual void add(DataSet host)
            {
                if (host == null) return;

                // WeakHashMap is not synchronized, so adds and the snapshot in run share this
                // lock.
                lock (hostMap)
                    this.hostMap.put(host, null);
            }

            public virtual int size()
            {
                return this.hostMap.size();
            }

            public virtual TransientBulk bulk(DataSet host)
            {
                // Tag 2145386512 is tried first; 536940669 is used only when that returns null.
                Bulk bulk = host.getBulkAt(2145386512, 0, null);

                if (bulk==null)
                    bulk = host.getBulkAt(536940669, 0, null);

                return (TransientBulk) bulk;
            }

            public virtual void run()
            {
                DataSet[] hosts;
                // Hosts are copied under the lock so bulks are updated without holding it.
                lock (hostMap)
                {
                    java.util.Set set = hostMap.keySet();
                    int length = hostMap.size();
                    hosts = (DataSet[]) set.toArray(new DataSet[length]);
                }

                for (int i = 0; i < hosts.Length; i++)
                {
                    DataSet host = hosts[i];

                    TransientBulk bulk = this.bulk(host);

                    if (bulk != null)
                    {
                        bulk.update();
                        // Only hosts the Master reports as current cause another promote.
                        if (owner.master.current(host)) 
                        {
                            TransientBulk.State state = owner.get(host);
                            if (state != null)
                            {
                               if (state.incomplete())
                                   owner.promote(host);
                            }
                        }
                    }
                }
            }
        }

        public class PendingRequestor : TransientBulk.Requestor
        {
            private TransientBulkCache owner;
            public virtual TransientBulk.State pending()
            {
                object monitor = owner.monitor;
                lock (monitor)
                {
                    // States completed since they were queued are dropped; null means nothing is
                    // left to fetch.
                    while (!owner.pending.isEmpty())
                    {
                        TransientBulk.State state = 
                            (TransientBulk.State)
                            owner.pending.removeFirst();
                        if (state.incomplete())
                        {
                            return state;
                        }
                    }
                    return null;
                }
            }

            public virtual void consume(TransientBulk.State state)
            {
                object monitor = owner.monitor;
                lock (monitor)
                {
                    TransientBulkCache.Relay relay = 
                        (TransientBulkCache.Relay)
                        owner.cipher2relay.get(state.cipher());
                    // With no living host the state is evicted; otherwise the relay is posted to
                    // update those hosts.
                    if (relay == null || relay.size() == 0)
                    {
                        owner.evict(state);
                    }
                    else
                    {
                        owner.postmaster.post(relay);
                    }
                }
            }
            public PendingRequestor(TransientBulkCache d)
            {
                this.owner = d;
                if(d == null)com.ms.vjsharp.lang.ObjectImpl.getClass((object) d);
            }
        }

        /// <summary>
        /// Supplies each host's cipher and says whether a host is current, which decides if a relay
        /// re-promotes it.
        /// </summary>
        public interface Master
        {
            System.String cipher(DataSet host);
            bool current(DataSet host);
        }
	}
}
