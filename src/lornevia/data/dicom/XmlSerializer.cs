/*
 * Reads XML into a data cluster and writes a data node as XML. write runs the nested Serializer,
 * which climbs from the start node to its topmost element ancestor and then writes downward along
 * that chain only, so the ancestors appear without their other children. Bulk attributes are
 * written as a reference item naming their file instead of their data.
 */
using System;
using System.Collections;
using lornevia.xml;
using lornevia.xml.xpath;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.data.dicom
{
	
	public partial class XmlSerializer
	{
		
		private class Serializer:DataNavigator
		{
			private const int PixelDataTag = 0x7FE00010;
			private const int BulkReferenceContainerTag = 0x200750A0;
			private const int BulkReferenceContentTag = 0x200750A1;
			private const int BulkFileTag = 0x200750A2;
			private const int BulkTransferSyntaxUIDTag = 0x200750A3;
			private const int BulkOffsetTag = 0x200750A4;
			private const int BulkLengthTag = 0x200750A5;
			
			private ArrayList path;
			private int cursor;
			
			/// <summary>
			/// Records the start node and each element ancestor in path, with the start node at
			/// index 0; the navigator is left above them, so writing begins at the top of that
			/// chain.
			/// </summary>
			public Serializer(DataNode node):base(node)
			{
				path = new ArrayList();
				do 
				{
					path.Add(dataEntity());
				}
				while (moveToParent() && nodeType() == XPathNodeType.Element);
				cursor = path.Count;
			}

            public virtual void write(java.io.Writer writer)
			{
				XmlWriter xw = new XmlWriter(writer);
                xw.setIndentation(2);
				writeInnerXml(xw);
			}

			public override void  writeInnerXml(XmlWriter writer)
			{
				DataEntity data = dataEntity();
				if (data is DataNode)
				{
					// While cursor is above 0, only the recorded ancestor for this depth is
					// written; e.g. with path [N, P], P's other children fail the check against
					// path[0] and are skipped. Decrementing before descending and restoring
					// afterwards keeps cursor right for the next sibling.
					if (cursor > 0 && data != path[cursor - 1])
						return ;
					cursor--;
					base.writeInnerXml(writer);
					cursor++;
				}
				else if (data is DataAttribute)
				{
					if (((DataAttribute) data).isDBNull())
						return ;
					if (data is BulkAttribute)
						writeBulkInnerXml(writer, (BulkAttribute) data);
					else
						base.writeInnerXml(writer);
				}
				else
					base.writeInnerXml(writer);
			}

			private void  writeBulkInnerXml(XmlWriter writer, BulkAttribute batt)
			{
				// Only the first bulk is described; a mapping keeps offset and length only when
				// length is non-zero, and any other bulk type or a missing file name writes
				// nothing.
				if (batt.size() < 1)
					return ;
				Bulk bulk = batt.get(0);
				if (bulk == null)
					return ;
				System.String file = null;
				System.String tsuid = null;
				int offs = 0;
				int length = 0;
				if (bulk is DeferredBulk)
				{
					file = ((DeferredBulk) bulk).getFileName();
				}
				else if (bulk is BulkMapping)
				{
					BulkMapping bulkMapping = (BulkMapping) bulk;
					file = bulkMapping.getFileName();
					tsuid = bulkMapping.getTransferSyntax();
					offs = bulkMapping.getOffset();
					length = bulkMapping.getLength();
				}
				else if (bulk is BulkStreaming)
				{
					BulkStreaming bulkStreaming = (BulkStreaming) bulk;
					file = bulkStreaming.getFileName();
					tsuid = bulkStreaming.getTransferSyntax();
				}
				else
					return ;
				if (file == null)
					return ;
				DataSet item = lornevia.core.ContextBroker.infospace().createDataSet(Dicom.BulkReference);
				item.add(BulkFileTag, file);
				if (tsuid != null)
					item.add(BulkTransferSyntaxUIDTag, tsuid);
				if (length != 0)
				{
					item.add(BulkOffsetTag, offs);
					item.add(BulkLengthTag, length);
				}
                // Pixel data gets the container sequence tag, and every other bulk attribute gets
                // the content tag.
                System.Int32 seqTag = batt.tag() != PixelDataTag ? BulkReferenceContentTag : BulkReferenceContainerTag;
				SequenceAttribute seqAttr = (SequenceAttribute) lornevia.core.ContextBroker.infospace().createDataAttribute(seqTag);
				seqAttr.set(item);
				DataNavigator nav = seqAttr.navigator();
				nav.writeInnerXml(writer);
			}
		}
		
		public static void  read(DataCluster cluster, java.io.Reader reader)
		{
			read(cluster, reader, false);
		}
		
		public static void  read(DataCluster cluster, java.io.Reader reader, bool referBulks)
		{
			init(cluster.infospace());
			transfer(cluster, (DataNode) DataEntity.fromReader(reader, cluster.infospace()), referBulks);
		}
		
		public static void  write(DataNode node, java.io.Writer writer)
		{
			init(node.infospace());
			new Serializer(node).write(writer);
		}
		
		private static bool isHttpUrl(System.String file)
		{
			return file.StartsWith("http://") || file.StartsWith("https://") || file.StartsWith("httpd://");
		}
	}
}
