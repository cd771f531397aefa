// Stand-in for the J# runtime (vjslib): java.util.Properties, a Hashtable of string keys and values with a table of
// defaults, read and written in Java's .properties format (ISO-8859-1, '#'/'!' comments, '=', ':' or blank between
// key and value, backslash escapes and \uXXXX, lines continued by a trailing backslash).
namespace java.util
{
    using System.Text;

    /// <summary>
    /// Unlike java.util.Properties, this stub has no list method and no deprecated save method;
    /// load and store are the only stream methods.
    /// </summary>
    public class Properties : Hashtable
    {
        protected Properties defaults;

        public Properties() : this(null)
        {
        }

        public Properties(Properties defaults)
        {
            this.defaults = defaults;
        }

        public virtual object setProperty(string key, string value)
        {
            lock (this)
            {
                return put(key, value);
            }
        }

        /// <summary>The key's value, from the defaults when this table has none (or a non-string one).</summary>
        public virtual string getProperty(string key)
        {
            string sval = base.get(key) as string;
            return sval == null && defaults != null ? defaults.getProperty(key) : sval;
        }

        public virtual string getProperty(string key, string defaultValue)
        {
            string val = getProperty(key);
            return val ?? defaultValue;
        }

        /// <summary>All the keys, the defaults' included.</summary>
        public virtual Enumeration propertyNames()
        {
            Hashtable h = new Hashtable();
            enumerate(h);
            return h.keys();
        }

        private void enumerate(Hashtable h)
        {
            lock (this)
            {
                if (defaults != null)
                {
                    defaults.enumerate(h);
                }
                Enumeration e = keys();
                while (e.hasMoreElements())
                {
                    object key = e.nextElement();
                    h.put(key, get(key));
                }
            }
        }

        public virtual void load(java.io.InputStream inStream)
        {
            lock (this)
            {
                LineReader lr = new LineReader(inStream);
                string line;
                while ((line = lr.readLine()) != null)
                {
                    int len = line.Length;
                    int keyLen = 0;
                    int valueStart = len;
                    bool hasSep = false;
                    bool precedingBackslash = false;
                    while (keyLen < len)
                    {
                        char c = line[keyLen];
                        if ((c == '=' || c == ':') && !precedingBackslash)
                        {
                            valueStart = keyLen + 1;
                            hasSep = true;
                            break;
                        }
                        if ((c == ' ' || c == '\t' || c == '\f') && !precedingBackslash)
                        {
                            valueStart = keyLen + 1;
                            break;
                        }
                        precedingBackslash = c == '\\' && !precedingBackslash;
                        keyLen++;
                    }
                    while (valueStart < len)
                    {
                        char c = line[valueStart];
                        if (c != ' ' && c != '\t' && c != '\f')
                        {
                            if (!hasSep && (c == '=' || c == ':'))
                            {
                                hasSep = true;
                            }
                            else
                            {
                                break;
                            }
                        }
                        valueStart++;
                    }
                    string key = loadConvert(line, 0, keyLen);
                    string value = loadConvert(line, valueStart, len - valueStart);
                    put(key, value);
                }
            }
        }

