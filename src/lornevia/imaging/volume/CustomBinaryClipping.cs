using System;
using lornevia.data.model;

namespace lornevia.imaging.volume
{
public class CustomBinaryClipping : BinaryClipping
{
    /// <summary>
    /// No attribute of its own is watched: the clip follows the binary volume set on aspect 2. The
    /// base constructor receives this same array.
    /// </summary>
    public static readonly int[] attributeSensors = new int[0];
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
        return BinaryClipping.aspectSensors;
    }

    public override int[] getAttributeSensors()
    {
        return attributeSensors;
    }

    public override String getHostName()
    {
        return hostName;
    }
}
}
