/*
 * Binds data sets named "volume:FuzzyRegionGrowClip" to a FuzzyRegionGrowClip. It reuses the
 * BinaryClipping aspect sensors and declares no attribute sensors of its own. Series changes go
 * through the base class first and are then reported to the clip.
 */
namespace lornevia.imaging.volume
{
	
	using DataSet = lornevia.data.model.DataSet;
	using BinaryVolume = lornevia.toolkit.imaging.BinaryVolume;
	using Extruder = lornevia.toolkit.imaging.Extruder;
	using Volume = lornevia.toolkit.imaging.Volume;
	using RegionVolume = lornevia.toolkit.imaging.Topology.RegionVolume;
	
	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class FuzzyRegionGrowClipping : BinaryClipping
	{
	    [com.ms.vjsharp.cor.JavaFlags(24)]
	    public new const string hostName = "volume:FuzzyRegionGrowClip";
	    [com.ms.vjsharp.cor.JavaFlags(24)]
	    public static readonly int[] attributeSensors = new int[0];
		
	    public FuzzyRegionGrowClipping(DataSet host, VolumeContext factory):base(host, factory, attributeSensors)
	    {
	        this.clip = new FuzzyRegionGrowClip(this);
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public override  int[] getAspectSensors()
	    {
			return BinaryClipping.aspectSensors;
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public override  int[] getAttributeSensors()
	    {
			return attributeSensors;
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public override  string getHostName()
	    {
			return hostName;
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public override  Series series()
	    {
			// Adds nothing to the base behaviour.
			return base.series();
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public override  void setSeries(Series series)
	    {
			base.setSeries(series);
			// The clip hears of the new series only after the base has stored it, and only when a
			// clip exists. While clip is null, the call just updates the base.
			if (this.clip != null)
	        {
				((FuzzyRegionGrowClip) this.clip).newSeries();
	        }
	    }
	}
}
