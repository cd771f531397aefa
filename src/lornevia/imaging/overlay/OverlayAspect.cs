/*
 * Builds and tears down an imaging pipeline that turns a host image's input raster into a masked,
 * opacity-mapped overlay raster. The input raster feeds a Filter whose 256-entry profile maps
 * pixel values to opacity. A Bitplane taken from a reformatted binary volume is the shutter of a
 * Masker that takes the Filter's output, and the Masker feeds the host's output raster. The
 * constructor registers the shared filter operation before building the pipeline, and unbind
 * reverses the wiring. Two nested listeners keep the binary reformat's interpolation and size in
 * step with the classification attribute and the attached reformat.
 */
using System;
namespace lornevia.imaging.overlay
{
	
	/// <summary>
	///  An extension for mounting overlays 
	/// </summary>
	
	public class OverlayAspect:ImagingAspect
	{
		public const string hostName = "OverlayImage";
		/// <summary>
		/// Number of entries in the opacity profile; both profile builders fill exactly this many.
		/// </summary>
		private const int PVX_DENSITY_RANGE = 256;
		private const int PVX_OPACITY_RANGE = 256;
		private readonly lornevia.data.model.StateChangeListener interpolationListener;
		public lornevia.toolkit.imaging.ImagingConnection connection;
		private lornevia.toolkit.imaging.Topology.RasterExporter inputRas;
		private lornevia.toolkit.imaging.Topology.CutSurfaceExporter cs;
		private lornevia.toolkit.imaging.Reformat rf;
		public lornevia.toolkit.Proxy.Listener sizeChangeListener;
		private lornevia.toolkit.imaging.BinaryVolume bv;
		private lornevia.toolkit.imaging.BinaryVolumeReformat brf;
		private lornevia.toolkit.imaging.Bitplane bp;
		private lornevia.toolkit.imaging.Masker mask2;
		private lornevia.toolkit.imaging.Filter filt2;
		/// <summary>
		/// Static, so every OverlayAspect shares it and setupFilterOp registers it only once.
		/// </summary>
		private static lornevia.toolkit.imaging.Filter.Operation operation;
		
		/// <summary>Create a new OverlayAspect model </summary>
		public OverlayAspect(lornevia.data.model.DataSet host, lornevia.core.ContextAspectFactory factory):base(host, factory)
		{
			interpolationListener = new InterpolationListener(this);
			sizeChangeListener = new SizeChangeListener(this);
			
			// setupFilterOp must run before createPipeline, which hands the static operation to
			// the new Filter and builds every node on this connection.
			this.connection = (lornevia.toolkit.imaging.ImagingConnection) this.factory().get("#Toolkit");
			setupFilterOp();
			createPipeline();
			// Watches the classification nested in the host's overlay dataset so that
			// interpolation changes reach the binary reformat; unbind removes this same listener.
			lornevia.data.model.DataSet tissueOverlay = this.host().getDataSetAt(1074222644, 0);
			lornevia.data.model.DataSet classification = tissueOverlay.getDataSetAt(537350402, 0);
			classification.addListener(this.interpolationListener);
		}
		
		public override void unbind()
		{
			base.unbind();
			lornevia.data.model.DataSet tissueOverlay = host().getDataSetAt(1074222644, 0);
			lornevia.data.model.DataSet classification = tissueOverlay.getDataSetAt(537350402, 0);
			classification.removeListener(interpolationListener);
			if (this.rf != null)
			{
				this.rf.removeSizeChangedListener(this.sizeChangeListener);
			}
			destroyPipeline();
		}

		/// <summary>
		/// Compares the classification's interpolation string without regard to case. A missing
		/// attribute reads as "NN_LINEAR", and that value or any unrecognised one selects
		/// NearestNeighborLinear, while "linear_cubic" selects LinearCubic. brf must already exist,
		/// so this runs only after createPipeline has made it.
		/// </summary>
		private void  setBrfInterpolation()
		{
			lornevia.data.model.DataSet tissueOverlay = host().getDataSetAt(1074222644, 0);
			lornevia.data.model.DataSet classification = tissueOverlay.getDataSetAt(537350402, 0);
			
			string p = classification.getStringAt(537350405, 0, "NN_LINEAR");
			if (string.Equals(p, "NN", System.StringComparison.OrdinalIgnoreCase))
			{
				//nn
				brf.setInterpolation(lornevia.toolkit.imaging.Reformat.InterpolationPolicy.NearestNeighbor);
			}
			else if (string.Equals(p, "LINEAR", System.StringComparison.OrdinalIgnoreCase))
			{
				//linear
				brf.setInterpolation(lornevia.toolkit.imaging.Reformat.InterpolationPolicy.Trilinear);
			}
			else if (string.Equals(p, "LINEAR_CUBIC", System.StringComparison.OrdinalIgnoreCase))
			{
				//linear cubic
				brf.setInterpolation(lornevia.toolkit.imaging.Reformat.InterpolationPolicy.LinearCubic);
			}
			else
			{
				//nn_linear
				brf.setInterpolation(lornevia.toolkit.imaging.Reformat.InterpolationPolicy.NearestNeighborLinear);
			}
		}
		
