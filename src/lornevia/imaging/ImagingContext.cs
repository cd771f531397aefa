/*
 * Binds a DataSet to an imaging context aspect and hands out the connections and other services
 * this context uses. bind first looks for an aspect the data already has through
 * ImagingAspect.seek, then asks the registered factories from newest to oldest; the built-in
 * AspectFactory maps DICOM monikers to aspect classes. get creates the imaging, hardcopy and
 * softcopy connections on first request and stores them through set, which configures imaging
 * connections in setup. setup registers memory and swap triggers whose rising events post a
 * garbage-collection sweep through Cleaner. It also adds a shutdown handler that clears the
 * toolkit connection so the next get creates a new one.
 */
namespace lornevia.imaging
{
	using DicomObject  = lornevia.data.dicom.Dicom;
	using Administrator  = lornevia.toolkit.Administrator;
	using AllocatedTrigger  = lornevia.toolkit.Administrator.AllocatedTrigger;
	using SwapTrigger  = lornevia.toolkit.Administrator.SwapTrigger;
	using Condition  = lornevia.toolkit.Administrator.Condition;
	using TriggerReply  = lornevia.toolkit.Administrator.TriggerReply;
	using Client  = lornevia.toolkit.Client;
	using Connection  = lornevia.toolkit.Connection;
	using HardcopyConnection  = lornevia.toolkit.hardcopy.HardcopyConnection;
	using ImagingConnection  = lornevia.toolkit.imaging.ImagingConnection;
	using Postmaster  = lornevia.toolkit.Postmaster;
	using Proxy  = lornevia.toolkit.Proxy;
	using Listener  = lornevia.toolkit.Proxy.Listener;
	using ErrorReport  = lornevia.toolkit.utility.ErrorReport;
	using ContextAspect  = lornevia.core.ContextAspect;
	using ContextAspectFactory  = lornevia.core.ContextAspectFactory;
	using ContextBroker  = lornevia.core.ContextBroker;
	using DataEntity  = lornevia.data.model.DataEntity;
	using DataSet  = lornevia.data.model.DataSet;
	using Logger  = lornevia.util.Logger;
	using Preference  = lornevia.util.Preference;

    /// <summary> ImagingContext represents a <code>Context</code> having basic ImageFrame support.
    /// 
    /// This context agent supports channel access (Hardcopy and Softcopy).
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/ContextAspectFactory;")]
    public class ImagingContext:ContextAspectFactory
	{
		/// <summary>
		/// Factories are appended, and bind walks the list from the end, so a factory added later
		/// is asked before earlier ones, including the built-in one added by the constructor.
		/// </summary>
		virtual public void  add(ContextAspect.Factory factory)
		{
			m_knownFactories.add(factory);
		}

        public const System.String SECONDARY_CAPTURE = "SecondaryCapture";
		/// <summary>
		/// One AspectFactory is shared by every ImagingContext; each constructor registers this
		/// same object.
		/// </summary>
		static ImagingContext()
		{
			factory = new ImagingContext.AspectFactory();
		}
		
		public ImagingContext():base()
		{
			m_knownFactories = new java.util.ArrayList(2);
			association = new java.util.HashMap(2);
			cleaner = new ImagingContext.AllocationListener(this);
			alarm = new ImagingContext.SwapListener(this);
			// Added last in the constructor, so the built-in factory sits at index 0 and is asked
			// only after any factory added afterwards.
			add(factory);
		}

		
        /// <summary> Bind a DataSet to a suitable context within this IOD aggregate  with default moniker.
        /// </summary>
        /// <param name="host">   the data to bind to this context aspect.
        /// 
        /// </param>
        /// <returns> A suitable aspect of the context to which the host data was bound.
        /// 
        /// </returns>
		public virtual ContextAspect bind(DataSet host)
		{
			// A null host yields null; otherwise the data set's own name serves as the moniker.
			return (host == null)?null:bind(host, host.name());
		}
		
