/*
 * Direct byte buffer over unmanaged memory, where buffer index i is the byte at ptr + i. Bytes are
 * read and written with Marshal, or copied with ByteArray.copy and RtlMoveMemory. The memory comes
 * either from a JsNativeBuffer kept in inner, which dispose forwards to, or from a raw address
 * with no owner, as used by duplicate and slice. The load and force hooks act only when inner is a
 * JsRuntime.JsBufferMapping.
 */
using com.ms.vjsharp.cor;
using System;
using System.Runtime.InteropServices;
using talvetro.jsharp;
using talvetro.jsharp.nio;
using talvetro.jsharp.util;

namespace java.nio
{
    
    
    [JavaFlags(32)]
    [JavaInterfaces("1;talvetro/jsharp/nio/JsNativeBuffer;")]
    public partial class JsNativeByteBuffer : MappedByteBuffer, JsNativeBuffer
    {
        
        /// <summary>
        /// The address of buffer index 0; every access adds its index or position to it, and no
        /// array offset is involved.
        /// </summary>
        private IntPtr ptr;
        
        /// <summary>
        /// The owner of the memory when set; it is null for buffers built from a raw address, and
        /// for those dispose does nothing.
        /// </summary>
        private JsNativeBuffer inner;
        
        /// <summary>
        /// RtlMoveMemory tolerates overlapping source and destination, which compact and transfer
        /// depend on; Buffer.MemoryCopy does the same move.
        /// </summary>
        [JavaFlags(266)]
        private static unsafe void RtlMoveMemory(IntPtr dst, IntPtr src, int count)
        {
            // MemoryCopy takes the source first and the destination second, the reverse of this
            // method's parameter order, and count is also passed as the destination size.
            System.Buffer.MemoryCopy((void*)src, (void*)dst, count, count);
        }
        
        /// <summary>
        /// Takes a raw address with no owner, so inner stays null.
        /// </summary>
        [JavaFlags(4)]
        public JsNativeByteBuffer(IntPtr address, int capacity) : 
                base(capacity)
        {
            this.ptr = address;
        }
        
        /// <summary>
        /// A view that does not own its memory: index 0 sits offset bytes past address.
        /// </summary>
        [JavaFlags(4)]
        public JsNativeByteBuffer(IntPtr address, int offset, int capacity) : 
                this(new IntPtr(address.ToInt64() + offset), capacity)
        {
        }
        
        /// <summary>
        /// Uses the inner buffer's address and capacity and keeps a reference to inner, so dispose
        /// and the mapping hooks can reach it.
        /// </summary>
        public JsNativeByteBuffer(JsNativeBuffer inner) : 
                base(inner.capacity())
        {
            this.ptr = inner.address();
            this.inner = inner;
        }
        
        /// <summary>
        /// Creates a JsRuntime.HGlobalNativeBuffer of the given capacity and wraps it as inner;
        /// ByteBuffer.allocateDirect reaches this constructor.
        /// </summary>
        [JavaFlags(4)]
        public JsNativeByteBuffer(int capacity) : 
                this(new talvetro.jsharp.nio.JsRuntime.HGlobalNativeBuffer(capacity))
        {
        }

        public virtual IntPtr address()
        {
            return this.ptr;
        }
        
        /// <summary>
        /// Holds the instance lock while forwarding to inner, so concurrent dispose calls on this
        /// buffer run one at a time; a buffer without an inner releases nothing.
        /// </summary>
        [JavaFlags(17)]
        public void dispose()
        {
            lock(this)
            {
                if (this.inner != null)
                {
                    this.inner.dispose();
                }
            }
        }
        
        [JavaFlags(4)]
        public override bool isLoadedImpl()
        {
            return false;
        }
        
        /// <summary>
        /// Only an inner of type JsRuntime.JsBufferMapping is asked to ensure its data; for any
        /// other storage this does nothing.
        /// </summary>
        [JavaFlags(4)]
        public override void loadImpl()
        {
            if (this.inner is talvetro.jsharp.nio.JsRuntime.JsBufferMapping)
            {
                ((talvetro.jsharp.nio.JsRuntime.JsBufferMapping)(this.inner)).ensure();
            }
        }
        
        /// <summary>
        /// Forwards force only to a JsBufferMapping inner, by calling flush; for any other storage
        /// this does nothing.
        /// </summary>
        [JavaFlags(4)]
        public override void forceImpl()
        {
            if (this.inner is talvetro.jsharp.nio.JsRuntime.JsBufferMapping)
            {
                ((talvetro.jsharp.nio.JsRuntime.JsBufferMapping)(this.inner)).flush();
            }
        }
        
        public override bool hasArray()
        {
            return false;
        }
        
        /// <summary>
        /// There is no managed array behind this buffer, so both array and arrayOffset throw
        /// UnsupportedOperationException.
        /// </summary>
        public override sbyte[] array()
        {
            throw new java.lang.UnsupportedOperationException();
        }
        
        public override int arrayOffset()
        {
            throw new java.lang.UnsupportedOperationException();
        }
        
        /// <summary>
        /// Advances the position and reads at the saved one, ptr + pos; the cast to sbyte turns raw
        /// values 128..255 into negatives, so 0xFF reads as -1.
        /// </summary>
        public override sbyte get()
        {
            this.assertUnderflow();
            int pos = this.position();
            this.position(pos + 1);
            return (sbyte)(Marshal.ReadByte(this.ptr, pos));
        }
        
        public override sbyte get(int index)
        {
            this.assertIndex(index);
            return (sbyte)(Marshal.ReadByte(this.ptr, index));
        }
        
