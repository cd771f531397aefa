/*
 * Builds a series from the images of the DataView held under tag 1. A tag-1 change reaches
 * InputUpdater, which moves the change subscription to the new view and rebuilds the image
 * AspectList. DataViewSink then applies per-node additions and removals, or rebuilds the list on a
 * reset. ImageListSink mirrors list changes into the image stack as upstream rasters and, on each
 * update, recomputes the series tags, aspects and rescale. Density-range and rescale-constraint
 * changes push limits the other way, into the rescale and back out as tags.
 */
namespace lornevia.imaging.volume
{
	using System;

	public class ComputedSeries : lornevia.imaging.volume.Series
	{
		/// <summary>
		/// Created in initialize and published under tag 0. ImageListSink adds or removes one
		/// raster input per listed image, and teardown clears it and sets it to null.
		/// </summary>
		private lornevia.toolkit.imaging.Stack imageStack;
		private lornevia.imaging.volume.AspectList images;
		/// <summary>
		/// Static, so one qualifier is shared by every ComputedSeries. It accepts a data set only
		/// when its name equals Dicom.Image or Dicom.Frame.
		/// </summary>
		private static readonly lornevia.imaging.volume.AspectList.Qualifier qualifier = new ComputedSeries.ImageQualifier();

		public class ImageQualifier : lornevia.imaging.volume.AspectList.Qualifier
		{
			public virtual bool belongs(lornevia.data.model.DataSet candidate)
			{
				string name = candidate.name();
				return lornevia.data.dicom.Dicom.Image.Equals(name) || lornevia.data.dicom.Dicom.Frame.Equals(name);
			}
		}

		/// <summary>
		/// The view currently subscribed to. Only InputUpdater and teardown change it, and
		/// updateImageList treats null as an empty view.
		/// </summary>
		private lornevia.data.DataView dataView;
		private readonly lornevia.data.model.StateChangeListener updateInput;
		private readonly lornevia.data.model.StateChangeListener updateDensityRange;
		private readonly lornevia.data.DataSource.ChangeListener dataViewSink;
		private readonly lornevia.imaging.volume.AspectList.Listener imageListSink;
		/// <summary>
		/// Incremented in updateSeriesDicom and written to tag 26, so that tag takes 1, 2, 3 and so
		/// on, a new value on each recompute.
		/// </summary>
		private int inputOrdinal;
		private readonly lornevia.imaging.volume.PixelRescale.Listener rescaleConstraintsChanged;

		public class InputUpdater : lornevia.data.model.StateChangeListener
		{
			private lornevia.imaging.volume.ComputedSeries owner;

			/// <summary>
			/// Views are compared by reference, so setting tag 1 again to the view already held
			/// returns without a rebuild. Otherwise the old view is unsubscribed, the list is
			/// rebuilt from the new view (null counts as empty), and only then is the new view
			/// subscribed.
			/// </summary>
			public virtual void occurred(System.Object source, lornevia.data.model.StateChangeEvent e)
			{
				lornevia.data.DataView view = (lornevia.data.DataView)this.owner.get(1);

				if (view == this.owner.dataView)
				{
					return;
				}

				if (this.owner.dataView != null)
				{
					this.owner.dataView.removeListener(this.owner.dataViewSink);
				}

				this.owner.dataView = view;
				this.owner.updateImageList();
				if (this.owner.dataView != null)
				{
					this.owner.dataView.addListener(this.owner.dataViewSink);
				}
			}

			public InputUpdater(lornevia.imaging.volume.ComputedSeries owner)
			{
				this.owner = owner;
			}
		}

		public class DensityRangeUpdater : lornevia.data.model.StateChangeListener
		{
			private lornevia.imaging.volume.ComputedSeries owner;

			/// <summary>
			/// Acts only when the tag holds exactly two values, with element 0 as the lower and
			/// element 1 as the upper stored limit. A range of one or three values leaves the
			/// constraints unchanged.
			/// </summary>
			public virtual void occurred(System.Object source, lornevia.data.model.StateChangeEvent e)
			{
				if (this.owner.host().contains(537350772) && this.owner.host().sizeOf(537350772) == 2)
				{
					this.owner.rescale.constrain(this.owner.host().getIntAt(537350772, 0), this.owner.host().getIntAt(537350772, 1));
				}
			}