		/// <summary>
		/// A null map is ignored. The host's bit depth picks the builder: exactly 8 indexes by
		/// pixel value, above 8 resamples the map's own x range, and below 8 leaves the profile
		/// unchanged.
		/// </summary>
		public virtual void  setPwlFunction(OverlayOpacity.OpacityMap.PwlVector map)
		{
			if (map == null)
			{
				return ;
			}
			
			int bitDepth = host().getIntAt(2621697, 0, 0);
			
			if (bitDepth == 8)
			{
				setPwlFunction8b(map);
			}
			else if (bitDepth > 8)
			{
				setPwlFunction16b(map);
			}
		}
		
		/// <summary>
		/// Entry x holds the map's maximum opacity at pixel value x, scaled to 0..255 and rounded
		/// half up: 0.5 gives 127.5, plus 0.5 floors to 128.
		/// </summary>
		private void  setPwlFunction8b(OverlayOpacity.OpacityMap.PwlVector map)
		{
			filt2.setParameter(0, 1.0);
			
			lornevia.toolkit.utility.Profile p = new lornevia.toolkit.utility.Profile(lornevia.toolkit.utility.Profile.ShapePolicy.Ramp, lornevia.toolkit.utility.Profile.BoundaryPolicy.Continuous, PVX_DENSITY_RANGE);
			
			for (int x = 0; x < PVX_DENSITY_RANGE; x++)
			{
				float opacity = OverlayOpacity.OpacityMap.getMaxOpacityAt(map, x) * (PVX_OPACITY_RANGE - 1);
				opacity = (float) System.Math.Floor(opacity + 0.5f);
				p.append(x, opacity);
			}
			
			filt2.setParameter(0, p);
		}
		
		/// <summary>
		/// The 256 entries span the map's first to last x. A map from 0 to 1023 gives step 1023/255
		/// ≈ 4.012, and entry i samples x = i*step + x0, so entry 255 lands on 1023. Rounding
		/// matches the 8-bit builder.
		/// </summary>
		private void  setPwlFunction16b(OverlayOpacity.OpacityMap.PwlVector map)
		{
			
			double step = (map.getPwl(map.size() - 1).getX() - map.getPwl(0).getX()) / (PVX_DENSITY_RANGE - 1);
			filt2.setParameter(0, step);
			
			float x0 = map.getPwl(0).getX();
			filt2.setParameter(1, x0);
			
			lornevia.toolkit.utility.Profile p = new lornevia.toolkit.utility.Profile(lornevia.toolkit.utility.Profile.ShapePolicy.Ramp, lornevia.toolkit.utility.Profile.BoundaryPolicy.Zero, PVX_DENSITY_RANGE);
			
			for (int i = 0; i < PVX_DENSITY_RANGE; i++)
			{
				float opacity = OverlayOpacity.OpacityMap.getMaxOpacityAt(map, (System.Single) (i * step) + x0) * (PVX_OPACITY_RANGE - 1);
				
				opacity = (float) System.Math.Floor(opacity + 0.5f);
				p.append(i, opacity);
			}
			
			filt2.setParameter(0, p);
		}
		
		/// <summary>
		/// Binds the host in the imaging context on each call and returns its raster aspect, which
		/// the Masker drives.
		/// </summary>
		public virtual lornevia.toolkit.imaging.Raster outputRas()
		{
			lornevia.core.ContextAspectFactory context = (lornevia.core.ContextAspectFactory) lornevia.core.ContextBroker.bindToObject("#ImagingContext");
			context.bind(host());
			lornevia.toolkit.imaging.Raster ras = (lornevia.toolkit.imaging.Raster) host().aspects(context).get(1074598148);
			
			return ras;
		}
		
