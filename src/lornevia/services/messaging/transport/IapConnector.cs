/*
 * Connects the bus to a remote service over one shared channel. channel() creates the channel on
 * first use, and every connection reuses it until close() disposes of it. Each ConnectionImpl
 * wraps that channel in its own Proxy, named after the connection. transact stamps the connection
 * name as the packet source and passes the packet to the secure base class, and the string
 * transact overload sends text through the connection's proxy. Proxy events of type 2052 reach a
 * connection as a listener callback and become pending notices on its relay. A shutdown report on
 * the channel raises the connector's closed event.
 */
using System.Runtime.CompilerServices;

using lornevia.data.model;
using lornevia.toolkit.utility;

namespace lornevia.services.messaging.transport
{
    public partial class IapConnector : SecureConnector, IapProtocol
    {
        /// <summary>
        /// All connections share this field. The synchronized close and channel methods guard it,
        /// and a null value means the next channel() call builds a new channel.
        /// </summary>
        private Channel connection;

        public IapConnector(DataSet config) : base(new Bus.Address(config.getStringAt(Connector.Model.name, 0)).uri()) {
        }

        /// <summary>
        /// Synchronized with channel(), so no connection can obtain the channel while it is being
        /// disposed. Clearing the field lets a later connection open a new one.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void close() {
            if (connection != null)
                connection.dispose();
            connection = null;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private Channel channel() {
            // The channel targets the authority part of the connector URI. A shutdown handler is
            // attached to each new channel, so a shutdown of that channel closes this connector.
            if (connection == null) {
                connection = new Channel(uri().getAuthority(),
                                         (lornevia.toolkit.Postmaster)lornevia.core.ContextBroker.bindToObject("#Postmaster"));
                connection.addShutdownHandler(new ShutdownHandler(this));
            }
            return connection;
        }

        public override Connection newConnection(Bus.Address address) {
            Connection connection = new ConnectionImpl(this, address);

            return connection;
        }

        private class ConnectionImpl : Connection, lornevia.toolkit.Proxy.Listener
        {
            /// <summary>
            /// Passed unchanged to the secure transact. The constructor sets it to null, so it
            /// stays null unless something assigns this public field.
            /// </summary>
            public java.security.PrivateKey privateKey;
            public Bus.Listener relay;
            public Proxy proxy;

            /// <summary>
            /// Serializes transact on this connection, so stamping the source and running the
            /// exchange happen as one step.
            /// </summary>
            private readonly object mutex;

            private IapConnector iapConnector;

            public ConnectionImpl(IapConnector _this, Bus.Address address) : base(_this, address) {
                iapConnector = _this;

                privateKey = null;
                mutex = new object();

                // Fetching the channel here opens it if no connection has done so yet. The proxy
                // is then registered under this connection's name.
                Channel _channel = _this.channel();

                if (_channel != null)
                    proxy = new Proxy(_channel, name());
                else
                    throw new java.lang.IllegalStateException("connector is down.");
            }

            /// <summary>
            /// Holds a single relay and replaces any earlier one. It then subscribes this
            /// connection to the proxy's 2052 events.
            /// </summary>
            public override void addRelay(Bus.Listener relay, bool update) {
                this.relay = relay;
                proxy.addListener(this);
            }

            public virtual void removeRelay(Connector.Listener relay) {
                proxy.removeListener(this);
                this.relay = null;
            }

            public override DataSet transact(DataSet input) {
                lock (mutex) {
                    input.set(Packet.source, name());
                    return iapConnector.transact(this, privateKey, input);
                }
            }

            /// <summary>
            /// The proxy calls this for subscribed events. The message content is not passed on,
            /// because the relay only learns that this connection has something pending. Events
            /// that arrive while no relay is set are dropped.
            /// </summary>
            public virtual void occurred(lornevia.toolkit.Proxy.Message message) {
                if (relay != null)
                    relay.pending(this);
            }
        }

        public override DataSet transact(Connection connection, java.security.PrivateKey privateKey, DataSet input) {
            DataSet output = base.transact(connection, privateKey, input);

            return output;
        }

