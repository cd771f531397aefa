/*
 * Handles one incoming DICOM message indication, from attaching its native message handle to
 * sending its final response. setPeer notifies listeners and, if a dataset follows, reads it into
 * a lazily created DataSet or a DataTransformer sink; readCompleted then passes the indication to
 * the IndicationProcessor. Responses go the other way: setResponse and post queue Result objects
 * under a lock and wake the association, and onWrite and onIdle drain that queue. Each Result
 * writes its command and an optional dataset. Sending a Result marked last, calling fail, or
 * receiving primitive 56 calls complete(), after which post and setResponse do nothing.
 */
using System;
using lornevia.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
namespace lornevia.data.dicom {
    public abstract class DcmMsgIndication : AbstractAsyncResult, DicomAssociation.TransportListener {

	public readonly int type;
	public DicomAssociation assoc;
	/// <summary>
	/// Native message handle passed to every DcmDicomTk call; it is zero until setPeer runs, and
	/// getInfo returns null while it is zero.
	/// </summary>
	public long peer;
	private IndicationInfo indicationInfo;
	public java.lang.Exception exception;
	public DataSet indicationData;
	private DcmReader.DcmReaderStatus reader;
	public DataTransformer dataSink;
	/// <summary>
	/// Set by fail, or by setResponse with a status outside 0, 65280 and 65281; readCompleted then
	/// skips processing, and readIndicationData skips the read when a sink is used.
	/// </summary>
	public bool abortRead;
	public DicomContext.BulkProvider bulkProvider;
	public DcmIO readStream;
	public abstract int getResponsePrimitive();
	/// <summary>
	/// Results waiting to be sent, in order; every access locks the list itself.
	/// </summary>
	private java.util.ArrayList resultQueue;
	/// <summary>
	/// Set once a Result marked last is queued; later non-null posts are dropped, so nothing can
	/// follow the final response.
	/// </summary>
	private bool queueLocked;
	/// <summary>
	/// The Result being written, kept across onWrite calls so that a partly written dataset resumes
	/// where it stopped.
	/// </summary>
	private Result currentResult;
	public DcmIO writeStream;
	public IndicationProcessor handler;
	public DcmSCP.MessageListener messageListener;
	public DcmSCP.MessageListener postDataReadMessageListener;
	 public DcmMsgIndication(DicomAssociation assoc, int typeID, IndicationProcessor handler) : this(assoc, typeID, handler, null) {}
	 public DcmMsgIndication(DicomAssociation assoc, int typeID, IndicationProcessor handler, DataTransformer dataSink) {
	    this.peer = 0L;
	    this.abortRead = false;
	    this.resultQueue = new java.util.ArrayList();
	    this.queueLocked = false;
	    this.messageListener = null;
	    this.postDataReadMessageListener = null;
	    this.type = typeID;
	    this.assoc = assoc;
	    this.handler = handler;
	    this.dataSink = dataSink;
	}
	public virtual DcmReader.DcmReaderStatus getReader() {
	    return this.reader;
	}
	public virtual void setMessageListener(DcmSCP.MessageListener listener) {
	    this.messageListener = listener;
	}
	public virtual void setPostDataReadMessageListener(DcmSCP.MessageListener listener) {
	    this.postDataReadMessageListener = listener;
	}
	public virtual DicomAssociation getAssociation() {
	    return this.assoc;
	}
	public virtual void setBulkProvider(DicomContext.BulkProvider provider) {
	    this.bulkProvider = provider;
	}
	private void postDataNotify() {
	    if (this.postDataReadMessageListener != null) {
		this.postDataReadMessageListener.incomingMessage(this);
	    }
	}
	private void notifyAndProcess() {
	    this.postDataNotify();
	    this.processIndication();
	}
	public virtual void setPeer(long peer) {
	    this.peer = peer;
	    if (this.messageListener != null) {
		this.messageListener.incomingMessage(this);
	    }
	    // No dataset follows the command, so the indication is processed at once and no read
	    // stream is opened.
	    if (!this.getInfo().hasData) {
		this.notifyAndProcess();
		return ;
	    }
	    this.readStream = new DcmIO(DcmDicomTk.msgGetDataStream(this.peer));
	    this.reader = this.readIndicationData();
	    // A null reader means the read was skipped because abortRead was already set, so
	    // completion runs directly instead of waiting for the reader.
	    if (this.reader == null) {
		this.readCompleted();
	    } else {
		this.reader.notify(new ReadCompletedListener(this));
	    }
	}
	/// <summary>
	/// The indication data has been read (or the read was skipped): the data sink's update ends,
	/// and the indication is processed unless an error response already ended it.
	/// </summary>
	public virtual void readCompleted() {
	    // The sink update is ended before the abortRead check, so a beginUpdate from
	    // readIndicationData is closed even when the read was aborted.
	    if (this.dataSink != null) {
		this.dataSink.endUpdate();
	    }
	    if (this.abortRead) {
		return ;
	    }
	    Object state = (this.reader == null) ? null : this.reader.state();
	    // A reader whose state is an exception has failed to decode, so the association is aborted
	    // rather than the indication processed.
	    if (state is java.lang.Exception) {
		this.fail((java.lang.Exception) state);
		return ;
	    }
	    this.notifyAndProcess();
	}
	public virtual DcmReader.DcmReaderStatus readIndicationData() {
	    DcmReader dcmReader = new DcmReader();
	    dcmReader.setDicomContext(this.assoc.getDicomContext());
	    if (this.dataSink == null) {
		// Without a sink, the bytes decode into the DataSet from getIndicationData, using the
		// transfer syntax from the command.
		return dcmReader.readDataSet(this.getIndicationData(), this.readStream, this.getInfo().transferSyntax);
	    } else {
		IndicationInfo info = this.getInfo();
		this.dataSink.beginUpdate();
		// An error response may have arrived before the read started; onIdle then flushes that
		// queued response, the stream is closed and null is returned.
		if (this.abortRead) {
		    this.onIdle();
		    this.readStream.close();
		    return null;
		}
		if (this.bulkProvider != null) {
		    dcmReader.setBulkProvider(this.bulkProvider);
		}
		DcmReader.DcmReaderStatus status = dcmReader.readDataSet(this.dataSink, this.readStream, info.transferSyntax, info.sopClassUID);
		return status;
	    }
	}
	public virtual DataSet getIndicationData() {
	    if (!this.getInfo().hasData) {
		return null;
	    }
	    // Created once, from the name given by the overridable getDatasetName; a null name or an
	    // unknown dataset throws IllegalStateException.
	    if (this.indicationData == null) {
		String name = this.getDatasetName();
		if (name == null) {
		    throw new java.lang.IllegalStateException("Received indication data but the dataset name is not defined");
		}
		this.indicationData = ContextBroker.infospace().createDataSet(name);
		if (this.indicationData == null) {
		    throw new java.lang.IllegalStateException("The dataset '" + name + "' is not defined");
		}
	    }
	    return this.indicationData;
	}
	public override Object state() {
	    // A failure takes precedence, so completion listeners see the exception instead of partial
	    // data.
	    if (this.exception != null) {
		return this.exception;
	    }
	    return this.getIndicationData();
	}
	public override Object identity() {
	    return this.assoc;
	}
	public virtual String getDatasetName() {
	    return "dicom:DcmMsgIndicationData";
	}
	public virtual void processIndication() {
	    if (this.handler != null) {
		this.handler.onIndication(this);
	    }
	}
	public virtual IndicationInfo getInfo() {
	    // Built lazily from the native command once peer is set, and cached after that.
	    if (this.indicationInfo == null && this.peer != 0) {
		this.indicationInfo = new IndicationInfo(this, this.peer);
	    }
	    return this.indicationInfo;
	}
	public virtual void onRead() {
	    // If there is no reader, or the indication has not completed and its reader has finished,
	    // readability is handed back to the transport. Otherwise the reader consumes the bytes.
	    if (this.reader == null || (!this.isCompleted() && this.reader.isCompleted())) {
		DcmDicomTk.msgTransportEvent(this.peer, DcmDicomTk.TCONN_READABLE);
		return ;
	    }
	    this.reader.read();
	}
	public virtual void onWrite() {
	    if (this.isCompleted()) {
		return ;
	    }
	    // A new Result is fetched only when none is in progress or the current one has finished.
	    if (this.currentResult == null || this.currentResult.isSent()) {
		this.currentResult = this.getNextResult();
	    }
	    if (this.currentResult == null) {
		// Nothing is queued, so writability is handed back to the transport.
		DcmDicomTk.msgTransportEvent(this.peer, DcmDicomTk.TCONN_WRITEABLE);
		return ;
	    }
	    // Sends queued results one after another while each finishes within one call. It stops on
	    // a partial write, to resume on the next onWrite, or after the last result, which
	    // completes the indication.
	    while (this.currentResult != null) {
		this.currentResult.send(this);
		if (!this.currentResult.isSent()) {
		    break;
		}
		if (this.currentResult.last) {
		    this.complete();
		    break;
		}
		this.currentResult = this.getNextResult();
	    }
	}
	private Result getNextResult() {
	    Result next = null;
	    lock (this.resultQueue) {
		if (this.resultQueue.size() > 0) {
		    next = (Result) this.resultQueue.remove(0);
		}
	    }
	    return next;
	}
	public virtual void onPrimitive(int primitive) {
	    // Primitive 56 ends the indication with a warning; any other primitive is logged as an
	    // error and otherwise ignored.
	    if (primitive == 56) {
		this.complete();
		Logger.getLogger("lornevia.data.dicom").warn("Indication aborted " + primitive);
		return ;
	    }
	    Logger.getLogger("lornevia.data.dicom").error("Unexpected primitive " + primitive + " in " + this);
	}
	public virtual void onIdle() {
	    // Picks up a queued Result and starts writing it; readIndicationData calls this after an
	    // abort so the response goes out without reading data.
	    if (this.currentResult == null) {
		this.currentResult = this.getNextResult();
	    }
	    if (this.currentResult != null) {
		this.onWrite();
	    }
	}
	public virtual void setResponse(int status, String comment, DataSet id) {
	    if (this.isCompleted()) {
		return ;
	    }
	    // Example: setResponse(65280, null, id) leaves reading untouched, while any status outside
	    // the three listed stops further data handling and resets the sink. In both cases the
	    // Result is exclusive and last, so it replaces queued results and locks the queue.
	    switch (status) {
	    case 0:
	    case 65280:
	    case 65281:
		break;
	    default:
		this.abortRead = true;
		if (this.dataSink != null) {
		    this.dataSink.reset();
		}
		break;
	    }
	    this.post(new Result(status, id, comment, true, true));
	}
	public virtual void fail(java.lang.Exception ex) {
	    this.abortRead = true;
	    // The stored exception is what state() returns from now on.
	    this.exception = ex;
	    ex.printStackTrace();
	    Logger.getLogger("lornevia.data.dicom").error("Indication failed " + this + ": " + ex);
	    this.assoc.abort();
	    this.complete();
	}
	public virtual bool isActive() {
	    return (this.isCompleted() ^ true) == true;
	}
	public virtual DcmIO getWriteStream() {
	    // Created on the first response that carries a dataset, over the message's data stream.
	    if (this.writeStream == null) {
		this.writeStream = new DcmIO(DcmDicomTk.msgGetDataStream(this.peer));
	    }
	    return this.writeStream;
	}
	public virtual int[] getCommandElements() {
	    return null;
	}
	public virtual void post(Result res) {
	    if (this.isCompleted()) {
		return ;
	    }
	    lock (this.resultQueue) {
		// A null result clears pending entries even when the queue is locked, and it does not wake
		// the association.
		if (res == null) {
		    this.resultQueue.clear();
		    return ;
		}
		if (this.queueLocked) {
		    return ;
		}
		if (res.exclusive) {
		    this.resultQueue.clear();
		}
		if (res.last) {
		    this.queueLocked = true;
		}
		this.resultQueue.add(res);
	    }
	    // Wakes the association so that the queued result is written.
	    this.assoc.wakeUp();
	}
	/// <summary>
	/// One response message. It counts as sent only after its dataset has been encoded and the
	/// association has no write pending.
	/// </summary>
	public class Result {
	    public bool sent;
	    public readonly bool exclusive;
	    public readonly bool last;
	    public DataSet content;
	    public String comment;
	    public int status;
	    private DcmWriter.DcmWriterStatus writerStatus;
	    public DcmMsgIndication host;
	    private bool waitForWrite;
	    public  Result(int status, DataSet identifier, String errorComment, bool exclusive, bool last) {
		this.sent = false;
		this.waitForWrite = false;
		this.exclusive = exclusive;
		this.last = last;
		this.content = identifier;
		this.comment = errorComment;
		this.status = status;
	    }
	    public virtual bool isSent() {
		return this.sent;
	    }
	    public virtual void send(DcmMsgIndication indication) {
		if (this.sent) {
		    return ;
		}
		this.host = indication;
		// An earlier attempt found a write pending, so writability is reported to the transport
		// and the pending-write check is repeated.
		if (this.waitForWrite) {
		    DcmDicomTk.msgTransportEvent(this.host.peer, DcmDicomTk.TCONN_WRITEABLE);
		    this.dataSent();
		    return ;
		}
		// The first send fills in the command: response primitive, optional comment in element 7,
		// subclass elements, status, and whether a dataset follows. Without content it finishes at
		// once; otherwise encoding starts and DataSentListener reports when it ends.
		if (this.writerStatus == null) {
		    DcmDicomTk.msgSetMessagePrimitive(this.host.peer, this.host.getResponsePrimitive());
		    if (this.comment != null) {
			DcmDicomTk.msgSetCmdElementString(this.host.peer, 7, this.comment);
		    }
		    this.setCommandElements();
		    long hostPeer = this.host.peer;
		    // Only the low 16 bits are kept, so 65280 becomes -256 as a short with the same bit
		    // pattern.
		    short statusCode = (short) this.status;
		    DcmDicomTk.msgSetResponseInfo(hostPeer, statusCode, (this.content != null ? 1 : 0) != 0);
		    if (this.content == null) {
			this.dataSent();
			return ;
		    }
		    this.writerStatus = DcmWriter.encodeDataset(this.content, this.host.getInfo().transferSyntax, this.host.getWriteStream());
		    this.writerStatus.notify(new DataSentListener(this));
		}
		if (this.writerStatus != null) {
		    this.writerStatus.write();
		}
	    }
	    public virtual void dataSent() {
		// The association still has bytes queued, so sent stays false and the next send call
		// checks again.
		if (this.host.assoc.isWritePending()) {
		    this.waitForWrite = true;
		    return ;
		}
		this.sent = true;
		// An encoding failure is thrown only after the result is marked sent.
		if (this.writerStatus != null && this.writerStatus.state() is java.lang.RuntimeException) {
		    throw (java.lang.RuntimeException) this.writerStatus.state();
		}
	    }
	    public virtual void setCommandElements() {}
	    public class DataSentListener : AsyncResult.Listener {
		private Result result;
		public DataSentListener(Result result) {
		    this.result = result;
		}
		public virtual void completed(AsyncResult res) {
		    this.result.dataSent();
		}
	    }
	}
	public class IndicationInfo {
	    public String sopClassUID;
	    public String sopInstUID;
	    public int priority;
	    public bool hasData;
	    public String transferSyntax;
	    public int[] attributeList;
	    public  IndicationInfo(DcmMsgIndication indication, long peer) {
		// Reads each command element code listed by getCommandElements: 0 gives the SOP class UID,
		// 1 the instance UID, 2 the priority and 6 the attribute list. The base class returns
		// null, so the loop reads nothing.
		for (int i = 0;
		     indication.getCommandElements() != null && i < indication.getCommandElements().Length;
		     (i)++) {
		    if (indication.getCommandElements()[i] == 0) {
			this.sopClassUID = DcmDicomTk.msgGetCommandElementString(peer, indication.getCommandElements()[i]);
		    } else {
			if (indication.getCommandElements()[i] == 1) {
			    this.sopInstUID = DcmDicomTk.msgGetCommandElementString(peer, 1);
			} else {
			    if (indication.getCommandElements()[i] == 2) {
				this.priority = DcmDicomTk.msgGetCommandElementInt(peer, 2);
			    } else {
				if (indication.getCommandElements()[i] == 6) {
				    this.attributeList = DcmDicomTk.msgGetAttributeList(peer, 6);
				}
			    }
			}
		    }
		}
		// For types 2 and 52, hasData stays false and transferSyntax stays null; other types query
		// data presence and take the transfer syntax from the returned parameter's string form.
		if (indication.type != 2 && indication.type != 52) {
		    DcmDicomTk.ReturnParam param = new DcmDicomTk.ReturnParam();
		    this.hasData = DcmDicomTk.msgIndicationDataPresent(peer, param);
		    this.transferSyntax = param.ToString();
		}
	    }
	}
	/// <summary>
	/// Connects reader completion to readCompleted, which finishes the data phase.
	/// </summary>
	public class ReadCompletedListener : AsyncResult.Listener {
	    private DcmMsgIndication indication;
	    public ReadCompletedListener(DcmMsgIndication indication) {
		this.indication = indication;
	    }
	    public virtual void completed(AsyncResult res) {
		this.indication.readCompleted();
	    }
	}
	public interface IndicationProcessor {
	    void onIndication(DcmMsgIndication indication);
	    void onCancelIndication(DcmMsgIndication indication);
	}
    }
}
