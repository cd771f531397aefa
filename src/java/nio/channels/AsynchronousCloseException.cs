/*
 * A ClosedChannelException subtype whose default message says another thread closed the channel.
 */
namespace java.nio.channels {

    using System;

    public class AsynchronousCloseException : ClosedChannelException {
        public AsynchronousCloseException(): base("The channel is closed by another thread.") {
        }
        public AsynchronousCloseException(String message): base(message) {
        }
    }
}
