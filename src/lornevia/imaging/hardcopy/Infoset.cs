namespace lornevia.imaging.hardcopy
{
	public class Infoset
	{
		/// <summary>
		/// Holds the node names and content-type identifiers for the two hardcopy sheet kinds an
		/// infoset configuration file can define.
		/// </summary>
		public sealed class Model
		{
			/// <summary>
			/// Node name for each hardcopy sheet definition owned by an infoset
			/// configuration file.
			/// </summary>
			public const string HardcopySheet = "sheet:hardcopySheet";

			/// <summary>
			/// Identifier for an element with HardCopySheet content type.
			/// </summary>
			public static readonly int hardcopySheet;

			/// <summary>
			/// Node name for each file hardcopy sheet definition owned by an infoset
			/// configuration file.
			/// </summary>
			public const string FileSystemSheet = "sheet:fileSystemSheet";

			/// <summary>
			/// Identifier for an element with FileSystemSheet content type.
			/// </summary>
			public static readonly int filesystemSheet;

			public Model()
			{
			}
		}

		public static readonly lornevia.data.model.Infoset instance;

		/// <summary>
		/// Namespace prefix shared by the sheet node names, which both begin with "sheet:".
		/// </summary>
		public static string prefix()
		{
			return "sheet";
		}

		public static void init()
		{
		}

		public Infoset()
		{
		}
	}
}
