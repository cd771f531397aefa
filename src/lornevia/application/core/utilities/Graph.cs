namespace lornevia.application.core.utilities
{
	using System;
	
	/// <summary> This class is a simple implementation of the Graph theory.
	/// 
	/// <p><strong>Implementation</strong><br>
	/// Implementation consists of 2 clases(Node and link). The Graph(this class)
	/// represents an undirected graph placing nodes at their position.
	/// 
	/// </summary>
	public partial class Graph
	{
		/// <summary> A HashMap containing all the nodes in the graph!
		/// 
		/// </summary>
		public java.util.Map nodes;
		
		/// <summary> Creates a new instance of <code>Graph</code>.
		/// 
		/// </summary>
		public Graph()
		{
			this.nodes = new java.util.HashMap();
		}
		
		/// <summary> Clears all the nodes in the Graph</summary>
		public virtual void  clear()
		{
			this.nodes.clear();
		}
		
		/// <summary> Adds a new node with a specific name to the graph.
		/// 
		/// </summary>
		/// <param name="name">the name of the node
		/// </param>
		public virtual void  addNode(System.String name)
		{
			if (!this.nodes.containsKey(name))
			{
				// Adding an existing name is ignored, so the node and its links are kept.
				this.nodes.put(name, new Node(this, name));
			}
		}
		
		/// <summary> Removes a node with a specific name from the graph.
		/// 
		/// </summary>
		/// <param name="name">the name of the node
		/// </param>
		public virtual void  removeNode(System.String name)
		{
			if (this.nodes.containsKey(name))
			{
				// Links pointing at the removed node stay in its neighbours' maps; search skips
				// such names because they are no longer keys here.
				this.nodes.remove(name);
			}
		}
		
		/// <summary> Adds a new link between two nodes!
		/// 
		/// </summary>
		/// <param name="nodeA">a node
		/// </param>
		/// <param name="nodeB">another node
		/// </param>
		public virtual void  addEdge(System.String nodeA, System.String nodeB, int linktype)
		{
			if (this.nodes.containsKey(nodeA) && this.nodes.containsKey(nodeB))
			{
				Node a = (Node) this.nodes.get(nodeA);
				// Removing first replaces any earlier link between the pair, so a second call
				// changes the link type instead of keeping both.
				a.RemoveNeighbour(nodeB);
				a.AddNeighbour(nodeB, linktype);
				
				// The far end stores the mirrored type: an Outgoing link from A is Incoming at B,
				// while Bidirecional stays as is.
				if (linktype == Graph.LinkType.Incoming)
					linktype = Graph.LinkType.Outgoing;
				else if (linktype == Graph.LinkType.Outgoing)
					linktype = Graph.LinkType.Incoming;

				a = (Node) this.nodes.get(nodeB);
				a.RemoveNeighbour(nodeA);
				a.AddNeighbour(nodeA, linktype);
			}
		}
		
		/// <summary> Removes a link between two nodes!
		/// 
		/// </summary>
		/// <param name="nodeA">a node
		/// </param>
		/// <param name="nodeB">another node
		/// </param>
		public virtual void  removeEdge(System.String nodeA, System.String nodeB)
		{
			if (this.nodes.containsKey(nodeA) && this.nodes.containsKey(nodeB))
			{
				Node a = (Node) this.nodes.get(nodeA);
				a.RemoveNeighbour(nodeB);
				a = (Node) this.nodes.get(nodeB);
				a.RemoveNeighbour(nodeA);
			}
		}
		
		public virtual java.util.Map getNodes()
		{
			return this.nodes;
		}
		
		public virtual java.util.List getPath(System.String startNode, System.String goalNode, bool ignoreDirection)
		{
			return search(startNode, goalNode, ignoreDirection, false);
		}
		
		public virtual java.util.List getPathExt(System.String startNode, System.String goalNode, bool ignoreDirection)
		{
			return search(startNode, goalNode, ignoreDirection, true);
		}
		
		private java.util.List search(System.String startNode, System.String goalNode, bool ignoreDirection, bool extInfo)
		{
			if (!this.nodes.containsKey(startNode))
			{
				return null;
			}
			
			// Breadth-first search: the open list is a FIFO queue, so the first path found has the
			// fewest hops.
			java.util.LinkedList closeList = new java.util.LinkedList();
			java.util.LinkedList openList = new java.util.LinkedList();
			
			openList.add(startNode);
			((Node) this.nodes.get(startNode)).PathParent = null;
			
			while (!openList.isEmpty())
			{
				System.String currentNode = (System.String) openList.removeFirst();
				
				if (currentNode.Equals(goalNode))
				{
					// path found
					if (!extInfo)
						return constructPath(goalNode);
					else
						return constructPathExt(goalNode);
				}
				
				closeList.add(currentNode);
				
				java.util.Iterator arc = ((Node) this.nodes.get(currentNode)).Neighbours.entrySet().iterator();
				//while not all neigbours visited
				while (arc.hasNext())
				{
					java.util.Map.Entry me = (java.util.Map.Entry) arc.next();
					System.String neighbourName = (System.String) me.getKey();
					if (!closeList.contains(neighbourName))
					{
						if (!openList.contains(neighbourName))
						{
							// Unless direction is ignored, a link recorded as Incoming on the
							// current node cannot be followed out of it.
							if ( ignoreDirection || (((Neighbour)me.getValue()).LinkType != LinkType.Incoming))
							{
								if (this.nodes.containsKey(neighbourName))
								{
									((Node) this.nodes.get(neighbourName)).PathParent = currentNode;
									openList.add(neighbourName);
								}
							}
						}
					}
				}
			}
			
			// no path
			return null;
		}
		
		/// <summary>
		/// Walks parent links back from the goal and prepends each name; the start node itself is
		/// not included, and a goal equal to the start gives an empty list.
		/// </summary>
		private java.util.List constructPath(System.String startNode)
		{
			java.util.LinkedList path = new java.util.LinkedList();
			
			System.String nextNode = startNode;
			while (this.nodes.containsKey(nextNode))
			{
				System.String parentName = ((Node) this.nodes.get(nextNode)).PathParent;
				if (parentName == null)
					break;
				path.addFirst(nextNode);
				nextNode = parentName;
			}
			
			return path;
		}
		
		
		//-----------------------------------------------------------------------
		//-- Inner Classes ------------------------------------------------------
		//-----------------------------------------------------------------------
		
		/// <summary> This class represents a node in the graph.
		/// 
		/// </summary>
		public sealed class Node
		{
			public System.String Name
			{
				// -- Get methods ----------------------------------------------
				
				get
				{
					return name;
				}
				
			}
			public java.util.Map Neighbours
			{
				get
				{
					return neighbours;
				}
				
			}
			public System.String PathParent
			{
				get
				{
					return pathParent;
				}
				
				// -- Set methods ----------------------------------------------
				
				set
				{
					pathParent = value;
				}
				
			}
			private System.String name;
			private java.util.Map neighbours;
			private System.String pathParent;
			
			/// <summary> Creates a new instance of <code>Node</code>.
			/// 
			/// </summary>
			/// <param name="name">the name of the node the instance will represent
			/// </param>
			public Node(Graph enclosingInstance, System.String name)
			{
				InitBlock(enclosingInstance);
				this.name = name;
				this.neighbours = new java.util.HashMap();
			}
			
			private void  InitBlock(Graph enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			/// <summary> Add a neighbour to this node.
			/// 
			/// </summary>
			/// <param name="name">the name of the neighbour to be added
			/// </param>
			public void  AddNeighbour(System.String name, int linktype)
			{
				// put replaces any existing entry for the same neighbour name.
				this.neighbours.put(name, new Neighbour(this.enclosingInstance, name, linktype));
			}
			
			/// <summary> Remove a neighbour from the node.
			/// 
			/// </summary>
			/// <param name="name">the name of the leighbour to remove
			/// </param>
			public void  RemoveNeighbour(System.String name)
			{
				if (this.neighbours.containsKey(name))
				{
					this.neighbours.remove(name);
				}
			}
			private Graph enclosingInstance;
		}
		
		/// <summary> This class represents a link between two nodes
		/// 
		/// </summary>
		public sealed class Neighbour
		{
			public System.String Name
			{
				// -- Get methods ----------------------------------------------
				
				get
				{
					return nodename;
				}
				
			}
			public int LinkType
			{
				get
				{
					return linktype;
				}
				
			}
			private System.String nodename;
			private int linktype;
			
			/// <summary> Creates a new instance of <code>Neighbour</code>.<br>
			/// 
			/// </summary>
			/// <param name="name">the name of the neighbour the instance will represent
			/// </param>
			/// <param name="linktype">the type of the link
			/// </param>
			public Neighbour(Graph enclosingInstance, System.String name, int linktype)
			{
				InitBlock(enclosingInstance);
				this.nodename = name;
				this.linktype = linktype;
			}
			
			private void  InitBlock(Graph enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			private Graph enclosingInstance;
		}

		/// <summary>
		/// defintion of the link types
		/// </summary>
		public sealed class LinkType
		{
			// Represents a bidirectional link
			public const int Bidirecional = 0;
			// Represents an incoming link
			public const int Incoming = 1;
			// Represents an outgoing link
			public const int Outgoing = 2;
		}
	}
}
