/*
 * Builds a three-stage rendering chain on one connection: a StackInterpolator feeds a Volume as
 * its slice stack, and that Volume feeds a Multiclassifier, which output() and mclvol() hand to
 * consumers. The agile flag chosen at construction sets delta priority 1 and resample ratio _21 on
 * the stages, against -2 and _11 otherwise. The gradient and interpolation settings are the same
 * in both modes. dispose() tears the chain down once, after which the accessors return null.
 */
using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;

namespace lornevia.imaging.volume
{
public class ComputedDataPipe : DataPipe
{
    private StackInterpolator interpolator;
    private lornevia.toolkit.imaging.Volume volumeData;
    private Multiclassifier classifier;
    private bool agile;
    private bool disposed;

    /// <summary>
    /// Unhooks each stage from its neighbours downstream-first (classifier, then volume, then
    /// interpolator) and drops each reference. The disposed flag makes repeat calls do nothing.
    /// </summary>
    public virtual void dispose()
    {
        if (!disposed)
        {
            disposed = true;

            classifier.addInput(null);
            classifier.removeAll();
            classifier = null;

            volumeData.addSlicestack(null);
            volumeData.addPixelValueTransformer(null);
            volumeData.addConstraint(null);
            volumeData.addBinaryVolume(null);
            volumeData.addVisibilityFilter(null);
            volumeData = null;

            interpolator.addInput((StackExporter)null);
            interpolator.addInput((BinaryVolumeExporter)null);
            interpolator.addInput((ConstraintExporter)null);
            interpolator.addInput((PixelTableExporter)null);
            interpolator = null;
        }
    }

    public ComputedDataPipe(ImagingConnection connection, bool agile)
    {
        disposed = false;
        this.agile = agile;

        // Each stage is created before the next one receives it as input, so the classifier's
        // input is an already wired volume.
        interpolator = StackInterpolator.newInstance(connection);
        interpolator.setInteractivity(0.0);

        volumeData = lornevia.toolkit.imaging.Volume.newInstance(connection);
        volumeData.setEmptyClippingPolicy(lornevia.toolkit.imaging.Volume.EmptyClippingPolicy.All);
        volumeData.addSlicestack(interpolator);

        classifier = Multiclassifier.newInstance(connection);
        classifier.setOperation(Multiclassifier.OperationPolicy.MaximumOpacityAverageColour);
        classifier.addInput(volumeData);

        if (agile)
        {
            interpolator.setDeltaPriority(1);
            interpolator.setResampleRatio(StackInterpolator.ResampleRatio._21);
            interpolator.setInterpolationPolicy(StackInterpolator.InterpolationPolicy.LinearNone);

            volumeData.setDeltaPriority(1);
            volumeData.setGradient(lornevia.toolkit.imaging.Volume.GradientPolicy.CentralDifference, null);
            volumeData.setInterpolationPolicy(lornevia.toolkit.imaging.Volume.InterpolationPolicy.FastLinear);

            classifier.setDeltaPriority(1);
        }
        else
        {
            interpolator.setDeltaPriority(-2);
            interpolator.setResampleRatio(StackInterpolator.ResampleRatio._11);
            interpolator.setInterpolationPolicy(StackInterpolator.InterpolationPolicy.LinearNone);

            volumeData.setDeltaPriority(-2);
            volumeData.setGradient(lornevia.toolkit.imaging.Volume.GradientPolicy.CentralDifference, null);
            volumeData.setInterpolationPolicy(lornevia.toolkit.imaging.Volume.InterpolationPolicy.FastLinear);

            classifier.setDeltaPriority(-2);
        }
    }

    public virtual bool isAgile()
    {
        return agile;
    }

    public override lornevia.toolkit.imaging.Volume vol()
    {
        return volumeData;
    }

    public virtual StackInterpolator sinterp()
    {
        return interpolator;
    }

    public override Multiclassifier mclvol()
    {
        return classifier;
    }

    /// <summary>
    /// Returns the same object as mclvol(), typed as a VolumeExporter for callers that only need
    /// the end of the chain.
    /// </summary>
    public override VolumeExporter output()
    {
        return classifier;
    }
}
}
