using System;

namespace lornevia.data.dicom
{
    /// <summary>
    /// The managed DcmIO over the toolkit streams of JoeStream.cs: a file, memory (with an
    /// address to hand out), a chain of other streams' pieces, a media security filter, or a
    /// stream the toolkit handed out by its peer.
    /// </summary>
    public partial class DcmIO
    {
        public static readonly Port PORT_IN = Port.IN;

        /// <summary>Holds a toolkit stream while this DcmIO lives.</summary>
        public DcmIO(long peer)
        {
            if (peer != 0)
            {
                JoeStream.of(peer).addRef();
            }
            this.peer = peer;
        }

        /// <summary>A media security filter, or a copy of one (its certificates and keys).</summary>
        public DcmIO(DcmIO filter)
        {
            this.own(filter == null ? new JoeCms() : ((JoeCms)filter.stream()).copy());
        }

        /// <summary>
        /// Memory: what the input stream holds, or, without one, size bytes of zeros to write over.
        /// </summary>
        public DcmIO(java.io.InputStream @is, int size)
        {
            if (@is == null)
            {
                this.own(new JoeMem(size));
            }
            else
            {
                System.IO.MemoryStream all = new System.IO.MemoryStream(Math.Max(size, 0));
                sbyte[] chunk = new sbyte[0x10000];
                for (int n; (n = @is.read(chunk, 0, chunk.Length)) > 0; )
                {
                    all.Write((byte[])(Array)chunk, 0, n);
                }
                this.own(new JoeMem(all.ToArray(), ""));
            }
        }

        /// <summary>
        /// A file by its path or file: URI, or a document by its http(s): URL (read only).
        /// </summary>
        public DcmIO(string name, bool @readonly, bool truncate)
        {
            string lower = name.ToLowerInvariant();
            if (lower.StartsWith("http:") || lower.StartsWith("https:"))
            {
                if (!@readonly)
                {
                    throw new java.io.IOException("Can not write to " + name);
                }
                byte[] data;
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    data = client.DownloadData(name);
                }
                this.own(new JoeMem(data, name));
            }
            else
            {
                if (lower.StartsWith("file:"))
                {
                    name = new Uri(name).LocalPath;
                }
                this.own(new JoeFile(name, @readonly, truncate));
            }
        }

        /// <summary>Memory that someone else owns, at address, of length bytes.</summary>
        public DcmIO(long address, int length, bool @readonly)
        {
            this.own(new JoeMem(address, length));
        }

        public static DcmIO createIO(DcmIO.IOType type, string name, int size)
        {
            JoeStream s;
            switch (type)
            {
                case IOType.JOENIO_TYPE_MEM:
                    s = new JoeMem(size, name == null ? "" : name);
                    break;
                case IOType.JOENIO_TYPE_BLOCK:
                    s = new JoePipe();
                    break;
                case IOType.JOENIO_TYPE_FILE:
                    s = new JoeFile(name, false, false);
                    break;
                case IOType.JOENIO_TYPE_CMS:
                    s = new JoeCms();
                    break;
                default:
                    throw new java.lang.IllegalArgumentException("Unsupported stream type " + type);
            }
            return new DcmIO(s.peer);
        }

        /// <summary>
        /// Writes where a range of a file lies (its name, offset and length, in the form of Java's
        /// DataOutput) to the sink, in place of the data itself.
        /// </summary>
        public static void serializeMapping(string file, int offset, int length, DcmIO sink)
        {
            byte[] utf = System.Text.Encoding.UTF8.GetBytes(file);
            byte[] record = new byte[2 + utf.Length + 8];
            record[0] = (byte)(utf.Length >> 8);
            record[1] = (byte)utf.Length;
            Array.Copy(utf, 0, record, 2, utf.Length);
            DcmDicomTk.putInt(record, 2 + utf.Length, offset, true);
            DcmDicomTk.putInt(record, 6 + utf.Length, length, true);
            sink.stream().write(record);
        }

        private void own(JoeStream s)
        {
            s.addRef();
            this.peer = s.peer;
        }

        internal JoeStream stream()
        {
            long p = this.peer;
            if (p == 0)
            {
                throw new java.lang.IllegalStateException("The stream is closed");
            }
            return JoeStream.of(p);
        }

        public virtual void dispose()
        {
            this.ReleaseResources();
        }

        private void ReleaseNative()
        {
            long p;
            lock (sync)
            {
                p = this.peer;
                this.peer = 0;
            }
            JoeStream s = p == 0 ? null : PeerTable.get(p) as JoeStream;
            if (s != null)
            {
                s.release();
            }
        }

        ~DcmIO()
        {
            this.ReleaseNative();
        }

