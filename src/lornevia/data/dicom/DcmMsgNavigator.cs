/*
 * Connects a data navigator to a remote DICOM source and fills a node tree lazily by querying it.
 * DcmMsgNavigator is a thin front that forwards reads, context, filter and limit settings to its
 * Relay, and cancels its linked navigators before its own jobs. When a node is expanded, the Relay
 * builds the query and store services on first use, queues a QueryJob on a small thread pool and
 * waits for it. It then turns each response dataset into child nodes. Per-node state lives in
 * aspects keyed by the relay's own context object: loaded flag (1), record definition (2) and
 * in-flight job (3).
 */
namespace lornevia.data.dicom
{

	using System;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.util;
	using lornevia.core;
	using java.util;
	using Exception = java.lang.Exception;
	using IllegalArgumentException = java.lang.IllegalArgumentException;
	using IllegalStateException = java.lang.IllegalStateException;
	using Integer = java.lang.Integer;
	using Runnable = java.lang.Runnable;
	using RuntimeException = java.lang.RuntimeException;
	using Short = java.lang.Short;
	using StringBuffer = java.lang.StringBuffer;

	public partial class DcmMsgNavigator : DataSourceNavigator
	{

		/// <summary>
		/// Navigators cancelled along with this one; guarded by locking the list itself.
		/// </summary>
		private ArrayList cancelBuddies;

		private void addCancelBuddy(DcmMsgNavigator buddy)
		{
			lock (cancelBuddies)
			{
				cancelBuddies.add(buddy);
			}
		}

		private void clearCancelList()
		{
			lock (cancelBuddies)
			{
				cancelBuddies.clear();
			}
		}

		/// <summary>
		/// Copies and clears the list while holding the lock, then cancels each entry outside it,
		/// newest first. Last, it cancels only the relay jobs whose originator is this navigator.
		/// </summary>
		public override void cancel()
		{
			DcmMsgNavigator[] buddies = null;
			lock (cancelBuddies)
			{
				int num = cancelBuddies.size();
				buddies = new DcmMsgNavigator[num];
				buddies = (DcmMsgNavigator[]) cancelBuddies.toArray(buddies);
				this.clearCancelList();
			}
			for (int i = buddies.Length - 1; i >= 0; i--)
			{
				if (buddies[i] != null)
					buddies[i].cancel();
			}
			((DcmMsgNavigator.Relay) base.relay).cancel(this);
		}

		private DcmMsgNavigator.Relay relay()
		{
			return (DcmMsgNavigator.Relay) base.relay;
		}

		public override void readTo(DataCluster destination)
		{
			relay().readTo(this, destination);
		}

		public override void read()
		{
			relay().readTo(this, this.cluster());
		}

		public override DataCluster cluster()
		{
			return relay().cluster;
		}

		public override string source()
		{
			return relay().source;
		}

		/// <summary>
		/// A null dsn makes the Relay constructor throw IllegalArgumentException.
		/// </summary>
		public DcmMsgNavigator(DataCluster cluster, DataSourceNavigator.ErrorHandler errhan, string dsn) : base(cluster.getRoot(), new DcmMsgNavigator.Relay(cluster, errhan, dsn))
		{
			this.cancelBuddies = new ArrayList();
		}

		/// <summary>
		/// Only the first name is used; an empty array fails on the index before any relay exists.
		/// </summary>
		public DcmMsgNavigator(DataCluster cluster, DataSourceNavigator.ErrorHandler errhan, string[] dsn) : base(cluster.getRoot(), new DcmMsgNavigator.Relay(cluster, errhan, dsn[0]))
		{
			this.cancelBuddies = new ArrayList();
		}

		/// <summary>
		/// Goes through the copy constructor, so the clone starts with an empty cancel list of its
		/// own.
		/// </summary>
		public override object MemberwiseClone()
		{
			return new DcmMsgNavigator(this);
		}

		public DcmMsgNavigator(DataNavigator other) : base(other)
		{
			this.cancelBuddies = new ArrayList();
		}

		public override void releaseSource()
		{
			relay().releaseSource();
		}

		public virtual bool setMaxResults(int results)
		{
			return relay().setMaxResults(results);
		}

		/// <summary>
		/// A string is looked up as a context name first. Any value that is neither a string nor a
		/// DicomContext is ignored without error.
		/// </summary>
		public override void setContext(object ctx)
		{
			if (ctx is string)
				ctx = DicomContext.getContext((string)ctx);
			if (ctx is DicomContext)
				relay().setDicomContext((DicomContext) ctx);
		}

