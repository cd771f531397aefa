/*
 * Runs a hierarchical DICOM find against one remote AE on a background thread and hands the
 * matches to a DataCluster. execute() starts a QueryThread, which runs a QueryJob (patient root)
 * or a StudyRootQueryJob (study root) from the top level down. Each job sets keys on the shared
 * scu, waits for its find, builds result nodes under a private root in completed/processResult,
 * and then recurses into children up to maxLevel. Result trees are posted to the context's
 * postmaster as ResultTransfer objects, which attach them to the cluster and are tracked in
 * transferQueue until they have run.
 */
using System;
using System.Runtime.CompilerServices;
using java.lang;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;
namespace lornevia.data.dicom
{
	
	public partial class DcmQuery : AbstractAsyncResult
	{
		/// <summary>
		/// A null context falls back to the context named DicomDefault. The query tree is built
		/// under a separate root node that only shares the cluster root's definition; results reach
		/// the cluster through ResultTransfer.
		/// </summary>
		public DcmQuery(DataCluster cluster, System.String remoteAE, DicomContext context):base()
		{
			
			this.maxLevel = 2;
			this.filterMap = new java.util.HashMap();
			this.exception = null;
			this.failures = null;
			this.useStudyRootModel = false;
			this.forcePatientRootModel = false;
			this.studyRootModelIncrementalUpdate = false;
			this.forceSeriesInstanceCount = false;
			this.instanceJobs = new java.util.ArrayList();
			this.maxResults = - 1;
			this.resultCount = 0;
			this.cancelled = false;
			this.jobThread = null;
			// Starts at 1 and is reset by the top-level job once the number of top-level matches
			// is known.
			this.totalResults = 1;
			this.progressIndex = 0;
			this.transferQueue = new java.util.ArrayList();
			if (context == null)
			{
				this.ctx = DicomContext.getContext("DicomDefault");
			}
			else
			{
				this.ctx = context;
			}
			this.scu = new DcmQueryRetrieveSCU(this.ctx);
			this.scu.setRemoteAE(remoteAE);
			this.cluster = cluster;
			root = new DataNode(cluster.getRoot().definition());
			// Patient key tags are looked up once here and reused by StudyRootQueryJob to group
			// study matches by patient.
			patientKeysSchema = DicomContext.getDicomSchema().getKeys(lornevia.core.ContextBroker.infospace().getDataSetDefinition(Dicom.Patient));
		}
		
		/// <summary>Specify a maximum number of results to produce. This count will include QueryLevel.IMAGE results, which
		/// effectively means a maximum number of images. This count also includes Series matches that have to
		/// be queried separatly for counting images. 
		/// </summary>
		public virtual void  setMaxResults(int max)
		{
			// -1, the constructor's default, means no limit; postResult compares resultCount
			// against this value.
			this.maxResults = max;
		}
		
		public virtual void  setMaxResultsPerFind(int max)
		{
			// Unlike setMaxResults, this goes to the scu and is not counted by postResult.
			this.scu.setMaxResults(max);
		}
		
		/// <param name="maxLevel">one of the QueryLevel constants
		/// 
		/// </param>
		public virtual void  setMaxQueryLevel(int maxLevel)
		{
			// Jobs recurse into children only while their level is below this value. The default
			// is SERIES (2), so image-level finds run only when this is raised to IMAGE.
			this.maxLevel = maxLevel;
		}
		
		/// <summary> In Patient Root only the SERIES level supports the number of instances attribute.
		/// This flag forces SERIES level queries to have this attribute.
		/// </summary>
		public virtual void  retrieveNumberOfInstancesInSeries()
		{
			this.forceSeriesInstanceCount = true;
		}
		
		public virtual void  setProgressListener(QueryProgressListener listener)
		{
			this.progressListener = listener;
		}
		
		public virtual void  addFilter(int tag, System.String value)
		{
			// Tags without a filter are still sent by setMatchingKeys, with a null value; a
			// repeated tag replaces the earlier value.
			filterMap.put(new java.lang.Integer(tag), value);
		}
		
		public virtual void  cancel()
		{
			// Repeated calls are ignored. The running association command is cancelled before the
			// flag is set, and QueryJob.execute checks the flag after its find returns to stop
			// recursion.
			lock(this)
			{
				if (cancelled)
				{
					return ;
				}
				scu.getAssociation().getAssocCommand().cancel();
				cancelled = true;
			}
		}
		
