using System;
using lornevia.toolkit;
using lornevia.data.model;


using lornevia.core;

namespace lornevia.imaging
{
    using lornevia.toolkit.imaging;
	using ContextAspect = lornevia.core.ContextAspect;
	using ContextAspectFactory = lornevia.core.ContextAspectFactory;
    using DataEntity = lornevia.data.model.DataEntity;
	using DataSentry = lornevia.data.model.DataSentry;
	using DataSet = lornevia.data.model.DataSet;
    using Connection = lornevia.toolkit.Connection;
	
	/// <summary>Associates LorneVia meditions with DataSets.</summary>
	/// <seealso cref="lornevia.core.ContextAspectFactory"/>
	public abstract class ImagingAspect : ContextAspect
	{
        /// <summary>Association key under which guard tokens are registered.</summary>
		const System.String GUARD = "..oereserved.ImagingAspect.cache";

		/// <summary>Column tag of the aspect family in a dataset.</summary>
		private const int AspectGroup = 1074597888;

		private readonly ImagingConnection imagingConnection;
		private readonly ContextAspectFactory aspectFactory;
		private readonly DataSet source;
		
		private DataSentry hSource;
		
		private readonly int identity;
		/// <summary>Unique id counter and incrementer.</summary>
		private static int ordinal;
		
		private lornevia.data.model.DataSet.ContextAspects aspects;
		
		/// <summary>Object container for child ImagingAspects.</summary>
		public java.util.ArrayList children;
		
		private System.Collections.ArrayList parents;

        private static readonly ImagingAspect[] empty = new ImagingAspect[0];

        private static ContextAspect[] noAspects;
		
		/// <summary>Constructs a ContextAspect aspect object and sets the associated DataSet</summary>
		/// <param name="host">DataSet to associate with aspect object</param>
		/// <param name="factory">The context factory holding the aspect</param>
		public ImagingAspect(DataSet host, ContextAspectFactory factory)
		{
			if (host == null)
			{
				System.ArgumentException ae = new System.ArgumentException("host");
				throw ae;
			}
			if (factory == null)
			{
				System.ArgumentException ae = new System.ArgumentException("factory");
				throw ae;
			}

			// The lock on the type serializes the shared counter across all instances, so each
			// identity is unique within the process.
			lock (typeof(ImagingAspect))
            {
                identity = ordinal++;
			}

			source = host;
			this.aspectFactory = factory;
			// The connection must be registered under this key, or construction fails with
			// InvalidOperationException. That check comes before any state is attached to the
			// host.
			imagingConnection = (ImagingConnection)factory.get("#Toolkit");
			// Add this aspect to the host's
			// natural table of aspects.
			if (imagingConnection == null)
			{
				System.Exception ise = new System.InvalidOperationException("'null' connection");
				throw ise;
			}
			// initSentry is virtual and runs from the constructor. An override therefore runs
			// before subclass constructors have set their fields.
			hSource = initSentry();
			// Registering last means a half-built aspect is never placed in the host's column when
			// validation throws.
			append(host, this);
		}
		
		
		/// <summary>Adds a parent as an ImagingAspect to this ImagingAspect.</summary>
		/// <param name="parent">An ImagingAspect parent to add to this ImagingAspect</param>
        /// <exception cref="NullReferenceException">If the passed object instance is null</exception>
		virtual public void  addParent(ImagingAspect parent)
		{
			if (parent == null)
				throw new NullReferenceException();
		    if (parents == null)
		        parents = new System.Collections.ArrayList();
			// Duplicates are ignored, so the hooks fire once per distinct parent.
			if (parents.Contains(parent))
				return ;
			parents.Add(parent);
			// The parent is told first, then this aspect's own hook runs. Overrides may rely on
			// this order.
			parent.childAdded(this);
			parentAdded(parent);
		}
		
