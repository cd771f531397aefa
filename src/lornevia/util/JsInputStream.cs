/*
 * Presents a Java InputStream as a read-only, forward-only .NET Stream. Read passes straight
 * through to the wrapped stream. Seeking, Length, Position, SetLength and Write all throw
 * NotSupportedException, and disposing closes the wrapped stream.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace lornevia.util
{
    using System;
    using System.IO;

    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;

    using java.io;

    public class JsInputStream : Stream
    {
        [JavaFlags(0)]
        public InputStream stream;

        public JsInputStream(InputStream @is)
        {
            stream = null;
            stream = @is;
        }

        public override bool CanRead
        {
            get
            {
                // A null InputStream is accepted by the constructor; in that case CanRead is false
                // and Read returns -1 without touching the stream.
                var rval = stream != null;
                return rval;
            }
        }

        public override bool CanSeek
        {
            get
            {
                var rval = false;
                return rval;
            }
        }

        public override bool CanWrite
        {
            get
            {
                var rval = false;
                return rval;
            }
        }

        /// <summary>
        /// Returns 0 at end of stream as Stream callers expect; -1 means a read error or no
        /// underlying stream.
        /// </summary>
        public override int Read([In, Out] byte[] buffer, int offset, int count)
        {
            int num = -1;
            if (!CanRead)
            {
                return num;
            }
            try
            {
                // The cast through object reinterprets the byte array as sbyte[], which the
                // runtime allows because both element types are one byte wide. No copy is made, so
                // the bytes land directly in the caller's buffer at offset.
                num = stream.read((sbyte[])(object)buffer, offset, count);
                if (num < 0)
                {
                    num = 0;
                }
            }
            catch (java.io.IOException)
            {
                // An IOException is swallowed and reported as -1.
                num = -1;
            }
            return num;
        }

        [JavaFlags(4)]
        [JavaThrownExceptions("1;java/io/IOException;")]

        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
            }
            finally
            {
                // Closing runs in finally, so the Java stream is closed even if base disposal
                // throws. The field is not cleared, so a second Dispose calls close again.
                if (stream != null)
                {
                    stream.close();
                }
            }
        }

        /// <summary>
        /// Nothing is ever written, so there is nothing to flush.
        /// </summary>
        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            // This matches CanSeek returning false; only forward reads through Read are supported.
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override long Length
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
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
            string rval = ObjectImpl.jloToString(this);
            return rval;
        }
    }
}
