/*
 * Finds what lies under a point in a projected volume image by sending a coordinate query to the
 * image's projector and reporting the outcome to registered listeners. discover gathers the needed
 * data sets and picks a render mode, plus a pixel format for composite projectors. It passes a
 * CallData token with the query, and the projector's reply comes back through ProbeReplyForwarder
 * to onProbe, which raises either a finish or an error event. FallbackPolicy decides what happens
 * when no real answer is available: ImageTransform turns failure into a finish event without a
 * reply, while other policies lead to an error event or an exception. AsyncDiscovery wraps one
 * fresh probe per call in an AsyncResult that completes on the first event.
 */
using System;
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using lornevia.util;

namespace lornevia.imaging.volume
{
public partial class CoordinateProbe
{
    /// <summary>
    /// Holds the last policy passed to launch; replies read the policy from their own CallData
    /// token instead.
    /// </summary>
    private FallbackPolicy policy;
    /// <summary>
    /// Both multicasters are created on the first add and reset to null once emptied, so the raise
    /// methods check for null.
    /// </summary>
    private EventMulticaster emcFinish;
    private EventMulticaster emcError;
    private Proxy projection;
    /// <summary>
    /// A single forwarder is handed to every projector query and routes replies back to this
    /// probe's onProbe.
    /// </summary>
    public Proxy.Listener prober;

    public interface Listener : java.util.EventListener
    {
        void occurred(CoordinateProbe source, ProbeReplyArgs args);
    }

    public class FallbackPolicy : Ordinal
    {
        /// <summary>
        /// This registry is shared by all values and passed to the base constructor. The static
        /// constructor therefore creates it before building any value.
        /// </summary>
        private static java.util.Vector ordinals;
        static FallbackPolicy()
        {
            ordinals = new java.util.Vector();
            ImageTransform = new FallbackPolicy("imageTransform", 1);
            None = new FallbackPolicy("none", 2);
            Unknown = new FallbackPolicy("unknown", 0);
        }

        public static readonly FallbackPolicy ImageTransform = null;
        public static readonly FallbackPolicy None = null;
        public static readonly FallbackPolicy Unknown = null;

        private FallbackPolicy(string name, int value) : base(name, value, ordinals)
        {
        }

        /// <summary>
        /// Resolves a name through the shared registry. A null or non-FallbackPolicy result comes
        /// back as Unknown, so callers never get null from here.
        /// </summary>
        public static FallbackPolicy lookup(string name)
        {
            object o = lookup(name, ordinals);
            FallbackPolicy policy;

            if (o is FallbackPolicy)
                policy = (FallbackPolicy)o;
            else
                policy = FallbackPolicy.Unknown;

            return policy;
        }
    }

    /// <summary>
    /// Token carried through a projector query and back in its reply. renderMode and pixFormat are
    /// filled in by launch and stay null when launch returns early or finds no matching format; the
    /// constructor ignores its argument.
    /// </summary>
    internal class CallData
    {
        public CallData(CoordinateProbe outer) {}
        public DataSet image;
        public Vector point;
        public FallbackPolicy policy;
        public Ordinal renderMode;
        public Ordinal pixFormat;
    }

    /// <summary>
    /// Read-only view of the CallData that produced an event; each property simply calls the
    /// matching method.
    /// </summary>
    public abstract class ProbeReplyArgs
    {
        private CallData data;

        internal ProbeReplyArgs(CoordinateProbe outer, CallData data)
        {
            this.data = data;
        }

        public virtual DataSet Image
        {
            get { return image(); }
        }
        public virtual DataSet image()
        {
            return data.image;
        }

        public virtual Vector Point
        {
            get { return point(); }
        }
        public virtual Vector point()
        {
            return data.point;
        }

        public virtual CoordinateProbe.FallbackPolicy Policy
        {
            get { return policy(); }
        }
        public virtual CoordinateProbe.FallbackPolicy policy()
        {
            return data.policy;
        }
    }

    public CoordinateProbe()
    {
        emcFinish = null;
        emcError = null;
        projection = null;

        prober = new CoordinateProbe.ProbeReplyForwarder(this);
    }

    public static AsyncResult discover(DataSet image, Vector point, object calldata)
    {
        return discover(image, point, FallbackPolicy.ImageTransform, calldata);
    }

    public static AsyncResult discover(DataSet image, Vector point, FallbackPolicy policy, object calldata)
    {
        return new CoordinateProbe.AsyncDiscovery(image, point, policy, calldata).init();
    }

    public virtual void discover(DataSet image, Vector point)
    {
        discover(image, point, FallbackPolicy.ImageTransform);
    }