		/// <summary>Removes a parent from the ImagingAspect.</summary>
		/// <param name="parent">An ImagingAspect parent to remove from this ImagingAspect</param>
		virtual public void  removeParent(ImagingAspect parent)
		{
			if (parent == null)
				throw new NullReferenceException();
			if (parents == null)
				return ;
			// An unknown parent is silently ignored, and no hooks fire.
			int index = parents.IndexOf(parent);
			if (index >= 0)
			{
				parents.RemoveAt(index);
				parent.childRemoved(this);
				parentRemoved(parent);
			}
		}
		
		/// <summary>Method invoked when a parent is added.</summary>
		/// <param name="parent">The ImagingAspect parent added to this ImagingAspect</param>
		public virtual void  parentAdded(ImagingAspect parent)
		{
		}
		
		/// <summary>Method invoked when a parent is removed.</summary>
		/// <param name="parent">An ImagingAspect parent to remove from this ImagingAspect</param>
		public virtual void  parentRemoved(ImagingAspect parent)
		{
		}
		
		/// <summary>Method invoked when a child is added.</summary>
		/// <param name="child">The ImagingAspect child added to this ImagingAspect</param>
		public virtual void  childAdded(ImagingAspect child)
		{
		}
		
		/// <summary>Method invoked when a child is removed.</summary>
		/// <param name="child">The ImagingAspect child removed from this ImagingAspect</param>
		public virtual void  childRemoved(ImagingAspect child)
		{
		}
		
		/// <summary>Returns an array of the parents of this ImagingAspect.</summary>
        /// <returns>An array of ImagingAspect objects.</returns>
		virtual public ImagingAspect[] getParents()
		{
            // The shared empty array is returned when there are no parents, so callers must not
            // write into it.
            return !(hasParents()) ? empty : (ImagingAspect[]) parents.ToArray(typeof(ImagingAspect));
		}
		
		/// <summary>Sets the parents of this ImagingAspect.</summary>
        public virtual void setParents(ImagingAspect[] parents)
		{
			// The list is replaced directly: no childAdded or parentAdded hooks fire, and any old
			// parents are not notified. A null array throws.
			this.parents = new System.Collections.ArrayList(parents);
		}
		
		/// <summary>Returns a boolean indicating whether or not the aspect has parents.</summary>
		/// <returns><b>true</b> if the aspect has parents; <b>false</b> if not.</returns>
		virtual public bool hasParents()
		{
		    return parents!=null && parents.Count>0;
		}
		
		/// <summary>Helper method. The "owner" of this aspect will call this method to
		/// delegate tag identification of aspects. When overriding dependent
		/// aspects should have access to parents and children.
		/// </summary>
		/// <returns>An array of tag integer constants.</returns>
        public virtual int[] getCandidateTags()
		{
			return new int[0];
		}
		
		/// <summary>Initializes the aspect based on the type of tag.</summary>
		/// <param name="tag">The  the factory will be using to bind an aspect to a dataset
		/// </param>
        public virtual void  initializeAspect(int tag)
		{
		}
		
		/// <summary>Returns an array of the children of this ImagingAspect.</summary>
		virtual public ImagingAspect[] getChildren()
		{
		    // Children are stored as datasets and bound through the factory on each call. Datasets
		    // that yield no aspect are skipped, so the result can be shorter than children.size().
		    if(!hasChildren()) return empty;
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			for(int i=0; i<children.size(); i++)
			{
				ImagingAspect aspect = (ImagingAspect)aspectFactory.bind((DataSet)children.get(i));
				if(aspect==null) continue;
				list.Add(aspect);
			}
			return (ImagingAspect[])list.ToArray(typeof(ImagingAspect));
		}
		
		/// <summary>Rebuilds the children from the datasets found in the candidate sequences of the
		/// host: datasets that left them lose this parent, and the others are bound through the
		/// factory and get this aspect as a parent.</summary>
		public virtual void  updateChildren()
		{
			java.util.ArrayList current = new java.util.ArrayList();
			int[] tags = getCandidateTags();
			for (int t = 0; t < tags.Length; t++)
			{
				SequenceAttribute items = source.get(tags[t]) as SequenceAttribute;
				if (items == null)
					continue;
				for (int i = 0; i < items.size(); i++)
				{
					DataSet item = items.get(i);
					if (item != null && !current.contains(item))
						current.add(item);
				}
			}
			ImagingAspect[] old = getChildren();
			for (int i = 0; i < old.Length; i++)
			{
				if (!current.contains(old[i].host()))
					old[i].removeParent(this);
			}
			children = current;
			ImagingAspect[] actual = getChildren();
			for (int i = 0; i < actual.Length; i++)
				actual[i].addParent(this);
		}
		
