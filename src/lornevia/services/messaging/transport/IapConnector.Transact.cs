/*
 * Binds a client-side proxy to a named endpoint on the server's bus object, then sends it string
 * packets and waits for each answer. The constructor and transact follow one pattern: an
 * AsyncReply is registered with addListener, the result is packed ahead of the argument, the
 * request is sent, and the connection waits up to timeout for the reply's state. The reply object
 * built from the answer message, a BindReply or a TransactReply, carries the success flag and
 * output that decide whether the call returns or throws.
 */
using lornevia.data.model;

namespace lornevia.services.messaging.transport
{
    public partial class IapConnector
    {
        private partial class Proxy
        {
            /// <summary>
            /// The bus object of the server, bound to the endpoint of the given name.
            /// </summary>
            public Proxy(Channel channel, string name) : base(channel, IapProtocol.IAP_DSB_SERVER)
            {
                // Created before any transact call can run, because transact locks on this object.
                mutex = new object();
                lornevia.toolkit.utility.AsyncReply reply = new lornevia.toolkit.utility.AsyncReply(this);
                // The value from addListener is packed first so the server's answer can be matched
                // to this reply; the endpoint name follows it.
                new Specific(this, IapProtocol.IAP_DSB_O_BIND).pack(addListener(reply, null)).pack(name).send();
                connection.wait(reply, timeout, false);
                // If the state is not a BindReply, the cast yields null, and that case throws the
                // same exception as a refused bind.
                BindReply bound = reply.state() as BindReply;
                if (bound == null || !bound.succeeded)
                    throw new java.lang.IllegalStateException("can't bind endpoint '" + name + "'");
            }

            /// <summary>
            /// Sends a packet (as XML) to the bound endpoint and returns the answer.
            /// </summary>
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/rmi/RemoteException;")]
            public virtual string transact(string input)
            {
                // Transactions on one proxy are serialized, so at most one of its requests is
                // waiting for an answer at any time.
                lock (mutex)
                {
                    lornevia.toolkit.utility.AsyncReply reply = new lornevia.toolkit.utility.AsyncReply(this);
                    new Specific(this, IapProtocol.IAP_DSB_O_TRANSACT).pack(addListener(reply, null)).pack(input).send();
                    connection.wait(reply, timeout, false);
                    TransactReply answer = reply.state() as TransactReply;
                    // A null answer means the reply state was not a TransactReply, so no usable
                    // answer came back within the wait.
                    if (answer == null)
                        throw new java.rmi.RemoteException("no reply from " + connection);
                    // On failure, the server's output text becomes the exception message.
                    if (!answer.succeeded)
                        throw new java.rmi.RemoteException(answer.output);
                    return answer.output;
                }
            }

            private partial class TransactReply
            {
                public TransactReply(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message) : base(source, message)
                {
                    // The first int is read so that the flag and the string that follow are taken
                    // from the right place in the message.
                    int _exthan = message.getInt();
                    succeeded = message.getInt() != 0;
                    output = message.getString();
                }
            }
        }
    }
}
