/*
 * Binds data sets named "volume:ExtrusionClip" to an ExtrusionClip that does the extrusion work.
 * It declares no attribute sensors of its own and reuses the BinaryClipping aspect sensors.
 */
namespace lornevia.imaging.volume
{
	
	using DataSet = lornevia.data.model.DataSet;
	
	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class ExtrusionClipping : BinaryClipping
	{
	    [com.ms.vjsharp.cor.JavaFlags(24)]
	    public new const string hostName = "volume:ExtrusionClip";
	    [com.ms.vjsharp.cor.JavaFlags(24)]
	    public static readonly int[] attributeSensors = new int[0];
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public ExtrusionClipping(DataSet host, VolumeContext factory):base(host, factory, attributeSensors)
	    {
	        this.clip = new ExtrusionClip(this);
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
	}
}
