/*
 * Maps scrolling onto the stack child of a lock-step data view and keeps its MPR image in step
 * with it. The constructor finds the viewer's first data view. If it is a
 * LockStepDataViewReflector, the constructor attaches a data listener and runs dataSourceChanged,
 * which finds the first StackDataView child and takes the image at that index as the MPR image.
 * The offset lives as an aspect on the MPR image in its own context. setOffset writes it and moves
 * the MPR base plane to the centre of the chosen stack image. ImageStateListener rereads the
 * offset when the MPR image's volume aspect changes outside a scroll.
 */
namespace lornevia.application.telleren.net.imaging.utilities
{
	
	
	using System;
	using lornevia.application.imaging.utilities;
	using lornevia.application.mirror.imaging.utilities;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.embryos.client.imaging;
	using lornevia.application.mirror.ui.syncscroller;
	using lornevia.core;
	using lornevia.imaging.viewer;
	using lornevia.toolkit.utility;
	
	public class NetDataIndexer:DataIndexer
	{
		/// <summary>
		/// Bound once when the class loads. It is used only to read the MPR image's volume aspect
		/// under tag 1074221059.
		/// </summary>
		private static readonly Context volumeContext = (Context) ContextBroker.bindToObject(ContextBroker.VOLUME_CONTEXT);
		private LockStepDataViewReflector lockStepDataView;
		/// <summary>
		/// -1 means no StackDataView child has been found yet; getNumPoints then reports 0 and
		/// updateMPRImage does nothing.
		/// </summary>
		private int stackViewIndex = - 1;
		private DataNode mprImage;
		/// <summary>
		/// Fallback offset, used only when the MPR image is missing or carries no offset aspect.
		/// </summary>
		private int offset = - 1;
		private StateChangeListener imageListener;
		private DataSource.ChangeListener dataListener;
		/// <summary>
		/// Aspects of an MPR image in its own context: the offset of its stack image, and 1 while
		/// an indexer is scrolling it.
		/// </summary>
		private static int offsetContext = 1;
		private static int scrollingContext = 2;
		
		public NetDataIndexer(Viewer viewer):base(viewer)
		{
			// Both listeners are created before the lookup below, so that dataSourceChanged can
			// already attach imageListener to the MPR image it picks.
			imageListener = new ImageStateListener(this);
			dataListener = new DataSourceListener(this);
			DataView dv = ImageUtils.getFirstDataView(viewer);
			
			if (dv is LockStepDataViewReflector)
			{
				this.lockStepDataView = (LockStepDataViewReflector) dv;
				lockStepDataView.addListener(dataListener);
				// Runs only for a lock-step view; fireChangedEvent can attach the listener later
				// if the view appears after construction.
				this.dataSourceChanged();
			}
		}
		
		public override int getNumPoints()
		{
			int count = 0;
			// Counts along dimension 0 of the stack child; a stack of 12 images gives 12 points.
			if (stackViewIndex >= 0)
			{
				DataView stackView = NetUtils.dataView(lockStepDataView, "" + stackViewIndex);
				count = stackView.length(0);
			}
			return count;
		}
		public override int getNumPoints(System.String pin)
		{
			return getNumPoints();
		}
		public override int getOffset()
		{
			int offset;
			// The aspect on the MPR image wins over the field: with an aspect of 5 and a field of
			// 3, the result is 5.
			if (mprImage != null && ((DataSet) mprImage).aspects((Context) mprImage).contains(offsetContext))
			{
				offset = ((java.lang.Integer) ((DataSet) mprImage).aspects((Context) mprImage).get(offsetContext)).intValue();
			}
			else
			{
				offset = this.offset;
			}
			return offset;
		}
		
		public override int getOffset(System.String pin)
		{
			return getOffset();
		}
		
		public override void  setOffset(int offset)
		{
			// Compares against getOffset(), so the aspect value decides whether anything moves.
			if (offset != getOffset())
			{
				this.offset = offset;
				// If the MPR image has changed, updateOffset recomputes the field from the new
				// image's volume aspect; the rest of this block still uses the requested offset.
				updateMPRImage();
				if (mprImage != null)
				{
					setOutofSync(offset);
					((DataSet) mprImage).aspects((Context) mprImage).set(offsetContext, new java.lang.Integer(offset));
					((DataSet) mprImage).aspects((Context) mprImage).set(scrollingContext, new java.lang.Integer(1));
					StackDataView stackView = (StackDataView) NetUtils.dataView(lockStepDataView, "" + stackViewIndex);
					DataNode img = stackView.image(new DataPoint(offset));
					// The scrolling aspect is 1 around this write. Any aspect change it raises
					// therefore makes ImageStateListener only fire a changed event, instead of
					// searching for the offset again and overwriting it.
					PlaneUtils.baseplane((DataSet) mprImage).set(537350422, Vector.toArray(PlaneUtils.imageCenter((DataSet) img)));
					((DataSet) mprImage).aspects((Context) mprImage).set(scrollingContext, new java.lang.Integer(0));
				}
			}
			else
			{
				if (mprImage != null)
				{
					// The offset is unchanged, but the out-of-sync mark is still refreshed from
					// the current stack image.
					setOutofSync(offset);
				}
			}
		}
		