		/// <summary>use Study (Patient-Study-Series-Image) root query</summary>
		public virtual void  usePatientRootModel()
		{
			forcePatientRootModel = true;
		}
		
		public virtual void  useStudyRootModelIncrementalUpdate()
		{
			studyRootModelIncrementalUpdate = true;
		}
		
		public  class QueryLevel
		{
			public const int PATIENT = 0;
			public const int STUDY = 1;
			public const int SERIES = 2;
			public const int IMAGE = 3;
		}
		
		public override System.Object state()
		{
			object ret;
			
			// An exception takes precedence over collected failure responses; with neither, null
			// is returned.
			if (exception != null)
			{
				ret = exception;
			}
			else
			{
				ret = failures;
			}
			return ret;
		}
		
		public override System.Object identity()
		{
			return scu;
		}
		
		/// <summary>
		/// A query runs once: a second call throws because jobThread stays set after the first
		/// start.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void  execute()
		{
			if (jobThread != null)
			{
				throw new IllegalStateException("Query already started");
			}
			jobThread = new QueryThread(this);
			jobThread.start();
		}
		
		private void  queryFinished()
		{
			complete();
		}
		
		private void  addUniqueKeys(DataNode keyNode, IndexRecordDef keyDef)
		{
			// Walks from the node toward the query root and sends each ancestor's key values,
			// moving the definition up in step, so a find below the top level is scoped to its
			// parents. In the study root model the node directly under root is a patient, and its
			// keys are left out. For a series query the study keys are sent and the patient is
			// skipped.
			while (keyNode.getParent() != null)
			{
				if (useStudyRootModel)
				{
					if (keyNode.getParent() == root)
					{
						break;
					}
				}
				int[] keys = keyDef.getKeys();
				for (int i = 0; i < keys.Length; i++)
				{
					scu.setKey(keys[i], keyNode.get(keys[i]));
				}
				keyNode = keyNode.getParent();
				keyDef = keyDef.getParent();
			}
		}

		/// <summary>
		/// Runs the whole query off the caller's thread, reaching the query's state through the
		/// enclosing instance.
		/// </summary>
		private class QueryThread : Thread
		{
			private QueryJob job;
			private DcmQuery outer;
			
			public QueryThread(DcmQuery enclosing)
			{
				outer = enclosing;
			}
			
			/// <summary>
			/// Runs the query from the top level down, then the per-series image counts; the query
			/// completes once every result found has been handed to the cluster.
			/// </summary>
			public override void  run()
			{
				DcmQuery q = outer;
				try
				{
					// The study root model is used when the service offers it and the patient
					// root model is not forced.
					q.useStudyRootModel = false;
					if (!q.forcePatientRootModel)
					{
						DicomContext.ServiceInfo service = q.ctx.getMessagingService("QueryRetrieveSCU");
						java.util.Iterator it = (service == null) ? null : service.getPresContexts().iterator();
						while (it != null && it.hasNext())
						{
							DicomContext.ServiceInfo.PresentationContext pc = (DicomContext.ServiceInfo.PresentationContext) it.next();
							if (pc.abstractSyntax.Equals(DcmQueryRetrieveSCU.SOPCLASS_STUDY_ROOT_FIND))
							{
								q.useStudyRootModel = true;
								break;
							}
						}
					}
					job = q.useStudyRootModel ? new StudyRootQueryJob(q) : new QueryJob(q);
					job.execute();
					// Instance counts run only after the tree query has queued them, one at a time
					// on this thread, and they stop early on cancel or on the first exception.
					for (int i = 0; i < q.instanceJobs.size() && !q.cancelled && q.exception == null; i++)
					{
						InstanceQueryJob count = (InstanceQueryJob) q.instanceJobs.get(i);
						count.execute();
						q.advanceProgress(count.series);
					}
					java.util.ArrayList pending;
					// The queue is copied under its lock because each ResultTransfer removes
					// itself from the list when it runs on the postmaster.
					lock(q.transferQueue)
					{
						pending = new java.util.ArrayList(q.transferQueue);
					}
					for (int i = 0; i < pending.size(); i++)
					{
						q.ctx.getPostmaster().wait((AsyncResult) pending.get(i), - 1, false);
					}
				}
				catch (System.Exception e)
				{
					// Any failure is stored where state() returns it; the finally block still
					// releases the association and completes the query.
					q.exception = com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e) as java.lang.Exception;
				}
				finally
				{
					q.scu.release();
					q.queryFinished();
				}
			}
		}
		
