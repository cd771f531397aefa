namespace lornevia.data.model
{
	/// <summary>
	/// Names of the data sets that model classes describe.
	/// </summary>
	public sealed class Model
	{
		/// <summary>
		/// The qualified name of the data set a (nested) model class describes: the prefix of the
		/// Infoset class beside the outermost class, then the model class's own name; for
		/// HotSpotValue.Model.Group, "hotspotvalue:Group".
		/// </summary>
		public static string Name(java.lang.Class klass)
		{
			System.Type type = java.lang.Class.ToType(klass);
			System.Type outer = type;
			while (outer.DeclaringType != null)
			{
				outer = outer.DeclaringType;
			}
			System.Type infoset = outer.GetNestedType("Infoset");
			System.Reflection.FieldInfo prefix = infoset == null ? null : infoset.GetField("prefix");
			string name = prefix == null ? outer.Name.ToLower() : (string) prefix.GetValue(null);
			return name + ":" + type.Name;
		}
	}
}