		/// <summary>
		/// Copies the outOfSync string of the stack image at offset onto the MPR image, or removes
		/// it from the MPR image when the stack image has none. Every caller calls it only while
		/// mprImage is non-null.
		/// </summary>
		private void  setOutofSync(int offset)
		{
			StackDataView stackView = (StackDataView) NetUtils.dataView(lockStepDataView, "" + stackViewIndex);
			DataNode img = stackView.image(new DataPoint(offset));
			if (img != null && ((DataSet) img).contains(SyncScroller.Model.outOfSync))
			{
				System.String outOfSync = ((DataSet) img).getStringAt(SyncScroller.Model.outOfSync, 0);
				((DataSet) mprImage).setAt(SyncScroller.Model.outOfSync, 0, outOfSync);
			}
			else if (mprImage != null && ((DataSet) mprImage).contains(SyncScroller.Model.outOfSync))
			{
				((DataSet) mprImage).remove(SyncScroller.Model.outOfSync);
			}
		}
		
		public override void  setOffset(System.String pin, int offset)
		{
			setOffset(offset);
		}
		
		public override void  fireChangedEvent()
		{
			// Attaches only the data listener here; the stack index and the MPR image are picked
			// up on the next data source change event.
			if (lockStepDataView == null)
			{
				DataView dv = ImageUtils.getFirstDataView(getViewer());
				
				if (dv is LockStepDataViewReflector)
				{
					this.lockStepDataView = (LockStepDataViewReflector) dv;
					lockStepDataView.addListener(dataListener);
				}
			}
			// Notifies the base class's listeners even when no lock-step view was found.
			base.fireChangedEvent();
		}
		
		private void  dataSourceChanged()
		{
			// The search runs only once; the first StackDataView index is kept through later data
			// source changes.
			if (stackViewIndex < 0)
			{
				for (int i = 0; i < lockStepDataView.length(0); i++)
				{
					if (NetUtils.dataView(lockStepDataView, "" + i) is StackDataView)
					{
						stackViewIndex = i;
						break;
					}
				}
			}
			updateMPRImage();
		}
		
		private void  updateMPRImage()
		{
			if (lockStepDataView != null && stackViewIndex >= 0)
			{
				// The lock-step view's image at the stack child's index is treated as the MPR
				// image.
				DataNode newMPRImage = lockStepDataView.image(new DataPoint(stackViewIndex));
				if (mprImage != newMPRImage)
				{
					// The old image's listener is removed first, so aspect changes on a replaced
					// image no longer move the offset.
					if (mprImage != null)
					{
						((DataSet) mprImage).removeListener(imageListener);
					}
					this.mprImage = newMPRImage;
					if (mprImage != null)
					{
						// Reads the node stored under tag 1074221059 in volumeContext;
						// updateOffset finds it in the stack child. A null node leaves the offset
						// as it was.
						updateOffset((DataNode) ((DataSet) mprImage).getAspect(volumeContext, 1074221059));
						((DataSet) mprImage).addListener(imageListener);
					}
					// Fires even when the new MPR image is null, so scrollers see that the image
					// is gone.
					fireChangedEvent();
				}
			}
		}
		
		private void  updateOffset(DataNode image)
		{
			if (image == null)
			{
				return ;
			}
			DataView stackView = NetUtils.dataView(lockStepDataView, "" + stackViewIndex);
			this.offset = 0;
			// Matches by reference. If nothing matches, offset ends at the stack length; a stack
			// of 4 images gives offset 4.
			while (this.offset < stackView.length(0))
			{
				if (stackView.image(new DataPoint(this.offset)) == image)
					break;
				this.offset++;
			}
			setOutofSync(this.offset);
			((DataSet) mprImage).aspects((Context) mprImage).set(offsetContext, new java.lang.Integer(this.offset));
			fireChangedEvent();
		}

        #region Nested Types

        #region Nested Type: DataSourceListener

        /// <summary>
        /// Forwards every data source change of the lock-step view to dataSourceChanged.
        /// </summary>
        public class DataSourceListener : DataSource.ChangeListener
        {
            private NetDataIndexer enclosingInstance;

            public DataSourceListener(NetDataIndexer enclosingInstance)
            {
                if (enclosingInstance == null)
                {
                    throw new System.NullReferenceException();
                }
                this.enclosingInstance = enclosingInstance;
            }

            public virtual void occurred(DataSource source, DataSource.ChangeEvent e)
            {
                enclosingInstance.dataSourceChanged();
            }
        }

        #endregion

        #region Nested Type: ImageStateListener

        public class ImageStateListener : StateChangeListener
        {
            private NetDataIndexer enclosingInstance;

            public ImageStateListener(NetDataIndexer enclosingInstance)
            {
                if (enclosingInstance == null)
                {
                    throw new System.NullReferenceException();
                }
                this.enclosingInstance = enclosingInstance;
            }

            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                // Every change in the event is checked; only aspect changes with tag 1074221059
                // are handled.
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AspectStateChange)
                    {
                        int tag = ((AspectStateChange) e.get(i)).tag();
                        switch (tag)
                        {
                            case 1074221059:
                                if (enclosingInstance.mprImage != null)
                                {
                                    // A scrolling aspect of 1 means setOffset is moving the base
                                    // plane, so the offset it stored is kept and only a changed
                                    // event goes out.
                                    if (((DataSet) enclosingInstance.mprImage).aspects((Context) enclosingInstance.mprImage).contains(scrollingContext) && ((java.lang.Integer) ((DataSet) enclosingInstance.mprImage).aspects((Context) enclosingInstance.mprImage).get(scrollingContext)).intValue() == 1)
                                    {
                                        enclosingInstance.fireChangedEvent();
                                    }
                                    else
                                    {
										// The volume aspect of the source has changed - this only makes sense if the source is an image
										// with children.
										enclosingInstance.updateOffset((DataNode) ((DataSet) ((DataNode) source)).getAspect(volumeContext, 1074221059));
                                    }
                                }
                                break;

                            default:

                                break;
                        }
                    }
                }
            }
        }

        #endregion

        #endregion
	}
}