		/// <summary>Returns a boolean indicating whether or not this ImagingAspect has children.</summary>
		/// <returns><b>true</b> if this ImagingAspect has children; <b>false</b> if not.</returns>
		virtual public bool hasChildren()
		{
		    return children!=null && children.size()>0;
		}

		/// <summary>Retrieves an aspect from the family column.</summary>
		/// <param name="tag">The column tag to retrieve the aspect for.</param>
		/// <returns>The aspect instance, or <b>null</b> if it is not present.</returns>
		virtual public System.Object get(int tag)
		{
			// The family column is looked up once and then cached. Later changes to the host's
			// table object are not seen.
			if (aspects == null)
			{
				aspects = source.aspects(aspectFactory);
			}
			return aspects.get(tag);
		}
		
		/// <summary>Query a dataset's family column for an aspect.</summary>
		/// <param name="tag">The column tag of the aspect to check for.</param>
		/// <returns><b>True</b> is returned if the dataset either has a corresponding
		/// aspect (column value) installed; otherwise <b>false</b> is returned.
		/// </returns>
		virtual public bool contains(int tag)
		{
			if (aspects == null)
			{
				aspects = source.aspects(aspectFactory);
			}
			return aspects.contains(tag);
		}
		
		/// <summary>Sets a dataset's family column for an aspect.</summary>
		/// <param name="tag">The column tag to associate with the aspect value.</param>
		/// <param name="value">The DataSet aspect to be associated with the column tag.</param>
		virtual public void  set(int tag, System.Object value)
		{
			if (aspects == null)
			{
				aspects = source.aspects(aspectFactory);
			}
			aspects.set(tag, value);
		}
		
		/// <summary>Removes an aspect from the given tag.</summary>
		/// <param name="tag">The column to remove.</param>		
		virtual public void  remove(int tag)
		{
			if (aspects == null)
			{
				aspects = source.aspects(aspectFactory);
			}
			aspects.remove(tag);
		}
		
		/// <summary>Gets the context factory object this aspect belongs to.</summary>
		/// <returns>A ContextAspectFactory object - the factory object this belongs to..</returns>
		virtual public ContextAspectFactory factory()
		{
			return aspectFactory;
		}
		
		/// <summary>Returns the Connection object for the aspect.</summary>
		/// <returns>An object implementing the Connection interface.</returns>
		virtual public ImagingConnection connection()
		{
			return imagingConnection;
		}
		
		/// <summary>Returns a handle to the data set being referenced.</summary>
		/// <returns>A DataSet object - the Data Set this aspect refers to.</returns>
		virtual public DataSet host()
		{
			return source;
		}
		
		/// <summary>Handles un-binding of this aspect from its DataSet.</summary>
		virtual public void  unbind()
		{
		}
		
		public override System.String ToString()
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder(this.GetType().FullName);
			buf.Append('@');
			// The identity is shown in hexadecimal, so instance 26 prints as "1a".
			buf.Append(System.Convert.ToString(this.identity, 16));
			buf.Append('[');
			if (source != null)
				buf.Append(source.name());
			buf.Append(']');
			return buf.ToString();
		}
		
		/// <summary>
		/// Gets the DataSentry help object.
		/// </summary>
		/// <returns><see cref="DataSentry"/> help object
		/// associated with this aspect.</returns>
		virtual public DataSentry sentry()
		{
			return hSource;
		}
		
		/// <summary>
		/// Creates DataSentry aspect helper object.
		/// </summary>
		/// <returns>New DataSentry object.</returns>
		public virtual DataSentry initSentry()
		{
			return new DataSentry(source);
		}
		