			public DensityRangeUpdater(lornevia.imaging.volume.ComputedSeries owner)
			{
				this.owner = owner;
			}
		}

		public class DataViewSink : lornevia.data.DataSource.ChangeListener
		{
			private lornevia.imaging.volume.ComputedSeries owner;

			/// <summary>
			/// Changes are applied in event order. A reset with no node abandons the remaining
			/// changes and rebuilds the whole list, and transitions other than Added and Removed
			/// are ignored. raiseUpdated fires at most once per event, for example once for three
			/// Added nodes of which two are accepted.
			/// </summary>
			public virtual void occurred(lornevia.data.DataSource sender, lornevia.data.DataSource.ChangeEvent e)
			{
				bool changed = false;
				for (int count = e.size(), index = 0; index < count; index++)
				{
					lornevia.data.DataSource.Change change = e.get(index);
					lornevia.data.model.StateTransition transition = change.transition();
					lornevia.data.model.DataNode node = change.node();

					if (node == null && transition == lornevia.data.model.StateTransition.Reset)
					{
						this.owner.updateImageList();
						return;
					}

					if (transition == lornevia.data.model.StateTransition.Added)
					{
						// The add call sits left of the || so it runs for every node; writing
						// changed || add would skip it after the first success.
						changed = this.owner.images.add(node) || changed;
					}
					else
					{
						if (transition == lornevia.data.model.StateTransition.Removed)
						{
							changed = this.owner.images.remove(node) || changed;
						}
					}
				}

				if (changed)
				{
					this.owner.images.raiseUpdated();
				}
			}

			public DataViewSink(lornevia.imaging.volume.ComputedSeries owner)
			{
				this.owner = owner;
			}
		}

		public class ImageListSink : lornevia.imaging.volume.AspectList.Listener
		{
			private lornevia.imaging.volume.ComputedSeries owner;

			public virtual void added(lornevia.imaging.volume.AspectList sender, lornevia.core.ContextAspect aspect)
			{
				this.owner.imageStack.addInput(lornevia.imaging.volume.ComputedSeries.getUpstreamRaster(aspect));
			}

			public virtual void removed(lornevia.imaging.volume.AspectList sender, lornevia.core.ContextAspect aspect)
			{
				this.owner.imageStack.removeInput(lornevia.imaging.volume.ComputedSeries.getUpstreamRaster(aspect));
			}

			public virtual void updated(lornevia.imaging.volume.AspectList sender)
			{
				this.owner.updateSeriesDicom();
				this.owner.updateSeriesAspects();
				this.owner.updatePixelRescale();
			}

			public ImageListSink(lornevia.imaging.volume.ComputedSeries owner)
			{
				this.owner = owner;
			}
		}

		public class RescaleListener : lornevia.imaging.volume.PixelRescale.Listener
		{
			private lornevia.imaging.volume.ComputedSeries owner;

			/// <summary>
			/// The finally block ends the host update even when a write throws. Tags 7 and 8 get
			/// the stored limits, and tags 12 and 13 get the converted limits sorted with Min and
			/// Max. If the conversion maps the stored minimum to 100 and the maximum to -50, tag 12
			/// gets -50 and tag 13 gets 100.
			/// </summary>
			public virtual void constraintsChanged(lornevia.imaging.volume.PixelRescale sender)
			{
				this.owner.host().beginUpdate();
				try
				{
					this.owner.set(7, new int[] { this.owner.rescale.minStoredValue() });
					this.owner.set(8, new int[] { this.owner.rescale.maxStoredValue() });
					double low = this.owner.rescale.modalityFromStored(this.owner.rescale.minStoredValue());
					double high = this.owner.rescale.modalityFromStored(this.owner.rescale.maxStoredValue());
					this.owner.set(12, new int[] { com.ms.vjsharp.util.Utilities.doubleToInt(System.Math.Min(low, high)) });
					this.owner.set(13, new int[] { com.ms.vjsharp.util.Utilities.doubleToInt(System.Math.Max(low, high)) });
					this.owner.set(15, this.owner.rescale.modalityGL());
				}
				finally
				{
					this.owner.host().endUpdate();
				}
			}

			public RescaleListener(lornevia.imaging.volume.ComputedSeries owner)
			{
				this.owner = owner;
			}
		}

