// Stand-in for the J# runtime (vjslib): java.io.PrintStream, printing text in the default encoding. It never throws
// IOException: a failure sets the error flag that checkError reports.
namespace java.io
{
    using System.Text;

    public class PrintStream : FilterOutputStream
    {
        private readonly bool autoFlush;
        private bool trouble;
        private readonly Encoding encoding;

        public PrintStream(OutputStream @out) : this(@out, false)
        {
        }

        public PrintStream(OutputStream @out, bool autoFlush) : base(@out)
        {
            if (@out == null)
            {
                throw new java.lang.NullPointerException("Null output stream");
            }
            this.autoFlush = autoFlush;
            this.encoding = Encodings.defaultEncoding();
        }

        public override void flush()
        {
            lock (this)
            {
                try
                {
                    @out.flush();
                }
                catch (IOException)
                {
                    trouble = true;
                }
            }
        }

        public override void close()
        {
            lock (this)
            {
                try
                {
                    @out.close();
                }
                catch (IOException)
                {
                    trouble = true;
                }
            }
        }

        public virtual bool checkError()
        {
            if (@out != null)
            {
                flush();
            }
            return trouble;
        }

        protected virtual void setError()
        {
            trouble = true;
        }

        public override void write(int b)
        {
            lock (this)
            {
                try
                {
                    @out.write(b);
                    if (b == '\n' && autoFlush)
                    {
                        @out.flush();
                    }
                }
                catch (IOException)
                {
                    trouble = true;
                }
            }
        }

        public override void write(sbyte[] buf, int off, int len)
        {
            lock (this)
            {
                try
                {
                    @out.write(buf, off, len);
                    if (autoFlush)
                    {
                        @out.flush();
                    }
                }
                catch (IOException)
                {
                    trouble = true;
                }
            }
        }

        private void writeText(string s, bool newLine)
        {
            lock (this)
            {
                try
                {
                    if (newLine)
                    {
                        s += System.Environment.NewLine;
                    }
                    byte[] encoded = encoding.GetBytes(s);
                    sbyte[] b = IOHelper.sbytes(encoded, encoded.Length);
                    @out.write(b, 0, b.Length);
                    if (autoFlush && (newLine || s.IndexOf('\n') >= 0))
                    {
                        @out.flush();
                    }
                }
                catch (IOException)
                {
                    trouble = true;
                }
            }
        }

        public virtual void print(bool b)
        {
            writeText(b ? "true" : "false", false);
        }

        public virtual void print(char c)
        {
            writeText(c.ToString(), false);
        }

        public virtual void print(int i)
        {
            writeText(i.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
        }

        public virtual void print(long l)
        {
            writeText(l.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
        }

        public virtual void print(char[] s)
        {
            // A null array prints nothing here, because .NET's string constructor turns a null
            // char array into an empty string. Java's PrintStream.print(char[]) throws
            // NullPointerException instead.
            writeText(new string(s), false);
        }

        public virtual void print(string s)
        {
            writeText(s ?? "null", false);
        }

        public virtual void print(object obj)
        {
            writeText(obj == null ? "null" : obj.ToString(), false);
        }

        public virtual void println()
        {
            writeText("", true);
        }

        public virtual void println(bool x)
        {
            writeText(x ? "true" : "false", true);
        }

        public virtual void println(char x)
        {
            writeText(x.ToString(), true);
        }

        public virtual void println(int x)
        {
            writeText(x.ToString(System.Globalization.CultureInfo.InvariantCulture), true);
        }

        public virtual void println(long x)
        {
            writeText(x.ToString(System.Globalization.CultureInfo.InvariantCulture), true);
        }

        public virtual void println(char[] x)
        {
            // With a null array only the line separator is written here, while Java's
            // println(char[]) throws NullPointerException.
            writeText(new string(x), true);
        }

        public virtual void println(string x)
        {
            writeText(x ?? "null", true);
        }

        public virtual void println(object x)
        {
            writeText(x == null ? "null" : x.ToString(), true);
        }
    }
}
