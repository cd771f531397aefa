using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.data.model;
using lornevia.util;
using StringBuffer = java.lang.StringBuffer;

namespace lornevia.data {
	/// <summary>
	/// This class holds the tags and names of the configuration attributes of the infoset.
	///
	/// Names of these attributes use prefix, 'config'.
	///
	/// For example, the Scope entry is named 'config:scope' .
	/// </summary>
	public class Config {
		/// <summary>
		/// Fixed tags run consecutively from name to soprefs, then continue from activation after a
		/// gap. Tag values must stay unique.
		/// </summary>
		public const int name = 1074221056;

		public const int index = 1074221057;

		public const int klass = 1074221058;

		public const int instance = 1074221059;

		public const int value = 1074221060;

		public const int status = 1074221061;

		public const int element = 1074221062;

		public const int property = 1074221063;

		public const int set = 1074221064;

		public const int port = 1074221065;

		public const int pin = 1074221066;

		public const int point = 1074221067;

		public const int cell = 1074221068;

		public const int color = 1074221069;

		public const int font = 1074221070;

		public const int label = 1074221071;

		public const int cursor = 1074221072;

		public const int description = 1074221073;

		public const int _int = 1074221074;

		public const int _ints = 1074221075;

		public const int _float = 1074221076;

		public const int _floats = 1074221077;

		public const int _double = 1074221078;

		public const int _doubles = 1074221079;

		public const int _default = 1074221080;

		public const int parameter = 1074221081;

		public const int sopref = 1074221082;

		public const int soprefs = 1074221083;

		public const int activation = 1074221088;

		public const int textValue = 1074221089;

		public const int path = 1074221090;

		public const int policy = 1074221091;

		/// <summary>
		/// Static readonly names and tags below are filled when the class is initialized (the tags
		/// from the config infoset); init() has an empty body, so calling it only makes sure that
		/// initialization has run.
		/// </summary>
		public static readonly string Element = _name("Element");

		public static readonly string Property = _name("Property");

		public static readonly string Parameter = _name("Parameter");

		public static readonly string Set = _name("Set");

		public static readonly string Activation = _name("Activation");

		public static readonly string Protocol = _name("Protocol");

		public static readonly string Node = _name("Node");

		private static readonly Infoset _infoset = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix());

		/// <summary>
		/// tag of global/container/instance variables from infoset
		/// </summary>
		public static readonly int scope = tag("scope");

		public static readonly int format = tag("format");

		/// <summary>
		/// tag of identity variable from infoset
		/// </summary>
		public static readonly int identity = tag("identity");

		/// <summary>
		/// tag of a string from infoset
		/// </summary>
		public static readonly int @string = tag("string");

		/// <summary>
		/// tag of strings array from infoset
		/// </summary>
		public static readonly int strings = tag("strings");

		private Config() {
		}

		/// <summary>
		/// Builds the prefixed attribute name, e.g. "scope" gives "config:scope".
		/// </summary>
		private static string _name(string s) {
			return (new StringBuffer()).append("config:").append(s).ToString();
		}

		public static void init() {
		}

		/// <summary>
		/// Prepared for generic DataEntity implementors.
		/// </summary>
		public static string prefix() {
			return "config";
		}

		/// <summary>
		/// Looks the tag up in the infoset by name; a name the infoset does not define leaves
		/// nothing to read the tag from.
		/// </summary>
		private static int tag(string name) {
			return Config._infoset.getAttributeDefinition(name).getTag();
		}

		[JavaFlags(41)]
		public class Scope : IntEnum {
			/// <summary>
			/// DICOM config element exists at global level.
			/// </summary>
			public static readonly Scope Global = new Scope("Global", 0);

			/// <summary>
			/// DICOM config element exists at container level.
			/// </summary>
			public static readonly Scope Container = new Scope("Container", 1);

			/// <summary>
			/// DICOM config element exists in instance level.
			/// </summary>
			public static readonly Scope Instance = new Scope("Instance", 2);

			private static readonly Scope[] _all = new Scope[]{Global, Container, Instance};

			[JavaFlags(4)]
			public Scope(string name, int value) : base(name, value) {
			}

			/// <summary>
			/// Both lookups search only the values held in _all.
			/// </summary>
			public static Scope parse(string name) {
				return (Scope)IntEnum.parse(Scope._all, name);
			}

			public static Scope fromValue(int value) {
				return (Scope)IntEnum.fromValue(Scope._all, value);
			}
		}
	}
}