		public virtual lornevia.imaging.volume.AspectList imageList()
		{
			return this.images;
		}

		/// <summary>
		/// Every listener is assigned before rescale.addListener and baseInit run.
		/// initializeDispatcher reads updateInput and updateDensityRange, so both must exist before
		/// anything can call it.
		/// </summary>
		public ComputedSeries(lornevia.data.model.DataSet host, lornevia.imaging.volume.VolumeContext factory) : base(host, factory)
		{
			this.dataView = null;
			this.updateInput = new ComputedSeries.InputUpdater(this);
			this.updateDensityRange = new ComputedSeries.DensityRangeUpdater(this);
			this.dataViewSink = new ComputedSeries.DataViewSink(this);
			this.imageListSink = new ComputedSeries.ImageListSink(this);
			this.inputOrdinal = 0;
			this.rescaleConstraintsChanged = new ComputedSeries.RescaleListener(this);
			this.rescale.addListener(this.rescaleConstraintsChanged);
			this.baseInit(host, factory);
		}

		/// <summary>
		/// Creates the stack before the image list, since ImageListSink feeds every list change
		/// into that stack.
		/// </summary>
		public override void initialize(lornevia.imaging.volume.VolumeContext factory)
		{
			this.imageStack = lornevia.toolkit.imaging.Stack.newInstance(this.connection());
			this.set(0, this.imageStack);
			this.images = new lornevia.imaging.volume.AspectList(ComputedSeries.qualifier, (lornevia.core.ContextAspectFactory)factory.get("volume.upstream"));
			this.images.addListener(this.imageListSink);
		}

		/// <summary>
		/// The view is unsubscribed first so no change event reaches DataViewSink during teardown.
		/// The list sink is removed before images.clear because any removed callback from clear
		/// would dereference imageStack, which is already null here.
		/// </summary>
		public override void teardown()
		{
			if (this.dataView != null)
			{
				this.dataView.removeListener(this.dataViewSink);
				this.dataView = null;
			}

			this.imageStack.clearInput();
			this.imageStack = null;
			this.remove(0);
			this.images.removeListener(this.imageListSink);
			this.images.clear();
		}

		public override lornevia.toolkit.imaging.Stack stack()
		{
			return this.imageStack;
		}

		public override void initializeDispatcher()
		{
			base.initializeDispatcher();
			// hostName and eventDispatcher come from the base class; tag 1 holds the input view and 537350772
			// the density range.
			this.eventDispatcher.addListener(this.hostName, 1, this.updateInput);
			this.eventDispatcher.addListener(this.hostName, 537350772, this.updateDensityRange);
		}

		/// <summary>
		/// An empty or missing view bypasses AspectList.update. The stack and list are cleared
		/// directly, and the sink's updated handler is called by hand so the series tags fall back
		/// to their empty values. A non-empty view's content is copied into a new ArrayList first.
		/// </summary>
		private void updateImageList()
		{
			java.util.Collection content = this.dataView == null ? java.util.Collections.EMPTY_LIST : this.dataView.content();
			if (content.isEmpty())
			{
				this.imageStack.clearInput();
				this.images.clear();
				this.imageListSink.updated(this.images);
			}
			else
			{
				this.images.update(new java.util.ArrayList(content));
			}
		}

		private static lornevia.toolkit.imaging.Raster getUpstreamRaster(lornevia.core.ContextAspect upstreamImage)
		{
			return (lornevia.toolkit.imaging.Raster)upstreamImage.host().aspects(upstreamImage.factory()).get(1074598148);
		}

		/// <summary>
		/// Reads the tag from the image when present, otherwise from its parent node, which
		/// requires the image to be a DataNode. This overload passes no default to the parent read.
		/// </summary>
		private static int getIntAt(lornevia.data.model.DataSet image, int tag, int index)
		{
			lornevia.data.model.DataSet parent;
			int value;
			if (image.contains(tag))
			{
				value = image.getIntAt(tag, index);
			}
			else
			{
				parent = ((lornevia.data.model.DataNode)image).getParent();
				value = parent.getIntAt(tag, index);
			}

			return value;
		}

