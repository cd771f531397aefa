/*
 * Heap byte buffer over a managed sbyte array, where buffer index i lives at values[offset + i].
 * The views made by duplicate, slice and asReadOnlyBuffer share the same array, so writes through
 * one are seen by all of them. Single-byte access checks the position or index first and then
 * touches the array. Bulk access checks the caller's array bounds and the remaining room before a
 * System.Buffer.BlockCopy. put(ByteBuffer) chooses a direct copy path based on the source's
 * concrete type.
 */
using com.ms.vjsharp.cor;
using System;
using talvetro.jsharp;
using talvetro.jsharp.util;

namespace java.nio
{
    
    
    [JavaFlags(32)]
    public partial class JsArrayByteBuffer : ByteBuffer
    {
        
        private readonly sbyte[] values;
        
        private readonly int offset;
        
        /// <summary>
        /// Passes the array length, offset and length to Buffer.assertArraySize, then keeps the
        /// array itself without copying it; the capacity is length, not array.Length.
        /// </summary>
        public JsArrayByteBuffer(sbyte[] array, int offset, int length) : 
                base(length)
        {
            Buffer.assertArraySize(array.Length, offset, length);
            this.values = array;
            this.offset = offset;
        }
        
        public override bool isDirect()
        {
            return false;
        }
        
        public override bool hasArray()
        {
            return true;
        }
        
        public override sbyte[] array()
        {
            return this.values;
        }
        
        public override int arrayOffset()
        {
            return this.offset;
        }
        
        /// <summary>
        /// Checks that a byte remains, advances the position and reads at the old position, so with
        /// offset 2 and position 3 it returns values[5] and moves the position to 4.
        /// </summary>
        public override sbyte get()
        {
            this.assertUnderflow();
            int pos = this.position();
            this.position(pos + 1);
            return this.values[this.offset + pos];
        }
        
        /// <summary>
        /// An absolute read: the index is checked by assertIndex and the position is not touched.
        /// </summary>
        public override sbyte get(int index)
        {
            this.assertIndex(index);
            return this.values[this.offset + index];
        }
        
        public override ByteBuffer put(sbyte b)
        {
            this.assertOverflow();
            int pos = this.position();
            this.position(pos + 1);
            this.values[this.offset + pos] = b;
            return this;
        }
        
        public override ByteBuffer put(int index, sbyte b)
        {
            this.assertIndex(index);
            this.values[this.offset + index] = b;
            return this;
        }
        
        public override ByteBuffer get(sbyte[] dst, int offset, int length)
        {
            Buffer.assertArraySize(dst.Length, offset, length);
            this.assertUnderflow(length);
            // System.Buffer.BlockCopy counts in bytes, and sbyte and byte elements are one byte
            // each, so array indices and byte offsets coincide; this also lets the byte[]
            // overloads copy straight to and from the sbyte storage.
            System.Buffer.BlockCopy(this.values, this.offset + this.position(), dst, offset, length);
            this.position(this.position() + length);
            return this;
        }
        
        public override ByteBuffer get(byte[] dst, int offset, int length)
        {
            Buffer.assertArraySize(dst.Length, offset, length);
            this.assertUnderflow(length);
            System.Buffer.BlockCopy(this.values, this.offset + this.position(), dst, offset, length);
            this.position(this.position() + length);
            return this;
        }
        
        public override ByteBuffer put(sbyte[] src, int offset, int length)
        {
            Buffer.assertArraySize(src.Length, offset, length);
            this.assertOverflow(length);
            System.Buffer.BlockCopy(src, offset, this.values, this.offset + this.position(), length);
            this.position(this.position() + length);
            return this;
        }
        
        [JavaFlags(0)]
        public override ByteBuffer put(byte[] src, int offset, int length)
        {
            Buffer.assertArraySize(src.Length, offset, length);
            this.assertOverflow(length);
            System.Buffer.BlockCopy(src, offset, this.values, this.offset + this.position(), length);
            this.position(this.position() + length);
            return this;
        }

