// Stand-in for the J# runtime (vjslib): java.io.LineNumberReader, a BufferedReader that counts the lines it reads.
namespace java.io
{
    public class LineNumberReader : BufferedReader
    {
        private int lineNumber;
        private int markedLineNumber;
        private bool skipLF;
        private bool markedSkipLF;

        public LineNumberReader(Reader @in) : base(@in)
        {
        }

        public LineNumberReader(Reader @in, int sz) : base(@in, sz)
        {
        }

        public virtual void setLineNumber(int lineNumber)
        {
            this.lineNumber = lineNumber;
        }

        public virtual int getLineNumber()
        {
            return lineNumber;
        }

        /// <summary>One char; "\r", "\n" and "\r\n" each come back as a single '\n'.</summary>
        public override int read()
        {
            lock (@lock)
            {
                int c = base.read();
                if (skipLF)
                {
                    if (c == '\n')
                    {
                        c = base.read();
                    }
                    skipLF = false;
                }
                switch (c)
                {
                    case '\r':
                        skipLF = true;
                        lineNumber++;
                        return '\n';
                    case '\n':
                        lineNumber++;
                        return '\n';
                }
                return c;
            }
        }

        public override int read(char[] cbuf, int off, int len)
        {
            lock (@lock)
            {
                int n = base.read(cbuf, off, len);
                for (int i = off; i < off + n; i++)
                {
                    int c = cbuf[i];
                    if (skipLF)
                    {
                        skipLF = false;
                        if (c == '\n')
                        {
                            continue;
                        }
                    }
                    switch (c)
                    {
                        case '\r':
                            skipLF = true;
                            lineNumber++;
                            break;
                        case '\n':
                            lineNumber++;
                            break;
                    }
                }
                return n;
            }
        }

        public override string readLine()
        {
            lock (@lock)
            {
                // Java passes skipLF into BufferedReader.readLine, so a '\n' left after a '\r'
                // that read() returned is dropped. Here base.readLine() sees that '\n', returns an
                // empty line and counts one more line.
                string l = base.readLine();
                skipLF = false;
                if (l != null)
                {
                    lineNumber++;
                }
                return l;
            }
        }

        public override void mark(int readAheadLimit)
        {
            lock (@lock)
            {
                base.mark(readAheadLimit);
                markedLineNumber = lineNumber;
                markedSkipLF = skipLF;
            }
        }

        public override void reset()
        {
            lock (@lock)
            {
                base.reset();
                lineNumber = markedLineNumber;
                skipLF = markedSkipLF;
            }
        }
    }
}
