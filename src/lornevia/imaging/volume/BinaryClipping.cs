/*
 * Base for binary clippings: fixes their aspect sensors to 2 and 3 and passes each subclass's
 * attribute sensors through.
 */
using lornevia.data.model;

namespace lornevia.imaging.volume
{
    public abstract class BinaryClipping : Clipping
    {
        public static readonly int[] aspectSensors = new int[] { 2, 3 };

        public BinaryClipping(DataSet host, VolumeContext factory, int[] attributeSensors)
            : base(host, factory, aspectSensors, attributeSensors)
        {
        }
    }
}