		public virtual void setFilter(string s)
		{
			relay().setFilter(s);
		}

		public partial class Relay : ActiveNavigator.Relay
		{

			/// <summary>
			/// Shared by all navigators built over this relay; query results are added to it.
			/// </summary>
			public readonly DataCluster cluster;
			private readonly DataSourceNavigator.ErrorHandler errhan;
			public string source;
			private DcmQueryRetrieveSCU qrSCU;
			private DcmStoreSCP storeSCP;
			private DcmStoreSCP.StorageProvider storageProvider;
			/// <summary>
			/// Private key passed to aspects() for this relay's per-node bookkeeping; also the lock
			/// that orders service creation against context changes.
			/// </summary>
			private Context context;
			private DicomContext dicomContext;
			/// <summary>
			/// Overwritten on every addMatchingKeys pass; after the walk it holds the keys of the
			/// last level visited.
			/// </summary>
			private int[] matchingKeys;
			private bool deferredLoading;
			/// <summary>
			/// Tag number to literal value, taken from setFilter and used only where a node has no
			/// value for a matching key.
			/// </summary>
			private HashMap filterKeys;
			private bool useStudyRootModel;
			public Infospace ispace;
			/// <summary>
			/// The literal keys 1, 2 and 3 used with aspects below have the same values as these
			/// three constants.
			/// </summary>
			private const int CONTEXT_TAG_RECORD_LOADED = 1;
			private const int CONTEXT_TAG_RECORD_DEF = 2;
			private const int CONTEXT_TAG_RECORD_JOB = 3;
			/// <summary>
			/// Unfinished jobs; each MsgJob adds itself when constructed and removes itself in
			/// complete().
			/// </summary>
			private ArrayList jobList;
			private SyncThreadPool jobPool;

			public Relay(DataCluster cluster, DataSourceNavigator.ErrorHandler errhan, string dsn) : base(cluster.getRoot(), null)
			{
				// The default context is used until setContext replaces it.
				this.dicomContext = DicomContext.getContext("DicomDefault");
				this.deferredLoading = false;
				this.useStudyRootModel = false;
				this.ispace = ContextBroker.infospace();
				this.jobList = new ArrayList();
				this.jobPool = new SyncThreadPool(1, 5);
				if (dsn == null)
					throw new IllegalArgumentException("The Data Source Name is empty");
				// Read before the dsn check passes? No: the null check above throws first, so a
				// relay with a null source is never built.
				this.deferredLoading = Preference.getBoolean(java.lang.Class.FromType(typeof(DcmMsgNavigator)), "DcmMsgNavigator.deferredLoading", false);
				this.expander = new DcmMsgNavigator.Relay.NodeExpander(this);
				this.cluster = cluster;
				this.errhan = errhan;
				this.source = dsn;
				this.context = new DcmMsgNavigator.Relay.RelayContext();
			}

			/// <summary>
			/// Builds the services only once, from whatever context is set at that moment. A later
			/// setDicomContext does not rebuild them, and after releaseSource clears the context
			/// they are never built again.
			/// </summary>
			private void initDicomServices()
			{
				lock (context)
				{
					if (this.qrSCU == null && this.dicomContext != null)
					{
						DicomContext.ServiceInfo messagingService = this.dicomContext.getMessagingService("QueryRetrieveSCU");
						Iterator iterator = messagingService.getPresContexts().iterator();
						while (iterator.hasNext())
						{
							DicomContext.ServiceInfo.PresentationContext presContext = (DicomContext.ServiceInfo.PresentationContext) iterator.next();
							// Finding the fixed abstract syntax among the QueryRetrieveSCU
							// presentation contexts sets useStudyRootModel; the loop stops at the
							// first match.
							if (presContext.abstractSyntax.Equals("1.2.840.10008.5.1.4.1.2.2.1"))
							{
								this.useStudyRootModel = true;
								break;
							}
						}
						DcmQueryRetrieveSCU dcmQueryRetrieveSCU = new DcmQueryRetrieveSCU(this.dicomContext);
						this.qrSCU = dcmQueryRetrieveSCU;
						this.qrSCU.setRemoteAE(this.source);
						DcmStoreSCP dcmStoreSCP = new DcmStoreSCP(this.dicomContext);
						this.storeSCP = dcmStoreSCP;
						this.storeSCP.setStorageProvider(this.getStorageProvider());
					}
				}
			}

