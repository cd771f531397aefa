/*
 * Indexes DICOM instances in a database reached through an IndexerSchema and its DbConnection, and
 * answers queries against that index. Records sit at three levels keyed by study UID (1), series
 * UID (2) and SOP instance UID (3). addInstance creates missing study and series records before
 * the instance record. removeInstances deletes instance records and their files, then the series
 * and studies left without children. Each call wraps its DataSet in an InstanceComposite for the
 * schema, and result rows come back through DbResultHandler subclasses that convert them with
 * schema.read; insertMutex, deleteMutex and seriesCache are shared between adds and deletes.
 */
using System;
using System.Threading;
using com.ms.vjsharp.lang;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.core;
namespace lornevia.data.imagemanager
{
	public partial class InstanceIndexer
	{
		/// <summary>
		/// Values of the indexerQueryDetailLevel attribute read by InstanceResultListener. 0 merges
		/// tag 0 and fullFidelityHeader from the file and drops the data URI. 1 returns database
		/// rows only. 2 merges only fullFidelityHeader. 3 merges the header up to a fixed max tag.
		/// 4 merges only the tags named in the query.
		/// </summary>
		public const int QUERY_DETAIL_FULL = 0;

		public const int QUERY_DETAIL_DATABASE = 1;

		public const int QUERY_DETAIL_FULL_FIDELIY_HEADER = 2;

		public const int QUERY_DETAIL_DICOM_HEADER = 3;

		public const int QUERY_DETAIL_REQUESTED_ATTRIBS = 4;

		private IndexerSchema schema;

		private IndexerSchema.DbConnection db;

		private Infoset dicom;

		/// <summary>
		/// Held for a whole removeInstances call, so two removals never interleave their collect
		/// and delete phases.
		/// </summary>
		private System.Object deleteMutex;

		/// <summary>
		/// Series UIDs known to have a record, which lets addInstance skip the database lookup.
		/// DeleteResultListener drops a UID when it deletes that series record, so a later add
		/// recreates the record. 200 is only the initial capacity; the set is not bounded.
		/// </summary>
		private java.util.HashSet seriesCache;

		/// <summary>
		/// Shared by addInstance and the series and study cleanup in DeleteResultListener.delete. A
		/// child count and the delete that depends on it therefore cannot interleave with an
		/// insert.
		/// </summary>
		private System.Object insertMutex;

		public InstanceIndexer(System.Object dsn, IndexerSchema schema)
		{
			deleteMutex = new System.Object();
			seriesCache = new java.util.HashSet(200);
			insertMutex = new System.Object();
			// Source of the "Image" data sets built by getDataReferenceURI, FileDicomSink and
			// DeleteResultListener.
			dicom = ContextBroker.infospace().getInfosetByPrefix("dicom");
			this.schema = schema;
			db = schema.createConnection(dsn);
		}

		public virtual void findInstances(DataSet query, InstanceIndexer.FindListener listener)
		{
			// Unlike find, rows pass through InstanceResultListener, which may merge each row with
			// its referenced file's header according to the query's detail level.
			IndexerSchema.ValueSet valueSet = schema.wrapQuery(new InstanceComposite(query), 4, db);
			db.findRecords(valueSet, true, new InstanceIndexer.InstanceResultListener(this, listener, query));
		}

