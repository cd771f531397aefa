/*
 * Builds a volume clipping by region growing and keeps it in step with its host's attributes. A
 * threshold stage turns the series slice stack into a binary volume. A seeding stage grows regions
 * from seed points in it, or in the slot-2 volume of another clipping when binaryInput is set. The
 * seeded result is dilated into bvQuality and then shrunk by half into bvAgility, and both are
 * published in the host at slots 2 and 3. Listeners registered in initializeDispatcher react to
 * host tags and series events by recomputing the threshold profile, reseeding, resizing the
 * dilation box or swapping the input, and seeding progress is passed on to registered progress
 * listeners.
 */
using System;
using System.ComponentModel;
namespace lornevia.imaging.volume
{
	using EditorBrowsableState = System.ComponentModel.EditorBrowsableState;
	
	/// <summary>
	/// Every nested listener class holds a back-reference to its owning clip and works only through
	/// the owner's private fields and methods. So the owner's pipeline objects must stay non-null
	/// while the dispatcher can still deliver events.
	/// </summary>
	[com.ms.vjsharp.cor.JavaFlags(32)]
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/volume/Renderer3D+BinaryRegionGrowClippingEventInterface;")]
	public class BinaryRegionGrowClip : Clip, Renderer3D.BinaryRegionGrowClippingEventInterface
	{
		/// <summary>
		/// Guards dispose so a second call does nothing.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// These defaults repeat the literal defaults passed in getLinkSize, getTolerance,
		/// DilationMagnitudeListener and updateSeeds; those call sites do not read these constants,
		/// so changing a constant alone changes no behaviour.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const double defaultTolerance = 1.0;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const double defaultBridgeThickness = 1.0;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const double defaultDilationMagnitude = 8.0;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const string defaultFillHoles = "N";
		/// <summary>
		/// Copy of bvQuality at half resolution, published at host slot 3.
		/// </summary>
		private lornevia.toolkit.imaging.BinaryVolume bvAgility;
		/// <summary>
		/// Seeder output dilated by dilationVolume, or copied when the dilation size rounds below
		/// one voxel. Published at host slot 2.
		/// </summary>
		private lornevia.toolkit.imaging.BinaryVolume bvQuality;
		/// <summary>
		/// Thresholds the series slice stack through thresholdLevel, and is the seeder's input
		/// whenever binaryInput is null.
		/// </summary>
		private lornevia.toolkit.imaging.Threshold3 thresholder;
		/// <summary>
		/// Holds the two-point ramp profile that ThresholdListener rebuilds from the threshold tag
		/// and the series pixel rescale.
		/// </summary>
		private lornevia.toolkit.imaging.PixelValueTransformer thresholdLevel;
		/// <summary>
		/// Receives a binary input volume and the seed points that updateSeeds sets after each
		/// reset.
		/// </summary>
		private lornevia.toolkit.imaging.Seed3 seeder;
		/// <summary>
		/// Used as the dilation modifier of bvQuality; only its bounding box changes after
		/// construction, set by DilationMagnitudeListener.
		/// </summary>
		private lornevia.toolkit.imaging.BinaryVolume dilationVolume;
		/// <summary>
		/// Stays null while no progress listener is registered, so raiseProgress can return at
		/// once.
		/// </summary>
		private lornevia.util.EventMulticaster computeListeners;
		
		/// <summary>
		/// The listener instances are created once in the constructor and are readonly, so the same
		/// references registered with a dispatcher can later be removed.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updatePixelRescale;
		
		private readonly lornevia.data.model.StateChangeListener updateStackTransform;
		
		private readonly lornevia.data.model.StateChangeListener updateThreshold;
		
		private readonly lornevia.data.model.StateChangeListener updateInclusiveSeeds;
		
		private readonly lornevia.data.model.StateChangeListener updateExclusiveSeeds;
		
		private readonly lornevia.data.model.StateChangeListener updateHoleFilling;
		
		private readonly lornevia.data.model.StateChangeListener updateTolerance;
		
		private readonly lornevia.data.model.StateChangeListener updateBridgeThickness;
		
		private readonly lornevia.data.model.StateChangeListener updateDilationMagnitude;
		/// <summary>
		/// Optional second clipping whose slot-2 volume replaces thresholder as the seeder input;
		/// this clip's clipping is added as its parent while it is attached.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public Clipping binaryInput;
		
		private readonly lornevia.data.model.StateChangeListener updateBinaryInput;
		