        /// <summary>
        /// Checks for room for all of the source's remaining bytes, then copies them by a path
        /// chosen from the source's type and advances both buffers' positions by that count.
        /// JsArrayByteBuffer sources are block-copied from their array, JsNativeByteBuffer sources
        /// are copied from their native address with ByteArray.copy, and any other buffer goes
        /// through a temporary array.
        /// </summary>
        public override ByteBuffer put(ByteBuffer srcbuf)
        {
            int remaining = srcbuf.remaining();
            this.assertOverflow(remaining);
            int dstpos = this.offset + this.position();
            if (srcbuf is JsArrayByteBuffer)
            {
                JsArrayByteBuffer buf = (JsArrayByteBuffer)(srcbuf);
                System.Buffer.BlockCopy(buf.values, buf.offset + buf.position(), this.values, dstpos, remaining);
                buf.position(buf.position() + remaining);
                this.position(this.position() + remaining);
            }
            
            else if (srcbuf is JsNativeByteBuffer)
            {
                JsNativeByteBuffer buf = (JsNativeByteBuffer)(srcbuf);
                ByteArray.copy(buf.address(), buf.position(), this.values, dstpos, remaining);
                buf.position(buf.position() + remaining);
                this.position(this.position() + remaining);
            }
            
            else
            {
                int tmpSize = remaining;
                if (tmpSize < 0)
                {
                    throw new java.lang.NegativeArraySizeException();
                }
                sbyte[] tmpbuf = new sbyte[tmpSize];
                // The bulk get and put calls advance both positions themselves, so this branch
                // does not move them explicitly.
                srcbuf.get(tmpbuf, 0, remaining);
                this.put(tmpbuf, 0, remaining);
            }
            return this;
        }

        [JavaFlags(4)]
        public override ByteBuffer transfer(int src, int dst, int count)
        {
            // The arguments are absolute indices, checked against capacity rather than the limit,
            // and the position is left alone; with capacity 10, src 6 and count 5 the end index is
            // 11, which exceeds 10, so IndexOutOfBoundsException is thrown.
            if (src < 0 || dst < 0 || count < 0)
            {
                throw new java.lang.IllegalArgumentException();
            }
            if (src + count > this.capacity() || dst + count > this.capacity())
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            // The offset is added to both indices because this buffer may view the middle of a
            // shared array.
            java.lang.System.arraycopy(this.values, src + this.offset, this.values, dst + this.offset, count);
            return this;
        }
        
        /// <summary>
        /// Moves the remaining bytes to index 0, then clears the buffer and sets the position to
        /// the number of bytes moved, so the next relative put lands right after them; with
        /// position 3 and 5 remaining, bytes 3..7 move to 0..4 and the position becomes 5.
        /// </summary>
        public override ByteBuffer compact()
        {
            int remaining = this.remaining();
            java.lang.System.arraycopy(this.values, this.position() + this.offset, this.values, this.offset, remaining);
            this.clear();
            this.position(remaining);
            return this;
        }
        
        /// <summary>
        /// Creates a new buffer over the same array, offset and capacity, then aligns it with this
        /// buffer through alignWith.
        /// </summary>
        public override ByteBuffer duplicate()
        {
            JsArrayByteBuffer result = new JsArrayByteBuffer(this.values, this.offset, this.capacity());
            result.alignWith(this);
            return result;
        }
        
        /// <summary>
        /// Starts a new buffer at the current position: with offset 2, position 3 and 4 remaining,
        /// the slice has offset 5 and capacity 4 over the same array. It is a fresh buffer and is
        /// not aligned with this one.
        /// </summary>
        public override ByteBuffer slice()
        {
            return new JsArrayByteBuffer(this.values, this.arrayOffset() + this.position(), this.remaining());
        }

        /// <summary>
        /// Uses the same array, offset and capacity as duplicate, but as a
        /// JsReadOnlyArrayByteBuffer, whose put, compact and transfer methods throw.
        /// </summary>
        public override ByteBuffer asReadOnlyBuffer()
        {
            JsArrayByteBuffer result = new JsReadOnlyArrayByteBuffer(this.values, this.offset, this.capacity());
            result.alignWith(this);
            return result;
        }
    }
}
