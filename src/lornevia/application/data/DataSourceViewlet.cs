#region Imports

using System;

using java.util;
using com.ms.vjsharp.lang;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.core;

#endregion //Imports

namespace lornevia.application.data
{
	/// <summary>
	/// A filtered view over the infospace tree. A node is a member when it is in nodeList; the SOP
	/// maps index the members that carry SOPs.
	/// </summary>
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/Clearable;")]
	public class DataSourceViewlet:DataSource, Clearable
	{
		private Infospace infospaceInstance = null;
		
        /// <summary>
        /// This object contains an ordered list of nodes that
        /// are members of this viewlet.  Least deep nodes are first.
        /// </summary>
        private ArrayList topLevelNodeList;
        
        /// <summary>
        /// This object contains an ordered list of nodes that
        /// are members of this viewlet.  Least deep nodes are first.
        /// </summary>
        private ArrayList nodeList;
		
		/// <summary> A map of sops to content corresponding to this viewlet.</summary>
		private Map contentSopMap;
		
		/// <summary> A map of sops to dicom sop corresponding to this viewlet.</summary>
		private Map dicomSopMap;
		
		private readonly DataSetDefinition rootDef;
		private readonly DataSetDefinition seriesDef;
		private readonly DataSetDefinition imageDef;
		private readonly DataSetDefinition frameDef;
		
        /// <summary>
        /// Constructor
        /// Uses default Infospace
        /// </summary>
		public DataSourceViewlet()
		{
			// commonInitialize must run before the definition lookups, because the lists and maps
			// must exist before any later call uses them.
			infospaceInstance = ContextBroker.infospace();
			this.commonInitialize();
            rootDef = infospaceInstance.getDataSetDefinition(Dicom.Root);
            frameDef = infospaceInstance.getDataSetDefinition(Dicom.Frame);
            imageDef = infospaceInstance.getDataSetDefinition(Dicom.Image);
            seriesDef = infospaceInstance.getDataSetDefinition(Dicom.Series);
		} //method lornevia.application.data.DataSourceViewlet
		
        /// <summary>
        /// Constructor
        /// Uses a named Infospace
        /// </summary>
		public DataSourceViewlet(Infospace inInfospace)
		{
			infospaceInstance = inInfospace;
			this.commonInitialize();
            rootDef = infospaceInstance.getDataSetDefinition(Dicom.Root);
            frameDef = infospaceInstance.getDataSetDefinition(Dicom.Frame);
            imageDef = infospaceInstance.getDataSetDefinition(Dicom.Image);
            seriesDef = infospaceInstance.getDataSetDefinition(Dicom.Series);
		} //method lornevia.application.data.DataSourceViewlet
		
        /// <summary>
        /// Shared by all constructors
        /// </summary>
		private void  commonInitialize()
		{
			topLevelNodeList = new ArrayList();
			nodeList = new ArrayList();
			contentSopMap = new HashMap();
			dicomSopMap = new HashMap();
		} //method commonInitialize
		
        /// <summary>
        /// Return the infospace
        /// @returns the infospace
        /// </summary>
		public override Infospace infospace()
		{
			return infospaceInstance;
		} //method infospace
		
        /// <summary>
        /// @returns the member of this viewlet with the specified top most sop
        /// </summary>
		public override DataNode sopInstance(SopReference reference)
		{
			// Frames are stored under their parent image with frame number 0, so a lookup with
			// (sop, 0) returns the image node.
			return (DataNode) dicomSopMap.get(reference);
		} //method sopInstance
		
        /// <summary>
        /// Get the presentable content of this viewlet.
        /// @returns a Collection of the DataNodes holding presentable content.
        /// </summary>
		public override Collection content()
		{
			return java.util.Collections.unmodifiableCollection(contentSopMap.values());
		} //method content
		
        /// <summary>
        /// Get the dicom content of this viewlet.
        /// @returns a Collection containing DataNodes that are members of this viewlet.
        /// </summary>
		public override Collection dicomContent()
		{
			return java.util.Collections.unmodifiableCollection(dicomSopMap.values());
		} //method dicomContent
		
        /// <summary>
        /// Get the children of a DataNode, but test for membership in this viewlet.
        /// @param node the node whose children we want to retrieve
        /// @returns a Collection containing nodes that are members of this viewlet,
        /// and are children of the specified node.
        /// </summary>
		public override Collection children(DataNode node)
		{
			// Keeps the tree order of node.children() but drops anything not in this viewlet. Each
			// contains check is a linear scan.
			List unfiltered = node.children();
			ArrayList filtered = new ArrayList();
			Iterator iter = unfiltered.iterator();
			
			while (iter.hasNext())
			{
				System.Object o = iter.next();
				if (nodeList.contains(o))
				{
					filtered.add(o);
				}
			}
			return filtered;
		} //method children
		
        /// <summary>
        /// Get all DataNodes within the current viewlet
        /// @returns a Collection containing all Nodes that are members of this viewlet.
        /// </summary>
		public override Collection members()
		{
			return java.util.Collections.unmodifiableCollection(nodeList);
		} //method members
		
        /// <summary>
        /// Get all the DataNodes corresponding to the specified definition
        /// @returns a Collection of all the nodes that correspond to the specified definition. 
        /// </summary>
		public override Collection members(DataSetDefinition def)
		{
			ArrayList matching = new ArrayList();
			Iterator iter = nodeList.iterator();
			while (iter.hasNext())
			{
				DataNode node = (DataNode) iter.next();
				// isDerivedFrom also matches subtypes of def, not just exact instances.
				if (node.definition().isDerivedFrom(def))
				{
					matching.add(node);
				}
			}
			return java.util.Collections.unmodifiableCollection(matching);
		} //method members
		
