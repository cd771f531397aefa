namespace lornevia.application.mirror.ui.tagbrowser
{
    /**
     * Utility class for building trees from the hierarchical grouping fields in DICOM files.
     */
    public class TreeBuilder
    {
        /// <summary>
        /// The private constructor stops instances from being created.
        /// </summary>
        private TreeBuilder() {}

        /// <summary>
        /// A detached copy of the patient/study/series/image chain above a node (the node and each
        /// of its parents, with their own attributes but none of their other children); pixel
        /// data and other bulk values only when withBulk is set. Returns the copy of the topmost
        /// node (the tag browser's source, which it walks down) when toRoot is set, otherwise the
        /// copy of the node itself. Null for a null node.
        /// </summary>
        public static lornevia.data.model.DataNode extractPSSITree(lornevia.data.model.DataNode node, bool withBulk, bool toRoot) {
            lornevia.data.model.DataNode child = null, first = null;
            for (lornevia.data.model.DataNode n = node; n != null; n = n.getParent()) {
                lornevia.data.model.DataSet source = n;
                lornevia.data.model.DataNode copy = (lornevia.data.model.DataNode) lornevia.core.ContextBroker.infospace().createDataSet(source.name());
                int[] tags = source.tags();
                for (int i = 0; i < tags.Length; i++) {
                    lornevia.data.model.DataAttribute attribute = source.get(tags[i]);
                    if (attribute.toArray() is lornevia.data.model.DataNode[]
                        || (!withBulk && attribute is lornevia.data.model.BulkAttribute))
                        continue;
                    copy.set((lornevia.data.model.DataAttribute) attribute.copy());
                }
                if (child != null)
                    child.setParent(copy);
                child = copy;
                if (first == null)
                    first = copy;
            }
            return toRoot ? child : first;
        }
    }
}