		/// <summary>
		/// Reports one more step done to the progress listener.
		/// </summary>
		private void  advanceProgress(DataNode result)
		{
			// Without a listener nothing is counted, so progressIndex only advances while one is
			// set.
			if (progressListener == null)
			{
				return ;
			}
			progressIndex++;
			progressListener.onQueryProgress(this, result, progressIndex, totalResults);
		}
		
        public interface QueryProgressListener
        {
            void onQueryProgress(DcmQuery source, DataSet currentResult, int currentCount, int totalCount);
        }
		
		private class InstanceQueryJob : AsyncResult.Listener
		{
			
			internal DataNode series;
			internal int instanceCount;
			private DcmQuery outer;
			
			public InstanceQueryJob(DcmQuery enclosing, DataNode series)
			{
				outer = enclosing;

				instanceCount = 0;
				this.series = series;
			}
			
			public virtual void  execute()
			{
				if (outer.seriesDef == null)
				{
					// The series definition is fetched once and cached on the query: the first
					// child of the first child of the index model root.
					outer.seriesDef = (IndexRecordDef) ((IndexRecordDef)outer.ctx.getIndexModelRoot().getChildRecords().get(0)).getChildRecords().get(0);
				}
				outer.scu.reset();
				outer.addUniqueKeys(series, outer.seriesDef);
				// Adds 0x00080018 with a null value as a return key, so each matching instance
				// yields a response that completed() counts.
				outer.scu.setKey(0x00080018, null);
				
				DcmOperationResult result = outer.scu.find(outer.useStudyRootModel, this);
				outer.ctx.getPostmaster().wait(result, - 1, false);
				// The count is delivered only when the query has no exception and no failures so
				// far. A count of 0 is still delivered, because the transfer treats only negative
				// counts as a tree to add.
				if (outer.exception == null)
				{
					if (outer.failures == null || outer.failures.size() == 0)
					{
						outer.ctx.getPostmaster().post(new ResultTransfer(outer, series, instanceCount));
					}
				}
			}
			
			public virtual void  completed(AsyncResult result)
			{
				// Counts only successful responses of type 15; an exception or an unsuccessful
				// status is recorded on the query instead.
				DcmAsyncResult dcmResult = (DcmAsyncResult) result;
				
				if (dcmResult.state() is java.lang.Exception)
				{
					outer.exception = (java.lang.Exception) dcmResult.state();
				}
				else if (!dcmResult.succeded())
				{
					if (outer.failures == null)
					{
						outer.failures = new java.util.ArrayList();
					}
					outer.failures.add(dcmResult);
				}
				else if (dcmResult.type == 15)
				{
					instanceCount++;
				}
			}
		}
		
        private class ResultTransfer : AbstractAsyncResult, Runnable
		{
			
			internal DataNode node;
			internal int instCount;
			private DcmQuery outer;
			
			/// <summary>
			/// Detaching the node under the queue lock removes it from its parent's children, which
			/// is why QueryJob.processChildren steps its index back after posting.
			/// </summary>
			public ResultTransfer(DcmQuery enclosing, DataNode node)
			{
				outer = enclosing;
				instCount = - 1;
				
				lock(enclosing.transferQueue)
				{
					node.setParent(null);
					this.node = node;
					enclosing.transferQueue.add(this);
				}
			}
			
            /// <summary>
            /// Used for instance counts. The node stays attached where it is, and instCount is 0 or
            /// more, which selects the count branch in run().
            /// </summary>
            public ResultTransfer(DcmQuery enclosing, DataNode node, int instCount)
			{
				outer = enclosing;
				this.instCount = - 1;
				
				lock(enclosing.transferQueue)
				{
					this.node = node;
					this.instCount = instCount;
					enclosing.transferQueue.add(this);
				}
			}
			
			public virtual void  run()
			{
				// Runs on the postmaster. A negative instCount means a whole result tree to add
				// under the cluster root; otherwise only the count attribute is added to a series
				// node that was already transferred.
				lock(outer.transferQueue)
				{
					if (instCount < 0)
					{
						outer.cluster.add(node, outer.cluster.getRoot());
					}
					else
					{
						node.add(DcmQuery.NUMBER_OF_SERIES_RELATED_INSTANCES_TAG, instCount);
					}
					outer.transferQueue.remove(this);
				}
				complete();
			}
			
			public override System.Object state()
			{
				return null;
			}
			
			public override System.Object identity()
			{
				return null;
			}
		}
		
