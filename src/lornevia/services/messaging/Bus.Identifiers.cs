/*
 * Parses address text into properties, an absolute URI and a name, and turns identifier bytes into
 * hex text. The constructor strips the "?…" properties before the URI is resolved, either as
 * absolute or against the domain. It then takes the name from the fragment, or else from the last
 * path segment.
 */
using System;

namespace lornevia.services.messaging
{
    public abstract partial class Bus
    {
        public sealed partial class Address
        {
            /// <summary>
            /// An address: a URI, relative ones taken against the domain, followed by optional
            /// properties ("?key=value&amp;key"). Its name is the URI's fragment, or else the last
            /// segment of its path.
            /// </summary>
            public Address(java.net.URI domain, string str)
            {
                properties = new java.util.HashMap();
                int q = str.IndexOf('?');
                if (q >= 0)
                {
                    string[] pairs = str.Substring(q + 1).Split('&');
                    for (int i = 0; i < pairs.Length; i++)
                    {
                        // Empty pairs, as from "&&" or a trailing "&", are skipped.
                        if (pairs[i].Length == 0)
                            continue;
                        int eq = pairs[i].IndexOf('=');
                        // A key without "=" is stored with a null value.
                        if (eq < 0)
                            properties.put(pairs[i], null);
                        else
                            properties.put(pairs[i].Substring(0, eq), pairs[i].Substring(eq + 1));
                    }
                    str = str.Substring(0, q);
                }
                Uri resolved = (domain == null) ? new Uri(str, UriKind.Absolute) : new Uri(domain, str);
                _uri = new java.net.URI(resolved.ToString());
                string fragment = resolved.Fragment;
                // Fragment keeps its leading "#", so only a fragment longer than that sets the
                // name; "x/a#b" gives "b".
                if (fragment.Length > 1)
                    _name = fragment.Substring(1);
                else
                {
                    // Trimming makes "/x/y/" give "y"; a bare "/" gives an empty name.
                    string path = resolved.AbsolutePath.TrimEnd('/');
                    _name = path.Substring(path.LastIndexOf('/') + 1);
                }
                hashCode = _uri.GetHashCode() ^ (_name == null ? 0 : _name.GetHashCode());
            }
        }

        /// <summary>
        /// A new unique identifier: a fresh GUID in hexadecimal.
        /// </summary>
        public static string newUID()
        {
            sbyte[] guid = niNewGuid();
            char[] text = new char[guid.Length * 2];
            for (int i = 0; i < guid.Length; i++)
            {
                // The mask undoes sign extension, so sbyte -1 yields digit indices 15 and 15.
                text[2 * i] = hexDigits[(guid[i] >> 4) & 15];
                text[2 * i + 1] = hexDigits[guid[i] & 15];
            }
            return new string(text);
        }
    }
}
