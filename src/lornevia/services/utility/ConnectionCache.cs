/*
 * Keeps one Channel per URI and, inside each channel, one Tuple per bus address holding that
 * address's listener and connection. subscribe finds or creates both, taking the cache's map lock
 * and then the channel's lock, always in that order. It asks the channel to schedule itself on the
 * service context when the tuple has no connection yet. cancel removes an address; once a channel
 * has none left, it is dropped from the map, stops listening to its connector, and the connector
 * is revoked.
 */
namespace lornevia.services.utility
{
    using com.ms.vjsharp.lang;
    using java.net;
    using lornevia.services.messaging;
    using Bus = lornevia.services.messaging.Bus;

    public partial class ConnectionCache
    {
        private ServiceContext context;

        /// <summary>
        /// Keyed by address.uri(), so addresses sharing a URI share one Channel and one Connector.
        /// </summary>
        private java.util.HashMap channels;

        public ConnectionCache(ServiceContext context)
        {
            this.channels = new java.util.HashMap();
            this.context = context;
        }

        public virtual Connection subscribe(Bus.Address address, Bus.Listener listener)
        {
            object jloMonitor;
            jloMonitor = this.channels;
            lock (jloMonitor)
            {
                Channel channel = (Channel)this.channels.get(address.uri());
                if (channel == null)
                {
                    channel = new Channel(this, address.uri());
                    this.channels.put(address.uri(), channel);
                }
                // The returned connection is null while the tuple has none, and in that case a
                // restore has been requested.
                return channel.subscribe(address, listener).connection;
            }
        }

        public virtual Connection connection(Bus.Address address)
        {
            // A null listener keeps any listener already set for the address.
            return this.subscribe(address, null);
        }

        public virtual void cancel(Bus.Address address)
        {
            object jloMonitor;
            jloMonitor = this.channels;
            lock (jloMonitor)
            {
                Channel channel = (Channel)this.channels.get(address.uri());
                // The channel is dropped only once its last address is cancelled, and with it its
                // connector and its listening to it; cancel on an unknown URI does nothing.
                if (channel != null && channel.cancel(address) == 0)
                {
                    this.channels.remove(address.uri());
                    channel.connector.removeListener(channel);
                    Connector.revoke(channel.connector);
                }
            }
        }

        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }

        /// <summary>
        /// A connection member class.
        /// </summary>
        private partial class Channel : Connector.Listener, java.lang.Runnable
        {
            public readonly URI uri;

            public Connector connector;

            private bool scheduled;

            private java.util.HashMap connections;

            private ConnectionCache cache;

            public Channel(ConnectionCache cache, URI uri)
            {
                this.cache = cache;
                if (cache == null)
                {
                    this.cache.GetType();
                }

                this.connections = new java.util.HashMap();
                this.uri = uri;
                this.scheduled = false;
                // Each channel obtains its connector for the URI at construction and listens to it
                // until cancel drops the channel.
                this.connector = Connector.register(uri);
                this.connector.addListener(this);
            }

            public virtual Connection connection(Bus.Address address)
            {
                return this.subscribe(address, null).connection;
            }

            public virtual Tuple subscribe(Bus.Address address, Bus.Listener listener)
            {
                ConnectionCache.Channel channel = this;
                object result;
                object jloMonitor;
                jloMonitor = this.connections;
                lock (jloMonitor)
                {
                    // Addresses are matched by their equals and hashCode, so an equal address
                    // subscribed twice reuses one tuple, and a non-null listener replaces the
                    // earlier one.
                    Tuple tuple = (Tuple)this.connections.get(address);
                    if (tuple == null)
                    {
                        tuple = new Tuple(address, null);
                        this.connections.put(address, tuple);
                    }
                    if (listener != null) tuple.listener = listener;
                    // A restore is requested on every subscribe while the connection is missing;
                    // restore itself ignores the request while one is already scheduled.
                    if (tuple.connection == null) channel.restore(10);
                    result = tuple;
                }
                return (Tuple)result;
            }

            public virtual int cancel(Bus.Address address)
            {
                object result;
                object jloMonitor;
                jloMonitor = this.connections;
                lock (jloMonitor)
                {
                    Tuple tuple = (Tuple)this.connections.get(address);
                    if (tuple != null)
                    {
                        this.connections.remove(address);
                    }
                    // The count left after removal is returned even when the address was unknown;
                    // ConnectionCache.cancel drops the channel only when that count is 0.
                    result = this.connections.size();
                }
                return (int)result;
            }

            private void restore(int timeout)
            {
                object jloMonitor;
                jloMonitor = this.connections;
                lock (jloMonitor)
                {
                    // The flag is checked and set under the connections lock, so once it is set no
                    // further schedule of this channel is placed.
                    if (this.scheduled)
                    {
                        return;
                    }
                    // The channel itself is the Runnable handed to the context, and the timeout is
                    // passed through unchanged.
                    this.cache.context.schedule(this, timeout);
                    this.scheduled = true;
                }
            }

            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Per-address state: the address, its latest listener, and its connection, which starts as
        /// null.
        /// </summary>
        private class Tuple
        {
            public Bus.Address address;

            public Bus.Listener listener;

            public Connection connection;

            public Tuple(Bus.Address address, Bus.Listener listener)
            {
                this.address = address;
                this.listener = listener;
            }

            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
    }
}