        private class QueryJob : AsyncResult.Listener
		{
			/// <summary>
			/// parent is the node whose children this job finds; model is the record definition for
			/// the level being queried.
			/// </summary>
			public DataNode parent;
			public IndexRecordDef model;
			public int level;
			private DcmQuery outer;
			
			public QueryJob(DcmQuery enclosing)
			{
				outer = enclosing;

				parent = enclosing.root;
				this.model = enclosing.ctx.getIndexModelRoot();
				level = 0;
			}
			
			public QueryJob(DcmQuery enclosing, DataNode parent, int level, IndexRecordDef def)
			{
				outer = enclosing;

				this.level = level;
				this.parent = parent;
				this.model = def;
			}
			
			public virtual void  setUniqueKeys()
			{
				// The unique keys come from parent's ancestry, matched with the parent level's
				// definition.
				outer.addUniqueKeys(parent, this.model.getParent());
			}
			
			public virtual void  setMatchingKeys()
			{
				// The instance count key is added only for SERIES finds, and only after
				// retrieveNumberOfInstancesInSeries was called.
				if (level == QueryLevel.SERIES && outer.forceSeriesInstanceCount)
				{
					outer.scu.setKey(NUMBER_OF_SERIES_RELATED_INSTANCES_TAG, null);
				}
				
				// Every tag of this level is sent, using the filter value where one was added and
				// null otherwise.
				java.util.Iterator it = this.model.getAllTags().iterator();
				while (it.hasNext())
				{
					java.lang.Integer tag = (java.lang.Integer) it.next();
					System.Object value = outer.filterMap.get(tag);
					outer.scu.setKey(tag.intValue(), value);
				}
			}
			
			public virtual void  processChildren()
			{
				if (outer.progressListener != null && level == 0)
				{
					// At the top level the total is the number of top-level matches plus one for
					// the step reported here; e.g. 5 patients give a total of 6.
					outer.totalResults = parent.children().size() + 1;
					outer.advanceProgress(null);
				}
				for (int i = 0; i < parent.children().size(); i++)
				{
                    DataNode result = (DataNode)parent.children().get(i);
					// Defaults to the first child record. A node that carries a modality
					// (0x00080060) selects its definition by that value and falls back to IMAGE
					// when none matches.
					IndexRecordDef childDef = ((IndexRecordDef) this.model.getChildRecords().get(0));
					if (result.contains(0x00080060))
					{
                        string modality = result.getStringAt(0x00080060, 0, "CT");
						childDef = this.model.getDefinition(null, modality);
						if (childDef == null)
						{
							childDef = this.model.getDefinition("IMAGE");
						}
					}

                    QueryJob job = new QueryJob(outer, result, level + 1, childDef);
					job.execute();
					
					if (outer.exception != null)
					{
						return;
					}
                    // Posting or detaching removes the result from parent's children, so i is
                    // decremented to visit the node that now sits at the same index. Only nodes
                    // directly under root are posted here; deeper nodes travel inside their
                    // top-level tree.
                    if (result.children().size() > 0)
					{
						//we don't need result set nodes from the root Patient node- they're recorded in the job objects.
						if (parent == outer.root)
						{
							postResult(result);
							--i;
						}
					}
					else
					{
						// Matches whose child find returned nothing are dropped, and at the top
						// level they no longer count toward the progress total.
						result.setParent(null);
						result = null;
						--i;
						if (level == 0)
						{
							--outer.totalResults;
						}
					}
					
					if (outer.progressListener != null && level == 0)
					{
						outer.advanceProgress(result);
					}
				}
				
				if (outer.useStudyRootModel && outer.studyRootModelIncrementalUpdate && parent.localName().Equals("Patient") && level == QueryLevel.STUDY)
				{
					//post incremental result because study root model may take a while to run for large result sets
					postResult(parent);
				}
			}
			
			public virtual void  postResult(DataNode result)
			{
				// Once the query is cancelled or the limit is reached, the result is detached and
				// discarded, so processChildren's index step still holds.
				if (outer.cancelled || (outer.maxResults != - 1 && outer.resultCount >= outer.maxResults))
				{
					result.setParent(null);
					return ;
				}
				
				// resultCount counts posted trees. With maxResults 2, the second post reaches 2
				// and cancels the query, and any later result is dropped by the check above.
				outer.ctx.getPostmaster().post(new ResultTransfer(outer, result));
				outer.resultCount++;
				
				if (outer.maxResults != - 1 && outer.resultCount >= outer.maxResults)
				{
					//queries can take a while so trigger an early cancel if the max reults have happened to avoid waiting for completion
					outer.cancel();
				}
			}
			
