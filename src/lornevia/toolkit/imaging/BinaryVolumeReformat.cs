/*
 * Client-side proxy for a reformat filter on the imaging service, registered with type code 148,
 * fed by a binary-volume input and an optional cut surface. Each setter caches its value in a
 * field and then sends one message through the private Specific wrapper, which packs only ints and
 * floats. The getters therefore report cached values and never query the service. The two inputs
 * are wired through the base setInput with different slot codes. The only event parsed is the
 * finish notice, whose body decodes to an interpolation policy.
 */
using System.Runtime;
using System.ComponentModel.Design;
using System.Security.Cryptography.X509Certificates;

using com.ms.vjsharp.cor;

using lornevia.util;
using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging
{
	public sealed class BinaryVolumeReformat : Proxy, Topology.BinaryExporter {
		
        #region Private Data
        // PROTECTED REGION ID(code-gen-dbpy-class::BinaryVolumeReformat) ENABLED START

		/// <summary>
		/// Creates a new <see cref="BinaryVolumeReformat">BinaryVolumeReformat</see> instance bound to the specified
		/// <see cref="ImagingConnection">ImagingConnection</see>.
		/// </summary>
		/// <param name="connection">
		/// <see cref="ImagingConnection">ImagingConnection</see> that provides access to a platform performing
		/// visualization operations suitable for rendering and 3-dimension interaction..
		/// </param>
        static public BinaryVolumeReformat newInstance(Connection connection) {
            // Accepts any Connection, whereas BinaryVolume.newInstance asks for an
            // ImagingConnection.
            return new BinaryVolumeReformat(connection);
        }
        // PROTECTED REGION END
        #endregion





        #region Package Constructors
        #region Package Constructors
        // PROTECTED REGION ID(code-gen-constructor-BinaryVolumeReformat) ENABLED START
		[JavaFlags(0)]
        public BinaryVolumeReformat(Connection connection):
			base(connection, 148) {
		
		}
		// PROTECTED REGION END
		#endregion
        #endregion

        #region Public Methods
        // PROTECTED REGION ID(code-gen-misc-proxy::BinaryVolumeReformat) ENABLED START
		public override int getType() {
			// Hard-coded to the same 148 that the constructor passes to the base; the two must
			// change together.
			return 148;
		}
		// PROTECTED REGION END
        #endregion



        #region Protected Methods
        // PROTECTED REGION ID(code-gen-protmethod-dbpy__UT) START
		/// <summary>
		/// Constructs the proxy's <see cref="Proxy.Event">Proxy.Event</see> for the specified event type.
		/// </summary>
		/// <param name="type">numerican event type identifier</param>
		/// <param name="message">unmarshalled event contents</param>
		/// <returns>The constructed event</returns>
		[JavaFlags(4)]
		public override Proxy.Event constructEvent(int type, ReadBuffer message) {
			Proxy.Event result;
			// Only PRE_BRF_FINISH is parsed; every other event type yields null. BinaryVolume, by
			// contrast, falls back to a capture event.
			switch (type) {
			  case BinaryVolumeReformat.PRE_BRF_FINISH:
				result = new BinaryVolumeReformat.FinishEvent(this, message);
				break;
			  default:
				result = null;
				break;
			}
			return result;
		}
		
		// PROTECTED REGION END
        #endregion
		private const int BRF_DELTA_PRIORITY = 2000;
        /// <summary>
        /// Cached locally. The constructor sends no priority, so the service hears a value only
        /// once setDeltaPriority runs.
        /// </summary>
        private int deltaPriority = 0;

        #region Public Mutators
        /// <summary>
		/// Sets the priority level of the change as specified by the client.  The <code>deltaPriority</code>
		/// argument has two primary values.  When the priority is zero, updates are scheduled for invocation
		/// as soon as possible.  The update may be scheduled for immediate invocation when compared with other
		/// updates running in the kernel.  Positive updates may liberally use the reliability threshold or
		/// may simply wait until higher priority updates are complete before updating. When top priority value is -1,
		/// the update is scheduled for invocation after all other updates have been processed.  Future changes are
		/// subverted if a higher priority change occurs during the pending update (-1, then 0, has the same effect as no change).  
		/// 
		/// <p>The <code>deltaPriority</code> method determines the component's response to changes made to its inputs.
		/// The higher the priority, the more immediately the component responds
		/// to the change.  Since different components are bound to different nodes in the DAG, though	
		/// the priority does not dictate the order in which the nodes are updated, it can influence
		/// the behavior of a component relative to its neighbors depending upon
		/// the state of its input and output edges.  A component with a higher priority will update 
		/// its value sooner than a component with a lower priority.</p>
		/// 
		/// <p>The <code>deltaPriority</code> method interacts with the way the component updates it's value when updates
		/// are scheduled.  At a low priority level, the kernel does not request that threads be allocated for the
		/// child computations and is therefore allowed to lazily request service when needed.  At high priority levels
		/// the threshold on reliabilities is inverted to ensure that the process is robust on all available CPUs.
		/// The reliability threshold assigned to an edge is inversely proportional to the priority value.</p>
		/// 
		/// <p>Other values of priority allow the developer to control the behavioral response
		/// of a component in complex pipelines with several consumer and producer branches.
		/// <c>deltaPriority</c> enables the component to better adapt to its consumers, such as
		/// when the resulting data set becomes smaller or larger in size; by increasing the
		/// response the user does not have long delays between slider updates, yet the image
		/// quality is correct at the end of the operation.</p>
		/// </summary>
		/// <param name="deltaPriority">priority level for updates.  Today, values range from zero to infinity  (i.e. priority values 
		/// may be negative and values further from zero create queues of updates that may never be serviced.</param>
		/// <returns>value given</returns>
		public int setDeltaPriority(int deltaPriority) {
			// No range check is made: any int, negative included, is cached and sent as given, and
			// the argument itself is returned.
			this.deltaPriority = deltaPriority;
			new BinaryVolumeReformat.Specific(this, BRF_DELTA_PRIORITY).pack(this.deltaPriority).send();
			return deltaPriority;
		}
		
		
		/// <summary>
		/// Gets the priority level of updates.  See <see cref="setDeltaPriority">setDeltaPriority</see> for details.
		/// </summary>
		/// <returns>priority level for updates.  Today, values range from zero to infinity  (i.e. priority values 
		/// may be negative and values further from zero create queues of updates that may never be serviced.</returns>
		public int getDeltaPriority() {
			return deltaPriority;
		}
		
		private const int BRF_INTERACTIVE = 2001;


    	/// <summary>
    	/// The default 1.0 exists only on this proxy until setInteractivity sends a value.
    	/// </summary>
    	[JavaFlags(0)]
        public double interactivity = 1.0;

        /// <summary>
		/// Sets the interactivity level, a measure of the likelihood that the client will request future updates given the current update.
		/// Interactivity is a measure of the apriori likelihood that the client will request updates in the normal course of
		/// interacting with the displayed image.
		/// The value ranges from 0 to 1.0.  Negative values imply the client will not request updates.  Zero values imply that the user
		/// will request a future update.  Positive values imply that a user will interact with the client and may request an update.
		/// The value has no predictive control in terms of whether or not an update is specifically requested or the timeliness
		/// of the interaction.
		/// 
		/// <p>Hi-interactivity along the critical path induces prefetching as it propagates up the DAG.
		/// this feature is useful when you
		/// know that a component will or might be changed immediately preceding an update.</p>
		///
		/// </summary>
		/// <param name="interactivity">interactive level of the current client.  Values less than or equal to
		/// zero do not induce prioritized prefetch; those less than zero also do not induce pipeline speculation.  Values that increase the
		/// inherent likelihood to request an update due to updates on the critical path 
		/// enable prefetch (or further speculation when negative).</param>
		/// <returns>value given</returns>
    	public double setInteractivity(double interactivity) {
			this.interactivity = interactivity;
			// The double is narrowed to float for the wire, since Specific has no double pack. The
			// field keeps the full double, so getInteractivity can differ slightly from what the
			// service received; 0.1, for example, is sent as about 0.100000001.
			new BinaryVolumeReformat.Specific(this, BRF_INTERACTIVE).pack((float)this.interactivity).send();
			return this.interactivity;
		}

		
		/// <summary>
		/// Gets the interactivity level, a measure of the likelihood that the client will request future updates given the current update.
		/// Interactivity is a measure of the apriori likelihood that the client will request updates in the normal course of
		/// interacting with the displayed image.  See <see cref="setInteractivity">setInteractivity</see>
		/// and <see cref="setDeltaPriority">setDeltaPriority</see> for details.
		/// </summary>
		/// <returns>interactive level of the current client.  Values less than or equal to
		/// zero do not induce prioritized prefetch; those less than zero also do not induce pipeline speculation.  Values that increase the
		/// inherent likelihood to request an update due to updates on the critical path 
		/// enable prefetch (or further speculation when negative).</returns>
    	public double getInteractivity() {
			return interactivity;
		}
		
		private const int BRF_INTERP = 2002;

    	/// <summary>
    	/// The Trilinear default is cached only until setInterpolation sends a policy.
    	/// </summary>
    	[JavaFlags(0)]
        public Reformat.InterpolationPolicy interp = Reformat.InterpolationPolicy.Trilinear;

        /// <summary>
		/// 
		/// <p>Sets the interpolation mode for reformatting filters.  This
		/// policy defines the interpolation calculation used to map discrete
		/// voxels in the volumetric data set to image.  The default value for
		/// the interpolation policy is trilinear interpolation, which provides
		/// an appropriate balance between speed and quality.</p>
		/// </summary>
		/// <param name="interp">interpolation policy.</param>
		/// <returns>value given</returns>
		public Reformat.InterpolationPolicy setInterpolation(Reformat.InterpolationPolicy interp) {
			this.interp = interp;
			// The number packed is the policy object's GetHashCode result. FinishEvent decodes its
			// policy with InterpolationPolicy.lookup instead.
			new BinaryVolumeReformat.Specific(this, BRF_INTERP).pack(interp.GetHashCode()).send();
			return interp;
		}
		
		/// <summary>
		/// Gets the interpolation policy. See <code>setInterpolation</code> for details.
		/// </summary>
		/// <returns>nearest-neighbor or trilinear interpolation</returns>
		public Reformat.InterpolationPolicy getInterpolation() {
			return interp;
		}		

		private const int BRF_SIZE = 2003;

		/// <summary>
		/// Default 256 x 256. setSize copies into this object rather than replacing it.
		/// </summary>
		[JavaFlags(0)]
		public java.awt.Dimension sz = new java.awt.Dimension(256, 256);

		/// <summary>
		/// Sets the resolution of the reformat filter.  The value should not be
		/// negative, since the result is undefined.  The resolution defines
		/// the quality of the resulting image which is the result
		/// of application of the reformat filter.  Sizes can be arbitrarily large
		/// but it is not recommended that sizes exceed 1024 x 1024.  
		/// </summary>
		///<param name="sz">size of the produced 2D viewimage.</param>
		///
		/// <returns>requested size</returns>
		public java.awt.Dimension setSize(java.awt.Dimension sz) {
			// Height is checked before width, so a 0 x 0 size reports the height. Both checks run
			// before any state change or message.
			if (sz.height <= 0) {
				throw new java.lang.IllegalArgumentException("Height should be positive.");
			}
			if (sz.width <= 0) {
				throw new java.lang.IllegalArgumentException("Width should be positive.");
			}
			// Dimension.setSize copies the width and height into the cached object, so later
			// changes to the caller's Dimension do not reach the cache. The caller's own object is
			// what gets returned.
			this.sz.setSize(sz);
			// Width is sent first, then height, both read from the argument, which the cache now
			// matches.
			new BinaryVolumeReformat.Specific(this, BRF_SIZE).pack(sz.width).pack(sz.height).send();
			return sz;
		}


		/// <summary>
		/// Gets the image raster resolution.  See <code>setSize</code> for details.
		/// 
		/// </summary>
		/// <returns>reformat filter's size</returns>
		public java.awt.Dimension getSize() {
			// Returns a fresh copy so callers cannot change the cached size.
			return new java.awt.Dimension(this.sz);
		}

		/// <summary>
		/// Pairs with the only case in constructEvent.
		/// </summary>
		private const int PRE_BRF_FINISH = 271;
		public void addFinishListener(Proxy.Listener listener) {
			addEventListener(BinaryVolumeReformat.PRE_BRF_FINISH, listener);
		}
		
		public void removeFinishListener(Proxy.Listener listener) {
			removeEventListener(BinaryVolumeReformat.PRE_BRF_FINISH, listener);
		}

		private Topology.BinaryVolumeExporter volume = null;
		/// <summary>
		/// Sets the source of the reslicer's binary volume.  Sources may be specified in two ways.
		/// Local sources may be managed by the reslicer itself, the only local source being the
		/// source's reference to the <see cref="Field">Field</see>, if the source is a scalar one (othewise an
		/// exception is thrown).
		/// 
		/// <p>Sources typically have two varieties--those that are scalar in nature and may be directly
		/// resliced and those that are derived or procedural in nature.  Most sources including 
		/// the <see cref="Field">Field</see> root the 3D dynamics of an imaging pipeline that
		/// function called procedural sources.  This method sets those sources directly at the top of 
		/// the dynamics pipeline.  For scalar fields, this builds a so-called static pipeline
		/// using a scalar equivalent for the binary volume.</p>
		/// </summary>
		/// <param name="input">volume</param>
		/// <seealso cref="Field">Field</seealso>
		/// <seealso cref="BinaryVolume#setModifier">BinaryVolume.setModifier</seealso>
		/// <seealso cref="BinaryVolume#setSource">BinaryVolume.setSource</seealso>
		/// <seealso cref="CutSurface#setSource">CutSurface.setSource</seealso>
		public void setInput(Topology.BinaryVolumeExporter input) {
			// The base setInput receives the old and new inputs as proxies with slot code 7, and
			// its result becomes the cache. Unlike BinaryVolume, no label message follows. Passing
			// an exporter that is not a Proxy throws InvalidCastException at the cast.
			this.volume = (Topology.BinaryVolumeExporter) this.setInput((Proxy)this.volume, (Proxy)input, 7);
		}
		
		
		/// <summary>
		/// Gets the input.  See <code>setInput</code> for details --
		/// 
		/// <p>A null result may be tested in order to tell whether or not
		/// the reformat filter's source was specified as a derived quantity
		/// through a <see cref="BinaryVolume">BinaryVolume</see> and <see cref="CutSurface">CutSurface</see>
		/// that implement the <see cref="Topology.BinaryVolumeExporter">BinaryVolumeExport</see>
		/// and <see cref="Topology.CutSurfaceExporter">CutSurfaceExporter</see>,
		/// respectively.</p>
		///
		/// </summary>
		/// <returns>volume</returns>
		public Topology.BinaryVolumeExporter getInput() {
			return this.volume;
		}
		
		private Topology.CutSurfaceExporter cutSurface = null;


		/// <summary>
		/// Sets a cut surface for the viewplane.  The surface allows the viewer to render
		/// the binary volume's image as masked by the surface.  Because of the taxonomy
		/// of the binary voluime's export services, intersections of the cut surface with
		/// the viewplane yield disjoint pieces of content.  Disjoint parts are is-clipped otherwise.
		///
		/// </summary>
		/// <param name="input">cut surface contributing the geometry of the viewplane's cross-section.</param>
		/// <seealso cref="CutSurface#setSource">CutSurface.setSource</seealso>
		public void setCutSurface(Topology.CutSurfaceExporter input) {
			// Same wiring as setInput, but with slot code 13 instead of 7.
			this.cutSurface = (Topology.CutSurfaceExporter) this.setInput((Proxy)this.cutSurface, (Proxy)input, 13);
		}
		
		
		/// <summary>
		/// Gets the cut surface.  See <code>setCutSurface</code> for details --
		/// 
		/// <p>A null result may be tested in order to tell whether or not the cut
		/// surface has been specified.
		/// That is to say, the default value for the reformat's cut surface is null.</p>
		///
		/// </summary>
		/// <returns>cut surface</returns>
		public Topology.CutSurfaceExporter getCutSurface() {
			return this.cutSurface;
		}		
        #endregion

		/// <summary>
		/// Wraps Proxy.Specific instead of subclassing it and exposes only int and float packs,
		/// which is why interactivity is narrowed. Each pack returns this so calls chain, and send
		/// forwards to the wrapped message.
		/// </summary>
		private class Specific {
			private readonly Proxy.Specific inner;

			public Specific(BinaryVolumeReformat reformat, int type) {
				// Bound to the reformat proxy's me() and the given message type.
				inner = new Proxy.Specific(reformat.me(), type);
			}

			public virtual void send() {
				inner.send();
			}

			public virtual BinaryVolumeReformat.Specific pack(int value) {
				inner.pack(value);
				return this;
			}

			public virtual BinaryVolumeReformat.Specific pack(float value) {
				inner.pack(value);
				return this;
			}
		}

        #region Event API classes

		
		/// <summary>
		/// This type, emitted by the <see cref="BinaryVolumeReformat">ReformatProxy</see> once,
		/// after image initialization is complete denotes that the reformat filter is done drawing,
		/// and the result is available.  Not at all like a <see cref="Proxy.RenderedEvent">RenderedEvent</see>
		/// with a structure image that can be saved to a file,
		/// this event returns the <see cref="InterpolationPolicy">interpolation policy</see> that was used to create the event; other details
		/// can be inspected by calling methods in the base class.
		/// <p>The interpolation policy can be retrieved through the <code>interp</code> field.</p>
		/// </summary>
		public sealed class FinishEvent : Proxy.Event {
			/// <summary>
			/// Stays null until the constructor decodes the event body.
			/// </summary>
			public readonly Reformat.InterpolationPolicy interp = null;

			[JavaFlags(0)]
			public FinishEvent(Proxy source, ReadBuffer message):
					base(source, message) {
				// The event body is a single int, mapped to a policy through
				// InterpolationPolicy.lookup.
				this.interp = Reformat.InterpolationPolicy.lookup(message.getInt());
			}
		}
		#endregion
	}
}
