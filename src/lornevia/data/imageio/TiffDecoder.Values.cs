/*
 * Reads the 16- and 32-bit values of a TIFF-style stream in the file's byte order, and turns an
 * entry's value into a short array or into text. Both readers take their bytes from the shared
 * `_in` stream and honour the decoder's `littleEndian` flag, so they read from wherever that
 * stream currently stands.
 */
using java.io;
using java.lang;
using com.ms.vjsharp.lang;

namespace lornevia.data.imageio
{
    public abstract partial class TiffDecoder
    {
        /// <summary>
        /// Reads an unsigned 16-bit value in the byte order of the file.
        /// </summary>
        private int getShort()
        {
            int b0 = _in.read();
            int b1 = _in.read();
            // `read()` returns -1 at end of stream, so the OR of the two bytes is negative exactly
            // when either read hit the end.
            if ((b0 | b1) < 0)
            {
                throw new EOFException(file);
            }
            // For example, the bytes 0x12 then 0x34 give 0x3412 in little-endian order and 0x1234
            // in big-endian order.
            return littleEndian ? (b1 << 8) | b0 : (b0 << 8) | b1;
        }

        /// <summary>
        /// Reads a 32-bit value in the byte order of the file.
        /// </summary>
        private int getInt()
        {
            int lo = getShort();
            int hi = getShort();
            // In little-endian order the first short read is the low half: the shorts 0x5678 then
            // 0x1234 give 0x12345678.
            return littleEndian ? (hi << 16) | lo : (lo << 16) | hi;
        }

        public sealed partial class Entry
        {
            private short[] getShortArray()
            {
                if (count == 1)
                {
                    // A single value is taken from `value_offset` and truncated to 16 bits; no
                    // stream access is needed.
                    return new short[] { (short)value_offset };
                }
                checkCount();
                short[] arr = new short[count];
                // Two values fit in the entry itself; more are stored at the offset.
                if (count == 2)
                {
                    long here = this.decoder._in.position();
                    this.decoder._in.seek(this.pos + 8);
                    arr[0] = (short)this.decoder.getShort();
                    arr[1] = (short)this.decoder.getShort();
                    // The earlier stream position is restored, so a caller reading the directory
                    // sequentially is not disturbed.
                    this.decoder._in.seek(here);
                    return arr;
                }
                // Three or more values are read in order from the entry's offset, and the stream
                // is left just after the last value.
                this.decoder._in.seek(this.offset());
                for (int i = 0; i < count; i++)
                {
                    arr[i] = (short)this.decoder.getShort();
                }
                return arr;
            }

            /// <summary>
            /// The value as text, arrays as their elements separated by blanks.
            /// </summary>
            private string valueString()
            {
                object v = value();
                if (v is short[])
                {
                    StringBuffer buf = new StringBuffer();
                    short[] a = (short[])v;
                    for (int i = 0; i < a.Length; i++)
                    {
                        // The first element gets no leading blank, so a short[] of {1, 2, 3}
                        // yields "1 2 3".
                        buf.append(i == 0 ? "" : " ").append(a[i]);
                    }
                    return buf.ToString();
                }
                if (v is int[])
                {
                    StringBuffer buf = new StringBuffer();
                    int[] a = (int[])v;
                    for (int i = 0; i < a.Length; i++)
                    {
                        buf.append(i == 0 ? "" : " ").append(a[i]);
                    }
                    return buf.ToString();
                }
                if (v is long[])
                {
                    StringBuffer buf = new StringBuffer();
                    long[] a = (long[])v;
                    for (int i = 0; i < a.Length; i++)
                    {
                        buf.append(i == 0 ? "" : " ").append(a[i]);
                    }
                    return buf.ToString();
                }
                // Values that are not arrays use their own `ToString`, and a null value becomes
                // the text "null".
                return v == null ? "null" : v.ToString();
            }
        }
    }
}
