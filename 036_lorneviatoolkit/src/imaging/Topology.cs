using System;
namespace lornevia.toolkit.imaging
{
	/// <summary>
	/// Holder type for the exporter interfaces that define which proxies may feed which inputs.
	/// </summary>
	public class Topology
	{
		public Topology()
		{
		}
		
		public new virtual Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			Object clone = base.MemberwiseClone();
			return clone;
		}
		
		public override String ToString()
		{
			String str = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			return str;
		}
	}
}
