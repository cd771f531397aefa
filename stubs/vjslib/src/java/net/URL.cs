// Stand-in for the J# runtime (vjslib): java.net.URL, a URL of the http, https, ftp or file protocol, parsed as
// Java does (getPort is -1 when the URL names none; getFile is the path and query); openStream reads it through
// System.Net or the file system.
namespace java.net
{
    using System;

    /// <summary>
    /// Only getProtocol, getHost, getPort, getFile, openStream and the object methods exist here;
    /// Java's URL also has getPath, getQuery, getRef, getUserInfo, getAuthority, openConnection,
    /// toExternalForm and more.
    /// </summary>
    public sealed class URL : java.io.Serializable
    {
        private readonly string protocol;
        private readonly string host;
        private readonly int port;
        private readonly string file;
        private readonly string external;

        public URL(string spec) : this(null, spec)
        {
        }

        /// <summary>spec taken alone when it names its protocol, else resolved against context.</summary>
        public URL(URL context, string spec)
        {
            if (spec == null)
            {
                throw new MalformedURLException("null");
            }
            string s = spec.Trim();
            string scheme = schemeOf(s);
            if (scheme == null || (context != null && scheme.Equals(context.protocol, StringComparison.OrdinalIgnoreCase)
                                   && !s.Substring(scheme.Length + 1).StartsWith("/")))
            {
                if (context == null)
                {
                    throw new MalformedURLException("no protocol: " + spec);
                }
                try
                {
                    Uri resolved = new Uri(new Uri(context.external), scheme == null ? s : s.Substring(scheme.Length + 1));
                    s = resolved.IsFile && context.protocol == "file" ? "file:" + resolved.AbsolutePath : resolved.AbsoluteUri;
                }
                catch (UriFormatException e)
                {
                    throw new MalformedURLException(e.Message);
                }
                scheme = context.protocol;
            }
            protocol = scheme.ToLowerInvariant();
            // Java's URL also knows jar and other protocols through its handlers; here any
            // protocol but these four is unknown.
            if (protocol != "http" && protocol != "https" && protocol != "ftp" && protocol != "file")
            {
                throw new MalformedURLException("unknown protocol: " + protocol);
            }
            string rest = s.Substring(scheme.Length + 1);
            int hash = rest.IndexOf('#');
            if (hash >= 0)
            {
                rest = rest.Substring(0, hash);
            }
            host = "";
            port = -1;
            if (rest.StartsWith("//"))
            {
                int end = rest.IndexOfAny(new char[] { '/', '?' }, 2);
                string authority = end < 0 ? rest.Substring(2) : rest.Substring(2, end - 2);
                rest = end < 0 ? "" : rest.Substring(end);
                int at = authority.LastIndexOf('@');
                string hostPort = at >= 0 ? authority.Substring(at + 1) : authority;
                int colon = hostPort.LastIndexOf(':');
                if (colon >= 0 && colon > hostPort.LastIndexOf(']'))
                {
                    string p = hostPort.Substring(colon + 1);
                    hostPort = hostPort.Substring(0, colon);
                    if (p.Length > 0)
                    {
                        int value;
                        if (!int.TryParse(p, System.Globalization.NumberStyles.None,
                                          System.Globalization.CultureInfo.InvariantCulture, out value))
                        {
                            throw new MalformedURLException("For input string: \"" + p + "\"");
                        }
                        port = value;
                    }
                }
                host = hostPort;
            }
            file = rest;
            external = protocol + ":" + s.Substring(scheme.Length + 1);
        }

        /// <summary>The protocol before the first ':', when what stands there can be one (a letter, then letters,
        /// digits, '+', '-' or '.'; one letter alone is a Windows drive, not a protocol).</summary>
        private static string schemeOf(string s)
        {
            int colon = s.IndexOf(':');
            if (colon < 2 || !char.IsLetter(s[0]))
            {
                return null;
            }
            for (int i = 1; i < colon; i++)
            {
                char c = s[i];
                if (!char.IsLetterOrDigit(c) && c != '+' && c != '-' && c != '.')
                {
                    return null;
                }
            }
            return s.Substring(0, colon);
        }

        public string getProtocol()
        {
            return protocol;
        }

        public string getHost()
        {
            return host;
        }

        public int getPort()
        {
            return port;
        }

        public string getFile()
        {
            return file;
        }

        /// <summary>The resource's bytes: a file from the file system, anything else through a System.Net request
        /// (a missing resource is a FileNotFoundException).</summary>
        public java.io.InputStream openStream()
        {
            if (protocol == "file")
            {
                string path = Uri.UnescapeDataString(host.Length > 0 ? "//" + host + file : file);
                if (System.IO.Path.DirectorySeparatorChar == '\\' && path.Length > 2 && path[0] == '/' && path[2] == ':')
                {
                    path = path.Substring(1);
                }
                return new java.io.FileInputStream(path);
            }
            System.Net.WebResponse response;
            try
            {
                response = System.Net.WebRequest.Create(external).GetResponse();
            }
            catch (System.Net.WebException e)
            {
                System.Net.HttpWebResponse http = e.Response as System.Net.HttpWebResponse;
                if (http != null)
                {
                    int code = (int)http.StatusCode;
                    http.Close();
                    if (code == 404 || code == 410)
                    {
                        throw new java.io.FileNotFoundException(external);
                    }
                    throw new java.io.IOException("Server returned HTTP response code: " + code + " for URL: " + external);
                }
                if (e.Status == System.Net.WebExceptionStatus.ConnectFailure)
                {
                    throw new ConnectException("Connection refused: connect");
                }
                if (e.Status == System.Net.WebExceptionStatus.NameResolutionFailure)
                {
                    throw new UnknownHostException(host);
                }
                throw new java.io.IOException(e.Message, e);
            }
            catch (NotSupportedException e)
            {
                throw new java.io.IOException(e.Message, e);
            }
            catch (UriFormatException e)
            {
                throw new java.io.IOException(e.Message, e);
            }
            return new java.io.StreamInputStream(response.GetResponseStream());
        }

        public override bool Equals(object obj)
        {
            URL other = obj as URL;
            // Java's URL.equals resolves both hosts to addresses and so may touch the network;
            // this stub compares the full text alone, so hosts that differ only in case, or name
            // the same address, make unequal URLs here.
            return other != null && external == other.external;
        }

        public override int GetHashCode()
        {
            return external.GetHashCode();
        }

        public override string ToString()
        {
            return external;
        }
    }
}
