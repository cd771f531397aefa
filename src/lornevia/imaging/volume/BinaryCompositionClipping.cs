/*
 * Describes composition clips: it names their host, lists the four attributes the clip reacts to
 * and creates a BinaryCompositionClip on construction. Setting a series also pushes it to every
 * child.
 */
using java.util;
using lornevia.data.model;

namespace lornevia.imaging.volume
{
    public class BinaryCompositionClipping : BinaryClipping
    {
        public const string hostName = "volume:BinaryCompositionClip";

        /// <summary>
        /// Ids for operand A, operand B, operation and bounds, matching the listeners that
        /// BinaryCompositionClip registers.
        /// </summary>
        public static readonly int[] attributeSensors = new int[] { 537350800, 537350801, 537350802, 537350803 };

        public BinaryCompositionClipping(DataSet host, VolumeContext factory)
            : base(host, factory, attributeSensors)
        {
            this.clip = new BinaryCompositionClip(this);
        }

        public override int[] getAspectSensors()
        {
            return BinaryClipping.aspectSensors;
        }

        public override int[] getAttributeSensors()
        {
            return attributeSensors;
        }

        public override string getHostName()
        {
            return hostName;
        }

        public override void setSeries(Series series)
        {
            base.setSeries(series);
            // Every child is cast to Clipping, so a child of any other type makes this throw.
            Iterator children = java.util.Arrays.asList(this.getChildren()).iterator();
            while(children.hasNext())
            {
                ImagingAspect child = (ImagingAspect)children.next();
                ((Clipping)child).setSeries(series);
            }
        }
    }
}
