/*
 * Presents a Java Reader as a .NET TextReader with one character of lookahead. Peek reads ahead
 * and holds the character in peeked, where -1 means nothing is held. The next Read returns that
 * held character and clears the slot; otherwise Read goes straight to the reader. Java
 * IOExceptions are rethrown as System.IO.IOException with the same message, and disposal closes
 * the reader.
 */
using System.Runtime.Versioning;

namespace lornevia.util
{
    using System.IO;

    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;

    using java.io;

    public class JsTextReader : TextReader
    {
        [JavaFlags(0)]
        public int peeked;

        [JavaFlags(0)]
        public Reader reader;

        public JsTextReader(Reader reader)
        {
            peeked = -1;
            if (reader == null)
            {
                throw new java.lang.NullPointerException();
            }
            this.reader = reader;
        }

        [JavaThrownExceptions("1;System/IO/IOException;")]

        public override int Peek()
        {
            try
            {
                // Because -1 also means end of stream, a Peek at the end is not cached. Each later
                // Peek or Read at the end calls reader.read again.
                if (peeked < 0)
                {
                    peeked = reader.read();
                }
                return peeked;
            }
            catch (java.io.IOException exception1)
            {
                java.io.IOException ex = exception1;
                throw new System.IO.IOException(ex.getMessage());
            }
        }

        [JavaThrownExceptions("1;System/IO/IOException;")]
        public override int Read()
        {
            int num;
            try
            {
                if (peeked < 0)
                {
                    return reader.read();
                }
                num = peeked;
                peeked = -1;
                return num;
            }
            catch (java.io.IOException exception1)
            {
                java.io.IOException ex = exception1;
                {
                    throw new System.IO.IOException(ex.getMessage());
                }
            }
        }

        [JavaFlags(4)]
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Close failures are swallowed. Once a disposing call has set reader to null, a
                // later Dispose skips the close.
                if (reader != null)
                {
                    reader.close();
                }
                if (disposing)
                {
                    reader = null;
                }
            }
            catch (java.io.IOException)
            {
            }
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]

        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]

        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }
    }
}
