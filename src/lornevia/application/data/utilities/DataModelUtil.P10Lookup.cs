using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;

namespace lornevia.application.data.utilities
{
	public sealed partial class DataModelUtil
	{
		/// <summary>
		/// Looks each tag up as getAttributeFromImage does; the tags the loaded data lacks are read
		/// from the image's P10 file (through the context given, when not null). The file is read
		/// once per image and kept with it. A tag found nowhere gives null in its place.
		/// </summary>
		public static DataAttribute[] getAttributeFromImageOrP10(DataNode image, int[] tags, DicomContext context)
		{
			DataAttribute[] values = new DataAttribute[tags.Length];
			DataNode p10 = null;
			for (int i = 0; i < tags.Length; i++)
			{
				values[i] = getAttributeFromImage(image, tags[i]);
				if (values[i] == null)
				{
					if (p10 == null)
					{
						p10 = getP10Image(image, context);
					}
					if (p10 != null)
					{
						values[i] = getAttributeFromImage(p10, tags[i]);
					}
				}
			}
			return values;
		}

		/// <summary>
		/// The image as read from its P10 file, with its series, study and patient; null when the
		/// image has no file or the file holds no image.
		/// </summary>
		private static DataNode getP10Image(DataNode image, DicomContext context)
		{
			DataSet.ContextAspects aspects = image.aspects(p10LookupContext);
			DataNode p10 = (DataNode) aspects.get(P10IMAGE);
			if (p10 == null)
			{
				string fileName = getP10FileName(image);
				if (fileName.Length == 0)
				{
					return null;
				}
				DataCluster cluster = new DataClusterRelaxed(lornevia.core.ContextBroker.infospace());
				DcmNavigator.DicomReader reader = useChannelReader ? new DcmNavigator.DicomReaderChannel() : new DcmNavigator.DicomReaderDcm();
				if (context != null)
				{
					reader.setDicomContext(context);
				}
				reader.read(cluster, fileName);
				java.util.Iterator content = cluster.content().iterator();
				if (!content.hasNext())
				{
					return null;
				}
				p10 = (DataNode) content.next();
				aspects.set(P10IMAGE, p10);
			}
			return p10;
		}
	}
}
