/*
 * Gives the toolkit long handles for managed objects, and a family of counted, seekable byte
 * streams behind them. Each JoeStream registers itself in PeerTable when it is built and leaves
 * the table when release drops its count to zero, which then calls the subclass close. JoeMem
 * keeps its bytes in native memory so that map can hand out an address. JoeFile puts one
 * FileStream behind every clone, each with its own position, and counts memory maps. JoePipe reads
 * pieces of other streams end to end, and in JoeMem and JoeFile a shared store counts clones to
 * decide when to free memory or close the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace lornevia.data.dicom
{
    /// <summary>
    /// The toolkit's handles: what Module1 kept as native pointers (JoeStream*, decoders, records,
    /// associations) is a managed object here, and the long that callers pass around is its key.
    /// </summary>
    internal static class PeerTable
    {
        /// <summary>
        /// Guarded by locking the dictionary itself; every member takes that lock.
        /// </summary>
        private static readonly Dictionary<long, object> table = new Dictionary<long, object>();
        /// <summary>
        /// Handles start at 0x10000 and step by 8, giving 0x10000, 0x10008, 0x10010 and so on. They
        /// are never reused, so a removed handle stays invalid.
        /// </summary>
        private static long next = 0x10000;

        internal static long add(object o)
        {
            lock (table)
            {
                long h = next;
                next += 8;
                table[h] = o;
                return h;
            }
        }

        internal static object get(long h)
        {
            lock (table)
            {
                object o;
                // An unknown handle yields null here, without throwing.
                table.TryGetValue(h, out o);
                return o;
            }
        }

        internal static T get<T>(long h) where T : class
        {
            // A missing handle and a handle holding another type both end in the same exception.
            T o = get(h) as T;
            if (o == null)
            {
                throw new java.lang.IllegalStateException("Invalid toolkit handle " + h);
            }
            return o;
        }

        internal static void remove(long h)
        {
            lock (table)
            {
                table.Remove(h);
            }
        }
    }

    /// <summary>
    /// A toolkit stream: a cursor over a file, memory, a chain of other streams, or a stream that
    /// writes DICOM media. It is counted: a DcmIO holding it, or a decoder, encoder or directory
    /// using it, keeps it open, and the last release closes it. A stream handed out by a toolkit
    /// call starts uncounted and belongs to whoever takes it first.
    /// </summary>
    internal abstract class JoeStream
    {
        /// <summary>
        /// Assigned at construction, so every stream is in the table from birth until its last
        /// release.
        /// </summary>
        internal readonly long peer;
        /// <summary>
        /// Starts at 0, because the constructor counts no reference.
        /// </summary>
        private int refs;

        protected JoeStream()
        {
            this.peer = PeerTable.add(this);
        }

        internal static JoeStream of(long peer)
        {
            return PeerTable.get<JoeStream>(peer);
        }

        internal void addRef()
        {
            lock (this)
            {
                this.refs++;
            }
        }

        internal void release()
        {
            bool last;
            lock (this)
            {
                // A release on a stream that was never counted drops refs to -1 and closes it at
                // once. The handle is removed before close runs, so lookups already fail during
                // close.
                last = --this.refs <= 0;
            }
            if (last)
            {
                PeerTable.remove(this.peer);
                this.close();
            }
        }

        internal abstract long position { get; set; }

        internal abstract long length { get; }

        internal virtual string name
        {
            get { return ""; }
        }

        /// <summary>Reads from the position on and moves it; 0 at the end.</summary>
        internal abstract int read(byte[] buffer, int offset, int count);

        internal virtual int write(byte[] buffer, int offset, int count)
        {
            throw new java.io.IOException("The stream can not be written");
        }

        /// <summary>A zero-length write: the data written so far is complete.</summary>
        internal virtual void endOfData()
        {
        }

        internal virtual void setLength(long len)
        {
            throw new java.io.IOException("The stream can not be truncated");
        }

        /// <summary>
        /// Only JoeMem and JoeFile answer true here; on JoeFile every map must be matched by an
        /// unmap, because it counts them.
        /// </summary>
        internal virtual bool canMap()
        {
            return false;
        }

        internal virtual long map()
        {
            throw new java.lang.IllegalStateException("Can not memory map a stream");
        }

        internal virtual void unmap()
        {
        }

        internal virtual JoeStream clone()
        {
            throw new java.lang.UnsupportedOperationException("The stream can not be cloned");
        }

        protected virtual void close()
        {
        }

        internal int read(byte[] buffer)
        {
            // Keeps reading until the buffer is full or a read returns 0, so the count falls short
            // only at the end of the data.
            int done = 0;
            while (done < buffer.Length)
            {
                int n = this.read(buffer, done, buffer.Length - done);
                if (n <= 0)
                {
                    break;
                }
                done += n;
            }
            return done;
        }

        internal void write(byte[] buffer)
        {
            // Unlike read, a write that returns 0 means failure here; JoeMem over memory it does
            // not own returns 0 once full, and that throws.
            int done = 0;
            while (done < buffer.Length)
            {
                int n = this.write(buffer, done, buffer.Length - done);
                if (n <= 0)
                {
                    throw new java.io.IOException("Write failed");
                }
                done += n;
            }
        }

        /// <summary>Reads into native memory; the count read.</summary>
        internal long readTo(long address, long count)
        {
            // Works in chunks of at most 0x40000 bytes, so a count of 600000 moves 262144, 262144,
            // then 75712 bytes. A negative or zero count skips the loop and returns 0.
            byte[] chunk = new byte[(int)Math.Min(Math.Max(count, 0), 0x40000)];
            long done = 0;
            while (done < count)
            {
                int n = this.read(chunk, 0, (int)Math.Min(chunk.Length, count - done));
                if (n <= 0)
                {
                    break;
                }
                // Only the bytes actually read are copied, at address plus done.
                Marshal.Copy(chunk, 0, new IntPtr(address + done), n);
                done += n;
            }
            return done;
        }

        /// <summary>Writes from native memory; the count written.</summary>
        internal long writeFrom(long address, long count)
        {
            byte[] chunk = new byte[(int)Math.Min(Math.Max(count, 0), 0x40000)];
            long done = 0;
            while (done < count)
            {
                int n = (int)Math.Min(chunk.Length, count - done);
                Marshal.Copy(new IntPtr(address + done), chunk, 0, n);
                int w = 0;
                while (w < n)
                {
                    int k = this.write(chunk, w, n - w);
                    if (k <= 0)
                    {
                        // Same chunking as readTo, but a sink that stops accepting makes this
                        // return the bytes written so far instead of throwing.
                        return done + w;
                    }
                    w += k;
                }
                done += n;
            }
            return done;
        }

        /// <summary>Copies count bytes (all that is left when negative) to another stream.</summary>
        internal long copyTo(JoeStream sink, long count)
        {
            byte[] chunk = new byte[0x40000];
            long done = 0;
            // A negative count reads until the source returns 0. The chunk here is always the full
            // 0x40000 bytes.
            while (count < 0 || done < count)
            {
                int n = this.read(chunk, 0, (int)(count < 0 ? chunk.Length : Math.Min(chunk.Length, count - done)));
                if (n <= 0)
                {
                    break;
                }
                int w = 0;
                while (w < n)
                {
                    int k = sink.write(chunk, w, n - w);
                    if (k <= 0)
                    {
                        // Unlike writeFrom, a refusing sink throws here.
                        throw new java.io.IOException("Write failed");
                    }
                    w += k;
                }
                done += n;
            }
            return done;
        }
    }

    /// <summary>
    /// Memory: native memory (so that its address can be handed out), grown on writes past its
    /// end; a clone shares it. Over memory that someone else owns it neither grows nor frees it.
    /// </summary>
    internal class JoeMem : JoeStream
    {
        /// <summary>
        /// Shared by a stream and all its clones. users counts them, and the last close frees ptr
        /// when owned.
        /// </summary>
        private class Store
        {
            internal IntPtr ptr;
            internal long capacity;
            internal long length;
            /// <summary>
            /// False for memory wrapped by address; such memory is never grown, reallocated or
            /// freed.
            /// </summary>
            internal bool owned;
            internal int users;
        }

        private readonly Store store;
        private long pos;
        private readonly string label;

        internal JoeMem(long size) : this(size, "")
        {
        }

        internal JoeMem(long size, string label)
        {
            this.store = new Store();
            // Capacity is at least 16, so size 0 gives capacity 16 and length 0, with memory to
            // grow from.
            this.store.capacity = Math.Max(size, 16);
            this.store.ptr = Marshal.AllocHGlobal(new IntPtr(this.store.capacity));
            // Zeroed so that bytes past length read as zero once a write or setLength exposes
            // them.
            zero(this.store.ptr, this.store.capacity);
            this.store.length = Math.Max(size, 0);
            this.store.owned = true;
            this.store.users = 1;
            this.label = label;
        }

        internal JoeMem(byte[] data, string label) : this(data.Length, label)
        {
            Marshal.Copy(data, 0, this.store.ptr, data.Length);
        }

        /// <summary>
        /// Wraps size bytes at address. Capacity equals size, so writes stop at its end.
        /// </summary>
        internal JoeMem(long address, long size)
        {
            this.store = new Store();
            this.store.ptr = new IntPtr(address);
            this.store.capacity = size;
            this.store.length = size;
            this.store.users = 1;
            this.label = "";
        }

        private JoeMem(Store store, long pos, string label)
        {
            this.store = store;
            this.pos = pos;
            this.label = label;
            lock (store)
            {
                store.users++;
            }
        }

        private static void zero(IntPtr p, long n)
        {
            // Clears in pieces of at most 64 KiB; a size of 0 clears nothing.
            byte[] z = new byte[(int)Math.Min(n, 0x10000)];
            for (long i = 0; i < n; i += z.Length)
            {
                Marshal.Copy(z, 0, new IntPtr(p.ToInt64() + i), (int)Math.Min(z.Length, n - i));
            }
        }

        internal override long position
        {
            get { return this.pos; }
            // Negative positions clamp to 0. A position beyond length is allowed: reads there
            // return 0, and writes extend the data.
            set { this.pos = Math.Max(0, value); }
        }

        internal override long length
        {
            get { return this.store.length; }
        }

        internal override string name
        {
            get { return this.label; }
        }

        internal override int read(byte[] buffer, int offset, int count)
        {
            lock (this.store)
            {
                // Clips the count to what is left between pos and length, so a position at or past
                // length reads 0 bytes.
                int n = (int)Math.Max(0, Math.Min(count, this.store.length - this.pos));
                if (n > 0)
                {
                    Marshal.Copy(new IntPtr(this.store.ptr.ToInt64() + this.pos), buffer, offset, n);
                    this.pos += n;
                }
                return n;
            }
        }

        internal override int write(byte[] buffer, int offset, int count)
        {
            lock (this.store)
            {
                long end = this.pos + count;
                if (end > this.store.capacity)
                {
                    if (!this.store.owned)
                    {
                        // Memory wrapped by address clips the write to the space left, returning 0
                        // when full; write(byte[]) turns that 0 into an exception.
                        count = (int)Math.Max(0, this.store.capacity - this.pos);
                        end = this.pos + count;
                    }
                    else
                    {
                        // Capacity either doubles or jumps straight to end, whichever is larger.
                        // For example, capacity 64 with end 70 gives 128, and capacity 16 with end
                        // 110 gives 110.
                        long cap = Math.Max(end, this.store.capacity * 2);
                        // The reallocation may move the block, so an address from map is stale
                        // after any growth.
                        this.store.ptr = Marshal.ReAllocHGlobal(this.store.ptr, new IntPtr(cap));
                        // Only the new tail is zeroed; the reallocation keeps the old bytes.
                        zero(new IntPtr(this.store.ptr.ToInt64() + this.store.capacity), cap - this.store.capacity);
                        this.store.capacity = cap;
                    }
                }
                if (count > 0)
                {
                    Marshal.Copy(buffer, offset, new IntPtr(this.store.ptr.ToInt64() + this.pos), count);
                }
                // pos moves to end, and length rises only when the write reached past it.
                this.pos = end;
                if (end > this.store.length)
                {
                    this.store.length = end;
                }
                return count;
            }
        }

        internal override void setLength(long len)
        {
            lock (this.store)
            {
                // Clamped to the range 0 to capacity, so the length shrinks freely but can grow
                // only over bytes already allocated.
                this.store.length = Math.Min(Math.Max(0, len), this.store.capacity);
            }
        }

        internal override bool canMap()
        {
            return true;
        }

        internal override long map()
        {
            // The address holds only until a write grows the store or the last user closes it.
            return this.store.ptr.ToInt64();
        }

        internal override JoeStream clone()
        {
            // The clone shares the store and starts at this stream's position, then moves on its
            // own.
            return new JoeMem(this.store, this.pos, this.label);
        }

        /// <summary>The content as an array.</summary>
        internal byte[] toArray()
        {
            lock (this.store)
            {
                // Copies length bytes, not capacity.
                byte[] data = new byte[this.store.length];
                Marshal.Copy(this.store.ptr, data, 0, data.Length);
                return data;
            }
        }

        protected override void close()
        {
            lock (this.store)
            {
                // Frees the memory only when the last user closes and the memory is owned; wrapped
                // memory stays the caller's.
                if (--this.store.users == 0 && this.store.owned)
                {
                    Marshal.FreeHGlobal(this.store.ptr);
                    this.store.ptr = IntPtr.Zero;
                    this.store.capacity = this.store.length = 0;
                }
            }
        }
    }

    /// <summary>
    /// A file; clones share the open file, each with its own position. Mapping maps the whole
    /// file, counted, so that every user sees one address.
    /// </summary>
    internal class JoeFile : JoeStream
    {
        /// <summary>
        /// Shared by a file stream and all its clones: one FileStream, one user count and one
        /// mapping.
        /// </summary>
        private class Store
        {
            internal FileStream fs;
            internal string path;
            internal bool readOnly;
            internal int users;
            internal MemoryMappedFile mmf;
            internal MemoryMappedViewAccessor view;
            internal long address;
            /// <summary>
            /// Counts map calls not yet undone; the mapping exists only while this is above 0.
            /// </summary>
            internal int maps;
        }

        private readonly Store store;
        private long pos;

        internal JoeFile(string path, bool readOnly, bool truncate)
        {
            this.store = new Store();
            this.store.path = path;
            this.store.readOnly = readOnly;
            this.store.users = 1;
            try
            {
                if (readOnly)
                {
                    // Read-only needs an existing file. The share flags let other handles read,
                    // write or delete the file meanwhile.
                    this.store.fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                }
                else
                {
                    // Create empties an existing file, while OpenOrCreate keeps its content.
                    this.store.fs = new FileStream(path, truncate ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
                }
            }
            catch (FileNotFoundException)
            {
                // Both not-found cases, a missing directory included, become FileNotFoundException
                // with the path. They are caught ahead of IOException, from which they derive.
                throw new java.io.FileNotFoundException(path);
            }
            catch (DirectoryNotFoundException)
            {
                throw new java.io.FileNotFoundException(path);
            }
            catch (IOException e)
            {
                // Other failures become an IOException prefixed with the path.
                throw new java.io.IOException(path + ": " + e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new java.io.IOException(path + ": " + e.Message);
            }
        }

        private JoeFile(Store store, long pos)
        {
            this.store = store;
            this.pos = pos;
            lock (store)
            {
                store.users++;
            }
        }

        internal override long position
        {
            get { return this.pos; }
            set { this.pos = Math.Max(0, value); }
        }

        internal override long length
        {
            get
            {
                lock (this.store)
                {
                    // Taken from the shared file, so writes or setLength through any clone show
                    // here.
                    return this.store.fs.Length;
                }
            }
        }

        internal override string name
        {
            get { return this.store.path; }
        }

        internal override int read(byte[] buffer, int offset, int count)
        {
            lock (this.store)
            {
                // Each call reseeks the shared FileStream to this clone's own position under the
                // store lock, since other clones move it too.
                this.store.fs.Position = this.pos;
                int n = this.store.fs.Read(buffer, offset, count);
                this.pos += n;
                return n;
            }
        }

        internal override int write(byte[] buffer, int offset, int count)
        {
            lock (this.store)
            {
                if (this.store.readOnly)
                {
                    throw new java.io.IOException(this.store.path + " is opened read-only");
                }
                this.store.fs.Position = this.pos;
                this.store.fs.Write(buffer, offset, count);
                // FileStream.Write writes everything or throws, so count is returned as it was
                // passed.
                this.pos += count;
                return count;
            }
        }

        internal override void setLength(long len)
        {
            lock (this.store)
            {
                // The new length is neither clamped nor applied to pos, so a clone's position may
                // end up past the new end.
                this.store.fs.SetLength(len);
            }
        }

        internal override bool canMap()
        {
            return true;
        }

        internal override unsafe long map()
        {
            lock (this.store)
            {
                if (this.store.maps == 0)
                {
                    // Flushes buffered writes first, so the mapping sees them.
                    this.store.fs.Flush();
                    MemoryMappedFileAccess access = this.store.readOnly ? MemoryMappedFileAccess.Read : MemoryMappedFileAccess.ReadWrite;
                    // A capacity of 0 maps the file at its current size, and leaveOpen keeps fs
                    // open when the mapping is disposed.
                    this.store.mmf = MemoryMappedFile.CreateFromFile(this.store.fs, null, 0, access, null, HandleInheritability.None, true);
                    this.store.view = this.store.mmf.CreateViewAccessor(0, 0, access);
                    byte* p = null;
                    this.store.view.SafeMemoryMappedViewHandle.AcquirePointer(ref p);
                    // Adds the view's PointerOffset, so the address is the file's first byte
                    // rather than the start of the mapped pages.
                    this.store.address = (long)p + this.store.view.PointerOffset;
                }
                // Later calls reuse the one mapping, so every caller gets the same address, and
                // each call needs its own unmap.
                this.store.maps++;
                return this.store.address;
            }
        }

        internal override void unmap()
        {
            lock (this.store)
            {
                // An unmap with the count already at 0 is ignored.
                if (this.store.maps > 0 && --this.store.maps == 0)
                {
                    unmapStore(this.store);
                }
            }
        }

        private static void unmapStore(Store store)
        {
            // Releases the pointer before disposing the view it belongs to.
            store.view.SafeMemoryMappedViewHandle.ReleasePointer();
            store.view.Dispose();
            store.mmf.Dispose();
            store.view = null;
            store.mmf = null;
            store.address = 0;
            store.maps = 0;
        }

        internal override JoeStream clone()
        {
            return new JoeFile(this.store, this.pos);
        }

        protected override void close()
        {
            lock (this.store)
            {
                if (--this.store.users == 0)
                {
                    // A mapping still counted when the last user closes is torn down before the
                    // file is disposed.
                    if (this.store.maps > 0)
                    {
                        unmapStore(this.store);
                    }
                    this.store.fs.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// A chain of pieces of other streams, read one after the other (the pieces of a frame that
    /// lies in several fragments).
    /// </summary>
    internal class JoePipe : JoeStream
    {
        private class Piece
        {
            /// <summary>
            /// The piece's own clone of the source, so seeking it never moves the caller's stream.
            /// </summary>
            internal JoeStream source;
            internal long start;
            internal long count;
        }

        /// <summary>
        /// Shared by reference, together with each Piece, between a pipe and its clones.
        /// </summary>
        private readonly List<Piece> pieces;
        private long pos;

        internal JoePipe()
        {
            this.pieces = new List<Piece>();
        }

        /// <summary>
        /// Each clone counts every source once more, matching the one release per source in close.
        /// </summary>
        private JoePipe(List<Piece> pieces, long pos)
        {
            this.pieces = pieces;
            this.pos = pos;
            foreach (Piece p in pieces)
            {
                p.source.addRef();
            }
        }

        /// <summary>Adds the next count bytes of the source, from where it stands.</summary>
        internal void add(JoeStream source, long count)
        {
            Piece p = new Piece();
            // The clone starts uncounted, and the pipe takes its one reference. start is read from
            // the original, which add does not move; a source at position 100 with count 50
            // contributes its bytes 100 to 149.
            p.source = source.clone();
            p.source.addRef();
            p.start = source.position;
            p.count = count;
            this.pieces.Add(p);
        }

        internal override long position
        {
            get { return this.pos; }
            set { this.pos = Math.Max(0, value); }
        }

        internal override long length
        {
            get
            {
                // The length is the sum of the piece counts, without checking how long each source
                // really is.
                long n = 0;
                foreach (Piece p in this.pieces)
                {
                    n += p.count;
                }
                return n;
            }
        }

        internal override int read(byte[] buffer, int offset, int count)
        {
            // Finds the piece holding pos by adding up the counts, and stops a read at that
            // piece's end. So with pieces of 50 and 30 bytes, pos 45 and count 20, one call
            // returns 5 bytes from the first piece; the next starts the second piece at its start.
            long at = 0;
            foreach (Piece p in this.pieces)
            {
                if (this.pos < at + p.count)
                {
                    // Locked on the piece because clones share its source and that source's
                    // position.
                    lock (p)
                    {
                        p.source.position = p.start + (this.pos - at);
                        int n = p.source.read(buffer, offset, (int)Math.Min(count, at + p.count - this.pos));
                        this.pos += n;
                        return n;
                    }
                }
                at += p.count;
            }
            // pos lies past the last piece, which reads as end of data.
            return 0;
        }

        internal override JoeStream clone()
        {
            return new JoePipe(this.pieces, this.pos);
        }

        protected override void close()
        {
            foreach (Piece p in this.pieces)
            {
                // Releases each source once, balancing the reference taken in add or in the
                // cloning constructor.
                p.source.release();
            }
        }
    }
}
