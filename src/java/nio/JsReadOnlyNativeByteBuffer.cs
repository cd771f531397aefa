/*
 * Read-only window onto memory owned by another native buffer. It is built from the root's address
 * plus an offset through the raw-address constructor. Every write, compact and transfer throws
 * ReadOnlyBufferException before touching memory, while reads come from the base class. duplicate,
 * slice and asReadOnlyBuffer return further read-only windows over this window's own address.
 */
using com.ms.vjsharp.cor;

namespace java.nio
{
    
    
    /// <summary>
    /// A view over another buffer's native memory that rejects every write. It has no inner buffer,
    /// so dispose releases nothing.
    /// </summary>
    [JavaFlags(32)]
    public class JsReadOnlyNativeByteBuffer : JsNativeByteBuffer
    {
        
        /// <summary>
        /// The offset is added to root.address(), which may already be offset, so nested slices add
        /// up. A slice at 4 followed by a slice at 2 starts 6 bytes past the first base.
        /// </summary>
        [JavaFlags(0)]
        public JsReadOnlyNativeByteBuffer(JsNativeByteBuffer root, int offset, int capacity) : 
                base(root.address(), offset, capacity)
        {
        }
        
        public override bool isReadOnly()
        {
            return true;
        }
        
        public override ByteBuffer put(sbyte b)
        {
            throw new ReadOnlyBufferException();
        }
        
        public override ByteBuffer put(int index, sbyte b)
        {
            throw new ReadOnlyBufferException();
        }
        
        public override ByteBuffer put(sbyte[] src, int offset, int length)
        {
            throw new ReadOnlyBufferException();
        }
        
        [JavaFlags(0)]
        public override ByteBuffer put(byte[] src, int offset, int length)
        {
            throw new ReadOnlyBufferException();
        }
        
        public override ByteBuffer put(ByteBuffer src)
        {
            throw new ReadOnlyBufferException();
        }
        
        public override ByteBuffer compact()
        {
            throw new ReadOnlyBufferException();
        }
        
        [JavaFlags(4)]
        public override ByteBuffer transfer(int src, int dst, int count)
        {
            // Even though it only moves bytes within this memory, it is still a write and so is
            // rejected.
            throw new ReadOnlyBufferException();
        }
        
        /// <summary>
        /// A copy of this buffer is again read-only and shares the same memory.
        /// </summary>
        public override ByteBuffer duplicate()
        {
            // Offset 0 keeps the copy's base at this view's address rather than at the root's.
            JsNativeByteBuffer result = new JsReadOnlyNativeByteBuffer(this, 0, this.capacity());
            result.alignWith(this);
            return result;
        }
        
        public override ByteBuffer slice()
        {
            // The slice starts at the current position and spans the remaining bytes, over the
            // same memory.
            return new JsReadOnlyNativeByteBuffer(this, this.position(), this.remaining());
        }
        
        public override ByteBuffer asReadOnlyBuffer()
        {
            return this.duplicate();
        }
    }
}