			/// <summary>
			/// Expects space-separated name=value pairs, for example PatientName="Doe J" 0x1A=X. A
			/// name with a 0x or 0X prefix is parsed as a hex tag, so 0x1A gives tag 26. Any other
			/// name is resolved through the infoset with the dicom prefix. A pair without '=' or an
			/// unknown tag throws IllegalStateException, and earlier pairs are then lost because
			/// the map was already replaced.
			/// </summary>
			public virtual void setFilter(string s)
			{
				this.filterKeys = new HashMap();
				Infoset infoset = ContextBroker.infospace().getInfosetByPrefix("dicom");
				ArrayList entries = splitString(s);
				for (int i = 0; i < entries.size(); i++)
				{
					string entry = (string) entries.get(i);
					int separator = entry.IndexOf('=');
					if (separator < 0)
						throw new IllegalStateException(new StringBuffer().append("Invalid filter attribute: ").append(entry).ToString());
					string tagName = entry.Substring(0, separator);
					string value = entry.Substring(separator + 1);
					// Strips one quote at each end independently, so a value with only a leading
					// quote loses just that one.
					if (value.StartsWith("\"", StringComparison.Ordinal))
						value = value.Substring(1);
					if (value.EndsWith("\"", StringComparison.Ordinal))
						value = value.Substring(0, value.Length - 1);
					int tag = 0;
					AttributeDefinition attributeDefinition = null;
					if (tagName.StartsWith("0x", StringComparison.Ordinal) || tagName.StartsWith("0X", StringComparison.Ordinal))
					{
						tag = Integer.parseInt(tagName.Substring(2), 16);
						attributeDefinition = infoset.getAttributeDefinition(tag);
					}
					else
					{
						attributeDefinition = infoset.getAttributeDefinition(tagName);
						tag = (attributeDefinition != null) ? attributeDefinition.getTag() : 0;
					}
					if (attributeDefinition == null || tag == 0)
						throw new IllegalStateException(new StringBuffer().append("Invalid filter tag: ").append(tagName).ToString());
					this.filterKeys.put(new Integer(tag), value);
				}
			}

			/// <summary>
			/// Splits on single spaces but jumps over quoted runs. For a="b c" d=e, the quote at
			/// index 2 jumps to its closing quote at 6, and the space at 7 cuts a="b c"; the
			/// remainder d=e is added at the end. Consecutive spaces, or an empty input, give empty
			/// entries that setFilter rejects. An unmatched quote puts the rest of the string into
			/// one entry.
			/// </summary>
			private static ArrayList splitString(string s)
			{
				ArrayList arrayList = new ArrayList();
				int start = 0;
				for (int pos = 0; pos < s.Length; pos++)
				{
					if (s[pos] == ' ')
					{
						arrayList.add(s.Substring(start, pos - start));
						start = pos + 1;
					}
					else if (s[pos] == '"')
					{
						int closing = s.IndexOf('"', pos + 1);
						if (closing < 0)
						{
							arrayList.add(s.Substring(start));
							return arrayList;
						}
						pos = closing;
					}
				}
				arrayList.add(s.Substring(start));
				return arrayList;
			}

			/// <summary>
			/// Stops the store SCP, then cancels every job regardless of originator. It completes
			/// each one from a copy, because complete() removes jobs from jobList.
			/// </summary>
			public virtual void releaseSource()
			{
				if (this.storeSCP != null)
					this.storeSCP.stop();
				if (this.qrSCU != null)
				{
					this.cancel(null);
					ArrayList jobQueue = new ArrayList(jobList);
					Iterator iterator = jobQueue.iterator();
					while (iterator.hasNext())
					{
						DcmMsgNavigator.Relay.MsgJob job = (DcmMsgNavigator.Relay.MsgJob) iterator.next();
						job.complete();
					}
					this.qrSCU.release();
					this.qrSCU = null;
					dicomContext = null;
				}
			}

			public virtual void setDicomContext(DicomContext ctx)
			{
				lock (context)
				{
					this.dicomContext = ctx;
				}
			}