    /// <summary>
    /// projection is cleared first so that the null check below reflects only this call. If a query
    /// is sent, the result arrives later through onProbe. If there is no projector on aspect 2, or
    /// any failure occurs under ImageTransform, finish is raised at once with no reply. If a
    /// projector is present but unusable under any other policy, IllegalArgumentException is
    /// thrown.
    /// </summary>
    public virtual void discover(DataSet image, Vector point, CoordinateProbe.FallbackPolicy policy)
    {
        CallData calldata = new CallData(this);
        calldata.image = image;
        calldata.point = point;
        calldata.policy = policy;

        projection = null;

        bool launched = launch(calldata, image, point, policy);

        if (!launched && (policy == FallbackPolicy.ImageTransform || (projection == null)))
        {
            raiseFinish(new FinishReplyArgs(this, calldata));
            return;
        }

        if (!launched)
            throw new java.lang.IllegalArgumentException();
    }

    /// <summary>
    /// Returns true only when a query was actually sent to a CompositeProjector or
    /// PerspectiveProjector. Each missing data set, or an unsupported projector type, returns false
    /// and leaves projection set to whatever aspect 2 held.
    /// </summary>
    private bool launch(CallData calldata, DataSet image, Vector point, FallbackPolicy policy)
    {
        this.policy = policy;

        VolumeContext ctx = (VolumeContext)ContextBroker.bindToObject("#VolumeContext");
        projection = (Proxy)image.aspects(ctx).get(2);

        if (null != projection)
        {
            DataSet _volume = (DataSet)calldata.image.getAt(537350401, 0);

            if (null == _volume)
                return false;

            DataSet volume = (DataSet)_volume.getAt(537350400, 0);

            if (null == volume)
                return false;

            DataSet camera = (DataSet)_volume.getAt(537350403, 0);

            if (null == camera)
                return false;

            Context dtx = (Context)ctx.get("volume.downstream");
            Proxy o = (Proxy)image.aspects(dtx).get(1074598148);

            if (null == o)
                return false;

            Coordinate reference = new Coordinate(o, point);
            // A missing render-mode attribute defaults to UNSHADED. Matching ignores case, and any
            // unrecognised string also maps to Unshaded.
            String renderMode = camera.getStringAt(537350416, 0, "UNSHADED");

            if (projection is CompositeProjector)
            {
                if (renderMode.Equals("MAXIP", StringComparison.OrdinalIgnoreCase))
                    calldata.renderMode = CompositeProjector.CompositingType.MaxIP;
                else if (renderMode.Equals("MINIP", StringComparison.OrdinalIgnoreCase))
                    calldata.renderMode = CompositeProjector.CompositingType.MinIP;
                else if (renderMode.Equals("SHADED", StringComparison.OrdinalIgnoreCase))
                    calldata.renderMode = CompositeProjector.CompositingType.Shaded;
                else
                    calldata.renderMode = CompositeProjector.CompositingType.Unshaded;

                int s = ((int[])volume.aspects(ctx).get(9))[0];
                int l = ((int[])volume.aspects(ctx).get(10))[0];
    
                // When the downsample flag is on and s is 16, both values are rewritten. For
                // example, s=16, l=1 becomes s=12, l=0, so the query is tagged Unsigned12 instead
                // of Signed16.
                if (((java.lang.Boolean)ctx.get("volume.downsample")).booleanValue() && s == 16)
                {
                    s = 12;
                    l = 0;
                }

                // Pairs outside these four combinations leave pixFormat null.
                if (s == 8 && l == 0)
                    calldata.pixFormat = CompositeProjector.CoordinateReply.PixelFormat.Unsigned8;
                else if (s == 12 && l == 0)
                    calldata.pixFormat = CompositeProjector.CoordinateReply.PixelFormat.Unsigned12;
                else if (s == 16 && l == 0)
                    calldata.pixFormat = CompositeProjector.CoordinateReply.PixelFormat.Unsigned16;
                else if (s == 16 && l == 1)
                    calldata.pixFormat = CompositeProjector.CoordinateReply.PixelFormat.Signed16;
    
                CompositeProjector v = (CompositeProjector)projection;
                v.coordinateQuery(reference, prober, calldata);
            }
            else if (projection is PerspectiveProjector)
            {
                // Perspective queries set only a render mode; pixFormat stays null.
                if (renderMode.Equals("MAXIP", StringComparison.OrdinalIgnoreCase))
                    calldata.renderMode = PerspectiveProjector.RenderMode.MaxIP;
                else if (renderMode.Equals("MINIP", StringComparison.OrdinalIgnoreCase))
                    calldata.renderMode = PerspectiveProjector.RenderMode.MinIP;
                else if (renderMode.Equals("SHADED", StringComparison.OrdinalIgnoreCase))
                    calldata.renderMode = PerspectiveProjector.RenderMode.Shaded;
                else
                    calldata.renderMode = PerspectiveProjector.RenderMode.Unshaded;
    
                PerspectiveProjector v = (PerspectiveProjector)projection;
                v.coordinateQuery(reference, prober, calldata);
            }
            else
                return false;

            return true;
        }

        return false;
    }

    public class ProbeReplyForwarder : Proxy.Listener
    {
        private CoordinateProbe owner;

        public virtual void occurred(Proxy.Message m)
        {
            owner.onProbe(m);
        }

