/*
 * Reads a whole Java input stream into memory at construction, then serves it as a read-only,
 * seekable .NET Stream. Bytes are stored in a list of fixed-size sbyte chunks; every chunk except
 * the last is full, so a byte's place follows from the cursor alone. Read copies bytes one at a
 * time through Get, which advances the shared cursor. Seek and the Position setter move that
 * cursor within 0 to Length. Write and SetLength throw NotSupportedException.
 */
using System;
using System.IO;

namespace lornevia.util
{
    public class InputMemoryStream:Stream
    {
        public const int DEFAULT_CHUNK_SIZE = 16384;
        private static	byte Get(InputMemoryStream _this)
        {
            // Maps the cursor to chunk cursor/chunk at offset cursor%chunk; with the default size
            // 16384, cursor 20000 gives chunk 1, offset 3616. Callers must keep the cursor below
            // length.
            sbyte[] chunk = (sbyte[])(_this.chunks.get(_this.cursor / _this.chunk));
            byte ret = (byte)(chunk[(_this.cursor % _this.chunk)]);
            _this.cursor++;
            return ret;
        }
        /// <summary> Nb. must use {@link Class#getResourceAsStream(java.lang.String)}
        /// instead.
        /// </summary>
        /// <throws>  Exception </throws>
        public InputMemoryStream(java.lang.Class klass, System.String path):this(Preference.getInputStream(klass, path))
        {
        }

        /// <summary> 
        /// </summary>
        /// <throws>  Exception </throws>
        public InputMemoryStream(java.io.InputStream stream):this(stream, DEFAULT_CHUNK_SIZE)
        {
        }
        /// <summary> 
        /// </summary>
        /// <throws>  Exception </throws>
        public InputMemoryStream(java.io.InputStream stream, int chunk)
        {
            this.cursor = 0;
            this.chunk = chunk;
            this.chunks = new java.util.ArrayList();
            // Starting at 1 lets the loop run at least once; an empty stream then reads 0 bytes,
            // adds no chunk and leaves Length at 0.
            int bytesRead = 1;
            int written = 0;
            while (bytesRead > 0)
            {
                // A zero chunk size gives an empty buffer, so filled stays 0 and the stream ends
                // up empty.
                if (chunk < 0)
                {
                    throw new java.lang.NegativeArraySizeException();
                }
                sbyte[] buffer = new sbyte[chunk];
                int filled = 0;
                int got;
                // Java's read may return fewer bytes than asked and returns -1 at end, so reads
                // repeat until the buffer is full or nothing more arrives.
                while (filled < buffer.Length && (got = stream.read(buffer, filled, buffer.Length - filled)) > 0)
                {
                    filled += got;
                }
                bytesRead = filled;
                // When input ends exactly on a chunk boundary, the next pass reads nothing and its
                // buffer is dropped here instead of being added.
                if (bytesRead > 0)
                {
                    written += bytesRead;
                    this.chunks.add(buffer);
                    // A partly filled chunk means end of input. Any later chunk index would assume
                    // every earlier chunk was full, and the arithmetic in Get relies on that.
                    if (bytesRead < buffer.Length)
                    {
                        break;
                    }
                }
            }
            this.length = written;
        }
        private readonly java.util.ArrayList chunks;
        private readonly int chunk;
        private readonly int length;
        private int cursor;
        //---
        /// <summary> 
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override int Read(byte[] buffer, int offset, int count)
        {
            // At end of data, left is 0, so Read returns 0, which .NET readers take as end of
            // stream. Read and the Position setter are Synchronized, so both lock on this
            // instance.
            int left = length - cursor;
            int n = count >= left ? left : count;
            for (int i = 0; i < n; i++)
            {
                buffer[offset + i] = InputMemoryStream.Get(this);
            }
            return n;
        }
        /// <summary>
        /// Picks the base position for Seek: 0 for Begin, Length for End, and the current cursor
        /// for Current.
        /// </summary>
        private long start(System.IO.SeekOrigin origin)
        {
            System.IO.SeekOrigin switchCaseTmp = origin;
            long tmp;
            if (switchCaseTmp.Equals(System.IO.SeekOrigin.Begin))
            {
                tmp = 0;
            }
            else if (switchCaseTmp.Equals(System.IO.SeekOrigin.End))
            {
                tmp = length;
            }
            else
            {
                tmp = cursor;
            }
            return tmp;
        }
        public virtual long Seek(System.IO.SeekOrigin origin)
        {
            return Seek(0, origin);
        }
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            // The Position setter checks the range, so a seek before 0 or past Length throws
            // IndexOutOfBoundsException and leaves the cursor unchanged.
            this.Position = start(origin) + offset;
            return cursor;
        }

        //---
        public override void  Write(byte[] arr, int offset, int length)
        {
            throw new System.NotSupportedException();
        }
        public override void  SetLength(long length)
        {
            throw new System.NotSupportedException();
        }
        public override bool CanRead
        {
            get
            {
                return true;
            }
        }
        public override bool CanWrite { get { return false; } }
        public override bool CanSeek 
        { 
            get
            {
                return true; 
            }
        }
        
        public override long Length
        {
          get
            {
                return length;
            }
        }
        public override long Position
        {
          get { return cursor; }
          [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
          set
            {
                // A position equal to Length is allowed and means end of stream; the cast to Int32
                // happens only after this check.
                if (value < 0 || value > length)
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                this.cursor = ((System.Int32)value);
            }
        }
        public override void  Flush()
        {
        }
    }
}
