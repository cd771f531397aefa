/*
 * Runs one DICOM association's upper layer and message exchange, reached through a peer number
 * that PeerTable maps to an Association. The static msg* calls take that number: set-up calls fill
 * the presentation contexts, msgSendAssocPrimitive and msgTransportEvent drive the association
 * PDUs, and the message calls build a command in outCommand that sendCommand encodes and sendPdvs
 * cuts into queued PDUs. Incoming bytes pass through receive, received, takePdvs and message,
 * which set inCommand and inData before tell informs the handler. Most entry points that touch the
 * queues lock the Association, while the trace streams share the lock on traces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace lornevia.data.dicom
{
    /// <summary>
    /// The toolkit's DICOM upper layer (PS3.8) and message exchange (PS3.7) of one association.
    /// The association's handler moves the bytes (onRead/onWrite over its transport), is told
    /// of every primitive that comes in (onPrimitiveIn), opens and closes the transport
    /// (onConnectRequest/onClose) and keeps the timer (onStartTimer). A message that comes in
    /// is taken whole, command and data set, before its primitive is told; the transport is
    /// read no further until the next read event, so that its data can be read first.
    /// </summary>
    public partial class DcmDicomTk
    {
        /// <summary>
        /// Each log kind is its own bit, so setLogging takes an OR of them and log tests with AND;
        /// a feature set of 24 (8 | 16) passes warnings and association traces but not message
        /// errors.
        /// </summary>
        private const int LOG_ERROR_ENC = 1;
        private const int LOG_ERROR_MSG = 2;
        private const int LOG_WARNING = 8;
        private const int LOG_TRACE_ASSOC = 16;
        private const int LOG_TRACE_MESSAGE = 32;

        /// <summary>
        /// Zero, the default, lets nothing through to the logger.
        /// </summary>
        private static int logFeatures;
        /// <summary>
        /// One slot per trace level: 0 for primitives, 1 for commands and data sets, 2 for PDUs,
        /// matching the levels passed to trace.
        /// </summary>
        private static readonly JoeStream[] traces = new JoeStream[3];

        /// <summary>
        /// Seconds handed to onStartTimer after a release request or release response is sent.
        /// </summary>
        private static int arTimeout = 30;
        /// <summary>
        /// When these are null, userInformation falls back to implClassUID or implVersion, then to
        /// the defaults.
        /// </summary>
        private static string assocImplUID;
        private static string assocImplVersion;
        /// <summary>
        /// Sent to the peer as the maximum-length item in the user information of every request and
        /// acceptance.
        /// </summary>
        private static int maxLength = 16384;

        /// <summary>Which kinds of messages go to the logger (the first logger set stays).</summary>
        public static void setLogging(int featureSet, DcmDicomTk.DicomLogger logger)
        {
            // The feature set always replaces the old one; a null logger leaves the logger set
            // before in place.
            logFeatures = featureSet;
            if (logger != null)
            {
                dicomLogger = logger;
            }
        }

        internal static void log(int type, string source, string message, string additional)
        {
            // The logger is read once into a local, so the check and the call use the same
            // instance.
            DicomLogger logger = dicomLogger;
            if (logger != null && (logFeatures & type) != 0)
            {
                logger.logDicomMessage(type, source, message, additional);
            }
        }

        /// <summary>Starts or stops the trace of a level (associations, messages, PDUs) to a stream.</summary>
        private static void setTrace(int level, bool on, long stream)
        {
            // Levels outside 0-2 are ignored.
            if (level < 0 || level >= traces.Length)
            {
                return;
            }
            // Turning a level off, or passing stream 0, stores null, which stops its trace; a new
            // stream gets a reference before it is stored so the slot owns one.
            JoeStream s = on && stream != 0 ? JoeStream.of(stream) : null;
            if (s != null)
            {
                s.addRef();
            }
            JoeStream old;
            // The swap happens under the lock, and the old stream is released after the lock is
            // left.
            lock (traces)
            {
                old = traces[level];
                traces[level] = s;
            }
            if (old != null)
            {
                old.release();
            }
        }

        private static void trace(int level, string text)
        {
            // The write happens under the traces lock so setTrace cannot release the stream
            // mid-write; the inner lock orders writes when levels share one stream. Each line
            // starts with the local time of day to the millisecond.
            lock (traces)
            {
                JoeStream s = traces[level];
                if (s != null)
                {
                    lock (s)
                    {
                        s.write(System.Text.Encoding.UTF8.GetBytes(DateTime.Now.ToString("HH:mm:ss.fff ") + text + "\n"));
                    }
                }
            }
        }

        public static void msgSetARTimeout(int seconds)
        {
            // No range check: the value goes to onStartTimer as it is.
            arTimeout = seconds;
        }

        public static void msgSetImplementation(string uid, string version)
        {
            assocImplUID = uid;
            assocImplVersion = version;
        }

        /// <summary>The longest P-DATA-TF PDU this side takes (0: any).</summary>
        public static void msgSetMaxLength(int size)
        {
            // Written as it is into the maximum-length item of the user information.
            maxLength = size;
        }

        // ------------------------------------------------------------------------------------
        // Messages and their primitives
        // ------------------------------------------------------------------------------------

        // the services: the primitive of the request (the indication, response and confirmation
        // follow it) and the command field of the request (PS3.7 E.1)
        private static readonly int[] services = {
            9, 0x0001, 13, 0x0020, 17, 0x0021, 21, 0x0030, 25, 0x0FFF, 27, 0x0110,
            31, 0x0120, 35, 0x0130, 39, 0x0140, 43, 0x0150, 47, 0x0100 };

        /// <summary>The primitive of a command that came in.</summary>
        private static int primitiveOf(int field)
        {
            // Rows pair a request primitive with its command field. A request field (bit 15 clear)
            // yields primitive + 1, and a response field (bit 15 set) yields primitive + 3. For
            // example, 0x8020 masks to 0x0020, matches row 13 and returns 16. An unknown field
            // gives 0, which message turns into an exception.
            for (int i = 0; i < services.Length; i += 2)
            {
                if (services[i + 1] == (field & 0x7FFF))
                {
                    return services[i] + ((field & 0x8000) != 0 ? 3 : 1);
                }
            }
            return 0;
        }

        /// <summary>The command field of a primitive that goes out.</summary>
        private static int fieldOf(int primitive)
        {
            // A row's own primitive gives the request field, and that primitive + 2 gives the
            // field with bit 15 set; for example, 15 matches 13 + 2 and returns 0x8020. Any other
            // number throws.
            for (int i = 0; i < services.Length; i += 2)
            {
                if (services[i] == primitive)
                {
                    return services[i + 1];
                }
                if (services[i] + 2 == primitive)
                {
                    return services[i + 1] | 0x8000;
                }
            }
            throw new java.lang.IllegalArgumentException("Not a message primitive: " + primitive);
        }

        /// <summary>The tag of a command element in a command of the field.</summary>
        private static int commandTag(int element, int field)
        {
            // Only requests (bit 15 clear) of the four listed fields use the "requested" tags for
            // elements 0 and 1; their responses and every other command use the affected tags. For
            // example, element 0 gives 0x00000003 in field 0x0120 but 0x00000002 in 0x8120.
            int svc = field & 0x7FFF;
            bool requested = (field & 0x8000) == 0 && (svc == 0x0110 || svc == 0x0120 || svc == 0x0130 || svc == 0x0150);
            switch (element)
            {
                case 0:
                    return requested ? 0x00000003 : 0x00000002;
                case 1:
                    return requested ? 0x00001001 : 0x00001000;
                case 2:
                    return 0x00000700;
                case 3:
                    return 0x00000600;
                case 4:
                    return 0x00001002;
                case 5:
                    return 0x00001008;
                case 6:
                    return 0x00001005;
                case 7:
                    return 0x00000902;
                case 8:
                    return 0x00000901;
                case 9:
                    return 0x00000903;
                // Element numbers outside 0-9 throw rather than returning a tag.
                default:
                    throw new java.lang.IllegalArgumentException("Unknown command element " + element);
            }
        }

        // the toolkit's priorities (low, medium, high) as PS3.7 numbers them
        private static readonly int[] priorities = { 2, 0, 1 };

        // the presentation context results of PS3.8 and those of the toolkit map both ways alike
        private static readonly int[] pcResults = { 0, 3, 4, 1, 2 };

        // ------------------------------------------------------------------------------------
        // The association
        // ------------------------------------------------------------------------------------

        internal class PresCtx
        {
            /// <summary>
            /// Ids are odd numbers handed out by msgAddPresCtx, or the ids read from an incoming
            /// request.
            /// </summary>
            internal int id;
            internal string abstractSyntax;
            internal readonly List<string> ts = new List<string>();
            /// <summary>
            /// Reset by msgGetPresContext and advanced by msgGetTransferSyntax, so each proposed
            /// transfer syntax is returned once.
            /// </summary>
            internal int tsCursor;
            /// <summary>
            /// roleProposed marks a role selection item to send in a request, or one that came in
            /// one; roleAccepted marks one to send back in an acceptance, or one the peer's
            /// acceptance returned.
            /// </summary>
            internal bool roleProposed;
            internal bool roleAccepted;
            // the roles proposed (SCU, SCP), which an acceptance gives back
            internal byte[] roles = { 1, 1 };
            /// <summary>
            /// -1 until decided; after that it holds the result byte, read by readAccept or mapped
            /// through pcResults by msgSetPresContextResult.
            /// </summary>
            internal int result = -1;
            /// <summary>
            /// The transfer syntax the acceptance names, or the one set by msgSetPresContextResult.
            /// </summary>
            internal string acceptedTS;
        }

        /// <summary>
        /// One presentation data value taken from a P-DATA-TF PDU; bit 0 of control marks a command
        /// fragment and bit 1 the last fragment.
        /// </summary>
        internal class Pdv
        {
            internal int pc;
            internal int control;
            internal byte[] data;
        }

        internal class Association
        {
            /// <summary>
            /// The number PeerTable gave on construction; every API call finds the association by
            /// it.
            /// </summary>
            internal readonly long peer;
            internal readonly DcmMsgHandler handler;
            internal string localAE;
            /// <summary>
            /// Replaced by msgSetCalledInfo, or by the called title of an incoming request.
            /// </summary>
            internal string calledAE = "ANY-SCP";
            internal string callingAE;
            internal string address;
            internal readonly List<PresCtx> pcs = new List<PresCtx>();
            /// <summary>
            /// -1 means before the first context; msgAddPresCtx, msgGetPresContextCnt and the
            /// msgGetPresContext calls move it.
            /// </summary>
            internal int cursor = -1;
            /// <summary>
            /// Zero until the peer's maximum-length item is read, and sendPdvs then uses 64 KiB
            /// PDUs.
            /// </summary>
            internal int peerMaxLength;
            /// <summary>
            /// Result, source and reason, in the order they take in a reject PDU body.
            /// </summary>
            internal int[] reject = new int[3];
            /// <summary>
            /// Decides in readUser whether an incoming role selection item answers a proposal or
            /// makes one.
            /// </summary>
            internal bool requestor;
            internal bool released;

            // what comes in
            private readonly byte[] head = new byte[6];
            /// <summary>
            /// Counts how many of the 6 header bytes have come in; the body is allocated only once
            /// all 6 are in, and this state lasts across read events.
            /// </summary>
            private int headFill;
            private byte[] body;
            private int bodyFill;
            /// <summary>
            /// PDVs parsed from P-DATA-TF PDUs but not yet taken; takePdvs drains them from the
            /// front.
            /// </summary>
            internal readonly LinkedList<Pdv> pending = new LinkedList<Pdv>();
            /// <summary>
            /// Gather command and data fragments across PDVs and PDUs, and are reset to null once
            /// their last fragment is taken.
            /// </summary>
            private MemoryStream commandIn;
            private MemoryStream dataIn;
            /// <summary>
            /// The last whole command that came in; it stays until the next message replaces it and
            /// calls forget on it.
            /// </summary>
            internal Node inCommand;
            internal byte[] inData;
            internal int inPc;
            /// <summary>
            /// A command that announced a data set, held here until the last data fragment arrives.
            /// </summary>
            private Node partial;
            /// <summary>
            /// Set when a message with data is told, so receive can flag one more read for it.
            /// </summary>
            internal bool dataUnread;

            // what goes out
            internal Node outCommand;
            /// <summary>
            /// outPc is the context id for the next command and its data; outPcMessage and
            /// outPcCancel keep the message id and context of the last request, for a C-CANCEL.
            /// </summary>
            internal int outPc;
            internal int outPcMessage;
            internal int outPcCancel;
            /// <summary>
            /// True between sendCommand(true) and finishData; dataLenToSend counts it as one byte,
            /// so output still owed never reads as zero.
            /// </summary>
            internal bool outAwaitingData;
            private MemoryStream outData;
            private int messageID;
            /// <summary>
            /// Whole PDUs waiting for the transport; queueOffset counts how many bytes of the first
            /// one have already been written.
            /// </summary>
            private readonly LinkedList<byte[]> queue = new LinkedList<byte[]>();
            private int queueOffset;
            /// <summary>
            /// Makes flush call onClose once the queue has fully drained.
            /// </summary>
            private bool closeAfterSend;

            /// <summary>
            /// An unmanaged buffer of IO_SIZE bytes that read and flush share to pass bytes to the
            /// handler by address; destroy frees it.
            /// </summary>
            private readonly IntPtr io;
            private const int IO_SIZE = 0x10000;
            internal DcmSocket socket;

            internal Association(DcmMsgHandler handler, string localAE)
            {
                this.handler = handler;
                this.localAE = localAE;
                this.callingAE = localAE;
                this.io = Marshal.AllocHGlobal(IO_SIZE);
                // Registered last, so the peer number becomes usable only after the buffer exists.
                this.peer = PeerTable.add(this);
            }

            internal static Association of(long peer)
            {
                return PeerTable.get<Association>(peer);
            }

            internal void destroy()
            {
                // Removed from the table before the buffer is freed, so later lookups by the
                // number no longer reach this association.
                PeerTable.remove(this.peer);
                Marshal.FreeHGlobal(this.io);
            }

            internal PresCtx current()
            {
                // Throws while the cursor is -1 or past the end, for example when
                // msgSetTransferSyntax is called before any msgAddPresCtx.
                if (this.cursor < 0 || this.cursor >= this.pcs.Count)
                {
                    throw new java.lang.IllegalStateException("No presentation context selected");
                }
                return this.pcs[this.cursor];
            }

            internal PresCtx find(string abstractSyntax)
            {
                // Returns the first context whose abstract syntax equals the string exactly, or
                // null; callers treat null as no role negotiation.
                foreach (PresCtx pc in this.pcs)
                {
                    if (pc.abstractSyntax == abstractSyntax)
                    {
                        return pc;
                    }
                }
                return null;
            }

            internal int dataLenToSend()
            {
                lock (this)
                {
                    // Adds up the queued bytes, subtracts those already written, and adds 1 while
                    // data is still awaited; queued PDUs of 100 and 50 bytes with 30 written give
                    // 120.
                    int n = this.outAwaitingData ? 1 : 0;
                    foreach (byte[] b in this.queue)
                    {
                        n += b.Length;
                    }
                    return n - this.queueOffset;
                }
            }

            // --------------------------------------------------------------------------------
            // sending

            internal void send(byte[] pdu)
            {
                this.queue.AddLast(pdu);
                trace(2, "PDU out: type " + pdu[0] + ", " + pdu.Length + " bytes");
                this.flush();
            }

            /// <summary>Writes what is queued, as far as the transport takes it.</summary>
            internal void flush()
            {
                // Copies at most IO_SIZE bytes from queueOffset into io and offers them to
                // onWrite. A partial write only moves the offset, and a return of zero or less
                // stops until the next TCONN_WRITEABLE. For example, a 70000-byte PDU goes as
                // 65536 bytes and then 4464.
                while (this.queue.Count > 0)
                {
                    byte[] b = this.queue.First.Value;
                    int k = Math.Min(IO_SIZE, b.Length - this.queueOffset);
                    Marshal.Copy(b, this.queueOffset, this.io, k);
                    long n = this.handler.onWrite(this.io.ToInt64(), k);
                    if (n <= 0)
                    {
                        return;
                    }
                    this.queueOffset += (int)n;
                    if (this.queueOffset == b.Length)
                    {
                        this.queue.RemoveFirst();
                        this.queueOffset = 0;
                    }
                }
                // Closing waits until every queued byte is written, so a reject or abort PDU goes
                // out before the transport closes.
                if (this.closeAfterSend)
                {
                    this.closeAfterSend = false;
                    this.handler.onClose();
                }
            }

            /// <summary>Data in P-DATA-TF PDUs, each as long as the other side takes.</summary>
            internal void sendPdvs(int pc, bool command, byte[] data)
            {
                // The peer's maximum is capped at 1 MiB, and 64 KiB is used when the peer gave 6
                // or less. Six bytes go to the PDV header inside the limit. With a peer maximum of
                // 16384, chunks are 16378 bytes, so 40000 bytes go as 16378, 16378 and 7244, and
                // only the last fragment carries the last flag.
                int max = this.peerMaxLength > 6 ? Math.Min(this.peerMaxLength, 0x100000) : 0x10000;
                int chunk = max - 6;
                int at = 0;
                // A do-while, so an empty data set still sends one zero-length PDV flagged last.
                do
                {
                    int n = Math.Min(chunk, data.Length - at);
                    bool last = at + n == data.Length;
                    byte[] pdu = new byte[12 + n];
                    pdu[0] = 0x04;
                    // The PDU length (bytes after the 6-byte header) and the PDV length (context
                    // id and control byte plus data) are big-endian, as PS3.8 needs.
                    putInt(pdu, 2, 6 + n, true);
                    putInt(pdu, 6, 2 + n, true);
                    pdu[10] = (byte)pc;
                    pdu[11] = (byte)((command ? 1 : 0) | (last ? 2 : 0));
                    Array.Copy(data, at, pdu, 12, n);
                    // All PDUs are queued before one flush, so they leave in order even if the
                    // transport takes only part of them.
                    this.queue.AddLast(pdu);
                    at += n;
                }
                while (at < data.Length);
                this.flush();
            }

            /// <summary>
            /// Throws when no data stream is open, that is, after sendCommand(false) or after
            /// finishData. The data set stays in memory until finishData sends it.
            /// </summary>
            internal void appendData(byte[] b, int off, int count)
            {
                lock (this)
                {
                    if (this.outData == null)
                    {
                        throw new java.io.IOException("No message data is being sent");
                    }
                    this.outData.Write(b, off, count);
                }
            }

            /// <summary>
            /// A second call, or a call when the command had no data, returns without sending
            /// anything.
            /// </summary>
            internal void finishData()
            {
                lock (this)
                {
                    if (!this.outAwaitingData)
                    {
                        return;
                    }
                    this.outAwaitingData = false;
                    byte[] data = this.outData.ToArray();
                    this.outData = null;
                    trace(1, "data out: " + data.Length + " bytes");
                    this.sendPdvs(this.outPc, false, data);
                }
            }

            /// <summary>Sends the command set, with its group length, and gets ready for its data.</summary>
            internal void sendCommand(bool hasData)
            {
                // The command data set type element gets 0x0101 when no data set follows and
                // 0x0000 when one does; takePdvs tests for the same 0x0101 on the way in.
                Node c = this.outCommand;
                c.setInt(0x00000800, VR_US, hasData ? 0x0000 : 0x0101);
                MemoryStream rest = new MemoryStream();
                Output o = new Output(rest, c.root.syntax);
                // Tag 0, the group length, is skipped here because it is written first below with
                // the measured length; if the other elements take 74 bytes, it holds 74.
                foreach (Elem e in c.elems)
                {
                    if (e.tag != 0)
                    {
                        writeElem(o, e, c.root);
                    }
                }
                MemoryStream all = new MemoryStream();
                Output g = new Output(all, c.root.syntax);
                g.header(0, VR_UL, 4);
                byte[] len = new byte[4];
                // The false flag writes the length little-endian, as the implicit little-endian
                // command syntax needs, unlike the big-endian PDU fields.
                putInt(len, 0, (int)rest.Length, false);
                g.write(len, 0, 4);
                rest.WriteTo(all);
                trace(1, "command out: field " + c.getInt(0x00000100, 0).ToString("X4") + ", message " + c.getInt(0x00000110, c.getInt(0x00000120, 0)) + ", status " + c.getInt(0x00000900, -1).ToString("X4"));
                this.outAwaitingData = hasData;
                // The data stream opens before the command PDUs are queued, so MsgStream.write can
                // follow at once.
                this.outData = hasData ? new MemoryStream() : null;
                this.sendPdvs(this.outPc, true, all.ToArray());
                // After forget, outCommand is cleared, so setting more elements throws until the
                // next msgSetMessagePrimitive.
                c.forget();
                this.outCommand = null;
            }

            internal int nextMessageID()
            {
                // Wraps at 16 bits and skips 0, so 65535 is followed by 1.
                this.messageID = (this.messageID + 1) & 0xFFFF;
                return this.messageID == 0 ? ++this.messageID : this.messageID;
            }

            // --------------------------------------------------------------------------------
            // receiving

            /// <summary>Reads from the transport: the rest of one PDU at a time, until a primitive is told.</summary>
            internal void receive()
            {
                // Clearing this static first means only a socket recorded by this call's reads is
                // taken below.
                DcmSocket.lastRead = null;
                // Fragments left from an earlier PDU are taken first; when they complete a
                // message, the transport is not read at all.
                bool told = this.takePdvs();
                while (!told)
                {
                    if (this.headFill < 6)
                    {
                        // The header may come in pieces; a read of zero or less ends the loop and
                        // keeps headFill for the next readable event.
                        int n = this.read(this.head, this.headFill, 6 - this.headFill);
                        if (n <= 0)
                        {
                            break;
                        }
                        this.headFill += n;
                        if (this.headFill < 6)
                        {
                            continue;
                        }
                        // The 4-byte big-endian length at header bytes 2-5 sizes the body.
                        this.body = new byte[getInt(this.head, 2, true)];
                        this.bodyFill = 0;
                    }
                    if (this.bodyFill < this.body.Length)
                    {
                        int n = this.read(this.body, this.bodyFill, this.body.Length - this.bodyFill);
                        if (n <= 0)
                        {
                            break;
                        }
                        this.bodyFill += n;
                        if (this.bodyFill < this.body.Length)
                        {
                            continue;
                        }
                    }
                    byte[] b = this.body;
                    int type = this.head[0];
                    // The header state is reset before received runs, so the next loop iteration
                    // starts a new PDU.
                    this.headFill = 0;
                    this.body = null;
                    trace(2, "PDU in: type " + type + ", " + (b.Length + 6) + " bytes");
                    told = this.received(type, b);
                }
                if (DcmSocket.lastRead != null)
                {
                    this.socket = DcmSocket.lastRead;
                }
                if (this.socket != null)
                {
                    // more to take without the transport: a message's data, or what the last PDU held
                    this.socket.setPendingRead(this.pending.Count > 0 || this.dataUnread);
                    this.dataUnread = false;
                }
            }

            private int read(byte[] b, int off, int count)
            {
                // Asks for at most IO_SIZE bytes and copies back only as many as the handler
                // returns.
                long n = this.handler.onRead(this.io.ToInt64(), Math.Min(count, IO_SIZE));
                if (n > 0)
                {
                    Marshal.Copy(this.io, b, off, (int)n);
                }
                return (int)n;
            }

            /// <summary>
            /// Returns true once a primitive has been told, which ends receive's loop; a P-DATA-TF
            /// whose fragments don't complete a message returns false so receive reads on.
            /// </summary>
            private bool received(int type, byte[] b)
            {
                switch (type)
                {
                    case 1:
                        this.readRequest(b);
                        this.tell(2);
                        return true;
                    case 2:
                        this.readAccept(b);
                        this.tell(4);
                        return true;
                    case 3:
                        // The body starts after the 6-byte PDU header, so byte 0 is reserved and
                        // bytes 1-3 are result, source and reason.
                        this.reject[0] = b[1];
                        this.reject[1] = b[2];
                        this.reject[2] = b[3];
                        this.tell(6);
                        return true;
                    case 4:
                        // Each PDV has a 4-byte length, a context id and a control byte, and the
                        // length includes those two bytes; a length of 10 gives 8 data bytes, and
                        // the next PDV starts 14 bytes on.
                        for (int at = 0; at + 6 <= b.Length; )
                        {
                            int len = getInt(b, at, true);
                            Pdv p = new Pdv();
                            p.pc = b[at + 4];
                            p.control = b[at + 5];
                            p.data = new byte[len - 2];
                            Array.Copy(b, at + 6, p.data, 0, len - 2);
                            this.pending.AddLast(p);
                            at += 4 + len;
                        }
                        return this.takePdvs();
                    case 5:
                        this.tell(52);
                        return true;
                    case 6:
                        this.released = true;
                        this.tell(54);
                        return true;
                    case 7:
                        // In the abort body, byte 2 is the source and byte 3 the reason.
                        log(LOG_TRACE_ASSOC, "association", "Aborted by the peer", "source " + b[2] + ", reason " + b[3]);
                        this.released = true;
                        this.tell(56);
                        // The handler hears the abort primitive before it is asked to close the
                        // transport.
                        this.handler.onClose();
                        return true;
                    default:
                        throw new java.lang.IllegalStateException("Unknown PDU type " + type);
                }
            }

            /// <summary>Takes the fragments that came until a message is whole, and tells its primitive.</summary>
            private bool takePdvs()
            {
                // Command and data fragments go into separate streams, and only a fragment flagged
                // last completes its part.
                while (this.pending.Count > 0)
                {
                    Pdv p = this.pending.First.Value;
                    this.pending.RemoveFirst();
                    bool command = (p.control & 1) != 0;
                    bool last = (p.control & 2) != 0;
                    MemoryStream into = command ? (this.commandIn ?? (this.commandIn = new MemoryStream())) : (this.dataIn ?? (this.dataIn = new MemoryStream()));
                    into.Write(p.data, 0, p.data.Length);
                    if (!last)
                    {
                        continue;
                    }
                    if (command)
                    {
                        // Commands are always parsed as implicit VR little endian, whatever the
                        // presentation context's transfer syntax.
                        Root c = new Root(syntax(TS_IMPLICIT_LE));
                        JoeMem m = new JoeMem(this.commandIn.ToArray(), "");
                        // The reference taken on the buffer is released in finally, even if
                        // parsing throws.
                        m.addRef();
                        try
                        {
                            Parser parser = new Parser(m);
                            parser.implicitVR = true;
                            parser.readDataSet(c, -1, false);
                        }
                        finally
                        {
                            m.release();
                        }
                        this.commandIn = null;
                        this.partial = c;
                        this.inPc = p.pc;
                        trace(1, "command in: field " + c.getInt(0x00000100, 0).ToString("X4") + ", message " + c.getInt(0x00000110, c.getInt(0x00000120, 0)) + ", status " + c.getInt(0x00000900, -1).ToString("X4"));
                        // A command that announces a data set is held in partial and the loop goes
                        // on for its data; any other command is told at once with no data.
                        if (c.getInt(0x00000800, 0x0101) != 0x0101)
                        {
                            continue;
                        }
                        this.message(null);
                        return true;
                    }
                    // A completed data part leads to a message only when a command is waiting in
                    // partial.
                    if (this.partial != null)
                    {
                        byte[] data = this.dataIn.ToArray();
                        this.dataIn = null;
                        trace(1, "data in: " + data.Length + " bytes");
                        this.message(data);
                        // One message per call: any fragments left stay pending, and receive then
                        // flags a pending read for them.
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// The previous command is forgotten here, so its elements can be read only until the
            /// next message arrives.
            /// </summary>
            private void message(byte[] data)
            {
                if (this.inCommand != null)
                {
                    this.inCommand.forget();
                }
                this.inCommand = this.partial;
                this.partial = null;
                this.inData = data;
                // Drives the extra pending read in receive, so the handler can read this data set
                // before the transport is touched again.
                this.dataUnread = data != null;
                int field = this.inCommand.getInt(0x00000100, 0);
                // An unknown command field throws before the handler is told anything.
                int primitive = primitiveOf(field);
                if (primitive == 0)
                {
                    throw new java.lang.IllegalStateException("Unknown command field " + field.ToString("X4"));
                }
                this.tell(primitive);
            }

            private void tell(int primitive)
            {
                trace(0, "primitive in: " + primitive);
                this.handler.onPrimitiveIn(primitive);
            }

            /// <summary>
            /// Looks up the context the last command came on; null when no context has that id.
            /// </summary>
            internal string transferSyntaxIn()
            {
                foreach (PresCtx pc in this.pcs)
                {
                    if (pc.id == this.inPc)
                    {
                        return pc.acceptedTS;
                    }
                }
                return null;
            }

            // --------------------------------------------------------------------------------
            // association PDUs (PS3.8 9.3)

            private static string text(byte[] b, int off, int len)
            {
                // Trims spaces and NULs from both ends, for AE titles and UIDs in fixed or padded
                // fields.
                return System.Text.Encoding.ASCII.GetString(b, off, len).Trim(' ', '\0');
            }

            /// <summary>
            /// Item header: the type, one reserved zero byte, then a 2-byte big-endian length.
            /// </summary>
            private static void item(MemoryStream m, int type, byte[] data)
            {
                m.WriteByte((byte)type);
                m.WriteByte(0);
                m.WriteByte((byte)(data.Length >> 8));
                m.WriteByte((byte)data.Length);
                m.Write(data, 0, data.Length);
            }

            private static void item(MemoryStream m, int type, string value)
            {
                item(m, type, System.Text.Encoding.ASCII.GetBytes(value));
            }

            private static byte[] ae(string title)
            {
                // Pads with spaces to 16 bytes and cuts longer titles; each character is cast to a
                // byte.
                byte[] b = new byte[16];
                for (int i = 0; i < 16; i++)
                {
                    b[i] = (byte)(title != null && i < title.Length ? title[i] : ' ');
                }
                return b;
            }

            /// <summary>
            /// PDU header: the type, one reserved byte, then the body length as 4 bytes big-endian.
            /// </summary>
            private static byte[] pdu(int type, MemoryStream body)
            {
                byte[] b = new byte[6 + body.Length];
                b[0] = (byte)type;
                putInt(b, 2, (int)body.Length, true);
                body.Position = 0;
                body.Read(b, 6, (int)body.Length);
                return b;
            }

            /// <summary>
            /// The fixed part is 2 bytes of protocol version, 2 reserved bytes, 16 for the called
            /// title, 16 for the calling title and 32 reserved bytes, 68 in all, which is where
            /// items starts reading; the application context item follows.
            /// </summary>
            private MemoryStream header()
            {
                MemoryStream m = new MemoryStream();
                m.Write(new byte[] { 0, 1, 0, 0 }, 0, 4);
                m.Write(ae(this.calledAE), 0, 16);
                m.Write(ae(this.callingAE), 0, 16);
                m.Write(new byte[32], 0, 32);
                item(m, 0x10, "1.2.840.10008.3.1.1.1");
                return m;
            }

            /// <summary>
            /// Holds maximum length, implementation class UID, one role selection item per flagged
            /// context and the implementation version; an acceptance lists the contexts with
            /// roleAccepted, a request those with roleProposed.
            /// </summary>
            private void userInformation(MemoryStream m, bool accept)
            {
                MemoryStream u = new MemoryStream();
                byte[] len = new byte[4];
                putInt(len, 0, maxLength, true);
                item(u, 0x51, len);
                item(u, 0x52, assocImplUID ?? implClassUID ?? DEFAULT_IMPL_UID);
                foreach (PresCtx pc in this.pcs)
                {
                    if (accept ? pc.roleAccepted : pc.roleProposed)
                    {
                        MemoryStream r = new MemoryStream();
                        // Role selection sub-item: a 2-byte UID length, the UID, then the SCU byte
                        // and the SCP byte from roles.
                        byte[] uid = System.Text.Encoding.ASCII.GetBytes(pc.abstractSyntax);
                        r.WriteByte((byte)(uid.Length >> 8));
                        r.WriteByte((byte)uid.Length);
                        r.Write(uid, 0, uid.Length);
                        r.WriteByte(pc.roles[0]);
                        r.WriteByte(pc.roles[1]);
                        item(u, 0x54, r.ToArray());
                    }
                }
                item(u, 0x55, assocImplVersion ?? implVersion ?? DEFAULT_IMPL_VERSION);
                item(m, 0x50, u.ToArray());
            }

            /// <summary>
            /// Each context item holds the id, three reserved bytes, the abstract syntax and every
            /// proposed transfer syntax, in the order added.
            /// </summary>
            internal void sendRequest()
            {
                MemoryStream m = this.header();
                foreach (PresCtx pc in this.pcs)
                {
                    MemoryStream p = new MemoryStream();
                    p.Write(new byte[] { (byte)pc.id, 0, 0, 0 }, 0, 4);
                    item(p, 0x30, pc.abstractSyntax);
                    foreach (string ts in pc.ts)
                    {
                        item(p, 0x40, ts);
                    }
                    item(m, 0x20, p.ToArray());
                }
                this.userInformation(m, false);
                log(LOG_TRACE_ASSOC, "association", "Requesting association " + this.callingAE + " -> " + this.calledAE, this.address);
                this.send(pdu(1, m));
            }

            internal void sendAccept()
            {
                MemoryStream m = this.header();
                foreach (PresCtx pc in this.pcs)
                {
                    MemoryStream p = new MemoryStream();
                    // A context never decided (-1) is sent with result 2.
                    p.Write(new byte[] { (byte)pc.id, 0, (byte)(pc.result < 0 ? 2 : pc.result), 0 }, 0, 4);
                    // The item always carries one transfer syntax: the accepted one when accepted,
                    // otherwise the first proposed, otherwise implicit little endian.
                    item(p, 0x40, pc.result == 0 && pc.acceptedTS != null ? pc.acceptedTS : (pc.ts.Count > 0 ? pc.ts[0] : TS_IMPLICIT_LE));
                    item(m, 0x21, p.ToArray());
                }
                this.userInformation(m, true);
                log(LOG_TRACE_ASSOC, "association", "Accepting association " + this.callingAE + " -> " + this.calledAE, null);
                this.send(pdu(2, m));
            }

            internal void sendShort(int type, int a, int b, int c)
            {
                // A 10-byte PDU with a body length of 4: one reserved byte, then three value
                // bytes; reject, release request, release response and abort all use it.
                this.send(new byte[] { (byte)type, 0, 0, 0, 0, 4, 0, (byte)a, (byte)b, (byte)c });
            }

            internal void closeWhenSent()
            {
                this.closeAfterSend = true;
                this.flush();
            }

            /// <summary>The items of an association PDU, from after its fixed part on.</summary>
            private void items(byte[] b, Action<int, byte[], int, int> each)
            {
                // Items start after the 68-byte fixed part of a request or acceptance body; each
                // is 4 header bytes plus its 2-byte length at offset 2.
                for (int at = 68; at + 4 <= b.Length; )
                {
                    int len = getShort(b, at + 2, true);
                    each(b[at], b, at + 4, len);
                    at += 4 + len;
                }
            }

            /// <summary>
            /// Walks the items that lie within one item's value, in the same layout.
            /// </summary>
            private void subItems(byte[] b, int off, int len, Action<int, byte[], int, int> each)
            {
                for (int at = off; at + 4 <= off + len; )
                {
                    int n = getShort(b, at + 2, true);
                    each(b[at], b, at + 4, n);
                    at += 4 + n;
                }
            }

            private void readUser(int type, byte[] b, int off, int len)
            {
                switch (type)
                {
                    case 0x51:
                        // Sets the PDU size that sendPdvs may use toward the peer.
                        this.peerMaxLength = getInt(b, off, true);
                        break;
                    case 0x54:
                        {
                            int n = getShort(b, off, true);
                            PresCtx pc = this.find(text(b, off + 2, n));
                            // Only an item whose SCP byte is 1 counts, and only for an abstract
                            // syntax already among the contexts.
                            if (pc != null && b[off + 2 + n + 1] == 1)
                            {
                                // As requestor, the item answers our proposal; as acceptor it is a
                                // proposal, and its roles are kept to be sent back.
                                if (this.requestor)
                                {
                                    pc.roleAccepted = true;
                                }
                                else
                                {
                                    pc.roleProposed = true;
                                    pc.roles = new byte[] { b[off + 2 + n], b[off + 2 + n + 1] };
                                }
                            }
                            break;
                        }
                }
            }

            private void readRequest(byte[] b)
            {
                // After the 2-byte version and 2 reserved bytes, body bytes 4-19 hold the called
                // title and bytes 20-35 the calling title.
                this.calledAE = text(b, 4, 16);
                this.callingAE = text(b, 20, 16);
                // Contexts set up before are dropped, so only those in the request remain.
                this.pcs.Clear();
                this.items(b, (type, d, off, len) =>
                {
                    if (type == 0x20)
                    {
                        PresCtx pc = new PresCtx();
                        // The id is the first byte; sub-items start 4 bytes on, past the id and
                        // three reserved bytes.
                        pc.id = d[off];
                        this.subItems(d, off + 4, len - 4, (st, sd, so, sl) =>
                        {
                            if (st == 0x30)
                            {
                                pc.abstractSyntax = text(sd, so, sl);
                            }
                            else if (st == 0x40)
                            {
                                pc.ts.Add(text(sd, so, sl));
                            }
                        });
                        this.pcs.Add(pc);
                    }
                    else if (type == 0x50)
                    {
                        this.subItems(d, off, len, this.readUser);
                    }
                });
                log(LOG_TRACE_ASSOC, "association", "Association requested " + this.callingAE + " -> " + this.calledAE, null);
            }

            private void readAccept(byte[] b)
            {
                // Results are matched to the proposed contexts by id; a context the acceptance
                // leaves out keeps result -1.
                this.items(b, (type, d, off, len) =>
                {
                    if (type == 0x21)
                    {
                        foreach (PresCtx pc in this.pcs)
                        {
                            if (pc.id == d[off])
                            {
                                // The result is byte 2 of the item; its transfer syntax sub-item
                                // becomes acceptedTS.
                                pc.result = d[off + 2];
                                this.subItems(d, off + 4, len - 4, (st, sd, so, sl) =>
                                {
                                    if (st == 0x40)
                                    {
                                        pc.acceptedTS = text(sd, so, sl);
                                    }
                                });
                            }
                        }
                    }
                    else if (type == 0x50)
                    {
                        this.subItems(d, off, len, this.readUser);
                    }
                });
                log(LOG_TRACE_ASSOC, "association", "Association accepted " + this.callingAE + " -> " + this.calledAE, null);
            }
        }

        // ------------------------------------------------------------------------------------
        // The association API
        // ------------------------------------------------------------------------------------

        public static long msgCreateAssociation(DcmMsgHandler handler)
        {
            // Falls back to the configured local AE title, else to the fixed default.
            return msgCreateAssociation(handler, localAETitle ?? "ANY-SCU");
        }

        /// <summary>An association, calling with the local AE title when it requests.</summary>
        public static long msgCreateAssociation(DcmMsgHandler handler, string localAETitle)
        {
            return new Association(handler, localAETitle).peer;
        }

        public static void msgDestroyAssociation(long peer)
        {
            // An unknown peer number is ignored, and destroy runs under the association's lock.
            Association a = PeerTable.get(peer) as Association;
            if (a != null)
            {
                lock (a)
                {
                    a.destroy();
                }
            }
        }

        /// <summary>
        /// The transport tells: connected (as acceptor or requester), readable, writable, closed,
        /// or the timer ran out.
        /// </summary>
        public static void msgTransportEvent(long peer, int @event)
        {
            Association a = Association.of(peer);
            lock (a)
            {
                // An indication means the peer connected to us, so we act as acceptor; a
                // confirmation means our connect succeeded, so the request PDU goes out now.
                if (@event == TCONN_INDICATION)
                {
                    a.requestor = false;
                }
                else if (@event == TCONN_CONFIRMATION)
                {
                    a.sendRequest();
                }
                else if (@event == TCONN_READABLE)
                {
                    a.receive();
                }
                else if (@event == TCONN_WRITEABLE)
                {
                    a.flush();
                }
                else if (@event == TCONN_CLOSED)
                {
                    a.released = true;
                }
                else if (@event == TCONN_TIMEOUT)
                {
                    log(LOG_WARNING, "association", "Association timer ran out", a.calledAE);
                    // On the timer running out, the transport is closed without sending any PDU.
                    a.handler.onClose();
                }
            }
        }

        /// <summary>Sends an association primitive: request, accept, reject, release or abort.</summary>
        public static void msgSendAssocPrimitive(long peer, int primitive)
        {
            Association a = Association.of(peer);
            lock (a)
            {
                trace(0, "primitive out: " + primitive);
                switch (primitive)
                {
                    // Primitive 1 only marks this side as requestor and asks the handler to
                    // connect; the request PDU goes out on TCONN_CONFIRMATION.
                    case 1:
                        a.requestor = true;
                        a.handler.onConnectRequest(a.address);
                        break;
                    case 3:
                        a.sendAccept();
                        break;
                    case 5:
                        log(LOG_TRACE_ASSOC, "association", "Rejecting association", "result " + a.reject[0] + ", source " + a.reject[1] + ", reason " + a.reject[2]);
                        // The reject PDU uses the values set by msgSetAssocReject, and the
                        // transport closes once it has been written.
                        a.sendShort(3, a.reject[0], a.reject[1], a.reject[2]);
                        a.closeWhenSent();
                        break;
                    case 51:
                        // After a release request, the timer waits for the peer's release
                        // response.
                        a.sendShort(5, 0, 0, 0);
                        a.handler.onStartTimer(arTimeout);
                        break;
                    case 53:
                        // After a release response, the timer runs too, so the transport closes if
                        // the peer does not close it.
                        a.released = true;
                        a.sendShort(6, 0, 0, 0);
                        a.handler.onStartTimer(arTimeout);
                        break;
                    case 55:
                        // An abort closes the transport as soon as the PDU has gone.
                        a.released = true;
                        a.sendShort(7, 0, 0, 0);
                        a.closeWhenSent();
                        break;
                    default:
                        throw new java.lang.IllegalArgumentException("Not an association primitive: " + primitive);
                }
            }
        }

        public static void msgSetCalledInfo(long peer, string calledAE, string address)
        {
            Association a = Association.of(peer);
            a.calledAE = calledAE;
            a.address = address;
        }

        public static void msgGetAEInfo(long peer, DcmDicomTk.ReturnParam calling, DcmDicomTk.ReturnParam called)
        {
            Association a = Association.of(peer);
            calling.setValue(a.callingAE);
            called.setValue(a.calledAE);
        }

        public static void msgAddPresCtx(long peer, string abstractSyntax)
        {
            Association a = Association.of(peer);
            PresCtx pc = new PresCtx();
            // Ids follow the order added: the first context gets 1, the third gets 5.
            pc.id = 2 * a.pcs.Count + 1;
            pc.abstractSyntax = abstractSyntax;
            a.pcs.Add(pc);
            // The cursor moves to the new context, so msgSetTransferSyntax adds to it.
            a.cursor = a.pcs.Count - 1;
        }

        public static void msgSetTransferSyntax(long peer, string transferSyntax)
        {
            // Adds to the context under the cursor, normally the one added last.
            Association.of(peer).current().ts.Add(transferSyntax);
        }

        /// <summary>Proposes that either side may take either role for the abstract syntax.</summary>
        public static void msgProposeRoleReversal(long peer, string abstractSyntax)
        {
            PresCtx pc = Association.of(peer).find(abstractSyntax);
            if (pc != null)
            {
                pc.roleProposed = true;
            }
        }

        /// <summary>The number of presentation contexts; the cursor goes back before the first.</summary>
        public static int msgGetPresContextCnt(long peer)
        {
            Association a = Association.of(peer);
            // Resetting the cursor lets msgGetPresContextResult walk the contexts from the first.
            a.cursor = -1;
            return a.pcs.Count;
        }

        /// <summary>The next proposed context's result (as the toolkit numbers it), abstract and transfer syntax.</summary>
        public static int msgGetPresContextResult(long peer, DcmDicomTk.ReturnParam abstractSyntax, DcmDicomTk.ReturnParam transferSyntax)
        {
            Association a = Association.of(peer);
            // Each call moves on one context, so calling it more often than the count throws.
            a.cursor++;
            PresCtx pc = a.current();
            abstractSyntax.setValue(pc.abstractSyntax);
            transferSyntax.setValue(pc.acceptedTS);
            // Maps through pcResults; -1 or any unknown result gives 4.
            return pc.result >= 0 && pc.result < pcResults.Length ? pcResults[pc.result] : 4;
        }

        public static bool msgRoleReversalResult(long peer, string abstractSyntax)
        {
            PresCtx pc = Association.of(peer).find(abstractSyntax);
            return pc != null && pc.roleAccepted;
        }

        /// <summary>The next proposed context (after the last, the first again): its abstract syntax and number of transfer syntaxes.</summary>
        public static int msgGetPresContext(long peer, DcmDicomTk.ReturnParam abstractSyntax)
        {
            Association a = Association.of(peer);
            // Wraps back to the first context after the last.
            a.cursor = a.cursor + 1 >= a.pcs.Count ? 0 : a.cursor + 1;
            PresCtx pc = a.current();
            pc.tsCursor = 0;
            abstractSyntax.setValue(pc.abstractSyntax);
            return pc.ts.Count;
        }

        public static string msgGetTransferSyntax(long peer)
        {
            PresCtx pc = Association.of(peer).current();
            // Returns each proposed transfer syntax once, then null.
            return pc.tsCursor < pc.ts.Count ? pc.ts[pc.tsCursor++] : null;
        }

        public static bool msgRoleReversalProposed(long peer, string abstractSyntax)
        {
            PresCtx pc = Association.of(peer).find(abstractSyntax);
            return pc != null && pc.roleProposed;
        }

        public static void msgSetPresContextResult(long peer, int result, string transferSyntax)
        {
            PresCtx pc = Association.of(peer).current();
            // Out-of-range input maps as index 4, which gives 2; for example, result 1 is stored
            // as 3.
            pc.result = pcResults[result < 0 || result >= pcResults.Length ? 4 : result];
            pc.acceptedTS = transferSyntax;
        }

        public static void msgAcceptRoleReversal(long peer, string abstractSyntax)
        {
            PresCtx pc = Association.of(peer).find(abstractSyntax);
            if (pc != null)
            {
                pc.roleAccepted = true;
            }
        }

        /// <summary>
        /// The rejection to send: permanent (0) or transient (1), and the reason: none, context
        /// not supported, calling or called AE title not known, protocol version, congestion,
        /// local limit.
        /// </summary>
        public static void msgSetAssocReject(long peer, int result, int reason)
        {
            // The reason indexes source and reason pairs, and out of range takes the first pair;
            // for example, reason 4 gives source 2, reason 2.
            int[][] sourceAndReason = { new int[] { 1, 1 }, new int[] { 1, 2 }, new int[] { 1, 3 }, new int[] { 1, 7 }, new int[] { 2, 2 }, new int[] { 3, 1 }, new int[] { 3, 2 } };
            int[] sr = sourceAndReason[reason < 0 || reason >= sourceAndReason.Length ? 0 : reason];
            Association a = Association.of(peer);
            // Result 1 sends as 2 (transient); any other value sends as 1 (permanent).
            a.reject[0] = result == 1 ? 2 : 1;
            a.reject[1] = sr[0];
            a.reject[2] = sr[1];
        }

        public static void msgGetAssocReject(long peer, DcmDicomTk.ReturnParam result, DcmDicomTk.ReturnParam source, DcmDicomTk.ReturnParam reason)
        {
            Association a = Association.of(peer);
            string[] sources = { "", "Service User", "Service Provider (ACSE)", "Service Provider (Presentation)" };
            string[][] reasons = {
                new string[0],
                new string[] { "", "No reason given", "Application context name not supported", "Calling AE title not recognized", "", "", "", "Called AE title not recognized" },
                new string[] { "", "No reason given", "Protocol version not supported" },
                new string[] { "", "Temporary congestion", "Local limit exceeded" } };
            // Any value other than 2 reads as permanent.
            result.setValue(a.reject[0] == 2 ? "Transient" : "Permanent");
            // An unknown source gives an empty source text, and the reason is then reported as its
            // number.
            int s = a.reject[1] >= 1 && a.reject[1] <= 3 ? a.reject[1] : 0;
            source.setValue(sources[s]);
            // With source 1 and reason 7 the text is the called-title one; reason 4 has an empty
            // entry, so "4" is returned instead.
            string r = s > 0 && a.reject[2] < reasons[s].Length ? reasons[s][a.reject[2]] : "";
            reason.setValue(r.Length > 0 ? r : a.reject[2].ToString());
        }

        // ------------------------------------------------------------------------------------
        // The message API
        // ------------------------------------------------------------------------------------

        /// <summary>
        /// Starts the message that goes out next; a C-CANCEL request goes at once, for the request
        /// sent last.
        /// </summary>
        public static void msgSetMessagePrimitive(long peer, int primitive)
        {
            Association a = Association.of(peer);
            lock (a)
            {
                // Each message starts a new implicit little-endian command carrying only its
                // command field.
                Root c = new Root(syntax(TS_IMPLICIT_LE));
                c.setInt(0x00000100, VR_US, fieldOf(primitive));
                if (a.outCommand != null)
                {
                    // A command that was started but never sent is dropped here.
                    a.outCommand.forget();
                }
                a.outCommand = c;
                // Primitive 25 goes out at once, quoting the last request's message id on that
                // request's context, with no data set.
                if (primitive == 25)
                {
                    c.setInt(0x00000120, VR_US, a.outPcMessage);
                    a.outPc = a.outPcCancel;
                    a.sendCommand(false);
                }
            }
        }

        private static Node command(Association a)
        {
            if (a.outCommand == null)
            {
                throw new java.lang.IllegalStateException("No message is being made");
            }
            return a.outCommand;
        }

        public static void msgSetCmdElementString(long peer, int element, string value)
        {
            Association a = Association.of(peer);
            Node c = command(a);
            // The tag depends on the field of the command being built, so msgSetMessagePrimitive
            // must come first.
            int tag = commandTag(element, c.getInt(0x00000100, 0));
            c.setString(tag, dictVR(tag), value);
        }

        public static void msgSetCmdElementInt(long peer, int element, int value)
        {
            Association a = Association.of(peer);
            Node c = command(a);
            // Element 2 takes the toolkit's priority: 0 is sent as 2, 1 as 0 and 2 as 1, and out
            // of range counts as 1.
            if (element == 2)
            {
                value = priorities[value < 0 || value > 2 ? 1 : value];
            }
            c.setInt(commandTag(element, c.getInt(0x00000100, 0)), VR_US, value);
        }

        public static void msgSetAttributeList(long peer, int element, int[] tags)
        {
            Association a = Association.of(peer);
            Node c = command(a);
            c.put(commandTag(element, c.getInt(0x00000100, 0)), VR_AT).value = toBytes(tags, VR_AT, c.root.syntax);
        }

        private static Elem incoming(Association a, int element)
        {
            // Before any message has come in, every element reads as missing.
            Node c = a.inCommand;
            if (c == null)
            {
                return null;
            }
            int field = c.getInt(0x00000100, 0);
            Elem e = c.find(commandTag(element, field));
            // Flipping bit 15 looks up the other tag form, so for field 0x0120 the affected UID
            // tag is tried after the requested one.
            if (e == null && element <= 1)
            {
                // the affected and the requested UIDs stand for each other
                e = c.find(commandTag(element, field ^ 0x8000));
            }
            return e;
        }

        public static string msgGetCommandElementString(long peer, int element)
        {
            Association a = Association.of(peer);
            Elem e = incoming(a, element);
            // Returns null when the element is missing or has no value.
            return e == null || e.value == null ? null : a.inCommand.getString(e.tag);
        }

        public static int msgGetCommandElementInt(long peer, int element)
        {
            Association a = Association.of(peer);
            Elem e = incoming(a, element);
            if (e == null)
            {
                // A missing priority reads as 1; any other missing element reads as 0.
                return element == 2 ? 1 : 0;
            }
            int v = a.inCommand.getInt(e.tag, 0);
            // A priority is mapped back through priorities, and an unknown value becomes 0.
            return element == 2 ? Math.Max(0, Array.IndexOf(priorities, v)) : v;
        }

        public static int[] msgGetAttributeList(long peer, int element)
        {
            Association a = Association.of(peer);
            Elem e = incoming(a, element);
            // Returns null when the element is missing.
            return e == null ? null : (int[])valueOf(e, false);
        }

        /// <summary>
        /// Sends the request made, on the context accepted for its abstract and transfer syntax;
        /// when it has data, that is written to the message's data stream next.
        /// </summary>
        public static void msgSetRequestInfo(long peer, string abstractSyntax, string transferSyntax, bool hasData)
        {
            Association a = Association.of(peer);
            lock (a)
            {
                Node c = command(a);
                PresCtx use = null;
                // The first accepted context for the abstract syntax is taken, and a later one
                // replaces it only if its transfer syntax matches; with no match, the first
                // accepted is used.
                foreach (PresCtx pc in a.pcs)
                {
                    if (pc.result == 0 && pc.abstractSyntax == abstractSyntax && (use == null || pc.acceptedTS == transferSyntax))
                    {
                        use = pc;
                    }
                }
                if (use == null)
                {
                    throw new java.lang.IllegalStateException("No presentation context accepted for " + abstractSyntax);
                }
                int field = c.getInt(0x00000100, 0);
                // For these three fields, the priority element defaults to 0 when it was not set.
                if (c.find(0x00000700) == null && (field == 0x0001 || field == 0x0020 || field == 0x0021))
                {
                    c.setInt(0x00000700, VR_US, 0);
                }
                // The id and context are kept in outPcMessage and outPcCancel for a later
                // C-CANCEL.
                int id = a.nextMessageID();
                c.setInt(0x00000110, VR_US, id);
                a.outPc = use.id;
                a.outPcMessage = id;
                a.outPcCancel = use.id;
                a.sendCommand(hasData);
            }
        }

        /// <summary>Sends the response made to the message that came in last.</summary>
        public static void msgSetResponseInfo(long peer, short status, bool hasData)
        {
            Association a = Association.of(peer);
            lock (a)
            {
                Node c = command(a);
                // With a request on hand, the response quotes its message id and copies the UIDs
                // of elements 0 and 1 from whichever tag form the request used, unless the
                // response set them already.
                Node rq = a.inCommand;
                if (rq != null)
                {
                    c.setInt(0x00000120, VR_US, rq.getInt(0x00000110, 0));
                    if (c.find(0x00000002) == null)
                    {
                        string uid = rq.getString(0x00000002) ?? rq.getString(0x00000003);
                        if (uid != null)
                        {
                            c.setString(0x00000002, VR_UI, uid);
                        }
                    }
                    if (c.find(0x00001000) == null)
                    {
                        string uid = rq.getString(0x00001000) ?? rq.getString(0x00001001);
                        if (uid != null)
                        {
                            c.setString(0x00001000, VR_UI, uid);
                        }
                    }
                }
                // The cast keeps the 16-bit pattern, so a short of -256 is stored as 0xFF00.
                c.setInt(0x00000900, VR_US, (ushort)status);
                // A response goes back on the context its request came on.
                a.outPc = a.inPc;
                a.sendCommand(hasData);
            }
        }

        /// <summary>The status of the response that came in; true when a data set came with it.</summary>
        public static bool msgGetResponseInfo(long peer, DcmDicomTk.ReturnParam status)
        {
            Association a = Association.of(peer);
            // Gives -1 when no message has come or it has no status element.
            status.setValue(a.inCommand == null ? -1 : a.inCommand.getInt(0x00000900, -1));
            return a.inData != null;
        }

        /// <summary>True when a data set came with the message; its transfer syntax goes to the parameter.</summary>
        public static bool msgIndicationDataPresent(long peer, DcmDicomTk.ReturnParam transferSyntax)
        {
            Association a = Association.of(peer);
            transferSyntax.setValue(a.transferSyntaxIn());
            return a.inData != null;
        }

        public static void msgSetMoveInfo(long peer, int remaining, int completed, int failed, int warning)
        {
            Node c = command(Association.of(peer));
            // Sets the four sub-operation counts on the command being built, so
            // msgSetMessagePrimitive must come first.
            c.setInt(0x00001020, VR_US, remaining);
            c.setInt(0x00001021, VR_US, completed);
            c.setInt(0x00001022, VR_US, failed);
            c.setInt(0x00001023, VR_US, warning);
        }

        /// <summary>The sub-operation counts of the response that came in; -1 where it has none.</summary>
        public static void msgGetMoveInfo(long peer, DcmDicomTk.ReturnParam remaining, DcmDicomTk.ReturnParam completed, DcmDicomTk.ReturnParam failed, DcmDicomTk.ReturnParam warning)
        {
            Node c = Association.of(peer).inCommand;
            // A missing count reads as -1.
            remaining.setValue(c == null ? -1 : c.getInt(0x00001020, -1));
            completed.setValue(c == null ? -1 : c.getInt(0x00001021, -1));
            failed.setValue(c == null ? -1 : c.getInt(0x00001022, -1));
            warning.setValue(c == null ? -1 : c.getInt(0x00001023, -1));
        }

        /// <summary>
        /// A stream over the message's data: it reads the data set that came in last, and what is
        /// written to it is the data set of the message that goes out.
        /// </summary>
        public static long msgGetDataStream(long peer)
        {
            Association a = Association.of(peer);
            lock (a)
            {
                // The stream reads the inData that is present at this call; a later message does
                // not change what it reads.
                return new MsgStream(a, a.inData).peer;
            }
        }

        /// <summary>
        /// Reads, position, length and mapping go to a JoeMem over the incoming data set; writes
        /// and endOfData go to the association's outgoing data.
        /// </summary>
        private class MsgStream : JoeStream
        {
            private readonly Association assoc;
            private readonly JoeMem data;

            internal MsgStream(Association assoc, byte[] data)
            {
                this.assoc = assoc;
                // With no incoming data, the stream reads as empty but can still be written.
                this.data = new JoeMem(data ?? new byte[0], "");
                this.data.addRef();
            }

            /// <summary>
            /// A clone gets its own JoeMem clone and its own reference.
            /// </summary>
            private MsgStream(Association assoc, JoeMem data)
            {
                this.assoc = assoc;
                this.data = data;
                data.addRef();
            }

            internal override long position
            {
                get { return this.data.position; }
                set { this.data.position = value; }
            }

            internal override long length
            {
                get { return this.data.length; }
            }

            internal override int read(byte[] buffer, int offset, int count)
            {
                return this.data.read(buffer, offset, count);
            }

            internal override int write(byte[] buffer, int offset, int count)
            {
                this.assoc.appendData(buffer, offset, count);
                // Always reports the whole count written; appendData throws when no data stream is
                // open.
                return count;
            }

            internal override void endOfData()
            {
                // Signals the end of the data, which sends the buffered data set as PDVs.
                this.assoc.finishData();
            }

            internal override bool canMap()
            {
                return true;
            }

            internal override long map()
            {
                return this.data.map();
            }

            internal override JoeStream clone()
            {
                return new MsgStream(this.assoc, (JoeMem)this.data.clone());
            }

            protected override void close()
            {
                // Closing drops only this stream's reference on the incoming data and sends
                // nothing.
                this.data.release();
            }
        }
    }
}
