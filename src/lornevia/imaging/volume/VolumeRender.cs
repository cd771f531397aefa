/*
 * Drives two parallel volume-rendering paths, an agile one and a quality one, each with a
 * composite projector (cproj) and a perspective projector (pproj), from state held on the image
 * host, the 3D render settings, the geometry and the volumes. The constructor builds both
 * ViewPipes, feeds their outputs through a Prefine into the raster, and attaches sinks for
 * volumes, lights and the stack transform. initializeDispatcher maps host and aspect keys to
 * nested listeners, each of which reads current state and pushes it to all four projectors,
 * usually with the agile path at half scale. The interactive and pprojConnected flags are shared
 * state that decide which projectors carry volumes and which feed the raster slots. Compute events
 * from the projectors end in raiseFinish or raiseAgileFinish, and dispose unwinds the constructor
 * inside one host update.
 */
using System;
using com.ms.vjsharp;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.volume;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;
using lornevia.toolkit.utility;

namespace lornevia.imaging.volume
{
	/// <summary> VolumeRender manages the rendering pipes for agile and quality renderers.  Each of these two renderers
	/// have their own path to volume rendering composite and perspective projectors.  The FinishRender event is
	/// dispatched when all of the computing for a frame are complete.  Therefore, if the agile scenario is faster
	/// than the quality scenario, the agileFinish event is fired first.
	///
	/// Defines:
	/// 	control:Interactive		[bool]
	/// 		enables/disables the agile render path
	/// 		default = true
	/// 	control:Priority		[double]
	/// 		affects the execution priority of this object
	/// 		default = 0
	/// </summary>
	public partial class VolumeRender : RenderEngine
	{
		/// <summary>
		/// Combines the two render paths for the raster: slot 0 holds the agile output and slot 1
		/// the quality output, and it is the raster's input from construction until dispose.
		/// </summary>
		private Prefine pref;

		/// <summary>
		/// Agile render path; every listener sets its projectors to twice the zoom and half the
		/// geometry of the quality path.
		/// </summary>
		private ViewPipe agility;
		/// <summary>
		/// Quality render path; its projectors are the ones watched for the regular finish event
		/// and the one placed in component slot 2.
		/// </summary>
		private ViewPipe quality;

		/// <summary>
		/// Mirror of the 3D interactive setting; while false the agile projectors hold no volumes
		/// and every volume's interactive counter has been released.
		/// </summary>
		private bool interactive = true;
		/// <summary>
		/// True while volumes are routed to the perspective projectors instead of the composite
		/// ones; PprojConnectionListener is the only place that changes it after construction.
		/// </summary>
		private bool pprojConnected = false;

		/// <summary>
		/// Lights taken from the geometry; its sink mirrors each added or removed light into all
		/// four projectors.
		/// </summary>
		private AspectList lightList;

		/// <summary>
		/// Makes dispose idempotent, so a second call does nothing.
		/// </summary>
		private bool disposed = false;

		/// <summary>
		/// Releases in reverse what the constructor set up, all inside one host update so observers
		/// see a single change.
		/// </summary>
		public override void  dispose()
		{
			// The flag is set before any work, so even if a step below throws, a later call will
			// not run teardown twice.
			if (disposed)
				return ;
			
			disposed = true;
			
			// endUpdate in the finally block keeps begin and end paired even when a teardown step
			// throws.
			host().beginUpdate();
			try
			{
				base.dispose();

				// Gives back the connection counts the constructor and VolumeListSink.added took,
				// including the interactive count only while interactive is true, matching how it
				// was taken.
				for (int k = 0; k < volumeList().size(); ++k)
				{
					Volume v = (Volume) volumeList().get(k);
					v.decrementVolRenderConnections();
					if (interactive)
						v.decrementInteractiveConnections();
				}
			
				// The volume sink goes first so later steps cannot trigger connect or disconnect
				// calls on pipes about to be disposed.
				volumeList().removeListener(volumeListSink);
			
				// The light list is emptied while lightListSink is still attached, so any removal
				// notices it raises still reach the sink and detach each light from the image and
				// the projectors.
				lightList.update(new java.util.ArrayList());
				lightList.removeListener(lightListSink);
			
				// The same pixel format listener was added to all four projectors in the
				// constructor and is removed from each here.
				agility.cproj().removePixelFormatListener(onPixelFormatChanged);
				agility.pproj().removePixelFormatListener(onPixelFormatChanged);
				quality.cproj().removePixelFormatListener(onPixelFormatChanged);
				quality.pproj().removePixelFormatListener(onPixelFormatChanged);
			
				// Clearing the dispatcher stops the state listeners from firing into the pipes
				// while they are torn down.
				dispatcher().clear();

				// Each slot is removed with the object placed there; slot 2 holds quality pproj or
				// cproj depending on pprojConnected, because PprojConnectionListener swaps it.
				remove(0, quality.cproj());
				remove(1, quality.pproj());
				remove(2, pprojConnected ? (Object) quality.pproj() : (Object) quality.cproj());
				remove(5, pref);
				remove(3, agility.cproj());
				remove(4, agility.pproj());
			
				// Pipes are disposed only after every listener, slot and raster link that refers
				// to their projectors has been removed.
				agility.dispose();
				quality.dispose();
			
				// The visibility filters are created lazily by ThicknessListener; dropping them
				// lets a later reconstruction start fresh.
				agilityVf = null;
				qualityVf = null;
			
				// Prefine's raster slots are cleared and the raster is detached only if it still
				// points at this Prefine, so an input set by other code is left alone.
				pref.setRaster(0, null);
				pref.setRaster(1, null);
				if (raster().getInput() == pref)
					raster().setInput(null);
				pref = null;
				agility = null;
				quality = null;
			}
			finally
			{
				host().endUpdate();
			}
		}

		/// <summary>
		/// Looks up the postmaster once through the volume context broker and caches it; the first
		/// finished quality render pays for the lookup.
		/// </summary>
		private Postmaster postmaster()
		{
			if (cachedPostmaster == null)
			{
				ContextAspectFactory factory = (ContextAspectFactory) ContextBroker.bindToObject("#VolumeContext");
				cachedPostmaster = (Postmaster) factory.get("#Postmaster");
			}
			return cachedPostmaster;
		}

		/// <summary>
		/// All listener objects are created before any registration because the readonly fields
		/// must hold them before they are added to projectors, lists or the dispatcher.
		/// </summary>
		public VolumeRender(Image image):base(image)
		{
			updateZoom = new ZoomListener(this);
			updateSize = new SizeListener(this);
			updateLights = new LightsListener(this);
			updateOrientation = new OrientationListener(this);
			updateQuality = new QualityListener(this);
			updateInteractivity = new InteractivityListener(this);
			updatePriority = new PriorityListener(this);
			updateBoxClipping = new BoxClippingListener(this);
			updateLim3 = new Lim3Listener(this);
			updatePixelRescale = new PixelRescaleListener(this);
			updateRenderBackground = new RenderBackgroundListener(this);
			updatePprojConnection = new PprojConnectionListener(this);
			updateSamplingStep = new SamplingStepListener(this);
			updateFrustum = new FrustumListener(this);
			updateThickness = new ThicknessListener(this);
			updateColorMode = new ColorModeListener(this);
			updateRenderMode = new RenderModeListener(this);
			onPixelFormatChanged = new PixelFormatListener(this);
			volumeListSink = new VolumeListSink(this);
			lightListSink = new LightListSink(this);
			onRenderFinished = new RenderFinishedListener(this);
			onAgileRenderFinished = new AgileRenderFinishedListener(this);
			stackTransformSink = new StackTransformSink(this);

			// Setup runs inside one host update so the initial host writes and connections are
			// seen as a single change.
			host().beginUpdate();
			try
			{
				// Sets the host's image type to the default before any projector is created.
				host().set(524296, Image.defaultImageType);
			
				this.pref = Prefine.newInstance(connection());
			
				// The boolean argument separates the agile pipe (true) from the quality pipe
				// (false).
				this.agility = new ViewPipe(connection(), true);
				this.quality = new ViewPipe(connection(), false);
			
				// Starts in the composite arrangement: Prefine slot 0 takes the agile cproj, slot
				// 1 the quality cproj, matching pprojConnected being false initially.
				pref.setRaster(0, agility.cproj());
				pref.setRaster(1, quality.cproj());
				raster().setInput(pref);
			
				// One light with intensity 200 at source (0,0) is shared as the ambient light of
				// all four projectors, so both paths start with the same lighting.
				lornevia.toolkit.imaging.Light defaultLight = lornevia.toolkit.imaging.Light.newInstance(connection());
				defaultLight.setSource(new Vector(0, 0));
				defaultLight.setIntensity(200);
				agility.cproj().setAmbient(defaultLight);
				agility.pproj().setAmbient(defaultLight);
				quality.cproj().setAmbient(defaultLight);
				quality.pproj().setAmbient(defaultLight);
			
				// Any projector announcing a new pixel format rewrites the host's pixel
				// description through applyPixelFormat.
				agility.cproj().addPixelFormatListener(onPixelFormatChanged);
				agility.pproj().addPixelFormatListener(onPixelFormatChanged);
				quality.cproj().addPixelFormatListener(onPixelFormatChanged);
				quality.pproj().addPixelFormatListener(onPixelFormatChanged);
			
				set(0, quality.cproj());
				set(1, quality.pproj());
				set(2, quality.cproj());
				set(5, pref);
				set(3, agility.cproj());
				set(4, agility.pproj());
			
				// Volumes already in the list are counted the same way VolumeListSink.added counts
				// later arrivals, so dispose can decrement every volume evenly.
				for (int i = 0; i < volumeList().size(); ++i)
				{
					Volume v = (Volume) volumeList().get(i);
					v.incrementVolRenderConnections();
					if (interactive)
						v.incrementInteractiveConnections();
				}
			
				// Adding the sink after the loop keeps the existing volumes from being counted
				// twice.
				volumeList().addListener(volumeListSink);
			
				// The light list is bound to aspects named "volume:Light" from this factory; it
				// starts empty until LightsListener feeds it.
				lightList = new AspectList("volume:Light", factory());
				lightList.addListener(lightListSink);
			
				// Lets BoxClipping follow the series when the stack transform switches to another
				// one.
				stackTransform().addListener(stackTransformSink);
			}
			finally
			{
				host().endUpdate();
			}
			// sync runs after endUpdate, once all pipes, slots and sinks exist.
			sync();
		}