        /// <summary>Turns the escapes of a key or value into the characters they stand for.</summary>
        private static string loadConvert(string s, int off, int len)
        {
            StringBuilder sb = new StringBuilder(len);
            int end = off + len;
            while (off < end)
            {
                char c = s[off++];
                if (c == '\\')
                {
                    c = s[off++];
                    if (c == 'u')
                    {
                        int value = 0;
                        for (int i = 0; i < 4; i++)
                        {
                            c = off < end ? s[off++] : '\0';
                            int digit = System.Uri.IsHexDigit(c) ? System.Uri.FromHex(c) : -1;
                            if (digit < 0)
                            {
                                throw new java.lang.IllegalArgumentException("Malformed \\uxxxx encoding.");
                            }
                            value = (value << 4) + digit;
                        }
                        sb.Append((char)value);
                    }
                    else
                    {
                        sb.Append(c == 't' ? '\t' : c == 'r' ? '\r' : c == 'n' ? '\n' : c == 'f' ? '\f' : c);
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>Writes the comments line (when given), a line with the date, then one "key=value" line per entry,
        /// escaped so that load reads them back.</summary>
        public virtual void store(java.io.OutputStream @out, string comments)
        {
            lock (this)
            {
                StringBuilder sb = new StringBuilder();
                string nl = System.Environment.NewLine;
                if (comments != null)
                {
                    sb.Append('#').Append(comments).Append(nl);
                }
                sb.Append('#').Append(new Date().ToString()).Append(nl);
                Enumeration e = keys();
                while (e.hasMoreElements())
                {
                    string key = (string)e.nextElement();
                    string val = (string)get(key);
                    sb.Append(saveConvert(key, true)).Append('=').Append(saveConvert(val, false)).Append(nl);
                }
                string text = sb.ToString();
                for (int i = 0; i < text.Length; i++)
                {
                    // Each char keeps only its low byte, so a character above U+00FF in the
                    // comments line (keys and values are already escaped to ASCII) is written as
                    // some other Latin-1 character; Java's ISO-8859-1 writer writes '?' for such a
                    // character.
                    @out.write(text[i] & 0xFF);
                }
                @out.flush();
            }
        }

        private static string saveConvert(string theString, bool escapeSpace)
        {
            StringBuilder sb = new StringBuilder(theString.Length * 2);
            for (int x = 0; x < theString.Length; x++)
            {
                char c = theString[x];
                switch (c)
                {
                    case ' ':
                        if (x == 0 || escapeSpace)
                        {
                            sb.Append('\\');
                        }
                        sb.Append(' ');
                        break;
                    case '\\':
                        sb.Append("\\\\");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '\f':
                        sb.Append("\\f");
                        break;
                    case '=':
                    case ':':
                    case '#':
                    case '!':
                        sb.Append('\\').Append(c);
                        break;
                    default:
                        if (c < 0x0020 || c > 0x007e)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("X4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>Reads the logical lines of a .properties stream: no blank or comment lines, continuations joined
        /// with the leading blanks of the next line dropped.</summary>
        private sealed class LineReader
        {
            private readonly java.io.InputStream inStream;
            private readonly sbyte[] buffer = new sbyte[8192];
            private int limit;
            private int offset;

            internal LineReader(java.io.InputStream inStream)
            {
                this.inStream = inStream;
            }

            private int read()
            {
                if (offset >= limit)
                {
                    limit = inStream.read(buffer, 0, buffer.Length);
                    offset = 0;
                    if (limit <= 0)
                    {
                        limit = 0;
                        return -1;
                    }
                }
                return buffer[offset++] & 0xFF;
            }

            internal string readLine()
            {
                StringBuilder sb = new StringBuilder();
                bool skipWhiteSpace = true;
                bool isCommentLine = false;
                bool isNewLine = true;
                bool appendedLineBegin = false;
                bool precedingBackslash = false;
                bool skipLF = false;
                while (true)
                {
                    int b = read();
                    if (b == -1)
                    {
                        if (isCommentLine || sb.Length == 0)
                        {
                            return null;
                        }
                        return precedingBackslash ? sb.ToString(0, sb.Length - 1) : sb.ToString();
                    }
                    char c = (char)(b & 0xFF);
                    if (skipLF)
                    {
                        skipLF = false;
                        if (c == '\n')
                        {
                            continue;
                        }
                    }
                    if (skipWhiteSpace)
                    {
                        if (c == ' ' || c == '\t' || c == '\f')
                        {
                            continue;
                        }
                        if (!appendedLineBegin && (c == '\r' || c == '\n'))
                        {
                            continue;
                        }
                        skipWhiteSpace = false;
                        appendedLineBegin = false;
                    }
                    if (isNewLine)
                    {
                        isNewLine = false;
                        if (c == '#' || c == '!')
                        {
                            isCommentLine = true;
                            continue;
                        }
                    }
                    if (c != '\n' && c != '\r')
                    {
                        if (!isCommentLine)
                        {
                            sb.Append(c);
                        }
                        precedingBackslash = c == '\\' && !precedingBackslash;
                        continue;
                    }
                    if (isCommentLine || sb.Length == 0)
                    {
                        isCommentLine = false;
                        isNewLine = true;
                        skipWhiteSpace = true;
                        sb.Length = 0;
                        precedingBackslash = false;
                        continue;
                    }
                    if (precedingBackslash)
                    {
                        sb.Length = sb.Length - 1;
                        skipWhiteSpace = true;
                        appendedLineBegin = true;
                        precedingBackslash = false;
                        if (c == '\r')
                        {
                            skipLF = true;
                        }
                    }
                    else
                    {
                        // The '\n' of a "\r\n" is skipped as a blank line at the next call.
                        return sb.ToString();
                    }
                }
            }
        }
    }
}
