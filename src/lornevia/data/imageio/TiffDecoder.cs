/*
 * Parses the header and image file directory chain of a TIFF stream and exposes each directory's
 * tag entries, reading entry values on demand. TiffDecoder's constructor checks the byte order
 * mark and the value 42, then follows the chain of directory offsets and builds a Directory for
 * each one. Each Directory builds one Entry per 12-byte record. Directory and Entry keep a
 * reference to the decoder and share its single Reader, so value lookups seek that reader and move
 * its position. TiffFile supplies a Reader over a read-only RandomAccessFile.
 */
using java.io;
using java.lang;
using java.util;
using lornevia.data.imageio;
using com.ms.vjsharp.lang;

namespace lornevia.data.imageio
{
    public abstract partial class TiffDecoder : Tiff
    {
        /// <summary>
        /// Shared by every Directory and Entry. dispose sets it to null, which is how dispose knows
        /// it has already run.
        /// </summary>
        private Reader _in;
        public readonly string file;
        /// <summary>
        /// Set only from the first two header bytes, and exposed to callers through
        /// Directory.isLittleEndian.
        /// </summary>
        private readonly bool littleEndian;
        /// <summary>
        /// Holds the directories in file order, as found by following each next offset.
        /// </summary>
        private Vector dirs;

        public TiffDecoder(string file, Reader _in)
            : base()
        {
            this.file = file;
            this._in = _in;
            int i = 2;
            // Holds the two-byte order mark. 73 73 is ASCII "II" (little-endian) and 77 77 is "MM"
            // (big-endian); anything else is rejected.
            sbyte[] arr = new sbyte[i];
            _in.read(arr);
            if (arr[0] == 73 && arr[1] == 73)
            {
                littleEndian = true;
            }
            else if (arr[0] == 77 && arr[1] == 77)
            {
                littleEndian = false;
            }
            else
            {
                throw new IOException("invalid file format");
            }
            // The field after the mark must be 42, or the stream is not accepted.
            int num = getShort();
            if (num != 42)
            {
                throw new IOException("invalid file format");
            }
            // Offset of the first directory. The loop stops on any value not greater than zero, so
            // 0 ends the chain, and so does an offset read with its top bit set.
            int next = getInt();
            dirs = new Vector();
            // Remembers the offsets already visited. A chain that points back to an earlier
            // directory (say 8 -> 200 -> 8) stops after two directories instead of looping
            // forever.
            HashSet visited = new HashSet();
            while (next > 0)
            {
                if (!visited.add(new Integer(next)))
                {
                    break;
                }
                // Directory reads from the reader's current position, so the seek must come first.
                _in.seek(next);
                Directory current = new Directory(this);
                dirs.add(current);
                next = current.next;
            }
        }

        /// <summary>
        /// Closes the reader only once; a second call finds _in null and does nothing. A close
        /// failure is only logged, and the fields are still cleared.
        /// </summary>
        public virtual void dispose()
        {
            if (_in != null)
            {
                try
                {
                    _in.close();
                }
                catch (IOException t)
                {
                    logger().debug(t);
                }
                _in = null;
                dirs = null;
            }
        }

        /// <summary>
        /// Must be called before dispose, since dispose sets dirs to null.
        /// </summary>
        public virtual Iterator iterator()
        {
            return this.dirs.iterator();
        }

        /// <summary>
        /// Minimal random-access source. Positions are absolute byte offsets from the start of the
        /// stream.
        /// </summary>
        public interface Reader
        {
            int read(sbyte[] buffer);
            int read();
            void seek(long ofs);
            long position();
            void close();
        }

        public sealed class Directory
        {
            /// <summary>
            /// Absolute offset of the directory's entry-count field, used only for the hex prefix
            /// in ToString.
            /// </summary>
            private readonly long pos;
            private readonly Vector entries;
            /// <summary>
            /// Offset of the following directory, read after the last entry; 0 ends the chain.
            /// </summary>
            public readonly int next;

            /// <summary>
            /// Expects the reader to sit on the directory start. It reads a 2-byte entry count,
            /// then that many 12-byte entries back to back, then the 4-byte next offset.
            /// </summary>
            public Directory(TiffDecoder outer)
            {
                decoder = outer;
                pos = outer._in.position();
                int size = outer.getShort();
                entries = new Vector(size);
                for (int i = 0; i < size; i++)
                {
                    entries.add(new Entry(outer));
                }
                next = outer.getInt();
            }

            public override string ToString()
            {
                StringBuffer buf = new StringBuffer().append(Integer.toHexString((int)pos)).append("\t").append("Number of Directory Entries").append("\t").append(entries.size()).append("\n");
                for (int i = 0; i < entries.size(); i++)
                {
                    buf.append(entries.get(i)).append("\n");
                }
                return buf.ToString();
            }

            public int size()
            {
                return this.entries.size();
            }

            public Iterator iterator()
            {
                return this.entries.iterator();
            }

            /// <summary>
            /// Scans the entries in order and returns the first one with the tag, or null when none
            /// matches. Later entries with the same tag are never returned.
            /// </summary>
            public Entry seek(int tag)
            {
                Iterator it = iterator();
                while (it.hasNext())
                {
                    Entry e = (Entry)it.next();
                    if (e.tag == tag)
                    {
                        return e;
                    }
                }
                return null;
            }

            public string file()
            {
                return decoder.file;
            }

            public bool isLittleEndian()
            {
                return decoder.littleEndian;
            }

            public new object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            private TiffDecoder decoder;
        }

        public sealed partial class Entry
        {
            /// <summary>
            /// Absolute offset of this 12-byte record; inline values are read relative to it.
            /// </summary>
            private readonly long pos;
            public readonly int tag;
            public readonly int field;
            public readonly int count;
            /// <summary>
            /// Holds either the value itself, when it fits in the record, or the file offset where
            /// the values start.
            /// </summary>
            public readonly int value_offset;

