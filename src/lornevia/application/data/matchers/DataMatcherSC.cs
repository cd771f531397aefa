using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.application.data.utilities;
using lornevia.data;
using lornevia.data.model;
namespace lornevia.application.data.matchers
{
	/// <summary>
	/// Check a DataNode and it's parent to see if it'a an SC image sop class. 
	/// </summary>
	public class DataMatcherSC : DataScope.Matcher
	{
		/// <summary>
		/// This method will check to see if a node, or the node's PARENT,
		/// is a for of SC (7.x.x.x).
		/// </summary>
		public virtual bool isMatch(DataNode node)
		{
			// The node is first resolved to its image node, and a null result means no match.
			DataNode image = DataModelUtil.getImageFromImage(node);
			if ((image != null) && image.contains(0x80016))
			{
				System.String sopClassUid = image.getStringAt(0x80016, 0, null);
				if ((sopClassUid != null) && (StringImpl.length(sopClassUid) >= StringImpl.length("1.2.840.10008.5.1.4.1.1.7")) && StringImpl.startsWith(sopClassUid, "1.2.840.10008.5.1.4.1.1.7"))
				{
					return true;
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
	} // end DataMatcherSC
}