		/// <summary>
		/// The default applies only at the parent level; when the image itself holds the tag, dflt
		/// is ignored. constrainRescale passes the running limit as dflt, so an image lacking the
		/// tag leaves that limit unchanged.
		/// </summary>
		private static int getIntAt(lornevia.data.model.DataSet image, int tag, int index, int dflt)
		{
			lornevia.data.model.DataSet parent;
			int value;
			if (image.contains(tag))
			{
				value = image.getIntAt(tag, index);
			}
			else
			{
				parent = ((lornevia.data.model.DataNode)image).getParent();
				value = parent.getIntAt(tag, index, dflt);
			}

			return value;
		}

		private static double getDoubleAt(lornevia.data.model.DataSet image, int tag, int index, double dflt)
		{
			lornevia.data.model.DataSet parent;
			double value;
			if (image.contains(tag))
			{
				value = image.getDoubleAt(tag, index);
			}
			else
			{
				parent = ((lornevia.data.model.DataNode)image).getParent();
				value = parent.getDoubleAt(tag, index, dflt);
			}

			return value;
		}

		/// <summary>
		/// These three methods read the raster frame by position: element 0 as origin, 1 as row
		/// direction and 2 as column direction. The two directions are normalized before they are
		/// returned.
		/// </summary>
		public override lornevia.toolkit.utility.Vector getRowdirAt(int index)
		{
			lornevia.toolkit.utility.Vector[] frame = ComputedSeries.getUpstreamRaster((lornevia.core.ContextAspect)this.images.get(index)).getFrame();
			lornevia.toolkit.utility.Vector rowdir = frame[1];
			rowdir.normalize();
			return rowdir;
		}

		public override lornevia.toolkit.utility.Vector getColdirAt(int index)
		{
			lornevia.toolkit.utility.Vector[] frame = ComputedSeries.getUpstreamRaster((lornevia.core.ContextAspect)this.images.get(index)).getFrame();
			lornevia.toolkit.utility.Vector coldir = frame[2];
			coldir.normalize();
			return coldir;
		}

		public override lornevia.toolkit.utility.Vector getOriginAt(int index)
		{
			lornevia.toolkit.utility.Vector[] frame = ComputedSeries.getUpstreamRaster((lornevia.core.ContextAspect)this.images.get(index)).getFrame();
			return frame[0];
		}

		public override int getColsAt(int index)
		{
			lornevia.core.ContextAspect image = (lornevia.core.ContextAspect)this.images.get(index);
			return ComputedSeries.getIntAt(image.host(), 2621457, 0);
		}

		public override int getRowsAt(int index)
		{
			lornevia.core.ContextAspect image = (lornevia.core.ContextAspect)this.images.get(index);
			return ComputedSeries.getIntAt(image.host(), 2621456, 0);
		}

		/// <summary>
		/// Takes pixel size from the first listed image only, passing 1.0 by 1.0 as the fallback.
		/// </summary>
		public override double[] getPixelSize()
		{
			lornevia.core.ContextAspect image = (lornevia.core.ContextAspect)this.images.get(0);
			return ImagingUtility.getPixelSpacing(image.host(), new double[] { 1.0, 1.0 });
		}

		/// <summary>
		/// Returns null when there is no view or its first dimension is empty. Otherwise it reads
		/// the data set under tag 536940648 of the presentation at point 0, with null as the
		/// default.
		/// </summary>
		public override lornevia.data.model.DataSet getModality()
		{
			lornevia.data.model.DataSet modality = null;
			if (this.dataView != null && this.dataView.length(0) > 0)
			{
				lornevia.data.model.DataSet presentation = this.dataView.presentation(new lornevia.data.DataPoint(0));
				modality = presentation.getDataSetAt(536940648, 0, null);
			}

			return modality;
		}