		/// <summary>Appends the candidate to the host's local ContextAspect family (column).</summary>
		/// <param name="host">The source dataset the ContextAspect is based on</param>
		/// <param name="candidate">The ContextAspect to append</param>
		public static void  append(DataSet host, ContextAspect candidate)
		{
			if (host == null)
			{
				System.ArgumentException ae = new System.ArgumentException("host");
				throw ae;
			}
			if (candidate == null)
			{
				System.ArgumentException ae = new System.ArgumentException("candidate");
				throw ae;
			}
			// The column is looked up through the candidate's own factory, not through a
			// caller-supplied one.
			DataSet.ContextAspects aspects = host.aspects(candidate.factory());
			// Skip if the current aspect is this.
			ContextAspect cur = (ContextAspect) aspects.get(AspectGroup);
			// Setting the same candidate again is skipped. A different one replaces the current
			// entry.
			if (cur == candidate)
			{
				return ;
			}
			aspects.set(AspectGroup, candidate);
		}
		
		/// <summary>Removes the candidate from the host's local ContextAspect family (column).</summary>
		/// <param name="host">The source dataset the ContextAspect is based on</param>
		/// <param name="candidate">The ContextAspect to remove</param>
		public static void  remove(DataSet host, ContextAspect candidate)
		{
			if (host == null)
			{
				System.ArgumentException ae = new System.ArgumentException("host");
				throw ae;
			}
			if (candidate == null)
			{
				System.ArgumentException ae = new System.ArgumentException("candidate");
				throw ae;
			}
			DataSet.ContextAspects aspects = host.aspects(candidate.factory());
			ContextAspect cur = (ContextAspect) aspects.get(AspectGroup);
			// The entry is removed only when the candidate is the one registered, so another
			// aspect in the column stays in place.
			if (cur == candidate)
			{
				aspects.remove(AspectGroup);
			}
		}
		
		/// <summary>
        /// Looks in this host's local ContextAspect family (column) for the instance of given factory.
        /// </summary>
		/// <param name="host">Source dataset to query.</param>
		/// <param name="factory">Context table factory reference.</param>
		/// <returns>context instance or <c>null</c> if not found.</returns>
        /// <exception cref="ArgumentException">If either arguments are null
        /// references.</exception>
		public static ContextAspect seek(DataSet host, ContextAspectFactory factory)
		{
			if (host == null)
			{
				System.ArgumentException ae = new System.ArgumentException("host");
				throw ae;
			}
			if (factory == null)
			{
				System.ArgumentException ae = new System.ArgumentException("factory");
				throw ae;
			}
			// This returns null when nothing is registered. The cast throws if the column holds a
			// non-aspect value.
			return (ContextAspect)host.aspects(factory).get(AspectGroup);
		}
		
		/// <summary>
		/// Registers a token under the connection association.
		/// </summary>
		/// <param name="token">session object reference to guard</param>
		public virtual void  cache(System.Object token)
		{
			Association assoc = connection().getAssociation();
			// The lock on the association serializes the guard list across aspects sharing one
			// connection. The list is created on first use.
			lock (assoc )
			{
                System.Collections.IList list = (System.Collections.IList) assoc.get(GUARD);
				if (list == null)
				{
                    list = new System.Collections.ArrayList();
                    assoc.put(GUARD, list);
				}
                // Duplicates are allowed, so a token cached twice needs two clear calls.
                list.Add(token);
			}
		}

		/// <summary>
		/// Removes token under the connection association.
		/// </summary>
		/// <param name="token">token session object reference to guard</param>
        public virtual void  clear(System.Object token)
        {
            Association assoc = connection().getAssociation();
            lock (assoc)
            {
                System.Collections.IList list = (System.Collections.IList)assoc.get(GUARD);
                // This assumes cache ran first on the same association. With no list registered,
                // it throws NullReferenceException.
                list.Remove(token);
                // The empty list is dropped so the association holds no stale entry. The next
                // cache call creates a new one.
                if (list.Count == 0)
                {
                    assoc.remove(GUARD);
                }
            }
        }
    }
}
