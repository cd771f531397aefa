using System;
using java.lang;
using java.util;
using lornevia.data.dicom;
using lornevia.data.model;
namespace lornevia.data
{
	
	public class DataViewlet : DataView
	{
		/// <summary>
		/// ************************ constructors *****************************
		/// </summary>
		public DataViewlet()
		{
			// ------------------------------------
			this.images = new ArrayList();
			this.image2tuple = new HashMap();
			this.sop2tuple = new HashMap();
			this.comparator = null;
			this.shuffled = false;
		}
		
		public DataViewlet(Comparator comparator)
		{
			// ------------------------------------
			this.images = new ArrayList();
			this.image2tuple = new HashMap();
			this.sop2tuple = new HashMap();
			this.comparator = null;
			this.shuffled = false;
			// ------------------------------------
			this.comparator = comparator;
		}

		////////////////////////////////////////////////////////////////////////
		//	accessor
		////////////////////////////////////////////////////////////////////////

		public override Infospace infospace()
		{
			return (this.image2tuple.size() == 0) ? null : ((DataNode)this.image2tuple.keySet().iterator().next()).infospace();
		}

		public override Collection content()
		{
			if (this.shuffled)
			{
				this.sort();
			}
			return Collections.unmodifiableList(this.images);
		}

		public override int rank()
		{
			return 1;
		}

		public override int length(int dimension)
		{
			if (dimension != 0)
			{
				throw new java.util.NoSuchElementException();
			}
			return this.image2tuple.size();
		}
		
		public override DataNode image(DataPoint point)
		{
			DataViewlet.Tuple tuple = this.point2tuple(point);
			return tuple == null ? null : tuple.image;
		}
		
		public override DataNode image(string sopref)
		{
			return this.sopInstance(new SopReference(sopref));
		}
		
		public override DataNode sopInstance(SopReference sopref)
		{
			if ((sopref == null) || !sopref.isValid())
			{
				return null;
			}
			DataViewlet.Tuple tuple = (DataViewlet.Tuple) this.sop2tuple.@get(sopref);
			return tuple == null ? null : tuple.image;
		}
		
		public override DataNode presentation(DataPoint point)
		{
			return this.presention(this.point2tuple(point));
		}
		
		public override DataNode presentation(lornevia.data.model.DataNode image)
		{
			return this.presention((DataViewlet.Tuple) this.image2tuple.@get(image));
		}
		
		public override bool contains(lornevia.data.model.DataNode image)
		{
			return this.image2tuple.containsKey(image);
		}
		
		private DataNode presention(DataViewlet.Tuple tuple)
		{
			if (tuple == null)
			{
				return null;
			}
			if (tuple.state == null)
			{
				tuple.state = this.derive(tuple.image);
			}
			return tuple.state;
		}
		
		public virtual DataNode derive(DataNode image)
		{
			return SoftcopyPresentation.derive(image);
		}

		////////////////////////////////////////////////////////////////////////
		//	modifier
		////////////////////////////////////////////////////////////////////////
		
		public virtual void setComparator(java.util.Comparator comparator)
		{
			if (this.comparator == comparator)
			{
			}
			else
			{
				this.comparator = comparator;
				this.reconcile();
			}
		}
		
		public virtual Comparator getComparator()
		{
			return this.comparator;
		}
		
		public virtual void put(java.util.List images, List states)
		{

			if (images == null)
			{
				throw (new java.lang.IllegalArgumentException());
			}
			if ((states != null) && (images.size() != states.size()))
			{
				throw (new java.lang.IllegalArgumentException());
			}
			try
			{
				for (int i = 0; i < images.size(); ++i)
				{
					lornevia.data.model.DataNode state = null;
					if ((states != null) && (i < states.size()))
					{
						state = (lornevia.data.model.DataNode) states.@get(i);
					}
					DataNode image = (lornevia.data.model.DataNode) images
							.@get(i);
					this.innerPut(image, state);
				}
			}
			finally
			{
				this.reconcile();
			}
		}
		
		public virtual void put(lornevia.data.model.DataNode image, lornevia.data.model.DataNode state)
		{
			
			this.innerPut(image, state);
			this.reconcile();
		}
		