		/// <summary>
		/// Builds the dispatcher only once; each line links an aspect name and key to the listener
		/// that recomputes the affected projector settings.
		/// </summary>
		public override void  initializeDispatcher()
		{
			if (eventDispatcher == null)
			{
				eventDispatcher = new Dispatcher(factory());
				// Key 537350821 is registered for both interactivity and zoom, since ZoomListener
				// also reads that key to pick its zoom ceiling.
				eventDispatcher.addListener(Image.hostName, 537350821, updateInteractivity);
				eventDispatcher.addListener(Image.hostName, 537350822, updatePriority);
				eventDispatcher.addListener(Image.hostName, 2621488, updateZoom);
				// Series key 3 drives zoom, orientation and thickness, which all depend on the
				// stack transform.
				eventDispatcher.addListener("volume:Series", 3, updateZoom);
				eventDispatcher.addListener(Image.hostName, 537350821, updateZoom);
				eventDispatcher.addListener(Image.hostName, 2621456, updateSize);
				eventDispatcher.addListener(Image.hostName, 2621457, updateSize);
				// The geometry key 537350838 feeds both quality and the pproj decision, and the
				// volume render mode key 537350416 feeds quality, render mode and the pproj
				// decision.
				eventDispatcher.addListener("volume:Geometry", 537350838, updateQuality);
				eventDispatcher.addListener("volume:Volume", 537350416, updateQuality);
				eventDispatcher.addListener("volume:Geometry", 0, updateOrientation); // Orientation
				eventDispatcher.addListener("volume:Geometry", 1, updateOrientation); // Orientation
				eventDispatcher.addListener("volume:Series", 3, updateOrientation); // Orientation
				eventDispatcher.addListener("volume:Series", 5, updateOrientation); // Orientation
				eventDispatcher.addListener("volume:Volume", 537350416, updateRenderMode);
				eventDispatcher.addListener("volume:Volume", 537350754, updateRenderBackground);
				eventDispatcher.addListener("volume:Volume", 537350753, updateRenderBackground);
				// Host key 2621444 holds "RGB" or "MONOCHROME2"; changes to it redo the
				// background, the pproj decision and the colour mode.
				eventDispatcher.addListener(Image.hostName, 2621444, updateRenderBackground);
				eventDispatcher.addListener("volume:Series", 6, updatePixelRescale);
				eventDispatcher.addListener("volume:Series", 7, updatePixelRescale);
				eventDispatcher.addListener("volume:Series", 8, updatePixelRescale);
				eventDispatcher.addListener("volume:Geometry", 537350836, updateLights);
				// Every input the pproj decision reads is registered here: geometry keys
				// 537350404, 537350839 and 537350838, volume render mode and host key 2621444.
				eventDispatcher.addListener("volume:Geometry", 537350404, updatePprojConnection);
				eventDispatcher.addListener("volume:Geometry", 537350839, updatePprojConnection);
				eventDispatcher.addListener("volume:Geometry", 537350838, updatePprojConnection);
				eventDispatcher.addListener("volume:Volume", 537350416, updatePprojConnection);
				eventDispatcher.addListener(Image.hostName, 2621444, updatePprojConnection);
				eventDispatcher.addListener("volume:Geometry", 537350839, updateSamplingStep);
				eventDispatcher.addListener("volume:Geometry", 537350837, updateBoxClipping);
				// BoxClip keys reach this dispatcher only after BoxClippingListener hooks the
				// box's dispatcher into this one's listener hub.
				eventDispatcher.addListener("volume:BoxClip", 0, updateLim3);
				eventDispatcher.addListener("volume:BoxClip", 1, updateLim3);
				eventDispatcher.addListener("volume:Geometry", 537350407, updateThickness);
				eventDispatcher.addListener("volume:Series", 3, updateThickness);
				// Thickness also depends on host size, spacing and the two host keys holding the
				// centre and direction vectors, so each of these is registered.
				eventDispatcher.addListener(Image.hostName, 2621488, updateThickness);
				eventDispatcher.addListener(Image.hostName, 2621456, updateThickness);
				eventDispatcher.addListener(Image.hostName, 2621457, updateThickness);
				eventDispatcher.addListener(Image.hostName, 2097207, updateThickness);
				eventDispatcher.addListener(Image.hostName, 2097202, updateThickness);
				eventDispatcher.addListener("volume:Volume", 537350761, updateThickness);
				eventDispatcher.addListener("volume:Volume", 537350763, updateThickness);
				eventDispatcher.addListener(Image.hostName, 2621444, updateColorMode);
				// Frustum planes are recomputed when the geometry mode or any of its six bounds
				// changes.
				eventDispatcher.addListener("volume:Geometry", 537350404, updateFrustum);
				eventDispatcher.addListener("volume:Geometry", 537350832, updateFrustum);
				eventDispatcher.addListener("volume:Geometry", 537350833, updateFrustum);
				eventDispatcher.addListener("volume:Geometry", 537350834, updateFrustum);
				eventDispatcher.addListener("volume:Geometry", 537350835, updateFrustum);
				eventDispatcher.addListener("volume:Geometry", 537350841, updateFrustum);
				eventDispatcher.addListener("volume:Geometry", 537350842, updateFrustum);
			}
		}
		
		/// <summary>
		/// Latest pixel format event seen from a perspective projector, or null until one arrives;
		/// reapplied when volumes move to the perspective projectors.
		/// </summary>
		private PerspectiveProjector.PixelFormatEvent pprojPixFormat;
		/// <summary>
		/// Latest pixel format event seen from a composite projector, or null until one arrives;
		/// reapplied when volumes move back to the composite projectors.
		/// </summary>
		private CompositeProjector.PixelFormatEvent cprojPixFormat;
		