		/// <summary>
		/// Registered on binaryInput's dispatcher for its slot 2. Both dispose and
		/// BinaryInputListener remove it by this reference.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updateInputBv;
		/// <summary>
		/// Wires the pipeline in dependency order: thresholdLevel before thresholder, thresholder
		/// before seeder, dilationVolume before it becomes bvQuality's modifier, and bvQuality
		/// before it becomes bvAgility's source.
		/// </summary>
		public BinaryRegionGrowClip(Clipping clipping) : base(clipping)
		{
			this.disposed = false;
			this.computeListeners = null;
			this.updatePixelRescale = new PixelRescaleListener(this);
			this.updateStackTransform = new StackTransformListener(this);
			this.updateThreshold = new ThresholdListener(this);
			this.updateInclusiveSeeds = new InclusiveSeedsListener(this);
			this.updateExclusiveSeeds = new ExclusiveSeedsListener(this);
			this.updateHoleFilling = new HoleFillingListener(this);
			this.updateTolerance = new ToleranceListener(this);
			this.updateBridgeThickness = new BridgeThicknessListener(this);
			this.updateDilationMagnitude = new DilationMagnitudeListener(this);
			this.binaryInput = null;
			this.updateBinaryInput = new BinaryInputListener(this);
			this.updateInputBv = new InputBvListener(this);
			this.thresholdLevel = lornevia.toolkit.imaging.PixelValueTransformer.newInstance(this.connection());
			this.thresholder = lornevia.toolkit.imaging.Threshold3.newInstance(this.connection());
			this.thresholder.setPixelValueTransformer(this.thresholdLevel);
			// With no series yet, the slice stack is null; newSeries sets it again once a series
			// exists.
			this.thresholder.setSliceStack((lornevia.toolkit.imaging.Topology.StackExporter) ((this.clipping().series() == null)?null:this.clipping().series().stack()));
			this.seeder = lornevia.toolkit.imaging.Seed3.newInstance(this.connection());
			this.seeder.setInputBinaryVolume(this.thresholder);
			// Passes on each seeding pass count to the progress listeners through raiseProgress.
			this.seeder.addComputeListener(new Seed3ComputeListener(this));
			this.dilationVolume = lornevia.toolkit.imaging.BinaryVolume.newInstance(this.connection());
			this.dilationVolume.setIncrementalMode(lornevia.toolkit.imaging.BinaryVolume.Mode.Static);
			this.dilationVolume.setOperation(lornevia.toolkit.imaging.BinaryVolume.OperationType.Complement);
			this.bvQuality = lornevia.toolkit.imaging.BinaryVolume.newInstance(this.connection());
			this.bvQuality.setOperation(lornevia.toolkit.imaging.BinaryVolume.OperationType.Dilate);
			this.bvQuality.setIncrementalMode(lornevia.toolkit.imaging.BinaryVolume.Mode.Static);
			this.bvQuality.setModifier(this.dilationVolume);
			this.bvQuality.setSource(this.seeder);
			this.bvAgility = lornevia.toolkit.imaging.BinaryVolume.newInstance(this.connection());
			this.bvAgility.setOperation(lornevia.toolkit.imaging.BinaryVolume.OperationType.Copy);
			this.bvAgility.setIncrementalMode(lornevia.toolkit.imaging.BinaryVolume.Mode.Static);
			// Makes bvAgility a half-size copy of bvQuality.
			this.bvAgility.setFactor(lornevia.toolkit.imaging.BinaryVolume.Shrink.ByHalf);
			this.bvAgility.setSource(this.bvQuality);
			// Both volumes are set inside one beginUpdate/endUpdate pair, and the finally ensures
			// endUpdate runs even if a set throws.
			this.host().beginUpdate();
			try
			{
				this.set(2, this.bvQuality);
				this.set(3, this.bvAgility);
			}
			finally
			{
				this.host().endUpdate();
			}
			// Runs only after slots 2 and 3 hold the pipeline outputs.
			this.sync();
		}
		/// <summary>
		/// The disposed flag makes a repeated call do nothing. binaryInput is detached first, while
		/// its listener reference is still valid. Then base.dispose runs and the dispatcher is
		/// cleared. After that each stage is unlinked from its inputs, and slots 2 and 3 are
		/// removed within a single host update.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public override void dispose()
		{
			if (!this.disposed)
			{
				this.disposed = true;
				if (this.binaryInput != null)
				{
					this.binaryInput.removeParent(this.clipping());
					this.binaryInput.dispatcher().removeListener(this.binaryInput.host().name(), 2, this.updateInputBv);
					this.binaryInput = null;
				}
				base.dispose();
				// Clearing the dispatcher before the fields are nulled stops listeners such as
				// InputBvListener from running against a null seeder or bvQuality.
				this.dispatcher().clear();
				this.thresholdLevel = null;
				this.thresholder.setPixelValueTransformer(null);
				this.thresholder.setSliceStack(null);
				this.seeder.setInputBinaryVolume(null);
				this.seeder = null;
				this.dilationVolume = null;
				this.bvAgility.setSource(null);
				this.bvAgility.setModifier(null);
				this.bvAgility = null;
				this.bvQuality.setSource(null);
				this.bvQuality.setModifier(null);
				this.bvQuality = null;
				this.host().beginUpdate();
				try
				{
					this.remove(2);
					this.remove(3);
				}
				finally
				{
					this.host().endUpdate();
				}
			}
		}
		/// <summary>
		/// Builds the dispatcher once. Each of this clip's host tags maps to the listener that
		/// handles it. Series events 2 and 3 reseed through updateStackTransform, and series events
		/// 6, 7 and 8 rebuild the threshold through updatePixelRescale.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void initializeDispatcher()
		{
			if (this.eventDispatcher == null)
			{
				this.eventDispatcher = new Dispatcher(this.factory());
				this.eventDispatcher.addListener("volume:BinaryRegionGrowClip", 537350880, this.updateThreshold);
				this.eventDispatcher.addListener("volume:BinaryRegionGrowClip", 537350882, this.updateInclusiveSeeds);
				this.eventDispatcher.addListener("volume:BinaryRegionGrowClip", 537350883, this.updateExclusiveSeeds);
				this.eventDispatcher.addListener("volume:BinaryRegionGrowClip", 537350881, this.updateTolerance);
				this.eventDispatcher.addListener("volume:BinaryRegionGrowClip", 537350884, this.updateBridgeThickness);
				this.eventDispatcher.addListener("volume:BinaryRegionGrowClip", 537350885, this.updateDilationMagnitude);
				this.eventDispatcher.addListener("volume:BinaryRegionGrowClip", 537350886, this.updateHoleFilling);
				this.eventDispatcher.addListener("volume:BinaryRegionGrowClip", 537350887, this.updateBinaryInput);
				this.eventDispatcher.addListener("volume:Series", 2, this.updateStackTransform);
				this.eventDispatcher.addListener("volume:Series", 3, this.updateStackTransform);
				this.eventDispatcher.addListener("volume:Series", 6, this.updatePixelRescale);
				this.eventDispatcher.addListener("volume:Series", 7, this.updatePixelRescale);
				this.eventDispatcher.addListener("volume:Series", 8, this.updatePixelRescale);
			}
		}
		
