/*
 * Binds a WedgeClip to its host data set and lists the host attributes and aspects it watches.
 * These tags and slots are the ones WedgeClip listens on and fills. The type constants match the
 * strings its orientation listener compares.
 */
using com.ms.vjsharp;
using lornevia.data.model;

namespace lornevia.imaging.volume
{
	public class WedgeClipping : Clipping
	{
		public WedgeClipping(DataSet host, VolumeContext factory)
			: base(host, factory, aspectSensors, attributeSensors)
		{
			clip = new WedgeClip(this);
		}

		public override int[] getAspectSensors()
		{
			return aspectSensors;
		}

		public override int[] getAttributeSensors()
		{
			return attributeSensors;
		}

		public override string getHostName()
		{
			return hostName;
		}

		public const string hostName = "volume:WedgeClip";

		public const string WedgeType = "WEDGE";

		public const string ObliqueType = "OBLIQUE";

		public static readonly int[] attributeSensors = new int[] { 537350723, 537350724, 537350725, 537350726 };

		public static readonly int[] aspectSensors = new int[] { 5, 6 };
	}
}