		/// <summary>
		/// Writes a composite projector's pixel format onto the host inside one update. For example
		/// GreySigned with 12 bits and 4 skipped gives "MONOCHROME2", 1, flag 1, then 16, 12 and
		/// 11; TrueColor gives "RGB", 3, flag 0, then 8, 8 and 7.
		/// </summary>
		private void  applyPixelFormat(CompositeProjector.PixelFormatEvent pixFormatEvent)
		{
			host().beginUpdate();
			try
			{
				CompositeProjector.PixelFormatEvent.Format fmt = pixFormatEvent.getFormat();
				int bits = pixFormatEvent.getBitsPerPixel();
				int skip = pixFormatEvent.getBitsSkipped();
				// Only TrueColor gives "RGB"; every other format gives "MONOCHROME2".
				host().setAt(2621444, 0, fmt == CompositeProjector.PixelFormatEvent.Format.TrueColor ? "RGB" : "MONOCHROME2");
				host().setAt(2621442, 0,  fmt == CompositeProjector.PixelFormatEvent.Format.TrueColor ? 3 : 1);
				// The flag is 1 only for GreySigned and GreyScalar and 0 for every other format.
				host().setAt(2621699, 0, (fmt == CompositeProjector.PixelFormatEvent.Format.GreySigned || fmt == CompositeProjector.PixelFormatEvent.Format.GreyScalar)?  1 :  0);
				// The three values that follow are bits plus skipped, bits, and bits minus one, or
				// the fixed 8, 8 and 7 for TrueColor.
				host().setAt(2621696, 0, fmt == CompositeProjector.PixelFormatEvent.Format.TrueColor ? 8 : bits + skip);
				host().setAt(2621697, 0, fmt == CompositeProjector.PixelFormatEvent.Format.TrueColor ? 8 : bits);
				host().setAt(2621698, 0, fmt == CompositeProjector.PixelFormatEvent.Format.TrueColor ? 7 : bits - 1);
				// Key 2621446 is reset to 0 whatever the format.
				host().setAt(2621446, 0, 0);
			}
			finally
			{
				host().endUpdate();
			}
		}

		/// <summary>
		/// Same mapping as the composite overload, for events from a perspective projector.
		/// </summary>
		private void  applyPixelFormat(PerspectiveProjector.PixelFormatEvent pixFormatEvent)
		{
			host().beginUpdate();
			try
			{
				PerspectiveProjector.PixelFormatEvent.Format fmt = pixFormatEvent.getFormat();
				int bits = pixFormatEvent.getBitsPerPixel();
				int skip = pixFormatEvent.getBitsSkipped();
				host().setAt(2621444, 0, fmt == PerspectiveProjector.PixelFormatEvent.Format.TrueColor ? "RGB" : "MONOCHROME2");
				host().setAt(2621442, 0,  fmt == PerspectiveProjector.PixelFormatEvent.Format.TrueColor ? 3 : 1);
				host().setAt(2621699, 0, (fmt == PerspectiveProjector.PixelFormatEvent.Format.GreySigned || fmt == PerspectiveProjector.PixelFormatEvent.Format.GreyScalar)?  1 :  0);
				host().setAt(2621696, 0, fmt == PerspectiveProjector.PixelFormatEvent.Format.TrueColor ? 8 : bits + skip);
				host().setAt(2621697, 0, fmt == PerspectiveProjector.PixelFormatEvent.Format.TrueColor ? 8 : bits);
				host().setAt(2621698, 0, fmt == PerspectiveProjector.PixelFormatEvent.Format.TrueColor ? 7 : bits - 1);
				host().setAt(2621446, 0, 0);
			}
			finally
			{
				host().endUpdate();
			}
		}

		/// <summary>
		/// Rebinds the series before rebuilding connections so connectVolume sees the current
		/// volumes.
		/// </summary>
		public override void  reconnect()
		{
			associateSeries();
			connectAllVolumes();
		}
		
		/// <summary>
		/// Rebuilds every connection from scratch: all four projectors are cleared first, so
		/// volumes left over from an earlier routing are not carried over.
		/// </summary>
		private void  connectAllVolumes()
		{
			disconnectAllVolumes(agility.cproj());
			disconnectAllVolumes(agility.pproj());
			disconnectAllVolumes(quality.cproj());
			disconnectAllVolumes(quality.pproj());
			
			// With no volumes the projectors stay cleared.
			if (volumeList().isEmpty())
				return ;
			
			for (int i = 0; i < volumeList().size(); ++i)
			{
				connectVolume((Volume) volumeList().get(i));
			}
		}
		
		/// <summary>
		/// Routes one volume to the projectors chosen by the two flags: the agile output only while
		/// interactive, each output to pproj or cproj by pprojConnected. For example interactive
		/// and not pprojConnected sends agile output to agility.cproj and quality output to
		/// quality.cproj.
		/// </summary>
		private void  connectVolume(Volume v)
		{
			if (interactive)
			{
				if (pprojConnected)
				{
					connectVolume(agility.pproj(), v.agility().output());
				}
				else
				{
					connectVolume(agility.cproj(), v.agility().output());
				}
			}
			
			// The quality path is always connected, whatever the interactive setting.
			if (pprojConnected)
			{
				connectVolume(quality.pproj(), v.quality().output());
			}
			else
			{
				connectVolume(quality.cproj(), v.quality().output());
			}

			// assign render mode
			updateRenderMode.occurred(v.sentry(), null);
		}
		
		/// <summary>
		/// Removes the volume from all four projectors regardless of the flags, since the contains
		/// guards make removing it where it is absent harmless.
		/// </summary>
		private void  disconnectVolume(Volume v)
		{
			disconnectVolume(agility.pproj(), v.agility().output());
			disconnectVolume(agility.cproj(), v.agility().output());
			disconnectVolume(quality.pproj(), v.quality().output());
			disconnectVolume(quality.cproj(), v.quality().output());
		}

		/// <summary>
		/// Empties a projector of every volume in one call, used when the routing flags change.
		/// </summary>
		private void  disconnectAllVolumes(CompositeProjector cproj)
		{
			cproj.clearVolume();
		}
		
		private void  disconnectAllVolumes(PerspectiveProjector pproj)
		{
			pproj.clearVolume();
		}
		
		/// <summary>
		/// The contains check limits removal to volumes the projector actually holds.
		/// </summary>
		private void  disconnectVolume(CompositeProjector cproj, VolumeExporter vol)
		{
			if (cproj.containsVolume(vol))
				cproj.removeVolume(vol);
		}
		
		private void  disconnectVolume(PerspectiveProjector pproj, VolumeExporter vol)
		{
			if (pproj.containsVolume(vol))
				pproj.removeVolume(vol);
		}
		
		/// <summary>
		/// The contains check keeps a volume from being added twice when connectVolume runs again
		/// for the same routing.
		/// </summary>
		private void  connectVolume(CompositeProjector cproj, VolumeExporter vol)
		{
			if (!cproj.containsVolume(vol))
				cproj.addVolume(vol);
		}
		
		private void  connectVolume(PerspectiveProjector pproj, VolumeExporter vol)
		{
			if (!pproj.containsVolume(vol))
				pproj.addVolume(vol);
		}

		/// <summary>
		/// Both quality projectors are watched because either one may carry the volumes, depending
		/// on pprojConnected.
		/// </summary>
		public override void  subscribeForFinish()
		{
			quality.cproj().addComputeListener(onRenderFinished);
			quality.pproj().addComputeListener(onRenderFinished);
		}

		/// <summary>
		/// Removes exactly the listeners subscribeForFinish added.
		/// </summary>
		public override void  unsubscribeFromFinish()
		{
			quality.cproj().removeComputeListener(onRenderFinished);
			quality.pproj().removeComputeListener(onRenderFinished);
		}

		/// <summary>
		/// Both agile projectors are watched for the same reason as in subscribeForFinish.
		/// </summary>
		public override void  subscribeForAgileFinish()
		{
			agility.cproj().addComputeListener(onAgileRenderFinished);
			agility.pproj().addComputeListener(onAgileRenderFinished);
		}

		public override void  unsubscribeFromAgileFinish()
		{
			agility.cproj().removeComputeListener(onAgileRenderFinished);
			agility.pproj().removeComputeListener(onAgileRenderFinished);
		}
		
		/// <summary>
		/// Reads isComplete from either projector's compute event; any other message type,
		/// including null, counts as not complete.
		/// </summary>
		private static bool isComplete(Proxy.Message message)
		{
			bool complete = false;
			if (message is CompositeProjector.ComputeEvent)
				complete = ((CompositeProjector.ComputeEvent) message).isComplete();
			else if (message is PerspectiveProjector.ComputeEvent)
				complete = ((PerspectiveProjector.ComputeEvent) message).isComplete();
			return complete;
		}

        /// <summary>
        /// Recomputes the projector zoom from the stack pixel size and the host spacing, clamps it
        /// to the composite projector's limits, and writes the spacing back when clamped. Each
        /// nested listener keeps its VolumeRender in enclosing_instance through InitBlock.
        /// </summary>
        public class ZoomListener : StateChangeListener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            /// <summary>
            /// Zoom is stack pixel size over host spacing; for example 0.5 over 0.25 gives 2, so
            /// the quality projectors get 2 and the agile ones 4.
            /// </summary>
            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                // verify limits on zoom
                double pixelSize = Enclosing_Instance.host().getDoubleAt(2621488,0,Enclosing_Instance.stackTransform().stackPixelSize()[0]);
                // A zero spacing would divide by zero, so it is treated as 1, giving zoom equal to
                // the stack pixel size.
                if (pixelSize == 0)
                    pixelSize = 1; // default
                