			/// <summary>
			/// Returns false while the query SCU is not yet built, that is, before the first
			/// expansion or after release.
			/// </summary>
			public virtual bool setMaxResults(int results)
			{
				bool flag;
				if (this.qrSCU == null)
					flag = false;
				else
				{
					this.qrSCU.setMaxResults(results);
					flag = true;
				}
				return flag;
			}

			/// <summary>
			/// A node already marked loaded returns at once. A non-root node without a stored
			/// record definition is never queried. If a query for the node is already in flight,
			/// the caller waits on that same job instead of queueing another.
			/// </summary>
			private void expandNode(DataNode entity, ActiveNavigator origin)
			{
				initDicomServices();
				if (this.qrSCU == null)
					return;
				DataSet.ContextAspects aspects = entity.aspects(this.context);
				DcmMsgNavigator.Relay.QueryJob job = null;
				lock (aspects)
				{
					if (aspects.contains(1))
						return;
					if (entity.getParent() != null && ! aspects.contains(2))
						return;
					if (aspects.contains(3))
					{
						job = (DcmMsgNavigator.Relay.QueryJob) aspects.get(3);
					}
					else
					{
						job = new DcmMsgNavigator.Relay.QueryJob(this, entity, origin);
						this.jobPool.queueWorkItem(job);
						aspects.set(3, job);
					}
				}
				// Blocks until the job completes; processResult may rethrow the job's exception,
				// and then the node is not marked loaded.
				this.dicomContext.getPostmaster().wait(job, -1, false);
				job.processResult();
				lock (aspects)
				{
					// Set even when processResult returned early (cancelled, or a failed status
					// that validateResult logged), so such a node is not queried again.
					aspects.set(1, new java.lang.Boolean(true));
					if (aspects.contains(3))
						aspects.remove(3);
				}
			}

			/// <summary>
			/// A null source cancels every listed job; otherwise only jobs whose originator equals
			/// it.
			/// </summary>
			public override void cancel(ActiveNavigator source)
			{
				lock (this.jobList)
				{
					for (int num = 0; num < this.jobList.size(); num++)
					{
						DcmMsgNavigator.Relay.MsgJob msgJob = (DcmMsgNavigator.Relay.MsgJob) this.jobList.get(num);
						msgJob.cancel(source);
					}
				}
			}

			/// <summary>
			/// Nodes that are not images are skipped. An image without numberOfFrames counts as one
			/// frame and gets pixel data for frame 0. With three frames, three frame child nodes
			/// numbered 0 to 2 are created, each with its own deferred bulk from one shared
			/// retriever. Then the image is adopted into the target.
			/// </summary>
			private void transfer(ArrayList nodes, DataCluster target)
			{
				target.beginUpdate();
				DataSetDefinition frameDefinition = ContextBroker.infospace().getDataSetDefinition(Dicom.Frame);
				DataSetDefinition imageDefinition = ContextBroker.infospace().getDataSetDefinition(Dicom.Image);
				for (int num = 0; num < nodes.size(); num++)
				{
					DataNode dataNode = (DataNode) nodes.get(num);
					if (!dataNode.definition().isDerivedFrom(imageDefinition))
						continue;
					int frameCount = 1;
					if (dataNode.contains(Dicom.numberOfFrames))
						frameCount = dataNode.getIntAt(Dicom.numberOfFrames, 0, 1);
					DirectDicomDeferredBulk.Retriever retriever = new DirectDicomDeferredBulk.Retriever(this.dicomContext, this.source, dataNode, target);
					if (frameCount == 1)
					{
                        dataNode.set(Dicom.pixelData, new DirectDicomDeferredBulk(retriever, 0));
					}
					else
					{
						for (int frame = 0; frame < frameCount; frame++)
						{
							DataNode frameNode = new DataNode(frameDefinition);
                            frameNode.set(Dicom.frameNumber, new Integer(frame));
                            frameNode.set(Dicom.framePixelData, new DirectDicomDeferredBulk(retriever, frame));
							frameNode.setParent(dataNode);
						}
					}
					target.adoptDataNode(dataNode);
				}
				target.endUpdate();
			}

			/// <summary>
			/// Expands depth first and collects the nodes that still have no children after their
			/// own expansion.
			/// </summary>
			private void fullExpand(DataNode node, DcmMsgNavigator navy, ArrayList leafs)
			{
				this.expandNode(node, navy);
				if (node.children().size() == 0)
				{
					leafs.add(node);
				}
				else
				{
					for (int i = 0; i < node.children().size(); i++)
					{
						DataNode dataNode = (DataNode) node.children().get(i);
						this.fullExpand(dataNode, navy, leafs);
					}
				}
			}

