// Stand-in for the J# runtime (vjslib): java.io.PrintWriter, printing text to a writer. It never throws IOException:
// a failure sets the error flag that checkError reports.
namespace java.io
{
    public class PrintWriter : Writer
    {
        protected Writer @out;
        private readonly bool autoFlush;
        private bool trouble;

        public PrintWriter(Writer @out) : this(@out, false)
        {
        }

        public PrintWriter(Writer @out, bool autoFlush) : base(@out)
        {
            this.@out = @out;
            this.autoFlush = autoFlush;
        }

        public PrintWriter(OutputStream @out) : this(@out, false)
        {
        }

        public PrintWriter(OutputStream @out, bool autoFlush) : this(new OutputStreamWriter(@out), autoFlush)
        {
        }

        public override void flush()
        {
            lock (@lock)
            {
                try
                {
                    // After close this skips the flush and leaves the error flag unset, whereas
                    // Java's PrintWriter.flush on a closed writer sets the error flag that
                    // checkError reports.
                    if (@out != null)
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

        public override void close()
        {
            lock (@lock)
            {
                try
                {
                    if (@out != null)
                    {
                        @out.close();
                        @out = null;
                    }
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

        public override void write(char[] buf, int off, int len)
        {
            lock (@lock)
            {
                try
                {
                    if (@out == null)
                    {
                        throw new IOException("Stream closed");
                    }
                    @out.write(buf, off, len);
                }
                catch (IOException)
                {
                    trouble = true;
                }
            }
        }

        public override void write(string s, int off, int len)
        {
            lock (@lock)
            {
                try
                {
                    if (@out == null)
                    {
                        throw new IOException("Stream closed");
                    }
                    @out.write(s, off, len);
                }
                catch (IOException)
                {
                    trouble = true;
                }
            }
        }

        public virtual void print(string s)
        {
            write(s ?? "null");
        }

        public virtual void print(object obj)
        {
            write(obj == null ? "null" : obj.ToString());
        }

        public virtual void println()
        {
            lock (@lock)
            {
                write(System.Environment.NewLine);
                if (autoFlush)
                {
                    flush();
                }
            }
        }

        public virtual void println(string x)
        {
            lock (@lock)
            {
                print(x);
                println();
            }
        }

        public virtual void println(object x)
        {
            lock (@lock)
            {
                print(x);
                println();
            }
        }
    }
}
