/*
 * Adjusts the sync scroller for viewers whose first data view is a LockStepDataViewReflector. For
 * those viewers, getDataView returns a StackDataView obtained through NetUtils, indexing uses
 * NetDataIndexer, and an out-of-sync marker is removed from the third image. Indexers are created
 * once per viewer and kept in viewerIndexerMap.
 */
using lornevia.data;
using lornevia.data.model;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.syncscroller;
using lornevia.application.imaging.utilities;
using lornevia.application.telleren.net.imaging.utilities;
using lornevia.embryos.client.imaging;
using lornevia.imaging.viewer;
using com.ms.vjsharp.cor;
using java.lang;

namespace lornevia.application.telleren.net.ui.syncscroller
{
	public class NetSyncScroller : SyncScroller
	{
		[JavaFlags(4)]
		public override DataView getDataView(Viewer viewer)
		{
			DataView dataView = base.getDataView(viewer);
			if (dataView is LockStepDataViewReflector)
			{
				LockStepDataViewReflector dataViewReflector = (LockStepDataViewReflector)base.getDataView(viewer);
				// The key passed to NetUtils is the string "2"; the returned view must be a
				// StackDataView, or the cast throws.
				dataView = (StackDataView)NetUtils.dataView(dataViewReflector, new StringBuffer().append("").append(2).ToString());
			}
			return dataView;
		}

		[JavaFlags(4)]
		public override DataIndexer createIndexer(Viewer viewer)
		{
			DataView dataView;
			DataIndexer dataIndexer;
			// Reusing the cached indexer lets an offset set through scrollToOffset stay in effect
			// for that viewer.
			if (this.viewerIndexerMap.containsKey(viewer))
			{
				dataIndexer = (DataIndexer)this.viewerIndexerMap.get(viewer);
			}
			else
			{
				dataView = ImageUtils.getFirstDataView(viewer);
				if (dataView is LockStepDataViewReflector)
				{
					dataIndexer = new NetDataIndexer(viewer);
				}
				else
				{
					dataIndexer = new DataIndexer(viewer);
				}
				this.viewerIndexerMap.put(viewer, dataIndexer);
				
			}
			return dataIndexer;
		}
		
		[JavaFlags(4)]
		public override void scrollToOffset(Viewer viewer, int offset)
		{
			DataIndexer dataIndexer = this.createIndexer(viewer);
			dataIndexer.setOffset(offset);
			return;
		}

		[JavaFlags(4)]
		public override void removeNotLinkedText(Viewer viewer)
		{
			DataView dataView = ImageUtils.getFirstDataView(viewer);
			// Requires at least three images because the marker is read from index 2.
			if (dataView is LockStepDataViewReflector && dataView.length(0) >= 3)
			{
				DataNode dataNode = dataView.image(new DataPoint(2));
				// The marker value is set to an empty string before the entry is removed.
				if (((DataSet)dataNode).contains(SyncScroller.Model.outOfSync))
				{
					((DataSet)dataNode).setAt(SyncScroller.Model.outOfSync, 0, "");
					((DataSet)dataNode).remove(SyncScroller.Model.outOfSync);
				}
			}
			return;
		}
	}
}
