/*
 * Keeps a local copy of a volume node's inputs and rendering settings and forwards changes over
 * the connection it was built with. Input links go through the base setInput. Settings are written
 * either as typed messages, built with the nested Specific class (a type code, packed values, then
 * send), or as setProperty calls. Most setters store the value locally and then send it, so
 * getters report the last value set and never query the connection. Incoming traffic comes back
 * through constructEvent and constructError, which turn type and error codes into the nested
 * ComputeEvent and warning classes. The ordinal policies and the opacity map and point classes are
 * the values these setters take.
 */
using System.Windows;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia;
using lornevia.toolkit;
using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging {
[JavaInterfaces(@"1;lornevia/toolkit/imaging/Topology+VolumeExporter;")]
public sealed class Volume
    :
        Proxy
    ,
        Topology.VolumeExporter
{
    /// <summary>
    /// Does the same as calling the constructor directly; no settings are sent here.
    /// </summary>
    public static Volume newInstance(ImagingConnection connection
    )
    {
        Volume self = new Volume(
            connection);

        return self;
    }

    const int PR_VOLUME = 135;
    /// <summary>
    /// Event type shared by constructEvent and the add/remove compute listener methods; listeners
    /// registered under this code receive the ComputeEvent that constructEvent builds for it.
    /// </summary>
    const int PRE_VOLCOMPUTE = 122;

    [JavaFlags(0)]
    public Volume(
        Connection connection
    ) : base(connection, PR_VOLUME)
    {
        // These defaults are only stored locally and no message carries them. Until a setter runs,
        // the getters report these values, such as a gradient magnitude scale of 128 and
        // central-difference gradients.
        slicestack = null;
        bitvol = null;
        lim3 = null;
        vfilter = null;
        pvxDRC = null;
        deltaPriority = 0;
        clippingPolicy = EmptyClippingPolicy.None;
        interpolationPolicy = InterpolationPolicy.None;
        gradientPolicy = GradientPolicy.CentralDifference;
        kernel = null;
        gradientMagnitudeScale = 128;
    }

    [JavaFlags(4)]
    public override Event constructEvent(
        int type,
        lornevia.toolkit.ReadBuffer message
    )
    {
        // Only the compute event type is recognised; any other type yields null.
        switch (type)
        {
            case PRE_VOLCOMPUTE:
                return new ComputeEvent(this, message);
            default:
                return null;
        }
    }

    Topology.StackExporter slicestack;

    public void addSlicestack(
        Topology.StackExporter slicestack
    )
    {
        // setInput receives the previous input, the new one and a per-input code; each add method
        // uses its own code. The value setInput returns is what this field and the matching getter
        // then hold.
        this.slicestack = (Topology.StackExporter) setInput((Proxy) this.slicestack, (Proxy) slicestack, 14);
    }

    public Topology.StackExporter getSlicestack()
    {
        return slicestack;
    }

    Topology.BinaryVolumeExporter bitvol;

    public void addBinaryVolume(
        Topology.BinaryVolumeExporter bitvol
    )
    {
        this.bitvol = (Topology.BinaryVolumeExporter) setInput((Proxy) this.bitvol, (Proxy) bitvol, 7);
    }

    public Topology.BinaryVolumeExporter getBinaryVolume()
    {
        return bitvol;
    }

    Topology.ConstraintExporter lim3;

    public void addConstraint(
        Topology.ConstraintExporter lim3
    )
    {
        this.lim3 = (Topology.ConstraintExporter) setInput((Proxy) this.lim3, (Proxy) lim3, 16);
    }

    public Topology.ConstraintExporter getConstrainer()
    {
        return lim3;
    }

    Topology.VisibilityFilterExporter vfilter;

    public void addVisibilityFilter(
        Topology.VisibilityFilterExporter vfilter
    )
    {
        this.vfilter = (Topology.VisibilityFilterExporter) setInput((Proxy) this.vfilter, (Proxy) vfilter, 9);
    }

    public Topology.VisibilityFilterExporter getVisibilityFilter()
    {
        return vfilter;
    }

    /// <summary>
    /// VOL_PVX_LABEL is the message type, and VOL_PVX_DRC is an int packed into that message after
    /// the transformer's handle.
    /// </summary>
    const int VOL_PVX_LABEL = 901;
    const int VOL_PVX_DRC = 5;

    Topology.PixelTableExporter pvxDRC;

    public void addPixelValueTransformer(
        Topology.PixelTableExporter pvxDRC
    )
    {
        this.pvxDRC = (Topology.PixelTableExporter) setInput((Proxy) this.pvxDRC, (Proxy) pvxDRC, 4);
        Proxy  proxy;
        // The extra message goes out only for a non-null transformer and carries its handle, then
        // VOL_PVX_DRC. Passing null only goes through setInput and sends nothing else.
        if ((proxy = (Proxy) pvxDRC) != null)
        {
            new Specific(this, VOL_PVX_LABEL)
            .pack(proxy.handle)
            .pack(VOL_PVX_DRC)
            .send();
        }
    }

    public Topology.PixelTableExporter getPixelValueTransformer()
    {
        return pvxDRC;
    }

    const int VOL_DELTA_PRIORITY = 900;

    int deltaPriority;

    public void setDeltaPriority(
        int deltaPriority
    )
    {
        // Stored and sent on every call, even when the value is unchanged; deltaPriority is the
        // message's only packed int.
        this.deltaPriority = deltaPriority;
        new Specific(this, VOL_DELTA_PRIORITY)
        .pack(deltaPriority)
        .send();
    }

    public int getDeltaPriority()
    {
        return deltaPriority;
    }

    const int VOLUME_CLIP_POLICY_BV_EMPTY = 7000;

    /// <summary>
    /// clippingPolicy, interpolationPolicy and gradientMagnitudeScale are public fields, so code
    /// can assign them directly, but only their setters send the change.
    /// </summary>
    [JavaFlags(0)] public EmptyClippingPolicy clippingPolicy;

    public void setEmptyClippingPolicy(
        EmptyClippingPolicy clippingPolicy
    )
    {
        this.clippingPolicy = clippingPolicy;
        // Sent as a property rather than a Specific message: the code, 0, and a one-element array
        // holding the policy's ordinal value.
        setProperty(VOLUME_CLIP_POLICY_BV_EMPTY, 0, (new int[] {clippingPolicy.value}));
    }

    public EmptyClippingPolicy getEmptyClippingPolicy()
    {
        return clippingPolicy;
    }

    const int VOL_SET_INTERP = 906;

    [JavaFlags(0)] public InterpolationPolicy interpolationPolicy;

    public void setInterpolationPolicy(
        InterpolationPolicy interpolationPolicy
    )
    {
        this.interpolationPolicy = interpolationPolicy;
        // The policy's ordinal value is the only packed int.
        new Specific(this, VOL_SET_INTERP)
        .pack(interpolationPolicy.value)
        .send();
    }

    public InterpolationPolicy getInterpolationPolicy()
    {
        return interpolationPolicy;
    }

    const int VOL_SET_GRADIENT = 907;

    GradientPolicy gradientPolicy;

    double[] kernel;

    public void setGradient(
        GradientPolicy gradientPolicy,
        double[] kernel
    )
    {
        this.gradientPolicy = gradientPolicy;
        // A null kernel is replaced by an empty array, so getGradientKernel returns a non-null
        // array after setGradient and the pack always has an array to write.
        this.kernel = kernel != null ? kernel : new double[0];
        // The size field reports the kernel length only for Custom3x3x3, though the kernel is
        // packed for every policy. For example, Sobel with a 27-entry kernel sends size 0 and then
        // the 27 values, while Custom3x3x3 with the same kernel sends size 27.
        int size = gradientPolicy.value == GradientPolicy.Custom3x3x3.value ? this.kernel.Length : 0;
        // Field order is the policy value, the size, two zero ints, then the kernel doubles.
        new Specific(this, VOL_SET_GRADIENT)
        .pack(gradientPolicy.value)
        .pack(size)
        .pack(0)
        .pack(0)
        .pack(this.kernel)
        .send();
    }

    public GradientPolicy getGradientPolicy()
    {
        return gradientPolicy;
    }

    public double[] getGradientKernel()
    {
        return kernel;
    }

    /// <summary>
    /// Byte sizes of the map record. A point is two doubles (16 bytes), and a map is three ints
    /// plus 64 points: 12 + 64 × 16 = 1036 bytes. This matches the npoints, begin, end and 64
    /// points that addOpacityModulationMap packs.
    /// </summary>
    const int SIZE_INT    = 4;
    const int SIZE_DBL    = 8;
    public const int OM_MAX_MAP_POINTS = 64;
    public const int SIZE_MODPOINT     = 2 * SIZE_DBL;
    public const int SIZE_MODMAP       = 3 * SIZE_INT + OM_MAX_MAP_POINTS * SIZE_MODPOINT;
    const int VOL_ADD_MOD_MAP = 908;

    /// <summary>
    /// Holds the last non-empty map passed in; an empty or null map is never stored.
    /// </summary>
    OpacityModulationMap map;

    public void addOpacityModulationMap(
        OpacityModulationMap map
    )
    {
        // A null map, or one with npoints 0, sends a message holding only a zero count and leaves
        // the stored map unchanged, so getLastOpacityModulationMap still returns the earlier map.
        if (map == null || map.npoints == 0)
        {
            new Specific(this, VOL_ADD_MOD_MAP)
            .pack(0)
            .send();
        }
        else
        {
            this.map = map;
            // Writes npoints, begin and end, then all 64 point slots through
            // pack(OpacityModulationPoint[]). A map with 3 points therefore still sends 64 pairs,
            // with null slots written as 0.0, 0.0.
            new Specific(this, VOL_ADD_MOD_MAP)
            .pack(map.npoints)
            .pack(map.begin)
            .pack(map.end)
            .pack(map.points)
            .send();
        }
    }

    public OpacityModulationMap getLastOpacityModulationMap()
    {
        return map;
    }

    const int VOLUME_GRAD_MAG_SCALE = 7001;

    [JavaFlags(0)] public int gradientMagnitudeScale;

    public void setGradientMagnitudeScale(
        int scale
    )
    {
        gradientMagnitudeScale = scale;
        // Uses the same property form as the clipping policy: the code, 0, and a one-element
        // array, e.g. {128} for the default scale.
        setProperty(VOLUME_GRAD_MAG_SCALE, 0, (new int[] {gradientMagnitudeScale}));
    }

    public int getGradientMagnitudeScale()
    {
        return gradientMagnitudeScale;
    }

    public void addComputeEventListener(lornevia.toolkit.Proxy.Listener listener)
    {
        this.addEventListener(PRE_VOLCOMPUTE, listener);
    }

    public void removeComputeEventListener(lornevia.toolkit.Proxy.Listener listener)
    {
        this.removeEventListener(PRE_VOLCOMPUTE, listener);
    }

    [JavaFlags(57)]
    public sealed class ComputeEvent
        :
            Proxy.Event
    {
        [JavaFlags(0)]
        public ComputeEvent(
            Proxy source,
            ReadBuffer message
        ) : base(source, message)
        {
            // The reads consume the message in order, mode flags first and then the percentage;
            // swapping the two lines would give each field the other's value.
            this.mode_flags = message.getInt();
            this.percentage_complete = message.getInt();
        }

        readonly int mode_flags;

        readonly int percentage_complete;

        public int getPercentageComplete() { return percentage_complete; }
    }

    /// <summary>
    /// Parameter and internal errors become warnings whose specific() text depends on the minor
    /// code. UpdateModMaps becomes a plain BaseError, and any other major goes to the base class.
    /// For example, major 1701 with minor 2 gives a ParameterWarning whose text is "... Invalid
    /// number of slices".
    /// </summary>
    [JavaFlags(4)]
    public override Error constructError(
        int major,
        int minor,
        ReadBuffer message
    )
    {
        switch (major)
        {
            case BaseError.ParameterError:
                return new ParameterWarning(this, message);
            case BaseError.InternalError:
                return new InternalWarning(this, message);
            case BaseError.UpdateModMaps:
                return new BaseError(this, message);
            default:
                return base.constructError(major, minor, message);
        }
    }

    [JavaFlags(41)]
    public class BaseError
        :
            Proxy.BaseError
    {
        /// <summary>
        /// The codes start at PR_ERR_VOL, so InternalError shares its value 1700, and
        /// ParameterError and UpdateModMaps follow at 1701 and 1702.
        /// </summary>
        private const int PR_ERR_VOL = 1700;
        public const  int InternalError = 1700;
        public const int ParameterError = 1701;
        public const    int UpdateModMaps = 1702;

        [JavaFlags(0)]
        public BaseError(
            Volume owner,
            ReadBuffer message
        ) : base(owner, message)
        {
        }
    }

    [JavaFlags(41)]
    public class ParameterWarning
        :
            BaseError
    {
        public const int Okay = 0;
        public const int InvalidFormat = 1;
        public const int InvalidNumberOfSlices = 2;
        public const int InvalidBitsPerPixel = 3;
        public const int InvalidSkipBits = 4;
        public const int InvalidGeometry = 5;

        [JavaFlags(0)]
        public ParameterWarning(
            Volume owner,
            ReadBuffer message
        ) : base(owner, message)
        {
        }

        /// <summary>
        /// The cases use the literal values of the constants above; an unknown minor appears in
        /// brackets, e.g. 9 gives "... Invalid parameter [9]".
        /// </summary>
        [JavaFlags(4)]
        public override string specific()
        {
            switch (getMinor())
            {
                case 0:
                    return "... Okay";
                case 1:
                    return "... Invalid raster format";
                case 2:
                    return "... Invalid number of slices";
                case 3:
                    return "... Invalid bits-per-pixel";
                case 4:
                    return "... Invalid skip bits";
                case 5:
                    return "... Invalid stack geometry";
                default:
                    return "... Invalid parameter [" + java.lang.Integer.toString(getMinor()) + "]";
            }
        }
    }

    [JavaFlags(41)]
    public class InternalWarning
        :
            BaseError
    {
        public const int Sink = 1000;
        public const int Bounds = 1001;
        public const int Machine = 1002;
        public const int Resolve = 1003;
        public const int Mem = 1004;
        public const int Stream = 1005;
        public const int Bitplane = 1006;
        public const int VolOp = 1007;
        public const int VolStream = 1008;
        public const int VolPlane = 1009;
        public const int FScalar = 1010;
        public const int VolNav = 1011;
        public const int ConcurrentSlice = 1012;
        public const int NotEnoughSlices = 1013;

        [JavaFlags(0)]
        public InternalWarning(
            Volume owner,
            ReadBuffer message
        ) : base(owner, message)
        {
        }

        /// <summary>
        /// Keyed on the named constants 1000–1013; a minor outside that range, such as 1020, gives
        /// "... Internal warning [1020]".
        /// </summary>
        [JavaFlags(4)]
        public override string specific()
        {
            switch (getMinor())
            {
                case Sink:
                    return "... Missing sink";
                case Bounds:
                    return "... Bounds error";
                case Machine:
                    return "... State machine error";
                case Resolve:
                    return "... Error resolving state machine";
                case Mem:
                    return "... Mem error";
                case Stream:
                    return "... Stream op error";
                case Bitplane:
                    return "... Bitplane error";
                case VolOp:
                    return "... Volop error";
                case VolStream:
                    return "... Volume stream error";
                case VolPlane:
                    return "... Volume plane error";
                case FScalar:
                    return "... Non-uniform volume error";
                case VolNav:
                    return "... Navigation buffer is missing";
                case ConcurrentSlice:
                    return "... Concurrent slices have been passed from upstream";
                case NotEnoughSlices:
                    return "... Not enough slices to meet minimum request";
                default:
                    return "... Internal warning [" + java.lang.Integer.toString(getMinor()) + "]";
            }
        }
    }

    /// <summary>
    /// Fluent wrapper over a Proxy.Specific made from the owner's me(). Each pack appends through
    /// the inner object and returns this wrapper, so callers chain new Specific(this,
    /// type).pack(...) and end with send.
    /// </summary>
    [JavaFlags(34)]
    [InnerAttribute]
    class Specific
    {
        readonly Proxy.Specific inner;

        public Specific(
            Volume owner,
            int type
        )
        {
            inner = new Proxy.Specific(owner.me(), type);
        }

        public virtual void send() { inner.send(); }

        public virtual Volume.Specific pack(int value)
        {
            inner.pack(value);
            return this;
        }

        public virtual Volume.Specific pack(double value)
        {
            inner.pack(value);
            return this;
        }

        public virtual Volume.Specific pack(double[] value)
        {
            inner.pack(value);
            return this;
        }

        /// <summary>
        /// A point is written as mag, then opac. A null point writes two zeros, which lets the
        /// fixed 64-slot array be packed even when most slots are empty.
        /// </summary>
        public virtual Volume.Specific pack(OpacityModulationPoint value)
        {
            if (value != null)
            {
                pack(value.mag).pack(value.opac);
            }
            else
            {
                pack(0.0).pack(0.0);
            }
            return this;
        }

        /// <summary>
        /// Writes exactly OM_MAX_MAP_POINTS points whatever the map's npoints, so the array must
        /// hold at least 64 entries or indexing throws; arrays made by OpacityModulationMap always
        /// have 64.
        /// </summary>
        public virtual Volume.Specific pack(OpacityModulationPoint[] value)
        {
            int i;
            for (i = 0; i < Volume.OM_MAX_MAP_POINTS; i++)
            {
                pack(value[i]);
            }
            return this;
        }

        /// <summary>
        /// Writes the same npoints, begin, end and points layout that addOpacityModulationMap
        /// builds field by field; a null map throws here because its fields are read directly.
        /// </summary>
        public virtual Volume.Specific pack(OpacityModulationMap value)
        {
            pack(value.npoints)
            .pack(value.begin)
            .pack(value.end)
            .pack(value.points);
            return this;
        }

        [JavaThrownExceptions(@"1;java/lang/CloneNotSupportedException;")] [JavaFlags(4227077)] public virtual object MemberwiseClone() { ObjectImpl.clone(this); return base.MemberwiseClone(); }
        [JavaFlags(4227073)] public override string ToString() { return ObjectImpl.jloToString(this); }
    }

    [JavaFlags(41)]
    public class EmptyClippingPolicy
        :
            Ordinal
    {
        /// <summary>
        /// Each ordinal type keeps its own registry, which is passed to the Ordinal base. It is
        /// made before the instances below, which add themselves to it.
        /// </summary>
        static java.util.Vector ordinals = new java.util.Vector();

        public static readonly EmptyClippingPolicy None = new EmptyClippingPolicy("None");

        public static readonly EmptyClippingPolicy All = new EmptyClippingPolicy("All");

        /// <summary>
        /// Private, so other code cannot make instances with new; each static instance registers in
        /// ordinals through the base constructor as its initializer runs.
        /// </summary>
        EmptyClippingPolicy(
            string name
        ) : base(name, ordinals)
        {
        }

        [JavaThrownExceptions(@"1;java/lang/CloneNotSupportedException;")] [JavaFlags(4227077)] public override object MemberwiseClone() { ObjectImpl.clone(this); return base.MemberwiseClone(); }
    }

    [JavaFlags(41)]
    public class InterpolationPolicy
        :
            Ordinal
    {
        // The list is made before the instances below, which add themselves to it.
        static java.util.Vector ordinals = new java.util.Vector();

        public static readonly InterpolationPolicy None = new InterpolationPolicy("None");

        public static readonly InterpolationPolicy Linear = new InterpolationPolicy("Linear");

        public static readonly InterpolationPolicy FastLinear = new InterpolationPolicy("FastLinear");


        InterpolationPolicy(
            string name
        ) : base(name, ordinals)
        {
        }

        [JavaThrownExceptions(@"1;java/lang/CloneNotSupportedException;")] [JavaFlags(4227077)] public override object MemberwiseClone() { ObjectImpl.clone(this); return base.MemberwiseClone(); }
    }

    [JavaFlags(41)]
    public class GradientPolicy
        :
            Ordinal
    {
        // The list is made before the instances below, which add themselves to it.
        static java.util.Vector ordinals = new java.util.Vector();

        public static readonly GradientPolicy CentralDifference = new GradientPolicy("CentralDifference");

        public static readonly GradientPolicy PlanarSobel = new GradientPolicy("PlanarSobel");

        public static readonly GradientPolicy Sobel = new GradientPolicy("Sobel");

        /// <summary>
        /// Custom3x3x3 is the only policy for which setGradient sends the kernel length as its
        /// size.
        /// </summary>
        public static readonly GradientPolicy Custom3x3x3 = new GradientPolicy("Custom3x3x3");

        public static readonly GradientPolicy AdaptiveCentralDifference = new GradientPolicy("AdaptiveCentralDifference");

        public static readonly GradientPolicy AdaptiveSobel = new GradientPolicy("AdaptiveSobel");


        GradientPolicy(
            string name
        ) : base(name, ordinals)
        {
        }

        [JavaThrownExceptions(@"1;java/lang/CloneNotSupportedException;")] [JavaFlags(4227077)] public override object MemberwiseClone() { ObjectImpl.clone(this); return base.MemberwiseClone(); }
    }

    /// <summary>
    /// Mutable pair of doubles that Specific.pack writes as mag, then opac; the no-argument
    /// constructor leaves both at 0.0.
    /// </summary>
    [JavaFlags(57)]
    public sealed class OpacityModulationPoint
    {
        [JavaFlags(0)]
        public double mag;

        [JavaFlags(0)]
        public double opac;

        public OpacityModulationPoint()
        {
        }

        public OpacityModulationPoint(
            double mag,
            double opac
        )
        {
            this.mag = mag;
            this.opac = opac;
        }

        public void setMag(double mag) { this.mag = mag; }

        public void setOpacity(double opac) { this.opac = opac; }

        public double getMag() { return mag; }

        public double getOpacity() { return opac; }

        [JavaThrownExceptions(@"1;java/lang/CloneNotSupportedException;")] [JavaFlags(4227077)] public object MemberwiseClone() { ObjectImpl.clone(this); return base.MemberwiseClone(); }
        [JavaFlags(4227073)] public override string ToString() { return ObjectImpl.jloToString(this); }
    }

    /// <summary>
    /// A 64-slot point array plus a count. npoints says how many leading slots are in use, but
    /// packing always sends every slot.
    /// </summary>
    [JavaFlags(57)]
    public sealed class OpacityModulationMap
    {
        public int npoints;

        public int begin;

        public int end;

        public Volume.OpacityModulationPoint[] points;

        public OpacityModulationMap()
        {
            // A default map has npoints 0 and 64 null slots, so addOpacityModulationMap treats it
            // as empty.
            points = new OpacityModulationPoint[Volume.OM_MAX_MAP_POINTS];
        }

        public OpacityModulationMap(
            int begin,
            int end,
            OpacityModulationPoint[] points
        )
        {
            this.points = new OpacityModulationPoint[Volume.OM_MAX_MAP_POINTS];
            // More than 64 points throws IllegalArgumentException, and exactly 64 is accepted. The
            // point objects are shared rather than copied, so later changes to them show in the
            // map.
            if ((points.Length) > Volume.OM_MAX_MAP_POINTS) {
                throw new java.lang.IllegalArgumentException("number of points must be less " + java.lang.Integer.toString(Volume.OM_MAX_MAP_POINTS));
            }
            this.npoints = points.Length;
            this.begin = begin;
            this.end = end;
            for (int i = 0; (i) < (points.Length); i++)
            {
                this.points[i] = points[i];
            }
        }

        public OpacityModulationMap(
            int begin,
            int end,
            double[] points
        )
        {
            this.points = new OpacityModulationPoint[Volume.OM_MAX_MAP_POINTS];
            this.begin = begin;
            this.end = end;
            // Reads the doubles as (mag, opac) pairs and drops an odd trailing value. For example,
            // {0.1, 0.0, 0.5, 1.0, 0.9} gives 2 points, (0.1, 0.0) and (0.5, 1.0). Up to 129
            // doubles fit, since 129 / 2 = 64.
            int px = (points.Length) / 2;
            OpacityModulationPoint[] Apoints = new OpacityModulationPoint[px];
            for (int i = 0; (i) < Apoints.Length; i++)
            {
                Apoints[i] = new OpacityModulationPoint(points[i * 2], points[i * 2 + 1]);
            }
            this.setPoints(Apoints);
        }

        public void setPoints(OpacityModulationPoint[] points)
        {
            // Overwrites only the first points.Length slots, and slots past the new count keep
            // their earlier points. For example, setting 5 points and then 3 leaves slots 3 and 4
            // filled while npoints is 3, and all 64 slots are still packed on send.
            if ((points.Length) > Volume.OM_MAX_MAP_POINTS) {
                throw new java.lang.IllegalArgumentException("number of points must be less " + java.lang.Integer.toString(Volume.OM_MAX_MAP_POINTS));
            }
            this.npoints = points.Length;
            for (int i = 0; (i) < (points.Length); i++)
            {
                this.points[i] = points[i];
            }
        }

        public void setBegin(int begin) { this.begin = begin; }

        public void setEnd(int end) { this.end = end; }

        /// <summary>
        /// Returns the internal 64-slot array itself, so writes through it change the map without
        /// updating npoints.
        /// </summary>
        public OpacityModulationPoint[] getPoints() { return points; }

        public int getBegin() { return begin; }

        public int getEnd() { return end; }

        [JavaThrownExceptions(@"1;java/lang/CloneNotSupportedException;")] [JavaFlags(4227077)] public object MemberwiseClone() { ObjectImpl.clone(this); return base.MemberwiseClone(); }
        [JavaFlags(4227073)] public override string ToString() { return ObjectImpl.jloToString(this); }
    }
}

} // namespace lornevia.toolkit.imaging
