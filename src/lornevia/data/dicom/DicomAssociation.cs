/*
 * Runs one DICOM association, either as requester (no socket given, so a new DcmSocket is later
 * connected to a remote AE found in the DicomContext) or as provider (an accepted socket is passed
 * in). Each instance starts a daemon thread running a Worker, the toolkit's message handler, which
 * connects, reads and writes the channel and keeps the timer deadline. Callers pass work to that
 * thread through subscribe, which stores a listener and wakes the channel wait. On the requester
 * side setRemoteAETitle must come before getAssocCommand, which builds the command from the AE's
 * presentation address.
 */
using System;
using java.util;
using java.lang;
using lornevia.util;
using System.ComponentModel;

namespace lornevia.data.dicom {
    public partial class DicomAssociation : lornevia.util.Platform.Disposable {
        public readonly string localAETitle;
        private string remoteAETitle;
        private string remotePA;
        private DicomContext context;
        public DcmAssocCmd assocCmd;
        public DcmAssocInd assocInd;
        public bool releasing;
        private readonly bool providerSide;
        private lornevia.util.AsyncResult.Listener commandListener;
        public const string DCM_APPLICATIONCONTEXT = "1.2.840.10008.3.1.1.1";
        public bool _disposed;

        /// <summary>
        /// Static, so the value goes to DcmDicomTk for the whole process rather than to one
        /// association; the same holds for setImplementation and setMaxPDUSize.
        /// </summary>
        public static void setAssociationReleaseTimeout(int seconds) {
            DcmDicomTk.msgSetARTimeout(seconds);
        }

        public static void setImplementation(string uid, string version) {
            DcmDicomTk.msgSetImplementation(uid, version);
        }

        public static void setMaxPDUSize(int size) {
            DcmDicomTk.msgSetMaxLength(size);
        }
        public static void init() {
        }

        /// <summary>
        /// Uses the context registered as "DicomDefault"; the Worker reads the context's TLS
        /// settings in its constructor, so a null context cannot be used.
        /// </summary>
        public DicomAssociation(string localAETitle)
            : this(localAETitle, DicomContext.getContext("DicomDefault"), null) {
        }

        public DicomAssociation(string localAETitle, DicomContext ctx)
            : this(localAETitle, ctx, null) {
        }

        /// <summary>
        /// A non-null socket marks the provider side and fixes remotePA; with null,
        /// Worker.onConnectRequest fills remotePA later. The daemon flag keeps the worker thread
        /// from holding the process open.
        /// </summary>
        public DicomAssociation(string localAETitle, DicomContext ctx, DcmSocket socket) {
            this.assocInd = null;
            this.releasing = false;
            this._disposed = false;
            {
                this.providerSide = socket != null;
                if (this.providerSide) {
                    this.remotePA = socket.getAddress();
                }
                this.localAETitle = localAETitle;
                this.context = ctx;
                this.worker = new Worker(this, socket, ctx);
                Thread t = new Thread(this.worker);
                t.setDaemon(true);
                t.start();
            }
            
        }

        /// <summary>
        /// Only sets the flag, which makes release return null; the worker thread keeps running
        /// until abort.
        /// </summary>
        public override void dispose() {
            this._disposed = true;
        }

        /// <summary>
        /// Returns null on the provider side, and the stored field until a remote title is set;
        /// after that the command is built once and cached. An AE missing from the context aborts
        /// the association before the exception is thrown.
        /// </summary>
        public virtual DcmAssocCmd getAssocCommand() {
            if (this.providerSide) {
                return null;
            }
            if (this.remoteAETitle == null || this.assocCmd != null) {
                return this.assocCmd;
            }
            DicomContext.AEInfo info = this.context.getAE(this.remoteAETitle);
            if (info == null) {
                this.abort();
                throw new IllegalArgumentException(new StringBuffer().append("Unknown Application Entity: ").append(this.remoteAETitle).append(", Context: ").append(this.context.name).ToString());
            }
            this.assocCmd = new DcmAssocCmd(this.remoteAETitle, info.presAddress);
            return this.assocCmd;
        }

