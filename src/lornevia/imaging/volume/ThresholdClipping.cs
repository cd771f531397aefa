/*
 * Threshold-based binary clipping that registers its own host name and attribute sensors but
 * reuses the aspect sensors of BinaryClipping. A ThresholdClip built in the constructor does the
 * clipping, and setSeries tells it about each new series after the base class has stored it.
 */
using System;

using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit.imaging;

namespace lornevia.imaging.volume
{
    public class ThresholdClipping : BinaryClipping
    {
        new public const String hostName = "volume:ThresholdClip";
        /// <summary>
        /// The same array goes to the base constructor and is returned by getAttributeSensors, so
        /// both use one set of keys.
        /// </summary>
        readonly new public static int[] attributeSensors = new int[] { 537350864, 537350865 };

        public ThresholdClipping(DataSet host, VolumeContext factory)
            : base(host, factory, attributeSensors)
        {
            clip = new ThresholdClip(this);
        }

        public override int[] getAspectSensors()
        {
            return BinaryClipping.aspectSensors;
        }

        public override int[] getAttributeSensors()
        {
            return ThresholdClipping.attributeSensors;
        }

        public override String getHostName()
        {
            return ThresholdClipping.hostName;
        }

        public override Series series()
        {
           
            return base.series();
        }

        public override void setSeries(Series series)
        {
            base.setSeries(series);
            // newSeries runs after base.setSeries, so the clip already sees the new series.
            if (this.clip != null)
            {
                ((ThresholdClip)this.clip).newSeries();
            }
        }
    }
}
