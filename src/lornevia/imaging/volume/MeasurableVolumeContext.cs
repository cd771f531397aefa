/*
 * Acts as a synchronized registry that turns datasets into measurable aspects and hands out shared
 * services. bind first reuses any aspect already attached to the host for this context. Otherwise
 * it asks the registered factories, newest first, to build an aspect from a moniker that defaults
 * to the host's name. MeasurableFactory, registered by the constructor, maps known monikers to
 * aspect classes. get resolves "#Toolkit" and "#Postmaster" lazily through a separate volume
 * context, which can be injected with set or else looked up from a preference.
 */
namespace lornevia.imaging.volume
{
	using System.Runtime.CompilerServices;
	using java.lang;
	using java.util;
	using com.ms.vjsharp.lang;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.toolkit;
	using lornevia.toolkit.imaging;
	using lornevia.util;

	public class MeasurableVolumeContext : ContextAspectFactory
	{
	    /// <summary>
	    /// Service key that both get and set accept for the backing volume context.
	    /// </summary>
	    public const string VOLUME_CONTEXT = "measurablevolume.volumecontext";

    public static readonly ContextAspect.Factory factory;

    /// <summary>
    /// Factories in registration order; bind walks it from the end.
    /// </summary>
    private readonly ArrayList m_knownFactories;

    private ImagingConnection toolkit;

    private Postmaster postmaster;

    /// <summary>
    /// Source of the toolkit and postmaster services; resolved on first use unless set first.
    /// </summary>
    private ContextAspectFactory volumeContext;

		static MeasurableVolumeContext()
		{
			factory = new MeasurableFactory();
		}
		
		public class MeasurableFactory : ContextAspect.Factory
		{
			/// <summary>
			/// Returns null when it has no context or does not know the moniker, so bind can move
			/// on to the next factory.
			/// </summary>
			public virtual ContextAspect instantiate(string moniker, DataSet host, ContextAspectFactory _factory)
			{
				MeasurableVolumeContext measurableVolumeContext = (MeasurableVolumeContext) _factory;
				if (measurableVolumeContext == null)
				{
					return null;
				}
				if (StringImpl.equals(moniker, Image.hostName))
				{
					return new MeasurableImage(host, measurableVolumeContext);
				}
				if (StringImpl.equals(moniker, "volume:Volume"))
				{
					return new MeasurableVolume(host, measurableVolumeContext);
				}
				if (StringImpl.equals(moniker, "volume:Geometry"))
				{
					return new MeasurableGeometry(host, measurableVolumeContext);
				}
				if (StringImpl.equals(moniker, "volume:Classification"))
				{
					return new MeasurableClassification(host, measurableVolumeContext);
				}
				if (StringImpl.equals(moniker, "volume:BoxClip"))
				{
					return new MeasurableBoxClipping(host, measurableVolumeContext);
				}
				// Every clip kind except the box clip maps to the same MeasurableBinaryClipping
				// type.
				if (StringImpl.equals(moniker, "volume:ExtrusionClip"))
				{
					return new MeasurableBinaryClipping(host, measurableVolumeContext);
				}
				if (StringImpl.equals(moniker, "volume:BinaryCompositionClip"))
				{
					return new MeasurableBinaryClipping(host, measurableVolumeContext);
				}

				if (StringImpl.equals(moniker, "volume:FuzzyRegionGrowClip"))
				{
					return new MeasurableBinaryClipping(host, measurableVolumeContext);
				}
				if (StringImpl.equals(moniker, "volume:CustomBinaryClip"))
				{
					return new MeasurableBinaryClipping(host, measurableVolumeContext);
				}
				else if (StringImpl.equals(moniker, "volume:BinaryRegionGrowClip"))
				{
					return new MeasurableBinaryClipping(host, measurableVolumeContext);
				}
				else if (StringImpl.equals(moniker, "volume:ThresholdClip"))
				{
					return new MeasurableBinaryClipping(host, measurableVolumeContext);
				}
				else if (StringImpl.equals(moniker, "volume:Series"))
				{
					return new MeasurableSeries(host, measurableVolumeContext);
				}
				// For example, "volume:Unknown" reaches here and yields null.
				return null;
			}
		}

