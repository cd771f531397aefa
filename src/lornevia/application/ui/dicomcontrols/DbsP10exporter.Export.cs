namespace lornevia.application.ui.dicomcontrols
{
	using System;
	using java.util;
	using lornevia.toolkit.database;

	public partial class DbsP10exporter
	{
		/// <summary>Opens the local image database (DbS at localhost:dbPort, root dbRoot) that the records are exported from.</summary>
		public virtual void  connectDataSource(System.String dbRoot, System.String dbPort)
		{
			connection = new DatabaseConnection("localhost:" + dbPort, master, dbRoot, (java.io.Reader) null);
		}

		/// <summary>
		/// Loads the burner proxy library (CDBurnerProxy) from the toolkit folder, once; a failure
		/// is only logged, and the burner calls fail later.
		/// </summary>
		private static void  loadNativeLibrary()
		{
			try
			{
				lornevia.util.Platform.loadLibrary(libName);
			}
			catch (System.Exception e)
			{
				lornevia.application.core.utilities.Log.getLogger(java.lang.Class.FromType(typeof(DbsP10exporter)).getName()).warning("Could not load " + libName + " (" + e.Message + ").");
			}
		}

		/// <summary>A medium is empty when its root folder holds nothing.</summary>
		private static bool isMediaEmpty(System.String destFolder)
		{
			System.String[] list = new java.io.File(destFolder).list();
			return list == null || list.Length == 0;
		}

		private partial class ExportRunnable
		{
			/// <summary>
			/// Runs the job at the head of the queue: a burn writes its folder (with the extra
			/// files) to the medium; any other job exports its records from the database as part
			/// 10 files under the job's folder, with their DICOMDIR.
			/// </summary>
			public virtual void  run()
			{
				ExportJob job;
				lock (enclosingInstance.exportQueue)
				{
					if (enclosingInstance.exportQueue.isEmpty())
						return ;
					job = (ExportJob) enclosingInstance.exportQueue.remove(0);
				}
				if (job.getJobType() == ExportType.BURN)
				{
					if (enclosingInstance.extraFilesToBurn != null)
						copyFiles(enclosingInstance.extraFilesToBurn, job.getPath());
					enclosingInstance.burnMedia(job.getPath(), job.getRecordID());
					return ;
				}
				enclosingInstance.statusText = getStringResource("ExportingRecords");
				ExportHandler handler = new ExportHandler(enclosingInstance, job.getPath());
				try
				{
					lornevia.data.dbs.DbsExporter exporter = new lornevia.data.dbs.DbsExporter(enclosingInstance.connection, handler);
					lornevia.util.AsyncResult result;
					if (job.getJobType() == ExportType.PATIENT)
						result = exporter.exportPatient(job.getRecordID(), job.getPath());
					else if (job.getJobType() == ExportType.STUDY)
						result = exporter.exportStudy(job.getRecordID(), job.getPath());
					else
						result = exporter.exportSeries(job.getRecordID(), job.getPath());
					enclosingInstance.connection.wait(result, - 1, false);
					if (result.state() is java.lang.Exception)
					{
						enclosingInstance.statusText = getStringResource("Error") + ": " + ((java.lang.Exception) result.state()).getMessage();
						enclosingInstance.logger.error("Export of " + job.getRecordID() + " failed: " + result.state());
					}
					else
					{
						enclosingInstance.statusText = getStringResource("ExportCompleted");
					}
				}
				catch (System.Exception e)
				{
					enclosingInstance.statusText = getStringResource("Error") + ": " + e.Message;
					enclosingInstance.logger.error("Export of " + job.getRecordID() + " failed: " + e.Message);
				}
				finally
				{
					handler.close();
				}
			}
		}
	}
}
