/*
 * Read-only view over a shared sbyte array that inherits every read from JsArrayByteBuffer. The
 * five overridden put methods, compact and transfer all throw ReadOnlyBufferException. duplicate,
 * slice and asReadOnlyBuffer return new read-only views, so the restriction carries over to
 * derived buffers. Writes made through a writable buffer over the same array are still seen here.
 */
using com.ms.vjsharp.cor;

namespace java.nio
{
    [JavaFlags(32)]
    public class JsReadOnlyArrayByteBuffer : JsArrayByteBuffer
    {
        
        public JsReadOnlyArrayByteBuffer(sbyte[] array, int offset, int length) : 
                base(array, offset, length)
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
            throw new ReadOnlyBufferException();
        }
        
        /// <summary>
        /// The new view has the same array, offset and capacity, is aligned with this one, and
        /// stays read-only.
        /// </summary>
        public override ByteBuffer duplicate()
        {
            JsArrayByteBuffer result = new JsReadOnlyArrayByteBuffer(this.array(), this.arrayOffset(), this.capacity());
            result.alignWith(this);
            return result;
        }
        
        /// <summary>
        /// Uses the same offset arithmetic as the writable slice: the new offset is arrayOffset
        /// plus position, and the capacity is the remaining count.
        /// </summary>
        public override ByteBuffer slice()
        {
            return new JsReadOnlyArrayByteBuffer(this.array(), this.arrayOffset() + this.position(), this.remaining());
        }
        
        /// <summary>
        /// Returns a new aligned read-only view rather than this buffer itself.
        /// </summary>
        public override ByteBuffer asReadOnlyBuffer()
        {
            return this.duplicate();
        }
    }
}
