/*
 * Recomputes measurements when the base plane of a 3D image changes. setViewpageObjectMap finds
 * Reformatter or Volume viewers among the map's values. For each image along the first dimension
 * of every data-port view, it watches the base plane with a new DataSentry, mapping that sentry to
 * the image's presentation. The shared BasePlaneChangeListener looks up the firing sentry and
 * refreshes measurements on that presentation.
 */
using System;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.application.data.utilities;

namespace lornevia.application.imaging.utilities
{
	public class VolumePanRotateController
	{
		/// <summary>
		/// Maps each DataSentry to the presentation node it refreshes; the shown code only adds
		/// entries.
		/// </summary>
		public java.util.Map sentryBasePlane;

		private StateChangeListener planeChange;

		public VolumePanRotateController()
		{
			sentryBasePlane = new java.util.HashMap();
			planeChange = new BasePlaneChangeListener(this);
		}

		/// <summary>
		/// Keys of map are ignored, and values that are not Viewer instances are skipped.
		/// </summary>
		public virtual void setViewpageObjectMap(java.util.Map map)
		{
			if (map == null)
			{
				return;
			}

			java.util.Iterator iterator = map.values().iterator();
			while (iterator.hasNext())
			{
				Viewer viewer = iterator.next() as Viewer;
				if (viewer == null)
				{
					continue;
				}

				int viewerType = ViewerInfo.getViewerType(viewer);
				if (viewerType != ViewerInfo.ViewerType.Reformatter && viewerType != ViewerInfo.ViewerType.Volume)
				{
					continue;
				}

				Pin[] pins = (Pin[]) viewer.port("#DataPort").pins().toArray(new Pin[0]);
				if (pins == null)
				{
					continue;
				}

				for (int i = 0; i < pins.Length; i++)
				{
					DataView dv = (DataView) pins[i].wire();
					for (int j = 0; j < dv.length(0); j++)
					{
						DataNode image = dv.image(new DataPoint(j));
						if (image != null)
						{
							DataSet basePlane = Render3dModel.getBasePlane(image);
							DataSentry sentry = new DataSentry(basePlane);
							sentry.addListener(planeChange);
							this.sentryBasePlane.put(sentry, dv.presentation(new DataPoint(j)));
						}
					}
				}
			}
		}

		public class BasePlaneChangeListener : StateChangeListener
		{
			private VolumePanRotateController owner;

			public virtual void occurred(Object sender, StateChangeEvent @event)
			{
				// The sender is the sentry that fired, and sentries not in the map are ignored.
				// The stored value is the presentation, not the base plane itself.
				DataSentry sentry = (DataSentry) sender;
				if (owner.sentryBasePlane.containsKey(sentry))
				{
					DataNode basePlane = (DataNode) owner.sentryBasePlane.get(sentry);
					if (basePlane != null)
					{
						MeasureUtils.recalculateMeasurements(basePlane);
						MeasureUtils.cleanupPixelValueOutput(basePlane);
					}
				}
			}

			public BasePlaneChangeListener(VolumePanRotateController owner)
			{
				this.owner = owner;
			}
		}
	}
}