        /// <summary>
        /// Writes at ptr + position before advancing; the (byte) cast keeps the bit pattern, so -1
        /// is stored as 0xFF.
        /// </summary>
        public override ByteBuffer put(sbyte b)
        {
            this.assertOverflow();
            int pos = this.position();
            System.Runtime.InteropServices.Marshal.WriteByte(this.ptr, pos, (byte)(b));
            this.position(pos + 1);
            return this;
        }
        
        public override ByteBuffer put(int index, sbyte b)
        {
            this.assertIndex(index);
            System.Runtime.InteropServices.Marshal.WriteByte(this.ptr, index, (byte)(b));
            return this;
        }
        
        /// <summary>
        /// The room in the buffer is checked with assertUnderflow before ByteArray.copy reads from
        /// ptr + position into dst at the given offset.
        /// </summary>
        public override ByteBuffer get(sbyte[] dst, int offset, int length)
        {
            this.assertUnderflow(length);
            ByteArray.copy(this.ptr, this.position(), dst, offset, length);
            this.position(this.position() + length);
            return this;
        }
        
        [JavaFlags(0)]
        public override ByteBuffer get(byte[] dst, int offset, int length)
        {
            this.assertUnderflow(length);
            ByteArray.copy(this.ptr, this.position(), dst, offset, length);
            this.position(this.position() + length);
            return this;
        }
        
        public override ByteBuffer put(sbyte[] src, int offset, int length)
        {
            this.assertOverflow(length);
            ByteArray.copy(src, offset, this.ptr, this.position(), length);
            this.position(this.position() + length);
            return this;
        }
        
        [JavaFlags(0)]
        public override ByteBuffer put(byte[] src, int offset, int length)
        {
            this.assertOverflow(length);
            ByteArray.copy(src, offset, this.ptr, this.position(), length);
            this.position(this.position() + length);
            return this;
        }

        /// <summary>
        /// Checks for room for all of the source's remaining bytes, then picks a copy by source
        /// type and advances both positions by that count. Native sources go through RtlMoveMemory,
        /// which tolerates overlap, so a duplicate or slice of the same memory can be the source;
        /// array sources are copied from array() starting at arrayOffset() + position; any other
        /// source passes through a temporary array.
        /// </summary>
        public override ByteBuffer put(ByteBuffer srcbuf)
        {
            int remaining = srcbuf.remaining();
            this.assertOverflow(remaining);
            int dstpos = this.position();
            if (srcbuf is JsNativeByteBuffer)
            {
                JsNativeByteBuffer buf = (JsNativeByteBuffer)(srcbuf);
                int srcpos = buf.position();
                JsNativeByteBuffer.RtlMoveMemory(new System.IntPtr(this.address().ToInt64() + dstpos), new System.IntPtr(buf.address().ToInt64() + srcpos), remaining);
                buf.position(buf.position() + remaining);
                this.position(this.position() + remaining);
            }
            
            else if (srcbuf is JsArrayByteBuffer)
            {
                JsArrayByteBuffer buf = (JsArrayByteBuffer)(srcbuf);
                // arrayOffset is added because the source may view the middle of its array; native
                // addresses need no such offset.
                int srcpos = buf.arrayOffset() + buf.position();
                ByteArray.copy(buf.array(), srcpos, this.ptr, dstpos, remaining);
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
                srcbuf.get(tmpbuf, 0, remaining);
                this.put(tmpbuf, 0, remaining);
            }
            return this;
        }

        /// <summary>
        /// Uses the same argument and capacity checks as the array version; the move works on raw
        /// addresses from the base, so overlapping ranges such as src 0, dst 2, count 4 are moved
        /// intact.
        /// </summary>
        [JavaFlags(4)]
        public override ByteBuffer transfer(int src, int dst, int count)
        {
            if (src < 0 || dst < 0 || count < 0)
            {
                throw new java.lang.IllegalArgumentException();
            }
            if (src + count > this.capacity() || dst + count > this.capacity())
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            long baseAddress = this.address().ToInt64();
            JsNativeByteBuffer.RtlMoveMemory(new System.IntPtr(baseAddress + dst), new System.IntPtr(baseAddress + src), count);
            return this;
        }
        
        public override bool isDirect()
        {
            return true;
        }

        /// <summary>
        /// Moves the remaining bytes from ptr + position down to ptr, then clears the buffer and
        /// sets the position to the number of bytes moved; with position 4 and 6 remaining, bytes
        /// 4..9 move to 0..5 and the position becomes 6.
        /// </summary>
        public override ByteBuffer compact()
        {
            int remaining = this.remaining();
            JsNativeByteBuffer.RtlMoveMemory(this.ptr, new System.IntPtr(this.address().ToInt64() + this.position()), remaining);
            this.clear();
            this.position(remaining);
            return this;
        }
        
        public override ByteBuffer duplicate()
        {
            // The duplicate shares the same memory but does not own it.
            JsNativeByteBuffer result = new JsNativeByteBuffer(this.ptr, 0, this.capacity());
            result.alignWith(this);
            return result;
        }
        
        /// <summary>
        /// With position 10 and 6 remaining, the slice starts at ptr + 10 with capacity 6 and has
        /// no inner, so disposing it frees nothing.
        /// </summary>
        public override ByteBuffer slice()
        {
            // The slice is built from the base pointer plus the position as an offset.
            return new JsNativeByteBuffer(this.ptr, this.position(), this.remaining());
        }

        /// <summary>
        /// Passes this buffer as the source of a JsReadOnlyNativeByteBuffer that spans the full
        /// capacity, then aligns the result with this buffer.
        /// </summary>
        public override ByteBuffer asReadOnlyBuffer()
        {
            JsNativeByteBuffer result = new JsReadOnlyNativeByteBuffer(this, 0, this.capacity());
            result.alignWith(this);
            return result;
        }
    }
}
