/*
 * Fetches the pixel data of a DICOM image on demand by having a remote AE move it to a store SCP
 * run here. Each DirectDicomDeferredBulk stands for one frame and shares a Retriever with the
 * other frames of its image; the first provide() starts the retrieval. Retrievers wait in a static
 * queue so only one move runs at a time, and each one starts the next when it finishes. After a
 * successful move the received frames are collected on the context's postmaster and every deferred
 * bulk of the host is completed, while a failure is logged and surfaces when a bulk's state is
 * read. getReference and the string constructor let a bulk be written out as text and rebuilt.
 */
using System;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;
using java.io;
using java.lang;
using java.util;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
namespace lornevia.data.dicom
{
	
			[com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/data/DeferredBulk;lornevia/data/CdmWriter+ReferableBulk;")]
			public partial class DirectDicomDeferredBulk : AbstractAsyncResult, lornevia.data.DeferredBulk, lornevia.data.CdmWriter.ReferableBulk
	{
				/// <summary>
				/// frameNo is used directly as the index into the retriever's collected bulks.
				/// </summary>
				public DirectDicomDeferredBulk(DirectDicomDeferredBulk.Retriever relay, int frameNo) : base()
		{
			this.frameNo = 0;
			this.relay = null;
			this.traced = false;
			this.relay = relay;
			this.frameNo = frameNo;
		}
				
				/// <summary>
				/// Rebuilds a bulk from a getReference string: token 0 is the frame number, and the
				/// rest describe the retriever.
				/// </summary>
				public DirectDicomDeferredBulk(string reference, lornevia.data.model.DataNode host, lornevia.data.DataTransformer target) : base()
		{
			this.frameNo = 0;
			this.relay = null;
			this.traced = false;
			string[] toks = DirectDicomDeferredBulk.splitString(reference);
			this.frameNo = Integer.parseInt(toks[0]);
			this.relay = new DirectDicomDeferredBulk.Retriever(toks, host, target);
		}
				
		/// <summary>
		/// Splits at '@' into at most 11 parts, the last one holding the remainder. Example:
		/// "2@TS@ctx@LOCAL@addr1@REMOTE@addr2@" gives 2, TS, ctx, LOCAL, addr1, REMOTE, addr2 and
		/// an empty eighth part; slots after that stay null.
		/// </summary>
		private static string[] splitString(string s)
		{
			string[] result = new string[11];
			int nextOffset = 0;
			int offset = s.IndexOf('@', 0);
			int tokPos = 0;
			while (offset > 0 && tokPos < 10)
			{
				result[tokPos] = s.Substring(nextOffset, offset - nextOffset);
				nextOffset = offset + 1;
				tokPos++;
				offset = s.IndexOf('@', nextOffset);
			}
			result[tokPos] = s.Substring(nextOffset);
			return result;
		}
				
		/// <summary>
		/// Null until the retrieval has completed; the frame's bulk must also be a BulkMapping or
		/// the cast throws.
		/// </summary>
		public virtual string getFileName()
		{
			if (!isCompleted())
				return null;
			return ((lornevia.data.BulkMapping) this.relay.getBulk(this.frameNo)).getFileName();
		}
				
		public virtual string getTransferSyntax()
		{
			return this.relay.getTransferSyntax();
		}
				
		/// <summary>
		/// Null until completed, then the frame's bulk; if the retrieval failed, getBulk throws
		/// IllegalStateException here.
		/// </summary>
		public override object state()
		{
			if (!isCompleted())
				return null;
			return this.relay.getBulk(this.frameNo);
		}
				
		/// <summary>
		/// The host node of the image identifies this result.
		/// </summary>
		public override object identity()
		{
			return this.relay.host;
		}
				
		/// <summary>
		/// Frame number in front of the retriever's reference, the form the string constructor
		/// parses.
		/// </summary>
		public virtual string getReference()
		{
			return "" + this.frameNo + "@" + this.relay.getReference();
		}
				
		/// <summary>
		/// Starts the retrieval of the image on first call; the result completes when the frame
		/// has arrived.
		/// </summary>
		public virtual AsyncResult provide()
		{
			// traced lets each bulk ask only once; the retriever also ignores repeated starts.
			if (!this.traced)
			{
				this.traced = true;
				this.relay.retrieve();
			}
			return this;
		}
				
		private int frameNo;
				
		private DirectDicomDeferredBulk.Retriever relay;
				
		/// <summary>
		/// Queue of retrievers shared by all instances and used as their lock; only its head is
		/// moving an image.
		/// </summary>
		private static ArrayList retrieves = new ArrayList();
				
		private bool traced;
		
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public partial class Retriever : AsyncResult.Listener
		{
						/// <summary>
						/// Works on a clone of ctx whose name has this class's full name appended,
						/// and configureSCP sets up the StoreSCP of that clone with the default
						/// transfer syntax.
						/// </summary>
						public Retriever(DicomContext ctx, string remoteAE, DataNode host, DataTransformer target) : base()
			{
				this.scp = null;
				this.scu = null;
				this.started = false;
				this.res = null;
				this.ex = null;
				this.cluster = null;
				this.bulks = new ArrayList();
				this.transferSyntax = DirectDicomDeferredBulk.Retriever.defaultTransferSyntax;
				this.tsReady = new DirectDicomDeferredBulk.Retriever.TSStatus(this);
				this.retrieved = false;
				this.ctx = ctx.clone(ctx.name + typeof(DirectDicomDeferredBulk).FullName);
				this.remoteAE = remoteAE;
				this.host = host;
				this.target = target;
				SoftcopyPresentation.enableContentRefiner(host);
				this.configureSCP();
			}
						
			/// <summary>
			/// Parts from splitString: 1 transfer syntax, 2 context name with '|' standing for '@',
			/// 3 and 4 local AE title and address, 5 and 6 remote AE title and address.
			/// </summary>
			public Retriever(string[] parts, DataNode host, DataTransformer target) : base()
			{
				this.scp = null;
				this.scu = null;
				this.started = false;
				this.res = null;
				this.ex = null;
				this.cluster = null;
				this.bulks = new ArrayList();
				this.transferSyntax = DirectDicomDeferredBulk.Retriever.defaultTransferSyntax;
				this.tsReady = new DirectDicomDeferredBulk.Retriever.TSStatus(this);
				this.retrieved = false;
				// Set before configureSCP, which copies it into every presentation context.
				this.transferSyntax = parts[1];
				DicomAssociation.init();
				this.ctx = DicomContext.getContext(parts[2].Replace('|', '@'));
				DicomContext.ServiceInfo thisAE = this.ctx.getMessagingService("QueryRetrieveSCU");
				// A context without a QueryRetrieveSCU service is replaced by a clone of
				// "DicomDefault" named parts[2].
				if (thisAE == null)
				{
					this.ctx = DicomContext.getContext("DicomDefault").clone(parts[2]);
				}
				this.ctx.getMessagingService("QueryRetrieveSCU").addParam("AETitle", parts[3]);
				// The StoreSCP AE title must be in place before configureSCP copies it; start()
				// later names this title as the move destination.
				this.ctx.getMessagingService("StoreSCP").addParam("AETitle", parts[3]);
				this.configureSCP();
				// Registers both AEs so that getAE can resolve them by title, as getReference
				// does.
				this.ctx.addAE(new DicomContext.AEInfo(parts[3], parts[4]));
				this.ctx.addAE(new DicomContext.AEInfo(parts[5], parts[6]));
				this.remoteAE = parts[5];
				this.host = host;
				this.target = target;
			}
						
			/// <summary>
			/// Replaces the StoreSCP service with one that keeps its AE title but pairs each
			/// abstract syntax with the single transferSyntax, so two contexts with different
			/// syntaxes both end up offering only transferSyntax.
			/// </summary>
			private void configureSCP()
			{
				DicomContext.ServiceInfo thisParams = this.ctx.getMessagingService("StoreSCP");
				DicomContext.ServiceInfo scpParams = new DicomContext.ServiceInfo("StoreSCP");
				scpParams.addParam("AETitle", thisParams.getAETitle());
				Iterator it = thisParams.getPresContexts().iterator();
				while (it.hasNext())
				{
					DicomContext.ServiceInfo.PresentationContext pctx = (DicomContext.ServiceInfo.PresentationContext) it.next();
					scpParams.addPresContext(new DicomContext.ServiceInfo.PresentationContext(pctx.abstractSyntax, this.transferSyntax));
				}
				this.ctx.addMessagingService(scpParams);
			}
						
			/// <summary>
			/// Writes six fields, each ending in '@'; an '@' in the context name becomes '|' so
			/// splitString does not split it. The first field holds defaultTransferSyntax.
			/// </summary>
			public virtual string getReference()
			{
				StringBuffer s = new StringBuffer();
				s.append(DirectDicomDeferredBulk.Retriever.defaultTransferSyntax).append("@");
				s.append(this.ctx.name.Replace('@', '|')).append("@");
				DicomContext.AEInfo scuInfo = this.ctx.getAE(this.ctx.getMessagingService("QueryRetrieveSCU").getAETitle());
				s.append(scuInfo.aeTitle).append("@");
				s.append(scuInfo.presAddress).append("@");
				scuInfo = this.ctx.getAE(this.remoteAE);
				s.append(scuInfo.aeTitle).append("@");
				s.append(scuInfo.presAddress).append("@");
				return s.ToString();
			}
						
			private java.lang.Exception getException()
			{
				return this.ex;
			}
						
			/// <summary>
			/// Starts the move only when this retriever is the only queue entry; otherwise doNext
			/// of the one ahead starts it. started turns repeated calls into no-ops.
			/// </summary>
			public virtual void retrieve()
			{
				object obj_lock = DirectDicomDeferredBulk.retrieves;
				System.Threading.Monitor.Enter(obj_lock);
				try
				{

					if (this.started)
						return ;
					this.started = true;
					DirectDicomDeferredBulk.retrieves.add(this);
					if (DirectDicomDeferredBulk.retrieves.size() == 1)
						this.start();
				}
				finally
				{
					System.Threading.Monitor.Exit(obj_lock);
				}
			}
						
			[com.ms.vjsharp.cor.JavaFlags(2)]
			public virtual string getTransferSyntax()
			{
				// Read under tsReady's lock because gotIndication writes the field from the SCP's
				// message listener.
				string ts = null;
				lock (this.tsReady)
				{
					ts = this.transferSyntax;
				}
				return ts;
			}
						
			/// <summary>
			/// For indications of type 10, the syntax in the indication's info replaces the current
			/// one and tsReady is completed.
			/// </summary>
			private void  gotIndication(DcmMsgIndication ind)
			{
				if (ind.type == 10)
				{
					lock (this.tsReady)
					{
						this.transferSyntax = ind.getInfo().transferSyntax;
					}
					this.tsReady.gotIt();
				}
			}
						
			/// <summary>
			/// Called when the move result finishes; the SCP is stopped first. A failure becomes
			/// ex: an exception state as it is, or for a failed result its exception, or else an
			/// IllegalStateException built from its comment or status. On success RetrieveFinisher
			/// is posted and this returns, leaving notification to retrieveFinished.
			/// </summary>
			public virtual void completed(AsyncResult result)
			{
				if (this.scp != null)
				{
					this.scp.stop();
				}
				if (this.ex == null)
				{
					object state = this.res.state();
					if (state is java.lang.Exception)
					{
						this.ex = (java.lang.Exception) state;
					}
					else
					{
						if (!this.res.succeeded())
						{
							DcmAsyncResult f = this.res.getFailedResult();
							if (f.state() is java.lang.Exception)
							{
								this.ex = (java.lang.Exception) f.state();
							}
							else
							{
								string myStr = f.getErrorComment();
								// An empty or missing comment falls back to the description of the
								// status code.
								if (myStr == null || myStr.Length == 0)
								{
									myStr = DicomStatus.getStatusDescription(f.getStatusCode());
								}
								this.ex = new java.lang.IllegalStateException("Error: " + f + " - " + myStr);
							}
						}
						else
						{
							this.ctx.getPostmaster().post(new DirectDicomDeferredBulk.Retriever.RetrieveFinisher(this));
							return ;
						}
					}
				}
				this.notifyCompletion();
			}
						
			/// <summary>
			/// Moves the host image from the remote AE to a store SCP of its own, which receives
			/// it into a private cluster; completion comes through completed().
			/// </summary>
			private void start()
			{
				try
				{
					this.cluster = new DataCluster(DicomContext.getDicomSchema());
					// Received instances are serialized into the private cluster that
					// retrieveFinished searches.
					DcmStoreSCP.SerializedStorageProvider provider = new DcmStoreSCP.SerializedStorageProvider();
					provider.setTarget(this.cluster);
					this.scp = new DcmStoreSCP(this.ctx);
					this.scp.setStorageProvider(provider);
					// Indications are watched so that the transfer syntax of the received data can
					// be recorded.
					this.scp.setMessageListener(new DirectDicomDeferredBulk.Retriever.IndicationListener(this));
					this.scp.activate();
					this.scu = new DcmQueryRetrieveSCU(this.ctx);
					this.scu.setRemoteAE(this.remoteAE);
					// Query/Retrieve Level (0008,0052) is IMAGE; the keys are Patient ID, Study,
					// Series and SOP Instance UIDs.
					this.scu.setKey(0x00080052, "IMAGE");
					int[] keys = new int[]{0x00100020, 0x0020000D, 0x0020000E, 0x00080018};
					// Keys are taken from the host and then from each ancestor, so identifiers
					// held higher in the tree are sent too.
					for (DataNode n = this.host; n != null; n = n.getParent())
					{
						for (int i = 0; i < keys.Length; i++)
						{
							if (n.contains(keys[i]))
								this.scu.setKey(keys[i], n.get(keys[i]));
						}
					}
					// Asks the remote AE to move the image to this context's own StoreSCP title;
					// the outcome arrives in completed().
					this.res = this.scu.move(this.ctx.getMessagingService("StoreSCP").getAETitle(), false, null, true);
					this.res.notify(this);
				}
				catch (java.lang.Exception e)
				{
					// A failure before the move is issued stops the SCP if it was created, and
					// completes every bulk with the error.
					this.ex = e;
					if (this.scp != null)
						this.scp.stop();
					this.notifyCompletion();
				}
			}
			
			/// <summary>
			/// Runs on the postmaster's thread once the move succeeded: the frames of the received
			/// image become the bulks the deferred bulks hand out.
			/// </summary>
			private void retrieveFinished()
			{
				try
				{
					// The host's SOP Instance UID selects the received image; a missing UID or
					// image becomes an error.
					string uid = host.getStringAt(0x00080018, 0, null);
					DataNode image = DirectDicomDeferredBulk.Retriever.find(this.cluster.getRoot(), uid);
					if (image == null)
						throw new java.lang.IllegalStateException("The image " + uid + " was not received");
					// Frames come from the values of Pixel Data (7FE0,0010); if that yields none,
					// from the first value of attribute 0x2001107D in each child, in child order.
					DataAttribute pixels = image.get(0x7FE00010);
					for (int i = 0; pixels != null && i < pixels.size(); i++)
						this.bulks.add(pixels.getAt(i));
					for (int i = 0; this.bulks.size() == 0 && i < image.children().size(); i++)
					{
						DataAttribute frame = ((DataSet) image.children().get(i)).get(0x2001107D);
						if (frame != null && frame.size() > 0)
							this.bulks.add(frame.getAt(0));
					}
				}
				catch (java.lang.Exception e)
				{
					this.ex = e;
				}
				this.notifyCompletion();
			}
			
			/// <summary>
			/// Depth-first search, testing a node before its children; a null UID never matches.
			/// </summary>
			private static DataNode find(DataNode node, string sopInstanceUID)
			{
				if (sopInstanceUID != null && sopInstanceUID.Equals(node.getStringAt(0x00080018, 0, null)))
					return node;
				for (int i = 0; i < node.children().size(); i++)
				{
					DataNode found = DirectDicomDeferredBulk.Retriever.find((DataNode) node.children().get(i), sopInstanceUID);
					if (found != null)
						return found;
				}
				return null;
			}
						
			/// <summary>
			/// retrieved makes this run once per retriever: it leaves the queue and starts the next
			/// retriever, if any.
			/// </summary>
			private void doNext()
			{
				if (this.retrieved)
					return ;
				this.retrieved = true;
				object obj_lock = DirectDicomDeferredBulk.retrieves;
				System.Threading.Monitor.Enter(obj_lock);
				try
				{

					DirectDicomDeferredBulk.retrieves.remove(this);
					if (DirectDicomDeferredBulk.retrieves.size() > 0)
						((DirectDicomDeferredBulk.Retriever) DirectDicomDeferredBulk.retrieves.get(0)).start();
				}
				finally
				{
					System.Threading.Monitor.Exit(obj_lock);
				}
			}
						
			/// <summary>
			/// Runs on success and failure alike: frees the queue, completes tsReady even if no
			/// indication came, logs any error, then completes the host's own deferred bulk when it
			/// has no children, or else each child's frame bulk.
			/// </summary>
			private void  notifyCompletion()
			{
				this.doNext();
				this.tsReady.gotIt();
				if (this.ex != null)
					Logger.getLogger("lornevia.data").error(Platform.toString(this.ex));
				if (this.host.children().size() == 0)
				{
					((DirectDicomDeferredBulk)host.getBulkAt(Dicom.pixelData, 0)).complete();
				}
				else
				{
					for (int i = 0; i < this.host.children().size(); i++)
					{
						DataNode node = (DataNode) this.host.children().get(i);
						((DirectDicomDeferredBulk)node.getBulkAt(Dicom.framePixelData, 0)).complete();
					}
				}
			}
						
			/// <summary>
			/// Throws once retrieval has failed; an index past the collected frames gives null,
			/// e.g. frameNo 3 with 2 bulks.
			/// </summary>
			public virtual lornevia.data.model.Bulk getBulk(int frameNo)
			{
				if (this.ex != null)
					throw new java.lang.IllegalStateException("Failed to retrieve image", ex);
				if (frameNo >= this.bulks.size())
					return null;
				return (lornevia.data.model.Bulk) this.bulks.get(frameNo);
			}
						
			/// <summary>
			/// Copies each attribute into the sink; each sequence item is wrapped in beginSequence
			/// with the sequence's tag and endSequence, and copied recursively.
			/// </summary>
			private void  transferDataSet(DataSet data, DataTransformer sink)
			{
				for (int i = 0; i < data.size(); i++)
				{
					DataAttribute attribute = data.getAt(i);
					int tag = attribute.definition().getTag();
					if (attribute is SequenceAttribute)
					{
						SequenceAttribute items = (SequenceAttribute) attribute;
						for (int j = 0; j < items.size(); j++)
						{
							sink.beginSequence(tag);
							this.transferDataSet(items.get(j), sink);
							sink.endSequence();
						}
					}
					else
					{
						sink.addAttribute(tag, attribute);
					}
				}
			}
						
			private DicomContext ctx;
						
			private string remoteAE;
			
			[com.ms.vjsharp.cor.JavaFlags(2)]
			public DataNode host;
						
			private DataTransformer target;
						
			private DcmStoreSCP scp;
						
			private DcmQueryRetrieveSCU scu;
						
			/// <summary>
			/// Set by retrieve so that the retriever joins the queue only once.
			/// </summary>
			private bool started;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public DcmOperationResult res;
						
			private java.lang.Exception ex;
						
			private DataCluster cluster;
						
			/// <summary>
			/// Frame bulks in frame order, filled by retrieveFinished.
			/// </summary>
			private ArrayList bulks;
						
			/// <summary>
			/// The DICOM Implicit VR Little Endian UID, used until a reference or an indication
			/// supplies another.
			/// </summary>
			private static string defaultTransferSyntax = "1.2.840.10008.1.2";
						
			private string transferSyntax;
						
			/// <summary>
			/// Completed when the syntax is known or the retrieval ends; it is also the lock for
			/// transferSyntax.
			/// </summary>
			private DirectDicomDeferredBulk.Retriever.TSStatus tsReady;
						
			/// <summary>
			/// Set by doNext so the queue is advanced only once.
			/// </summary>
			private bool retrieved;
			
			/// <summary>
			/// A result without state or identity that gotIt completes.
			/// </summary>
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaFlags(34)]
			private class TSStatus : AbstractAsyncResult
			{
								
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				[com.ms.vjsharp.cor.JavaFlags(32770)]
				private DirectDicomDeferredBulk.Retriever owner;
								
				public override object state()
				{
					return null;
				}
								
				public override object identity()
				{
					return null;
				}
								
				public virtual void  gotIt()
				{
					base.complete();
				}
								
				[com.ms.vjsharp.cor.JavaFlags(2)]
				public TSStatus(DirectDicomDeferredBulk.Retriever owner) : base()
				{
					this.owner = owner;
				}
			}
			
			/// <summary>
			/// Forwards each message indication of the SCP to gotIndication.
			/// </summary>
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/dicom/DcmSCP+MessageListener;")]
			[com.ms.vjsharp.cor.JavaFlags(32)]
			public class IndicationListener : DcmSCP.MessageListener
			{
								
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				[com.ms.vjsharp.cor.JavaFlags(32770)]
				private DirectDicomDeferredBulk.Retriever owner;
								
				public virtual void incomingMessage(DcmMsgIndication msg)
				{
					this.owner.gotIndication(msg);
				}
								
				public IndicationListener(DirectDicomDeferredBulk.Retriever owner) : base()
				{
					this.owner = owner;
				}
			}
			
			/// <summary>
			/// Runnable so that retrieveFinished runs on the context's postmaster.
			/// </summary>
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
			[com.ms.vjsharp.cor.JavaFlags(32)]
			public class RetrieveFinisher : java.lang.Runnable
			{
								
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				[com.ms.vjsharp.cor.JavaFlags(32770)]
				private DirectDicomDeferredBulk.Retriever owner;

				public virtual void  run()
				{
					this.owner.retrieveFinished();
				}
								
				public RetrieveFinisher(DirectDicomDeferredBulk.Retriever owner) : base()
				{
					this.owner = owner;
				}
			}
		}
	}
}
