using System;
namespace lornevia.data.model
{
	sealed public class DataNode : DataSet
	{
		private DataNode.NodeInner inner;
		
		/// <summary> 
		/// Offline (non-abstract) node, only for test ---
		/// constructs node defined by the given definition.
		/// </summary>
		public DataNode(DataSetDefinition definition) : base(definition)
		{
			// Only a definition that has a parent, or the one named "Null", is accepted.
			if (definition.getParent() == null && !String.Equals(definition.getName(), "Null"))
			{
				throw new java.lang.IllegalArgumentException("DataNode definition required.");
			}
			inner = new DataNode.NodeInner(this);
		}
		
		/// <summary> 
		/// Offline (non-abstract) node, only for test ---
		/// copy constructor.
		/// </summary>
		public DataNode(DataNode source) : base(source)
		{
			inner = new DataNode.NodeInner(this);
		}
		
		/// <summary> 
		/// Creates and returns a copy of this object.
		/// </summary>
		public override System.Object MemberwiseClone()
		{
			// Delegates to the copy constructor, so the clone starts with its own empty child
			// list.
			return new DataNode(this);
		}
		
		/// <summary> 
		/// Returns copy of this entity.
		/// </summary>
		public override DataEntity copy()
		{
			// The copy gets the attributes but no children and no parent.
			DataNode clone = new DataNode(definition());
			copyAttributes(clone);
			return clone;
		}
		
		public DataNodeList Children
		{
			get
			{
				return inner;
			}
			
		}
		public DataNode Parent
		{
			get
			{
				return _parent;
			}
			
			set
			{
				setParent(value);
			}
			
		}
		/// <summary>
		/// Returns the child nodes, or an empty list if there are no children.
		/// </summary>
		/// <returns> List with children.</returns>
		public DataNodeList children()
		{
			return inner;
		}
		
		/// <summary> Returns parent node of this node or null if parent does not exist.
		/// 
		/// </summary>
		/// <returns> Parent DataNode of this node or null if parent does not exist (i.e. if this node is root)
		/// </returns>
		public DataNode getParent()
		{
			return _parent;
		}
		
		/// <summary> Sets parent node of this node.
		/// 
		/// </summary>
		/// <param name="value">Parent to which this node will be added as a child, or null to remove this node from its parent's children list.
		/// </param>
		public void  setParent(DataNode value)
		{
			// Setting the same parent again returns early and raises no event.
			if (_parent == value)
				return ;
			StateTransition cause = StateTransition.Added;
			if (_parent != null)
			{
				// Moving from one parent to another is reported as Modified, and detaching with
				// null is reported as Removed. A node that had no parent is reported as Added.
				cause = (value != null) ? StateTransition.Modified : StateTransition.Removed;
                _parent.children().remove(this);
			}
			if (value != null)
			{
				// Adding the node to the new list sets its parent field through raiseAddedEvent.
				// This method never assigns the field itself.
				value.children().add(this);
			}
			raiseChangeEvent(this, - 1, cause);
		}
		
		/// <summary> Traverses this and all descendant nodes of tree structure and sends requests to the given DataEntity.handler.
		/// Traversal stops when we have reached the first node for which handler.handle(..) returns non-null value
		/// or we have visited all descendant nodes.
		/// 
		/// </summary>
		/// <param name="handler">Defines what operation is to be performed on this and descendant nodes while traversing.
		/// </param>
		/// <param name="relay">Arbitrary object that is to be passed as one of parameters to handler.handle(..).
		/// </param>
		/// <returns> null if we have visited all descendant nodes or non-null value that is relayed from handler.handle(..).
		/// </returns>
		public override System.Object traverse(DataEntity.TraverseHandler handler, System.Object relay, java.util.List path)
		{
			System.Object o = base.traverse(handler, relay, path);
			if (o != null)
			{
				return o;
			}
			// The path holds the chain of ancestors while children are visited. It is popped only
			// on normal completion, so when a non-null result comes back, the path still ends at
			// the node that produced it.
			if (path != null)
				path.add(this);
			java.util.Iterator it = inner.iterator();
			while (it.hasNext())
			{
				DataNode n = (DataNode) it.next();
				if (n == null)
				{
					// A null child still goes to the handler once, with a null entity, so handlers
					// must accept null.
					o = handler.handle(null, relay, path);
				}
				else
				{
					o = n.traverse(handler, relay, path);
				}
				// Backtrack stops the scan of this node's remaining children, but not the walk as
				// a whole. Falling through pops this node from the path and returns null, so the
				// parent carries on with its next sibling.
				if (o == DataEntity.Backtrack)
				{
					break;
				}
				if (o != null)
				{
					return o;
				}
			}
			if (path != null)
				path.remove(path.size() - 1);
			return null;
		}
		
		public void  sort(java.util.Comparator comparator)
		{
			// Sorts the backing list directly, so no change events are raised for the reorder.
			java.util.Collections.sort(inner.children, comparator);
		}
		
