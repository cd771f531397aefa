/*
 * Connects the bus directly to an in-process provider. Each connection resolves its endpoint by
 * name once, stamps itself as the packet source and calls the endpoint synchronously. Relays
 * subscribe directly on that endpoint. The provider is either passed in or built from the
 * configuration.
 */
using lornevia.data.model;

namespace lornevia.services.messaging.transport
{
    public class LocalConnector : Connector
    {
        private class ConnectorImpl : Connection
        {
            private Endpoint endpoint;
            private readonly object mutex;

            public ConnectorImpl(LocalConnector _this, Bus.Address address) : base(_this, address) {
                mutex = new object();
                // An unknown name makes the constructor fail at once, so every connection that
                // exists has an endpoint.
                endpoint = _this.inner.endpoint(name());
                if (endpoint == null)
                    throw new java.lang.IllegalArgumentException("invalid endpoint name");
            }

            public override DataSet transact(DataSet input) {
                lock (mutex) {
                    // The lock keeps the source stamp and the endpoint call together when several
                    // threads share this connection.
                    input.set(Packet.source, name());
                    return endpoint.transact(input);
                }
            }

            public override void pollPace(int pace) {
                this.pace = pace;
            }

            public override void addRelay(Bus.Listener relay, bool update) {
                endpoint.addListener(relay);
            }

            public override void removeRelay(Bus.Listener relay) {
                endpoint.removeListener(relay);
            }
        }

        private readonly Provider inner;

        public LocalConnector(Provider provider) : base(new Bus.Address("local:" + provider.name()).uri()) {
            inner = provider;
        }

        public LocalConnector(DataSet config) : base(new Bus.Address("local:" + config.getStringAt(Connector.Model.name, 0)).uri()) {
            inner = Provider.newInstance(config);
        }

        public override Connection newConnection(Bus.Address address) {
            Connection connection = new ConnectorImpl(this, address);

            return connection;
        }

        /// <summary>
        /// Nothing is released here, because connections hold only endpoint references.
        /// </summary>
        public override void close() {
        }
    }
}