		/// <summary>
		/// Null drops the held binary volume and the reformat's input. Otherwise, when the
		/// measurable volume's binary volume differs from the held one, this builds a new
		/// BinaryVolume that intersects it with the stack region and makes it the reformat's input.
		/// </summary>
		public virtual void  setVolume(lornevia.data.model.DataSet dataSet)
		{
			if (dataSet == null)
			{
				if (this.bv != null)
				{
					this.bv.setSource(null);
					this.bv.setModifier(null);
					this.bv = null;
				}
				
				this.brf.setInput(null);
				return ;
			}
			
			lornevia.imaging.volume.MeasurableVolumeContext measurableContext = (lornevia.imaging.volume.MeasurableVolumeContext) lornevia.core.ContextBroker.bindToObject("#MeasurableVolumeContext");
			lornevia.imaging.volume.Measurable3D measurable = (lornevia.imaging.volume.Measurable3D) measurableContext.bind(dataSet);
			
			if (measurable.getBinaryVolume() != this.bv)
			{
				lornevia.toolkit.imaging.BinaryVolume v1 = (lornevia.toolkit.imaging.BinaryVolume) measurable.getBinaryVolume();
				lornevia.toolkit.imaging.BinaryVolume v2 = (lornevia.toolkit.imaging.BinaryVolume) measurable.getStackRegion();
				this.bv = lornevia.toolkit.imaging.BinaryVolume.newInstance(base.connection());
				this.bv.setSource(v1);
				this.bv.setModifier(v2);
				this.bv.setOperation(lornevia.toolkit.imaging.BinaryVolume.OperationType.Intersect);
				
				this.brf.setInput(this.bv);
				this.brf.setInteractivity(0.0);
			}
		}
		
		public virtual void  setInputRaster(lornevia.toolkit.imaging.Raster ras)
		{
			//the input ras
			this.inputRas = ras;
			
			this.filt2.setInput(this.inputRas);
		}
		
		public virtual void  setCutSurface(lornevia.toolkit.imaging.CutSurface cs)
		{
			this.cs = cs;
			this.brf.setCutSurface(cs);
			this.brf.setInteractivity(0.0);
		}
		
		/// <summary>
		/// Moves the size listener only when the reformat changes, so repeated calls with the same
		/// one do not register it again. Null shrinks the binary reformat to 1x1. While a reformat
		/// is present, each call copies its size and background again.
		/// </summary>
		public virtual void  setReformat(lornevia.toolkit.imaging.Reformat rf)
		{
			if (rf != this.rf)
			{
				if (this.rf != null)
				{
					this.rf.removeSizeChangedListener(this.sizeChangeListener);
				}
				if (rf == null)
				{
					//reset when the reformat is removed
					this.brf.setSize(new java.awt.Dimension(1, 1));
				}
				else
				{
					rf.addSizeChangedListener(this.sizeChangeListener);
				}
			}
			
			this.rf = rf;
			
			if (rf != null)
			{
				this.brf.setSize(rf.getSize());
				this.mask2.setBackground(rf.getBackground());
			}
		}
		
		/// <summary>
		/// Runs once, because the static operation short-circuits later calls. Priority is
		/// int.MaxValue minus the atom id for the name: an id of 7 gives 2147483640, used in the
		/// Configurator keys Filter2.&lt;priority&gt;.Name and .Path.
		/// </summary>
		private void setupFilterOp()
		{
			if (OverlayAspect.operation != null)
			{
				//already set up
				return ;
			}
			
			string opName = "TissueOverlay";
			
			
			int priority = int.MaxValue - new lornevia.toolkit.utility.Atoms(base.connection()).get(opName);
			
			lornevia.toolkit.Configurator conf = lornevia.toolkit.Configurator.getInstance(base.connection());
			conf.putItem("Filter2." + priority + ".Name", opName);
			conf.putItem("Filter2." + priority + ".Path", "PixelMarshaller");
			conf.flush();
			
			OverlayAspect.operation = new lornevia.toolkit.imaging.Filter.Operation(opName, priority);
		}
		
