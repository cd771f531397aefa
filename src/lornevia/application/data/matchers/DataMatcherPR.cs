/*
 * Matches a node whose own value under tag 0x80016 begins with a fixed prefix and whose series,
 * found through DataModelUtil.getSeriesFromImage, holds "PR" under tag 0x80060. A null node yields
 * false.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.application.data.utilities;
using lornevia.data;
using lornevia.data.model;
namespace lornevia.application.data.matchers
{
	/// <summary>
	/// Check a DataNode and it's parent to see if it'a a presentation state sop class. 
	/// </summary>
	public class DataMatcherPR : DataScope.Matcher
	{
		public virtual bool isMatch(DataNode ps)
		{
			if ((ps != null) && ps.contains(0x80016))
			{
				System.String sopClassUid = ps.getStringAt(0x80016, 0, null);
				if ((sopClassUid != null) && (StringImpl.length(sopClassUid) >= StringImpl.length("1.2.840.10008.5.1.4.1.1.11.1")) && StringImpl.startsWith(sopClassUid, "1.2.840.10008.5.1.4.1.1.11.1"))
				{
					DataNode series = DataModelUtil.getSeriesFromImage(ps);
					// The comparison ignores case, so "pr" also matches; a missing 0x80060 value
					// reads as an empty string and fails.
					if (StringImpl.equalsIgnoreCase(series.getStringAt(0x80060, 0, ""), "PR"))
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
	} // end DataMatcherPR
}
