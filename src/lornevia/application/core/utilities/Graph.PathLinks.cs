namespace lornevia.application.core.utilities
{
	public partial class Graph
	{
		/// <summary>
		/// Same walk as constructPath, but each step is the Neighbour link taken from the previous
		/// node, so the caller sees the link type of every hop as well as the node name.
		/// </summary>
		private java.util.List constructPathExt(System.String startNode)
		{
			java.util.LinkedList path = new java.util.LinkedList();
			
			System.String nextNode = startNode;
			while (this.nodes.containsKey(nextNode))
			{
				System.String parentName = ((Node) this.nodes.get(nextNode)).PathParent;
				if (parentName == null)
					break;
				path.addFirst(((Node) this.nodes.get(parentName)).Neighbours.get(nextNode));
				nextNode = parentName;
			}
			
			return path;
		}
	}
}
