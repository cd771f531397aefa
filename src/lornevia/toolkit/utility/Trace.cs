/*
 * Writes hex dumps and plain messages to a shared PrintStream. Every byte dump ends in the array
 * overload of print, which clamps the range and prints one line per 16 bytes. The buffer overloads
 * pass their backing array, while the native-address overloads first copy the bytes into a new
 * array and carry the offset in the header instead. One lock guards each dump and message, and
 * redirect swaps the stream under that same lock.
 */
using System;
namespace lornevia.toolkit.utility
{
    public partial class Trace
    {
        private static readonly object lockObj = new object();

        public static java.io.PrintStream output = java.lang.System.@out;

        private const string hexDigits = "0123456789ABCDEF";

        /// <summary>
        /// Although this is an instance method, it replaces the static stream for every caller;
        /// null restores System.out.
        /// </summary>
        public virtual void redirect(java.io.PrintStream @out)
        {
            lock (lockObj)
            {
                output = (@out == null) ? java.lang.System.@out : @out;
            }
        }

        public static void print(String header, sbyte[] data, int offset, int size)
        {
            lock (lockObj)
            {
                // offset is clamped to 0..data.Length and size to what remains after it, so an
                // out-of-range request prints a shorter dump or none.
                if (offset < 0)
                {
                    offset = 0;
                }
                else if (offset > data.Length)
                {
                    offset = data.Length;
                }

                if (size < 0)
                {
                    size = 0;
                }
                else if (size > data.Length - offset)
                {
                    size = data.Length - offset;
                }

                java.lang.StringBuffer line = new java.lang.StringBuffer(80);

                if (header != null)
                {
                    line.append(header);
                    // Pads the header with dashes to 62 characters; a longer header gets none.
                    for (int j = 0; j < 62 - header.Length; j++)
                    {
                        line.append('-');
                    }
                    output.println(line.ToString());
                    output.flush();
                }

                // One line per 16 bytes: the hex part, the offset column, then characters.
                for (int h = 0; h < size; h += 16)
                {
                    line.setLength(0);

                    // hex

                    for (int j = h + 15; j >= h; j--)
                    {
                        // Bytes are written from h+15 down to h, so the highest address is
                        // leftmost. Positions past size become two spaces.
                        if (j < size)
                        {
                            writeByte(line, data[(offset + j)]);
                        }
                        else
                        {
                            line.append("  ");
                        }

                        // A space follows bytes h+12, h+8, h+4 and h, splitting the line into four
                        // groups.
                        if (j % 4 == 0)
                        {
                            line.append(" ");
                        }
                    }

                    // offset
                    line.append('|');
                    // The first line shows the starting offset as 8 hex digits. Later lines pad
                    // with four spaces and show offset + h as 4 digits, its low 16 bits.
                    if (h == 0)
                    {
                        writeInt(line, offset);
                    }
                    else
                    {
                        line.append("    ");
                        writeShort(line, (short)(offset + h));
                    }
                    line.append('|');

                    // ascii
                    for (int j = h; j < h + 16; j++)
                    {
                        // Characters run left to right, unlike the hex part; control characters
                        // print as '.'.
                        if (j >= size)
                        {
                            line.append(' ');
                        }
                        else if (java.lang.Character.isISOControl((char)data[offset + j]))
                        {
                            line.append('.');
                        }
                        else
                        {
                            line.append((char)data[offset + j]);
                        }
                    }
                    output.println(line.ToString());
                    output.flush();
                }
            }
        }

        /// <summary>
        /// Appends the value as upper-case hex digits, high nibble first: two for a byte, four for a
        /// short and eight for an int.
        /// </summary>
        private static void writeByte(java.lang.StringBuffer line, sbyte value)
        {
            // The mask after shifting drops sign-extended bits: -1 (0xFF) shifted right is still
            // -1, and & 0xf gives 15, so it prints "FF".
            line.append(hexDigits[(value >> 4) & 0xf]).append(hexDigits[value & 0xf]);
        }

        private static void writeShort(java.lang.StringBuffer line, short value)
        {
            writeByte(line, (sbyte)(value >> 8));
            writeByte(line, (sbyte)value);
        }

        private static void writeInt(java.lang.StringBuffer line, int value)
        {
            writeShort(line, (short)(value >> 16));
            writeShort(line, (short)value);
        }

        /// <summary>
        /// Pads the offset to 8 lowercase hex digits: offset 26 gives suffix "1a" and "---
        /// [0000001a] " for a null header.
        /// </summary>
        private static String decorate(String header, int offset)
        {
            var suffix = java.lang.Integer.toHexString(offset);
            return new java.lang.StringBuffer((header == null) ? "---" : header)
                 .append(" [").append("00000000".Substring(suffix.Length))
                 .append(suffix).append("] ").ToString();
        }

        public static void print(String header, WriteBuffer data, int offset, int size)
        {
            print(header, data.array(), offset, size);
        }

        public static void print(String header, ReadBuffer data, int offset, int size)
        {
            print(header, data.array(), offset, size);
        }

        public static void print(String header, java.nio.ByteBuffer data, int offset, int size)
        {
            if (data.hasArray())
            {
                // A heap buffer's view may start inside its array, so arrayOffset is added. The
                // clamp then applies against the whole backing array.
                print(header, data.array(), offset + data.arrayOffset(), size);
            }
            else
            {
                // Without an array, the buffer is read at its native address across capacity
                // bytes.
                print(header, lornevia.util.Platform.Nio.address(data), data.capacity(), offset, size);
            }
        }

        public static void print(String header, long addr, int length, int offset, int size)
        {
            if (offset < 0)
            {
                offset = 0;
            }
            if (offset > length)
            {
                offset = length;
            }

            if (size < 0)
            {
                size = 0;
            }
            if (offset + size > length)
            {
                size = length - offset;
            }

            var data = new sbyte[size];

            if (size > 0)
            {
                LocalMarshal.copy(addr, length, offset, data, 0);
            }

            // The copy starts at offset, so the dump runs from 0 within data; the real offset
            // appears only in the header.
            print(decorate(header, offset), data, 0, size);
        }

        public static void print(String header, long addr, int length)
        {
            // Copies all length bytes, with no clamping.
            var data = new sbyte[length];

            LocalMarshal.copy(addr, length, 0, data, 0);
            print(decorate(header, 0), data, 0, length);
        }

        public static void print(String msg)
        {
            lock (lockObj)
            {
                // Unlike println, this does not flush.
                output.print(msg);
            }
        }

        public static void println(String msg)
        {
            lock (lockObj)
            {
                output.println(msg);
                output.flush();
            }
        }
    }
}