        public ProbeReplyForwarder(CoordinateProbe owner)
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// Messages of any other type are ignored. A reply counts as a hit only when its status is Okay
    /// and it reports at least one volume. Otherwise the token's own policy chooses between a
    /// finish without reply data (ImageTransform) and an error that carries the reply.
    /// </summary>
    private void onProbe(Proxy.Message message)
    {
        CallData calldata;

        if (message is CompositeProjector.CoordinateReply)
        {
            CompositeProjector.CoordinateReply reply = (CompositeProjector.CoordinateReply)message;
            calldata = (CallData)reply.token;

            if ((reply.getStatus() == CompositeProjector.CoordinateReply.ReplyStatus.Okay) && (reply.getVolumeCount() > 0))
            {
                raiseFinish(new FinishReplyArgs(this, reply, calldata));
                return;
            }
        }
        else if (message is PerspectiveProjector.CoordinateReply)
        {
            PerspectiveProjector.CoordinateReply reply = (PerspectiveProjector.CoordinateReply)message;
            calldata = (CallData)reply.token;
            
            if ((reply.getStatus() == PerspectiveProjector.CoordinateReply.ReplyStatus.Okay) && (reply.getVolumeCount() > 0))
            {
                raiseFinish(new FinishReplyArgs(this, reply, calldata));
                return;
            }
        }
        else
            return;

        if (calldata.policy == FallbackPolicy.ImageTransform)
            raiseFinish(new FinishReplyArgs(this, calldata));
        else
            raiseError(new ErrorReplyArgs(this, (Proxy.Reply)message, calldata));
    }

    /// <summary>
    /// Null listeners are ignored, and the multicaster is created only when the first listener
    /// arrives.
    /// </summary>
    public virtual void addFinishListener(Listener listener)
    {
        if (null == listener)
            return;

        if (null == emcFinish)
            emcFinish = new EventMulticaster();

        emcFinish.add(listener);
    }

    /// <summary>
    /// Drops the multicaster when the last listener leaves, which lets raiseFinish skip work with a
    /// plain null check.
    /// </summary>
    public virtual void removeFinishListener(Listener listener)
    {
        if (null == listener || null == emcFinish)
            return;
    
        emcFinish.remove(listener);
    
        if (emcFinish.isEmpty())
            emcFinish = null;
    }

    public virtual void addErrorListener(Listener listener)
    {
        if (null == listener)
            return;

        if (null == emcError)
            emcError = new EventMulticaster();

        emcError.add(listener);
    }

    public virtual void removeErrorListener(Listener listener)
    {
        if (null == listener || null == emcError)
            return;

        emcError.remove(listener);

        if (emcError.isEmpty())
            emcError = null;
    }

    /// <summary>
    /// Calls each listener returned by invocations(); with no listeners the event is dropped
    /// silently.
    /// </summary>
    private void raiseFinish(FinishReplyArgs args)
    {
        if (null == emcFinish)
            return;

        foreach (java.util.EventListener listener in emcFinish.invocations())
            ((Listener)listener).occurred(this, args);
    }

    private void raiseError(ErrorReplyArgs args)
    {
        if (null == emcError)
            return;

        foreach (java.util.EventListener listener in emcError.invocations())
            ((Listener)listener).occurred(this, args);
    }

    /// <summary>
    /// One-shot AsyncResult over a private probe: init registers a single CompletionListener for
    /// both events and starts discover. If discover raises finish synchronously, for example when
    /// there is no projector, completion happens before init returns.
    /// </summary>
    public class AsyncDiscovery : AbstractAsyncResult
    {
        private readonly CoordinateProbe probe;
        private ProbeReplyArgs args;
        private readonly CoordinateProbe.Listener listener;

        public readonly object token;
        public readonly DataSet image;
        public readonly Vector point;
        public readonly FallbackPolicy fallback;

        public virtual AsyncResult init()
        {
            probe.addErrorListener(this.listener);
            probe.addFinishListener(this.listener);
            probe.discover(this.image, this.point, this.fallback);
            return this;
        }

        /// <summary>
        /// Holds the event args once the discovery is complete; until then it is null.
        /// </summary>
        public override object state()
        {
            return this.args;
        }

        public override object identity()
        {
            return this.token;
        }

        public AsyncDiscovery(DataSet image, Vector point, FallbackPolicy fallback, object token)
        {
            this.image = image;
            this.point = point;
            this.fallback = fallback;
            this.token = token;

            probe = new CoordinateProbe();
            listener = new CoordinateProbe.AsyncDiscovery.CompletionListener(this);
        }

        public class CompletionListener : CoordinateProbe.Listener
        {
            private CoordinateProbe.AsyncDiscovery owner;

            /// <summary>
            /// Handles both finish and error: it stores the args, unregisters from both lists so
            /// later events are not delivered, then signals completion. Callers can tell the
            /// outcomes apart by the type of the args.
            /// </summary>
            public virtual void occurred(CoordinateProbe source, ProbeReplyArgs _args)
            {
                owner.args = _args;

                source.removeErrorListener(this);
                source.removeFinishListener(this);

                owner.complete();
            }

            public CompletionListener(CoordinateProbe.AsyncDiscovery owner)
            {
                this.owner = owner;
            }
        }
    }
}
}
