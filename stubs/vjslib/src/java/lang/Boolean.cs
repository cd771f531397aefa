// Stand-in for the J# runtime (vjslib): java.lang.Boolean, the box of a boolean ("true"/"false" as Java spells them).
namespace java.lang
{
    [global::System.Serializable]
    public sealed class Boolean
    {
        public static readonly Boolean TRUE = new Boolean(true);
        public static readonly Boolean FALSE = new Boolean(false);
        public static readonly Class TYPE = Class.FromType(typeof(bool));

        private readonly bool value;

        public Boolean(bool value)
        {
            this.value = value;
        }

        public Boolean(string s)
        {
            value = toBoolean(s);
        }

        public bool booleanValue()
        {
            return value;
        }

        public static Boolean valueOf(bool b)
        {
            return b ? TRUE : FALSE;
        }

        /// <summary>TRUE for "true" in any case, FALSE for anything else (null too).</summary>
        public static Boolean valueOf(string s)
        {
            return toBoolean(s) ? TRUE : FALSE;
        }

        public static bool parseBoolean(string s)
        {
            return toBoolean(s);
        }

        /// <summary>True when the system property of that name is "true" in any case.</summary>
        public static bool getBoolean(string name)
        {
            return toBoolean(System.getProperty(name));
        }

        public static string toString(bool b)
        {
            return b ? "true" : "false";
        }

        private static bool toBoolean(string s)
        {
            return s != null && string.Equals(s, "true", global::System.StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            Boolean other = obj as Boolean;
            return other != null && other.value == value;
        }

        public override int GetHashCode()
        {
            return value ? 1231 : 1237;
        }

        public override string ToString()
        {
            return toString(value);
        }
    }
}