		public virtual ContextAspect bind(DataSet host)
		{
			// Uses the dataset's own name as the moniker hint.
			return host == null ? null : bind(host, host.name());
		}
		
		public virtual void add(ContextAspect.Factory factory)
		{
			m_knownFactories.add(factory);
		}
		
		public MeasurableVolumeContext()
		{
			m_knownFactories = new ArrayList(2);
			// The default factory sits at index 0, so any factory added later is consulted before
			// it.
			add(factory);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual ContextAspect bind(DataSet host, string hint)
		{
			if (host == null)
			{
				return null;
			}
			if (hint == null)
			{
				return null;
			}
			// An aspect already attached for this context is returned unchanged, so repeated binds
			// do not create duplicates.
			ContextAspect contextAspect = ImagingAspect.seek(host, this);
			if (contextAspect == null)
			{
				// Iterates newest first: with factories [default, custom], custom gets the first
				// chance and default is used only if custom returns null.
				for (int i = m_knownFactories.size() - 1; i >= 0; i += -1)
				{
					contextAspect = ((ContextAspect.Factory) m_knownFactories.get(i)).instantiate(hint, host, this);
					if (contextAspect != null)
					{
						break;
					}
				}
				if (contextAspect == null)
				{
					// Logs a warning and still returns null to the caller.
					logger().warn("bind failed for: " + hint);
				}
			}
			return contextAspect;
		}

		public virtual void unbind(DataSet host)
		{
			if (host == null)
			{
				return;
			}
			ContextAspect contextAspect = ImagingAspect.seek(host, this);
			if (contextAspect != null)
			{
				// Unbinding an unbound host, or a null one, does nothing.
				contextAspect.unbind();
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual object get(string service)
		{
			if (StringImpl.equals(VOLUME_CONTEXT, service))
			{
				if (volumeContext == null)
				{
					// The moniker comes from a preference keyed on this class, with
					// "#VolumeContext" as the default.
					string moniker = Preference.getString(ObjectImpl.getClass(this), VOLUME_CONTEXT, "#VolumeContext");
					volumeContext = (ContextAspectFactory) ContextBroker.bindToObject(moniker);
				}
				return volumeContext;
			}
			if (StringImpl.equals("#Toolkit", service))
			{
				if (toolkit == null)
				{
					// Resolving the toolkit re-enters get for the volume context; this works
					// because the lock held by the synchronized method is reentrant.
					ContextAspectFactory contextAspectFactory = (ContextAspectFactory) get("measurablevolume.volumecontext");
					toolkit = (ImagingConnection) contextAspectFactory.get("#Toolkit");
				}
				return toolkit;
			}
			if (StringImpl.equals("#Postmaster", service))
			{
				if (postmaster == null)
				{
					ContextAspectFactory contextAspectFactory = (ContextAspectFactory) get("measurablevolume.volumecontext");
					postmaster = (Postmaster) contextAspectFactory.get("#Postmaster");
				}
				return postmaster;
			}
			// Any other service name is rejected.
			throw new IllegalArgumentException();
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void set(string service, object instance)
		{
			// Only the volume context can be injected; toolkit and postmaster are still fetched
			// from it lazily on their first get.
			if (StringImpl.equals("measurablevolume.volumecontext", service))
			{
				volumeContext = (ContextAspectFactory) instance;
				return;
			}
			throw new IllegalArgumentException();
		}

		/// <summary>
		/// Every caller shares one named logger.
		/// </summary>
		public static Logger logger()
		{
			return Logger.getLogger("lornevia.imaging.volume.binary");
		}
		
		public static void init()
		{
		}

	}
}