		/// <summary>
		/// A null listener is ignored; the multicaster is created on the first real add.
		/// </summary>
		public virtual void  addProgressListener(Renderer3D.BinaryRegionGrowClippingEventInterface.ProgressListener listener)
		{
			if (listener == null)
			{
				;
			}
			else
			{
				if (this.computeListeners == null)
				{
					this.computeListeners = new lornevia.util.EventMulticaster();
				}
				this.computeListeners.add(listener);
			}
		}
		
		/// <summary>
		/// Ignores null and calls made when nothing is registered. Once the last listener is
		/// removed, computeListeners is reset to null.
		/// </summary>
		public virtual void  removeProgressListener(Renderer3D.BinaryRegionGrowClippingEventInterface.ProgressListener listener)
		{
			if ((listener == null) || (this.computeListeners == null))
			{
				;
			}
			else
			{
				this.computeListeners.remove(listener);
				if (this.computeListeners.isEmpty())
				{
					this.computeListeners = null;
				}
			}
		}
		
		/// <summary>
		/// Calls every registered listener with this clip and the pass counts; called from
		/// Seed3ComputeListener during seeding.
		/// </summary>
		private void  raiseProgress(int currentPass, int totalPasses)
		{
			if (this.computeListeners == null)
				return ;
			for (java.util.Iterator i = java.util.Arrays.asList(this.computeListeners.invocations()).iterator(); i.hasNext(); )
			{
				((Renderer3D.BinaryRegionGrowClippingEventInterface.ProgressListener) i.next()).occurred(this, currentPass, totalPasses);
			}
		}
		
