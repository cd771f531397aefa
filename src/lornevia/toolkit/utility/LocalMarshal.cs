/*
 * Moves primitive values and raw byte ranges between managed arrays and native memory addressed by
 * long values, all through the native library. Element sizes are asked of the native side once, at
 * class initialization, and the array copy methods use them to cap how many elements fit in the
 * target byte range. Array-to-memory copies write through a Writer and memory-to-array copies read
 * through a Reader, each opened at address plus offset with the remaining byte count. The
 * moveMemory overloads only do address arithmetic and clamping before calling the single native
 * moveMemory. Buffer is the base for objects that hold a native buffer handle and release it in
 * dispose().
 */
namespace lornevia.toolkit.utility {

    using System.Runtime.InteropServices;

    using java.lang;

    using lornevia.toolkit;
    using lornevia.toolkit.utility;

    public partial class LocalMarshal {
        /// <summary>
        /// Base for holders of a native buffer handle; buffer starts at 0 and each subclass decides
        /// how dispose() releases it.
        /// </summary>
        public abstract class Buffer {
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public Buffer() {
                this.buffer = 0L;
            }
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public long buffer;
            [com.ms.vjsharp.cor.JavaFlags(1028)]
            public abstract void dispose();
        }

        /// <summary>
        /// Filled during static initialization by calling the native library, so loading this class
        /// needs the library present, or the type initializer fails. The values are byte counts
        /// from the native side, and copy() multiplies and divides by them instead of assuming
        /// fixed widths.
        /// </summary>
        public static readonly int byteSize = size_jbyte();
        public static readonly int shortSize = size_jshort();
        public static readonly int intSize = size_jint();
        public static readonly int longSize = size_jlong();
        public static readonly int long_longSize = size_long_long();
        public static readonly int doubleSize = size_jdouble();
        public static readonly int floatSize = size_jfloat();
        public static readonly int charSize = size_jchar();
        public static readonly int pointerSize = size_pointer();