			/// <summary>
			/// A handler that returns true swallows the error. Otherwise, or with no handler, only
			/// the message is rethrown as an IOException.
			/// </summary>
			private void error(Exception e)
			{
				if (this.errhan == null || !this.errhan.handle(e))
					throw new java.io.IOException(e.getMessage());
			}

			private class RelayContext : Context
			{

				public RelayContext()
				{
				}
			}

			/// <summary>
			/// Base for queued jobs; operation is the in-flight DICOM operation, read under mutex
			/// so cancel can reach it.
			/// </summary>
			private abstract class MsgJob : AbstractAsyncResult, Runnable
			{

				public ActiveNavigator originator;
				public Exception exception;
				public bool cancelled;
				public DcmOperationResult operation;
				public readonly object mutex;
				private DcmMsgNavigator.Relay owner;

				public abstract void processResult();

				public abstract void run();

				public MsgJob(DcmMsgNavigator.Relay owner, ActiveNavigator originator)
				{
					this.owner = owner;
					this.exception = null;
					this.cancelled = false;
					this.mutex = new object();
					this.originator = originator;
					lock (owner.jobList)
					{
						owner.jobList.add(this);
					}
				}

				/// <summary>
				/// Removes itself from the owner's list before signalling completion, so
				/// releaseSource and cancel no longer see it.
				/// </summary>
				public override void complete()
				{
					object jobList = this.owner.jobList;
					lock (jobList)
					{
						this.owner.jobList.remove(this);
					}
					lock (this.mutex)
					{
						base.complete();
					}
				}

				public override object state()
				{
					return this.exception;
				}

				public override object identity()
				{
					return this.originator;
				}

				/// <summary>
				/// Only sets the flag and cancels the operation if one is already attached; a job
				/// cancelled earlier still runs, and processResult then ignores its output.
				/// </summary>
				public virtual void cancel(ActiveNavigator originator)
				{
					if (originator == null || this.originator == originator)
					{
						if (!this.isCompleted())
						{
							this.cancelled = true;
							DcmOperationResult dcmOperationResult = null;
							lock (this.mutex)
							{
								if (this.operation != null)
									dcmOperationResult = this.operation;
							}
							if (dcmOperationResult != null)
								dcmOperationResult.cancel();
						}
					}
				}

				/// <summary>
				/// A runtime exception stored in the failed result is rethrown. A dataset is logged
				/// with its status and reason, read with fixed defaults, and yields null. Anything
				/// else throws. On success the operation state is returned as the response list.
				/// </summary>
				public virtual ArrayList validateResult(DcmOperationResult res)
				{
					DcmAsyncResult failed = res.getFailedResult();
					if (failed != null)
					{
						object state = failed.state();
						if (state is RuntimeException)
							throw (RuntimeException) state;
						if (!(state is DataSet))
							throw new IllegalStateException("Unknown result");
						DataSet response = (DataSet) state;
						int status = response.getIntAt(2304, 0, 3072);
						string reason = response.getStringAt(2306, 0, "No reason");
						string message = new StringBuffer().append("Command failed: ").append(failed).append(" , status 0x").append(Integer.toHexString(status)).append(", ").append(reason).ToString();
						Logger.getLogger("lornevia.data.dicom").error(message);
						return null;
					}
					return (ArrayList) res.state();
				}

				/// <summary>
				/// Walks from the leaf upward and stops before the tree root's level, setting each
				/// level's keys on a reset query SCU. A leaf that is itself the root is processed
				/// once, using the index model root when it has no stored definition.
				/// </summary>
				public virtual void addMatchingKeys(DataNode leaf)
				{
					this.owner.qrSCU.reset();
					this.owner.matchingKeys = null;
					DataNode dataNode = leaf;
					while (dataNode != null)
					{
						IndexRecordDef indexRecordDef = (IndexRecordDef)dataNode.aspects(this.owner.context).get(2);
						if (indexRecordDef == null)
							indexRecordDef = this.owner.dicomContext.getIndexModelRoot();
						this.owner.matchingKeys = indexRecordDef.getKeys();
						for (int i = 0; this.owner.matchingKeys != null && i < this.owner.matchingKeys.Length; i++)
						{
							DataAttribute dataAttribute = dataNode.get(this.owner.matchingKeys[i]);
							// A filter value replaces only an empty or missing attribute; a
							// present value always wins over the filter.
							if (dataAttribute == null || dataAttribute.toDcmString().Length == 0)
							{
								if (this.owner.filterKeys != null && this.owner.filterKeys.containsKey((object) new Integer(this.owner.matchingKeys[i])))
								{
									object filterValue = this.owner.filterKeys.get(new Integer(this.owner.matchingKeys[i]));
									this.owner.qrSCU.setKey(this.owner.matchingKeys[i], filterValue);
									continue;
								}
							}
							this.owner.qrSCU.setKey(this.owner.matchingKeys[i], dataAttribute);
						}
						dataNode = dataNode.getParent();
						if (dataNode != null && dataNode.getParent() == null)
							break;
					}
				}
			}

