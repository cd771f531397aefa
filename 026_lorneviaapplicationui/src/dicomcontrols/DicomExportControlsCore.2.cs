using System;

using java.util;
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit.database;

namespace lornevia.application.ui.dicomcontrols
{
	public partial class DicomExportControlsCore
	{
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
				long returnValue = isAborted() ? 0 : nbytes;
				return returnValue;
			}
		}
	}
}