			public virtual void  execute()
			{
				// The scu is shared by all jobs, so reset clears the previous find's keys before
				// this level's keys are set. processChildren runs after the wait, on the children
				// that completed() attached during the find.
				outer.scu.reset();
				setMatchingKeys();
				setUniqueKeys();
				
				DcmOperationResult result = outer.scu.find(outer.useStudyRootModel, this);
				outer.ctx.getPostmaster().wait(result, - 1, false);
				
				if (!outer.cancelled && this.level < outer.maxLevel)
				{
					processChildren();
				}
			}
			
			public virtual void  processResult(DataSet res)
			{
				// Copies only the tags of this level that the response contains into a new node of
				// the level's dataset definition.
				DataNode result = new DataNode(ContextBroker.infospace().getDataSetDefinition(this.model.getDatasetName()));
				java.util.Iterator it = this.model.getAllTags().iterator();
				while (it.hasNext())
				{
					int tag = ((java.lang.Integer) it.next()).intValue();
					if (res.contains(tag))
					{
						result.set(res.get(tag));
					}
				}
				
				// With maxLevel PATIENT there is no child pass, so each match is posted at once;
				// otherwise it is attached to parent for processChildren.
				if (outer.maxLevel == QueryLevel.PATIENT)
				{
					postResult(result);
				}
				else
				{
					result.setParent(this.parent);
				}

                if (outer.forceSeriesInstanceCount && level == QueryLevel.SERIES && outer.maxLevel == level)
				{
					DataAttribute numInstAttr = res.get(NUMBER_OF_SERIES_RELATED_INSTANCES_TAG);
					// A missing or empty count queues a separate instance find and adds one
					// progress step; a present count is copied onto the node.
					if (numInstAttr == null || numInstAttr.size() == 0)
					{
						lock(outer.instanceJobs)
						{
							outer.instanceJobs.add(new InstanceQueryJob(outer, result));
						}
						outer.totalResults++;
					}
					else
					{
                        result.set(numInstAttr);
					}
				}
			}
			
			public virtual void  completed(AsyncResult result)
			{
				// Called for each response during the find; only successful type 15 responses
				// become result nodes.
				DcmAsyncResult dcmResult = (DcmAsyncResult) result;
				
				if (dcmResult.state() is java.lang.Exception)
				{
					outer.exception = (java.lang.Exception) dcmResult.state();
				}
				else if (!dcmResult.succeded())
				{
					if (outer.failures == null)
					{
						outer.failures = new java.util.ArrayList();
					}
					outer.failures.add(dcmResult);
				}
				else if (dcmResult.type == 15)
				{
                    processResult((DataSet)dcmResult.state());
				}
			}
		}
		
        private class StudyRootQueryJob : DcmQuery.QueryJob
		{
			
			/// <summary>
			/// Patient nodes keyed by their concatenated patient key values, built from study-level
			/// responses.
			/// </summary>
			internal java.util.Hashtable patients;
			private DcmQuery outer;
			
			public StudyRootQueryJob(DcmQuery enclosing):base(enclosing)
			{
				outer = enclosing;

				patients = new java.util.Hashtable();
				parent = enclosing.root;
				// The top find runs at STUDY level on the first child record of the index model,
				// and setMatchingKeys adds the patient tags to it.
				this.model = (IndexRecordDef) enclosing.ctx.getIndexModelRoot().getChildRecords().get(0);
				level = QueryLevel.STUDY;
			}
			
			public override void  setUniqueKeys()
			{
				//don't need any unique keys- this Query Level is at the top
			}
			
			public override void  setMatchingKeys()
			{
				base.setMatchingKeys();
				java.util.Iterator it = this.model.getParent().getAllTags().iterator();
				while (it.hasNext())
				{
					java.lang.Integer tag = (java.lang.Integer) it.next();
					System.Object value = outer.filterMap.get(tag);
					outer.scu.setKey(tag.intValue(), value);
				}
			}
			
