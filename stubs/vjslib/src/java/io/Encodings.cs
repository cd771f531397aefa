// Stand-in for the J# runtime (vjslib): internal helper of java.io that finds the .NET encoding for a Java charset
// name ("UTF8", "8859_1", "Cp1252", "UnicodeBig" ...); an unknown name is an UnsupportedEncodingException.
namespace java.io
{
    using System.Text;

    internal static class Encodings
    {
        /// <summary>The platform's default charset, as Java's readers and writers take it when none is named.</summary>
        internal static Encoding defaultEncoding()
        {
            return Encoding.Default;
        }

        internal static Encoding forName(string name)
        {
            if (name == null)
            {
                throw new java.lang.NullPointerException("charsetName");
            }
            string key = name.Trim().ToUpperInvariant().Replace('_', '-');
            switch (key)
            {
                case "UTF8":
                case "UTF-8":
                    return new UTF8Encoding(false);
                case "UTF-16":
                case "UTF16":
                case "UNICODE":
                case "UNICODEBIG":
                case "UTF-16BE":
                case "UNICODEBIGUNMARKED":
                    return new UnicodeEncoding(true, false);
                case "UTF-16LE":
                case "UNICODELITTLE":
                case "UNICODELITTLEUNMARKED":
                    return new UnicodeEncoding(false, false);
                case "ASCII":
                case "US-ASCII":
                    return Encoding.ASCII;
                case "8859-1":
                case "ISO8859-1":
                case "ISO-8859-1":
                case "ISO-LATIN-1":
                case "LATIN1":
                    return Encoding.GetEncoding(28591);
            }
            try
            {
                int codePage;
                if (key.StartsWith("CP") && int.TryParse(key.Substring(2), out codePage))
                {
                    return Encoding.GetEncoding(codePage);
                }
                return Encoding.GetEncoding(key);
            }
            catch (System.ArgumentException)
            {
                throw new UnsupportedEncodingException(name);
            }
            catch (System.NotSupportedException)
            {
                throw new UnsupportedEncodingException(name);
            }
        }
    }
}
