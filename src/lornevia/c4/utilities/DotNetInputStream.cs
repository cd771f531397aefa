/*
 * Copies an entire Java input stream into memory when constructed, then serves it as a read-only,
 * seekable .NET Stream. The constructor reads into fixed-size sbyte chunks kept in a list, and
 * Read and get map the single cursor to a chunk and an offset within it. Read and the Position
 * setter, which Seek goes through, both lock the instance, so reads and cursor moves from several
 * threads do not interleave. Write and SetLength throw, in line with CanWrite being false.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;


namespace lornevia.c4.utilities
{
    public class DotNetInputStream : Stream
    {
        /// <summary>
        /// Chunk size in bytes used by the one-argument constructor; each chunk is one array
        /// allocation.
        /// </summary>
        public const int DEFAULT_CHUNK_SIZE = 16384;

        /// <summary>
        /// Holds sbyte arrays of chunkSize each, and every one but the last is completely full,
        /// which is what lets get find a byte by dividing the cursor.
        /// </summary>
        readonly java.util.ArrayList chunks;
        readonly int chunkSize;
        /// <summary>
        /// Count of bytes actually read, so it excludes the unused tail of the last chunk.
        /// </summary>
        readonly int length;
        /// <summary>
        /// Index of the next byte to return, kept between 0 and length by the Position setter.
        /// </summary>
        int cursor;

        [JavaThrownExceptions("1;System/Exception;")]
        public DotNetInputStream(java.io.InputStream javaStream)
            : this(javaStream, DEFAULT_CHUNK_SIZE)
        {
        }

        [JavaThrownExceptions("1;System/Exception;")]
        public DotNetInputStream(java.io.InputStream javaStream,
                                        int chunkSize)
        {
            this.chunkSize = chunkSize;
            chunks = new java.util.ArrayList();
            // Starts at 1 only so the outer loop runs at least once.
            int n_read = 1;
            int fullLength = 0;
            // Reading stops at end of stream, when read returns zero or less.
            while (n_read > 0)
            {
                sbyte[] chunk = new sbyte[this.chunkSize];
                int filled = 0;
                // Each chunk is filled completely before the next one, so short reads lose nothing.
                do
                {
                    n_read = javaStream.read(chunk, filled, chunk.Length - filled);
                    if (n_read > 0)
                    {
                        filled += n_read;
                    }
                } while (n_read > 0 && filled < chunk.Length);
                // A chunk left empty, as when the stream ends exactly on a chunk boundary, is
                // dropped; an empty stream gives no chunks and a length of 0.
                if (filled > 0)
                {
                    fullLength += filled;
                    chunks.add(chunk);
                }
            }
            length = fullLength;
            cursor = 0;
        }

        /// <summary>
        /// With chunkSize 16384 and cursor 20000 this reads chunk 1 at offset 3616; in an unchecked
        /// context the sbyte-to-byte cast keeps the bit pattern, so -1 becomes 255.
        /// </summary>
        private byte get()
        {
            sbyte[] array = (sbyte[])chunks.get(cursor / chunkSize);
            byte value = (byte)array[cursor % chunkSize];
            cursor++;
            return value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public override int Read(
            byte[] buffer, int offset, int count)
        {
            // Copies at most what remains: with length 100, cursor 90 and count 32 it copies 10
            // bytes and returns 10, and at the end it returns 0.
            int capacity = length - cursor;
            int n_read = count >= capacity ? capacity : count;
            for (int i = 0; i < n_read; i++)
            {
                buffer[offset + i] = get();
            }
            return n_read;
        }

        private long start(SeekOrigin origin)
        {
            long result = cursor;
            if (origin.Equals(SeekOrigin.Begin))
                result = 0;
            else if (origin.Equals(SeekOrigin.End))
                result = length;
            return result;
        }

        public virtual long Seek(SeekOrigin origin)
        {
            return Seek(0L, origin);
        }

        public override long Seek(
            long offset, SeekOrigin origin)
        {
            // Position does the range check, so a target below 0 or past length throws before the
            // cursor moves; with cursor 40, Seek(-10, SeekOrigin.Current) leaves it at 30.
            Position = start(origin) + offset;
            return cursor;
        }

        public override void Write(
            byte[] arr, int offset, int length)
        {
            throw new System.NotSupportedException();
        }

        public override void SetLength(long length)
        {
            throw new System.NotSupportedException();
        }

        public override bool CanRead
        {
            get
            {
                bool can = true;
                return can;
            }
        }

        public override bool CanWrite
        {
            get
            {
                bool can = false;
                return can;
            }
        }

        public override bool CanSeek
        {
            get
            {
                bool can = true;
                return can;
            }
        }

        public override long Length
        {
            [JavaThrownExceptions("1;System/IO/IOException;")]
            get
            {
                return length;
            }
        }

        public override long Position
        {
            get
            {
                return cursor;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (value < 0 || value > length)
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                cursor = (int)value;
            }
        }

        public override void Flush()
        {
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }


        [JavaFlags(4227073)]
        public override String ToString() { return ObjectImpl.jloToString(this); }
    }
}
