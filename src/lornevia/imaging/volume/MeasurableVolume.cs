/*
 * Builds a binary volume for one volume dataset by chaining three intersect nodes, and rewires
 * their inputs whenever the linked clipping datasets or the source image change.
 * bvIntersectBinaryClip intersects the binary clipping (source) with the post-process clipping
 * (modifier). bvIntersectClip takes that result as its source and the box clipping as its
 * modifier. bv takes bvIntersectClip as its source and the image's binary volume as its modifier,
 * and getBinaryVolume returns bv. Four nested listeners, registered on the shared dispatcher by
 * sensor id, each rebind one child aspect and swap the matching node input. Wherever no child
 * exists, an empty binary volume stands in.
 */
namespace lornevia.imaging.volume
{
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.toolkit.imaging;
	using static lornevia.toolkit.imaging.Topology;
	using lornevia.util;

	/// <summary>
	/// Measurable aspect bound to a "volume:Volume" dataset by MeasurableVolumeContext.
	/// </summary>
	public class MeasurableVolume : MeasurableAspect
	{
		/// <summary>
		/// Empty: this aspect watches no attribute sensors, only the aspect sensors below.
		/// </summary>
		public static readonly int[] attributeSensors = new int[0];

		/// <summary>
		/// Sensor ids of the box-clip, binary-clip and post-process-clip children; they match the
		/// listener keys in initializeDispatcher and are fired once by the constructor.
		/// </summary>
		public static readonly int[] aspectSensors = new int[] { 537350758, 537350762, 537350763 };

		/// <summary>
		/// Last node of the chain and the only one handed out; its modifier is the image's binary
		/// volume.
		/// </summary>
		private BinaryVolume bv;

		/// <summary>
		/// Middle node: the binary-clip result intersected with the box clipping.
		/// </summary>
		private BinaryVolume bvIntersectClip;

		/// <summary>
		/// First node: binary clipping as source, post-process clipping as modifier.
		/// </summary>
		private BinaryVolume bvIntersectBinaryClip;

		/// <summary>
		/// Makes dispose run its teardown at most once.
		/// </summary>
		private bool disposed;

		private Dispatcher eventDispatcher;

		private MeasurableBoxClipping boxClipping;

		private readonly StateChangeListener updateBoxClipping;

		private MeasurableBinaryClipping binaryClipping;

		private readonly StateChangeListener updateBinaryClipping;

		private MeasurableBinaryClipping binaryClippingPostProcess;

		private readonly StateChangeListener updateBinaryClippingPostProcess;

		private MeasurableImage image;

		private readonly StateChangeListener updateImage;
		
		public class BoxClippingListener : StateChangeListener
		{
			private MeasurableVolume owner;

			public BoxClippingListener(MeasurableVolume e)
			{
				this.owner = e;
			}
			
			public virtual void occurred(object source, StateChangeEvent e)
			{
			    // Binds the dataset at index 0 of the box-clip sensor, or null when there is none,
			    // and lets replaceChild swap it in for the previous child.
			    MeasurableBoxClipping i = (MeasurableBoxClipping)owner.factory().bind(owner.host().getDataSetAt(537350758, 0, null));
			    owner.boxClipping = (MeasurableBoxClipping)owner.replaceChild(i, owner.boxClipping);
			    // Substitutes an empty volume rather than null, so the middle node keeps a
			    // modifier while no box clip exists.
			    owner.bvIntersectClip.setModifier((object)owner.boxClipping == null ? owner.createEmptyBinaryVolume() : owner.boxClipping.getBinaryVolume());
			}
		}
		
		public class BinaryClippingListener : StateChangeListener
		{
			private MeasurableVolume owner;

			public BinaryClippingListener(MeasurableVolume e)
			{
				this.owner = e;
			}
			
			public virtual void occurred(object source, StateChangeEvent e)
			{
			    MeasurableBinaryClipping i = (MeasurableBinaryClipping)owner.factory().bind(owner.host().getDataSetAt(537350762, 0, null));
			    owner.binaryClipping = (MeasurableBinaryClipping)owner.replaceChild(i, owner.binaryClipping);
			    // This listener sets the source of the first node, while the post-process listener
			    // below sets that node's modifier.
			    owner.bvIntersectBinaryClip.setSource((object)owner.binaryClipping == null ? owner.createEmptyBinaryVolume() : owner.binaryClipping.getBinaryVolume());
			}

		}
		
		public class BinaryClippingPostProcessListener : StateChangeListener
		{
			private MeasurableVolume owner;

			public BinaryClippingPostProcessListener(MeasurableVolume e)
			{
				this.owner = e;
			}

			public virtual void occurred(object source, StateChangeEvent e)
			{
				MeasurableBinaryClipping i = (MeasurableBinaryClipping)owner.factory().bind(owner.host().getDataSetAt(537350763, 0, null));
				owner.binaryClippingPostProcess = (MeasurableBinaryClipping)owner.replaceChild(i, owner.binaryClippingPostProcess);
				owner.bvIntersectBinaryClip.setModifier((object)owner.binaryClippingPostProcess == null ? owner.createEmptyBinaryVolume() : owner.binaryClippingPostProcess.getBinaryVolume());
			}
		}
		
		public class ImageListener : StateChangeListener
		{
			private MeasurableVolume owner;

			public ImageListener(MeasurableVolume e)
			{
				this.owner = e;
			}