        /// <summary> Bind a DataSet to a suitable context within this IOD aggregate  with a known moniker.
        /// </summary>
        /// <param name="host">   the data to bind to this context aspect.
        /// 
        /// </param>
        /// <returns> A suitable aspect of the context to which the host data was bound.
        /// 
        /// </returns>
		public virtual ContextAspect bind(DataSet host, System.String hint)
		{
			// This context is passed as the outer factory, so aspects created here refer back to
			// it.
			return bind(host, hint, this);
		}
		
		
        /// <summary> Bind a DataSet to a suitable context within this IOD aggregate  with a known moniker.
        /// </summary>
        /// <param name="host">   the data to bind to this context aspect.
        /// 
        /// </param>
        /// <returns> A suitable aspect of the context to which the host data was bound.
        /// 
        /// </returns>
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public virtual ContextAspect bind(DataSet host, System.String hint, ContextAspectFactory outer)
		{
			// bind returns null for a null host or hint without logging, so instantiate never
			// receives a null moniker from here.
			if (host == null || hint == null)
				return null;
			
			
			// An aspect already found for the host is returned as is; factories are consulted only
			// when none exists.
			ContextAspect result = ImagingAspect.seek(host, outer);
			if (result == null)
			{
				// Reverse order with the first non-null result winning; with the built-in factory
				// at 0 and a custom one at 1, the custom one is asked first and the built-in one
				// only if it returns null.
				for (int i = m_knownFactories.size() - 1; i >= 0; i--)
				{
					ContextAspect.Factory factory = (ContextAspect.Factory) m_knownFactories.get(i);
					result = factory.instantiate(hint, host, outer);
					if (result != null)
					{
						break;
					}
				}
				if (result == null)
				{
					// When no factory accepts the hint, a warning naming it is logged and null is
					// returned.
					logger().warn(new java.lang.StringBuffer().append("bind failed for: ").append(hint).ToString());
				}
			}
			return result;
		}
		virtual public void  unbind(DataSet host)
		{
		}
		
