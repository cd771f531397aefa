/*
 * Provides static entry points of a DICOM toolkit that forward to association and trace helpers,
 * along with nested types that callers extend or fill in. Message calls identify a peer by a long
 * handle, and msgGetDataLenToSend resolves that handle through Association.of before asking for
 * the length. A DcmMsgHandler subclass supplies the transport callbacks: onClose, onPrimitiveIn,
 * onRead and onWrite must be implemented, while the connection, listen and timer callbacks do
 * nothing unless overridden. ReturnParam carries results back out, and the TCONN fields number
 * connection events.
 */
using System;
using System.Runtime.InteropServices;

namespace lornevia.data.dicom
{
    public partial class DcmDicomTk
    {
        // Methods
        public static int msgGetDataLenToSend(long peer)
        {
            // The peer handle is resolved on every call, so nothing about the association is kept
            // in this class.
            return Association.of(peer).dataLenToSend();
        }

        public static void msgSetIdle(long peer)
        {
        }

        public static unsafe void msgSetTrace(int level, [MarshalAs(UnmanagedType.U1)] bool on, long stream)
        {
            // The flag is marshalled as a one-byte value, and all three arguments pass to setTrace
            // unchanged.
            setTrace(level, on, stream);
        }

        public static void dcmDictBeginUpdate()
        {
            // The calling thread holds the monitor until it calls Monitor.Exit on
            // dictionaryUpdate, and because monitors are reentrant, each nested begin needs its
            // own exit.
            System.Threading.Monitor.Enter(dictionaryUpdate);
        }

        public abstract class DcmMsgHandler
        {
            // Methods
            public abstract void onClose();

            public virtual void onConnectRequest(string address)
            {
            }

            public virtual void onAccept(long newPeer)
            {
            }

            public virtual void onListen(string port)
            {
            }

            public abstract void onPrimitiveIn(int primitive);

            /// <summary>
            /// buff is a native address passed as a long; the return value is the number of bytes
            /// moved.
            /// </summary>
            public abstract long onRead(long buff, long len);

            public abstract long onWrite(long buff, long len);

            public virtual void onStartTimer(int seconds)
            {
            }

            public virtual void onStopTimer()
            {
            }
        }

        public class ReturnParam
        {
            // Methods
            public int getIntValue()
            {
                return this.intval;
            }

            public object getValue()
            {
                return this.value;
            }

            public void setValue(object val)
            {
                this.value = val;
            }

            /// <summary>
            /// This writes only intval, so after setValue(5), getValue and ToString still return
            /// whatever object was stored before.
            /// </summary>
            public void setValue(int val)
            {
                this.intval = val;
            }

            /// <summary>The value as text, as the callers read strings back.</summary>
            public override string ToString()
            {
                // A null value yields an empty string rather than null, so callers can use the
                // result without checking for null.
                return this.value == null ? "" : this.value.ToString();
            }

            // Fields
            private object value;
            private int intval;
        }

        public abstract class DicomLogger
        {
            // Methods
            public abstract void logDicomMessage(int type, string source, string message, string additionalMsg);
        }

        public class BulkDataRef
        {
            // Fields
            public long source;
            public int offset;
            public int length;
            public string ts;
        }

        // Fields
        public static DcmDicomTk.DicomLogger dicomLogger = null;
        /// <summary>
        /// These are plain public static fields rather than const or readonly, so any code can
        /// reassign them at runtime.
        /// </summary>
        public static int TCONN_INDICATION = 0;
        public static int TCONN_CONFIRMATION = 1;
        public static int TCONN_READABLE = 2;
        public static int TCONN_WRITEABLE = 3;
        public static int TCONN_CLOSED = 4;
        /// <summary>
        /// TCONN_TIMEOUT is negative to keep it apart from the connection states numbered from
        /// zero.
        /// </summary>
        public static int TCONN_TIMEOUT = -1;
    }
}
