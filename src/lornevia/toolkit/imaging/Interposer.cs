/*
 * Asks the server, through proxy type 200401, to capture a source proxy's pixels into a
 * destination raster. Each capture first waits for the server to go quiet, then sends one request
 * that carries a listener id. The server's reply is built into a CaptureReply for that listener.
 * The connection is kept in a static field that newInstance sets and that the constructor and the
 * wait both read.
 */
using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging
{
    /// <summary>
    /// Interpocer proxy.
    /// </summary>
    public class Interposer : Proxy
    {
        public const int DEFAULT_FAILSAFE = 30000;
        private const int CAPTURE_REQUEST = 20041102;
        private const int CAPTURE_REPLY = 20041201;

        /// <summary>
        /// Shared by every Interposer. The parameterless constructor reads it, so newInstance must
        /// set it first, and a later newInstance changes the connection that waitForIdleServer uses
        /// for all instances.
        /// </summary>
        private static ImagingConnection connection;
        /// <summary>
        /// Cached failsafe in ms; zero means not yet read.
        /// </summary>
        private static int _failsafe;

        public static Interposer newInstance(ImagingConnection connection)
        {
            Interposer.connection = connection;
            return new Interposer();
        }

        public Interposer() : base(connection, 200401)
        {
        }

        /// <summary>
        /// Only CAPTURE_REPLY messages become replies here; any other type gets null.
        /// </summary>
        public override Proxy.Reply constructReply(int type, ReadBuffer message)
        {
            if (type == CAPTURE_REPLY)
            {
                return new CaptureReply(this, message);
            }
            return null;
        }

        /// <summary>
        /// Reads "idle.failsafe" under ImagingConnection's class, the key ImagingConnection also
        /// uses; a preference of 0 is read again on every call.
        /// </summary>
        private int failsafe()
        {
            if (_failsafe == 0)
            {
                _failsafe = lornevia.util.Preference.getInt(java.lang.Class.FromType(typeof(ImagingConnection)), "idle.failsafe", DEFAULT_FAILSAFE);
            }
            return _failsafe;
        }

        /// <summary>
        /// Pings with a 500 ms wait, flushes both ends, then waits up to the failsafe for an Idler
        /// evaluated with 2 retries. Unlike ImagingConnection.idle, a timeout or false result is
        /// not checked, so the capture goes ahead anyway.
        /// </summary>
        private void waitForIdleServer()
        {
            connection.wait(Ping.newInstance(connection, true), 500, false);
            connection.remoteflush();
            connection.flush();
            connection.postmaster.wait(new Idler(connection).evaluate(2), failsafe(), false);
        }

        public virtual void capture(Proxy.Listener listener, object token, Proxy source, Raster destination)
        {
            waitForIdleServer();
            // Request layout: listener id from addListener, source handle, destination handle,
            // then 0.
            new Specific(this, CAPTURE_REQUEST).pack(addListener(listener, token)).pack(source.handle).pack(destination.handle).pack(0).send();
        }

        public virtual lornevia.util.AsyncResult capture(object token, Proxy source, Raster destination)
        {
            // The AsyncReply serves as the listener and is returned for the caller to wait on.
            AsyncReply reply = new AsyncReply(this);
            capture(reply, token, source, destination);
            return reply;
        }

        private class Specific : Proxy.Specific
        {
            public Specific(Interposer interposer, int type) : base(interposer.me(), type)
            {
            }
        }

        public class CaptureReply : Proxy.Reply
        {
            public readonly Status status;
            public readonly java.awt.Dimension size;
            public readonly int format;
            public readonly int bpp;
            public readonly int skip;

            /// <summary>
            /// Three ints are skipped before the status; width is read before height because C#
            /// evaluates the Dimension arguments left to right.
            /// </summary>
            public CaptureReply(Proxy proxy, ReadBuffer message) : base(proxy, message)
            {
                message.skipInt();
                message.skipInt();
                message.skipInt();
                status = Status.lookup(message.getInt());
                size = new java.awt.Dimension(message.getInt(), message.getInt());
                format = message.getInt();
                bpp = message.getInt();
                skip = message.getInt();
            }

            public override string ToString()
            {
                return base.ToString() + ": " + status.ToString() + ", " + size.ToString()
                    + ", format: " + format + ", bpp: " + bpp + ", skip: " + skip;
            }

            public sealed class Status : Ordinal
            {
                /// <summary>
                /// Declared above the instances because static initializers run in textual order,
                /// and each Status constructor needs the vector to exist.
                /// </summary>
                private static java.util.Vector ordinals = new java.util.Vector();

                public static readonly Status Okay = new Status("Okay");
                public static readonly Status Expired = new Status("Expired");
                public static readonly Status BadSource = new Status("BadSource");
                public static readonly Status BadDestination = new Status("BadDestination");

                private Status(string name) : base(name, ordinals)
                {
                }

                public static Status lookup(int value)
                {
                    return (Status)Ordinal.lookup(value, ordinals);
                }
            }
        }
    }
}