        public virtual DcmAssocInd getAssocIndication() {
            return this.assocInd;
        }

        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public virtual void setAssocIndication(DcmAssocInd ind) {
            this.assocInd = ind;
        }

        public virtual void abort() {
            this.releasing = true;
            this.worker.terminate();
        }

        /// <summary>
        /// The requester queues a DcmReleaseCmd on the association command and returns it to wait
        /// on. Null comes back when already releasing or disposed, on the provider side, or before
        /// getAssocCommand has built a command. releasing is set later, when the command is
        /// subscribed.
        /// </summary>
        public virtual DcmAsyncResult release() {
            if (this.releasing || this._disposed) {
                return null;
            }
            if (this.providerSide) {
                this.releasing = true;
                return null;
            }
            if (this.assocCmd == null) {
                return null;
            }
            DcmReleaseCmd cmd = new DcmReleaseCmd();
            this.assocCmd.addCommand(cmd);
            return cmd;
        }

        public virtual bool released() {
            return this.releasing;
        }

        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }

        public virtual void setCommandListener(lornevia.util.AsyncResult.Listener listener) {
            this.commandListener = listener;
        }

        public virtual void setDicomContext(DicomContext ctx) {
            this.context = ctx;
        }

        public virtual DicomContext getDicomContext() {
            return this.context;
        }

        public virtual void wakeUp() {
            this.worker.wakeup();
        }

        /// <summary>
        /// The worker fails the listener at once if it is finished. Subscribing a DcmReleaseCmd
        /// marks the association as releasing, so later release calls return null.
        /// </summary>
        public virtual void subscribe(TransportListener listener) {
            this.worker.setTransportListener(listener);
            if (listener is DcmReleaseCmd) {
                this.releasing = true;
            }
        }

        public virtual void subscribe(DicomAssociation.IndicationListener listener) {
            this.worker.setIndicationListener(listener);
        }

        private DicomAssociation me() {
            return this;
        }

        /// <summary>
        /// Setting the same title again does nothing, since string != compares values; a different
        /// title throws. Only the requester side checks the title against the context.
        /// </summary>
        public virtual void setRemoteAETitle(string remoteAE) {
            if (this.remoteAETitle != null) {
                if (remoteAETitle != remoteAE) {
                    throw new IllegalStateException("Remote AE Title already set");
                }
            }
            else {
                if (!this.providerSide) {
                    DicomContext.AEInfo info = this.context.getAE(remoteAE);
                    if (info == null) {
                        throw new IllegalArgumentException(new StringBuffer().append("Unknown Application Entity: ").append(remoteAE).append(", Context: ").append(this.context.name).ToString());
                    }
                }
                this.remoteAETitle = remoteAE;
            }
        }

        public virtual string getRemoteAETitle() {
            return this.remoteAETitle;
        }

        public virtual string getRemotePresentationAddress() {
            return this.remotePA;
        }

        /// <summary>
        /// Mirrors Worker.writePending, which onWrite sets when the socket took only part of a
        /// buffer.
        /// </summary>
        public virtual bool isWritePending() {
            return this.worker.writePending;
        }

        private partial class Worker : DcmDicomTk.DcmMsgHandler, Runnable {
            private long peer;
            /// <summary>
            /// Volatile because terminate sets it from caller threads while the worker thread reads
            /// it.
            /// </summary>
            private volatile bool finished;
            private DicomAssociation.TransportListener transportListener;
            private DicomAssociation.TransportListener nextListener;
            private DicomAssociation.IndicationListener indicationListener;
            private Date timeout;
            private DcmSocket channel;
            private bool connected;
            private bool forceRead;
            public bool writePending;
            /// <summary>
            /// Guards indicationListener, nextListener, connected and forceRead, which caller
            /// threads write.
            /// </summary>
            private readonly object mutex;

            [EditorBrowsable(EditorBrowsableState.Never)]
            private readonly DicomAssociation outer;