			private partial class QueryJob : DcmMsgNavigator.Relay.MsgJob
			{
				private DataNode node;
				private ArrayList childDefs;
				private bool studyRoot;
				private HashMap patients;
				private DcmMsgNavigator.Relay owner;

				public QueryJob(DcmMsgNavigator.Relay owner, DataNode node, ActiveNavigator originator) : base(owner, originator)
				{
					this.owner = owner;
					this.childDefs = new ArrayList();
					// Always true here, so processResult takes the study-root branch for every
					// response.
					this.studyRoot = true;
					this.patients = new HashMap();
					this.node = node;
				}

				/// <summary>
				/// Returns quietly if the job is not completed, was cancelled or has no operation.
				/// A stored exception is cleared and rethrown once. Only response entries of type
				/// 15 are turned into nodes.
				/// </summary>
				public override void processResult()
				{
					bool flag = false;
					if (!this.isCompleted())
						return;
					if (this.cancelled)
						return;
					if (this.exception != null)
					{
						Exception failure = this.exception;
						this.exception = null;
						if (failure is RuntimeException)
							throw (RuntimeException) failure;
						else
							throw new IllegalStateException("QueryJob failed", failure);
					}
					if (this.operation == null)
						return;
					try
					{
						ArrayList arrayList = this.validateResult(this.operation);
						if (arrayList == null)
							return;
						this.patients.clear();
						flag = true;
                        // Paired with endUpdate in finally, gated by flag, so endUpdate runs only
                        // if this call was reached.
                        node.beginUpdate();
						IndexRecordDef indexRecordDef = null;
						if (this.childDefs.size() == 1)
							indexRecordDef = (IndexRecordDef) this.childDefs.get(0);
						for (int i = 0; i < arrayList.size(); i++)
						{
							DcmAsyncResult dcmAsyncResult = (DcmAsyncResult) arrayList.get(i);
							if (dcmAsyncResult.type != 15)
								continue;
							DataSet dataSet = (DataSet) dcmAsyncResult.state();
							if (this.studyRoot)
							{
								this.processStudyRootResult(dataSet);
								continue;
							}
							// With exactly one child definition it is reused for every entry.
							// Otherwise it is chosen per entry: by SOP class and the parent's
							// modality if either exists, else by the query level (default IMAGE),
							// and finally IMAGE when no definition matches.
							if (this.childDefs.size() != 1)
								indexRecordDef = null;
							if (indexRecordDef == null)
							{
								string sopClass = dataSet.getStringAt(Dicom.sopClassUid, 0, null);
								string modality = node.getStringAt(Dicom.modality, 0, null);
								if (sopClass != null || modality != null)
								{
									indexRecordDef = this.owner.dicomContext.getIndexModelRoot().getDefinition(sopClass, modality);
								}
								else
								{
									string level = dataSet.getStringAt(Dicom.queryRetrieveLevel, 0, "IMAGE");
									indexRecordDef = this.owner.dicomContext.getIndexModelRoot().getDefinition(level);
								}
								if (indexRecordDef == null)
									indexRecordDef = this.owner.dicomContext.getIndexModelRoot().getDefinition("IMAGE");
							}
							DataNode dataNode = this.createNode(indexRecordDef, dataSet);
							this.owner.cluster.add(dataNode, this.node);
						}
					}
					finally
					{
						// patients is cleared before and after each batch, so patient grouping
						// holds only within one response list.
						this.operation = null;
						this.patients.clear();
						if (flag)
                            node.endUpdate();
					}
				}