		/// <summary>
		/// The postmaster is looked up in ContextBroker under "#Postmaster" only while none is
		/// cached; a postmaster passed to set first is used instead.
		/// </summary>
		private Postmaster postmaster()
		{
			if (cachedPostmaster == null)
				cachedPostmaster = (Postmaster) ContextBroker.bindToObject("#Postmaster");
			return cachedPostmaster;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void  set(System.String service, System.Object instance)
		{
			ImagingContext Outer = this;
			// Each connection key is accepted only while its field is null, so later calls for
			// that key are ignored. Toolkit and softcopy connections are passed to setup; the
			// hardcopy connection is not.
			if ("#Toolkit".Equals(service))
			{
				if (toolkit == null)
				{
					toolkit = (ImagingConnection) instance;
					Outer.setup(toolkit);
				}
			}
			else if ("#Postmaster".Equals(service))
			{
				if (cachedPostmaster == null)
				{
					cachedPostmaster = (Postmaster) instance;
				}
			}
			else if ("#Toolkit.Hardcopy".Equals(service))
			{
				if (hardcopy == null)
				{
					hardcopy = (HardcopyConnection) instance;
				}
			}
			else if ("#Toolkit.Softcopy".Equals(service))
			{
				if (softcopy == null)
				{
					softcopy = (ImagingConnection) instance;
					Outer.setup(softcopy);
				}
			}
			else
			{
				// Any other key is stored in the association map, replacing an earlier value under
				// the same name.
				association.put(service, instance);
			}
		}

		/// <summary>
		/// The connections are made on first use, to the server named by the system property
		/// "lornevia/imaging/ImagingContext." + kind (the alias of the connection when unset);
		/// the hardcopy connection reads the configuration bound as "#Hardcopy.Configuration".
		/// Any other service is what set() stored under its name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual System.Object get(System.String service)
		{
			if ("#Toolkit".Equals(service))
			{
				if (toolkit == null)
				{
					// The property is read only while no toolkit exists and is stored in a static
					// field shared by every instance.
					urlImaging = java.lang.System.getProperty("lornevia/imaging/ImagingContext.imaging");
					set(service, new ImagingConnection(urlImaging, postmaster()));
				}
				return toolkit;
			}
			if ("#Postmaster".Equals(service))
				return postmaster();
			if ("#Toolkit.Hardcopy".Equals(service))
			{
				if (hardcopy == null)
				{
					urlHardcopy = java.lang.System.getProperty("lornevia/imaging/ImagingContext.hardcopy");
					// Without a bound "#Hardcopy.Configuration" the hardcopy connection is built
					// with a null configuration stream.
					java.io.InputStream config = ContextBroker.isBound("#Hardcopy.Configuration") ? (java.io.InputStream) ContextBroker.bindToObject("#Hardcopy.Configuration") : null;
					set(service, new HardcopyConnection(urlHardcopy, postmaster(), config));
				}
				return hardcopy;
			}
			if ("#Toolkit.Softcopy".Equals(service))
			{
				if (softcopy == null)
				{
					urlSoftcopy = java.lang.System.getProperty("lornevia/imaging/ImagingContext.softcopy");
					set(service, new ImagingConnection(urlSoftcopy, postmaster()));
				}
				return softcopy;
			}
			// Unknown services come from the association map and are null if never set.
			return association.get(service);
		}

        /// <summary>    Sets up. </summary>
        /// <param name="toolkit">  The toolkit. </param>
		private void  setup(ImagingConnection toolkit)
		{
			// Timeout preference, default 10: a negative value turns auto-shutdown off, and zero
			// or more turns it on with that value.
			int timeout = Preference.getInt(java.lang.Class.FromType(typeof(ImagingContext)), AUTO_SHUTDOWN_TIMEOUT, 10);
			if (timeout < 0)
			{
				toolkit.setAutoshutdown(false, System.Int32.MaxValue);
			}
			else
			{
				toolkit.setAutoshutdown(true, timeout);
			}
			// Allocation high-water preference, default 70; zero or less registers no trigger. The
			// trigger uses Condition.Either, and AllocationListener acts only on the rising case.
			int allocatedHighWater = Preference.getInt(java.lang.Class.FromType(typeof(ImagingContext)), HIGHWATER_ALLOC_KEY, 70);
            if (allocatedHighWater > 0)
            {
                Administrator.getInstance(toolkit).addAllocatedTrigger(cleaner, null, allocatedHighWater, Administrator.Condition.Either);
            }
			// Swap high-water preference, default 90; zero or less registers no trigger.
			int swapHighWater = Preference.getInt(java.lang.Class.FromType(typeof(ImagingContext)), HIGHWATER_SWAP_KEY, 90);
            if (swapHighWater > 0)
            {
                Administrator.getInstance(toolkit).addSwapTrigger(alarm, null, swapHighWater, Administrator.Condition.Either);
            }
			// Registers a Client for the connection with name, host, user and process id all set
			// to null.
			Client.newInstance(toolkit).setName(null).setHost(null).setUser(null).setProcessId(null);
			// The handler clears the toolkit field when the connection reports shutdown.
			toolkit.addShutdownHandler(new ImagingContext.ShutdownHandler(this));
		}

        /// <summary>    Gets the logger. </summary>
        /// <returns>   The logger. </returns>
		[com.ms.vjsharp.cor.JavaFlags(8)]
		public static Logger logger()
		{
			// The logger is fetched on each call rather than held in a field.
			return Logger.getLogger(java.lang.Class.FromType(typeof(ImagingContext)));
		}

		public static void  init()
		{
		}
		/// <summary>
		/// Calls ObjectImpl.clone on this object and then returns the shallow copy from
		/// base.MemberwiseClone; the nested classes repeat this pattern.
		/// </summary>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			// primitive xform
			return base.MemberwiseClone();
		}
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
		
		/// <summary>
		/// Static throttle for sweeps, so at most one posted sweep is pending across all
		/// connections.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(58)]
		private sealed class Cleaner
		{
			/// <summary>
			/// Delay passed to postmaster.post with the sweeper; a negative value disables sweeps
			/// entirely.
			/// </summary>
			private static int quiescent;
			/// <summary>
			/// True while no sweep is pending; post clears it and Sweeper.run sets it again.
			/// </summary>
			private static bool sweep;
			private static readonly java.lang.Runnable sweeper;
			
