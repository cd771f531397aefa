/*
 * Drives one DICOM association on its own thread. The toolkit's state machine, addressed by the
 * peer handle, is fed transport events. Socket events from channel are routed either to the active
 * TransportListener or to the toolkit. Other threads hand over new listeners, and ask for reads,
 * through nextListener and forceRead under mutex. onClose, the association timer (timeout) and
 * finished end or steer the loop. The finally block always fails any listener left waiting,
 * destroys the toolkit association and disposes the outer object.
 */
using System;
using java.util;
using java.lang;
using lornevia.util;

namespace lornevia.data.dicom {
    public partial class DicomAssociation {
        /// <summary>
        /// Runs the association: moves bytes between the socket and the toolkit and hands the
        /// primitives to the current transport listener.
        /// </summary>
        private Worker worker;

        private partial class Worker {
            /// <summary>
            /// The socket loop of one association. The toolkit state machine (peer) is driven by
            /// transport events; it calls back onRead/onWrite to move bytes, onPrimitiveIn when a
            /// primitive arrived, onConnectRequest/onClose to open and close the transport, and
            /// onStartTimer/onStopTimer for the association timer.
            /// </summary>
            public virtual void run() {
                try {
                    // Without a local AE title, the toolkit's overload without one is used.
                    this.peer = this.outer.localAETitle == null ? DcmDicomTk.msgCreateAssociation(this) : DcmDicomTk.msgCreateAssociation(this, this.outer.localAETitle);
                    if (this.outer.providerSide) {
                        // An accepted connection: the toolkit waits for the association request,
                        // which is read once an indication listener is subscribed.
                        DcmDicomTk.msgTransportEvent(this.peer, DcmDicomTk.TCONN_INDICATION);
                    }
                    while (!this.finished) {
                        DicomAssociation.TransportListener next = null;
                        bool read = false;
                        // A handed-over listener is taken and cleared under the mutex so it is
                        // installed only once; forceRead is also one-shot.
                        lock (this.mutex) {
                            if (this.nextListener != null) {
                                next = this.nextListener;
                                this.nextListener = null;
                            }
                            read = this.forceRead;
                            this.forceRead = false;
                        }
                        if (next != null) {
                            this.transportListener = next;
                            // The listener puts its request primitive to the toolkit.
                            next.setPeer(this.peer);
                        }
                        if (this.finished) {
                            break;
                        }
                        // EVT_WRITE is added only when the toolkit has bytes queued; the socket
                        // reports writable whenever it is open, so asking always would make the
                        // wait return at once.
                        if (this.connected && DcmDicomTk.msgGetDataLenToSend(this.peer) > 0) {
                            this.channel.addEvent(DcmSocket.EVT_WRITE);
                        }
                        int events = this.channel.waitEvent(this.waitTime());
                        if (this.finished) {
                            break;
                        }
                        if ((events & DcmSocket.EVT_CONNECT) != 0) {
                            // Only an exact EVT_CONNECT is success. Any other value carrying the
                            // EVT_CONNECT bit is a connect failure and ends the loop.
                            if (events == DcmSocket.EVT_CONNECT) {
                                this.connected = true;
                                // After connecting, the asked set becomes READ alone; EVT_WRITE is
                                // added again on each pass as needed.
                                this.channel.setEvent(DcmSocket.EVT_READ);
                                DcmDicomTk.msgTransportEvent(this.peer, DcmDicomTk.TCONN_CONFIRMATION);
                            }
                            else {
                                this.connectFailed(events);
                                break;
                            }
                        }
                        // A closed connection is reported to the toolkit; an active listener also
                        // gets ABORT_IND before the loop ends.
                        if ((events & DcmSocket.EVT_CLOSE) != 0) {
                            DcmDicomTk.msgTransportEvent(this.peer, DcmDicomTk.TCONN_CLOSED);
                            if (this.transportListener != null && this.transportListener.isActive()) {
                                this.transportListener.onPrimitive(DcmMsgCommand.ABORT_IND);
                            }
                            break;
                        }
                        // EVT_TIMEOUT also comes from stopWait, so the timer fires only when the
                        // clock has passed it. It is then cleared so it fires once.
                        if (events == DcmSocket.EVT_TIMEOUT && this.timeout != null && (new Date()).getTime() >= this.timeout.getTime()) {
                            this.timeout = null;
                            DcmDicomTk.msgTransportEvent(this.peer, DcmDicomTk.TCONN_TIMEOUT);
                        }
                        // forceRead drives a read even when no EVT_READ came.
                        if (this.connected && (read || (events & DcmSocket.EVT_READ) != 0)) {
                            if (this.transportListener != null && this.transportListener.isActive()) {
                                this.transportListener.onRead();
                            }
                            else {
                                DcmDicomTk.msgTransportEvent(this.peer, DcmDicomTk.TCONN_READABLE);
                            }
                        }
                        if ((events & DcmSocket.EVT_WRITE) != 0) {
                            if (this.transportListener != null && this.transportListener.isActive()) {
                                this.transportListener.onWrite();
                            }
                            else {
                                DcmDicomTk.msgTransportEvent(this.peer, DcmDicomTk.TCONN_WRITEABLE);
                            }
                        }
                        if (this.transportListener != null && this.transportListener.isActive()) {
                            this.transportListener.onIdle();
                        }
                        else {
                            DcmDicomTk.msgSetIdle(this.peer);
                        }
                    }
                }
                catch (System.Exception e) {
                    java.lang.Exception ex = com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e) as java.lang.Exception;
                    Logger.getLogger("lornevia.data.dicom").error(e);
                    if (this.transportListener != null && this.transportListener.isActive()) {
                        this.transportListener.fail(ex != null ? ex : new IllegalStateException(e.Message));
                    }
                }
                finally {
                    // Every way out marks the association finished and releasing and closes the
                    // socket before any listener is failed. A listener handed over but never
                    // installed gets "inactive"; the active one gets "closed".
                    this.finished = true;
                    this.outer.releasing = true;
                    this.channel.close();
                    DicomAssociation.TransportListener pending;
                    lock (this.mutex) {
                        pending = this.nextListener;
                        this.nextListener = null;
                    }
                    if (pending != null) {
                        pending.fail(new IllegalStateException("The association is inactive"));
                    }
                    if (this.transportListener != null && this.transportListener.isActive()) {
                        this.transportListener.fail(new IllegalStateException("The association is closed"));
                    }
                    // The toolkit association is destroyed only if msgCreateAssociation gave a
                    // handle.
                    if (this.peer != 0L) {
                        DcmDicomTk.msgDestroyAssociation(this.peer);
                    }
                    this.outer.dispose();
                }
            }