            public Worker(DicomAssociation enclosingInstance, DcmSocket socket, DicomContext ctx) {
                this.outer = enclosingInstance;
                if (enclosingInstance == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(enclosingInstance);
                }
                this.peer = 0L;
                this.finished = false;
                this.transportListener = null;
                this.nextListener = null;
                this.connected = false;
                this.forceRead = false;
                this.writePending = false;
                this.mutex = new object();
                {
                    // The provider reuses the accepted socket; the requester gets a fresh one for
                    // onConnectRequest to connect. The TLS client handle is applied on either side
                    // when the context has one.
                    this.channel = socket;
                    if (this.channel == null) {
                        this.channel = new DcmSocket();
                    }
                    DcmTLSContext tls = ctx.getTransportLayerSecurityContext();
                    if (!(tls == null)) {
                        this.channel.setSSLContext(tls.getClientTLSContextHandle());
                    }
                }
            }

            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            public virtual void wakeup() {
                this.channel.stopWait();
            }

            /// <summary>
            /// Marks the channel connected and forces a read, then arms the read event outside the
            /// lock.
            /// </summary>
            public virtual void setIndicationListener(DicomAssociation.IndicationListener listener) {
                lock(this.mutex) {
                    this.indicationListener = listener;
                    this.connected = true;
                    this.forceRead = true;
                }

                this.channel.setEvent(DcmSocket.EVT_READ);
            }

            /// <summary>
            /// finished is checked without the mutex; a listener arriving after terminate fails on
            /// the caller's thread instead of being queued.
            /// </summary>
            public virtual void setTransportListener(DicomAssociation.TransportListener listener) {
                if (this.finished) {
                    listener.fail(new IllegalStateException("The association is inactive"));
                }
                else {
                    lock(this.mutex) {
                        this.nextListener = listener;
                    }

                    this.channel.stopWait();
                }
            }

            /// <summary>
            /// Only the first call sets finished and interrupts the channel wait.
            /// </summary>
            public virtual void terminate() {
                if (this.finished) {
                }
                else {
                    this.finished = true;
                    this.channel.stopWait();
                }
            }

            /// <summary>
            /// Stores the full address, then splits at the first colon: "pacs:11112" connects to
            /// host "pacs" on port 11112, and a bare host uses port 4446. A port that is not a
            /// number makes Integer.parseInt throw.
            /// </summary>
            public override void onConnectRequest(string address) {
                this.outer.remotePA = address;
                int p = address.IndexOf(':');
                int port = 4446;
                if (p >= 0) {
                    port = Integer.parseInt(address.Substring(p + 1));
                    address = address.Substring(0, p);
                }

                this.channel.connect(port, address);
                this.channel.addEvent(DcmSocket.EVT_CONNECT);
            }

            /// <summary>
            /// Absolute deadline; for example, 30 seconds gives the current time plus 30000 ms.
            /// </summary>
            public override void onStartTimer(int seconds) {
                this.timeout = new Date((new Date()).getTime() + seconds * 1000);
            }

            public override void onStopTimer() {
                this.timeout = null;
            }

            public override long onRead(long buff, long len) {
                int n = this.channel.read(buff, (int)len);
                return n;
            }

            /// <summary>
            /// A short write arms EVT_WRITE and sets writePending so the rest can go out when the
            /// socket is writable; a full write disarms it. Example: len 8192 and n 4096 leave
            /// writePending true.
            /// </summary>
            public override long onWrite(long buff, long len) {
                int n = this.channel.write(buff, (int)len);
                if (n < len) {
                    this.channel.addEvent(DcmSocket.EVT_WRITE);
                    this.writePending = true;
                }
                else {
                    this.channel.removeEvent(DcmSocket.EVT_WRITE);
                    this.writePending = false;
                }

                return n;
            }
        }

        public interface IndicationListener {
            DicomAssociation.TransportListener onIndication(int type, string sopClassUID);
        }

        /// <summary>
        /// fail receives errors, such as the IllegalStateException that setTransportListener raises
        /// once the worker is finished.
        /// </summary>
        public interface TransportListener {
            void setPeer(long peer);

            void onRead();

            void onWrite();

            void onPrimitive(int primitive);

            void onIdle();

            void fail(java.lang.Exception ex);

            bool isActive();
        }
    }
}