		/// <summary>
		/// The threshold is rebuilt first and the seeds second, both from clipping().series(). The
		/// slice stack is then pointed at the current series' stack, or at null when there is none.
		/// </summary>
		public virtual void  newSeries()
		{
			this.updateThreshold.occurred(null, null);
			this.updateSeeds();
			this.thresholder.setSliceStack((lornevia.toolkit.imaging.Topology.StackExporter) ((this.clipping().series() == null)?null:this.clipping().series().stack()));
		}
		
		/// <summary>
		/// Reads a double at tag from the host, or uses defaultValue, and divides it by the first
		/// component of the stack pixel size to give a whole voxel count. For example 8.0 with
		/// pixel size 0.5 gives 16, and 1.0 with pixel size 0.25 gives 4.
		/// </summary>
		private int getHostmmValue(int tag, double defaultValue)
		{
			StackTransform xform = new StackTransform(this.factory(), (this.clipping().series() == null)?null:this.clipping().series().host());
			return com.ms.vjsharp.util.Utilities.doubleToInt(this.host().getDoubleAt(tag, 0, defaultValue) / xform.stackPixelSize()[0]);
		}
		
		/// <summary>
		/// Bridge thickness in voxels, default 1.0; used only in the inclusive-only seeding branch.
		/// </summary>
		private int getLinkSize()
		{
			BinaryRegionGrowClip tmp = this;
			return tmp.getHostmmValue(537350884, 1.0);
		}
		
		/// <summary>
		/// Tolerance in voxels, default 1.0, used by all three seeding branches.
		/// </summary>
		private int getTolerance()
		{
			BinaryRegionGrowClip tmp = this;
			return tmp.getHostmmValue(537350881, 1.0);
		}
		/// <summary>
		/// Takes a flat array of x, y, z triples in patient coordinates and maps each triple to
		/// stack coordinates. Integer division drops a trailing partial triple, so 7 values give 2
		/// vectors and the last value is unused.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public virtual lornevia.toolkit.utility.Vector[] translateArray(double[] points)
		{
			StackTransform xform = new StackTransform(this.factory(), (this.clipping().series() == null)?null:this.clipping().series().host());
			lornevia.toolkit.utility.Vector[] rval = new lornevia.toolkit.utility.Vector[points.Length / 3];
			for (int i = 0; i < rval.Length; i++)
			{
				rval[i] = xform.patientToStack(new lornevia.toolkit.utility.Vector(points[i * 3 + 0], points[i * 3 + 1], points[i * 3 + 2]));
			}
			return rval;
		}
		
		/// <summary>
		/// Resets the seeder to full and then applies one of three modes from which seed tags are
		/// present. With both inclusive and exclusive seeds it uses auto-disarticulation with
		/// tolerance only. With inclusive seeds only it uses tolerance and link size, and keeps the
		/// largest region when hole filling is on. With exclusive seeds only it uses tolerance.
		/// With neither, the seeder stays reset.
		/// </summary>
		private void  updateSeeds()
		{
			BinaryRegionGrowClip tmp = this;
			double[] inclusiveSeeds = null;
			double[] exclusiveSeeds = null;
			lornevia.data.model.DataAttribute attr = host().get(537350882);
			if (attr != null)
			{
				inclusiveSeeds = (double[]) attr.toArray();
			}
			attr = host().get(537350883);
			if (attr != null)
			{
				exclusiveSeeds = (double[]) attr.toArray();
			}
			attr = null;
			// Resetting first means each call rebuilds the seeding from scratch instead of adding
			// to earlier seeds.
			seeder.resetToFull();
			if (inclusiveSeeds != null && exclusiveSeeds != null)
			{
				seeder.addAutoDisarticulation(tmp.getTolerance(), translateArray(inclusiveSeeds), translateArray(exclusiveSeeds));
			}
			else if (inclusiveSeeds != null)
			{
				seeder.addInclusiveSeeds(tmp.getTolerance(), tmp.getLinkSize(), translateArray(inclusiveSeeds));
				// Any case of "Y" turns hole filling on; a missing value defaults to "N", which
				// leaves it off.
				bool holeFilling = com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(host().getStringAt(537350886, 0, "N"), "Y");
				if (holeFilling)
				{
					seeder.selectLargest();
				}
			}
			else if (exclusiveSeeds != null)
			{
				seeder.addExclusiveSeeds(tmp.getTolerance(), translateArray(exclusiveSeeds));
			}
		}
		
		/// <summary>
		/// A rescale change alters the stored-to-modality mapping, so this listener rebuilds the
		/// threshold through the owner's ThresholdListener.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class PixelRescaleListener : lornevia.data.model.StateChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private BinaryRegionGrowClip owner;
			public virtual void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				owner.updateThreshold.occurred(source, e);
			}
			
