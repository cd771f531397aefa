/*
 * Configures a binary clipping that uses a region-grow clip, handing its own attribute sensor list
 * to the base constructor. After a new series is stored, the clip is notified through newSeries.
 */
namespace lornevia.imaging.volume
{
	using System;

	using ds = lornevia.data.model.DataSet;

	public class BinaryRegionGrowClipping : BinaryClipping
	{
		public BinaryRegionGrowClipping(ds host, VolumeContext factory) : base(host, factory, attributeSensors)
		{
			// The clip is assigned only after the base constructor returns, so setSeries checks
			// for null before notifying it.
			clip = new BinaryRegionGrowClip(this);
		}

		public override int[] getAspectSensors()
		{
			return BinaryClipping.aspectSensors;
		}

		public override int[] getAttributeSensors()
		{
			return attributeSensors;
		}

		public override System.String getHostName()
		{
			return hostName;
		}

		public override Series series()
		{
			return base.series();
		}

		public override void setSeries(Series series)
		{
			base.setSeries(series);
			if (clip != null)
			{
				((BinaryRegionGrowClip) clip).newSeries();
			}
		}

		public const System.String hostName = "volume:BinaryRegionGrowClip";
		public static readonly int[] attributeSensors = new int[]{537350880, 537350881, 537350882, 537350883, 537350884, 537350885, 537350886, 537350887};
	}
}
