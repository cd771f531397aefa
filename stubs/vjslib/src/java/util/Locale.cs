// Stand-in for the J# runtime (vjslib): java.util.Locale, a language, country and variant ("en_US"), with the
// process-wide default (from the current .NET culture until set).
namespace java.util
{
    using System.Globalization;

    /// <summary>
    /// Unlike java.util.Locale, this stub has no constants such as Locale.US, no display-name or
    /// ISO3 lookups and no list of available locales.
    /// </summary>
    public sealed class Locale
    {
        private static Locale defaultLocale;
        private readonly string language;
        private readonly string country;
        private readonly string variant;

        public Locale(string language) : this(language, "", "")
        {
        }

        public Locale(string language, string country) : this(language, country, "")
        {
        }

        public Locale(string language, string country, string variant)
        {
            if (language == null || country == null || variant == null)
            {
                throw new java.lang.NullPointerException();
            }
            this.language = language.ToLowerInvariant();
            this.country = country.ToUpperInvariant();
            this.variant = variant;
        }

        public static Locale getDefault()
        {
            lock (typeof(Locale))
            {
                if (defaultLocale == null)
                {
                    CultureInfo culture = CultureInfo.CurrentCulture;
                    string[] parts = culture.Name.Split('-');
                    defaultLocale = new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : "");
                }
                return defaultLocale;
            }
        }

        public static void setDefault(Locale newLocale)
        {
            if (newLocale == null)
            {
                throw new java.lang.NullPointerException("Can't set default locale to NULL");
            }
            lock (typeof(Locale))
            {
                defaultLocale = newLocale;
            }
        }

        public string getLanguage()
        {
            return language;
        }

        public string getCountry()
        {
            return country;
        }

        public string getVariant()
        {
            return variant;
        }

        /// <summary>"language_COUNTRY_variant", leaving out the empty parts at the end.</summary>
        public override string ToString()
        {
            bool l = language.Length != 0;
            bool c = country.Length != 0;
            bool v = variant.Length != 0;
            string result = language;
            if (c || (l && v))
            {
                result += "_" + country;
            }
            if (v && (l || c))
            {
                result += "_" + variant;
            }
            return result;
        }

        public override bool Equals(object obj)
        {
            Locale other = obj as Locale;
            return other != null && language == other.language && country == other.country && variant == other.variant;
        }

        public override int GetHashCode()
        {
            return language.GetHashCode() ^ country.GetHashCode() ^ variant.GetHashCode();
        }
    }
}
