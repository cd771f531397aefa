/*
 * Keeps a 3D frame on the host data set in two slots: slot 0 holds a Matrix built from two unit
 * axes, and slot 1 holds a translation Vector. The constructor seeds both slots, then builds a
 * Dispatcher that sends changes under several keys to one BasePlaneListener, and fires it once.
 * The listener reads a base-plane data set from the host, derives the two axes and the offset,
 * falls back to default axes when the result is degenerate, and rewrites both slots.
 * GeometryQualifier limits the sentry to four data set names. Every slot write happens inside a
 * host beginUpdate/endUpdate bracket.
 */
using com.ms.vjsharp.cor;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.volume;
using lornevia.toolkit.utility;
using lornevia.util;

namespace lornevia.imaging.volume
{
    [JavaFlags(32)]
    public class Geometry
        : ImagingAspect3D
    {
        /// <summary>
        /// GeometryQualifier compares candidate names against this constant, and the listener
        /// registrations repeat the same literal as their host name.
        /// </summary>
        [JavaFlags(24)]
        public const string hostName = "volume:Geometry";
        /// <summary>
        /// The constructor passes this array, together with aspectSensors, to its single
        /// invokeListeners call.
        /// </summary>
        [JavaFlags(24)]
        public readonly static int[] attributeSensors = new int[]
        {
            2129418 
        };
        /// <summary>
        /// The box clip attribute, which the measurable geometry follows.
        /// </summary>
        public const int aspectSensor_Box = 537350837;
        [JavaFlags(24)]
        public readonly static int[] aspectSensors = new int[]
        {
            537350420, 
            537350408, 
            537350410
        };

        /// <summary>
        /// Guards dispose so that teardown runs at most once.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Stays null until initializeDispatcher runs, so dispatcher() returns null only if called
        /// before that point.
        /// </summary>
        private Dispatcher eventDispatcher;
        /// <summary>
        /// One instance serves all four registrations, so a change under any of those keys
        /// recomputes the whole frame.
        /// </summary>
        private readonly StateChangeListener basePlaneChanged;

        [JavaFlags(0)]
        public Geometry(DataSet host, VolumeContext factory) 
            : base(host, factory)
        {
            this.disposed = false;
            this.eventDispatcher = null;

            // Must exist before initializeDispatcher, which registers this instance.
            this.basePlaneChanged = new BasePlaneListener(this);

            // The finally block calls endUpdate even if a set throws, so the host is never left
            // mid-update.
            this.host().beginUpdate();
            try
            {
                this.@set( 0, Matrix.identity() );
                this.@set( 1, Vector.Zero );
            } finally {
                this.host().endUpdate();
            }
            this.initializeDispatcher();
            // Fires listeners once at construction instead of waiting for a first change.
            this.eventDispatcher.invokeListeners( this.sentry(), Geometry.aspectSensors, Geometry.attributeSensors );
        }

        [JavaFlags(4)]
        public override void  dispose()
        {
            // Dispose runs only once. Later calls do nothing, so eventDispatcher is never cleared twice.
            if(!disposed)
            {
                disposed = true;
                this.host().beginUpdate();
                try
                {
                    // The base teardown runs first, then the dispatcher is emptied, and the slots
                    // are removed last, all inside one update bracket.
                    base.dispose();
                    this.eventDispatcher.clear();
                    this.eventDispatcher.removeSentry( this.sentry() );
                    this.@remove( 0 );
                    this.@remove( 1 );
                } finally {
                    this.host().endUpdate();
                }
            }
        }

        [JavaFlags(4)]
        public override DataSentry initSentry()
        {
            // The sentry's domain is whatever GeometryQualifier accepts.
            DataSentry dcp = new DataDomainSentry(this.host(),
                                                  new GeometryQualifier(this));
            return dcp;
        }

        [JavaFlags(0)]
        public virtual Dispatcher dispatcher()
        {
            return this.eventDispatcher;
        }

        private void initializeDispatcher()
        {
            // The null check means a second call keeps the existing dispatcher and adds no
            // duplicate listeners.
            if(this.eventDispatcher == null)
            {
                this.eventDispatcher = new Dispatcher(this.factory());
                this.eventDispatcher.addSentry(this.sentry());
                this.eventDispatcher.addListener("volume:Geometry", 537350408, this.basePlaneChanged);
                this.eventDispatcher.addListener("volume:Geometry", 537350423, this.basePlaneChanged);
                this.eventDispatcher.addListener("volume:Geometry", 537350422, this.basePlaneChanged);
                this.eventDispatcher.addListener("volume:Geometry", 537350424, this.basePlaneChanged);
            }
        }

        [JavaFlags(0)]
        public override Series series()
        {
            // Always null, so callers of series() must handle a missing series.
            return null;
        }

        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [InnerAttribute]
        public class BasePlaneListener
            : StateChangeListener
        {
            private Geometry owner;

            public BasePlaneListener(Geometry owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
                // One bracket wraps both slot writes.
                owner.host().beginUpdate();
                try
                {
                    // A null result sends every vector below to its default.
                    var basePlane = owner.host().getDataSetAt( 
                        537350408, 0, null 
                        );
                    var translation = basePlane != null
                                      ? new Vector(basePlane.getDoubleAt(537350422, 0, 0), 
                                                   basePlane.getDoubleAt(537350422, 1, 0), 
                                                   basePlane.getDoubleAt(537350422, 2, 0))
                                      : new Vector(0, 0, 0);

                    owner.@set( 1, translation );
                    // With no base plane, v3 is (0,0,1) and v2 is (0,1,0).
                    var v3 = basePlane != null
                             ? new Vector(basePlane.getDoubleAt( 537350423, 0, 0 ),
                                          basePlane.getDoubleAt( 537350423, 1, 0 ), 
                                          basePlane.getDoubleAt( 537350423, 2, 1 ))
                             : new Vector(0, 0, 1);
                    var v2 = basePlane != null
                             ? new Vector( basePlane.getDoubleAt( 537350424, 0, 0 ), 
                                           basePlane.getDoubleAt( 537350424, 1, 1 ), 
                                           basePlane.getDoubleAt( 537350424, 2, 0 ) )
                             : new Vector( 0, 1, 0 );
                    // With the defaults, v2 = (0,1,0) and v3 = (0,0,1) give v1 = (1,0,0). Parallel
                    // inputs such as v2 = v3 = (0,0,1) give zero, which the check below catches.
                    var v1 = Vector.vectorproduct( v2, v3 );
                    if(v1.isZero() || v2.isZero())
                    {
                        v1 = new Vector( 1, 0, 0 );
                        v2 = new Vector( 0, 1, 0 );
                    }
                    // Normalizing only after the fallback means a zero vector is never normalized.
                    v1.normalize();
                    v2.normalize();
                    // Only v1 and v2 are passed, so v3 affects the matrix only through v1.
                    owner.@set( 0, new Matrix( v1, v2 ) );
                } finally {
                    owner.host().endUpdate();
                }
            }
        }

        [JavaFlags(32)]
        [InnerAttribute]
        [JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
        public class GeometryQualifier
            : DataDomainSentry.Qualifier
        {
            private Geometry owner;

            public GeometryQualifier(Geometry owner)
            {
                this.owner = owner;
            }

            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                // The match is exact, and any name other than these four is rejected.
                if(candidate.name() == Geometry.hostName)
                    return true;
                if(candidate.name() == "volume:BasePlane")
                    return true;
                if(candidate.name() == "volume:BoxClip")
                    return true;
                if(candidate.name() == "volume:Curve")
                    return true;
                return false;
            }
        }
    }
}
