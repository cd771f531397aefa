/*
 * Ties one image to any number of viewports and forwards per-viewport requests, keyed by a Proxy
 * cookie, to the shared hub. setImage moves a change listener from the old image's data set to the
 * new one, reads the raster size, checks whether the image has a valid orientation, copies rescale
 * or LUT values into the first item of a host sequence and hands the raster input to the hub. Row
 * and column orientation vectors arrive from viewports through three listener classes, and
 * onOrient stores them as a context aspect only when they differ from the stored pair. Later edits
 * to the image data set reach ImageChangeSink through a weakly held wrapper, which re-reads the
 * size, re-checks orientation or re-syncs the rescale values.
 */
using System;

using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;
using lornevia.toolkit.utility;
using lornevia.util;

using java.awt;
using java.awt.geom;

namespace lornevia.imaging
{
	public class PresentationState : PresentationStateBase, PresentationStateView
	{
		/// <summary>The sequences whose items become children, in pipeline order: modality, VOI and
		/// presentation LUT, preprocessing, spatial transformation, displayed area, shutter,
		/// graphic layers, annotations and overlays.</summary>
		public static readonly int[] tags = new int[] { 536940648, 2634000, 542113808, 536940651, 536940650, 7340122, 536940649, 7340128, 7340033, 536940645 };

		/// <summary>
		/// The bound node; when it is a frame node, the attributes used here and the change
		/// listener live on its parent instead.
		/// </summary>
		public DataNode image;

		/// <summary>
		/// Starts true and is recomputed for every non-null image; while it is false, onOrient
		/// ignores all viewport orientation.
		/// </summary>
		public bool containsOrientation;

		/// <summary>
		/// Held strongly here because the image data set only reaches it through a weak reference;
		/// without this field the sink could be collected while this state is still in use.
		/// </summary>
		private StateChangeListener sinkImageChange;

		/// <summary>
		/// The object actually registered on image data sets, so a data set does not keep this
		/// presentation state reachable.
		/// </summary>
		private readonly PresentationState.WeakStateChangeListener weakSinkImageChange;

		private Proxy.Listener orientEventSink;

		public PresentationState(DataSet host, ContextAspectFactory factory) : base(host, factory)
		{
			this.containsOrientation = true;
			this.sinkImageChange = new PresentationState.ImageChangeSink(this);
			this.weakSinkImageChange = new PresentationState.WeakStateChangeListener(this.sinkImageChange);
			this.orientEventSink = new PresentationState.OrientationEventSink(this);
			// Runs last, after the listeners and the orientation flag are set.
			this.updateChildren();
		}

		public override int[] getCandidateTags()
		{
			return PresentationState.tags;
		}

		public virtual void setImage(DataNode _image)
		{
			// Reference comparison: passing the current node again does nothing, so the same
			// listener is never added twice.
			if (this.image != _image)
			{
				if (this.image != null)
				{
					// Uses the same frame-to-parent rule as registration below, so the listener is
					// removed from the node it was added to.
					DataNode previous = string.Equals(this.image.name(), Dicom.Frame, StringComparison.OrdinalIgnoreCase) ? this.image.getParent() : this.image;
					if (previous != null)
					{
						previous.removeListener(this.weakSinkImageChange);
					}
				}
				this.image = _image;
				// With a null image, the hub receives a null input and a size of 0 by 0.
				int height = 0;
				int width = 0;
				RasterExporter input = null;
				if (this.image != null)
				{
					ImagingAspect imagingAspect = (ImagingAspect)this.factory().bind(this.image);
					input = (RasterExporter)imagingAspect.get(1074598148);
					DataNode dataSet = string.Equals(this.image.name(), Dicom.Frame, StringComparison.OrdinalIgnoreCase) ? this.image.getParent() : this.image;
					// Both dimensions fall back to 256 when the attribute is absent.
					height = dataSet.getIntAt(2621456, 0, 256);
					width = dataSet.getIntAt(2621457, 0, 256);
					this.containsOrientation = ImageCalculator.getValidOrientation(dataSet).isValid();
					dataSet.addListener(this.weakSinkImageChange);
					this.updateModalityGLTrafo();
				}
				this.hub.setRasterInput(input, width, height);
			}
		}