        /// <summary>
        /// The cast requires a connection created by this connector's newConnection. The text round
        /// trip then goes through that connection's own proxy.
        /// </summary>
        public override string transact(Connection connection, string input) {
            string output = ((ConnectionImpl)connection).proxy.transact(input);

            return output;
        }

        private class Channel : lornevia.toolkit.Connection
        {
            public Channel(string service, lornevia.toolkit.Postmaster postmaster) : base(service, 3, 8, postmaster, null) {
            }

            public override int getType() {
                int type = 128;

                return type;
            }

            public override string getProvider() {
                string provider = "|";

                return provider;
            }

            public override string getAlias() {
                // The server address comes from a stored preference keyed by this connector's
                // class. It falls back to localhost:5204 when no preference is set.
                string alias = lornevia.toolkit.Connection.getPreference(getProviderClass(), "server", "localhost:5204");

                return alias;
            }

            public virtual java.lang.Class getProviderClass() {
                java.lang.Class provider = java.lang.Class.FromType(typeof(IapConnector));

                return provider;
            }

            public override string getProviderOptions(object[] args) {
                string options = "";

                return options;
            }

            /// <summary>
            /// Returns true in every case and does not look at the arguments.
            /// </summary>
            public override bool invoke(object[] args) {
                bool invoked = true;

                return invoked;
            }

            public override lornevia.toolkit.Proxy register(lornevia.toolkit.Proxy proxy) {
                proxy = base.register(proxy);

                return proxy;
            }

            public override void dispose() {
                base.dispose();
            }
        }

        private partial class Proxy : lornevia.toolkit.Proxy
        {
            private const int timeout = 0x7fffffff;

            private readonly object mutex;

            public sealed class AvailableEvent : lornevia.toolkit.Proxy.Event
            {
                public AvailableEvent(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message) : base(source, message) {
                }
            }

            private class BindReply : lornevia.toolkit.Proxy.Reply
            {
                public bool succeeded;

                /// <summary>
                /// Reads two ints in order and skips the first. The second becomes the success
                /// flag, which is true when nonzero. The read order must match the layout of the
                /// reply frame.
                /// </summary>
                public BindReply(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message) : base(source, message) {
                    int _exthan = message.getInt();
                    succeeded = message.getInt() != 0;
                }
            }

            private partial class TransactReply : lornevia.toolkit.Proxy.Reply
            {
                public bool succeeded;
                public string output;
            }

            /// <summary>
            /// The same code, 2052, appears in removeListener and constructEvent. The three must
            /// stay equal, or subscribed listeners never receive the events built there.
            /// </summary>
            public virtual void addListener(lornevia.toolkit.Proxy.Listener listener) {
                addEventListener(2052, listener);
            }

            public virtual void removeListener(lornevia.toolkit.Proxy.Listener listener) {
                removeEventListener(2052, listener);
            }

            public override lornevia.toolkit.Proxy.Event constructEvent(int type, lornevia.toolkit.ReadBuffer message) {
                switch (type) {
                case 2052:
                    return new AvailableEvent(this, message);
                }
                return null;
            }

            /// <summary>
            /// Maps reply codes to reply classes. Any other code yields null.
            /// </summary>
            public override lornevia.toolkit.Proxy.Reply constructReply(int type, lornevia.toolkit.ReadBuffer message) {
                switch (type) {
                case 2049:
                    return new BindReply(this, message);
                case 2051:
                    return new TransactReply(this, message);
                }
                return null;
            }
        }

        public class ShutdownHandler : ErrorReport.Handler
        {
            private IapConnector connector;

            /// <summary>
            /// Compares the exact description text, and any other report is ignored. The method
            /// returns false in every case, so the report is always reported as not handled.
            /// </summary>
            public virtual bool handled(ErrorReport report) {
                if ("connection closed due to shutdown".Equals(report.description))
                    connector.raiseClosedEvent();
                return false;
            }

            public ShutdownHandler(IapConnector connector) {
                this.connector = connector;
            }
        }
    }
}
