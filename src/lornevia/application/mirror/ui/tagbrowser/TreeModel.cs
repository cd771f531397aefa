/*
 * Presents a data set as a tree for an Aga TreeViewAdv control, with filtering and a choice of
 * tree or flat layout. Two ports feed it: one carries the settings data set (grouping, sorting,
 * filter, view) and one carries the source data set to be browsed. GetChildren and IsLeaf answer
 * the view's queries, and they re-read the settings on every call. Port listeners and a
 * state-change listener clear the node cache when needed and call reconfigure, which raises
 * StructureChanged and then expands the UI. Nodes are cached per data object, so a node keeps its
 * identity across queries.
 */
namespace lornevia.application.mirror.ui.tagbrowser
{
	using System;
	using System.Collections;
	using Aga.Controls.Tree;
	
	public partial class TreeModel:ITreeModel,lornevia.core.Actor,lornevia.core.Portal,lornevia.application.mirror.ui.tagbrowser.TagBrowser
	{
		/// <summary>
		/// Settings data set read by getGrouping, getSorting, getFilter and getView. It is assigned
		/// in ModelPortListener, not in setModel.
		/// </summary>
		public lornevia.data.model.DataSet model;
		/// <summary>
		/// Data set being browsed. SourcePortListener sets it, and the GetChildren methods read it.
		/// </summary>
		public lornevia.data.model.DataSet source;
		/// <summary>
		/// Subscribers are kept in plain lists through the custom event accessors below, and each
		/// fire method walks one of these lists.
		/// </summary>
		private System.Collections.ArrayList changeHandlers;
		private System.Collections.ArrayList insertHandlers;
		private System.Collections.ArrayList removeHandlers;
		private System.Collections.ArrayList structureChangeHandlers;
		/// <summary>
		/// Cache from a DataSet or DataAttribute to its UI node, so repeated queries return the
		/// same node object. It is cleared when the source, grouping or view changes.
		/// </summary>
		private System.Collections.IDictionary nodeMap;
		
		private lornevia.application.mirror.ui.tagbrowser.TagBrowserUI ui;
		public lornevia.core.PortalImpl portal;
		
		public lornevia.core.Portal.Listener modelPortSink;
		private lornevia.core.Portal.Listener sourcePortSink;
		
		public readonly lornevia.data.model.StateChangeListener modelSink;
		public readonly lornevia.data.model.DataSentry modelSentry;
		
