/*
 * Declares the clipping for volume:BoxClip hosts. It watches attribute 537350725 and aspect
 * sensors 0 and 1, and it creates its BoxClip during construction.
 */
using System;
using java.util;
using lornevia.data.model;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using com.ms.vjsharp.lang;

namespace lornevia.imaging.volume
{
	public class BoxClipping: Clipping
	{
		public const String hostName = "volume:BoxClip";

		public static readonly int[] attributeSensors = new int[] { 537350725 };

		public static readonly int[] aspectSensors = new int[] { 0, 1 };

		public BoxClipping(DataSet host, VolumeContext factory): base(host, factory, aspectSensors, attributeSensors)
		{
			// The base constructor has already run here, so BoxClip receives a clipping whose
			// factory and host are set.
			this.clip = new BoxClip(this);
			return;
		}

		public override int[] getAspectSensors()
		{
			return aspectSensors;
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