				/// <summary>
				/// Groups study responses under one patient node per key. The key joins the values
				/// of the model root's keys; a missing value becomes its hex tag plus _NULL_, so a
				/// missing tag 0x20 contributes 20_NULL_. Each response adds a study node from the
				/// root's first child record. The patient is marked loaded so expanding it sends no
				/// query.
				/// </summary>
				private void processStudyRootResult(DataSet res)
				{
					IndexRecordDef indexModelRoot = this.owner.dicomContext.getIndexModelRoot();
					int[] keys = indexModelRoot.getKeys();
					string patientKey = "";
					for (int i = 0; i < keys.Length; i++)
					{
						string keyValue = res.getStringAt(keys[i], 0, null);
						if (keyValue == null)
							keyValue = new StringBuffer().append(Integer.toHexString(keys[i])).append("_NULL_").ToString();
						patientKey = new StringBuffer().append(patientKey).append(keyValue).ToString();
					}
					DataNode dataNode = null;
					if (this.patients.containsKey(patientKey))
						dataNode = (DataNode) this.patients.get(patientKey);
					else
					{
						dataNode = this.createNode(indexModelRoot, res);
						this.patients.put(patientKey, dataNode);
						dataNode.setParent(this.node);
					}
					DataNode dataNode2 = this.createNode((IndexRecordDef) indexModelRoot.getChildRecords().get(0), res);
					dataNode2.setParent(dataNode);
					DataSet.ContextAspects contextAspects = dataNode.aspects(this.owner.context);
					lock (contextAspects)
					{
						contextAspects.set(1, new java.lang.Boolean(true));
					}
				}

				/// <summary>
				/// Copies only the tags the record definition lists, then stores the definition as
				/// aspect 2, which lets expandNode query this node later.
				/// </summary>
				private DataNode createNode(IndexRecordDef def, DataSet source)
				{
					DataNode dataNode = new DataNode(this.owner.ispace.getDataSetDefinition(def.getDatasetName()));
					Iterator iterator = def.getAllTags().iterator();
					while (iterator.hasNext())
					{
						int tag = ((Integer) iterator.next()).intValue();
						if (tag == Dicom.bitsStored)
						{
							// A missing high bit is filled in on the source dataset itself, e.g.
							// bitsStored 12 gives highBit 11; bitsStored of 1 or less leaves it
							// absent.
							int intAt = source.getIntAt(Dicom.highBit, 0, -1);
							int intAt2 = source.getIntAt(Dicom.bitsStored, 0, -1);
							if (intAt < 0 && intAt2 > 1)
								source.set(Dicom.highBit, new Short((short)(intAt2 - 1)));
						}
						if (source.contains(tag))
                            dataNode.set(source.get(tag));
					}
                    dataNode.aspects(this.owner.context).set(2, def);
					return dataNode;
				}
			}

			private partial class ReadJob : DcmMsgNavigator.Relay.MsgJob
			{

				private DataCluster target;
				private ActiveNavigator loadPosition;
				private DcmMsgNavigator.Relay owner;

				public ReadJob(DcmMsgNavigator.Relay owner, DataCluster destination, ActiveNavigator originator) : base(owner, originator)
				{
					this.owner = owner;
					// Snapshots the originator's position when the job is created, so later moves
					// of that navigator do not change it.
					this.loadPosition = (ActiveNavigator) originator.MemberwiseClone();
					this.target = destination;
				}

				/// <summary>
				/// Unlike QueryJob it does not check completion; it only drops cancelled results
				/// and rethrows a stored exception once.
				/// </summary>
				public override void processResult()
				{
					if (this.cancelled)
						return;
					if (this.exception != null)
					{
						Exception failure = this.exception;
						this.exception = null;
						if (failure is RuntimeException)
							throw (RuntimeException) failure;
						else
							throw new IllegalStateException("QueryJob failed", failure);
					}
				}
			}

			public class NodeExpander : ActiveNavigator.Expander
			{
				private DcmMsgNavigator.Relay owner;

				/// <summary>
				/// Entities other than DataNode are left unexpanded.
				/// </summary>
				public virtual void expand(DataEntity entity, ActiveNavigator source)
				{
					if (!(entity is DataNode))
						return;
					this.owner.expandNode((DataNode) entity, source);
				}

				public NodeExpander(DcmMsgNavigator.Relay owner)
				{
					this.owner = owner;
				}
			}
		}
	}

}
