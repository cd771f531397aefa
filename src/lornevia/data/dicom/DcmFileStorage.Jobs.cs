using lornevia.data.model;
using System;

namespace lornevia.data.dicom
{
	public partial class DcmFileStorage
	{
		private partial class Query
		{
			/// <summary> Runs the query on the worker thread: the matches are reported to the
			/// issuer, then the end of the results (or the failure).
			/// </summary>
			public virtual void  execute(DcmDirReader dir)
			{
				this.dir = dir;
				try
				{
					dir.moveToRoot();
					if (!cancelled && matchRecord(fileStorage.context.getIndexModelRoot(), new DataSet(query.definition())) && !cancelled)
					{
						issuer.queryFinished();
					}
				}
				catch (java.lang.Exception e)
				{
					issuer.queryFail(e.getMessage());
				}
			}
			
			/// <summary> Range matching of dates and times (DA, TM, DT): a query value "from-to"
			/// matches record values from "from" up to and including "to"; either end may be
			/// left open.
			/// </summary>
			private bool matchDateTimeRange(DataAttribute query, DataAttribute value)
			{
				System.String v = value.getAt(0).ToString().Trim();
				for (int j = 0; j < query.size(); j++)
				{
					System.String q = query.getAt(j).ToString();
					int dash = q.IndexOf('-');
					if (dash < 0)
						continue;
					System.String from = q.Substring(0, dash).Trim();
					System.String to = q.Substring(dash + 1).Trim();
					if (from.Length > 0 && System.String.CompareOrdinal(v, from) < 0)
						continue;
					if (to.Length > 0 && System.String.CompareOrdinal(v.Length > to.Length ? v.Substring(0, to.Length) : v, to) > 0)
						continue;
					return true;
				}
				return false;
			}
		}
		
		private partial class IndexJob
		{
			/// <summary> Adds the file to the directory; a file that cannot be read yet is tried
			/// again later, up to five times.
			/// </summary>
			public virtual void  execute(DcmDirReader dir)
			{
				DcmDirWriter writer = (DcmDirWriter) dir;
				try
				{
					writer.beginUpdate();
					try
					{
						writer.addImage(fileName);
					}
					finally
					{
						writer.endUpdate();
					}
				}
				catch (java.lang.Exception e)
				{
					if (--retryCount > 0)
						fileStorage.worker.subscribe(this);
					else
						lornevia.util.Logger.getLogger("lornevia.data.dicom").error("Indexing " + fileName + " failed: " + e);
				}
			}
		}
		
		private partial class RemoveIndexJob
		{
			/// <summary> Removes the image record of the file (named "I" and its SOP instance
			/// UID) and the records left without children, and the file when asked.
			/// </summary>
			public virtual void  execute(DcmDirReader dir)
			{
				dirWriter = (DcmDirWriter) dir;
				try
				{
					System.String name = new java.io.File(fileName).getName();
					System.String sopInstanceUid = name.StartsWith("I") ? name.Substring(1) : name;
					dirWriter.beginUpdate();
					try
					{
						dirWriter.moveToRoot();
						if (moveToImageRecord(sopInstanceUid))
						{
							dirWriter.deleteCurrentRecord();
							dirWriter.moveToRoot();
							while (deleteRecordsWithoutChildren())
								dirWriter.moveToRoot();
						}
					}
					finally
					{
						dirWriter.endUpdate();
					}
					if (deleteFile)
						new java.io.File(fileName).delete();
					status = new java.lang.Boolean(true);
				}
				catch (java.lang.Exception e)
				{
					if (--retryCount > 0)
					{
						fileStorage.worker.subscribe(this);
						return ;
					}
					status = e;
				}
				complete();
			}
		}
		
		private partial class Worker
		{
			/// <summary> Executes the queued jobs one after another until closed.</summary>
			public virtual void  run()
			{
				while (!stop)
				{
					StorageJob job = null;
					lock(jobQueue)
					{
						if (jobQueue.size() == 0)
						{
							System.Threading.Monitor.Wait(jobQueue, 1000);
							continue;
						}
						job = (StorageJob) jobQueue.remove(0);
					}
					try
					{
						job.execute(dir);
					}
					catch (System.Exception e)
					{
						lornevia.util.Logger.getLogger("lornevia.data.dicom").error(e);
					}
				}
				dir.close();
			}
		}
	}
}
