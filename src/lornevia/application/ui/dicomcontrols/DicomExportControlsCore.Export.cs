using System;

using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.database;

namespace lornevia.application.ui.dicomcontrols
{
	public partial class DicomExportControlsCore
	{
		/// <summary>
		/// Opens the local image database (DbS at localhost:dbPort, root dbRoot) that the studies
		/// are exported from and sized in.
		/// </summary>
		public virtual void connectDataSource(String dbRoot, String dbPort)
		{
			Postmaster postmaster = (Postmaster) ((ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
			connection = new DatabaseConnection("localhost:" + dbPort, postmaster, dbRoot, (java.io.Reader) null);
			dbsExporter.connectDataSource(dbRoot, dbPort);
		}

		/// <summary>
		/// Queues the studies for export as part 10 files (with DICOMDIR) under the folder; each
		/// study counts as one item of the progress.
		/// </summary>
		public virtual void exportP10(Collection studyInfolist, String path)
		{
			netTransferAborted = false;
			for (Iterator it = studyInfolist.iterator(); it.hasNext(); )
			{
				ExportStudyInfo info = (ExportStudyInfo) it.next();
				dbsExporter.exportStudy(info.studyUID, path);
				totalP10Items++;
			}
		}

		/// <summary>
		/// Queues the studies for export into the temporary burn folder (cleared first) and then
		/// the burning of that folder to the medium in the drive.
		/// </summary>
		public virtual void burnP10(Collection studyInfolist, String tempFolder, String drive)
		{
			java.io.File temp = new java.io.File(tempFolder);
			if (temp.exists())
				DbsP10exporter.deepCleanFilder(tempFolder);
			else
				temp.mkdirs();
			exportP10(studyInfolist, tempFolder);
			dbsExporter.burn(tempFolder, drive);
			totalP10Items++;
		}

		/// <summary>
		/// Has the local node move the study of the navigator to the destination node (C-MOVE);
		/// the sub-operations count as the progress. Returns whether the transfer succeeded.
		/// </summary>
		public virtual bool transferToAE(DataSourceNavigator nav, String destAE)
		{
			netTransferAborted = false;
			AeExportHandler handler = new AeExportHandler(this);
			currentNetItems = 0;
			totalNetItems = ((DataSet) nav.dataEntity()).getIntAt(0x00201208, 0, 0);
			DbsAeExporter.transfer(dicomContext, nav, getLocalAETitle(), destAE, handler, new ProgressLogger(this, nav, destAE));
			totalNetItems = 0;
			return !netTransferAborted && String.Equals(errorString, getStringResource("TransferSuccessful"));
		}

		public partial class DbSizeCalculator
		{
			/// <summary>
			/// The bytes of a series in the database: the sizes of the part 10 files of its
			/// images, each found on its volume by its file id. 0 once aborted.
			/// </summary>
			private long calcSeriesSize(String seriesUid)
			{
				StringAttribute seriesUidAttr = new StringAttribute(ContextBroker.infospace().getAttributeDefinition(0x0020000E));
				seriesUidAttr.set(0, seriesUid);
				Schema.Table table = outer.connection.schema.table("Image");
				SelectCommand.Result images = new SelectCommand(table).select(seriesUidAttr);
				outer.connection.wait(images, 20000, false);

				long nbytes = 0;
				for (int i = 0; i < images.size() && !isAborted(); i++)
				{
					Record record = images.get(i);
					RetrieveCommand.Result values = new RetrieveCommand(table).add(FILE_ID_TAG).add(VOL_ID_TAG).retrieve(record);
					outer.connection.wait(values, 20000, false);
					StringAttribute fileId = (StringAttribute) values.values().get(ContextBroker.infospace().getAttributeDefinition(FILE_ID_TAG));
					StringAttribute volId = (StringAttribute) values.values().get(ContextBroker.infospace().getAttributeDefinition(VOL_ID_TAG));
					if (fileId == null || volId == null)
					{
						logger.warning("File id not found for an image of series " + seriesUid);
						continue;
					}
					String path = getP10VolumePath(volId.toDcmString());
					nbytes += new java.io.File(path + java.io.File.separator + fileId.toDcmString()).length();
				}
				return isAborted() ? 0 : nbytes;
			}
		}
	}
}
