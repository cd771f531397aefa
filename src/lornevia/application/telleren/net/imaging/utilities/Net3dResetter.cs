namespace lornevia.application.telleren.net.imaging.utilities
{
	using System;
	using System.Drawing;
	using lornevia.application.imaging.utilities;
	using lornevia.data;
	using lornevia.application.mirror.ui.viewingcontrols;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.application.telleren.net.ui.syncscroller;
	using lornevia.application.mirror.ui.syncscroller;
	using lornevia.imaging.volume;
	using lornevia.application.imaging.viewpage;
	
	/// <summary> Resetts the view in the 3dview window.  This is necessary after MPR's as well as
	/// database syncronization.
	/// 
	/// </summary>
	public class Net3dResetter:Resetter
	{
		private ViewPage viewPage;
		
		/// <summary>
		///constructor .
		/// </summary>
		public Net3dResetter(Renderer3D render3d, DataView dv) : base((Renderer3D) null, dv)
		{
		}
		public override Context context()
		{
			Context context = (Context) ContextBroker.bindToObject("#VolumeContext"); 
			return context;
		}
		public override void  resetAll()
		{
			// The scroll link is cleared before the base reset runs, so the reset does not
			// propagate through a still-linked scroller.
			resetSyncScroller();
			base.resetAll();
		}
		/// <summary>
		/// Resets SyncScroller
		/// </summary>
		public virtual void  resetSyncScroller()
		{
			// The view page is looked up once and cached; later calls reuse it even if the
			// toolbar's view page changes.
			if (viewPage == null)
			{
				ToolbarCore core = (ToolbarCore) ContextBroker.bindToObject("@Application.ToolbarCore");
				viewPage = (ViewPage) core.port("#ViewPagePort").pin(0).wire();
			}
			// Only the first NetSyncScroller found among the page objects has its link cleared;
			// the loop stops there.
			if (viewPage != null && viewPage.port("#ObjectsPort").count() > 0)
			{
				java.util.Map map = (java.util.Map) viewPage.port("#ObjectsPort").pin(0).wire();
				java.util.Iterator e = map.values().iterator();
				while (e.hasNext())
				{
					System.Object obj = e.next();
					if (obj is NetSyncScroller)
					{
						DataSet model = ((NetSyncScroller) obj).getModel();
						if (model != null)
						{
							// Setting the link value to 0 unlinks the scroller; a scroller without
							// a model is left untouched.
							model.setAt(SyncScroller.Model.link, 0, 0);
						}
						break;
					}
				}
			}
		}
		
		/// <summary> Resetts the Volumes
		/// 
		/// </summary>
		/// <param name="image">the image on which the reset is done.
		/// </param>
		public override void  resetVolumes(DataNode image)
		{
		}
		
		/// <summary> Copys the gl transforms from the Image to the MPR image shown in the 3d view.
		/// This is done so that the view in 3d is almost the same as the view for the image.
		/// 
		/// </summary>
		/// <param name="image">the original image
		/// </param>
		/// <param name="glTags">List of tags that are copied over
		/// </param>
		public override void  copyGLTrafos(DataSet image, int[] glTags)
		{
			DataSet ds = getSeries(image);
			// The view is taken from the second aspect of the series in the volume context;
			// without it there is nothing to copy into.
			DataView dv = (DataView) ds.aspects(context()).get(1);
			if (dv == null)
				return ;
			DataSet ds1 = dv.presentation(new DataPoint(0));
			if (ds1 == null)
				return ;
			DataSet ps = this.renderView.presentation(getPoint(image));
			for (int i = 0; i < glTags.Length; i++)
			{
				// This one tag is never copied, so the target keeps its own value for it.
				if (glTags[i] != lornevia.data.dicom.Dicom.modalityGlTrafoSequence)
					deepCopyAttribute(ps, ds1, glTags[i]);
			}
		}
		
		public override void  scaleGLTrafos(DataSet image)
		{
			applyAutoWL(image);
		}
		
		/// <summary> Windows and levels the image shown in the 3D view from its own pixel values.
		/// </summary>
		private void  applyAutoWL(DataSet image)
		{
			lornevia.util.AutoWindowLevel.apply((DataNode) image, (DataNode) this.renderView.presentation(getPoint(image)));
		}
		
		/// <summary> Resets the size of the view in the 3D window.  Since its 3D this is automatically
		/// handled.
		/// 
		/// </summary>
		/// <param name="image">the volume for which the reset is done
		/// </param>
		public override void  resetImageSize(DataSet image)
		{
		}
		
		/// <summary> Resets the thickness of the view in the 3D window.  Since its 3D this is automatically
		/// handled.
		/// 
		/// </summary>
		/// <param name="image">the volume for which the reset is done
		/// </param>
		public override void  resetThickness(DataSet image)
		{
		}
		
		/// <summary>
		/// Copies one tag from source to target: a missing source tag removes it from the target,
		/// and an existing sequence is merged rather than replaced.
		/// </summary>
		private void  deepCopyAttribute(DataSet to, DataSet from, int tag)
		{
			if (from.contains(tag))
			{
				DataAttribute da = from.get(tag);
				if (!to.contains(tag) || !(da is SequenceAttribute))
					to.set((DataAttribute) da.copy());
				else
					deepCopySequenceAttribute((SequenceAttribute) to.get(tag), (SequenceAttribute) da);
			}
			else if (to.contains(tag))
				to.remove(tag);
		}
		
		/// <summary>
		/// Every source item is merged into every target item, so a target with more items than the
		/// source still receives all source attributes.
		/// </summary>
		private void  deepCopySequenceAttribute(SequenceAttribute to, SequenceAttribute from)
		{
			for (int i = 0; i < from.size(); i++)
			{
				DataSet from_ds = (DataSet) from.getAt(i);
				if (from_ds != null)
				{
					for (int j = 0; j < to.size(); j++)
					{
						DataSet to_ds = (DataSet) to.getAt(j);
						for (int k = 0; k < from_ds.size(); k++)
						{
							DataAttribute da = from_ds.getAt(k);
							if (da != null)
								deepCopyAttribute(to_ds, from_ds, da.tag());
						}
					}
				}
			}
		}
		
		/// <summary> Resets the displayd area for this image.
		/// 
		/// </summary>
		/// <param name="image">the volume for which the reset is done
		/// </param>
		public override void  resetDisplayedArea(DataSet image)
		{
			DataPoint p = getPoint(image);
			DataSet presentation = ((DataSet) this.renderView.presentation(p)).getDataSetAt(lornevia.data.dicom.Dicom.displayedAreaSelectionSequence, 0);
			// Updates are batched so the base reset and the interpolation setting reach listeners
			// as one change.
			presentation.beginUpdate();
            base.resetDisplayedArea(image);
			// The interpolation mode is set after the base reset so the reset cannot overwrite it.
			presentation.setAt(lornevia.data.dicom.Dicom.displayedAreaZoomInterpolationMeth, 0, "INTERPOLATE");
			presentation.endUpdate();
		}
	}
}
