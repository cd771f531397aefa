/*
 * Presents a set of image files as a navigable data source. The navigator keeps its own position,
 * while the Relay owns the cluster the files were loaded into. readTo and read both delegate to
 * the relay, which copies the nearest enclosing data node into another cluster.
 */
using System;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.data.imageio
{
	public partial class ImageNavigator : DataSourceNavigator
	{
        public partial class Relay : ActiveNavigator.Relay
        {
            public readonly DataCluster cluster;
            public virtual void readTo(ImageNavigator navy, DataCluster target)
            {
                // Works on a clone so the caller's navigator keeps its position while this one
                // climbs to the nearest DataNode ancestor.
                if (!(navy.dataEntity() is DataNode)) {
                    navy = (ImageNavigator)navy.MemberwiseClone();
                    while (navy.moveToParent()
                        && !(navy.dataEntity() is DataNode)) {
                    }
                }

                // read() passes the relay's own cluster, so it returns here without adopting
                // anything.
                if (this.cluster == target || target == null) {
                    return;
                }

                target.adoptDataNode((DataNode)navy.dataEntity());
            }
        }

        private Relay relay()
        {
            return (Relay)base.relay;
        }

        public override void readTo(DataCluster destination)
        {
            this.relay().readTo(this, destination);
        }

        public override void read()
        {
            this.relay().readTo(this, cluster());
        }

        public override DataCluster cluster()
        {
            return relay().cluster;
        }

        public override String source()
        {
            return "Image files";
        }

        public ImageNavigator(DataCluster cluster, DataSourceNavigator.ErrorHandler errhan, String[] dsn) : base(cluster.getRoot(), new Relay(cluster, errhan, dsn))
        {
        }

        protected ImageNavigator(DataNavigator other) : base(other)
        {
        }

        public override Object MemberwiseClone()
        {
            // Copy-constructs so that readTo can move the clone without moving this navigator.
            return new ImageNavigator(this);
        }
	}
}
