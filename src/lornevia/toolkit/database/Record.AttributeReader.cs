/*
 * Decodes one attribute of a retrieved record from a ReadBuffer: a fixed header, then a value
 * whose form depends on the column type. String-like types become a String cut at the first NUL.
 * Numeric types become arrays sized by the byte length divided by the element size. Any other type
 * is kept as raw bytes. Afterwards the buffer is aligned to 8 bytes so the next attribute starts
 * on that boundary.
 */
namespace lornevia.toolkit.database
{
    using lornevia.toolkit;

    public partial class Record
    {
        public partial class Attribute
        {
            /// <summary>
            /// Reads one retrieved attribute: tag, column type, sub-item, offset and the length of
            /// the value, then the value (text for string columns, an array of the column's
            /// numbers, or the raw bytes of a bulk), padded to 8 bytes.
            /// </summary>
            public Attribute(ReadBuffer message)
            {
                // The header is read in wire order: tag as an int, type and sub as shorts, then
                // ofs and length as ints, 16 bytes in all.
                this.tag = message.getInt();
                this.type = message.getShort();
                this.sub = message.getShort();
                this.ofs = message.getInt();
                // length is the value's size in bytes, not a count of elements.
                int length = message.getInt();
                switch (this.type)
                {
                    case Command.DT_STR:
                    case Command.DT_VSTR:
                    case Command.DT_UID:
                        // All length bytes are consumed, even those after the NUL, which keeps the
                        // buffer positioned at the end of the value. For example, "abc" followed
                        // by five NULs gives "abc".
                        sbyte[] text = message.getBytes(length);
                        int end = 0;
                        while (end < text.Length && text[end] != 0)
                            end++;
                        sbyte[] chars = new sbyte[end];
                        System.Array.Copy(text, chars, end);
                        this.content = com.ms.vjsharp.lang.StringImpl.createString(chars);
                        break;
                    case Command.DT_INT16:
                        // Element counts round down: length 6 gives 3 shorts, and for DT_INT32
                        // length 10 gives 2 ints, with the loop leaving the last 2 bytes unread.
                        short[] shorts = new short[length / 2];
                        for (int i = 0; i < shorts.Length; i++)
                            shorts[i] = message.getShort();
                        this.content = shorts;
                        break;
                    case Command.DT_INT32:
                        int[] ints = new int[length / 4];
                        for (int i = 0; i < ints.Length; i++)
                            ints[i] = message.getInt();
                        this.content = ints;
                        break;
                    case Command.DT_INT64:
                        long[] longs = new long[length / 8];
                        for (int i = 0; i < longs.Length; i++)
                            longs[i] = message.getLong();
                        this.content = longs;
                        break;
                    case Command.DT_FLOAT:
                        float[] floats = new float[length / 4];
                        for (int i = 0; i < floats.Length; i++)
                            floats[i] = message.getFloat();
                        this.content = floats;
                        break;
                    case Command.DT_DOUBLE:
                        double[] doubles = new double[length / 8];
                        for (int i = 0; i < doubles.Length; i++)
                            doubles[i] = message.getDouble();
                        this.content = doubles;
                        break;
                    default:
                        // Types not listed keep their length bytes unchanged.
                        this.content = message.getBytes(length);
                        break;
                }
                // Alignment runs for every type, so the next attribute's tag starts on an 8-byte
                // boundary.
                message.align(8);
            }
        }
    }
}