            /// <summary>
            /// Reads the tag (2 bytes), field type (2), count (4) and the 4-byte value/offset slot.
            /// A single field-3 or field-8 value fills only the first two bytes of the slot. The
            /// other two bytes are read and dropped so the reader ends on the next record.
            /// </summary>
            public Entry(TiffDecoder outer)
            {
                decoder = outer;
                pos = outer._in.position();
                tag = outer.getShort();
                field = outer.getShort();
                count = outer.getInt();
                if ((field == 3 || field == 8) && (count == 1))
                {
                    value_offset = outer.getShort();
                    outer.getShort();
                }
                else
                {
                    value_offset = outer.getInt();
                }
            }

            public override string ToString()
            {
                return new StringBuffer(80).append(Integer.toHexString((int)pos)).append("\t").append(Tiff.Tag.toString(tag)).append("\t").append(Tiff.Field.toString(field)).append("\t").append(count).append("\t").append(valueString()).ToString();
            }

            /// <summary>
            /// Treats the 32-bit value as unsigned: for i = -1 the result is 4294967295 rather than
            /// -1.
            /// </summary>
            private long toLong(int i)
            {
                return 4294967295L & i;
            }

            private long offset()
            {
                return this.toLong(value_offset);
            }

            private void checkCount()
            {
                if (count < 0)
                {
                    throw new IOException("invalid file format");
                }
            }

            /// <summary>
            /// The count includes the trailing NUL, so count - 1 bytes are read; a count of 6 gives
            /// a 5-character string. Strings of up to 4 bytes sit inline at pos + 8, just past tag,
            /// type and count; longer ones are read at the offset.
            /// </summary>
            private string getStringValue()
            {
                checkCount();
                if (count <= 1)
                {
                    return "";
                }
                sbyte[] buf = new sbyte[count - 1];
                this.decoder._in.seek(count <= 4 ? pos + 8 : this.offset());
                this.decoder._in.read(buf);
                return StringImpl.createString(buf);
            }

            /// <summary>
            /// Reads two signed ints at the offset and divides them; for example, 72 and 1 give
            /// 72.0. A zero denominator yields 0.0 instead of infinity or NaN.
            /// </summary>
            private Double getRationalValue()
            {
                this.decoder._in.seek(this.offset());
                int numerator = this.decoder.getInt();
                int denominator = this.decoder.getInt();
                if (denominator != 0)
                {
                    return new Double(numerator / (double)denominator);
                }
                return new Double(0.0);
            }

            /// <summary>
            /// With a single value, the number is already in value_offset and no read is needed.
            /// Otherwise, count ints are read starting at the offset.
            /// </summary>
            private int[] getIntArray()
            {
                int[] arr;
                int i;
                if (count == 1)
                {
                    int[] intArr = new int[1];
                    intArr[0] = value_offset;
                    return intArr;
                }
                checkCount();
                this.decoder._in.seek(this.offset());
                arr = new int[count];
                for (i = 0; i < count; i++)
                {
                    arr[i] = this.decoder.getInt();
                }
                return arr;
            }

            /// <summary>
            /// Multi-value results are widened as unsigned, so 0xFFFFFFFF on file becomes
            /// 4294967295.
            /// </summary>
            public long[] getLongArray()
            {
                long[] arr;
                int i;
                if (count == 1)
                {
                    long[] longArr = new long[1];
                    longArr[0] = value_offset;
                    return longArr;
                }
                checkCount();
                this.decoder._in.seek(this.offset());
                arr = new long[count];
                for (i = 0; i < count; i++)
                {
                    arr[i] = this.toLong(this.decoder.getInt());
                }
                return arr;
            }

            /// <summary>
            /// Chooses a reader by TIFF field type. Type 2 (ASCII) gives a string, 5 (RATIONAL) a
            /// Double, 3 (SHORT) goes to getShortArray and 4 (LONG) to unsigned longs. Type 8 and
            /// every other type fall back to getIntArray. Reads that seek move the shared reader's
            /// position.
            /// </summary>
            public object value()
            {
                int f = field;
                switch (f)
                {
                    case 2:
                        return getStringValue();
                    case 5:
                        return getRationalValue();
                    default:
                        if (f == 3)
                        {
                            return getShortArray();
                        }
                        else if (f == 8)
                        {
                            return getIntArray();
                        }
                        else if (f == 4)
                        {
                            return getLongArray();
                        }
                        else
                        {
                            return getIntArray();
                        }
                }
            }

            public new object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            private TiffDecoder decoder;
        }
    }

    public class TiffFile : TiffDecoder
    {
        /// <summary>
        /// Opens the file, and through the base constructor parses every directory before
        /// returning; the caller must call dispose to close the file.
        /// </summary>
        public TiffFile(string file)
            : base(file, new FileReader(new File(file)))
        {
        }

        private class FileReader : Reader
        {
            public FileReader(File file)
            {
                // Opened read-only. Each Reader method maps onto one call on this
                // RandomAccessFile.
                @in = new RandomAccessFile(file, "r");
            }

            public virtual int read(sbyte[] buffer)
            {
                return @in.read(buffer);
            }

            public virtual int read()
            {
                return @in.read();
            }

            public virtual void seek(long ofs)
            {
                @in.seek(ofs);
            }

            /// <summary>
            /// The file pointer is the absolute offset that Directory and Entry record as their
            /// positions.
            /// </summary>
            public virtual long position()
            {
                return @in.getFilePointer();
            }

            public virtual void close()
            {
                @in.close();
            }

            public new virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }

            public RandomAccessFile @in;
        }
    }
}