		public override void constrainRescale()
		{
			// An explicit two-value density range takes priority; otherwise the smallest and
			// largest stored limits across all images are used, with each image falling back to
			// the running value. Without images the rescale keeps its limits.
			int minValue = this.rescale.minStoredValue();
			int maxValue = this.rescale.maxStoredValue();
			if (this.host().contains(537350772) && this.host().sizeOf(537350772) == 2)
			{
				minValue = this.host().getIntAt(537350772, 0);
				maxValue = this.host().getIntAt(537350772, 1);
			}
			else if (this.images.size() > 0)
			{
				lornevia.core.ContextAspect image = (lornevia.core.ContextAspect)this.images.get(0);
				minValue = ComputedSeries.getIntAt(image.host(), 2621702, 0, minValue);
				maxValue = ComputedSeries.getIntAt(image.host(), 2621703, 0, maxValue);
				// Example: the first image gives min 100 and max 900. A second image with min -50
				// and no max tag at either level keeps max at 900 through the fallback, giving the
				// range -50 to 900.
				for (int index = 1; index < this.images.size(); index++)
				{
					image = (lornevia.core.ContextAspect)this.images.get(index);
					minValue = System.Math.Min(ComputedSeries.getIntAt(image.host(), 2621702, 0, minValue), minValue);
					maxValue = System.Math.Max(ComputedSeries.getIntAt(image.host(), 2621703, 0, maxValue), maxValue);
				}
			}

			// Equal or inverted limits, such as 500 and 500, leave the rescale as it was.
			if (minValue < maxValue)
			{
				this.rescale.constrain(minValue, maxValue);
			}
		}

		public override void updateSeriesDicom()
		{
			this.host().beginUpdate();
			try
			{
				// With no images, tags 25, 23 and 24 are removed and tags 20, 21, 9, 22 and 10 get
				// fixed values, with tag 20 holding an image count of 0.
				if (this.images.isEmpty())
				{
					this.remove(25);
					this.remove(23);
					this.remove(24);
					this.set(20, new int[] { 0 });
					this.set(21, new int[] { 8 });
					this.set(9, new int[] { 8 });
					this.set(22, new int[] { 7 });
					this.set(10, new int[] { 0 });
				}
				else
				{
					lornevia.core.ContextAspect first = (lornevia.core.ContextAspect)this.images.get(0);
					// Tag 25 is filled only while it is absent, so once set it keeps its value
					// across recomputes until the empty branch removes it.
					if (this.get(25) == null)
					{
						lornevia.data.model.DataAttribute spacing = ImagingUtility.getActingPixelSpacingAttribute(first.host());
						if (spacing == null)
						{
							this.remove(25);
						}
						else
						{
							this.set(25, spacing.toArray());
						}
					}

					// Presence is checked on both the image and its parent, the same two levels
					// getDoubleAt reads from.
					if (first.host().contains(2625618) || ((lornevia.data.model.DataSet)((lornevia.data.model.DataNode)first.host()).getParent()).contains(2625618))
					{
						this.set(23, new double[] { ComputedSeries.getDoubleAt(first.host(), 2625618, 0, 0.0) });
					}
					else
					{
						this.remove(23);
					}

					if (first.host().contains(2625619) || ((lornevia.data.model.DataSet)((lornevia.data.model.DataNode)first.host()).getParent()).contains(2625619))
					{
						this.set(24, new double[] { ComputedSeries.getDoubleAt(first.host(), 2625619, 0, 1.0) });
					}
					else
					{
						this.remove(24);
					}

					this.set(20, new int[] { this.images.size() });
					this.set(21, new int[] { ComputedSeries.getIntAt(first.host(), 2621696, 0) });
					this.set(9, new int[] { ComputedSeries.getIntAt(first.host(), 2621697, 0) });
					this.set(22, new int[] { ComputedSeries.getIntAt(first.host(), 2621698, 0) });
					this.set(10, new int[] { ComputedSeries.getIntAt(first.host(), 2621699, 0, 0) });

					// Tag 14 becomes the largest float aspect 1074597890 among the images that
					// carry it; values 2.5 and 7.0 plus one image without it give 7.0. If no image
					// carries it, tag 14 keeps its previous value.
					float maxValue = float.NegativeInfinity;
					bool found = false;
					for (int index = 0; index < this.images.size(); index++)
					{
						lornevia.core.ContextAspect image = (lornevia.core.ContextAspect)this.images.get(index);
						if (image.host().aspects(image.factory()).contains(1074597890))
						{
							found = true;
							maxValue = System.Math.Max(maxValue, ((java.lang.Float)image.host().aspects(image.factory()).get(1074597890)).floatValue());
						}
					}

					if (found)
					{
						this.set(14, new java.lang.Float(maxValue));
					}
				}

				// Runs in both branches, so every recompute, empty or not, advances tag 26.
				this.set(26, new int[] { ++this.inputOrdinal });
			}
			finally
			{
				this.host().endUpdate();
			}
		}

		public override lornevia.imaging.volume.Series series()
		{
			return this;
		}
	}
}