        /// <summary>
        /// Add a node to the current viewlet
        /// </summary>
		public virtual void  addNode(DataNode inNode)
		{
			// A node that is already a member is ignored, so no event is raised twice.
			if (nodeList.contains(inNode))return ;
			SopReference sop = this.extractSopReference(inNode);
			if (sop.isValid())
			{
				DataSetDefinition def = inNode.definition();
				
				// Only images and frames count as presentable content. The first node for a SOP
				// wins and later ones are not stored.
				if (def == imageDef || def == frameDef)
				{
					if (!contentSopMap.containsKey(sop))
					{
						contentSopMap.put(sop, inNode);
					}
				}
				
				// A frame's DICOM entry is its parent image, keyed by SOP with frame 0, so
				// dicomContent lists images rather than frames.
				if (def == frameDef)
				{
					SopReference trueSop = new SopReference(sop.sopInstance, 0);
					dicomSopMap.put(trueSop, inNode.getParent());
				}
				else
				{
					dicomSopMap.put(sop, inNode);
				}
			}
			nodeList.add(inNode);
			{
				DataNode parent;
				// Adds every ancestor below the root as a member. An ancestor whose parent is the
				// root, or has no parent, is recorded as top level.
				for (parent = inNode.getParent(); parent != null && parent.definition() != rootDef; parent = parent.getParent())
				{
					if (!nodeList.contains(parent))
					{
						nodeList.add(parent);
					}
					DataNode grandparent = parent.getParent();
					if (grandparent == null || grandparent.definition() == rootDef)
					{
						if (!topLevelNodeList.contains(parent))
						{
							topLevelNodeList.add(parent);
						}
					}
				}
			}
			// Record the change before raising, so listeners see this addition.
			this.recordChange(StateTransition.Added, inNode);
			this.raise();
		} //method addNode
		
        /// <summary>
        /// Test to see if the viewlet contains a node.
        /// @returns true if the viewlet has the node, false otherwise.
        /// </summary>
		public virtual bool containsNode(DataNode inNode)
		{
			return nodeList.contains(inNode);
		} //method containsNode
		
        /// <summary>
        /// Remove a node from the current viewlet
        /// </summary>
		public virtual DataNode removeNode(DataNode inNode)
		{
			SopReference sop = this.extractSopReference(inNode);
			if (sop.isValid())
			{
				dicomSopMap.remove(sop);
				contentSopMap.remove(sop);
			}
			DataNode result = null;
			{
				// Descendants are found through children(), so only those that are still members
				// are unlinked.
				Iterator iter = this.getAllChildren(inNode).iterator();
				
				while (iter.hasNext())
				{
					DataNode node = (DataNode) iter.next();
					nodeList.remove(node);
					SopReference childSop = this.extractSopReference(node);
					dicomSopMap.remove(childSop);
					contentSopMap.remove(childSop);
				}
			}
			if (nodeList.remove(inNode))
			{
				result = inNode;
				this.recordChange(StateTransition.Removed, inNode);
			}
			
			DataNode parent;
			// Walks upward and drops each ancestor left with no member children. It stops at the
			// first ancestor that still has one, because those above it keep that child.
			for (parent = inNode.getParent(); parent != null && parent.definition() != rootDef; parent = parent.getParent())
			{
				// children(parent) filters by nodeList, so inNode must already be removed for this
				// count to be right.
				if (children(parent).size() == 0)
				{
					nodeList.remove(parent);
					topLevelNodeList.remove(parent);
				}
				else
				{
					break;
				}
			}
			
			this.raise();
			return result;
		} //method removeNode
		
        /// <summary>
        /// Clears out all of the data in the viewlet
        /// but non data related items in descendant viewlets should not be cleared (e.g. selected index)
        /// </summary>
		public virtual void  clear()
		{
			// Reset is recorded before the collections are emptied. Non-data state in descendant
			// viewlets is not touched here.
			recordChange(StateTransition.Reset, null);

			topLevelNodeList.clear();
			nodeList.clear();
			dicomSopMap.clear();
			contentSopMap.clear();
			raise();
		} //method clear
		
        /// <summary>
        /// Return a sop reference of a node in a set
        /// </summary>
		private SopReference extractSopReference(DataNode inNode)
		{
			SopReference sop = null;
            // 0x80018 is read as the node's SOP string. A frame with none falls back to its
            // parent's SOP plus a frame number, which is -1 when that tag is absent.
            String sopIn = inNode.getStringAt(0x80018, 0, "");
			int sopFr = 0;
			// The == here is string equality in C#, so an empty value from the default triggers
			// the frame fallback.
			if (sopIn == "" && inNode.definition() == frameDef)
			{
				sopIn = inNode.getParent().getStringAt(0x80018, 0, "");
                sopFr = inNode.getIntAt(0x2001107C, 0, -1);
			}
			
			sop = new SopReference(sopIn, sopFr);
			return sop;
		} //method extractSopReference
		
        /// <summary>
        /// Private method to get all the nodes of a node
        /// </summary>
        private List getAllChildren(DataNode node)
		{
			ArrayList result = new ArrayList();
			Iterator iter = this.children(node).iterator();
			while (iter.hasNext())
			{
				DataNode child = (DataNode) iter.next();
				result.add(child);
				// Depth-first order, with each child directly followed by its own descendants.
				result.addAll(this.getAllChildren(child));
			}
			return result;
		} //method getAllChildren
		
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone((System.Object)this);
			return base.MemberwiseClone();
		} //method MemberwiseClone
	} //type lornevia.application.data.DataSourceViewlet
} //namespace lornevia.application.data