		public virtual DataNode getImage()
		{
			return this.image;
		}

		public virtual Viewport attach(Proxy cookie)
		{
			// A cookie that is already attached is returned at once, so the orientation listener
			// is added only once per viewport.
			if (this.hub.containsViewport(cookie))
			{
				return this.hub.viewport(cookie);
			}
			Viewport viewport = this.hub.viewport(cookie);
			DataSet.ContextAspects aspects = this.host().aspects(this.factory());
			// Asks the new viewport for its orientation only when no vector pair is stored yet;
			// the answer goes through OrientationQuerySink to onOrient.
			if (!aspects.contains(537350928))
			{
				viewport.queryOrientation(new PresentationState.OrientationQuerySink(this), null);
			}
			viewport.addOrientationListener(this.orientEventSink);
			return viewport;
		}

		public virtual void detach(Proxy cookie)
		{
			if (this.hub.containsViewport(cookie))
			{
				this.hub.viewport(cookie).removeOrientationListener(this.orientEventSink);
				this.hub.clear(cookie);
			}
		}

		public virtual bool attached(Proxy cookie)
		{
			return this.hub.containsViewport(cookie);
		}

		public virtual Proxy get(Proxy cookie, int tag)
		{
			// Attaches on demand, so get works for a cookie that was never attached.
			if (!this.hub.containsViewport(cookie))
			{
				this.attach(cookie);
			}
			return this.hub.get(cookie, tag);
		}

		public override void set(int tag, object value)
		{
			// The hub gets the first chance at the value; only when it returns false does the base
			// class handle the tag.
			if (!this.hub.set(tag, value))
			{
				base.set(tag, value);
			}
		}

		public virtual void update(Proxy cookie, Dimension dim)
		{
			if (cookie is ScreenWindow)
			{
				// Copied first so the object passed to getOverlaySize is not the caller's
				// Dimension.
				dim = new Dimension(dim);
				((ScreenWindow)((object)cookie)).getOverlaySize(dim);
			}
			this.hub.onViewportSize(cookie, dim);
		}

		public virtual void showAnnotation(Proxy cookie, bool visible)
		{
			this.hub.connectOverlay(cookie, visible);
		}

		public virtual void setDevicePixelSpacing(Proxy cookie, Point2D devicePixelSpacing)
		{
			this.hub.setDevicePixelSpacing(cookie, devicePixelSpacing);
		}

		private void onOrient(Vector row, Vector col)
		{
			if (!this.containsOrientation)
			{
				return;
			}
			Vector[] array = new Vector[]
			{
				null,
				null
			};
			DataSet.ContextAspects aspects = this.host().aspects(this.factory());
			if (aspects.contains(537350928))
			{
				array = (Vector[])aspects.get(537350928);
			}
			// Writes only on a change; for example, if the stored row and column equal the new
			// ones, the aspect is left untouched. When a stored array was read, it is updated in
			// place and then set again.
			if (array.Length != 2 || array[0] == null || array[1] == null || !row.equals(array[0]) || !col.equals(array[1]))
			{
				array[0] = row;
				array[1] = col;
				aspects.set(537350928, array);
			}
		}

		public override void parentAdded(ImagingAspect parent)
		{
		}