		/// <summary> Traverses this and all ancestor nodes of tree start with this node and sends requests to the given DataEntity.handler.
		/// Traversal stops when we have reached the first node for which handler.handle(..) returns non-null value
		/// or we have visited all ancestor nodes.
		/// 
		/// </summary>
		/// <param name="handler">Defines what operation is to be performed on this and ancestor nodes while traversing.
		/// </param>
		/// <param name="relay">Arbitrary object that is to be passed as one of parameters to handler.handle(..).
		/// </param>
		/// <returns> null if we have visited all ancestor nodes or non-null value that is relayed from handler.handle(..).
		/// </returns>
		public System.Object traverseUpward(DataEntity.TraverseHandler handler, System.Object relay, java.util.List path)
		{
			System.Object o = base.traverse(handler, relay, path);
			if (o != null)
			{
				return o;
			}
			if (_parent == null)
			{
				return null;
			}
			if (path != null)
				path.add(this);
			// Recursion depth equals the node's depth. The path gains this node before its parent
			// is visited.
			o = _parent.traverseUpward(handler, relay, path);
			if (o != null)
			{
				return o;
			}
			if (path != null)
				path.remove(path.size() - 1);
			return null;
		}
		
		
		override public DataAttribute.Accessor Attributes
		{
			get
			{
				DataAttribute.Accessor accessor = new AttributeAccessor(this);
				return accessor;
			}
			
		}
		sealed private class AttributeAccessor : DataAttribute.Accessor
		{
			[System.Runtime.CompilerServices.IndexerName("at")]
			public DataAttribute this[int tag]
			{
				get
				{
					DataAttribute attr = owner.get(tag);
					{
						// Walks up the parents until one defines the tag. Null means no ancestor
						// defines it either.
						for (DataNode p = owner.getParent(); attr == null && p != null;)
						{
							attr = p.get(tag);
							p = p.getParent();
						}
					}
					return attr;
				}
				
			}
			[System.Runtime.CompilerServices.IndexerName("at")]
			public DataAttribute this[System.String qname]
			{
				get
				{
					AttributeDefinition def = owner.infospace().getAttributeDefinition(qname);
					DataAttribute tmpDataAttribute;
					// An unknown qualified name yields null rather than an error.
					tmpDataAttribute = ((def != null)?this[def.getTag()]:null);
					return tmpDataAttribute;
				}
				
			}
			public AttributeAccessor(DataNode enclosingInstance)
			{
				owner = enclosingInstance;
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DataNode owner;
		}
		private class NodeInner : DataNodeList
		{
			public override int size()
			{
				return children.size();
			}
			
			public override bool isEmpty()
			{
				return children.isEmpty();
			}
			
			public override bool contains(System.Object o)
			{
				return children.contains(o);
			}
			
			public override java.util.Iterator iterator()
			{
				return new lornevia.util.IteratorBase(this);
			}
			
			public override System.Object[] toArray()
			{
				return children.toArray();
			}
			
			public override System.Object[] toArray(System.Object[] a)
			{
				return children.toArray(a);
			}
			
			public override bool containsAll(java.util.Collection c)
			{
				return children.containsAll(c);
			}
			
			private void  raiseAddedEvent(DataNode n, int index)
			{
				if (n != null)
				{
					// Wraps the detach and the attach in one update, so listeners of the moved
					// node see them as a single change.
					n.beginUpdate();
					try
					{
						// Detaches the node from any previous parent first, so a node never
						// appears in two child lists. The parent field is then set directly,
						// because calling setParent(owner) would add the node to this list a
						// second time.
						n.setParent(null);
						n._parent = owner;
						n.raiseChangeEvent(n, - 1, StateTransition.Added);
					}
					finally
					{
						n.endUpdate();
					}
				}
				owner.raiseChangeEvent(owner, index, StateTransition.Added);
				raisePropertyChangedEvent();
			}
			
			public override bool add(System.Object element)
			{
				bool tmpBoolean;
				DataNode n = (DataNode) element;
				// A node that is already a child is refused, and the list keeps its position. Null
				// entries are not checked this way, so several nulls can be stored.
				if (n != null && indexOf(n) >= 0)
				{
					tmpBoolean = false;
				}
				else
				{
					children.add(n);
					raiseAddedEvent(n, size() - 1);
					tmpBoolean = true;
				}
				return tmpBoolean;
			}
			
			public override bool addAll(java.util.Collection c)
			{
				bool tmpBoolean;
				bool modified = false;
				// Batches the per-element notifications inside one begin/end update on the owner.
				owner.beginUpdate();
				try
				{
					java.util.Iterator it = c.iterator();
					while (it.hasNext())
					{
						if (add(it.next()))
							modified = true;
					}
				}
				finally
				{
					owner.endUpdate();
				}
				tmpBoolean = modified;
				return tmpBoolean;
			}
			
			public override void  add(int index, System.Object element)
			{
				DataNode n = (DataNode) element;
				// Inserting a node that is already a child does nothing and raises no event, even
				// if the index differs.
				if ((n != null) && (indexOf(n) >= 0))
				{
					return ;
				}
				children.add(index, n);
				raiseAddedEvent(n, index);
			}
			
