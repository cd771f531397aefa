namespace lornevia.application.ui.tagbrowser
{
	/// <summary>
	/// Utility methods for constructing trees for TagBrowserDialog.
	/// </summary>
	/// <see cref="TagBrowser"/>
	public class TreeBuilder {
		/// <summary>
		/// Private constructor: the class only holds static helpers and is not meant to be
		/// instantiated.
		/// </summary>
		private TreeBuilder() {}

		/// <summary>
		/// A detached copy of the patient/study/series/image chain above a node (the node and each
		/// of its parents, with their own attributes but none of their other children), topmost
		/// first; pixel data and other bulk values only when withBulk is set. Null for a null node.
		/// </summary>
		public static lornevia.data.model.DataNode extractPSSITree(lornevia.data.model.DataNode node, bool withBulk) {
			lornevia.data.model.DataNode child = null;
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
			}
			return child;
		}
	}
}
