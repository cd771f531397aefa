namespace lornevia.data.model
{
	/// <summary>
	/// Defines a private attribute in the current infospace by its tag, when nothing defines it
	/// yet, keeping the tag's own group (its block is not moved to another group). The attribute
	/// holds one value: a 16-bit integer (kind 2, a flag), a 32-bit integer (kind 5) or a string
	/// (kind 17), as the users of the tags that MirrorExtensions defines read them; it is required
	/// in DICOM types 1 and 2 and optional in type 3.
	/// </summary>
	public sealed class Define
	{
		private Define()
		{
		}

		public static void define(int tag, int type, int kind)
		{
			Infoset infoset = lornevia.core.ContextBroker.infospace().getInfosetByPrefix("base");
			lock (infoset)
			{
				if (infoset.getInfospace().getAttributeDefinition(tag) != null)
				{
					return;
				}
				int typeCode = kind == 2 ? TypeCode.Int16 : kind == 5 ? TypeCode.Int32 : kind == 17 ? TypeCode.String : TypeCode.None;
				if (typeCode == TypeCode.None)
				{
					throw new java.lang.IllegalArgumentException("Unknown kind " + kind + ".");
				}
				infoset.getPrivateGroupDefinition(tag, PrivateGroupDefinition.UNKNOWN_CREATOR, true, true);
				infoset.addAttributeDefinition(null, tag, typeCode, type == 3 ? 0 : 1, 1);
				infoset.reconfigure();
			}
		}
	}
}
