using java.io;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using System;
using System.Collections;
using System.IO;
using Tags = lornevia.data.dicom.Dicom;

	 namespace lornevia.data.dicom
	{
		
		
		public partial class DcmFileStorage : System.Object
		{
			private class Finder : DcmQueryRetrieveSCP.Storage
			{
				/// <summary> the file storage which is searched</summary>
				private DcmFileStorage fileStorage;
				
				public virtual System.Object queryIndex(DataSet query, DcmQueryRetrieveSCP.IndexResultHandler result, bool instance)
				{
					return new Query(fileStorage, query, !instance, result);
				}
				public virtual void  cancelQuery(System.Object id)
				{
					((Query) id).cancel();
				}
				public virtual void  closeStorage()
				{
				}
				internal Finder(DcmFileStorage fileStorage)
				{
					this.fileStorage = fileStorage;
				}
			}
			/// <summary> The actual directory walker</summary>
			private Worker worker;
			
			/// <summary> the implementation of the DCM-QR-SCP</summary>
			private DcmQueryRetrieveSCP qrScp;
			
			/// <summary> the implementation of the DCM-STORE-SCP</summary>
			private DcmStoreSCP storeScp;
			
			/// <summary> the store-scp processor</summary>
			private DcmFileStorageProvider storageProvider;
			
			/// <summary> the path of the directory</summary>
			private System.String dirPath;
			
			/// <summary> the defualt context for the intern DCM4CHE classes</summary>
			private DicomContext context;
			
			/// <summary> the path and file name of the index database</summary>
			private System.String dirFile;
			
			/// <summary> is the database open only for queries</summary>
			private bool readonly_;
			
			/// <summary> the procesor of the stored files</summary>
			private FileIndexer indexer;
			/// <summary> Constructs a new FileStorage. Both constructors expect the name of the 
			/// index database of the storage (directory) and a DicomContext object. The
			/// difference is in the case when the second parameter is null and the attribute
			/// does not contains a path to the containing folder. The first constructor
			/// uses the default context defined for the dcm4che framework. The second construct
			/// an exceptoin.
			/// </summary>
			/// <param name="dirFile">the index database of the file storage (a DICOMDIR file) - relative or absolute
			/// If there is no directory specified, the FileStorage use the current directory
			/// </param>
			/// <param name="context">the context for this DICOM device
			/// </param>
			/// <throws>  SecurityException if the used Security Manager refuse to create a file. </throws>
			public DcmFileStorage(System.String dirFile, DicomContext context, bool @readonly, bool decode)
			{
				this.readonly_ = @readonly;
				if (context == null)
					context = DicomContext.getContext("DicomDefault");
				this.context = context;
				this.dirFile = dirFile;
				int sep = dirFile.LastIndexOf(java.io.File.separatorChar);
				if (sep <= 0)
				{
					
					throw new java.lang.IllegalStateException("Full path to the directory file is needed");
				}
				dirPath = dirFile.Substring(0, sep + 1);
				
				
				worker = new Worker(this, dirFile, context);
				qrScp = new DcmQueryRetrieveSCP(context);
				qrScp.setStorage(new Finder(this));
				if (!@readonly)
				{
					indexer = new FileIndexer(this);
					storeScp = new DcmStoreSCP(context);
					storeScp.acceptAllPC();
					storageProvider = new DcmFileStorageProvider();
					storageProvider.setDecoding(decode);
					storeScp.setStorageProvider(storageProvider);
					storageProvider.setTarget(indexer);
				}
			}
			
			public virtual DcmFileStorageProvider.Indexer getIndexer()
			{
				return indexer;
			}
			
			public DcmFileStorage(System.String dirFile, DicomContext context, bool @readonly):this(dirFile, context, @readonly, false)
			{
			}
			public DcmFileStorage(System.String dirFile, DicomContext context):this(dirFile, context, false, false)
			{
			}
			
			/// <summary> Sets an new MessageListener which is informed whenever a new message
			/// is received.
			/// </summary>
			/// <param name="listener">the new listener
			/// 
			/// </param>
			public virtual void  setMessageListener(DcmSCP.MessageListener listener)
			{
				qrScp.setMessageListener(listener);
				if (storeScp != null)
					storeScp.setMessageListener(listener);
			}
			
			/// <summary> Opens this file storage and begin to process the incoming messages</summary>
			public virtual void  open()
			{
				if (worker == null)
					worker = new Worker(this, dirFile, context);
				qrScp.activate();
				if (storeScp != null)
					storeScp.activate();
			}
			
			/// <summary> close this file storage and ends all processing of message</summary>
			public virtual void  close()
			{
				qrScp.stop();
				if (storeScp != null)
					storeScp.stop();
				if (worker != null)
					worker.close();
				worker = null;
			}
			
			/// <summary> This class encapsulated the implemantation of a query.<br/>
			/// A query is a pending request which is handled in the worker
			/// thread (the same thread is ofen used to cancel a query).<br/>
			/// That means that the to call the methods of DataRetrieveSCP.Listener are
			/// called in another Thread then these of DataSetHandler.Listener
			/// </summary>
        private partial class Query : DcmFileStorage.StorageJob
			{
				/// <summary> the query dataset</summary>
				private DataSet query;
				
				/// <summary> the information model in which we search</summary>
				private bool indexOnly;
				
				/// <summary> the callback for the index results  (image entries only)</summary>
				private DcmQueryRetrieveSCP.IndexResultHandler issuer;
				
				/// <summary> the query is pending and not processd</summary>
				private bool cancelled;
				
				/// <summary> the vitual directory file</summary>
				private DcmDirReader dir;
				
				/// <summary> the information level of the query (normaly IMAGE)</summary>
				private System.String queryLevel;
				
				/// <summary> the file storage which is searched</summary>
				private DcmFileStorage fileStorage;
				
				public Query(DcmFileStorage fileStorage, DataSet query, bool indexOnly, DcmQueryRetrieveSCP.IndexResultHandler issuer)
				{
					this.fileStorage = fileStorage;
					this.query = query;
					this.indexOnly = indexOnly;
					this.issuer = issuer;
					cancelled = false;
					queryLevel = query.getStringAt(Tags.QueryRetrieveLevel, 0, "IMAGE");
                    fileStorage.worker.subscribe(this); 
				}
				
				/// <summary> Reads all DICOM-Objects of the storage.
				/// This method is used if we query only the image level.<br/>
				/// The method calls recursivley allInstances() for every
				/// record in the current directory.
				/// </summary>
				/// <returns> true: The search should continue<br/>
				/// false: th search is aborted</returns>
				private bool  allInstances()
				{
					if (cancelled)
						return false;
					
					bool more = true;
					System.Object[] children = dir.childRecords();
					if (children == null || children.Length == 0)
					{
						// maybe the end of a tree path
						
						// (0004,1500) Referenced File ID
						System.Object fileId = dir.getAttribute(0x00041500);
						
						if (fileId != null)
						{
							// it is an image record, find the real file and
							// call the results directory
							DataSet rec = dir.readRecord(null);
							
							System.String fileRef = fileStorage.dirPath + java.io.File.separator + fileId;
							rec.set(0x00041500, fileRef);
							
							issuer.queryResult(rec, true);
						}
						return true;
					}
					else
					{
						//deeper in the tree try the childs
						for (int i = 0; more && i < children.Length; i++)
						{
							dir.moveToChild(children[i]);
							more = allInstances();
							dir.moveToParent();
						}
					}
					return more;
				}
				
				/// <summary> Does the real query. The method calls recursively itselfe for the
				/// lover levels in the tree
				/// 
				/// </summary>
				/// <param name="def">definition of the directory record layout
				/// </param>
				/// <param name="res">the set with the attributes of the upper levels
				/// </param>
				/// <returns> true: The search should continue<br/>
				/// false: th search is aborted
				/// </returns>
				private bool  matchRecord(IndexRecordDef def, DataSet res)
				{
					if (cancelled)
						return false;
					
					System.Object[] children = dir.childRecords();
					for (int i = 0; i < children.Length; i++)
					{
						if (cancelled)
							return false;
						
						dir.moveToChild(children[i]);
						DataSet rec = dir.readRecord(null);
						if (matchSet(rec, def))
						{
							
							DataSet result = indexOnly ? new DataSet(res) : null;
							if (indexOnly)
							{
								int[] attributes = query.tags();
								for (int n = 0; n < attributes.Length; n++)
								{
									if (rec.contains(attributes[n]))
										result.set(rec.get(attributes[n]));
								}
								// (0008,0005) Specific Character Set
								if (rec.contains(0x00080005))
									result.set(rec.get(0x00080005));
							}
							
							if ((def.getChildRecords().size() == 0) || queryLevel.CompareTo(def.recordName) == 0)
							{
								if (indexOnly)
								{
									issuer.queryResult(result, false);
								}
								else if (!allInstances())
								{
									return false;
								}
								
							}
							else if (!matchRecord((IndexRecordDef) def.getChildRecords().get(0), result))
							{
								return false;
							}
						}
						
						dir.moveToParent();
					}
					return true;
				}
				
				/// <summary> Match all values with one record of the directory.<br/>
				/// If there are more then one value defined, only one of the values
				/// have to match.
				/// </summary>
				private bool matchSet(DataSet rec, IndexRecordDef def)
				{
				    int[] atIds = def.getTags();

				    for (int i = 0; i < atIds.Length; i++)
				    {
				        if (!query.contains(atIds[i]))
				            continue;
				        DataAttribute at = query.get(atIds[i]);
				        if (at.size() == 0 || at.isDBNull())
				            continue;
				        if (at is StringAttribute)
				        {
				            if (!rec.contains(atIds[i]))
				                return false;
				            DataAttribute tmpAtt = rec.get(atIds[i]);
				            if (!(tmpAtt is StringAttribute))
				                return false;
				            System.String value = tmpAtt.getAt(0).ToString();
				            bool found = false;
				            for (int j = 0; j < at.size(); j++)
				            {
				                System.String match = at.getAt(j).ToString();
				                if (match.Length == 0 || match.CompareTo("*") == 0 || matchValues(value, match))
				                {
				                    found = true;
				                    break;
				                }
				            }
				            if (!found && !matchDateTimeRange(at, tmpAtt))
				            {
				                return false;
				            }
				        }
				        else if (at is IntAttribute || at is ShortAttribute || at is ByteAttribute)
				        {
				            if (!rec.contains(atIds[i]))
				                return false;
				            DataAttribute tmpAtt = rec.get(atIds[i]);
				            if (tmpAtt.compareTo(at) != 0)
				            {
				                return false;
				            }
				        }
				        else
				        {
				            return false;
				        }
				    }
				    return true;
				}

				private System.String[] splitString(System.String text, char splitter)
				{
					ArrayList v = new ArrayList();
					char[] aChar = text.ToCharArray();
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					for (int i = 0; i < aChar.Length; i++)
					{
						if (aChar[i] == splitter)
						{
							v.Add(sb.ToString());
							sb = new System.Text.StringBuilder();
						}
						else
						{
							sb.Append(aChar[i]);
						}
					}
					v.Add(sb.ToString());
					
					return (System.String[]) v.ToArray(typeof(System.String));
				}
				
				/// <summary> does a match of two string values.<p>
				/// This methods supports wildcard (*) matching e.g.:
				/// match = ABC* matches to all values beginning with ABC
				/// </summary>
				private bool  matchValues(System.String value, System.String match)
				{
					if (match.Length == 0)
						return true;
					if (match.CompareTo(value) == 0)
						return true;
					int asIdx = match.IndexOf('*');
					if (asIdx >= 0)
					{
						if (asIdx == 0)
							return true;
						if (value.Length < asIdx)
							return false;
						
						System.String matchFirst = match.Substring(0, asIdx);
						System.String valueFirst = value.Substring(0, asIdx);
						if (valueFirst.CompareTo(matchFirst) == 0)
							return true;
					}
					return false;
				}
				
				/// <summary> Cancels this query. The query is not anymore processed after this method is
				/// called.
				/// </summary>
				public virtual void  cancel()
				{
					cancelled = true;
				}
			}
			
			/// <summary>***************************  Storage Jobs  ************************</summary>
			private interface StorageJob
			{
				void  execute(DcmDirReader dir);
			}
			
			/// <summary>Add an Entry to the index.
			/// </summary>
			private partial class IndexJob:StorageJob
			{
				private int retryCount = 5;
				
				/// <summary> complete path and file name of the stored file</summary>
				private readonly string fileName;
				
				/// <summary> the file storage which holds the index</summary>
				private DcmFileStorage fileStorage;
				
				public IndexJob(DcmFileStorage fileStorage, System.String fileName)
				{
					this.fileStorage = fileStorage;
					this.fileName = fileName;
				}
			}
			
			private partial class RemoveIndexJob:lornevia.util.AbstractAsyncResult, StorageJob
			{
				/// <summary>sync-object for wait </summary>
				private System.Object status;
				
				/// <summary> file for writing the clean up dir file</summary>
				public DcmDirWriter dirWriter;
				
				/// <summary>how often this operation should restarted if it fails</summary>
				private int retryCount = 5;
				
				/// <summary>the file which should be deleted from the storage</summary>
				private System.String fileName;
				
				/// <summary> should the file referenced by the index also be deleted</summary>
				public bool deleteFile;
				
				/// <summary> the file storage which holds the index</summary>
				private DcmFileStorage fileStorage;
				
				public RemoveIndexJob(DcmFileStorage fileStorage, System.String fileName, bool deleteFile)
				{
					this.fileStorage = fileStorage;
					this.fileName = fileName;
					this.deleteFile = deleteFile;
				}
				
				/// <summary>Test an element of the index if it has no more children.
				/// If the directory has no childrens any more, the directory itself would be deleted.<br/>
				/// Should be called iff there are no more files in the referenced folder
				/// </summary>
				private bool  deleteRecordsWithoutChildren()
				{
					System.Object[] children = dirWriter.childRecords();
					for (int i = 0; i < children.Length; i++)
					{
						dirWriter.moveToChild(children[i]);
						System.Object name = dirWriter.getAttribute(Tags.DirectoryRecordType);
						if (name != null && !name.ToString().Equals("IMAGE") && dirWriter.childRecords().Length == 0)
						{
							dirWriter.deleteCurrentRecord();
							return true;
						}
						if (deleteRecordsWithoutChildren())
							return true;
					}
					return false;
				}

				/// <summary>Seek the IMAGE-Record with the SOPInstanceUID</summary>

				private bool  moveToImageRecord(System.String sopInstanceUid)
				{
					System.Object[] children = dirWriter.childRecords();
					for (int i = 0; i < children.Length; i++)
					{
						dirWriter.moveToChild(children[i]);
						// (0008,0018) SOP Instance UID
						System.Object o = dirWriter.getAttribute(0x00080018);
						if (o != null && o.ToString().Equals(sopInstanceUid))
							return true;
						
						if (moveToImageRecord(sopInstanceUid))
							return true;
					}
					return false;
				}
				
				/// <summary>@see lornevia.util.AsyncResult#state()
				/// </summary>
				public override System.Object state()
				{
					return status;
				}
				
				/// <summary>@see lornevia.util.AsyncResult#identity()
				/// </summary>
				public override System.Object identity()
				{
					return null;
				}
			}

            /// <summary>The indexer which takes the files received by the store-scp</summary>
      private class FileIndexer : DcmFileStorageProvider.Indexer
			{
				/// <summary> the file storage which holds the index</summary>
				private DcmFileStorage fileStorage;
				
				/// <summary> add a the informaion for a file to the index if it doesn't exist until now</summary>
				/// <param name="sopClassUID">the SOPClassUID (mandetory but only for identification)</param>
				/// <param name="sopInstanceUID">the sopInstanceUID</param>
				/// <param name="sender">who ever send the file</param>
				/// <returns>the filename if the file is a new unkown file for this storage, null otherwise</returns>
				public virtual System.String accept(System.String sopClassUID, System.String sopInstanceUID, System.Object sender)
				{
					System.String file = fileStorage.dirPath + "Talvetro" + java.io.File.separator + "I" + sopInstanceUID;
					java.io.File f = new java.io.File(file);
					
					if (!f.exists())
					{
						return file;
					}
					return null;
				}
				
				/// <summary> Add a file to the storage. If necessary the storage will be extended by
				/// new directory entries.<br/>
				/// This method returns normaly before the file is added to the logical file structure
				/// </summary>
				public virtual void  add(System.String file)
				{
					fileStorage.worker.subscribe(new IndexJob(fileStorage, file));
				}
				
				/// <summary> Removes the specified file from the DICOMDIR.<br/>
				/// If there are no more files are referenced by a directory all matching
				/// directories are also removed.
				/// </summary>
				/// <param name="fileName">with the SOPInstanceUID as reference
				/// </param>
				/// <param name="deleteFile">if true the containing file is also deleted
				/// </param>
				public virtual lornevia.util.AsyncResult remove(System.String fileName, bool deleteFile)
				{
					RemoveIndexJob toRemove = new RemoveIndexJob(fileStorage, fileName, deleteFile);
					fileStorage.worker.subscribe(toRemove);
					return toRemove;
				}
				
				/// <summary>Implements the close() of DcmFileStorageProvider.Indexer</summary>
			    public virtual void  close()
			    {
			    }

                internal FileIndexer(DcmFileStorage fileStorage)
			    {
			        this.fileStorage = fileStorage;
			    }
			}
			
			/// <summary>The worker thread which executes the queued storage jobs</summary>
			private partial class Worker : java.lang.Runnable
			{
				/// <summary> complete path to the directory file (Version 1.0 of the dicom protocol)</summary>
				private System.String dirFile;
				
				/// <summary> file object from where the raod and the directory updates came from</summary>
				private DcmDirReader dir;
				
				/// <summary> stop the worker</summary>
				private bool stop;
				
				/// <summary> Queue with the asynchronous jobs</summary>
				private java.util.ArrayList jobQueue;
				
				/// <summary> the worker thread runs within this object with the method run()</summary>
				private java.lang.Thread loop;
				
				/// <summary> the file storage which owns this worker</summary>
				private DcmFileStorage fileStorage;
				
				public Worker(DcmFileStorage fileStorage, System.String dirFile, DicomContext context)
				{
					this.fileStorage = fileStorage;
					stop = false;
					jobQueue = new java.util.ArrayList();
					this.dirFile = dirFile;
					if (fileStorage.readonly_)
						dir = new DcmDirReader();
					else
					{
						DcmDirWriter writer = new DcmDirWriter();
						writer.setWriteFile(false);
						dir = writer;
					}
					if (context != null)
						dir.setDicomContext(context);
					
					dir.open(dirFile);
					loop = new java.lang.Thread(this);
					loop.setDaemon(true);
					loop.start();
				}
				
				/// <summary> adds a asynchroniously executing job to the queue</summary>
				/// <param name="job">
				/// 
				/// </param>
				
				public virtual void  subscribe(StorageJob job)
				{
					lock(jobQueue)
					{
						jobQueue.add(job);
						System.Threading.Monitor.PulseAll(jobQueue);
					}
				}
				
				/// <summary> stops the worker. This method blocks for a few seconds or until the thread
				/// has terminated itself
				/// </summary>
				public virtual void  close()
				{
					stop = true;
					try
					{
						loop.join(10000);
					}
					catch (java.lang.InterruptedException)
					{
					}
				}
            }
		}
		
		
		
		
}
