/*
 * Scroller that creates a NetDataIndexer for each viewer and pages through it one image at a time.
 */
namespace lornevia.application.telleren.net.imaging.utilities
{
	using lornevia.application.imaging.utilities;
	using lornevia.data;
	using lornevia.embryos.client.imaging;
	using lornevia.imaging.viewer;
	
	public class NetScroller:Scroller
	{
		public NetScroller():base()
		{
		}
		public override DataIndexer createIndexer(Viewer viewer)
		{
			
			DataIndexer indexer = new NetDataIndexer(viewer);
			return indexer;
		}
		
		public override int getPageSize(DataIndexer indexer)
		{
			// The page size is 1 whatever the indexer holds.
			int pageSize = 1;
			return pageSize;
		}
	}
}
