/*
 * Exposes the geometry of an extrusion data set by reading tagged values from its host, with
 * defaults when values are absent. The values cover orientation, position, pixel size, an
 * inside/outside flag and an upstream binary exporter. Its sentry watches data sets named
 * "volume:Extrusion" or "volume:BasePlane", and a Dispatcher bound to that sentry relays their
 * changes. The constructor creates the dispatcher and then relays the attribute sensor tag once.
 * ExtrusionClip reads these accessors when it feeds this aspect to its extruder.
 */
namespace lornevia.imaging.volume
{
	
	using DataSet = lornevia.data.model.DataSet;
	using ContextAspectFactory = lornevia.core.ContextAspectFactory;
	using Matrix = lornevia.toolkit.utility.Matrix;
	using Vector = lornevia.toolkit.utility.Vector;
	using BinaryExporter = lornevia.toolkit.imaging.Topology.BinaryExporter;
	using DataDomainSentry = lornevia.data.model.DataDomainSentry;
	using DataSentry = lornevia.data.model.DataSentry;
	
	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class Extrusion : ImagingAspect3D
	{
	    [com.ms.vjsharp.cor.JavaFlags(24)]
	    public const string hostName = "volume:Extrusion";
	    [com.ms.vjsharp.cor.JavaFlags(24)]
	    public static readonly int[] attributeSensors = new int[]{537350738};
	    [com.ms.vjsharp.cor.JavaFlags(24)]
	    public static readonly int[] aspectSensors = new int[0];
	    /// <summary>
	    /// Guards dispose so that a second call does nothing.
	    /// </summary>
	    private bool disposed;
	    private Dispatcher eventDispatcher;
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public Extrusion(DataSet host, VolumeContext factory):base(host, factory)
	    {
			this.disposed = false;
	        this.eventDispatcher = null;

	        // The dispatcher must exist before the relay call below, which reads the field.
	        initializeDispatcher();
	        // With no aspect sensors, the relayed event carries one attribute change for the tag
	        // in attributeSensors.
	        this.eventDispatcher.invokeListeners(this.sentry(), aspectSensors, attributeSensors);
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
	    public override  void dispose()
	    {
	        if (!disposed)
	        {
	            disposed = true;
	            base.dispose();
	            // Drops every key-to-listener entry, then detaches the hub from this aspect's
	            // sentry.
	            this.eventDispatcher.clear();
				this.eventDispatcher.removeSentry(this.sentry());
	        }
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
	    public override  DataSentry initSentry()
	    {
			// The qualifier decides which data sets the sentry treats as part of this domain.
			return new DataDomainSentry(host(), new Extrusion.ExtrusionQualifier(this));
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  Dispatcher dispatcher()
	    {
			return this.eventDispatcher;
	    }
		
		private  void initializeDispatcher()
	    {
			// Creating only when null keeps repeated calls from replacing the dispatcher and
			// attaching a second hub.
			if (null == this.eventDispatcher)
			{
				this.eventDispatcher = new Dispatcher(factory());
				this.eventDispatcher.addSentry(sentry());
			}
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  BinaryExporter binaryExporter()
	    {
	        DataSet upstream = host().getDataSetAt(537350737, 0, null);
	        // Without an upstream data set there is nothing to export, and null is returned.
	        if (upstream != null)
	        {
                // The factory stored under "volume.upstream" is bound to the upstream data set
                // before its aspects are queried.
                ContextAspectFactory caf = (ContextAspectFactory) factory().get("volume.upstream");
	            caf.bind(upstream);
                return ((BinaryExporter) (object) (upstream.aspects(caf).get(1074598153)));
	        }

	        return null;
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  Matrix orientation()
	    {
	        // Stays the identity when the host has no orientation data set.
	        Matrix or = Matrix.identity();
	        DataSet orientation = host().getDataSetAt(537350736, 0, null);
	        if (orientation != null)
	        {
	            // Missing components default so that t is (0,0,1) and b is (0,1,0).
	            Vector t = new Vector(orientation.getDoubleAt(537350423, 0, 0.0), orientation.getDoubleAt(537350423, 1, 0.0), orientation.getDoubleAt(537350423, 2, 1.0));
	            Vector b = new Vector(orientation.getDoubleAt(537350424, 0, 0.0), orientation.getDoubleAt(537350424, 1, 1.0), orientation.getDoubleAt(537350424, 2, 0.0));
	            Vector c = Vector.vectorproduct(b, t);
	            // If the product or b comes out zero, the axes reset to (1,0,0) and (0,1,0), so
	            // the matrix is never built from a zero vector.
	            if (c.isZero() || b.isZero())
	            {
	                c = new Vector(1.0, 0.0, 0.0);
	                b = new Vector(0.0, 1.0, 0.0);
	            }

	            // Both axes are made unit length before they form the matrix.
	            c.normalize();
	            b.normalize();

	            or = new Matrix(c, b);
	        }

	        return or;
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  Vector position()
	    {
	        // Each missing coordinate defaults to 0.0.
	        return new Vector(host().getDoubleAt(537350739, 0, 0.0), host().getDoubleAt(537350739, 1, 0.0), host().getDoubleAt(537350739, 2, 0.0));
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  double pixelSize()
	    {
	        // Defaults to 1.0 when absent. The scale ExtrusionClip derives from it then equals the
	        // stack pixel size.
	        return host().getDoubleAt(537350740, 0, 1.0);
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  bool isOutside()
	    {
	        // Any case of "Y" counts as outside, and a missing value defaults to "Y". Only an
	        // explicit other value makes this false.
	        return "Y".Equals(host().getStringAt(537350738, 0, "Y"), System.StringComparison.OrdinalIgnoreCase);
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public override  Series series()
	    {
	        // Extrusions report no series.
	        return null;
	    }
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		public class ExtrusionQualifier : DataDomainSentry.Qualifier
		{
			public virtual  bool belongs(DataSet candidate, DataSet parent)
			{
				// Accepts data sets named hostName or "volume:BasePlane" and rejects all others;
				// the parent is not consulted.
				if (hostName.Equals(candidate.name()))
				{
					return true;
				}

				if ("volume:BasePlane".Equals(candidate.name()))
				{
					return true;
				}

				return false;
			}
			
			public ExtrusionQualifier(Extrusion owner)
			{
				this.owner = owner;
			}
			
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private Extrusion owner;
		}
	}
}
