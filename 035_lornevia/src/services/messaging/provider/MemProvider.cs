using lornevia.data.model;

namespace lornevia.services.messaging.provider
{
    public class MemProvider : Provider
    {
        public MemProvider(DataSet config) : base(config) {
        }

        public override Endpoint newEndpoint(DataSet host) {
            Endpoint endpoint = addEndpoint(host);

            return endpoint;
        }

        public override void store(Envelope envelope) {
        }

        public override void complete(Envelope envelope) {
        }
    }
}
