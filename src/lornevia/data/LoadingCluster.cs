/*
 * Gives a cluster's nodes deferred bulk data when endUpdate runs with deferral() at 1. Each node
 * in the content passes through BulkResolver. A node that resolveNakedBulk cannot handle and that
 * has no children gets a bulk from the cluster's LoadMaster. Clearing stops that loader and
 * creates a new one.
 */
using java.util;
using lornevia.data.model;

namespace lornevia.data
{
	public class LoadingCluster : DataCluster
	{
		private LoadMaster loadMaster;
		private C4XmlReader.Resolver bulkResolver;

		protected virtual DeferredBulk newDeferredImpl(DataNode node)
		{
			return loadMaster.newBulk(node);
		}

		public LoadingCluster()
		{
			bulkResolver = new BulkResolver(this);
			loadMaster = new LoadMaster(this);
		}

		public override void endUpdate()
		{
			// Resolution happens before base.endUpdate, and only when deferral() equals 1.
			if(deferral() == 1)
				resolveBulkReferences();
			base.endUpdate();
		}

		public virtual LoadMaster loader()
		{
			return loadMaster;
		}

		public virtual C4XmlReader.Resolver resolver()
		{
			return bulkResolver;
		}

		public override void clear()
		{
			loadMaster.stop();
			base.clear();
			// The replacement loader serves later newDeferredImpl calls instead of the stopped
			// one.
			loadMaster = new LoadMaster(this);
		}

		protected virtual void resolveBulkReferences()
		{
			// The loop walks a copy of content(), so changes made while resolving do not disturb
			// the iteration.
			Collection list = new ArrayList(content());
			Iterator nodes = list.iterator();
			while(nodes.hasNext())
				bulkResolver.resolve(this, (DataNode)nodes.next());
		}

		public class BulkResolver : C4XmlReader.Resolver
		{
			private LoadingCluster owner;

			public BulkResolver(LoadingCluster owner)
			{
				this.owner = owner;
			}

			public override void resolveBulk(DataCluster cluster, DataNode node)
			{
				// A deferred bulk is set only when resolveNakedBulk returns false and the node has
				// no children.
				if(!resolveNakedBulk(cluster, node)
					&& node.children().size() == 0)
						setBulk(node, owner.newDeferredImpl(node));
			}
		}
	}
}