        /// <summary>
        /// Entry points for opaque read-buffer handles and their addresses; the handles are plain
        /// longs, so nothing in this class frees them automatically.
        /// </summary>
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getReadBuffer")] private static extern long getReadBuffer(int size);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getReadBufferFromArray")] private static extern long getReadBufferFromArray(sbyte[] buffer, int size);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_wrapReadBuffer")] private static extern long wrapReadBuffer(long buffer, int size);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getReadBufferFromWriteBuffer")] private static extern long getReadBufferFromWriteBuffer(long opaqueBuffer);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getReadBufferAddress")] private static extern long getReadBufferAddress(long opaqueBuffer);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_releaseReadBuffer")] private static extern void releaseReadBuffer(long opaqueBuffer);
        /// <summary>
        /// Matching entry points for write-buffer handles.
        /// </summary>
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getWriteBuffer")] private static extern long getWriteBuffer();
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_wrapWriteBuffer")] private static extern long wrapWriteBuffer(long buffer, int size);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_releaseWriteBuffer")] private static extern void releaseWriteBuffer(long buffer);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getWriteBufferAddress")] private static extern long getWriteBufferAddress(long buffer);
        /// <summary>
        /// Each primitive kind has a get, getPad, put and size entry. get and put take a native
        /// address, getPad takes an int offset, and the size entries feed the static fields above.
        /// </summary>
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_get_1jchar")] private static extern char get_jchar(long buffer);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getPad_1jchar")] private static extern int getPad_jchar(int offset);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_put_1jchar")] private static extern void put_jchar(long buffer, char value);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_size_1jchar")] private static extern int size_jchar();
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_get_1jbyte")] private static extern sbyte get_jbyte(long buffer);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getPad_1jbyte")] private static extern int getPad_jbyte(int offset);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_put_1jbyte")] private static extern void put_jbyte(long buffer, sbyte value);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_size_1jbyte")] private static extern int size_jbyte();
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_get_1jshort")] private static extern short get_jshort(long buffer);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getPad_1jshort")] private static extern int getPad_jshort(int offset);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_put_1jshort")] private static extern void put_jshort(long buffer, short value);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_size_1jshort")] private static extern int size_jshort();
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_get_1jint")] private static extern int get_jint(long buffer);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getPad_1jint")] private static extern int getPad_jint(int offset);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_put_1jint")] private static extern void put_jint(long buffer, int value);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_size_1jint")] private static extern int size_jint();
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_get_1jlong")] private static extern long get_jlong(long buffer);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getPad_1jlong")] private static extern int getPad_jlong(int offset);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_put_1jlong")] private static extern void put_jlong(long buffer, long value);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_size_1jlong")] private static extern int size_jlong();
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_get_1long_1long")] private static extern long get_long_long(long buffer);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getPad_1long_1long")] private static extern int getPad_long_long(int offset);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_put_1long_1long")] private static extern void put_long_long(long buffer, long value);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_size_1long_1long")] private static extern int size_long_long();
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_get_1jfloat")] private static extern float get_jfloat(long buffer);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getPad_1jfloat")] private static extern int getPad_jfloat(int offset);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_put_1jfloat")] private static extern void put_jfloat(long buffer, float value);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_size_1jfloat")] private static extern int size_jfloat();
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_get_1jdouble")] private static extern double get_jdouble(long buffer);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getPad_1jdouble")] private static extern int getPad_jdouble(int offset);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_put_1jdouble")] private static extern void put_jdouble(long buffer, double value);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_size_1jdouble")] private static extern int size_jdouble();
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_get_1pointer")] private static extern long get_pointer(long buffer);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_getPad_1pointer")] private static extern int getPad_pointer(int offset);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_put_1pointer")] private static extern void put_pointer(long buffer, long value);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_size_1pointer")] private static extern int size_pointer();
        /// <summary>
        /// Raw memory operations with 64-bit lengths; each moveMemory overload below ends in this
        /// one.
        /// </summary>
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_moveMemory")] public static extern void moveMemory(long source, long dest, long size);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_setMemory")] public static extern void setMemory(long dest, sbyte value, long size);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_searchMemory")] public static extern long searchMemory(long source, sbyte value, long size);
        [DllImport("ixtevio.dll", EntryPoint = "LocalMarshal_compareMemory")] public static extern int compareMemory(long one, long two, long size);

        /// <summary>
        /// Adds each offset to its base address and copies exactly nbytes with no bounds check. For
        /// example, source 1000 with offset 8 and dest 2000 with offset 16 copies from 1008 to
        /// 2016.
        /// </summary>
        public static void moveMemory(long source, long source_offset, long dest, long dest_offset, int nbytes) {
            moveMemory(source + source_offset, dest + dest_offset, (long)nbytes);
        }

        /// <summary>
        /// Copies the smaller of the two sizes, so neither range is overrun: source_size 64 and
        /// dest_size 40 copies 40 bytes.
        /// </summary>
        public static void moveMemory(long source, long source_size, long dest, long dest_size) {
            moveMemory(source, dest, dest_size >= source_size ? source_size : dest_size);
        }

        /// <summary>
        /// Rejects offsets below 0 or beyond their own size, then shifts both addresses and shrinks
        /// both sizes before clamping. With source_size 100 and offset 10, 90 bytes remain; with
        /// dest_size 50 and offset 20, 30 remain, so 30 bytes move. An offset equal to its size is
        /// accepted and gives a zero-byte copy.
        /// </summary>
        public static void moveMemory(long source, long source_size, long source_offset, long dest, long dest_size, long dest_offset) {
            if (source_offset > source_size || source_offset < 0L || dest_offset > dest_size || dest_offset < 0L) {
                throw new java.lang.IllegalArgumentException("offset > size");
            }
            moveMemory(source + source_offset, source_size - source_offset, dest + dest_offset, dest_size - dest_offset);
        }

        /// <summary>
        /// Writes ints from source[source_start_index] onward to destination+offset, stopping when
        /// the array ends or the room (size - offset) is full. It throws when no room remains,
        /// offset is negative, or the start index lies outside the array, so an empty array always
        /// throws.
        /// </summary>
        public static void copy(int[] source, int source_start_index, long destination, long size, long offset) {
            if (size - offset <= 0L || offset < 0L || source_start_index >= source.Length || source_start_index < 0) {
                throw new java.lang.IllegalArgumentException("offset or index out of range");
            }
            // Counts the elements left in the array; if they need more bytes than the room, only
            // whole elements that fit are written. With intSize 4, 8 elements and room 26 give 26
            // / 4 = 6 ints, and the last 2 bytes stay untouched.
            long length = source.Length - source_start_index;
            if (length * intSize > size - offset) {
                length = (size - offset) / intSize;
            }
            // The Writer gets only the bytes from offset onward, so its capacity matches the room
            // the count was clamped to.
            Writer writer = new Writer(destination + offset, (int)(size - offset));
            for (int i = source_start_index; i < length + source_start_index; i++) {
                writer.put(source[i]);
            }
        }

        /// <summary>
        /// Same scheme as the int version with shortSize as the element width; with shortSize 2,
        /// room 7 holds 3 shorts.
        /// </summary>
        public static void copy(short[] source, int source_start_index, long destination, long size, long offset) {
            if (size - offset <= 0L || offset < 0L || source_start_index >= source.Length || source_start_index < 0) {
                throw new java.lang.IllegalArgumentException("offset or index out of range");
            }
            long length = source.Length - source_start_index;
            if (length * shortSize > size - offset) {
                length = (size - offset) / shortSize;
            }
            Writer writer = new Writer(destination + offset, (int)(size - offset));
            for (int i = source_start_index; i < length + source_start_index; i++) {
                writer.put(source[i]);
            }
        }

        /// <summary>
        /// Same scheme for bytes. The count is still divided by byteSize, so it follows the native
        /// byte size instead of assuming 1.
        /// </summary>
        public static void copy(sbyte[] source, int source_start_index, long destination, long size, long offset) {
            if (size - offset <= 0L || offset < 0L || source_start_index >= source.Length || source_start_index < 0) {
                throw new java.lang.IllegalArgumentException("offset or index out of range");
            }
            long length = source.Length - source_start_index;
            if (length * byteSize > size - offset) {
                length = (size - offset) / byteSize;
            }
            Writer writer = new Writer(destination + offset, (int)(size - offset));
            for (int i = source_start_index; i < length + source_start_index; i++) {
                writer.put(source[i]);
            }
        }

        /// <summary>
        /// Reverse direction: fills dest from dest_start_index with ints read from source+offset.
        /// It stops at the end of dest or when the room (size - offset) is used up, so trailing
        /// array slots keep their old values. The same argument checks apply, so an empty dest
        /// always throws.
        /// </summary>
        public static void copy(long source, long size, long offset, int[] dest, int dest_start_index) {
            if (size - offset <= 0L || offset < 0L || dest_start_index >= dest.Length || dest_start_index < 0) {
                throw new java.lang.IllegalArgumentException("offset or index out of range");
            }
            // With intSize 4, a dest of 10 from index 3 has 7 slots, while size 20 and offset 4
            // leave 16 bytes. Since 28 > 16, only 4 ints are read, into dest[3] through dest[6].
            long length = dest.Length - dest_start_index;
            if (length * intSize > size - offset) {
                length = (size - offset) / intSize;
            }
            // Reads sequentially from source+offset, bounded by the remaining byte count.
            Reader reader = new Reader(source + offset, (int)(size - offset));
            for (int i=dest_start_index;i<length+dest_start_index;i++) {
                dest[i] = reader.getInt();
            }
        }

        /// <summary>
        /// Short variant of the read above, filling slots with getShort and capping by room divided
        /// by shortSize.
        /// </summary>
        public static void copy(long source, long size, long offset, short[] dest, int dest_start_index) {
            if (size - offset <= 0L || offset < 0L || dest_start_index >= dest.Length || dest_start_index < 0) {
                throw new java.lang.IllegalArgumentException("offset or index out of range");
            }
            long length = dest.Length - dest_start_index;
            if (length * shortSize > size - offset) {
                length = (size - offset) / shortSize;
            }
            Reader reader = new Reader(source + offset, (int)(size - offset));
            for (int i=dest_start_index;i<length+dest_start_index;i++) {
                dest[i] = reader.getShort();
            }
        }

        /// <summary>
        /// Byte variant; each getByte call fills one slot, and the count is capped by room divided
        /// by byteSize.
        /// </summary>
        public static void copy(long source, long size, long offset, sbyte[] dest, int dest_start_index) {
            if (size - offset <= 0L || offset < 0L || dest_start_index >= dest.Length || dest_start_index < 0) {
                throw new java.lang.IllegalArgumentException("offset or index out of range");
            }
            long length = dest.Length - dest_start_index;
            if (length * byteSize > size - offset) {
                length = (size - offset) / byteSize;
            }
            Reader reader = new Reader(source + offset, (int)(size - offset));
            for (int i=dest_start_index;i<length+dest_start_index;i++) {
                dest[i] = reader.getByte();
            }
        }
    }
}