        /// <summary>
        /// Reads up to count bytes into native memory at address, from position (or from where the
        /// stream stands when position is negative); the count read.
        /// </summary>
        public virtual long read(long address, long position, long count)
        {
            JoeStream s = this.stream();
            lock (s)
            {
                if (position >= 0)
                {
                    s.position = position;
                }
                return s.readTo(address, count);
            }
        }

        public virtual long read(long position, long count, sbyte[] buffer)
        {
            return this.read(position, count, (byte[])(Array)buffer);
        }

        public virtual long read(long position, long count, byte[] buffer)
        {
            JoeStream s = this.stream();
            lock (s)
            {
                if (position >= 0)
                {
                    s.position = position;
                }
                int want = (int)Math.Min(count, buffer.Length);
                int done = 0;
                while (done < want)
                {
                    int n = s.read(buffer, done, want - done);
                    if (n <= 0)
                    {
                        break;
                    }
                    done += n;
                }
                return done;
            }
        }

        /// <summary>A 32-bit little-endian value from where the stream stands.</summary>
        public virtual int readInt()
        {
            byte[] b = new byte[4];
            if (this.read(-1, 4, b) != 4)
            {
                throw new java.io.EOFException();
            }
            return DcmDicomTk.getInt(b, 0, false);
        }

        public virtual long skip(long n)
        {
            JoeStream s = this.stream();
            lock (s)
            {
                long left = s.length - s.position;
                if (n > left)
                {
                    n = Math.Max(0, left);
                }
                s.position += n;
                return n;
            }
        }

        /// <summary>
        /// Writes count bytes from native memory at address; the count written. A write of no bytes
        /// tells the stream that its data is complete.
        /// </summary>
        public virtual long write(long address, long count)
        {
            JoeStream s = this.stream();
            lock (s)
            {
                if (count == 0)
                {
                    s.endOfData();
                    return 0;
                }
                return s.writeFrom(address, count);
            }
        }

        public virtual long write(sbyte[] buffer, int count)
        {
            JoeStream s = this.stream();
            lock (s)
            {
                if (count == 0)
                {
                    s.endOfData();
                    return 0;
                }
                byte[] b = new byte[count];
                Buffer.BlockCopy(buffer, 0, b, 0, count);
                s.write(b);
                return count;
            }
        }

        public virtual int getPosition()
        {
            return (int)this.stream().position;
        }

        public virtual void setPosition(long position)
        {
            this.stream().position = position;
        }

        public virtual int getLength()
        {
            return (int)this.stream().length;
        }

        public virtual string getName()
        {
            return this.stream().name;
        }

        /// <summary>
        /// Joins another stream at a port: at DATA a memory stream takes mode bytes of it, from
        /// where it stands, a chain takes those bytes as its next piece, and a filter takes it as
        /// the data it reads (mode 0) or writes (1), or as the file it rewrites (2); SERIALIZE
        /// writes all of this stream to the other; the other ports set a filter's keys and
        /// algorithm.
        /// </summary>
        public virtual void connect(DcmIO.Port port, DcmIO other, int mode)
        {
            JoeStream s = this.stream();
            JoeStream o = other == null ? null : other.stream();
            if (s is JoeCms)
            {
                ((JoeCms)s).connect(port, o, mode);
                return;
            }
            switch (port)
            {
                case Port.DATA:
                    if (s is JoePipe)
                    {
                        ((JoePipe)s).add(o, mode);
                    }
                    else
                    {
                        o.copyTo(s, mode);
                    }
                    break;
                case Port.SERIALIZE:
                    JoeStream all = s.clone();
                    all.addRef();
                    try
                    {
                        all.position = 0;
                        all.copyTo(o, -1);
                    }
                    finally
                    {
                        all.release();
                    }
                    break;
                default:
                    throw new java.lang.IllegalArgumentException("Port " + port + " needs a media security filter");
            }
        }

        /// <summary>Another DcmIO over the same data, with a position of its own.</summary>
        public virtual DcmIO getClone()
        {
            return new DcmIO(this.stream().clone().peer);
        }

        public virtual bool canMap()
        {
            return this.stream().canMap();
        }

        public virtual long getMapAddress()
        {
            return this.stream().map();
        }

        public virtual void releaseMapAdress()
        {
            this.stream().unmap();
        }

        /// <summary>
        /// Whether all of the stream's data is there: the toolkit hands out a message's data only
        /// once it has come in full, and files and memory are whole.
        /// </summary>
        public virtual bool isComplete()
        {
            this.stream();
            return true;
        }

        /// <summary>Copies the rest of this stream to the sink.</summary>
        public virtual void readTo(DcmIO sink)
        {
            JoeStream s = this.stream();
            lock (s)
            {
                s.copyTo(sink.stream(), -1);
            }
        }
    }
}
