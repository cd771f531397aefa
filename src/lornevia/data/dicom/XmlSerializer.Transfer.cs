using lornevia.data;
using lornevia.data.model;

namespace lornevia.data.dicom
{
	public partial class XmlSerializer
	{
		private const int BulkReferenceContainerTag = 0x200750A0;
		private const int BulkFileTag = 0x200750A2;
		private const int BulkTransferSyntaxUIDTag = 0x200750A3;

		/// <summary>
		/// Brings the name table of the DICOM infoset up to date, so that names of definitions
		/// made since it was last configured are known to the XML.
		/// </summary>
		private static void  init(Infospace infospace)
		{
			infospace.getInfosetByPrefix("dicom").reconfigure();
		}

		/// <summary>
		/// Adopts the data sets of a tree read from XML into the cluster. With referBulks, the
		/// pixel data references the writer put in place of the pixel data become deferred bulks
		/// of the files they name.
		/// </summary>
		private static void  transfer(DataCluster cluster, DataNode root, bool referBulks)
		{
			if (referBulks)
				referBulksOf(root, cluster.infospace());
			cluster.adoptDataNode(root);
		}

		private static void  referBulksOf(DataNode node, Infospace infospace)
		{
			DataSet set = node;
			if (set.contains(BulkReferenceContainerTag))
			{
				DataSet item = ((SequenceAttribute) set.get(BulkReferenceContainerTag)).get(0);
				System.String file = item.getStringAt(BulkFileTag, 0, null);
				if (file != null && !isHttpUrl(file))
				{
					set.remove(BulkReferenceContainerTag);
					Bulk bulk = new DcmDeferredBulk(file, item.getStringAt(BulkTransferSyntaxUIDTag, 0, null), node);
					set.set(DataCluster.createAttribute(infospace.getAttributeDefinition(Dicom.pixelData), bulk));
				}
			}
			for (int i = 0; i < node.children().size(); i++)
				referBulksOf((DataNode) node.children().get(i), infospace);
		}
	}
}