			public override bool addAll(int index, java.util.Collection c)
			{
				bool tmpBoolean;
				bool modified = false;
				owner.beginUpdate();
				try
				{
					java.util.Iterator it = c.iterator();
					while (it.hasNext())
					{
						// Each inserted element moves the index on, so the collection keeps its
						// order. Elements skipped as duplicates do not count as a modification.
						int before = size();
						add(index, it.next());
						if (size() > before)
						{
							index++;
							modified = true;
						}
					}
				}
				finally
				{
					owner.endUpdate();
				}
				tmpBoolean = modified;
				return tmpBoolean;
			}
			
			private void  raiseRemovedEvent(System.Object o, int index)
			{
				DataNode n = (DataNode) o;
				if (n != null)
				{
					// Clears the parent field directly rather than through setParent, because the
					// node has already left the list and setParent would try to remove it again.
					n._parent = null;
					n.raiseChangeEvent(n, - 1, StateTransition.Removed);
				}
				owner.raiseChangeEvent(owner, index, StateTransition.Removed);
				raisePropertyChangedEvent();
			}
			
			public override System.Object remove(int index)
			{
				System.Object tmpObject;
				System.Object o = children.remove(index);
				raiseRemovedEvent(o, index);
				tmpObject = o;
				return tmpObject;
			}
			
			public override bool remove(System.Object o)
			{
				int index = indexOf(o);
				bool tmpBoolean;
				if (index >= 0)
				{
					remove(index);
					tmpBoolean = true;
				}
				else
				{
					tmpBoolean = false;
				}
				return tmpBoolean;
			}
			
			public override bool removeAll(java.util.Collection c)
			{
				bool tmpBoolean;
				bool modified = false;
				owner.beginUpdate();
				try
				{
					java.util.Iterator it = c.iterator();
					while (it.hasNext())
					{
						if (remove(it.next()))
							modified = true;
					}
				}
				finally
				{
					owner.endUpdate();
				}
				tmpBoolean = modified;
				return tmpBoolean;
			}
			
			public override bool retainAll(java.util.Collection c)
			{
				bool tmpBoolean;
				bool modified = false;
				owner.beginUpdate();
				try
				{
					// Removes through the iterator, which is expected to call remove(int) so that
					// each child gets its Removed event.
					java.util.Iterator it = new lornevia.util.IteratorBase(this);
					while (it.hasNext())
					{
						DataNode n = (DataNode) it.next();
						if (c.contains(n))
							continue;
						it.remove();
						modified = true;
					}
				}
				finally
				{
					owner.endUpdate();
				}
				tmpBoolean = modified;
				return tmpBoolean;
			}
			
			public override void  clear()
			{
				owner.beginUpdate();
				try
				{
					// Clears one child at a time, so each child is detached and notified on its
					// own.
					java.util.Iterator it = new lornevia.util.IteratorBase(this);
					while (it.hasNext())
					{
						it.next();
						it.remove();
					}
				}
				finally
				{
					owner.endUpdate();
				}
			}
			
			public override bool Equals(System.Object o)
			{
				return base.Equals(o);
			}
			
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
			
			public override System.Object get(int index)
			{
				return children.get(index);
			}
			
			public override System.Object set(int index, System.Object element)
			{
				owner.beginUpdate();
				try
				{
					DataNode n = (DataNode) element;
					if (n != null)
					{
						// Removes the incoming node from its current position in this list first,
						// so set never leaves it in the list twice. After that removal, an index
						// greater than the node's old position is moved back one slot so it still
						// names the slot the caller asked for.
						int old = indexOf(n);
						if (old == index)
							return n;
						if (this.remove(n) && old < index)
							index--;
					}
					System.Object o = children.set(index, n);
					// If the slot already held this node, nothing changed, so no events are
					// raised.
					if (o == n)
					{
						return o;
					}
					raiseRemovedEvent(o, index);
					raiseAddedEvent(n, index);
					return o;
				}
				finally
				{
					owner.endUpdate();
				}
			}
			
			public override int indexOf(System.Object o)
			{
				return children.indexOf(o);
			}
			
			public override int lastIndexOf(System.Object o)
			{
				return children.lastIndexOf(o);
			}
			
			public override java.util.ListIterator listIterator()
			{
				return new lornevia.util.ListIteratorBase(this, 0);
			}
			
			public override java.util.ListIterator listIterator(int index)
			{
				return new lornevia.util.ListIteratorBase(this, index);
			}
			
			public override java.util.List subList(int fromIndex, int toIndex)
			{
				return children.subList(fromIndex, toIndex);
			}
			// Array of children
			
			public java.util.ArrayList children;
			
			/// <summary> Creates empty list.
			/// 
			/// </summary>
			public NodeInner(DataNode enclosingInstance)
			{
				InitBlock(enclosingInstance);
				children = new java.util.ArrayList();
			}
			
			private void  InitBlock(DataNode enclosingInstance)
			{
				owner = enclosingInstance;
			}
			
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DataNode owner;
		}
		public DataNode _parent;
	}
}
