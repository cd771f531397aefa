/*
 * An AsynchronousCloseException subtype that inherits that class's fixed default message.
 */
namespace java.nio.channels {
    public class ClosedByInterruptException : AsynchronousCloseException {
        public ClosedByInterruptException() {
        }
    }
}