			public virtual void occurred(object source, StateChangeEvent e)
			{
				// The image is not a direct child; it is reached as the first parent of the Volume
				// that serves this render context.
				Volume volume = (Volume) ImagingAspect.seek(owner.host(), owner.renderContext());
				if (volume != null && volume.getParents().Length > 0)
				{
					MeasurableImage i = (MeasurableImage)owner.factory().bind(volume.getParents()[0].host());
					// Rehooks only on a real change, so the listener hub is never registered twice
					// on the same image.
					if (i != owner.image)
					{
						if (owner.image != null)
						{
							// Moves the hub off the outgoing image so its events stop arriving
							// here.
							owner.image.dispatcher().removeListener(Image.hostName, owner.eventDispatcher.listenerHub);
						}
						if (i != null)
						{
							i.dispatcher().addListener(Image.hostName, owner.eventDispatcher.listenerHub);
						}
						owner.image = (MeasurableImage)owner.replaceChild(i, owner.image);
					}
				}
				else
				{
					// Either no volume was found or it has no parents; the image link is dropped.
					if (owner.image != null)
					{
						owner.image.dispatcher().removeListener(Image.hostName, owner.eventDispatcher.listenerHub);
					}
					owner.image = (MeasurableImage)owner.replaceChild(null, owner.image);
				}
				// Runs on every event, even when the image is unchanged, so the last node always
				// reflects the current image volume.
				owner.bv.setModifier((object)owner.image == null ? owner.createEmptyBinaryVolume() : owner.image.getBinaryVolume());
			}
		}

		/// <summary>
		/// Pass null for both arguments when calling any of the four listeners directly; none of
		/// them reads its parameters.
		/// </summary>
		public MeasurableVolume(DataSet host, MeasurableVolumeContext factory) : base(host, factory)
		{
			this.bv = null;
			this.bvIntersectClip = null;
			this.bvIntersectBinaryClip = null;
			this.disposed = false;
			this.eventDispatcher = null;
			this.boxClipping = null;
			this.updateBoxClipping = new BoxClippingListener(this);
			this.binaryClipping = null;
			this.updateBinaryClipping = new BinaryClippingListener(this);
			this.binaryClippingPostProcess = null;
			this.updateBinaryClippingPostProcess = new BinaryClippingPostProcessListener(this);
			this.image = null;
			this.updateImage = new ImageListener(this);
			// Nodes are built from the inside out: each node must exist before the next one can
			// take it as its source.
			bvIntersectBinaryClip = BinaryVolume.newInstance(connection());
			bvIntersectBinaryClip.setOperation(BinaryVolume.OperationType.Intersect);
			bvIntersectBinaryClip.setIncrementalMode(BinaryVolume.Mode.Static);
			bvIntersectClip = BinaryVolume.newInstance(connection());
			bvIntersectClip.setOperation(BinaryVolume.OperationType.Intersect);
			bvIntersectClip.setIncrementalMode(BinaryVolume.Mode.Static);
			bvIntersectClip.setSource(bvIntersectBinaryClip);
			bv = BinaryVolume.newInstance(connection());
			bv.setOperation(BinaryVolume.OperationType.Intersect);
			bv.setIncrementalMode(BinaryVolume.Mode.Static);
			bv.setSource(bvIntersectClip);
			// The dispatcher is created only after the chain, because its listeners write into the
			// nodes.
			initializeDispatcher();
			// Fires the three clipping listeners once so the chain starts from the current
			// children.
			eventDispatcher.invokeListeners(sentry(), aspectSensors, attributeSensors);
			// The image sensor id is not in aspectSensors, so the image listener is run directly.
			updateImage.occurred(null, null);
		}

		public override void dispose()
		{
			// A second call does nothing, because the fields below are nulled on the first pass.
			if (!disposed)
			{
				disposed = true;
				base.dispose();
				// Detaches every node's inputs before dropping it, so no upstream volume keeps
				// references into this chain.
				bv.setSource(null);
				bv.setModifier(null);
				bv = null;
				bvIntersectClip.setSource(null);
				bvIntersectClip.setModifier(null);
				bvIntersectClip = null;
				bvIntersectBinaryClip.setSource(null);
				bvIntersectBinaryClip.setModifier(null);
				bvIntersectBinaryClip = null;
				// Image events stop reaching this volume's hub.
				if (image != null)
				{
					image.dispatcher().removeListener(Image.hostName, eventDispatcher.listenerHub);
				}
				// Clears the listeners and removes this aspect's sentry, undoing
				// initializeDispatcher.
				eventDispatcher.clear();
				eventDispatcher.removeSentry(sentry());
			}
		}

		public virtual Dispatcher dispatcher()
		{
			return eventDispatcher;
		}
		
		/// <summary>
		/// Creates the dispatcher only on the first call; later calls keep the existing one.
		/// </summary>
		private void initializeDispatcher()
		{
			if (eventDispatcher == null)
			{
				eventDispatcher = new Dispatcher(factory());
				eventDispatcher.addSentry(sentry());
				// Clipping events arrive under the volume moniker, while image events use
				// Image.hostName with their own sensor id.
				eventDispatcher.addListener("volume:Volume", 537350758, updateBoxClipping);
				eventDispatcher.addListener("volume:Volume", 537350762, updateBinaryClipping);
				eventDispatcher.addListener("volume:Volume", 537350763, updateBinaryClippingPostProcess);
				eventDispatcher.addListener(Image.hostName, 537350403, updateImage);
			}
		}
		
		/// <summary>
		/// Returns the end of the chain, so callers see the image volume intersected with every
		/// active clipping.
		/// </summary>
		public override BinaryVolumeExporter getBinaryVolume()
		{
			return bv;
		}
	}
}