		/// <summary>
		/// Keeps the first item of the host sequence 536940648 in step with the image. When the
		/// image has 2625618, it copies that value (default 0.0) and 2625619 (default 1.0), each
		/// only if it differs; a factor such as 0 or 1e-12 becomes 1.0. Otherwise, when the image
		/// has sequence 2633728, it updates that sequence's descriptor and copies the whole
		/// sequence across unless an equal one is already there.
		/// </summary>
		private void updateModalityGLTrafo()
		{
			if (!this.host().contains(536940648) || this.image == null)
			{
				return;
			}
			if (this.image.sizeOf(2625618, -1) > 0)
			{
				// When the check fails, a warning is logged and nothing is written.
				if (!this.validLinearTransformation(this.image))
				{
					Logger.getLogger(java.lang.Class.FromType(typeof(PresentationState))).warn("rescaleSlope and rescaleType are required if rescaleIntercept is present.");
					return;
				}
				DataSet dataSetAt = this.host().getDataSetAt(536940648, 0);
				dataSetAt.beginUpdate();
				double d = this.image.getDoubleAt(2625618, 0, 0.0);
				if (!dataSetAt.contains(2625618) || dataSetAt.getDoubleAt(2625618, 0) != d)
				{
					dataSetAt.setAt(2625618, 0, d);
				}
				double num = this.image.getDoubleAt(2625619, 0, 1.0);
				if (java.lang.Math.abs(num) < 1E-10)
				{
					num = 1.0;
				}
				if (!dataSetAt.contains(2625619) || dataSetAt.getDoubleAt(2625619, 0) != num)
				{
					dataSetAt.setAt(2625619, 0, num);
				}
				dataSetAt.endUpdate();
				return;
			}
			else
			{
				if (this.image.sizeOf(2633728, -1) > 0)
				{
					DataSet dataSetAt2 = this.host().getDataSetAt(536940648, 0);
					SequenceAttribute sequenceAttribute = (SequenceAttribute)this.image.get(2633728);
					SoftcopyPresentation.Provider.updateLutDescriptor(sequenceAttribute);
					SequenceAttribute sequenceAttribute2 = (SequenceAttribute)dataSetAt2.get(2633728);
					if (sequenceAttribute2 == null || !SoftcopyPresentation.isEqual(sequenceAttribute, sequenceAttribute2))
					{
						dataSetAt2.beginUpdate();
						dataSetAt2.set(sequenceAttribute);
						dataSetAt2.endUpdate();
						return;
					}
				}
				return;
			}
		}

		/// <summary>
		/// Returns false for null and true for a node without a parent. Otherwise it reads the
		/// class identifier from the parent: the first four identifiers require both 2625619 and
		/// 2625620 only when the image is MONOCHROME2 and its 2621697 value is above 1; the second
		/// group always requires them; any other identifier never does. For example, an identifier
		/// from the second group with 2625620 missing gives false.
		/// </summary>
		private bool validLinearTransformation(DataNode image)
		{
			if (image == null)
			{
				return false;
			}
			DataNode parent = image.getParent();
			if (parent == null)
			{
				return true;
			}
			string stringAt = parent.getStringAt(524384, 0, "Unknown");
			bool flag = false;
			if (string.Equals(stringAt, "1.2.840.10008.5.1.4.1.1.7.1", StringComparison.OrdinalIgnoreCase) || string.Equals(stringAt, "1.2.840.10008.5.1.4.1.1.7.2", StringComparison.OrdinalIgnoreCase) || string.Equals(stringAt, "1.2.840.10008.5.1.4.1.1.7.3", StringComparison.OrdinalIgnoreCase) || string.Equals(stringAt, "1.2.840.10008.5.1.4.1.1.7.4", StringComparison.OrdinalIgnoreCase))
			{
				if (image.getStringAt(2621444, 0, "").Equals("MONOCHROME2") && image.getIntAt(2621697, 0, 0) > 1)
				{
					flag = true;
				}
			}
			else if (string.Equals(stringAt, "1.2.840.10008.5.1.4.1.1.12.1", StringComparison.OrdinalIgnoreCase) || string.Equals(stringAt, "1.2.840.10008.5.1.4.1.1.4.1", StringComparison.OrdinalIgnoreCase) || string.Equals(stringAt, "1.2.840.10008.5.1.4.1.1.2.1", StringComparison.OrdinalIgnoreCase) || string.Equals(stringAt, "1.2.840.10008.5.1.4.1.1.1.1", StringComparison.OrdinalIgnoreCase) || string.Equals(stringAt, "1.2.840.10008.5.1.4.1.1.1", StringComparison.OrdinalIgnoreCase) || string.Equals(stringAt, "1.2.840.10008.5.1.4.1.1.7", StringComparison.OrdinalIgnoreCase) || string.Equals(stringAt, "1.2.840.10008.5.1.4.1.1.481.1", StringComparison.OrdinalIgnoreCase))
			{
				flag = true;
			}
			return !flag || (image.contains(2625619) && image.contains(2625620));
		}

		/// <summary>
		/// Forwards events only while its target is still reachable; after collection, events are
		/// dropped silently.
		/// </summary>
		private class WeakStateChangeListener : StateChangeListener
		{
			private readonly java.lang.@ref.WeakReference inner;

