/*
 * Reads and writes 2-, 4- and 8-byte integers using only the single-byte get and put methods,
 * building or splitting each value according to the buffer's byteOrder. The relative forms go
 * through get() and put(), so the position moves forward by the width. The absolute forms use
 * indexed access and check the first and last index before touching any byte. The public typed
 * methods only choose a width and cast the long that comes back.
 */
namespace java.nio
{
    
    
    public abstract partial class ByteBuffer
    {
        
        /// <summary>
        /// Reads count bytes from the position as one value in this buffer's byte order. The
        /// space check runs first, so an underflow reads nothing and leaves the position.
        /// </summary>
        private long getValue(int count)
        {
            this.assertUnderflow(count);
            long value = 0L;
            for (int i = 0; i < count; i = i + 1)
            {
                // Masking with 255 stops a negative sbyte from filling the upper bits: a byte of
                // -1 becomes 255 before it is shifted.
                long b = this.get() & 255;
                // Example with count 2 and the bytes 0x12 then 0x34: big-endian shifts by 8 and
                // then 0, giving 0x1234, while little-endian shifts by 0 and then 8, giving
                // 0x3412.
                value = value | (b << (8 * (this.byteOrder == ByteOrder.BIG_ENDIAN ? count - 1 - i : i)));
            }
            return value;
        }
        
        /// <summary>
        /// Reads count bytes at index as one value in this buffer's byte order; the position does
        /// not move.
        /// </summary>
        private long getValue(int index, int count)
        {
            this.assertIndex(index);
            // Checking the last index too means a range that runs past the end is caught before
            // any byte is read.
            this.assertIndex(index + count - 1);
            long value = 0L;
            for (int i = 0; i < count; i = i + 1)
            {
                long b = this.get(index + i) & 255;
                value = value | (b << (8 * (this.byteOrder == ByteOrder.BIG_ENDIAN ? count - 1 - i : i)));
            }
            return value;
        }
        
        private ByteBuffer putValue(long value, int count)
        {
            this.assertOverflow(count);
            for (int i = 0; i < count; i = i + 1)
            {
                // The sbyte cast keeps the low 8 bits of each shifted value, so big-endian writes
                // the most significant byte first.
                this.put((sbyte)(value >> (8 * (this.byteOrder == ByteOrder.BIG_ENDIAN ? count - 1 - i : i))));
            }
            return this;
        }
        
        private ByteBuffer putValue(int index, long value, int count)
        {
            this.assertIndex(index);
            // Both ends are checked before the loop, so a failing check comes before any byte is
            // written.
            this.assertIndex(index + count - 1);
            for (int i = 0; i < count; i = i + 1)
            {
                this.put(index + i, (sbyte)(value >> (8 * (this.byteOrder == ByteOrder.BIG_ENDIAN ? count - 1 - i : i))));
            }
            return this;
        }
        
        public virtual short getShort()
        {
            // getValue never sign-extends, so the cast to short supplies the sign: the bytes 0xFF
            // 0xFF give -1.
            return (short)this.getValue(2);
        }
        
        public virtual short getShort(int index)
        {
            return (short)this.getValue(index, 2);
        }
        
        public virtual int getInt()
        {
            return (int)this.getValue(4);
        }
        
        public virtual int getInt(int index)
        {
            return (int)this.getValue(index, 4);
        }
        
        public virtual long getLong()
        {
            return this.getValue(8);
        }
        
        public virtual long getLong(int index)
        {
            return this.getValue(index, 8);
        }
        
        public virtual ByteBuffer putShort(short value)
        {
            // The short widens to long with sign extension, but only its low 2 bytes are written.
            return this.putValue(value, 2);
        }
        
        public virtual ByteBuffer putShort(int index, short value)
        {
            return this.putValue(index, value, 2);
        }
        
        public virtual ByteBuffer putInt(int value)
        {
            return this.putValue(value, 4);
        }
        
        public virtual ByteBuffer putInt(int index, int value)
        {
            return this.putValue(index, value, 4);
        }
        
        public virtual ByteBuffer putLong(long value)
        {
            return this.putValue(value, 8);
        }
        
        public virtual ByteBuffer putLong(int index, long value)
        {
            return this.putValue(index, value, 8);
        }
    }
}