		public TreeModel(lornevia.application.mirror.ui.tagbrowser.TagBrowserUI ui):base()
		{
			// ui is assigned only after the listeners are built and before they are attached,
			// because the port listeners end in reconfigure, which calls ui.ExpandAll.
			model = null;
			source = null;
			changeHandlers = new System.Collections.ArrayList();
			insertHandlers = new System.Collections.ArrayList();
			removeHandlers = new System.Collections.ArrayList();
			structureChangeHandlers = new System.Collections.ArrayList();
			nodeMap = new System.Collections.Hashtable();
			this.ui = null;
			// Both ports take DataSet wires. The role strings defined here are the ones later
			// looked up with port(...).
			lornevia.core.Port.Definition[] defns = new lornevia.core.Port.Definition[2];
			defns[0] = new lornevia.core.Port.Definition("#ModelPort", true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.model.DataSet))});
			defns[1] = new lornevia.core.Port.Definition("#SourcePort", true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.model.DataSet))});
			portal = new lornevia.core.PortalImpl(this, defns);
			modelPortSink = new lornevia.application.mirror.ui.tagbrowser.TreeModel.ModelPortListener(this);
			sourcePortSink = new lornevia.application.mirror.ui.tagbrowser.TreeModel.SourcePortListener(this);
			modelSink = new lornevia.application.mirror.ui.tagbrowser.TreeModel.ModelChangeListener(this);
			// The qualifier accepts every candidate. modelSink is registered with this sentry so
			// it gets the sentry's state changes for whatever data set ModelPortListener hands it.
			modelSentry = new lornevia.data.model.DataDomainSentry(new lornevia.application.mirror.ui.tagbrowser.TreeModel.DomainQualifier(this));
			this.ui = ui;
			port("#ModelPort").addListener(modelPortSink);
			port("#SourcePort").addListener(sourcePortSink);
			modelSentry.addListener(modelSink);
		}
		
		/// <summary>
		/// The Portal members below all forward to portal.
		/// </summary>
		virtual public java.util.Iterator ports()
		{
			return portal.ports();
		}
		virtual public lornevia.core.Port port(System.String name)
		{
			return portal.port(name);
		}
		virtual public void  addPort(lornevia.core.Port.Definition defn)
		{
			portal.addPort(defn);
		}
		virtual public bool containsPort(System.String role)
		{
			return portal.containsPort(role);
		}
		virtual public void  clear()
		{
			portal.clear();
		}
		virtual public void  addListener(lornevia.core.Portal.Listener listener)
		{
			portal.addListener(listener);
		}
		virtual public void  removeListener(lornevia.core.Portal.Listener listener)
		{
			portal.removeListener(listener);
		}
		
		virtual public lornevia.data.model.DataSet getModel()
		{
			return model;
		}
		/// <summary>
		/// Nothing changes for the same instance. Otherwise the old model is disconnected and the
		/// new one connected on the port; the model field is set by the port listener.
		/// </summary>
		virtual public void  setModel(lornevia.data.model.DataSet model)
		{
			if (model == this.model)
				return ;
			if (this.model != null)
			{
				port("#ModelPort").disconnect(this.model);
			}
			if (model != null)
			{
				port("#ModelPort").connect(model);
			}		
		}
		/// <summary>
		/// The structure event must come first so the view rebuilds before ExpandAll walks the new
		/// nodes.
		/// </summary>
		virtual public void  reconfigure()
		{
			fireStructureChanged();
			ui.ExpandAll();
		}
		/// <summary>
		/// Builds a root-first path by following Parent links and inserting each one at the front.
		/// For example, an attribute under a data set under the source gives [source, dataset,
		/// attribute]. A null item gives the empty root path.
		/// </summary>
		private TreePath GetPath(Node item)
		{
			TreePath result;
			if (item == null)
				result = TreePath.Empty;
			else
			{
				System.Collections.ArrayList list = new System.Collections.ArrayList();
				while (item != null)
				{
					list.Insert(0, item);
					item = item.Parent;
				}
				result = new TreePath(list.ToArray());
			}
			return result;
		}
		
		/// <summary>
		/// Flat layout. At the root with grouping on, every data set and descendant DataNode is
		/// listed side by side. With grouping off, every attribute across the whole node hierarchy
		/// is listed. Filter checks pass false because the nested DataNodes already appear on their
		/// own.
		/// </summary>
		private System.Collections.IEnumerable GetChildren_flat(TreePath treePath)
		{
			System.Collections.ArrayList children = new System.Collections.ArrayList();
			
			bool grouping = getGrouping();
			
			if (treePath.IsEmpty())
			{
				if (source != null)
				{
					if (grouping)
						this.findDataSets_flat(children, source);
					else
						this.findAttributes_flat(children, source);
				}
			}
			else
			{
				// Cached nodes are shared, so Parent is reassigned to whichever parent listed the
				// node most recently.
				Node node = (Node) treePath.LastNode;
				if (node is DataSetNode)
				{
					// descend through leaves
					lornevia.data.model.DataSet ds = ((DataSetNode) node).ds;
					
					java.util.Iterator leaves = ds.iterator();
					while (leaves.hasNext())
					{
						lornevia.data.model.DataAttribute da = (lornevia.data.model.DataAttribute) leaves.next();
						
						if (this.selfOrDescendentPassesFilter(da, false))
						{
							AttributeNode o = getUiNode(da);
							o.Parent = node;
							children.Add(o);
						}
					}
				}
				else if (node is AttributeNode)
				{
					// descend through sequences
					lornevia.data.model.DataAttribute da = ((AttributeNode) node).da;
					
					// Only attributes whose values are DataSet or DataNode arrays, meaning
					// sequences, have children. Each item becomes a DataSetNode.
					System.Array values = (System.Array) da.toArray();
					if (values is lornevia.data.model.DataSet[] || values is lornevia.data.model.DataNode[])
					{
						for (int i = 0; i < values.Length; i++)
						{
							lornevia.data.model.DataSet ds = (lornevia.data.model.DataSet) values.GetValue(i);
							
							if (this.selfOrDescendentPassesFilter(ds, false))
							{
								DataSetNode o = getUiNode(ds);
								o.Parent = node;
								children.Add(o);
							}
						}
					}
				}
			}
			
			return children;
		}

		/// <summary>
		/// Tree layout. The root has the single source node. A data set lists its attributes first
		/// and then its child DataNodes, and a sequence attribute lists its items.
		/// </summary>
		private System.Collections.IEnumerable GetChildren_tree(TreePath treePath)
		{
			System.Collections.ArrayList children = new System.Collections.ArrayList();
			
			if (treePath.IsEmpty())
			{
				// The source is hidden completely when neither it nor anything below it matches
				// the filter.
				if (source != null && this.selfOrDescendentPassesFilter(source, true))
					children.Add(getUiNode(source));
			}
			else
			{
				Node node = (Node) treePath.LastNode;
				if (node is DataSetNode)
				{
					// descend through attributes
					lornevia.data.model.DataSet ds = ((DataSetNode) node).ds;
					
					java.util.Iterator leaves = ds.iterator();
					while (leaves.hasNext())
					{
						lornevia.data.model.DataAttribute da = (lornevia.data.model.DataAttribute) leaves.next();
						
						if (this.selfOrDescendentPassesFilter(da, true))
						{
							AttributeNode o = getUiNode(da);
							o.Parent = node;
							children.Add(o);
						}
					}
					
					// descend through datanodes
					
					if (ds is lornevia.data.model.DataNode)
					{
						lornevia.data.model.DataNode dn = (lornevia.data.model.DataNode) ds;
						java.util.Iterator sub = dn.children().iterator();
						while (sub.hasNext())
						{
							lornevia.data.model.DataNode dn1 = (lornevia.data.model.DataNode) sub.next();
							
							if (this.selfOrDescendentPassesFilter(dn1, true))
							{
								DataSetNode o = getUiNode(dn1);
								o.Parent = node;
								children.Add(o);
							}
						}
					}
				}
				else if (node is AttributeNode)
				{
					// descend through sequences
					lornevia.data.model.DataAttribute da = ((AttributeNode) node).da;
					
					System.Array values = (System.Array)da.toArray();
					if (values is lornevia.data.model.DataSet[] || values is lornevia.data.model.DataNode[])
					{
						for (int i = 0; i < values.Length; i++)
						{
							lornevia.data.model.DataSet ds = (lornevia.data.model.DataSet) values.GetValue(i);
							
							if (this.selfOrDescendentPassesFilter(ds, true))
							{
								DataSetNode o = getUiNode(ds);
								o.Parent = node;
								children.Add(o);
							}
						}
					}
				}
			}
			
			return children;
		}
		
		public virtual System.Collections.IEnumerable GetChildren(TreePath treePath)
		{
			
			System.Collections.IEnumerable result;
			// Only "flat", in any letter case, selects the flat layout. Any other view value,
			// including the "tree" default, uses the tree layout.
			if ("flat".Equals(getView(), System.StringComparison.OrdinalIgnoreCase))
			{
				result = this.GetChildren_flat(treePath);
			}
			else
			{
				result = this.GetChildren_tree(treePath);
			}
			return result;
		}
		
		public virtual bool IsLeaf(TreePath treePath)
		{
			
			System.Boolean result;
			if (("flat".Equals(getView(), System.StringComparison.OrdinalIgnoreCase)))
			{
				result = this.IsLeaf_flat(treePath);
			}
			else
			{
				result = this.IsLeaf_tree(treePath);
			}
			return result;
		}


		private bool IsLeaf_flat(TreePath treePath)
		{
			bool result;
			if (treePath.LastNode is DataSetNode)
			{
				lornevia.data.model.DataSet ds = ((DataSetNode) treePath.LastNode).ds;
				// With grouping off in the flat layout, a DataNode is shown as a leaf because its
				// content already appears at the root. Otherwise a data set is a leaf when it has
				// no attributes.
				if (!getGrouping() && ds is lornevia.data.model.DataNode)
					result = true;
				else
					result = ds.size() == 0;
			}
			else if (treePath.LastNode is AttributeNode)
			{
				lornevia.data.model.DataAttribute da = ((AttributeNode) treePath.LastNode).da;
				
				System.Object values = da.toArray();
				// An attribute is expandable only when it is a sequence with at least one item.
				// For example, an empty sequence is a leaf.
				result = !((values is lornevia.data.model.DataSet[] || values is lornevia.data.model.DataNode[]) && da.size() != 0);
			}
			else
			{
				result = true;
			}
			return result;
		}


		private bool IsLeaf_tree(TreePath treePath)
		{
			bool result;
			if (treePath.LastNode is DataSetNode)
			{
				lornevia.data.model.DataSet ds = ((DataSetNode) treePath.LastNode).ds;
				// In the tree layout a data set counts as a leaf when size() is zero, even if it
				// is a DataNode.
				result = ds.size() == 0;
			}
			else if (treePath.LastNode is AttributeNode)
			{
				lornevia.data.model.DataAttribute da = ((AttributeNode) treePath.LastNode).da;
				
				System.Object values = da.toArray();
				result = !((values is lornevia.data.model.DataSet[] || values is lornevia.data.model.DataNode[]) && da.size() != 0);
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// These accessors store the handlers in the lists above. Remove takes out one matching
		/// delegate.
		/// </summary>
		public virtual event System.EventHandler<Aga.Controls.Tree.TreeModelEventArgs> NodesChanged
		{
			add
			{
				changeHandlers.Add(value);
			}
			remove
			{
				changeHandlers.Remove(value);
			}
		}

		public virtual event System.EventHandler<Aga.Controls.Tree.TreeModelEventArgs> NodesInserted
		{
			add
			{
				insertHandlers.Add(value);
			}
			remove
			{
				insertHandlers.Remove(value);
			}
		}

		public virtual event System.EventHandler<Aga.Controls.Tree.TreeModelEventArgs> NodesRemoved
		{
			add
			{
				removeHandlers.Add(value);
			}
			remove
			{
				removeHandlers.Remove(value);
			}
		}

		public virtual event System.EventHandler<Aga.Controls.Tree.TreePathEventArgs> StructureChanged
		{
			add
			{
				structureChangeHandlers.Add(value);
			}
			remove
			{
				structureChangeHandlers.Remove(value);
			}
		}

		/// <summary>
		/// Reports item as changed under its parent's path. Handlers must not subscribe or
		/// unsubscribe during the loop, because the ArrayList enumerator throws if the list
		/// changes.
		/// </summary>
		public virtual void fireNodesChanged(Node item)
		{
			
			// item must not be null, because its Parent is read here.
			Aga.Controls.Tree.TreePath path = this.GetPath(item.Parent);
			
			System.Collections.IEnumerator e = changeHandlers.GetEnumerator();
			while (e.MoveNext())
			{
				System.EventHandler<Aga.Controls.Tree.TreeModelEventArgs> handler = (System.EventHandler<Aga.Controls.Tree.TreeModelEventArgs>)e.Current;
				handler(this, new Aga.Controls.Tree.TreeModelEventArgs(path, new object[]{item}));
			}
		}

		public virtual void fireStructureChanged()
		{
			System.Collections.IEnumerator e = structureChangeHandlers.GetEnumerator();
			while (e.MoveNext())
			{
				System.EventHandler<Aga.Controls.Tree.TreePathEventArgs> handler = (System.EventHandler<Aga.Controls.Tree.TreePathEventArgs>) e.Current;
				// Default TreePathEventArgs carry the empty root path, so listeners treat the
				// whole tree as changed.
				handler(this, new Aga.Controls.Tree.TreePathEventArgs());
			}
		}

		/// <summary>
		/// Depth-first and pre-order: a node is added before its child DataNodes. Children are
		/// visited even when the parent fails the filter, so matches deep down still appear.
		/// </summary>
		private void  findDataSets_flat(System.Collections.ArrayList list, lornevia.data.model.DataSet root)
		{
			if (this.selfOrDescendentPassesFilter(root, false))
			{
				list.Add(getUiNode(root));
			}
			
			if (root is lornevia.data.model.DataNode)
			{
				lornevia.data.model.DataNode dn = (lornevia.data.model.DataNode) root;
				java.util.Iterator i = dn.children().iterator();
				while (i.hasNext())
				{
					lornevia.data.model.DataNode dn1 = (lornevia.data.model.DataNode) i.next();
					this.findDataSets_flat(list, dn1);
				}
			}
		}

		/// <summary>
		/// Collects the matching attributes of root and then recurses into each child DataNode. The
		/// order is root attributes first, then each subtree in turn.
		/// </summary>
		private void  findAttributes_flat(System.Collections.ArrayList list, lornevia.data.model.DataSet root)
		{
			
			java.util.Iterator iterator = root.iterator();
			while (iterator.hasNext())
			{
				lornevia.data.model.DataAttribute item = (lornevia.data.model.DataAttribute) iterator.next();
				if (this.selfOrDescendentPassesFilter(item, false))
					list.Add(getUiNode(item));
			}
			
			if (root is lornevia.data.model.DataNode)
			{
				lornevia.data.model.DataNode dn = (lornevia.data.model.DataNode) root;
				java.util.Iterator i = dn.children().iterator();
				while (i.hasNext())
				{
					lornevia.data.model.DataNode dn1 = (lornevia.data.model.DataNode) i.next();
					this.findAttributes_flat(list, dn1);
				}
			}
		}
		
		/// <summary>
		/// A data set passes if there is no filter, if its name matches, or if any descendant
		/// matches. checkDataNodes controls whether child DataNodes count as descendants.
		/// </summary>
		private bool selfOrDescendentPassesFilter(lornevia.data.model.DataSet root, bool checkDataNodes)
		{
			
			System.String filterText = getFilter();
			return filterText == null || this.applyFilter(filterText, root) || this.descendentPassesFilter(root, checkDataNodes);
		}

		private bool descendentPassesFilter(lornevia.data.model.DataSet root, bool checkDataNodes)
		{
			
			System.String filterText = getFilter();
			if (filterText == null)
				return true;
			
			java.util.Iterator iterator = root.iterator();
			while (iterator.hasNext())
			{
				lornevia.data.model.DataAttribute item = (lornevia.data.model.DataAttribute) iterator.next();
				if (this.selfOrDescendentPassesFilter(item, checkDataNodes))
					return true;
			}
			
			// The flat layout passes false here, so a data set is not kept only because some
			// nested DataNode matches.
			if (checkDataNodes && root is lornevia.data.model.DataNode)
			{
				lornevia.data.model.DataNode dn = (lornevia.data.model.DataNode) root;
				java.util.Iterator it = dn.children().iterator();
				while (it.hasNext())
				{
					lornevia.data.model.DataNode dn1 = (lornevia.data.model.DataNode) it.next();
					if (this.selfOrDescendentPassesFilter(dn1, checkDataNodes))
						return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// An attribute passes if there is no filter or its own text matches. Failing that, a
		/// sequence passes when any of its items, or their descendants, pass.
		/// </summary>
		private bool selfOrDescendentPassesFilter(lornevia.data.model.DataAttribute da, bool checkDataNodes)
		{
			
			System.String filterText = getFilter();
			if (filterText == null)
			{
				return true;
			}
			
			if (this.applyFilter(filterText, da))
			{
				return true;
			}
			
			System.Array a = (System.Array)da.toArray();
			if (a is lornevia.data.model.DataSet[] || a is lornevia.data.model.DataNode[])
			{
				for (int i = 0; i < a.Length; i++)
				{
					lornevia.data.model.DataSet ds = (lornevia.data.model.DataSet) a.GetValue(i);
					if (this.selfOrDescendentPassesFilter(ds, checkDataNodes))
					{
						return true;
					}
				}
			}
			
			return false;
		}


		/// <summary>
		/// Returns the cached node for ds, or creates and stores one. The lookup uses the
		/// Hashtable's key equality on the data objects.
		/// </summary>
		public virtual DataSetNode getUiNode(lornevia.data.model.DataSet ds)
		{
			DataSetNode node = (DataSetNode) nodeMap[ds];
			if (node != null)
				return node;
			
			node = new DataSetNode(this, ds);
			nodeMap[ds] = node;
			return node;
		}
		
		public virtual AttributeNode getUiNode(lornevia.data.model.DataAttribute da)
		{
			AttributeNode node = (AttributeNode) nodeMap[da];
			if (node != null)
				return node;
			
			node = new AttributeNode(this, da);
			nodeMap[da] = node;
			return node;
		}


		/// <summary>
		/// filter comes from getFilter already lowercased, so the match ignores case. An attribute
		/// matches when the lowercased name, the formatted tag or the DICOM string contains it. For
		/// example, "0018," matches any tag in group 0018.
		/// </summary>
		public virtual bool applyFilter(System.String filter, lornevia.data.model.DataAttribute da)
		{
			System.String ft = formatTag(da.tag());
			System.String dcmValue = da.toDcmString();
			return !(filter != null && da.name().ToLower().IndexOf(filter, System.StringComparison.Ordinal) < 0 && ft.ToLower().IndexOf(filter, System.StringComparison.Ordinal) < 0 && dcmValue.ToLower().IndexOf(filter, System.StringComparison.Ordinal) < 0);
		}


		/// <summary>
		/// A data set is matched by its name only.
		/// </summary>
		public virtual bool applyFilter(System.String filter, lornevia.data.model.DataSet ds)
		{
			return !(filter != null && ds.name().ToLower().IndexOf(filter, System.StringComparison.Ordinal) < 0);
		}
		
		// tag as hex half-words (e.g. '0018,1000')
		public virtual System.String formatTag(int tag)
		{
			// Works from the right through the hex digits, padding with zeros to eight and putting
			// a comma after the fourth digit from the right. For example, 0x181000 gives "181000",
			// which becomes "1000", then ",1000", then "0018,1000". Negative tags give eight hex
			// digits as well.
			System.String n = System.Convert.ToString(tag, 16);
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			int ct = 0;
			for (int i = n.Length - 1; ct <= 7; i--)
			{
				if (i >= 0)
					b.Insert(0, n[i]);
				else
					b.Insert(0, '0');
				
				if (ct == 3)
					b.Insert(0, ',');
				ct++;
			}
			
			return b.ToString();
		}
		
		public virtual bool getGrouping()
		{
			lornevia.data.model.DataSet ds = getModel();
			bool result;
			// Without a model, grouping is off. Otherwise any nonzero first value turns it on.
			if (ds == null)
				result = false;
			else
				result = ds.getIntAt(TagBrowser.Model.grouping, 0, 1) != 0;
			
			return result;
		}
		
		public virtual System.String getSorting()
		{
			lornevia.data.model.DataSet ds = getModel();
			System.String result;
			if (ds == null)
				result = "NAME";
			else
				result = ds.getStringAt(TagBrowser.Model.sorting, 0, "NAME");
			
			return result;
		}
		
		public virtual System.String getFilter()
		{
			lornevia.data.model.DataSet ds = getModel();
			System.String result;
			// The filter is trimmed and lowercased. A missing, empty or blank filter becomes null,
			// which means every filter test above passes.
			if (ds == null)
				result = null;
			else
			{
				System.String f = ds.getStringAt(TagBrowser.Model.filter, 0, null);
				if (f == null)
					result = null;
				else
				{
					f = f.Trim();
					
					if (f.Length == 0)
						result = null;
					else
						result = f.ToLower();
				}
			}
			
			return result;
		}
		
		public virtual System.String getView()
		{
			lornevia.data.model.DataSet ds = getModel();
			System.String result;
			// Falls back to "tree" when there is no model.
			if (ds == null)
				result = "tree";
			else
				result = ds.getStringAt(TagBrowser.Model.view, 0, "tree");
			
			return result;
		}
		
		
		public virtual lornevia.data.model.DataSet getSource()
		{
			lornevia.data.model.DataSet result;
			// Reads the wire on the port's first pin rather than the source field, and returns
			// null when the port has no pins.
			if (port("#SourcePort").count() == 0)
				result = null;
			else
				result = (lornevia.data.model.DataSet) port("#SourcePort").pin(0).wire();
			
			return result;
		}
		
		
		/// <summary>
		/// Base type for the tree's nodes. compareTo takes a field name of "name", "tag" or
		/// "value".
		/// </summary>
		public abstract class NodeBase:Aga.Controls.Tree.Node
		{
			public abstract int compareTo(System.String field, lornevia.application.mirror.ui.tagbrowser.TreeModel.NodeBase obj);
			
			public NodeBase(TreeModel enclosingInstance):base()
			{
			}
		}

		public class DataSetNode:NodeBase
		{
			public readonly lornevia.data.model.DataSet ds;
			
			/// <summary>
			/// For a data set node only name is filled in. tag and value stay null.
			/// </summary>
			public System.String name;
			public System.String tag;
			public System.String value;
			
			public DataSetNode(TreeModel enclosingInstance, lornevia.data.model.DataSet ds):base(enclosingInstance)
			{
				name = null;
				tag = null;
				value = null;
				this.ds = ds;
				name = ds.name();
				tag = null;
				value = null;
			}

			public override System.String ToString()
			{
				return ds.ToString();
			}
			
			/// <summary>
			/// Any data set sorts after any attribute, which matches AttributeNode returning -1 for
			/// the reverse case. Only "name" orders data sets, and every other field returns 0.
			/// </summary>
			public override int compareTo(System.String field, lornevia.application.mirror.ui.tagbrowser.TreeModel.NodeBase obj)
			{
				TreeModel.DataSetNode other;
				
				int result;
				if (obj is AttributeNode)
				{
					result = 1;
				}
				else
				{
					other = (DataSetNode) obj;
					if ("name".Equals(field))
					{
						result = System.String.CompareOrdinal(ds.name(), other.name);
					}
					else if ("tag".Equals(field))
					{
						result = 0;
					}
					else if ("value".Equals(field))
					{
						result = 0;
					}
					else
					{
						result = 0;
					}
				}
				
				return result;
			}
		}
	
		public class AttributeNode:NodeBase
		{
			public readonly lornevia.data.model.DataAttribute da;
			
			public System.String name;
			public System.String tag;
			public System.String value;
			
			public AttributeNode(TreeModel enclosingInstance, lornevia.data.model.DataAttribute da):base(enclosingInstance)
			{
				name = null;
				tag = null;
				value = null;
				this.da = da;
				name = da.name();
				// Data-set-level members such as formatTag are reached through enclosingInstance.
				tag = enclosingInstance.formatTag(da.tag());
				
				System.Object a = da.toArray();
				java.text.NumberFormat format = java.text.NumberFormat.getInstance();
				// Double and float arrays are formatted with the default NumberFormat and joined
				// with backslashes. For example, {1.5, 2.0} might read "1.5\2", depending on the
				// locale. Other values use toDcmString.
				if (a is double[] || a is float[])
				{
					System.Text.StringBuilder b = new System.Text.StringBuilder();
					for (int i = 0; i < java.lang.reflect.Array.getLength(a); i++)
					{
						if (i != 0)
							b.Append('\\');
						if (a is double[])
							b.Append(format.format(java.lang.reflect.Array.getDouble(a, i)));
						else if (a is float[])
							b.Append(format.format((double) java.lang.reflect.Array.getFloat(a, i)));
					}
					value = b.ToString();
				}
				else
				{
					value = da.toDcmString();
				}
			}

			public override System.String ToString()
			{
				return da.ToString();
			}
			
			public override int compareTo(System.String field, lornevia.application.mirror.ui.tagbrowser.TreeModel.NodeBase obj)
			{
				TreeModel.AttributeNode other;
				
				int result;
				if (obj is DataSetNode)
				{
					result = - 1;
				}
				else
				{
					other = (AttributeNode) obj;
					if ("name".Equals(field))
					{
						result = System.String.CompareOrdinal(da.name(), other.name);
					}
					else if ("tag".Equals(field))
					{
						// Equal tags compare as 0. Otherwise the formatted tags are compared, and
						// because they are fixed-width lowercase hex, ordinal order follows the
						// tag's unsigned value.
						result = da.tag() == other.da.tag()?0:System.String.CompareOrdinal(tag, other.tag);
					}
					else if ("value".Equals(field))
					{
						result = System.String.CompareOrdinal(da.toDcmString(), other.da.toDcmString());
					}
					else
					{
						// An unrecognised field name leaves attributes unordered relative to each
						// other.
						result = 0;
					}
				}
				return result;
			}
		}


		public class ModelPortListener:lornevia.core.Portal.Listener
		{
			private TreeModel owner;
			
			/// <summary>
			/// A null wire leaves model null and skips the rest. The model is completed against the
			/// template before the sentry watches it and before reconfigure reads its settings.
			/// </summary>
			public virtual void  connected(lornevia.core.Pin pin)
			{
				this.owner.model = (lornevia.data.model.DataSet) pin.wire();
				if (this.owner.model == null)
					return ;

				this.owner.model.complete(TagBrowser.Model.template());

				this.owner.modelSentry.setDataSet(this.owner.model);
				
				this.owner.reconfigure();
			}
			
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				// The sentry is detached first so it stops reporting on the outgoing model.
				this.owner.modelSentry.setDataSet(null);
				this.owner.model = null;
			}
			
			public ModelPortListener(TreeModel enclosingInstance):base()
			{
				this.owner = enclosingInstance;
			}
		}


		public class SourcePortListener:lornevia.core.Portal.Listener
		{
			private TreeModel owner;
			
			public virtual void  connected(lornevia.core.Pin pin)
			{
				this.owner.source = (lornevia.data.model.DataSet) pin.wire();
				
				// The cached nodes wrap the old source's objects, so the cache is emptied before
				// the view is rebuilt.
				this.owner.nodeMap.Clear();
				this.owner.reconfigure();
			}
			
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				this.owner.source = null;
				
				this.owner.nodeMap.Clear();
				this.owner.reconfigure();
			}
			
			public SourcePortListener(TreeModel enclosingInstance):base()
			{
				this.owner = enclosingInstance;
			}
		}


		public class ModelChangeListener:lornevia.data.model.StateChangeListener
		{
			private TreeModel owner;
			
			/// <summary>
			/// Looks only at attribute changes to the four settings tags. A filter or sorting
			/// change alone keeps the node cache and only reconfigures. A grouping or view change
			/// also clears the cache, because the layout changes which nodes exist and their
			/// parents.
			/// </summary>
			public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e)
			{
				bool isText = false;
				bool recalc = false;
				
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is lornevia.data.model.AttributeStateChange)
					{
						lornevia.data.model.AttributeStateChange astate = (lornevia.data.model.AttributeStateChange) e.get(i);
						int tag = astate.tag();
						if (tag == TagBrowser.Model.grouping || tag == TagBrowser.Model.sorting || tag == TagBrowser.Model.filter || tag == TagBrowser.Model.view)
						{
							isText = true;
							if (tag == TagBrowser.Model.grouping || tag == TagBrowser.Model.view)
								recalc = true;
						}
					}
				}
				if (recalc)
					this.owner.nodeMap.Clear();
				if (isText)
					this.owner.reconfigure();
			}
			
			public ModelChangeListener(TreeModel enclosingInstance):base()
			{
				this.owner = enclosingInstance;
			}
		}


		public class DomainQualifier:lornevia.data.model.DataDomainSentry.Qualifier
		{
			private TreeModel owner;
			
			/// <summary>
			/// Accepts every candidate and parent pair, so the sentry's domain is not narrowed.
			/// </summary>
			public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				return true;
			}
			
			public DomainQualifier(TreeModel enclosingInstance):base()
			{
				this.owner = enclosingInstance;
			}
		}

	}
}
