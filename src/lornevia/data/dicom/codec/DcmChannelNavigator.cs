using lornevia.data;
using lornevia.data.dicom.channels;
using lornevia.data.model;

namespace lornevia.data.dicom.codec
{
	/// <summary>
	/// Navigator browsing a <see cref="DataCluster"/>.
	/// </summary>
	public class DcmChannelNavigator : DataSourceNavigator
	{
		/// <summary>Provides contextual methods to support a DcmChannelNavigator.</summary>
		public interface Provider
		{
			/// <since>D-Viewer 0.6</since>
			string url();
			/// <summary>
			/// Returns a channel to read the indirect children of the specified node.
			/// </summary>
			/// <param name="node">The node having the channel attached.</param>
			/// <returns>A <tt>DcmInputChannel</tt> for the children.</returns>
			DcmInputChannel children(DataNode node);
			/// <summary>
			/// Reads the subtree into the target cluster.
			/// </summary>
			/// <param name="apex">The apex of the subtree.</param>
			/// <param name="target">The target cluster.</param>
			void readTo(DataNode apex, DataCluster target);
		} // Provider

		private class Relay : ActiveNavigator.Relay
		{
			public readonly Provider provider;
			public readonly DataCluster cluster;
			private readonly Context context;

			public Relay(Provider provider, DataCluster cluster) : base(cluster.getRoot(), new Expander())
			{
				this.provider = provider;
				this.cluster = cluster;
				// The expander built for the base constructor is kept here as its Context.
				context = (Context)(object)expander;
			}

			/// <summary>
			/// Reads the indirect children of a node, once, from the channel the provider gives
			/// for it into the cluster, which places them under the node. The node is marked with
			/// this relay's context when it has been expanded.
			/// </summary>
			public virtual void expand(DataEntity parent)
			{
				DataNode node = parent as DataNode;
				if (node == null || node.getAspect(context, 0) != null)
					return;
				node.setAspect(context, 0, this);
				DcmInputChannel children = provider.children(node);
				if (children == null)
					return;
				try
				{
					new DcmChannelReader().read(cluster, children);
				}
				catch (java.io.IOException e)
				{
					throw new java.lang.IllegalStateException(e.ToString());
				}
				finally
				{
					children.close();
				}
			} // expand

			/// <summary>
			/// Recursive and depth-first, so a very deep tree costs a matching stack depth.
			/// </summary>
			private void expandDescendants(DataNode parent)
			{
				expand(parent);
				java.util.Iterator it = parent.children().iterator();
				while (it.hasNext())
				{
					expandDescendants((DataNode)it.next());
				}
			} // expandDescendants
			
			/// <summary>
			/// Plain reading always throws; use readTo to load records.
			/// </summary>
			public virtual void read(DcmChannelNavigator navy)
			{
				throw new java.lang.UnsupportedOperationException();
			} // read(s)

			// read as much as possible
			public virtual void readTo(DcmChannelNavigator navy, DataCluster target)
			{
				// Works on a copy so that lifting it towards a node never moves the caller's
				// navigator.
				navy = (DcmChannelNavigator)(navy.MemberwiseClone());
				// Climbs until the position is a DataNode, since only nodes can be a subtree apex;
				// if the root is reached without one, nothing is read.
				while(!((navy.dataEntity()) is DataNode))
				{
					if (!navy.moveToParent()) return;
				} // lift navy
				DataNode apex = (DataNode)(navy.dataEntity());
				// Every descendant is expanded before the provider reads, so all children loaded
				// on demand exist in the subtree it copies.
				expandDescendants(apex);
				provider.readTo(apex, target);
			} // readTo(s)
		} // Relay

		/// <summary>
		/// Starts with a fresh, empty cluster for the loaded records.
		/// </summary>
		public DcmChannelNavigator(Provider provider) : this(provider, new DataCluster())
		{
		}

		public DcmChannelNavigator(Provider provider, DataCluster cluster) : base(cluster.getRoot(),
				new Relay(provider, cluster))
		{
		}

		public DcmChannelNavigator(DcmChannelNavigator other) : base(other)
		{
		} // copy ctor

		/// <summary>
		/// Returns a copy built by the copy constructor, which shares the relay and so the same
		/// provider and cluster.
		/// </summary>
		public override object MemberwiseClone() // : DataNavigator
		{
			return new DcmChannelNavigator(this);
		}

		private class Expander : ActiveNavigator.Expander, Context
		{
			/// <summary>
			/// Tries to expand the children in a node or a channel of the source navigator.
			/// </summary>
			/// <param name="parent">The DataEntity whose 'child' members are to be expanded.</param>
			/// <param name="source">The ActiveNavigator requesting the expansion which will render the children
			/// available after function returned.</param>
			public virtual void expand(DataEntity parent, ActiveNavigator source)
			{
				((DcmChannelNavigator)source).relay().expand(parent);
			}
		} // Expander

		private Relay relay()
		{
			return (Relay)(base.relay);
		}

		public virtual Provider provider()
		{
			return relay().provider;
		}

		public override void readTo(DataCluster destination)
		{
			relay().readTo(this, destination);
		}

		public override void read()
		{
			relay().read(this);
		}

		/// <since>D-Viewer 0.8.6</since>
		public override DataCluster cluster()
		{
			return relay().cluster;
		}

		public override string source()
		{
			return provider().url();
		}
	} // DcmChannelNavigator
}
