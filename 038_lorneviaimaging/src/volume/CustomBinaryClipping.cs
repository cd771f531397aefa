using System;
using lornevia.data.model;

namespace lornevia.imaging.volume
{
public class CustomBinaryClipping : BinaryClipping
{
    /// <summary>
    /// Only changes to these two attributes are watched. The base constructor receives this same
    /// array.
    /// </summary>
    public static readonly int[] attributeSensors = new int[] {
        INDEXES.BINARY_CLIP_POLICY, INDEXES.BINARY_CLIP_THRESHOLD };
    public const string hostName = "volume:CustomBinaryClip";

    public CustomBinaryClipping(DataSet host, VolumeContext factory)
        : base(host, factory, attributeSensors)
    {
        // Created after the base constructor has finished, so the clip sees a fully built
        // clipping.
        clip = new CustomBinaryClip(this);
    }

    /// <summary>
    /// Aspect sensors are inherited unchanged; only the attribute sensors and the host name differ
    /// from BinaryClipping.
    /// </summary>
    public override int[] getAspectSensors()
    {
        int[] var_getAspectSensors = BinaryClipping.aspectSensors;
        return var_getAspectSensors;
    }

    public override int[] getAttributeSensors()
    {
        int[] var_getAttributeSensors = attributeSensors;
        return var_getAttributeSensors;
    }

    public override String getHostName()
    {
        String var_getHostName = hostName;
        return var_getHostName;
    }
}
}
