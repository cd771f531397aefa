/*
 * Binds DataSets to volume aspects and serves named services for the volume layer. bind first
 * reuses any aspect that ImagingAspect.seek finds for this context. Otherwise it asks the
 * registered factories, newest first, and the built-in DefaultFactory maps each moniker to an
 * aspect class. get resolves the upstream and downstream contexts and two Boolean policies lazily
 * from preferences, then caches them in fields. Toolkit and postmaster lookups go through the
 * downstream context. Any other key falls through to a static table shared by every instance.
 */
namespace lornevia.imaging.volume
{
	using System.Runtime.CompilerServices;
	using lornevia.core;
	using lornevia.data.model;
	
	/** Provides implementation scoping services.
	*/
	public class VolumeContext : ContextAspectFactory {
		/// <summary>
		/// Keys understood by get and set; the context keys resolve to other ContextAspectFactory
		/// instances through ContextBroker.
		/// </summary>
		public const System.String UPSTREAM_CONTEXT = "volume.upstream";
		public const System.String DOWNSTREAM_CONTEXT = "volume.downstream";
		/** local policy to reduce 12bit input image memory footprint */
		public const System.String DOWNSAMPLE_16_TO_12 = "volume.downsample";
		/// <summary>
		/// Policy key; the cached value decides whether DefaultFactory builds stored or computed
		/// Series and Volume aspects.
		/// </summary>
		public const System.String STORED_VOLUME = "volume.stored";
		/// <summary>
		/// Static, so keys stored through set on any instance are visible to every instance.
		/// </summary>
		public static java.util.Hashtable symbols;
		/// <summary>
		/// One shared instance, registered first by every constructor.
		/// </summary>
		private readonly static ContextAspect.Factory defaultFactory;
		static VolumeContext()
		{
			symbols = new java.util.Hashtable();
			defaultFactory = new VolumeContext.DefaultFactory();
		}
		/// <summary>
		/// The constructor calls this, so an override changes which factory sits at the lowest
		/// priority slot.
		/// </summary>
		public virtual ContextAspect.Factory factory()
		{
			return defaultFactory;
		}
		/** factory registration */
		public virtual void add(ContextAspect.Factory factory)
		{
			m_knownFactories.add(factory);
		}
		/// <summary>
		/// Searched from the last entry to the first, so a factory added later is asked before
		/// earlier ones.
		/// </summary>
		private readonly java.util.ArrayList m_knownFactories;
		private lornevia.toolkit.imaging.ImagingConnection toolkit;
		private lornevia.toolkit.Postmaster postmaster;
		private ContextAspectFactory upstreamContext;
		private ContextAspectFactory downstreamContext;
		/// <summary>
		/// Null until first requested by get or installed by set.
		/// </summary>
		private java.lang.Boolean downsample16To12;
		public java.lang.Boolean storedVolume;
		/** creates a new context
		
			@see ContextBroker#bindToObject
		*/
		public VolumeContext()
		{
			// Registering the default first puts it at index 0, where bind asks it last.
			m_knownFactories = new java.util.ArrayList(2);
			add(factory());
		}
		/** bind an implementation based on a hypothetical moniker.
			convenience method uses a DataSet's name.
		*/
		public virtual ContextAspect bind(DataSet host)
		{
			if(host == null) {
				return null;
			} else {
				return bind(host, host.name());
			}
		}
		/** bind an implementation based on a moniker.
			If the supplied host is already bound to a ContextAspect of this context, it is simply returned.
		*/
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual ContextAspect bind(DataSet host, System.String hint)
		{
			if(host == null) {
				return null;
			}
			if(hint == null) {
				return null;
			}
			// When this context already has a binding for the host, it is returned and no factory
			// is asked.
			ContextAspect ioBinding = ImagingAspect.seek(host, this);
			if(ioBinding == null) {
				// The first non-null result wins. Example: default at index 0 and a custom factory
				// at 1; for "volume:Light" the custom one is asked first, and if it returns null
				// the default builds a Light.
				for(int i = m_knownFactories.size() - 1; i >= 0; i += (-1)) {
					ioBinding = ((ContextAspect.Factory)m_knownFactories.get(i)).instantiate(hint, host, this);
					if(ioBinding != null) {
						break;
					}
				}
				// No factory accepted the moniker, so the warning is logged and null is returned.
				if(ioBinding == null) {
					logger().warn("bind failed for: " + hint);
				}
			}
			return ioBinding;
		}
		/** unbind an implementation from the given <code>DataSet</code>.
			Release external resources associated with the extent of the given <code>DataSet</code>.
		*/
		public virtual void unbind(DataSet host)
		{
			if(host == null) {
				return;
			}
			ContextAspect ioBinding = ImagingAspect.seek(host, this);
			if(ioBinding == null) {
				return ;
			}
			// Only Image bindings are released here; other aspect types are left bound.
			if(ioBinding is Image) {
				ioBinding.unbind();
			}
		}
		/** Get a reference to a particular implementation.
			Toolkit and postmaster lookups are forwarded to the downstream context.
		*/
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual System.Object get(System.String service)
		{
			if(System.String.Equals(UPSTREAM_CONTEXT, service)) {
				if(upstreamContext == null) {
					// The preference is keyed by this object's runtime class and falls back to
					// "#ImagingContext". The bound object is cast, so a non-factory result throws.
					System.String tag = lornevia.util.Preference.getString(com.ms.vjsharp.lang.ObjectImpl.getClass(this), UPSTREAM_CONTEXT, "#ImagingContext");
					upstreamContext = (ContextAspectFactory)lornevia.core.ContextBroker.bindToObject(tag);
				}
				return upstreamContext;
			} else if(System.String.Equals(DOWNSTREAM_CONTEXT, service)) {
				if(downstreamContext == null) {
					System.String tag = lornevia.util.Preference.getString(com.ms.vjsharp.lang.ObjectImpl.getClass(this), DOWNSTREAM_CONTEXT, "#ImagingContext");
					downstreamContext = (ContextAspectFactory)lornevia.core.ContextBroker.bindToObject(tag);
				}
				return downstreamContext;
			} else if(System.String.Equals("#Toolkit", service)) {
				if(toolkit == null) {
					// Resolving the downstream context may itself trigger its lazy lookup. The
					// result is cached, so later calls skip the downstream context.
					ContextAspectFactory factory = (ContextAspectFactory)this.get(DOWNSTREAM_CONTEXT);
					toolkit = (lornevia.toolkit.imaging.ImagingConnection)factory.get(service);
				}
				return toolkit;
			} else if(System.String.Equals("#Postmaster", service)) {
				if(postmaster == null) {
					ContextAspectFactory factory = (ContextAspectFactory)this.get(DOWNSTREAM_CONTEXT);
					postmaster = (lornevia.toolkit.Postmaster)factory.get(service);
				}
				return postmaster;
			} else if(System.String.Equals(DOWNSAMPLE_16_TO_12, service)) {
				if(downsample16To12 == null) {
					// Boolean.valueOf yields TRUE only for "true" in any letter case; any other
					// text, such as "yes", yields FALSE.
					System.String tag = lornevia.util.Preference.getString(com.ms.vjsharp.lang.ObjectImpl.getClass(this), DOWNSAMPLE_16_TO_12, "true");
					downsample16To12 = java.lang.Boolean.valueOf(tag);
				}
				return downsample16To12;
			} else if(System.String.Equals(STORED_VOLUME, service)) {
				if(storedVolume == null) {
					System.String tag = lornevia.util.Preference.getString(com.ms.vjsharp.lang.ObjectImpl.getClass(this), STORED_VOLUME, "true");
					storedVolume = java.lang.Boolean.valueOf(tag);
				}
				return storedVolume;
			}
			// Unknown keys come from the shared table; a missing key throws
			// IllegalArgumentException instead of returning null.
			System.Object value = symbols.get(service);
			if(value != null) {
				return value;
			} else {
				throw new java.lang.IllegalArgumentException();
			}
		}
		/** Install a particular implementation.
		*/
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void set(System.String service, System.Object instance)
		{
			// Installing a special key overwrites its cache, so a later get skips the preference
			// lookup. "#Toolkit" and "#Postmaster" have no branch here and go to symbols, which
			// get does not read for those keys.
			if(System.String.Equals(UPSTREAM_CONTEXT, service)) {
				upstreamContext = (ContextAspectFactory)instance;
			}			
			else if(System.String.Equals(DOWNSTREAM_CONTEXT, service)) {
				downstreamContext = (ContextAspectFactory)instance;
			}			
			else if(System.String.Equals(DOWNSAMPLE_16_TO_12, service)) {
				// The cast throws if the instance is not a java.lang.Boolean.
				downsample16To12 = (java.lang.Boolean)instance;
			}			
			else if(System.String.Equals(STORED_VOLUME, service)) {
				storedVolume = (java.lang.Boolean)instance;
			}			
			else {
				symbols.put(service, instance);
			}
		}
		public static lornevia.util.Logger logger()
		{
			return lornevia.util.Logger.getLogger("lornevia.imaging.volume");
		}
		/// <summary>
		/// With an explicit static constructor, calling this static method runs it, which creates
		/// symbols and the default factory.
		/// </summary>
		public static void init()
		{
		}
		public class DefaultFactory : ContextAspect.Factory {
			public virtual ContextAspect instantiate(System.String moniker, DataSet host, ContextAspectFactory _factory)
			{
				// A factory that is not a VolumeContext makes the cast throw; a null factory
				// yields null.
				VolumeContext factory = (VolumeContext)_factory;
				if(factory == null) {
					return null;
				} else if(System.String.Equals(moniker, Image.hostName)) {
					return new Image(host, factory);
				} else if(System.String.Equals(moniker, "volume:Series")) {
					// The comparison is by reference with Boolean.TRUE. While storedVolume is
					// still null, the computed variant is built.
					if(factory.storedVolume == java.lang.Boolean.TRUE) {
						return new StoredSeries(host, factory);
					} else {
						return new ComputedSeries(host, factory);
					}
				} else if(System.String.Equals(moniker, "volume:Volume")) {
					if(factory.storedVolume == java.lang.Boolean.TRUE) {
						return new StoredVolume(host, factory);
					} else {
						return new ComputedVolume(host, factory);
					}
				} else if(System.String.Equals(moniker, "volume:Geometry")) {
					return new Geometry(host, factory);
				} else if(System.String.Equals(moniker, "volume:Classification")) {
					return new Classification(host, factory);
				} else if(System.String.Equals(moniker, "volume:Light")) {
					return new Light(host, factory);
				} else if(System.String.Equals(moniker, "volume:BoxClip")) {
					return new BoxClipping(host, factory);
				} else if(System.String.Equals(moniker, "volume:WedgeClip")) {
					return new WedgeClipping(host, factory);
				} else if(System.String.Equals(moniker, "volume:ExtrusionClip")) {
					return new ExtrusionClipping(host, factory);
				} else if(System.String.Equals(moniker, "volume:Extrusion")) {
					return new Extrusion(host, factory);
				} else if(System.String.Equals(moniker, "volume:BinaryCompositionClip")) {
					return new BinaryCompositionClipping(host, factory);
				} else if(System.String.Equals(moniker, "volume:FuzzyRegionGrowClip")) {
					return new FuzzyRegionGrowClipping(host, factory);
				} else if(System.String.Equals(moniker, "volume:CustomBinaryClip")) {
					return new CustomBinaryClipping(host, factory);
				} else if(System.String.Equals(moniker, "volume:ThresholdClip")) {
					return new ThresholdClipping(host, factory);
				} else if(System.String.Equals(moniker, "volume:BinaryRegionGrowClip")) {
					return new BinaryRegionGrowClipping(host, factory);
				}
				// Unrecognised monikers yield null, so bind moves on to the next factory or logs a
				// warning.
				return null;
			}
		}
	}
}
