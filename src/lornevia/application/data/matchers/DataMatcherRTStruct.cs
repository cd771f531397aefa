/*
 * Matches a node whose own value under tag 0x80016 starts with a fixed prefix and whose series,
 * looked up with DataModelUtil.getSeriesFromImage, holds "RTSTRUCT" under tag 0x80060. Unlike the
 * CT matcher, this tests the node itself.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.application.data.utilities;
using lornevia.data;
using lornevia.data.model;
namespace lornevia.application.data.matchers
{
	/// <summary>
	/// Check a DataNode and it's parent to see if it'a an RTStruct image sop class. 
	/// </summary>
	public class DataMatcherRTStruct : DataScope.Matcher
	{
		public virtual bool isMatch(DataNode rtstruct)
		{
			if ((rtstruct != null) && rtstruct.contains(0x80016))
			{
				System.String sopClassUid = rtstruct.getStringAt(0x80016, 0, null);
				// Only a prefix is required, so longer values that begin with this string also
				// pass.
				if ((sopClassUid != null) && (StringImpl.length(sopClassUid) >= StringImpl.length("1.2.840.10008.5.1.4.1.1.481.3")) && StringImpl.startsWith(sopClassUid, "1.2.840.10008.5.1.4.1.1.481.3"))
				{
					DataNode series = DataModelUtil.getSeriesFromImage(rtstruct);
					if (StringImpl.equalsIgnoreCase(series.getStringAt(0x80060, 0, ""), "RTSTRUCT"))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		public override System.String ToString()
		{
			string text = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			return text;
		}
	} // end DataMatcherRTStruct
}
