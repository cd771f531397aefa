using lornevia.util;
using lornevia.services.messaging;

namespace lornevia.services {
    /// <summary>
    /// Abstraction of the computing environment the toolkit will run with.
    /// </summary>
    public interface ServiceContext : Postable {
        /// <summary>
        /// The URI domain objects use as the name space identifier.
        /// </summary>
        java.net.URI domain();
        /// <summary>
        /// Releases an instance of a worker,subject to be scheduled on a thread
        /// from a thread pool.
        /// </summary>
        /// <param name='worker'>the scheduled routine to be executed..</param>
        void schedule(java.lang.Runnable worker);
        /// <summary>
        /// Releases an instance of a worker,subject to be scheduled on a thread
        /// from a thread pool.
        /// </summary>
        /// <param name='worker'>the scheduled routine to be executed.</param>
        /// <param name='delay'>the number of milliseconds the engine is
        /// requested to wait for the start of the execution.</param>
        void schedule(java.lang.Runnable worker, int delay);
        /// <summary>
        /// Subsribes the invoked object to the specified message destination.
        /// </summary>
        /// <param name="address">the address of a queue or topic receiving
        /// messages.</param>
        /// <param name="listener">the receiver of the messages sent to
        /// the queueu.</param>
        void subscribe(Bus.Address address, Bus.Listener listener);
        /// <summary>
        /// Create a bindig to a destination of messages. The connection is not
        /// synchronized: the caller must implicitly state synchronization
        /// of send and receive service invocations.
        /// </summary>
        /// <param name="address">the destination of message communications,
        /// such as a queue or a topic  </param>
        /// <returns>the communication medium with the specified address</returns>
        Connection connection(Bus.Address address);
    }
}