		public virtual void put(lornevia.data.model.DataNode image, lornevia.data.model.DataNode state, DataPoint position)
		{
			
			this.innerPut(image, state, position);
			this.reconcile();
		}
		
		private void innerPut(lornevia.data.model.DataNode image, lornevia.data.model.DataNode state)
		{
			
			this.innerPut(image, state, new DataPoint(this.images.size()));
		}
		
		private void innerPut(lornevia.data.model.DataNode image, lornevia.data.model.DataNode state, DataPoint position)
		{
			
			if (image == null)
			{
				throw new java.lang.IllegalArgumentException();
			}
			DataViewlet.Tuple tuple = (DataViewlet.Tuple) this.image2tuple.@get(image);
			if (tuple != null)
			{
				if ((state != null) && ((object) state != (object) tuple.state))
				{
					tuple.state = state;
					this.recordChange(lornevia.data.model.StateTransition.Modified, image);
				}
			}
			else
			{
				tuple = new DataViewlet.Tuple(image);
				tuple.state = state;
				this.images.@add(position.@get(0), image);
				this.image2tuple.put(image, tuple);
				this.sop2tuple.put(new SopReference(image), tuple);
				this.recordChange(lornevia.data.model.StateTransition.Added, image);
			}
		}
		
		public virtual DataNode @remove(lornevia.data.model.DataNode image)
		{
			
			lornevia.data.model.DataNode state = this.innerRemove(image);
			this.raise();
			return state;
		}
		
		public virtual void @remove(Collection images)
		{
			if ((images == null) || (images.size() == 0))
			{
				return;
			}
			for (java.util.Iterator iter = images.iterator(); iter.hasNext();)
			{
				DataNode image = (DataNode) iter.next();
				this.innerRemove(image);
			}
			this.raise();
		}
		
		private DataNode innerRemove(DataNode image)
		{
			
			DataViewlet.Tuple tuple = (DataViewlet.Tuple) this.image2tuple
					.@remove(image);
			if (null == tuple)
			{
				return null;
			}
			else
			{
				this.sop2tuple.@remove(new SopReference(image));
				lornevia.data.model.DataNode state = tuple.state;
				
				this.images.@remove(image);
				this.recordChange(lornevia.data.model.StateTransition.Removed,
						image);
				return state;
			}
		}

		public virtual void clear()
		{
			if (this.image2tuple.size() == 0)
			{
				return;
			}
			this.image2tuple.clear();
			this.sop2tuple.clear();
			this.images.clear();
			this.clearChanges();
			this.recordChange(lornevia.data.model.StateTransition.Reset, null);
			this.raise();
		}

		////////////////////////////////////////////////////////////////////////
		//	internal utility
		////////////////////////////////////////////////////////////////////////

		private void reconcile()
		{
			if (this.comparator != null)
			{
				this.shuffled = true;
				this.recordChange(
						lornevia.data.model.StateTransition.Modified, null);
			}
			this.raise();
		}
		
		private DataViewlet.Tuple point2tuple(DataPoint point)
		{
			
			if ((point == null) || (point.rank() != 1))
			{
				return null;
			}
			if (this.image2tuple.size() == 0)
			{
				return null;
			}
			int i = point.@get(0);
			if ((i < 0) || (i >= this.images.size()))
			{
				return null;
			}
			if (this.shuffled)
			{
				this.sort();
			}
			return (DataViewlet.Tuple) this.image2tuple.@get(this.images.@get(i));
		}

		private void sort()
		{
			if (this.shuffled)
			{
				if (this.comparator != null)
				{
					java.util.Collections.sort(this.images, this.comparator);
				}
				this.shuffled = false;
			}
		}

		////////////////////////////////////////////////////////////////////////
		//	private class
		////////////////////////////////////////////////////////////////////////
		private sealed class Tuple
		{
			public readonly DataNode image;
			public DataNode state;
			public Tuple(DataNode image)
			{
				this.image = image;
			}
		}
		
		private bool shuffled;
		private Comparator comparator;
		private Map image2tuple;
		private List images;
		private Map sop2tuple;
	}
}