		/// <summary>
		/// The binary reformat starts at 1x1 until setReformat sizes it. The Filter gets the
		/// default map and the shared operation. The Masker, background 0, becomes the output
		/// raster's input. The input raster, volume and cut surface are attached later by their
		/// setters.
		/// </summary>
		private void  createPipeline()
		{
			this.brf = lornevia.toolkit.imaging.BinaryVolumeReformat.newInstance(this.connection);
			
			setBrfInterpolation();
			this.brf.setSize(new java.awt.Dimension(1, 1));
			
			this.bp = lornevia.toolkit.imaging.Bitplane.newInstance(this.connection);
			this.bp.setSource(this.brf);
			this.brf.setInteractivity(0.0);
			
			this.filt2 = lornevia.toolkit.imaging.Filter.newInstance(this.connection);
			
			setPwlFunction(defaultMap());
			this.filt2.setOperation(OverlayAspect.operation);
			
			this.mask2 = lornevia.toolkit.imaging.Masker.newInstance(this.connection);
			this.mask2.setShutter(this.bp);
			this.mask2.setInput(this.filt2);
			this.mask2.setBackground(0);
			
			//default is the tissue
			outputRas().setInput(this.mask2);
		}
		
		private void  destroyPipeline()
		{
			if (outputRas() != null)
			{
				outputRas().setInput(null);
			}
			
			this.mask2.setInput(null);
			this.mask2.setShutter(null);
			this.mask2 = null;
			
			if (inputRas != null)
			{
				this.filt2.setInput(null);
				this.inputRas = null;
			}
			
			this.filt2 = null;
			
			if (this.bv != null)
			{				
				this.brf.setInput(null);
				this.bv = null;
			}
			
			if (this.cs != null)
			{
				brf.setCutSurface(null);
				this.cs = null;
			}
			
			this.brf = null;
		}
		
		/// <summary>
		/// Default ramp from opacity 0 at value 0 to opacity 1 at 2^bitDepth - 1; for 12-bit data
		/// the second point is (4095, 1).
		/// </summary>
		private OverlayOpacity.OpacityMap.PwlVector defaultMap()
		{
			OverlayOpacity.OpacityMap.PwlVector map = new OverlayOpacity.OpacityMap.PwlVector(2);
			
			int bitDepth = host().getIntAt(2621697, 0, 0);
			
			//set the 1st point
			OverlayOpacity.OpacityMap.PwlElement stablePwl = new OverlayOpacity.OpacityMap.PwlElement(0.0f, 0.0f);
			map.add(stablePwl);
			
			//set the 2nd point at max value
			//for 10bit data, max pixel will be 1024
			float maxValue = ((int)(((uint) 1) << bitDepth));
			stablePwl = new OverlayOpacity.OpacityMap.PwlElement(maxValue - 1.0f, 1.0f);
			map.add(stablePwl);
			
			//For m&d
			if (bitDepth > 12)
			{
				int isCtData = host().getIntAt(2621699, 0, 0);
				if (isCtData != 0)
				{
					map.getPwl(0).setX(- maxValue / 2);
					map.getPwl(1).setX((maxValue / 2) - 1.0f);
				}
			}
			
			return map;
		}
		
		/// <summary>
		/// Reapplies interpolation once for each attribute change in the event that carries the
		/// interpolation tag.
		/// </summary>
		private class InterpolationListener : lornevia.data.model.StateChangeListener
		{
			private OverlayAspect aspect;
			
			public InterpolationListener(OverlayAspect aspect)
			{
				this.aspect = aspect;
			}
			
			public virtual void occurred(object source, lornevia.data.model.StateChangeEvent event2)
			{
				int nChanges = event2.size();
				for (int i = 0; i < nChanges; i++)
				{
					lornevia.data.model.StateChange sc = event2.get(i);
					if (sc is lornevia.data.model.AttributeStateChange)
					{
						lornevia.data.model.AttributeStateChange asc = (lornevia.data.model.AttributeStateChange) sc;
						if (asc.tag() == 537350405)
						{
							aspect.setBrfInterpolation();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Copies each reformat size change into the binary reformat so the shutter matches it;
		/// other messages are ignored.
		/// </summary>
		private class SizeChangeListener : lornevia.toolkit.Proxy.Listener
		{
			private OverlayAspect aspect;
			
			public SizeChangeListener(OverlayAspect aspect)
			{
				this.aspect = aspect;
			}
			
			public virtual void occurred(lornevia.toolkit.Proxy.Message message)
			{
				if (message is lornevia.toolkit.imaging.Reformat.SizeChangedEvent)
				{
					lornevia.toolkit.imaging.Reformat.SizeChangedEvent sizeEvent = (lornevia.toolkit.imaging.Reformat.SizeChangedEvent) message;
					aspect.brf.setSize(new java.awt.Dimension(sizeEvent.getWidth(), sizeEvent.getHeight()));
				}
			}
		}
	}
}