			public override void  processResult(DataSet res)
			{
				// Builds the grouping key by concatenating patient key values. A missing value
				// adds the tag in hex plus _NULL_; e.g. an absent 0x00100020 adds 100020_NULL_.
				// Responses with equal keys share one patient node.
				string key = "";
				for (int i = 0; i < outer.patientKeysSchema.Length; i++)
				{
					string value = res.getStringAt(outer.patientKeysSchema[i], 0, null);
					if (value != null)
					{
						key = new StringBuffer().append(key).append(value).ToString();
					}
					else
					{
						key = new StringBuffer().append(key).append(java.lang.Integer.toHexString(outer.patientKeysSchema[i])).append("_NULL_").ToString();
					}
				}
				
				DataNode result = (DataNode) patients.get(key);
				if (result == null)
				{
					result = new DataNode(ContextBroker.infospace().getDataSetDefinition(this.model.getParent().getDatasetName()));
					java.util.Iterator it = this.model.getParent().getAllTags().iterator();
					while (it.hasNext())
					{
						int tag = ((java.lang.Integer) it.next()).intValue();
						if (res.contains(tag))
						{
							result.set(res.get(tag));
						}
					}
					patients.put(key, result);
					result.setParent(outer.root);
				}
				
				
				// parent is swapped to the patient so the base class attaches the study under it,
				// and then restored to root.
				this.parent = result;
				base.processResult(res);
				this.parent = outer.root;
			}
			
			public override void  processChildren()
			{
				java.util.Iterator it = patients.values().iterator();
				int j = 0;
				// Together with the 10 set in execute, adding size minus 9 leaves a total of
				// patients plus one; e.g. 3 patients give 4.
				outer.totalResults += patients.size() - 9;
				while (it.hasNext())
				{
					parent = (DataNode) it.next();
					// Each patient becomes parent in turn. The base walk queries its studies'
					// children and, with incremental update, posts the patient itself.
					base.processChildren();
					if (outer.progressListener != null)
					{
						j++;
						outer.advanceProgress(parent);
					}
				}
			}
			
			public override void  execute()
			{
				if (outer.progressListener != null)
				{
					outer.totalResults = 10;
					outer.advanceProgress(null);
				}
				
				// Runs the study find and, when maxLevel is above STUDY, the per-patient child
				// pass.
				base.execute();
				
				if (outer.cancelled)
				{
					//need to check here in case results have been deleted by the Map it's publishing progress for
					return ;
				}
				
				java.util.Iterator it = patients.values().iterator();
				while (it.hasNext())
				{
					DataNode result = (DataNode) it.next();
					// Patients already posted incrementally were detached from root and are skipped.
					if (result.children().size() > 0 && result.getParent() == outer.root)
					{
						postResult(result);
					}
				}
			}
		}
		
		private DcmQueryRetrieveSCU scu;
		private DicomContext ctx;
		private int maxLevel;
		private java.util.HashMap filterMap;
		private DataCluster cluster;
		/// <summary>
		/// Set by any job's completed() or by the thread, and checked to stop further work.
		/// </summary>
		private java.lang.Exception exception;
		/// <summary>
		/// Unsuccessful find responses; the list is created on the first one, so it stays null when
		/// none occur.
		/// </summary>
		private java.util.ArrayList failures;
		private DataNode root;
		private bool useStudyRootModel;
		private bool forcePatientRootModel;
		private bool studyRootModelIncrementalUpdate;
		private bool forceSeriesInstanceCount;
		/// <summary>
		/// Filled during the tree query under its own lock and run by QueryThread afterward.
		/// </summary>
		private java.util.ArrayList instanceJobs;
		private const int NUMBER_OF_SERIES_RELATED_INSTANCES_TAG = 0x00201209;
		
		/// <summary>Specify a maximum number of results to produce
		/// </summary>
		private int maxResults;
		
		private int resultCount;
		private bool cancelled;
		
		/// <summary>
		/// These are saved here because they're used in many query jobs.
		/// Don't want to poll for it each time
        /// </summary>
		private int[] patientKeysSchema;
		
		private QueryProgressListener progressListener;
		
		/// <summary>
		/// Set once by execute() and never cleared.
		/// </summary>
		private QueryThread jobThread;
		
		/// <summary>
		/// Cached on first use by InstanceQueryJob.
		/// </summary>
		private IndexRecordDef seriesDef;
		
		/// <summary>
		/// Progress total and position passed to the listener; jobs adjust the total as matches are
		/// found, pruned or queued for counting.
		/// </summary>
		private int totalResults;
		private int progressIndex;
		
		/// <summary>
		/// Pending ResultTransfer objects, guarded by locking the list itself.
		/// </summary>
		private java.util.ArrayList transferQueue;
	}
}
