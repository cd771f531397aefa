namespace lornevia.application.mirror.ui.tagbrowser
{
	using Aga.Controls.Tree;

	public partial class TreeModel
	{
		/// <summary>
		/// Writes the tree as it is on show (view, grouping and filter of the model), one entry a
		/// line, indented by a tab per level: datasets by name, attributes as tag, name and value
		/// separated by tabs; UTF-8. False when the stream fails.
		/// </summary>
		public virtual bool saveToStream(java.io.OutputStream os)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			writeChildren(text, new System.Collections.ArrayList(), "");
			try
			{
				os.write((sbyte[]) (System.Array) System.Text.Encoding.UTF8.GetBytes(text.ToString()));
				os.flush();
				return true;
			}
			catch (java.io.IOException)
			{
				return false;
			}
		}

		private void writeChildren(System.Text.StringBuilder text, System.Collections.ArrayList path, string indent)
		{
			foreach (object child in GetChildren(path.Count == 0 ? TreePath.Empty : new TreePath(path.ToArray())))
			{
				if (child is AttributeNode)
				{
					AttributeNode node = (AttributeNode) child;
					text.Append(indent).Append(node.tag).Append('\t').Append(node.name).Append('\t').Append(node.value).Append("\r\n");
				}
				else
					text.Append(indent).Append(((DataSetNode) child).name).Append("\r\n");
				path.Add(child);
				writeChildren(text, path, indent + "\t");
				path.RemoveAt(path.Count - 1);
			}
		}
	}
}