			[com.ms.vjsharp.cor.JavaFlags(8)]
			public static void  post(Connection connection)
			{
				if (quiescent < 0)
					return ;
				// Two rising triggers before the sweeper runs post one sweep: the first clears the
				// flag, and the second returns without posting.
				if (sweep)
				{
					sweep = false;
					connection.postmaster.post(sweeper, quiescent);
				}
			}

			private Cleaner()
			{
			}

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				// primitive xform
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}

			static Cleaner()
			{
				sweeper = new Sweeper();
				sweep = true;
				// Default delay 1000, read once when Cleaner is first used.
				quiescent = Preference.getInt(java.lang.Class.FromType(typeof(ImagingContext)), "..oereserved.gc.quiescent", 1000);
			}

            [com.ms.vjsharp.cor.InnerAttribute]
            [com.ms.vjsharp.cor.JavaFlags(32)]
            [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
			public class Sweeper:java.lang.Runnable
			{
				/// <summary>
				/// The flag is reset before collection starts, so a trigger arriving during the
				/// collection can post the next sweep.
				/// </summary>
				public virtual void  run()
				{
					ImagingContext.Cleaner.sweep = true;
					java.lang.Runtime.getRuntime().gc();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public virtual System.Object MemberwiseClone()
				{
					com.ms.vjsharp.lang.ObjectImpl.clone(this);
					// primitive xform
					return base.MemberwiseClone();
				}
				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override System.String ToString()
				{
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				}
			}
		}

        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/ContextAspect+Factory;")]
        [com.ms.vjsharp.cor.InnerAttribute]
		public class AspectFactory : ContextAspect.Factory
		{
			/// <summary>
			/// Returns null without a factory. Otherwise the moniker is matched against DicomObject
			/// constants, with Image and Frame both producing an ImageFrame, and then against the
			/// local SECONDARY_CAPTURE name; anything unmatched yields null so bind can try other
			/// factories.
			/// </summary>
			public virtual ContextAspect instantiate(System.String moniker, DataSet host, ContextAspectFactory factory)
			{
				    if (factory == null)
					return null;
                    if (moniker.Equals(DicomObject.Image))
					return new ImageFrame(host, factory);
                    if (moniker.Equals(DicomObject.Frame))
					return new ImageFrame(host, factory);
                    if (moniker.Equals(DicomObject.PresentationState))
					return new PresentationState(host, factory);
                    if (moniker.Equals(DicomObject.SpatialTransformation))
					return new SpatialTrafo(host, factory);
                    if (moniker.Equals(DicomObject.VOIGLTrafo))
					return new VOIGLTrafo(host, factory);
                    if (moniker.Equals(DicomObject.ModalityGLTrafo))
					return new ModalityGLTrafo(host, factory);
                    if (moniker.Equals(DicomObject.LUT))
					return new PresentationLUTTrafo(host, factory);
                    if (moniker.Equals(DicomObject.DisplayShutter))
					return new DisplayShutterAspect(host, factory);
                    if (moniker.Equals(DicomObject.Preprocessing))
					return new PreprocessingTrafo(host, factory);
                    if (moniker.Equals(DicomObject.DisplayedAreaSelection))
					return new DisplayedArea(host, factory);
                    if (moniker.Equals(DicomObject.GraphicLayer))
					return new GraphicLayer(host, factory);
                    if (moniker.Equals(DicomObject.GraphicAnnotation))
					return new GraphicAnnotation(host, factory);
                    if (moniker.Equals(DicomObject.Graphic))
					return new GraphicAspect(host, factory);
                    if (moniker.Equals(DicomObject.Text))
					return new TextAspect(host, factory);
                    if (moniker.Equals(DicomObject.OverlayPlane))
					return new OverlayPlane(host, factory);
                    if (moniker.Equals(DicomObject.InsetAnnotation))
					return new OrphanGraphicAnnotation(host, factory);
                    if (moniker.Equals(DicomObject.CrossReferenceAnnotation))
					return new CrossReferenceAnnotation(host, factory);
					if (moniker.Equals(SECONDARY_CAPTURE))
					return new SecondaryCapture(host, factory);
				
				return null;
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				// primitive xform
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
		public class AllocationListener: Listener
		{
			virtual public void  occurred(Proxy.Message m)
			{
				// Every allocation trigger is logged at info level. Only a rising one posts a
				// sweep, on the connection of the proxy that raised it.
				AllocatedTrigger trigger = (AllocatedTrigger) m;
				ImagingContext.logger().info(trigger);
				if (trigger.when == Administrator.Condition.Rising)
				{
					ImagingContext.Cleaner.post(((Proxy) ((java.util.EventObject) (object) trigger).getSource()).connection);
				}
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private ImagingContext context;

			public AllocationListener(ImagingContext outer)
			{
				context = outer;
				if (outer == null)
				{
					throw new System.NullReferenceException();
				}
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				// primitive xform
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
		public class SwapListener:Listener
		{
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private ImagingContext context;

			public virtual void  occurred(Proxy.Message m)
			{
				// A rising swap trigger is logged as a warning and posts a sweep on the raising
				// proxy's connection; other conditions are only logged at info level.
				SwapTrigger trigger = (SwapTrigger) m;
				if (trigger.when == Administrator.Condition.Rising)
				{
					ImagingContext.logger().warn(trigger);
					ImagingContext.Cleaner.post(((Proxy) ((java.util.EventObject) (object) trigger).getSource()).connection);
				}
				else
				{
					ImagingContext.logger().info(trigger);
				}
			}

			public SwapListener(ImagingContext outer)
			{
				context = outer;
				if (outer == null)
				{
					throw new System.NullReferenceException();
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				// primitive xform
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/utility/ErrorReport+Handler;")]
		public class ShutdownHandler : ErrorReport.Handler
		{
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private ImagingContext context;

			/// <summary>
			/// Clears the owning context's toolkit field so the next get("#Toolkit") builds a new
			/// connection. It returns false, leaving the report as not handled.
			/// </summary>
			virtual public bool handled(ErrorReport report)
			{
				context.toolkit = null;
				return false;
			}

			
			
			public ShutdownHandler(ImagingContext outer)
			{
				context = outer;
				if (outer == null)
				{
					throw new System.NullReferenceException();
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				// primitive xform
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary> an aspect factory for imaging contexts...</summary>
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public static readonly ContextAspect.Factory factory;

		/// <summary> list of known factories</summary>
		private readonly java.util.ArrayList m_knownFactories;

		/// <summary> toolkit</summary>
		private ImagingConnection toolkit;
		/// <summary>
		/// Set once by set or by the first get("#Toolkit.Hardcopy").
		/// </summary>
		private HardcopyConnection hardcopy;
		private ImagingConnection softcopy;

		/// <summary> high water messenger</summary>
		private Postmaster cachedPostmaster;
		/// <summary>
		/// Static, so the last value read by any instance is the one kept.
		/// </summary>
		private static System.String urlImaging;
		private static System.String urlHardcopy;
		private static System.String urlSoftcopy;
		/// <summary>
		/// Holds every service set under a name other than the connection and postmaster keys.
		/// </summary>
		private readonly java.util.HashMap association;
		/// <summary>
		/// Preference keys read in setup under the ImagingContext class.
		/// </summary>
		private const System.String HIGHWATER_ALLOC_KEY = "..oereserved.gc.allocated";
		private const System.String HIGHWATER_SWAP_KEY = "..oereserved.gc.swap";
		private const System.String AUTO_SHUTDOWN_TIMEOUT = "..oereserved.shutdown.timeout";
		/// <summary>
		/// Built once in the constructor, so every connection passed to setup registers these same
		/// listener objects.
		/// </summary>
		private readonly Proxy.Listener cleaner;
		private readonly Proxy.Listener alarm;
	}
}
