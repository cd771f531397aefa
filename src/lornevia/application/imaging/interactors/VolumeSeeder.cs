/*
 * Places a seed where the user presses on a volume image. Only images whose Render3D type is
 * VOLUME are accepted. A press hands the image point to a CoordinateProbe built in the
 * constructor. When that probe finishes, ProbeFinishListener gets a new seed from the seed
 * manager, fills in the probed point, and stores the seed. The seed manager is whichever
 * SeedManager last attached through a pin, and without one no probe is started.
 */
namespace lornevia.application.imaging.interactors{
	using System;
	using lornevia.application.imaging.utilities;
	using lornevia.application.core.interfaces;
	using lornevia.application.core.utilities;
	using lornevia.data.model;
	using lornevia.imaging.viewer;
	using lornevia.imaging;
	using lornevia.toolkit.utility;
	using lornevia.imaging.volume;
	using lornevia.application.data.utilities;
	using lornevia.core;
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Attachable;")]
	public class VolumeSeeder:KernelInteractor, Attachable {
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override System.String solicit(System.String[] candidates) {
			// Declines with null when there is no current image or its Render3D type is not VOLUME
			// (ignoring case); otherwise it accepts the first candidate.
			if (image() == null) {
				return null;
			} else {
				//--- Check for volume data
				lornevia.data.model.DataSet render3D = (lornevia.data.model.DataSet)image().select(".//volume:Render3D " )[0];
				if (render3D != null) {
					System.String type = render3D.getStringAt(RENDER3D_TYPE, 0, "");
					if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(type, "VOLUME")) {
						return candidates[0];
					}
				}
				return null;
			}
		}

		public class ProbeFinishListener:lornevia.imaging.volume.CoordinateProbe.Listener {
			/// <summary>
			/// Each finished probe creates a new seed for the viewer, then stores it back. The
			/// density is set only on density-based seeds. When no seedManager is attached,
			/// the finished probe is ignored.
			/// </summary>
			virtual public void  occurred(CoordinateProbe source, CoordinateProbe.ProbeReplyArgs args)
			{
				CoordinateProbe.FinishReplyArgs reply = (CoordinateProbe.FinishReplyArgs) args;
					
				lornevia.application.imaging.utilities.SeedManager manager = enclosingInstance.seedManager;
				if (manager == null) {
					return;
				}
				// The seed is requested for the viewer current at the moment the probe finishes,
				// not at the press.
				SeedPoint seed = manager.getNewSeedPoint(enclosingInstance.getViewer());
				if (seed is DensityBasedSeedPoint) {
					((DensityBasedSeedPoint) seed).setDensity(reply.probedDensity());
				}
				seed.setPoint(reply.probedPoint());
				
				manager.updateSeedPoint(seed);
			}
			public ProbeFinishListener(VolumeSeeder enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private void  InitBlock(VolumeSeeder enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private VolumeSeeder enclosingInstance;
		}

		private const int RENDER3D_TYPE = 537350473;
		private static lornevia.application.core.interfaces.Logger logger;
		private lornevia.imaging.volume.CoordinateProbe prober;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public lornevia.application.imaging.utilities.SeedManager seedManager;

		public VolumeSeeder()
		{
			// The static logger is reassigned by every new instance.
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			// Each seeder has one prober, and its finish listener is bound to this instance, so
			// the listener can reach seedManager and the viewer.
			prober = new CoordinateProbe();
			prober.addFinishListener(new ProbeFinishListener(this));
		}

		/// <summary>
		/// A press on the volume probes the volume point under the pointer; the probe's finish
		/// places a seed there (with the probed density for density seeds).
		/// </summary>
		public override bool action(System.String mode, System.String phase) {
			lornevia.imaging.viewer.events.Event evt = getEvent();
			// Goes on only for the start phase of a mouse event inside a cell, and only while a
			// seed manager is attached, which the finish listener needs.
			if (seedManager == null || !com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, START) || !(evt is lornevia.imaging.viewer.events.MouseEvent) || evt.cell() == null) {
				return false;
			}
			lornevia.imaging.viewer.events.MouseEvent mouse = (lornevia.imaging.viewer.events.MouseEvent) evt;
			java.awt.geom.Point2D pt = evt.cell().cellToImage(new java.awt.Point(mouse.getCellX(), mouse.getCellY()));
			if (pt == null) {
				return false;
			}
			// The probe gets the image and the two-component image point. Its result is handled by
			// the finish listener, not here, so true means only that a probe was started.
			prober.discover(image(), new Vector(pt.getX(), pt.getY()));
			return true;
		}

		public override void attached(Pin pin) {
			// The base attach runs first, and a SeedManager on the other end replaces any earlier
			// one.
			base.attached(pin);
			lornevia.core.Portal portal = pin.port().actor;
			if (portal is lornevia.application.imaging.utilities.SeedManager) {
				seedManager = (lornevia.application.imaging.utilities.SeedManager) portal;
			}
		}

		public override void detached(Pin pin) {
			base.detached(pin);
			lornevia.core.Portal portal = pin.port().actor;
			if (portal is lornevia.application.imaging.utilities.SeedManager) {
				// Only the manager in use is cleared; another SeedManager detaching leaves it in
				// place.
				if (portal == seedManager) {
					seedManager = null;
				}
			}
		}
	}
}
