/*
 * Base for measurable 3D aspects that reach their series through the aspect bound on the same host
 * under the render context. They expose the stack, stored value range, scale and binary region of
 * that series. Each stack accessor has a fallback (null, 1f or an empty volume) for when no series
 * is found. replaceChild swaps one child for another in the parent graph and unbinds the child it
 * removes.
 */
namespace lornevia.imaging.volume
{

using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;
using lornevia.toolkit.utility;
using lornevia.data.model;
using lornevia.core;

using com.ms.vjsharp.cor;

[JavaFlags(1056)]
[JavaInterfaces("1;lornevia/imaging/volume/Measurable3D;")]
public abstract class MeasurableAspect : ImagingAspect3D, Measurable3D
{

    public abstract BinaryVolumeExporter getBinaryVolume();

    [JavaFlags(4)]
    public MeasurableAspect(DataSet host, MeasurableVolumeContext factory)
    : base(host, factory)
    {
    }

    [JavaFlags(4)]
    public virtual ContextAspectFactory renderContext()
    {
        // The render context is fetched by key from this aspect's factory; an entry of another
        // type makes the cast throw.
        return (ContextAspectFactory)factory().get("measurablevolume.volumecontext");
    }

    [JavaFlags(20)]
    public BinaryVolumeExporter createEmptyBinaryVolume()
    {
        BinaryVolume emptyVolume = BinaryVolume.newInstance(connection());
        // The volume starts as a zero-size box at the origin. When a series exists, it also copies
        // the two vectors of the stack region. getStackRegion calls this method only when series()
        // is null, so this branch does not recurse.
        emptyVolume.setBoundingBox(new Extents(new Vector(0, 0, 0), new Vector(0, 0, 0)));
        if (series() != null)
        {
            Vector[] vec = ((BinaryVolume)this.getStackRegion()).getVector();
            emptyVolume.setVector(vec[0], vec[1]);
        }
        return emptyVolume;
    }

    [JavaFlags(4)]
    public virtual MeasurableAspect replaceChild(
        MeasurableAspect newChild,
        MeasurableAspect oldChild
    )
    {
        // Passing the same reference twice does nothing. Otherwise the old child is detached and
        // unbound before the new one is attached, and either child may be null.
        if (oldChild != newChild)
        {
            if (oldChild != null)
            {
                oldChild.removeParent(this);
                oldChild.unbind();
            }
            if (newChild != null)
            {
                newChild.addParent(this);
            }
        }

        return newChild;
    }

    [JavaFlags(0)]
    public override Series series()
    {
        // The lookup under the render context can find no aspect; in that case series() reports
        // null and every accessor below falls back.
        ImagingAspect3D i5d = (ImagingAspect3D)ImagingAspect.seek(host(), renderContext());

        if (i5d != null)
            return i5d.series();

        return null;
    }

    public virtual StackExporter getStack()
    {
        Series s = series();
        if (s != null)
            return s.stack();

        return null;
    }

    public virtual int[] getStackValueRange()
    {
        Series s = series();
        if (s != null && s.pixelRescale() != null)
            return new int[] {
                       s.pixelRescale().minStoredValue(),
                       s.pixelRescale().maxStoredValue()
                   };

        return null;
    }

    public virtual float getStackScale()
    {
        Series s = series();
        if (s != null && s.pixelRescale() != null)
            return s.pixelRescale().scale();

        return 1f;
    }

    public virtual BinaryVolumeExporter getStackRegion()
    {
        Series s = series();
        if (s != null)
        {
            // The series' host is bound through this aspect's factory to reach its measurable form
            // and that form's binary volume.
            MeasurableSeries ms = (MeasurableSeries)factory().bind(s.host());
            return ms.getBinaryVolume();
        }
        else
        {
            return createEmptyBinaryVolume();
        }
    }
}
}