			public PixelRescaleListener(BinaryRegionGrowClip owner) 
			{
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// The stack transform feeds both translateArray and the voxel conversion in
		/// getHostmmValue, so the seeds are rebuilt.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class StackTransformListener : lornevia.data.model.StateChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private BinaryRegionGrowClip owner;
			public virtual void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				owner.updateSeeds();
			}
			
			public StackTransformListener(BinaryRegionGrowClip owner) 
			{
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Rebuilds thresholdLevel as a two-point ramp in scaled stored units, and does nothing
		/// while the clip has no series.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class ThresholdListener : lornevia.data.model.StateChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private BinaryRegionGrowClip owner;
			public virtual void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				if (this.owner.clipping().series() != null)
				{
					lornevia.data.model.DataAttribute threshold = this.owner.host().get(537350880);
					PixelRescale rescale = this.owner.clipping().series().pixelRescale();
					int[] ti = null;
					if (threshold != null)
					{
						ti = (int[]) threshold.toArray();
					}
					// A missing threshold, or one that is not exactly two values, falls back to
					// the full stored range converted to modality values.
					if (ti == null || ti.Length != 2)
					{
						int lv = rescale.modalityFromStored(rescale.minStoredValue());
						int uv = rescale.modalityFromStored(rescale.maxStoredValue());
						ti = new int[]{lv, uv};
					}
					lornevia.toolkit.utility.Profile p = new lornevia.toolkit.utility.Profile(lornevia.toolkit.utility.Profile.ShapePolicy.Ramp, lornevia.toolkit.utility.Profile.BoundaryPolicy.Zero, 2);
					int swinI = rescale.storedFromModality(ti[0]);
					int ewinI = rescale.storedFromModality(ti[1]);
					// Keeps the window at least one stored unit wide. For example, if both ends
					// map to stored 40, the end becomes 41 and the profile points are 40 * scale
					// and 41 * scale, each with value 1.0.
					if (swinI >= ewinI)
					{
						ewinI = swinI + 1;
					}
					p.append(swinI * rescale.scale(), 1.0F);
					p.append(ewinI * rescale.scale(), 1.0F);
					this.owner.thresholdLevel.set(p);
				}
			}
			
			public ThresholdListener(BinaryRegionGrowClip owner) 
			{
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Inclusive seed changes always reseed; updateSeeds chooses the branch.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class InclusiveSeedsListener : lornevia.data.model.StateChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private BinaryRegionGrowClip owner;
			public virtual void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				owner.updateSeeds();
			}
			