		public virtual void removeInstances(DataSet query)
		{
			// Each of the four tags that DeleteResultListener.processResult reads is added with a
			// null value when the caller left it out, so the query carries all of them. This
			// changes the caller's query object.
			if (!query.contains(Dicom.referencedDataUri))
			{
				query.set(Dicom.referencedDataUri, null);
			}
			if (!query.contains(Dicom.sopInstanceUid))
			{
				query.set(Dicom.sopInstanceUid, null);
			}
			if (!query.contains(Dicom.seriesInstanceUid))
			{
				query.set(Dicom.seriesInstanceUid, null);
			}
			if (!query.contains(Dicom.studyInstanceUid))
			{
				query.set(Dicom.studyInstanceUid, null);
			}
			IndexerSchema.ValueSet valueSet = schema.wrapQuery(new InstanceComposite(query), 4, db);
			InstanceIndexer.DeleteResultListener listener = new InstanceIndexer.DeleteResultListener(this);
			System.Object obj = deleteMutex;
			Monitor.Enter(obj);
			try
			{
				// Rows are only collected while findRecords runs. Deletion starts after the search
				// returns, so records are not removed while they are being enumerated.
				db.findRecords(valueSet, true, listener);
				listener.delete();
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public virtual void find(DataSet query, InstanceIndexer.FindListener listener)
		{
			IndexerSchema.ValueSet valueSet = schema.wrapQuery(new InstanceComposite(query), 4, db);
			// Hands rows to the listener as schema.read builds them, with no file data merged.
			db.findRecords(valueSet, false, new InstanceIndexer.QueryResultListener(this, listener));
		}

		public virtual void updateIndex(DataSet data)
		{
			// wrap returning null means the data gave nothing to index, and the request is
			// rejected.
			IndexerSchema.ValueSet valueSet = schema.wrap(new InstanceComposite(data), 4, db);
			if (valueSet == null)
			{
				throw new java.lang.IllegalArgumentException("No index data in update request");
			}
			db.updateRecords(valueSet);
		}

		public virtual System.String getDataReferenceURI(System.String sopInstanceUID)
		{
			System.String getDataReferenceURI_ret;
			// Queries the instance level for one SOP instance UID, with the data URI requested as
			// a null-valued tag. A null outer listener makes QueryResultListener store the row in
			// singleResult. No match gives null, and a row without the URI gives "".
			DataSet query = dicom.createDataSet("Image");
			query.set(Dicom.sopInstanceUid, sopInstanceUID);
			query.set(Dicom.referencedDataUri, null);
			InstanceIndexer.QueryResultListener l = new InstanceIndexer.QueryResultListener(this, null);
			db.findRecords(schema.wrapQuery(new InstanceComposite(query), 3, db), false, l);
			if (l.singleResult == null)
			{
				getDataReferenceURI_ret = null;
			}
			else
			{
				getDataReferenceURI_ret = l.singleResult.getStringAt(Dicom.referencedDataUri, 0, "");
			}
			return getDataReferenceURI_ret;
		}

		public virtual System.String addInstanceFromFile(System.String filePath)
		{
			InstanceIndexer.DicomSink sink;
			System.String addInstanceFromFile_ret = null;
			// Returns the media SOP instance UID from the file meta information, or null when the
			// file is not DICOM. The reader is positioned at the dataset offset, so only the data
			// from there on is copied into the new sink. The source is closed before the sink.
			DcmIO dcm = new DcmIO(filePath, true, false);
			DcmFileInfo info = new DcmFileInfo(dcm);
			if (info.isDicom())
			{
				addInstanceFromFile_ret = info.getMediaSOPInstanceUID();
				dcm.setPosition(info.getDatasetOffset());
				sink = addDicomStream(addInstanceFromFile_ret, info.getTransferSyntaxUID(), info.getMediaSOPClassUID());
				sink.write(dcm);
				dcm.close();
				sink.close();
			}
			else
			{
				dcm.close();
			}
			return addInstanceFromFile_ret;
		}

		public virtual InstanceIndexer.DicomSink addDicomStream(System.String sopInstanceUid, System.String transferSyntax, System.String sopClassUid)
		{
			// Each call creates a new data reference through the sink's constructor; the caller
			// writes into the sink and then closes it.
			return new InstanceIndexer.FileDicomSink(this, sopInstanceUid, transferSyntax, sopClassUid);
		}

		public virtual void addInstance(DataSet instance)
		{
			InstanceIndexer me = this;
			InstanceComposite comp = new InstanceComposite(instance);
			System.Object obj = insertMutex;
			Monitor.Enter(obj);
			try
			{
				// An existing instance is rejected, not updated. The check runs under insertMutex,
				// so two adds of the same UID cannot both pass it.
				if (db.findRecord(comp.getSopInstanceUID(), 3) != null)
				{
					throw new java.lang.UnsupportedOperationException("Instance already exist. Updates not supported.");
				}
				System.String start = comp.getSeriesUID();
				// A cached series skips both lookups. Otherwise a missing series record is
				// inserted after its study record, and the study is created only when the series
				// is missing as well. The series UID is cached even when its record already
				// existed.
				if (!seriesCache.contains(start))
				{
					if (db.findRecord(start, 2) == null)
					{
						if (db.findRecord(comp.getStudyUID(), 1) == null)
						{
							db.insertRecord(schema.wrap(comp, 1, db));
						}
						db.insertRecord(schema.wrap(comp, 2, db));
					}
					seriesCache.add(start);
				}
				me.addInstanceRecord(comp);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/imagemanager/IndexerSchema+FindListener;")]
		[com.ms.vjsharp.cor.JavaFlags(1058)]
		[com.ms.vjsharp.cor.InnerAttribute]
		private abstract class DbResultHandler : IndexerSchema.FindListener
		{
			/// <summary>
			/// Caller's listener; it is null for getDataReferenceURI and for deletions.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(20)]
			public readonly InstanceIndexer.FindListener outer;

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private InstanceIndexer owner;

			[com.ms.vjsharp.cor.JavaFlags(1028)]
			public abstract bool processResult(DataSet res);

			public DbResultHandler(InstanceIndexer a, InstanceIndexer.FindListener outer)
			{
				owner = a;
				if (a == null)
				{
					ObjectImpl.getClass(a);
				}
				this.outer = outer;
			}

			public virtual bool result(IndexerSchema.ValueSet res)
			{
				bool result_ret;
				DataSet data = owner.schema.read(res, owner.db, null);
				result_ret = processResult(data);
				return result_ret;
			}

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(34)]
		[com.ms.vjsharp.cor.InnerAttribute]
		private class QueryResultListener : InstanceIndexer.DbResultHandler
		{
			[com.ms.vjsharp.cor.JavaFlags(2)]
			public DataSet singleResult;

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private InstanceIndexer owner;

			public QueryResultListener(InstanceIndexer a, InstanceIndexer.FindListener outer) : base(a, outer)
			{
				owner = a;
				if (a == null)
				{
					ObjectImpl.getClass(a);
				}
				singleResult = null;
			}

			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override bool processResult(DataSet res)
			{
				bool processResult_ret;
				if (outer != null)
				{
					processResult_ret = outer.result(res);
				}
				else
				{
					singleResult = res;
					processResult_ret = false;
				}
				return processResult_ret;
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(34)]
		[com.ms.vjsharp.cor.InnerAttribute]
		private class InstanceResultListener : InstanceIndexer.DbResultHandler
		{
			private readonly int detailLevel;

			private readonly DataSet query;

			private DcmReader reader;

			private bool readerInitialized;

			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private InstanceIndexer owner;

			public InstanceResultListener(InstanceIndexer a, InstanceIndexer.FindListener outer, DataSet query) : base(a, outer)
			{
				owner = a;
				if (a == null)
				{
					ObjectImpl.getClass(a);
				}
				reader = null;
				readerInitialized = false;
				if (query != null)
				{
					// The detail level comes from the query's indexerQueryDetailLevel attribute.
					// It is 0 when that attribute is absent or when there is no query.
					detailLevel = query.getIntAt(Dicom.indexerQueryDetailLevel, 0, 0);
				}
				else
				{
					detailLevel = 0;
				}
				this.query = query;
			}

			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override bool processResult(DataSet res)
			{
				InstanceIndexer.InstanceResultListener me = this;
				System.String tag = res.getStringAt(Dicom.referencedDataUri, 0, null);
				if (tag == null || StringImpl.length(tag) == 0)
				{
					return outer.result(res);
				}
				if (!StringImpl.startsWith(StringImpl.toLowerCase(tag), "file://"))
				{
					return outer.result(res);
				}
				DcmReader r = me.getReader();
				if (r == null)
				{
					return outer.result(res);
				}
				if (detailLevel == 0)
				{
					// At level 0 the URI is removed before merging, so callers receive no file
					// path.
					res.remove(Dicom.referencedDataUri);
				}
				// The file's tags are read first, then every database attribute is added by tag
				// after them, all between beginUpdate and endUpdate. The merged data set replaces
				// the row handed to outer.
				CompositeTransformer ctr = new CompositeTransformer(false);
				ctr.beginUpdate();
				r.read(ctr, tag);
				for (int i = 0; i < res.size(); i++)
				{
					DataAttribute da = res.getAt(i);
					ctr.addAttribute(da.definition().getTag(), da);
				}
				ctr.endUpdate();
				return outer.result(ctr.getData());
			}

			private DcmReader getReader()
			{
				// The reader is built on first use and reused for every row. At level 1 it stays
				// null for good, because readerInitialized is already set.
				if (!readerInitialized)
				{
					readerInitialized = true;
					if (detailLevel == 1)
					{
						return null;
					}
					reader = new DcmReader();
					if (detailLevel == 2)
					{
						reader.setTags(new int[] { Dicom.fullFidelityHeader });
						reader.setMaxTag(Dicom.fullFidelityHeader);
					}
					else if (detailLevel == 4)
					{
						// Level 4 reads exactly the tags present in the query. Unless pixelData is
						// one of them, reading also stops at the same max tag that level 3 uses.
						int[] t = new int[query.size()];
						for (int i = 0; i < t.Length; i++)
						{
							t[i] = query.getAt(i).definition().getTag();
						}
						reader.setTags(t);
						if (!query.contains(Dicom.pixelData))
						{
							reader.setMaxTag(2145386511);
						}
					}
					else if (detailLevel == 3)
					{
						reader.setMaxTag(2145386511);
					}
					else
					{
						// Level 0, and any value not listed above, reads tag 0 and
						// fullFidelityHeader.
						reader.setTags(new int[] { 0, Dicom.fullFidelityHeader });
					}
				}
				return reader;
			}
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		private class DeleteResultListener : InstanceIndexer.DbResultHandler
		{
			/// <summary>
			/// SOP instance UID to data URI. Duplicate UIDs collapse into one entry.
			/// </summary>
			private java.util.HashMap instances;

			/// <summary>
			/// Series UID to the study UID of that series.
			/// </summary>
			private java.util.HashMap series;

			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private InstanceIndexer owner;

			public DeleteResultListener(InstanceIndexer a) : base(a, null)
			{
				owner = a;
				if (a == null)
				{
					ObjectImpl.getClass(a);
				}
				instances = new java.util.HashMap();
				series = new java.util.HashMap();
			}

			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override bool processResult(DataSet res)
			{
				System.String uid = res.getStringAt(Dicom.sopInstanceUid, 0);
				System.String fileUri = res.getStringAt(Dicom.referencedDataUri, 0);
				instances.put(uid, fileUri);
				series.put(res.getStringAt(Dicom.seriesInstanceUid, 0), res.getStringAt(Dicom.studyInstanceUid, 0));
				// Only records the row and always returns true.
				return true;
			}

			public virtual void delete()
			{
				java.util.Iterator i = instances.keySet().iterator();
				while (i.hasNext())
				{
					System.String pk = (System.String) i.next();
					owner.db.deleteRecord(pk, 3);
					System.String fileName = (System.String) instances.get(pk);
					if (fileName == null || !StringImpl.startsWith(StringImpl.toLowerCase(fileName), "file://"))
					{
						continue;
					}
					owner.deleteFile(fileName);
				}
				// Study UIDs whose series were deleted here and which may now be empty.
				java.util.HashSet unusedStudyUIDs = new java.util.HashSet();
				DataSet imageData = owner.dicom.createDataSet("Image");
				InstanceComposite cmp = new InstanceComposite(imageData);
				// vs is wrapped once at the instance level and reused while imageData's series UID
				// changes on each pass.
				IndexerSchema.ValueSet vs = owner.schema.wrapQuery(cmp, 3, owner.db);
				i = series.keySet().iterator();
				while (i.hasNext())
				{
					System.String pk = (System.String) i.next();
					System.String studyUID = (System.String) series.get(pk);
					imageData.set(Dicom.seriesInstanceUid, pk);
					System.Object obj = owner.insertMutex;
					Monitor.Enter(obj);
					try
					{
						// A series with no instance records left is deleted and removed from
						// seriesCache, and its study becomes a candidate; a series that still has
						// instances removes its study from the candidates. Order matters: with
						// series A kept and series B emptied in study S, A removes S and then B
						// adds it back. The set is therefore only a candidate list, and the count
						// below decides.
						int rc = owner.db.getRecordCount(vs);
						if (rc == 0)
						{
							if (owner.seriesCache.contains(pk))
							{
								owner.seriesCache.remove(pk);
							}
							owner.db.deleteRecord(pk, 2);
							unusedStudyUIDs.add(studyUID);
						}
						else
						{
							unusedStudyUIDs.remove(studyUID);
						}
					}
					finally
					{
						Monitor.Exit(obj);
					}
				}
				// Clearing imageData drops the series UID so it no longer narrows the series-level
				// count, and vs is rewrapped at level 2.
				imageData.clear();
				vs = owner.schema.wrapQuery(cmp, 2, owner.db);
				i = unusedStudyUIDs.iterator();
				while (i.hasNext())
				{
					System.String pk = (System.String) i.next();
					imageData.set(Dicom.studyInstanceUid, pk);
					System.Object obj = owner.insertMutex;
					Monitor.Enter(obj);
					try
					{
						// A study record is deleted only when no series record carries its UID.
						if (owner.db.getRecordCount(vs) == 0)
						{
							owner.db.deleteRecord(pk, 1);
						}
					}
					finally
					{
						Monitor.Exit(obj);
					}
				}
			}
		}

		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/imagemanager/InstanceIndexer+DicomSink;")]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		[com.ms.vjsharp.cor.InnerAttribute]
		private partial class FileDicomSink : InstanceIndexer.DicomSink
		{
			private DcmIO mediaSink;

			/// <summary>
			/// Reference returned by createDataReference; the media stream is created on it.
			/// </summary>
			private System.String dataUri;

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private InstanceIndexer owner;

			public FileDicomSink(InstanceIndexer a, System.String sopInstanceUid, System.String transferSyntax, System.String sopClassUid)
			{
				owner = a;
				if (a == null)
				{
					ObjectImpl.getClass(a);
				}
				DataSet data = a.dicom.createDataSet("Image");
				data.add(Dicom.sopInstanceUid, sopInstanceUid);
				data.add(Dicom.sopClassUid, sopClassUid);
				data.add(Dicom.transferSyntaxUid, transferSyntax);
				dataUri = a.schema.createDataReference(new InstanceComposite(data), a.db);
				DcmIO dcm = new DcmIO(dataUri, false, true);
				mediaSink = DcmWriter.createDicomMediaStream(dcm, transferSyntax, sopClassUid, sopInstanceUid);
				dcm.close();
			}

			public virtual void write(DcmIO source)
			{
				source.readTo(mediaSink);
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		[com.ms.vjsharp.cor.JavaInterface]
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface DicomSink
		{
			void write(DcmIO source);

			void close();
		}

		[com.ms.vjsharp.cor.JavaInterface]
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface FindListener
		{
			bool result(DataSet res);
		}
	}
}