                double zoom = Enclosing_Instance.stackTransform().stackPixelSize()[0] / pixelSize;
                // Without a 3D render aspect the flag is true; otherwise it is true when key
                // 537350821 is above 0, the same test InteractivityListener uses.
                bool compressFlag = Enclosing_Instance.render3D() != null?Enclosing_Instance.render3D().getDoubleAt(537350821,0,1) > 0:true;
                bool corrected = false;

                if (zoom < CompositeProjector.getMinimumZoom())
                {
                    corrected = true;
                    zoom = CompositeProjector.getMinimumZoom();
                }
                // While the flag is true the ceiling is half the maximum zoom, presumably so the
                // agile projectors' doubled zoom stays within the maximum; otherwise the full
                // maximum applies.
                if (compressFlag && zoom > CompositeProjector.getMaximumZoom() / 2)
                {
                    corrected = true;
                    zoom = CompositeProjector.getMaximumZoom() / 2;
                }

                if (!compressFlag && zoom > CompositeProjector.getMaximumZoom())
                {
                    corrected = true;
                    zoom = CompositeProjector.getMaximumZoom();
                }
                
                // Only the quality cproj zoom is compared, since all four are always set together
                // here and it stands for the rest.
                if (Enclosing_Instance.quality.cproj().getZoom() != zoom)
                {
                    // set zooms
                    Enclosing_Instance.agility.cproj().setZoom(2 * zoom);
                    Enclosing_Instance.agility.pproj().setZoom(2 * zoom);
                    Enclosing_Instance.quality.cproj().setZoom(zoom);
                    Enclosing_Instance.quality.pproj().setZoom(zoom);
                }

                // Always assigned before use in the else branch; the corrected branch does not
                // need it.
                double[] pixel;
                // A clamped zoom is turned back into a spacing: stack pixel size 0.5 clamped to
                // zoom 1.5 writes (0.333, 0.333) to both indices.
                if (corrected)
                {
                    zoom = Enclosing_Instance.stackTransform().stackPixelSize()[0] / zoom;
                    Enclosing_Instance.host().set(2621488, new double[]{zoom, zoom});
                }
                else
                {
                    // Unclamped, both spacing indices are forced to match index 0; for example
                    // (0.5, 0.6) becomes (0.5, 0.5) and a warning is logged, while equal values
                    // cause no write.
                    pixel = new double[]{Enclosing_Instance.host().getDoubleAt(2621488, 0, pixelSize), Enclosing_Instance.host().getDoubleAt(2621488, 1, pixelSize)};
                    if (pixel[0] != pixelSize || pixel[1] != pixelSize)
                    {
                        Enclosing_Instance.host().set(2621488, new double[]{pixelSize, pixelSize});
                        VolumeContext.logger().warn(ToString() + ": Pixel spacing was corrected to (" + pixelSize + "," + pixelSize + ")");
                    }
                }
            }
            public ZoomListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Pushes one render size to all four projectors; the agile path changes zoom and geometry
        /// scale, not size.
        /// </summary>
        public class SizeListener : StateChangeListener
        {
            private void  InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            public virtual void  occurred(System.Object source, StateChangeEvent e)
            {
                // java.awt.Dimension takes width then height, so key 2621457 is width and 2621456
                // height, each defaulting to 256.
                java.awt.Dimension renderSize = new java.awt.Dimension(Enclosing_Instance.host().getIntAt(2621457, 0, 256), Enclosing_Instance.host().getIntAt(2621456, 0, 256));
                Enclosing_Instance.agility.cproj().setSize(renderSize);
                Enclosing_Instance.agility.pproj().setSize(renderSize);
                Enclosing_Instance.quality.cproj().setSize(renderSize);
                Enclosing_Instance.quality.pproj().setSize(renderSize);
            }
            public SizeListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Copies the geometry's light entries into lightList, whose sink then adds or removes
        /// lights on the projectors.
        /// </summary>
        public class LightsListener : StateChangeListener
        {
            private void  InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            public virtual void  occurred(System.Object source, StateChangeEvent e)
            {
                if (Enclosing_Instance.geometry() == null)
                    return ;
                // An absent key gives an empty array, so every light leaves the projectors.
                Object[] lightObjs = new Object[0];
                if (Enclosing_Instance.geometry().host().contains(537350836))
                    lightObjs = (Object[]) Enclosing_Instance.geometry().host().get(537350836).toArray();
                Enclosing_Instance.lightList.update(new java.util.ArrayList(java.util.Arrays.asList(lightObjs)));
            }
            public LightsListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Builds the view matrix and translation for both pipes from the geometry's orientation
        /// and position relative to the series centre.
        /// </summary>
        public class OrientationListener : StateChangeListener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;

            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                // Without a series the centre stays at the origin.
                Vector center = new Vector(0, 0, 0);
                if (Enclosing_Instance.stackTransform().series() != null)
                {
                    Series ser = (Series) Enclosing_Instance.factory().bind(Enclosing_Instance.stackTransform().series());
                    // Bounds must hold six values; anything else is replaced by zeros, giving a
                    // centre at the origin.
                    double[] seriesBounds = (double[]) ser.get(5);
                    if (seriesBounds == null || seriesBounds.Length != 6)
                        seriesBounds = new double[]{0, 0, 0, 0, 0, 0};
                    // The centre is the midpoint of the pairs (0,3), (1,4) and (2,5); bounds
                    // {0,0,0,10,20,30} give (5,10,15).
                    center = new Vector(0.5 * (seriesBounds[0] + seriesBounds[3]), 0.5 * (seriesBounds[1] + seriesBounds[4]), 0.5 * (seriesBounds[2] + seriesBounds[5]));
                }
                // Without geometry the identity matrix and a zero position are used.
                Matrix dirCos = Matrix.identity();
                Vector position = new Vector(0, 0, 0);
                if (Enclosing_Instance.geometry() != null)
                {
                    // The geometry matrix at index 0 is multiplied by the stack-to-patient matrix,
                    // and the position at index 1 is taken relative to the centre, mapped into
                    // stack space and negated.
                    dirCos = Matrix.multiply((Matrix) Enclosing_Instance.geometry().get(0), Enclosing_Instance.stackTransform().stackToPatientMatrix());
                    position = (Vector) Enclosing_Instance.geometry().get(1);
                    position = position.subtract(center);
                    position = Enclosing_Instance.stackTransform().patientToStack(position);
                    position = position.scale(- 1);
                }
                // The agile transform takes half the position and scale 0.5, the quality one the
                // full position and scale 1, matching the agile path's doubled zoom.
                Enclosing_Instance.agility.tx3().set(dirCos, position.divide(2), 0.5);
                Enclosing_Instance.quality.tx3().set(dirCos, position, 1);
            }
            public OrientationListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Sets quality only on the quality projectors from the geometry's value and the first
        /// volume's render mode.
        /// </summary>
        public class QualityListener : StateChangeListener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            /// <summary>
            /// Does nothing without geometry or volumes, so earlier quality settings stay in place.
            /// </summary>
            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                if (Enclosing_Instance.geometry() == null)
                    return ;
                if (Enclosing_Instance.volumeList().isEmpty())
                    return ;
                // Missing values default to 1 and to "UNSHADED".
                double drop = Enclosing_Instance.geometry().host().getDoubleAt(537350838,0,1);
                string renderMode = ((Volume) Enclosing_Instance.volumeList().get(0)).host().getStringAt(537350416,0,"UNSHADED");
                // The composite quality also depends on how many volumes are listed; the
                // perspective one only on the value read from the geometry.
                Enclosing_Instance.quality.cproj().setQuality(ViewPipe.cprojQuality(renderMode, drop, Enclosing_Instance.volumeList().size()));
                Enclosing_Instance.quality.pproj().setQuality(ViewPipe.pprojQuality(drop));
            }
            public QualityListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Switches the agile path on or off and keeps each volume's interactive counter in step
        /// with the interactive flag.
        /// </summary>
        public class InteractivityListener : StateChangeListener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                // Same test as in ZoomListener: no 3D render aspect means interactive, otherwise
                // key 537350821 above 0.
                bool isInteractive = Enclosing_Instance.render3D() != null?Enclosing_Instance.render3D().getDoubleAt(537350821,0,1) > 0:true;
                