			public InclusiveSeedsListener(BinaryRegionGrowClip owner) 
			{
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Exclusive seed changes reseed, which can move updateSeeds between its single-kind and
		/// combined branches.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class ExclusiveSeedsListener : lornevia.data.model.StateChangeListener
		{
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private BinaryRegionGrowClip owner;
			public virtual void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				owner.updateSeeds();
			}
			
			public ExclusiveSeedsListener(BinaryRegionGrowClip owner) 
			{
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Hole filling is read only in updateSeeds' inclusive-only branch, but the seeds are
		/// rebuilt whatever tags are present.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class HoleFillingListener : lornevia.data.model.StateChangeListener
		{
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private BinaryRegionGrowClip owner;
			public virtual void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				owner.updateSeeds();
			}
			
			public HoleFillingListener(BinaryRegionGrowClip owner) 
			{
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Tolerance is used by every seeding branch, so each change reseeds.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class ToleranceListener : lornevia.data.model.StateChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private BinaryRegionGrowClip owner;
			public virtual void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				owner.updateSeeds();
			}
			
			public ToleranceListener(BinaryRegionGrowClip owner) 
			{
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Bridge thickness affects only the inclusive-only branch of updateSeeds. A reseed happens
		/// only when inclusive seeds exist and exclusive seeds do not.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class BridgeThicknessListener : lornevia.data.model.StateChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private BinaryRegionGrowClip owner;
			public virtual void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				lornevia.data.model.DataAttribute incSeedsAtt = owner.host().get(537350882);
				lornevia.data.model.DataAttribute exlSeedsAtt = owner.host().get(537350883);
				if (incSeedsAtt != null && exlSeedsAtt == null)
				{
					owner.updateSeeds();
				}
			}
			
			public BridgeThicknessListener(BinaryRegionGrowClip owner) 
			{
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// dSize is a whole voxel count from getHostmmValue with default 8.0, so the check below is
		/// true only for zero or negative values. Those switch bvQuality to a plain copy and leave
		/// the dilation box as it was.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class DilationMagnitudeListener : lornevia.data.model.StateChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private BinaryRegionGrowClip owner;
			public virtual void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				double dSize = owner.getHostmmValue(537350885, 8.0);
				if (dSize < 1.0)
				{
					owner.bvQuality.setOperation(lornevia.toolkit.imaging.BinaryVolume.OperationType.Copy);
				}
				else
				{
					owner.bvQuality.setOperation(lornevia.toolkit.imaging.BinaryVolume.OperationType.Dilate);
					// The box spans -d/2 to d/2 + 1 on each axis. For example, d = 8 gives -4 to
					// 5, and d = 3 gives -1.5 to 2.5.
					lornevia.toolkit.utility.Extents newBox = new lornevia.toolkit.utility.Extents(new lornevia.toolkit.utility.Vector(- dSize / 2.0, - dSize / 2.0, - dSize / 2.0), new lornevia.toolkit.utility.Vector(dSize / 2.0 + 1.0, dSize / 2.0 + 1.0, dSize / 2.0 + 1.0));
					// setBoundingBox is called only when the box actually differs from the current
					// one.
					if (!owner.dilationVolume.getBoundingBox().equals(newBox))
					{
						owner.dilationVolume.setBoundingBox(newBox);
					}
				}
			}
			
			public DilationMagnitudeListener(BinaryRegionGrowClip owner) 
			{
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Binds the dataset at the binary-input tag, or null, and does nothing if it is the same
		/// instance already attached. Otherwise it detaches the old input's parent link, series and
		/// listener, attaches the new one the same way, and runs updateInputBv directly so the
		/// seeder switches input without waiting for an event.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class BinaryInputListener : lornevia.data.model.StateChangeListener
		{
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private BinaryRegionGrowClip owner;
			public virtual void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				Clipping binaryInput = (Clipping) this.owner.factory().bind(this.owner.host().getDataSetAt(537350887, 0, null));
				if (this.owner.binaryInput != binaryInput)
				{
					if (this.owner.binaryInput != null)
					{
						this.owner.binaryInput.removeParent(this.owner.clipping());
						this.owner.binaryInput.setSeries(null);
						this.owner.binaryInput.dispatcher().removeListener(this.owner.binaryInput.host().name(), 2, this.owner.updateInputBv);
					}
					this.owner.binaryInput = binaryInput;
					if (this.owner.binaryInput != null)
					{
						this.owner.binaryInput.addParent(this.owner.clipping());
						this.owner.binaryInput.setSeries(this.owner.clipping().series());
						this.owner.binaryInput.dispatcher().addListener(this.owner.binaryInput.host().name(), 2, this.owner.updateInputBv);
					}
					this.owner.updateInputBv.occurred((this.owner.binaryInput == null)?null:this.owner.binaryInput.sentry(), null);
				}
			}
			
			public BinaryInputListener(BinaryRegionGrowClip owner) 
			{
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Chooses thresholder when there is no binary input, otherwise slot 2 of that clipping. It
		/// sets that as the seeder input and then reseeds, because changing the input does not add
		/// seeds by itself.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class InputBvListener : lornevia.data.model.StateChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private BinaryRegionGrowClip owner;
			public virtual void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				lornevia.toolkit.imaging.Topology.BinaryVolumeExporter binaryInput = (this.owner.binaryInput == null)?this.owner.thresholder:(lornevia.toolkit.imaging.Topology.BinaryVolumeExporter) this.owner.binaryInput.get(2);
				this.owner.seeder.setInputBinaryVolume(binaryInput);
				this.owner.updateSeeds();
			}
			
			public InputBvListener(BinaryRegionGrowClip owner) 
			{
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Assumes every message from the seeder is a Seed3.ComputeEvent; any other message type
		/// makes the cast throw InvalidCastException.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
		public class Seed3ComputeListener : lornevia.toolkit.Proxy.Listener
		{
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private BinaryRegionGrowClip owner;
			public virtual void  occurred(lornevia.toolkit.Proxy.Message message)
			{
				lornevia.toolkit.imaging.Seed3.ComputeEvent cEvent = (lornevia.toolkit.imaging.Seed3.ComputeEvent) message;
				this.owner.raiseProgress(cEvent.current_pass, cEvent.total_passes);
			}
			
			public Seed3ComputeListener(BinaryRegionGrowClip owner) 
			{
                this.owner = owner;
                if (owner == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                }
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
