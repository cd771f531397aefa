using com.ms.vjsharp.lang;
using java.util;
using lornevia.data.model;
using lornevia.xml;
using System;

namespace lornevia.data
{
    public partial class C4XmlWriter
    {
        /// <summary>The C4 node each C4 node is written within.</summary>
        private static Map newParentMap()
        {
            Map map = new HashMap();
            map.put("FRAME", "IMAGE");
            map.put("IMAGE", "SERIES");
            map.put("PRESENTATION", "SERIES");
            map.put("DOCUMENT", "SERIES");
            map.put("WAVEFORM", "SERIES");
            map.put("RTSTRUCTURESET", "SERIES");
            map.put("SERIES", "STUDY");
            map.put("STUDY", "PATIENT");
            map.put("PATIENT", "PATIENTS");
            return map;
        }

        /// <summary>
        /// Writes bulk data as a reference attribute: a mapped file region as a raw data
        /// reference with its offset, length and transfer syntax, a file of its own as a DICOM
        /// file reference, a bulk that knows its URI as that URI. Any other bulk is left out.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        private void writeBulkAttribute(XmlWriter writer, int tag, Bulk bulk)
        {
            String reference = null;
            if (bulk is UriReferent)
            {
                reference = ((UriReferent) bulk).getUri();
            }
            else if (bulk is BulkMapping)
            {
                BulkMapping mapping = (BulkMapping) bulk;
                Map param = new HashMap();
                param.put(DataReference.Parameter.OFFSET, java.lang.Integer.toString(mapping.getOffset()));
                param.put(DataReference.Parameter.LENGTH, java.lang.Integer.toString(mapping.getLength()));
                param.put(DataReference.Parameter.TSC, mapping.getTransferSyntax());
                reference = DataReference.build(DataReference.Type.APPLICATION_RAW, DataReference.Scheme.SHM, StringImpl.replace(mapping.getFileName(), '\\', '/'), param);
            }
            else if (bulk is BulkStreaming)
            {
                reference = DataReference.build(DataReference.Type.APPLICATION_DICOM, DataReference.Scheme.FILE, StringImpl.replace(((BulkStreaming) bulk).getFileName(), '\\', '/'));
            }
            else if (bulk is DeferredBulk)
            {
                reference = DataReference.build(DataReference.Type.APPLICATION_DICOM, DataReference.Scheme.FILE, StringImpl.replace(((DeferredBulk) bulk).getFileName(), '\\', '/'));
            }
            if (reference == null)
                return ;
            writer.writeAttributeString(translateTag(tag, true), reference);
            attributes.put(new java.lang.Integer(tag), reference);
        }

        public partial class NodeWritingVisitor
        {
            /// <summary>Path depths of the elements this visitor has open.</summary>
            private readonly Stack open = new Stack();

            /// <summary>Whether the node whose attributes come next was written.</summary>
            private bool writing;

            /// <summary>
            /// Writes the anchor and its subtree as the traversal reaches them: a node opens its
            /// element after closing those of the nodes it does not lie within, its attributes
            /// follow. Items of sequences are written with their sequence, not visited.
            /// </summary>
            public virtual Object handle(DataEntity entity, Object relay, List path)
            {
                XmlWriter writer = (XmlWriter) relay;
                if (entity is DataNode)
                {
                    int depth = path.size();
                    if (depth == 0)
                        open.clear();
                    while (!open.empty() && ((java.lang.Integer) open.peek()).intValue() >= depth)
                    {
                        writer.writeEndElement();
                        open.pop();
                    }
                    DataNode node = (DataNode) entity;
                    writing = outer.translateNode(node) != null;
                    if (writing)
                    {
                        outer.writeStartElementChecked(writer, node);
                        open.push(new java.lang.Integer(depth));
                    }
                    return null;
                }
                if (entity is DataAttribute)
                {
                    if (writing)
                        outer.writeAttributeChecked(writer, (DataAttribute) entity);
                    return null;
                }
                return DataEntity.Backtrack;
            }
        }
    }
}