                // Acting only on a change keeps the counters balanced: each volume is incremented
                // once when turning on and decremented once when turning off.
                if (Enclosing_Instance.interactive != isInteractive)
                {
                    Enclosing_Instance.interactive = isInteractive;
                    for (int i = 0; i < Enclosing_Instance.volumeList().size(); i++)
                    {
                        Volume v = (Volume) Enclosing_Instance.volumeList().get(i);
                        if (isInteractive)
                            v.incrementInteractiveConnections();
                        else
                            v.decrementInteractiveConnections();
                    }

                    // Turning off empties both agile projectors and clears Prefine slot 0, so only
                    // the quality output reaches the raster, and the quality projectors are set
                    // atomic.
                    if (!isInteractive)
                    {
                        Enclosing_Instance.disconnectAllVolumes(Enclosing_Instance.agility.cproj());
                        Enclosing_Instance.disconnectAllVolumes(Enclosing_Instance.agility.pproj());
                        Enclosing_Instance.quality.cproj().setAtomic(true);
                        Enclosing_Instance.quality.pproj().setAtomic(true);

                        // Prefine slot 1 is left as it was when turning off.
                        Enclosing_Instance.pref.setRaster(0, null);
                    }
                    else
                    {
                        // connect agility path to raster 0 if interactive && volume exists
                        for (int i = 0; i < Enclosing_Instance.volumeList().size(); i++)
                        {
                            Volume v = (Volume) Enclosing_Instance.volumeList().get(i);

                            // Turning on connects each volume's agile output to the projector
                            // picked by pprojConnected and points both Prefine slots at the
                            // matching projectors of the two paths.
                            if (Enclosing_Instance.pprojConnected)
                            {
                                Enclosing_Instance.connectVolume(Enclosing_Instance.agility.pproj(), v.agility().output());
                                Enclosing_Instance.pref.setRaster(0, Enclosing_Instance.agility.pproj());
                                
                                // Slot 1 is cleared before it is set again, as in the branch
                                // below.
                                Enclosing_Instance.pref.setRaster(1, null);
                                
                                Enclosing_Instance.pref.setRaster(1, Enclosing_Instance.quality.pproj());
                            }
                            else
                            {
                                Enclosing_Instance.connectVolume(Enclosing_Instance.agility.cproj(), v.agility().output());
                                Enclosing_Instance.pref.setRaster(0, Enclosing_Instance.agility.cproj());
                                
                                Enclosing_Instance.pref.setRaster(1, null);
                                
                                Enclosing_Instance.pref.setRaster(1, Enclosing_Instance.quality.cproj());
                            }

                            Enclosing_Instance.updateRenderMode.occurred(v.sentry(), null);
                        }
                        
                        // The quality projectors leave atomic mode only after the agile path is
                        // rebuilt; with an empty volume list the Prefine slots are not changed.
                        Enclosing_Instance.quality.cproj().setAtomic(false);
                        Enclosing_Instance.quality.pproj().setAtomic(false);
                    }
                }
            }
            public InteractivityListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Maps the priority setting to delta priorities for the projectors.
        /// </summary>
        public class PriorityListener : StateChangeListener
        {
            private void  InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }
                
            }
            /// <summary>
            /// Without a 3D render aspect the priorities stay as they are.
            /// </summary>
            public virtual void  occurred(System.Object source, StateChangeEvent e)
            {
                if (Enclosing_Instance.render3D() == null)
                    return ;
                
                double priority = Enclosing_Instance.render3D().getDoubleAt(537350822, 0, 0);
                // The priority is rounded up before use: 1.2 gives 2, so the agile projectors get
                // 3 and the quality ones 0, a gap of three.
                int deltaPriority = com.ms.vjsharp.util.Utilities.doubleToInt(Math.Ceiling(priority));
                
                // set the maximum priority of the agility render path, and the quality render path
                // The agility render path should always have a higher priority than the quality render path

                Enclosing_Instance.agility.cproj().setDeltaPriority(deltaPriority + 1);
                Enclosing_Instance.agility.pproj().setDeltaPriority(deltaPriority + 1);
                Enclosing_Instance.quality.cproj().setDeltaPriority(deltaPriority - 2);
                Enclosing_Instance.quality.pproj().setDeltaPriority(deltaPriority - 2);
            }
            public PriorityListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Swaps the box clipping bound through the geometry and moves its parent, series and
        /// dispatcher links from the old box to the new one.
        /// </summary>
        public class BoxClippingListener : StateChangeListener
        {
            private void  InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }
                
            }
            public virtual void  occurred(System.Object source, StateChangeEvent e)
            {
                if (Enclosing_Instance.geometry() == null)
                    return ;
                // A missing entry binds from null; the result may be null, which detaches the old
                // box without attaching another.
                BoxClipping box = (BoxClipping) Enclosing_Instance.factory().bind(Enclosing_Instance.geometry().host().getDataSetAt(537350837, 0, null));
                // Identity comparison, so rebinding the same box does nothing.
                if (Enclosing_Instance.boxClipping != box)
                {
                    // The old box is detached before the field changes, reversing every link the
                    // attach step below makes.
                    if (Enclosing_Instance.boxClipping != null)
                    {
                        Enclosing_Instance.boxClipping.removeParent(Enclosing_Instance.image());
                        Enclosing_Instance.boxClipping.setSeries(null);
                        Enclosing_Instance.boxClipping.dispatcher().removeListener("volume:BoxClip", enclosing_instance.dispatcher().listenerHub);
                    }
                    // The new box is linked to the image, the current series and this dispatcher's
                    // listener hub, so its key changes reach Lim3Listener.
                    Enclosing_Instance.boxClipping = box;
                    if (Enclosing_Instance.boxClipping != null)
                    {
                        Enclosing_Instance.boxClipping.addParent(Enclosing_Instance.image());
                        Enclosing_Instance.boxClipping.setSeries((Series) Enclosing_Instance.factory().bind(Enclosing_Instance.stackTransform().series()));
                        Enclosing_Instance.boxClipping.dispatcher().addListener("volume:BoxClip", Enclosing_Instance.dispatcher().listenerHub);
                    }
                    // Lim3Listener is called directly so the constrainers match the new box right
                    // away; its source is not used.
                    Enclosing_Instance.updateLim3.occurred((Enclosing_Instance.boxClipping == null) ? null: Enclosing_Instance.boxClipping.sentry(), null);
                }
            }
            public BoxClippingListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Sets projector constrainers from the current box clipping, or clears them when there is
        /// none.
        /// </summary>
        public class Lim3Listener : StateChangeListener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;

            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                if (Enclosing_Instance.boxClipping != null)
                {
                    // Index 1 constrains the agile projectors and index 0 the quality projectors.
                    ConstraintExporter slab = (ConstraintExporter) Enclosing_Instance.boxClipping.get(1);
                    ConstraintExporter vol = (ConstraintExporter) Enclosing_Instance.boxClipping.get(0);
                    Enclosing_Instance.agility.cproj().setConstrainer(slab);
                    Enclosing_Instance.agility.pproj().setConstrainer(slab);
                    Enclosing_Instance.quality.cproj().setConstrainer(vol);
                    Enclosing_Instance.quality.pproj().setConstrainer(vol);
                }
                else
                {
                    // Without a box every projector loses its constrainer.
                    Enclosing_Instance.agility.cproj().setConstrainer(null);
                    Enclosing_Instance.agility.pproj().setConstrainer(null);
                    Enclosing_Instance.quality.cproj().setConstrainer(null);
                    Enclosing_Instance.quality.pproj().setConstrainer(null);
                }
            }
            public Lim3Listener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// A change in the series rescale redoes the background, since the background value depends
        /// on that rescale.
        /// </summary>
        public class PixelRescaleListener : StateChangeListener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;

            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            /// <summary>
            /// Passes the first volume's sentry; RenderBackgroundListener reads the volume list
            /// itself and does not use the source.
            /// </summary>
            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                if (Enclosing_Instance.volumeList() != null && Enclosing_Instance.volumeList().size() > 0)
                    Enclosing_Instance.updateRenderBackground.occurred(((Volume) Enclosing_Instance.volumeList().get(0)).sentry(), null);
            }
            public PixelRescaleListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        public partial class RenderBackgroundListener : StateChangeListener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;

            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            /// <summary>
            /// A stored background density of the first volume is turned into a stored pixel value;
            /// without one the series minimum is used, or 0 without a series. In colour the
            /// volume's background colour is used instead.
            /// </summary>
            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                // With no volumes the background stays 0 in both modes.
                Volume volume = Enclosing_Instance.volumeList().size() > 0 ? (Volume) Enclosing_Instance.volumeList().get(0) : null;
                int background = 0;
                // The colour test compares host key 2621444 with "RGB" ignoring case; a missing
                // value counts as "MONOCHROME2".
                if (String.Equals(Enclosing_Instance.host().getStringAt(2621444, 0, "MONOCHROME2"), "RGB", StringComparison.OrdinalIgnoreCase))
                {
                    if (volume != null)
                        background = volume.host().getIntAt(537350753, 0, 0);
                }
                else if (volume != null && volume.series() != null)
                {
                    PixelRescale rescale = volume.series().pixelRescale();
                    // A key that is present but empty falls back to the minimum stored value, like
                    // an absent key.
                    if (volume.host().contains(537350754) && volume.host().sizeOf(537350754) > 0)
                        background = rescale.storedFromModality(volume.host().getIntAt(537350754, 0));
                    else
                        background = rescale.minStoredValue();
                }
                // The same background goes to all four projectors, so switching between cproj and
                // pproj needs no extra background update.
                Enclosing_Instance.agility.cproj().setBackground(background);
                Enclosing_Instance.agility.pproj().setBackground(background);
                Enclosing_Instance.quality.cproj().setBackground(background);
                Enclosing_Instance.quality.pproj().setBackground(background);
            }
            public RenderBackgroundListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Decides whether volumes go to the perspective projectors and, on a change, moves every
        /// volume, the pixel format, the Prefine slots and component slot 2.
        /// </summary>
        public class PprojConnectionListener : StateChangeListener
        {
            private void  InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }
                
            }
            public virtual void  occurred(System.Object source, StateChangeEvent e)
            {
                if (Enclosing_Instance.geometry() == null)
                    return ;
                
                // The perspective projectors are wanted when the geometry has key 537350839, when
                // the value at 537350838 exceeds 1, or when the mode is "FRUSTUM".
                bool pproj = Enclosing_Instance.geometry().host().contains(537350839) || Enclosing_Instance.geometry().host().getDoubleAt(537350838, 0, 1) > 1 || String.Equals(Enclosing_Instance.geometry().host().getStringAt(537350404, 0, "SLAB"), "FRUSTUM", StringComparison.OrdinalIgnoreCase);
                
                // only use the pproj if volume rendering is of one volume
                if (pproj && Enclosing_Instance.volumeList().size() > 1)
                    pproj = false;
                
                // make sure no stack has invalid pixel rep with pproj
                for (int i = 0; i < Enclosing_Instance.volumeList().size() && pproj; i++)
                {
                    // The loop stops as soon as pproj becomes false; it rejects pproj for an "RGB"
                    // host with a "MINIP" or "MAXIP" render mode.
                    Volume v = (Volume) Enclosing_Instance.volumeList().get(i);
                    if (pproj)
                    {
                        string renderMode = v.host().getStringAt(537350416, 0, "UNSHADED");
                        string phm = Enclosing_Instance.host().getStringAt(2621444, 0, "MONOCHROME2");
                        if (String.Equals(phm, "RGB", StringComparison.OrdinalIgnoreCase))
                        {
                            if (String.Equals(renderMode, "MINIP", StringComparison.OrdinalIgnoreCase) || String.Equals(renderMode, "MAXIP", StringComparison.OrdinalIgnoreCase))
                                pproj = false;
                        }
                    }
                }

                // Acting only on a change keeps connections stable when the same decision is
                // reached again.
                if (Enclosing_Instance.pprojConnected != pproj)
                {
                    Enclosing_Instance.pprojConnected = pproj;
                    
                    // Each volume is moved from one projector kind to the other, keeping the agile
                    // connection only while interactive.
                    for (int i = 0; i < Enclosing_Instance.volumeList().size(); i++)
                    {
                        Volume v = (Volume) Enclosing_Instance.volumeList().get(i);
                        VolumeExporter agVol = v.agility().output();
                        VolumeExporter qlVol = v.quality().output();

                        if (pproj)
                        {
                            // The projector kind being left is emptied before the volume is
                            // connected to the other kind.
                            Enclosing_Instance.disconnectAllVolumes(Enclosing_Instance.agility.cproj());
                            Enclosing_Instance.disconnectAllVolumes(Enclosing_Instance.quality.cproj());
                            // The stored format event of the newly used kind is reapplied; before
                            // any event arrives the field is null, and the type tests in
                            // PixelFormatListener ignore it.
                            Enclosing_Instance.onPixelFormatChanged.occurred(Enclosing_Instance.pprojPixFormat);
                            if (Enclosing_Instance.interactive)
                                Enclosing_Instance.connectVolume(Enclosing_Instance.agility.pproj(), agVol);
                            Enclosing_Instance.connectVolume(Enclosing_Instance.quality.pproj(), qlVol);
                        }
                        else
                        {
                            Enclosing_Instance.disconnectAllVolumes(Enclosing_Instance.agility.pproj());
                            Enclosing_Instance.disconnectAllVolumes(Enclosing_Instance.quality.pproj());
                            Enclosing_Instance.onPixelFormatChanged.occurred(Enclosing_Instance.cprojPixFormat);
                            if (Enclosing_Instance.interactive)
                                Enclosing_Instance.connectVolume(Enclosing_Instance.agility.cproj(), agVol);
                            Enclosing_Instance.connectVolume(Enclosing_Instance.quality.cproj(), qlVol);
                        }
                        // Render mode is reapplied after each move so the newly connected
                        // projectors pick it up.
                        Enclosing_Instance.updateRenderMode.occurred(v.sentry(), null);
                    }
                    
                    // Prefine slot 0 is repointed only while interactive; otherwise it stays null
                    // as InteractivityListener left it.
                    if (pproj)
                    {
                        if (Enclosing_Instance.interactive)
                            Enclosing_Instance.pref.setRaster(0, Enclosing_Instance.agility.pproj());
                        Enclosing_Instance.pref.setRaster(1, Enclosing_Instance.quality.pproj());
                        // Slot 2 follows the quality projector in use, which dispose relies on
                        // when removing it.
                        Enclosing_Instance.set(2, Enclosing_Instance.quality.pproj());
                    }
                    else
                    {
                        if (Enclosing_Instance.interactive)
                            Enclosing_Instance.pref.setRaster(0, Enclosing_Instance.agility.cproj());
                        Enclosing_Instance.pref.setRaster(1, Enclosing_Instance.quality.cproj());
                        Enclosing_Instance.set(2, Enclosing_Instance.quality.cproj());
                    }
                }
            }
            public PprojConnectionListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Sets the sampling spacing of the quality perspective projector only; the agile
        /// perspective projector is not given this option.
        /// </summary>
        public class SamplingStepListener : StateChangeListener
        {
            private void  InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }
                
            }
            public virtual void  occurred(System.Object source, StateChangeEvent e)
            {
                if (Enclosing_Instance.geometry() == null)
                    return ;
                // clamp to prevent 0.0 or negative sample step
                double bristow = Enclosing_Instance.geometry().host().getDoubleAt(537350839, 0, 1);
                if (bristow <= 0)
                    bristow = 1;
                // A new options object replaces the old one, so no other option from an earlier
                // call is carried over.
                PerspectiveProjector.RenderOptions options = new PerspectiveProjector.RenderOptions();
                options.setSamplingSpacing((float) bristow);
                Enclosing_Instance.quality.pproj().setOptions(options);
            }
            public SamplingStepListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Builds the perspective frustum for both pipes from the geometry, in stack pixel units.
        /// </summary>
        public class FrustumListener : StateChangeListener
        {
            private void  InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }
                
            }
            public virtual void  occurred(System.Object source, StateChangeEvent e)
            {
                if (Enclosing_Instance.geometry() == null)
                    return ;
                // Any mode other than "FRUSTUM", ignoring case, gives a zero-sided frustum with
                // near 1 and far 3000.
                bool isFrustum = String.Equals(Enclosing_Instance.geometry().host().getStringAt(537350404, 0, "SLAB"), "FRUSTUM", StringComparison.OrdinalIgnoreCase);
                // Each bound is divided by the stack pixel size; with 0.5 the default left of
                // -0.57 becomes -1.14.
                double zoom = Enclosing_Instance.stackTransform().stackPixelSize()[0];
                double left = !isFrustum?0:Enclosing_Instance.geometry().host().getDoubleAt(537350832, 0, - 0.57) / zoom;
                double right = !isFrustum?0:Enclosing_Instance.geometry().host().getDoubleAt(537350833, 0, 0.57) / zoom;
                double bottom = !isFrustum?0:Enclosing_Instance.geometry().host().getDoubleAt(537350834, 0, - 0.57) / zoom;
                double top = !isFrustum?0:Enclosing_Instance.geometry().host().getDoubleAt(537350835, 0, 0.57) / zoom;
                double near = !isFrustum?1:Enclosing_Instance.geometry().host().getDoubleAt(537350841, 0, 1) / zoom;
                double far = !isFrustum?3000:Enclosing_Instance.geometry().host().getDoubleAt(537350842, 0, 3000) / zoom;

                // The agile frustum doubles the four side bounds but keeps near and far; left
                // -1.14 becomes -2.28.
                Enclosing_Instance.agility.pproj().setFrustum(new PerspectiveProjector.Frustum(left * 2, bottom * 2, right * 2, top * 2, near, far));
                Enclosing_Instance.quality.pproj().setFrustum(new PerspectiveProjector.Frustum(left, bottom, right, top, near, far));
            }
            public FrustumListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Fits a visibility box to the current slab thickness on the first volume's agile and
        /// quality volumes, or removes the filter when thickness is off or thinner than a stack
        /// pixel.
        /// </summary>
        public class ThicknessListener : StateChangeListener
        {
            private void  InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }
                
            }
            /// <summary>
            /// Only the first volume is handled; with none there is nothing to filter.
            /// </summary>
            public virtual void  occurred(System.Object source, StateChangeEvent e)
            {
                if (Enclosing_Instance.volumeList().isEmpty())
                    return ;
                Volume vol = (Volume) Enclosing_Instance.volumeList().get(0);
                
                // If the volume has a data set under either key, the filters are left unchanged.
                if (vol.host().getDataSetAt(537350761, 0, null) != null || vol.host().getDataSetAt(537350763, 0, null) != null)
                    return ;
                
                lornevia.toolkit.imaging.Volume volAg = vol.agility().vol();
                lornevia.toolkit.imaging.Volume volQl = vol.quality().vol();
                
                // No geometry, no thickness key, or a thickness below one stack pixel removes both
                // filters by passing null.
                if (Enclosing_Instance.geometry() == null || !Enclosing_Instance.geometry().host().contains(537350407) || Enclosing_Instance.geometry().host().getDoubleAt(537350407, 0, 0) < Enclosing_Instance.stackTransform().stackPixelSize()[0])
                {
                    volAg.addVisibilityFilter(null);
                    volQl.addVisibilityFilter(null);
                    return ;
                }
                
                // Without the centre and direction vectors on the host the filters stay as they
                // were.
                if (!Enclosing_Instance.host().contains(2097202) || !Enclosing_Instance.host().contains(2097207))
                    return ;
                
                // Each filter is created on first use and reused afterwards.
                if (Enclosing_Instance.agilityVf == null)
                    Enclosing_Instance.agilityVf = VisibilityFilter.newInstance(Enclosing_Instance.connection());
                if (Enclosing_Instance.qualityVf == null)
                    Enclosing_Instance.qualityVf = VisibilityFilter.newInstance(Enclosing_Instance.connection());
                
                // Width and height are host pixel counts times host spacing; 256 pixels at spacing
                // 0.5 gives 128, which divided by a stack pixel size of 0.5 gives 256 again.
                double vSpacing = Enclosing_Instance.stackTransform().stackPixelSize()[0];
                double vWidth = Enclosing_Instance.host().getIntAt(2621457, 0, 256) * Enclosing_Instance.host().getDoubleAt(2621488, 0, vSpacing);
                double vHeight = Enclosing_Instance.host().getIntAt(2621456, 0, 256) * Enclosing_Instance.host().getDoubleAt(2621488, 0, vSpacing);
                double vThickness = Enclosing_Instance.geometry().host().getDoubleAt(537350407, 0, 0);

                // Patient coordinates; need to convert into stack coordinates
                Vector ptCenter = new Vector((double[]) Enclosing_Instance.host().get(2097202).toArray());
                // The six values hold two direction vectors; their cross product, normalised,
                // gives the slab normal.
                double[] vecs = (double[]) Enclosing_Instance.host().get(2097207).toArray();
                Vector colA = new Vector(vecs[0], vecs[1], vecs[2]);
                Vector colB = new Vector(vecs[3], vecs[4], vecs[5]);
                Vector normal = Vector.vectorproduct(colA, colB);
                normal.normalize();
                ptCenter = ptCenter.subtract(normal.scale(0.5 * vThickness)); // move ptCenter to front
                // After moving to the front face the centre is mapped into stack space, and the
                // sizes and directions are converted the same way.
                ptCenter = Enclosing_Instance.stackTransform().patientToStack(ptCenter);
                vWidth = vWidth / Enclosing_Instance.stackTransform().stackPixelSize()[0];
                vHeight = vHeight / Enclosing_Instance.stackTransform().stackPixelSize()[0];
                vThickness = vThickness / Enclosing_Instance.stackTransform().stackPixelSize()[0];
                colA = Enclosing_Instance.stackTransform().patientToStack(colA);
                colB = Enclosing_Instance.stackTransform().patientToStack(colB);
                colA.normalize();
                colB.normalize();

                // The agile filter takes half the position and half the box, matching the agile
                // path's half scale.
                Enclosing_Instance.agilityVf.setPosition(ptCenter.scale(0.5));
                Enclosing_Instance.agilityVf.setBox(new Vector(vWidth, vHeight, vThickness).scale(0.5), new Extents(colA, colB), false);
                Enclosing_Instance.qualityVf.setPosition(ptCenter);
                Enclosing_Instance.qualityVf.setBox(new Vector(vWidth, vHeight, vThickness), new Extents(colA, colB), false);
                
                // A filter is added only when the volume has none, so repeat calls just move and
                // resize the existing filters.
                if (volAg.getVisibilityFilter() == null)
                    volAg.addVisibilityFilter(Enclosing_Instance.agilityVf);
                if (volQl.getVisibilityFilter() == null)
                    volQl.addVisibilityFilter(Enclosing_Instance.qualityVf);
            }
            public ThicknessListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Sets all four projectors to colour for an "RGB" host and to monochrome otherwise.
        /// </summary>
        public class ColorModeListener : StateChangeListener
        {
            private void  InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }
                
            }
            public virtual void  occurred(System.Object source, StateChangeEvent e)
            {
                string pmi = Enclosing_Instance.host().getStringAt(2621444, 0, "MONOCHROME2");
                if (String.Equals(pmi, "RGB", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the quality cproj's mode is checked, since all four are always set
                    // together here.
                    if (Enclosing_Instance.quality.cproj().getColorMode() != CompositeProjector.ColorMode.Color)
                    {
                        Enclosing_Instance.agility.cproj().setColorMode(CompositeProjector.ColorMode.Color);
                        Enclosing_Instance.agility.pproj().setColorMode(PerspectiveProjector.ColorMode.Color);
                        Enclosing_Instance.quality.cproj().setColorMode(CompositeProjector.ColorMode.Color);
                        Enclosing_Instance.quality.pproj().setColorMode(PerspectiveProjector.ColorMode.Color);
                    }
                }
                else
                {
                    if (Enclosing_Instance.quality.cproj().getColorMode() != CompositeProjector.ColorMode.Monochrome)
                    {
                        Enclosing_Instance.agility.cproj().setColorMode(CompositeProjector.ColorMode.Monochrome);
                        Enclosing_Instance.agility.pproj().setColorMode(PerspectiveProjector.ColorMode.Monochrome);
                        Enclosing_Instance.quality.cproj().setColorMode(CompositeProjector.ColorMode.Monochrome);
                        Enclosing_Instance.quality.pproj().setColorMode(PerspectiveProjector.ColorMode.Monochrome);
                    }
                }
            }
            public ColorModeListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Applies a volume's render mode to both pipes, with the volume's place in the list.
        /// </summary>
        public class RenderModeListener : StateChangeListener
        {
            private void  InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;
            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }
                
            }
            public virtual void  occurred(System.Object source, StateChangeEvent e)
            {
                // The source must be a DataSentry; its data set is bound back to a volume, and
                // volumes not in the list are ignored.
                Volume v = (Volume) Enclosing_Instance.factory().bind(((DataSentry) source).getDataSet());
                if (Enclosing_Instance.volumeList().contains(v))
                {
                    string renderMode = v.host().getStringAt(537350416, 0, "UNSHADED");
                    // The list index is passed to each pipe along with the mode read from the
                    // volume, defaulting to "UNSHADED".
                    Enclosing_Instance.agility.setRenderMode(v.agility().output(), renderMode, Enclosing_Instance.volumeList().indexOf(v));
                    Enclosing_Instance.quality.setRenderMode(v.quality().output(), renderMode, Enclosing_Instance.volumeList().indexOf(v));
                }
            }
            public RenderModeListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Keeps the latest pixel format event from each projector kind and writes it onto the
        /// host.
        /// </summary>
        public class PixelFormatListener : Proxy.Listener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;

            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            /// <summary>
            /// Each event is applied as it arrives, whichever kind is connected, and also stored so
            /// PprojConnectionListener can reapply it on a switch.
            /// </summary>
            public virtual void occurred(lornevia.toolkit.Proxy.Message message)
            {
                if (message is CompositeProjector.PixelFormatEvent)
                {
                    Enclosing_Instance.cprojPixFormat = (CompositeProjector.PixelFormatEvent) message;
                    Enclosing_Instance.applyPixelFormat(Enclosing_Instance.cprojPixFormat);
                }
                else if (message is PerspectiveProjector.PixelFormatEvent)
                {
                    Enclosing_Instance.pprojPixFormat = (PerspectiveProjector.PixelFormatEvent) message;
                    Enclosing_Instance.applyPixelFormat(Enclosing_Instance.pprojPixFormat);
                }
            }
            public PixelFormatListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Keeps counters and connections in step as volumes join or leave the list.
        /// </summary>
        public class VolumeListSink : AspectList.Listener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;

            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            /// <summary>
            /// Counters are taken before connecting, the same order the constructor uses.
            /// </summary>
            public virtual void added(AspectList sender, ContextAspect aspect)
            {
                Volume vol = (Volume) aspect;
                vol.incrementVolRenderConnections();
                if (Enclosing_Instance.interactive)
                    vol.incrementInteractiveConnections();
                Enclosing_Instance.connectVolume(vol);
            }
            /// <summary>
            /// Removal is the mirror of added: disconnect first, then release the counters, the
            /// interactive one only while interactive.
            /// </summary>
            public virtual void removed(AspectList sender, ContextAspect aspect)
            {
                Volume vol = (Volume) aspect;
                Enclosing_Instance.disconnectVolume(vol);
                vol.decrementVolRenderConnections();
                if (Enclosing_Instance.interactive)
                    vol.decrementInteractiveConnections();
            }
            /// <summary>
            /// Bulk updates need no handling here.
            /// </summary>
            public virtual void updated(AspectList sender)
            {
            }
            public VolumeListSink(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Mirrors each light into all four projectors and parents it to the image.
        /// </summary>
        public class LightListSink : AspectList.Listener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;

            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            /// <summary>
            /// The same exporter object is given to every projector, so removed can take it out by
            /// the same reference.
            /// </summary>
            public virtual void added(AspectList sender, ContextAspect aspect)
            {
                Light light = (Light) aspect;
                light.addParent(Enclosing_Instance.image());
                lornevia.toolkit.imaging.Topology.LightExporter exporter = light.light();
                Enclosing_Instance.agility.cproj().addLight(exporter);
                Enclosing_Instance.agility.pproj().addLight(exporter);
                Enclosing_Instance.quality.cproj().addLight(exporter);
                Enclosing_Instance.quality.pproj().addLight(exporter);
            }
            public virtual void removed(AspectList sender, ContextAspect aspect)
            {
                Light light = (Light) aspect;
                light.removeParent(Enclosing_Instance.image());
                lornevia.toolkit.imaging.Topology.LightExporter exporter = light.light();
                Enclosing_Instance.agility.cproj().removeLight(exporter);
                Enclosing_Instance.agility.pproj().removeLight(exporter);
                Enclosing_Instance.quality.cproj().removeLight(exporter);
                Enclosing_Instance.quality.pproj().removeLight(exporter);
            }
            public virtual void updated(AspectList sender)
            {
            }
            public LightListSink(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Turns a complete compute event from a quality projector into raiseFinish.
        /// </summary>
        public class RenderFinishedListener : Proxy.Listener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;

            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            /// <summary>
            /// Incomplete events are ignored; a complete one posts a runnable to the postmaster
            /// rather than calling raiseFinish inline.
            /// </summary>
            public virtual void occurred(lornevia.toolkit.Proxy.Message message)
            {
                if (!VolumeRender.isComplete(message))
                    return ;
                Enclosing_Instance.postmaster().post(new RaiseFinishRunnable(this));
            }
            public RenderFinishedListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
            /// <summary>
            /// Posted runnable that calls raiseFinish on the VolumeRender two levels out.
            /// </summary>
            public class RaiseFinishRunnable : java.lang.Runnable
            {
                private void  InitBlock(RenderFinishedListener enclosing_instance)
                {
                    this.enclosing_instance = enclosing_instance;
                }
                private RenderFinishedListener enclosing_instance;
                public RenderFinishedListener Enclosing_Instance
                {
                    get
                    {
                        return enclosing_instance;
                    }

                }
                public virtual void  run()
                {
                    Enclosing_Instance.Enclosing_Instance.raiseFinish();
                }

                public RaiseFinishRunnable(RenderFinishedListener enclosing_instance)
                {
                    InitBlock(enclosing_instance);
                }
            }
        }
        /// <summary>
        /// Turns a complete compute event from an agile projector into raiseAgileFinish.
        /// </summary>
        public class AgileRenderFinishedListener : lornevia.toolkit.Proxy.Listener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;

            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            /// <summary>
            /// Unlike the quality listener, the agile finish is raised directly in the listener
            /// call, not through the postmaster.
            /// </summary>
            public virtual void occurred(lornevia.toolkit.Proxy.Message message)
            {
                if (VolumeRender.isComplete(message))
                    Enclosing_Instance.raiseAgileFinish();
            }
            public AgileRenderFinishedListener(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Keeps the current box clipping bound to the series the stack transform switches to.
        /// </summary>
        public class StackTransformSink : StackTransform.Listener
        {
            private void InitBlock(VolumeRender enclosing_instance)
            {
                this.enclosing_instance = enclosing_instance;
            }
            private VolumeRender enclosing_instance;

            public VolumeRender Enclosing_Instance
            {
                get
                {
                    return enclosing_instance;
                }

            }
            /// <summary>
            /// Without a box clipping there is nothing to update; BoxClippingListener sets the
            /// series when a box is attached later.
            /// </summary>
            public virtual void seriesChanged(StackTransform stackTransform, lornevia.data.model.DataSet series)
            {
                if (Enclosing_Instance.boxClipping != null)
                    Enclosing_Instance.boxClipping.setSeries((Series) Enclosing_Instance.factory().bind(series));
            }
            public StackTransformSink(VolumeRender enclosing_instance)
            {
                InitBlock(enclosing_instance);
            }
        }
        /// <summary>
        /// Listener objects kept in readonly fields so the same instances can be both registered
        /// and removed.
        /// </summary>
        private readonly StateChangeListener updateZoom;
        private readonly StateChangeListener updateSize;
        private readonly StateChangeListener updateLights;
        private readonly StateChangeListener updateOrientation;
        private readonly StateChangeListener updateQuality;
        private readonly StateChangeListener updateInteractivity;
        private readonly StateChangeListener updatePriority;
        /// <summary>
        /// Box clipping currently attached, or null; BoxClippingListener swaps it.
        /// </summary>
        private BoxClipping boxClipping = null;
        private readonly StateChangeListener updateBoxClipping;
        private readonly StateChangeListener updateLim3;

        private readonly StateChangeListener updatePixelRescale;
        private readonly StateChangeListener updateRenderBackground;
        private readonly StateChangeListener updatePprojConnection;
        private readonly StateChangeListener updateSamplingStep;
        private readonly StateChangeListener updateFrustum;
        /// <summary>
        /// Visibility filters created on demand by ThicknessListener and cleared in dispose.
        /// </summary>
        private VisibilityFilter agilityVf = null;
        private VisibilityFilter qualityVf = null;
        private readonly StateChangeListener updateThickness;
        private readonly StateChangeListener updateColorMode;
        private readonly StateChangeListener updateRenderMode;

        /// <summary>
        /// Filled on first use by postmaster().
        /// </summary>
        private Postmaster cachedPostmaster;
        /// <summary>
        /// Shared by all four projectors as their pixel format listener.
        /// </summary>
        private readonly lornevia.toolkit.Proxy.Listener onPixelFormatChanged;
        private readonly AspectList.Listener volumeListSink;
        private readonly AspectList.Listener lightListSink;
        private readonly lornevia.toolkit.Proxy.Listener onRenderFinished;
        private readonly lornevia.toolkit.Proxy.Listener onAgileRenderFinished;
        private readonly StackTransform.Listener stackTransformSink;
    }
}