            /// <summary>
            /// Milliseconds to wait for socket events: up to the association timer, or without
            /// limit (-1) when no timer runs.
            /// </summary>
            private int waitTime() {
                // timeout is read once into a local, since a timer callback can change it while
                // this runs.
                Date t = this.timeout;
                if (t == null) {
                    return -1;
                }
                long left = t.getTime() - (new Date()).getTime();
                // A timer already past gives 0, so the wait returns at once with EVT_TIMEOUT and
                // the timer fires. Example: 1500 ms left gives 1500.
                return left <= 0 ? 0 : (int)left;
            }

            private void connectFailed(int events) {
                // The connect code picks the message and the remote address is appended. A
                // DcmAssocCmd is told through its own method; any other listener fails with it.
                string why = "Connection failed";
                if (events == DcmSocket.EVT_CONNECT_REFUSED) {
                    why = "Connection refused";
                }
                else if (events == DcmSocket.EVT_CONNECT_TIMEOUT) {
                    why = "Connection timed out";
                }
                else if (events == DcmSocket.EVT_CONNECT_AUTH_FAIL) {
                    why = "Connection authentication failed";
                }
                why = why + ": " + this.outer.remotePA;
                if (this.transportListener is DcmAssocCmd) {
                    ((DcmAssocCmd)this.transportListener).conenctionFailed(why);
                }
                else if (this.transportListener != null) {
                    this.transportListener.fail(new IllegalStateException(why));
                }
            }

            /// <summary>
            /// A primitive came in. An indication asks the indication listener for the message
            /// that serves it, which then becomes the transport listener; anything else goes to
            /// the current transport listener.
            /// </summary>
            public override void onPrimitiveIn(int primitive) {
                if (DcmMsgCommand.isIndication(primitive)) {
                    DicomAssociation.TransportListener listener = null;
                    if (this.indicationListener != null) {
                        // Association and release indications carry no command, so no SOP class is
                        // read for them.
                        string sopClassUID = (primitive == DcmMsgCommand.ASSOC_IND || primitive == DcmMsgCommand.RELEASE_IND) ? null : DcmDicomTk.msgGetCommandElementString(this.peer, DcmMsgCommand.DCMDELEM_SOP_CLASS);
                        listener = this.indicationListener.onIndication(primitive, sopClassUID);
                    }
                    if (listener == null) {
                        // Nobody serves it: an association request is rejected, anything else
                        // aborts the association.
                        if (primitive == DcmMsgCommand.ASSOC_IND) {
                            // The request is rejected with result 0 and no reason given.
                            DcmDicomTk.msgSetAssocReject(this.peer, 0, DcmAssocInd.REJRSN_NO_REASON);
                            DcmDicomTk.msgSendAssocPrimitive(this.peer, DcmMsgCommand.REJECT_RESP);
                        }
                        else {
                            DcmDicomTk.msgSendAssocPrimitive(this.peer, DcmMsgCommand.ABORT_REQ);
                            // releasing marks the association as going down after the abort is
                            // sent.
                            this.outer.releasing = true;
                        }
                        return;
                    }
                    this.transportListener = listener;
                    listener.setPeer(this.peer);
                    return;
                }
                if (primitive == DcmMsgCommand.ABORT_IND) {
                    // An abort from the other side marks the association as releasing before the
                    // listener hears of it.
                    this.outer.releasing = true;
                }
                if (this.transportListener != null) {
                    this.transportListener.onPrimitive(primitive);
                }
            }

            /// <summary>
            /// The toolkit is done with the transport (released, rejected or aborted).
            /// </summary>
            public override void onClose() {
                this.outer.releasing = true;
                this.finished = true;
                // stopWait wakes a wait that has no limit, so the loop sees finished at once.
                this.channel.stopWait();
            }
        }
    }
}
