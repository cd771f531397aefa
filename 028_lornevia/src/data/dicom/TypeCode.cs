namespace lornevia.data.dicom
{
	/// <summary>
	/// The data-model type codes (lornevia.data.model.TypeCode) under the names the value
	/// representations use, so a VR's type code is the type of the attribute that holds its value.
	/// Long marks a VR whose value is a list of any length (the array flag); Bytes are held as
	/// bulk data.
	/// </summary>
	public sealed class TypeCode
	{
		public const int None = lornevia.data.model.TypeCode.None;
		public const int Short = lornevia.data.model.TypeCode.Int16;
		public const int Int = lornevia.data.model.TypeCode.Int32;
		public const int Tag = lornevia.data.model.TypeCode.UInt32;
		public const int Float = lornevia.data.model.TypeCode.Float;
		public const int Double = lornevia.data.model.TypeCode.Double;
		public const int String = lornevia.data.model.TypeCode.String;
		public const int Sequence = lornevia.data.model.TypeCode.Dataset;
		public const int Bulk = lornevia.data.model.TypeCode.Bulk;
		public const int Bytes = lornevia.data.model.TypeCode.Bulk;
		public const int Long = lornevia.data.model.TypeCode.Array;

		private TypeCode()
		{
		}
	}
}
