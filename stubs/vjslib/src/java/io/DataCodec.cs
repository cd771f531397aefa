// Stand-in for the J# runtime (vjslib): internal helpers of java.io shared by the Data streams and RandomAccessFile:
// big-endian numbers, and Java's modified UTF-8 (a two-byte length, then U+0000 as C0 80 and every other char of a
// surrogate pair on its own in three bytes).
namespace java.io
{
    internal static class DataCodec
    {
        internal static short getShort(sbyte[] b)
        {
            return (short)(((b[0] & 0xff) << 8) | (b[1] & 0xff));
        }

        internal static int getInt(sbyte[] b)
        {
            return ((b[0] & 0xff) << 24) | ((b[1] & 0xff) << 16) | ((b[2] & 0xff) << 8) | (b[3] & 0xff);
        }

        internal static long getLong(sbyte[] b)
        {
            long v = 0;
            for (int i = 0; i < 8; i++)
            {
                v = (v << 8) | (long)(b[i] & 0xff);
            }
            return v;
        }

        internal static sbyte[] putLong(long v, int size)
        {
            sbyte[] b = new sbyte[size];
            for (int i = size - 1; i >= 0; i--)
            {
                b[i] = (sbyte)v;
                v >>= 8;
            }
            return b;
        }

        internal static float intBitsToFloat(int bits)
        {
            return System.BitConverter.ToSingle(System.BitConverter.GetBytes(bits), 0);
        }

        internal static int floatToIntBits(float v)
        {
            if (float.IsNaN(v))
            {
                return 0x7fc00000;
            }
            return System.BitConverter.ToInt32(System.BitConverter.GetBytes(v), 0);
        }

        internal static long doubleToLongBits(double v)
        {
            if (double.IsNaN(v))
            {
                return 0x7ff8000000000000L;
            }
            return System.BitConverter.DoubleToInt64Bits(v);
        }

        /// <summary>The modified UTF-8 form of s, its two-byte length in front.</summary>
        internal static sbyte[] encodeUTF(string s)
        {
            int utflen = 0;
            foreach (char c in s)
            {
                utflen += (c >= 0x0001 && c <= 0x007f) ? 1 : (c > 0x07ff ? 3 : 2);
            }
            if (utflen > 65535)
            {
                throw new UTFDataFormatException("encoded string too long: " + utflen + " bytes");
            }
            sbyte[] b = new sbyte[utflen + 2];
            int n = 0;
            b[n++] = (sbyte)(utflen >> 8);
            b[n++] = (sbyte)utflen;
            foreach (char c in s)
            {
                if (c >= 0x0001 && c <= 0x007f)
                {
                    b[n++] = (sbyte)c;
                }
                else if (c > 0x07ff)
                {
                    b[n++] = (sbyte)(0xe0 | ((c >> 12) & 0x0f));
                    b[n++] = (sbyte)(0x80 | ((c >> 6) & 0x3f));
                    b[n++] = (sbyte)(0x80 | (c & 0x3f));
                }
                else
                {
                    b[n++] = (sbyte)(0xc0 | ((c >> 6) & 0x1f));
                    b[n++] = (sbyte)(0x80 | (c & 0x3f));
                }
            }
            return b;
        }

        /// <summary>Decodes utflen bytes of modified UTF-8 (the length already read).</summary>
        internal static string decodeUTF(sbyte[] b, int utflen)
        {
            char[] chars = new char[utflen];
            int count = 0;
            int n = 0;
            while (count < utflen)
            {
                int c = b[count] & 0xff;
                switch (c >> 4)
                {
                    case 0: case 1: case 2: case 3: case 4: case 5: case 6: case 7:
                        count++;
                        chars[n++] = (char)c;
                        break;
                    case 12: case 13:
                    {
                        count += 2;
                        if (count > utflen)
                        {
                            throw new UTFDataFormatException("malformed input: partial character at end");
                        }
                        int c2 = b[count - 1];
                        if ((c2 & 0xc0) != 0x80)
                        {
                            throw new UTFDataFormatException("malformed input around byte " + count);
                        }
                        chars[n++] = (char)(((c & 0x1f) << 6) | (c2 & 0x3f));
                        break;
                    }
                    case 14:
                    {
                        count += 3;
                        if (count > utflen)
                        {
                            throw new UTFDataFormatException("malformed input: partial character at end");
                        }
                        int c2 = b[count - 2];
                        int c3 = b[count - 1];
                        if ((c2 & 0xc0) != 0x80 || (c3 & 0xc0) != 0x80)
                        {
                            throw new UTFDataFormatException("malformed input around byte " + (count - 1));
                        }
                        chars[n++] = (char)(((c & 0x0f) << 12) | ((c2 & 0x3f) << 6) | (c3 & 0x3f));
                        break;
                    }
                    default:
                        throw new UTFDataFormatException("malformed input around byte " + count);
                }
            }
            return new string(chars, 0, n);
        }
    }
}
