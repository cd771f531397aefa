/*
 * Decides whether a node matches by testing the tag 0x80016 value of the node returned by
 * DataModelUtil.getImageFromImage for a fixed prefix. It then requires the series found from the
 * same node to hold "CT" under tag 0x80060; a missing value fails.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.application.data.utilities;
using lornevia.data;
using lornevia.data.model;
namespace lornevia.application.data.matchers
{
	/// <summary>
	/// Check a DataNode and it's parent to see if it's an CT image sop class AND Series. 
	/// </summary>
	public class DataMatcherCTAll : DataScope.Matcher
	{
		public virtual bool isMatch(DataNode node)
		{
			DataNode image = DataModelUtil.getImageFromImage(node);
			if ((image != null) && image.contains(0x80016))
			{
				System.String sopClassUid = image.getStringAt(0x80016, 0, null);
				// This is a prefix test, so a value that extends the string, such as one ending
				// ".2.1", also passes.
				if ((sopClassUid != null) && (StringImpl.length(sopClassUid) >= StringImpl.length("1.2.840.10008.5.1.4.1.1.2")) && StringImpl.startsWith(sopClassUid, "1.2.840.10008.5.1.4.1.1.2"))
				{
					DataNode series = DataModelUtil.getSeriesFromImage(node);
					if (StringImpl.equalsIgnoreCase(series.getStringAt(0x80060, 0, ""), "CT"))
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
	} // end DataMatcherCTAll
}