			public WeakStateChangeListener(StateChangeListener inner)
			{
				this.inner = new java.lang.@ref.WeakReference(inner);
			}

			public virtual void occurred(object sender, StateChangeEvent e)
			{
				StateChangeListener stateChangeListener = (StateChangeListener)this.inner.get();
				if (stateChangeListener == null)
				{
					return;
				}
				stateChangeListener.occurred(sender, e);
			}
		}

		public class ImageChangeSink : StateChangeListener
		{
			private PresentationState owner;

			public virtual void occurred(object sender, StateChangeEvent e)
			{
				// The event source is cast to DataSet, so events from other kinds of source would
				// fail here.
				DataSet dataSet = (DataSet)e.getSource();
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						AttributeStateChange attributeStateChange = (AttributeStateChange)e.get(i);
						if (attributeStateChange.tag() == 2621456 || attributeStateChange.tag() == 2621457)
						{
							// Either size tag makes both values be read again, and the current
							// raster input is kept.
							java.lang.Integer x = (java.lang.Integer)dataSet.getAt(2621456, 0);
							java.lang.Integer y = (java.lang.Integer)dataSet.getAt(2621457, 0);
							this.owner.hub.setRasterInput(this.owner.hub.getRasterInput(), x.intValue(), y.intValue());
						}
						if (attributeStateChange.tag() == 2097207 || attributeStateChange.tag() == 2097184)
						{
							// When orientation becomes valid after being invalid, only the first
							// attached viewport is asked, and its reply reaches onOrient through
							// OrientationReplySink.
							if (ImageCalculator.getValidOrientation(this.owner.image).isValid())
							{
								if (!this.owner.containsOrientation)
								{
									this.owner.containsOrientation = true;
									java.util.List viewports = this.owner.hub.getViewports();
									if (viewports.size() > 0)
									{
										Viewport viewport = (Viewport)viewports.get(0);
										viewport.queryOrientation(new PresentationState.ImageChangeSink.OrientationReplySink(this), null);
									}
								}
							}
							else
							{
								this.owner.containsOrientation = false;
							}
						}
						else
						{
							// Reached only for tags other than the two orientation tags; a change
							// to either rescale value re-syncs the host sequence.
							if (attributeStateChange.tag() == 2625619 || attributeStateChange.tag() == 2625618)
							{
								this.owner.updateModalityGLTrafo();
							}
						}
					}
				}
			}

			public ImageChangeSink(PresentationState owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Receives the one-shot orientation reply started from ImageChangeSink.
			/// </summary>
			public class OrientationReplySink : Proxy.Listener
			{
				private PresentationState.ImageChangeSink outer;

				public virtual void occurred(Proxy.Message message)
				{
					Viewport.OrientationReply orientationReply = (Viewport.OrientationReply)message;
					this.outer.owner.onOrient(orientationReply.row, orientationReply.column);
				}

				public OrientationReplySink(PresentationState.ImageChangeSink outer)
				{
					this.outer = outer;
				}
			}
		}

		/// <summary>
		/// Registered on every attached viewport in attach and removed in detach, so ongoing
		/// orientation changes reach onOrient.
		/// </summary>
		public class OrientationEventSink : Proxy.Listener
		{
			private PresentationState owner;

			public virtual void occurred(Proxy.Message message)
			{
				Viewport.OrientationEvent orientationEvent = (Viewport.OrientationEvent)message;
				this.owner.onOrient(orientationEvent.row, orientationEvent.column);
			}

			public OrientationEventSink(PresentationState owner)
			{
				this.owner = owner;
			}
		}

		/// <summary>
		/// Receives the one-shot reply to the query made in attach when no orientation aspect was
		/// stored yet.
		/// </summary>
		public class OrientationQuerySink : Proxy.Listener
		{
			private PresentationState owner;

			public virtual void occurred(Proxy.Message message)
			{
				Viewport.OrientationReply orientationReply = (Viewport.OrientationReply)message;
				this.owner.onOrient(orientationReply.row, orientationReply.column);
			}

			public OrientationQuerySink(PresentationState owner)
			{
				this.owner = owner;
			}
		}
	}
}
