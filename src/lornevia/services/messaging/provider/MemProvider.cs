/*
 * Keeps endpoints in memory with no persistence. bootstrap walks the configured endpoint list and
 * registers each entry through newEndpoint, while store and complete leave envelopes untouched.
 */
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

        /// <summary>
        /// Creates the endpoints the configuration lists.
        /// </summary>
        public override void bootstrap(DataSet config) {
            DataAttribute endpoints = config.get(Provider.Model.endpoint);
            // When the endpoint attribute is missing, the null check ends the loop at once, so the
            // provider starts with no endpoints.
            for (int i = 0; endpoints != null && i < endpoints.size(); i++) {
                newEndpoint((DataSet)endpoints.getAt(i));
            }
        }

        public override void store(Envelope envelope) {
        }

        public override void complete(Envelope envelope) {
        }
    }
}
