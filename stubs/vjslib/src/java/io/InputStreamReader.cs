// Stand-in for the J# runtime (vjslib): java.io.InputStreamReader, decoding a byte stream into chars in the default
// or a named encoding.
namespace java.io
{
    using System.Text;

    public class InputStreamReader : Reader
    {
        private InputStream @in;
        private readonly Encoding encoding;
        private readonly Decoder decoder;
        private readonly sbyte[] bytes = new sbyte[8192];
        private char[] chars = new char[8192];
        private int nChars;
        private int nextChar;
        private bool eof;

        public InputStreamReader(InputStream @in) : this(@in, Encodings.defaultEncoding())
        {
        }

        public InputStreamReader(InputStream @in, string charsetName) : this(@in, Encodings.forName(charsetName))
        {
        }

        private InputStreamReader(InputStream @in, Encoding encoding) : base(@in)
        {
            this.@in = @in;
            this.encoding = encoding;
            this.decoder = encoding.GetDecoder();
        }

        public virtual string getEncoding()
        {
            // Java gives the encoding's historical name here (such as "UTF8"), while WebName gives
            // the IANA name (such as "utf-8").
            return @in == null ? null : encoding.WebName;
        }

        private void ensureOpen()
        {
            if (@in == null)
            {
                throw new IOException("Stream closed");
            }
        }

        /// <summary>Decodes more chars; false at the end of the bytes.</summary>
        private bool fill()
        {
            nextChar = 0;
            nChars = 0;
            while (nChars == 0)
            {
                if (eof)
                {
                    return false;
                }
                int n = @in.read(bytes, 0, bytes.Length);
                if (n < 0)
                {
                    eof = true;
                    nChars = decoder.GetChars(new byte[0], 0, 0, chars, 0, true);
                }
                else if (n > 0)
                {
                    int needed = decoder.GetCharCount((byte[])(object)bytes, 0, n, false);
                    if (needed > chars.Length)
                    {
                        chars = new char[needed];
                    }
                    nChars = decoder.GetChars((byte[])(object)bytes, 0, n, chars, 0, false);
                }
            }
            return true;
        }

        public override int read(char[] cbuf, int off, int len)
        {
            lock (@lock)
            {
                ensureOpen();
                if (off < 0 || len < 0 || len > cbuf.Length - off)
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                if (len == 0)
                {
                    return 0;
                }
                if (nextChar >= nChars && !fill())
                {
                    return -1;
                }
                int n = System.Math.Min(len, nChars - nextChar);
                System.Array.Copy(chars, nextChar, cbuf, off, n);
                nextChar += n;
                return n;
            }
        }

        public override bool ready()
        {
            lock (@lock)
            {
                ensureOpen();
                return nextChar < nChars || @in.available() > 0;
            }
        }

        public override void close()
        {
            lock (@lock)
            {
                if (@in != null)
                {
                    @in.close();
                    @in = null;
                }
            }
        }
    }
}
