/*
 * Implements CharBuffer in three ways: over a window of a char[], over a CharSequence that refuses
 * every write, and over a ByteBuffer that holds each char as two bytes, with a read-only variant
 * of the last. Every class keeps position and limit in the CharBuffer base. Storage is reached by
 * adding an offset (array), calling charAt (sequence) or doubling the index (bytes). slice,
 * duplicate and subSequence build new buffers over the same storage rather than copying content.
 * Bulk gets and puts run their size checks before moving any data.
 */
using System;

namespace java.nio
{
    ///<summary>
    ///<para>
    ///A cache that provides access to data from a given <code>char[]</code> through
    ///the <code>CharBuffer</code> API.
    ///</para> 
    ///
    ///
    /// @since Android 1.0
    ///</summary>
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class JsCharArrayBuffer : CharBuffer 
        {
            /// <summary>
            /// The buffer's index 0 sits at chars[offset], so every access adds offset to the
            /// buffer-relative index. Several buffers can share one array.
            /// </summary>
            private char[] chars;
            private int offset;

        
            /// <summary>
            /// Capacity is length. The array is kept, not copied, so later writes to it show
            /// through the buffer, and the size check runs before either field is set.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public JsCharArrayBuffer(char[] array, int offset, int length): base(length) { 
                Buffer.assertArraySize(array.Length, offset, length);
                chars = array;
                this.offset = offset;
            }
        
            /// <summary>
            /// Copies length chars from chars[offset + position] into dst starting at off, then
            /// advances position by length. Both checks come before the copy, so a check that
            /// throws leaves dst and position untouched.
            /// </summary>
            public override CharBuffer get(char[] dst, int off, int length) { 
                Buffer.assertArraySize(dst.Length, off, length);
        
                assertUnderflow(length);
                java.lang.System.arraycopy(chars, position() + offset, dst, off, length);
                position(position() + length);
                return this;
            }
        
            /// <summary>
            /// Mirrors the bulk get: writes src[off] to src[off + length - 1] at offset + position,
            /// then moves position past them.
            /// </summary>
            public override CharBuffer put(char[] src, int off, int length) { 
                Buffer.assertArraySize(src.Length, off, length);
        
                assertOverflow(length);
                java.lang.System.arraycopy(src, off, chars, position() + offset, length);
                position(position() + length);
                return this;
            }

        public override CharBuffer put(String str, int start, int end) { 
            // end is exclusive. For example, start 2 and end 5 copy 3 chars into the array, beginning at
            // offset + position.
            int length = end - start;
            Buffer.assertArraySize(com.ms.vjsharp.lang.StringImpl.length(str), start, length);

            assertOverflow(length);
            int pos = position();
            com.ms.vjsharp.lang.StringImpl.getChars(str, start, end, chars, offset + pos);
            position(pos + length);
            return this;
        }
        
            /// <summary>
            /// Another array buffer is copied straight out of its own char array, starting at its
            /// offset plus its position, and its position is then set to its limit so all of it
            /// reads as consumed. Any other buffer is drained into a temporary char[] by src.get,
            /// which advances src itself.
            /// </summary>
            public override CharBuffer put(CharBuffer src) { 
                int srcRemaining = src.remaining();
                assertOverflow(srcRemaining);
                if (src is JsCharArrayBuffer)  {
                    JsCharArrayBuffer arraySource = (JsCharArrayBuffer) src;
                    put(arraySource.chars, arraySource.offset + arraySource.position(), srcRemaining);
                    arraySource.position(arraySource.limit());
                } else {
                    // Keeps new char[] below from being given a negative size.
                    if (srcRemaining < 0)
                    {
                        throw new java.lang.NegativeArraySizeException();
                    }
                    char[] contents = new char[srcRemaining];

                    src.get(contents, 0, srcRemaining);
                    put(contents, 0, srcRemaining);
                }
                return this;
            }
        
            /// <summary>
            /// Relative write: stores at offset + position, then advances position by one.
            /// </summary>
            public override CharBuffer put(char b) { 
                assertOverflow();
                int pos = position();
                chars[offset + pos] = b;
                position(pos + 1);
                return this;
            }
        
            /// <summary>
            /// Absolute write: index is buffer-relative and position is left unchanged.
            /// </summary>
            public override CharBuffer put(int index, char b) { 
                assertOverflow(index);
                chars[offset + index] = b;
                return this;
            }
        
            /// <summary>
            /// Position is read before it is advanced, so the returned char is the one at the old
            /// position.
            /// </summary>
            public override char get() { 
                assertUnderflow();
                int pos = position();
                position(pos + 1);
                return chars[offset + pos];
            }    
        
            /// <summary>
            /// Absolute read relative to offset; position does not move.
            /// </summary>
            public override char get(int index) { 
                assertUnderflow(index);
                return chars[offset + index];
            }

        /// <summary>
        /// Moves the unread chars to the front of the window and leaves position just after them.
        /// For example, position 3 and limit 7 give length 4: chars[offset+3..offset+6] move to
        /// chars[offset..offset+3], clear() resets the indexes, and position becomes 4.
        /// </summary>
        public override CharBuffer compact() { 
            int length = remaining();
            java.lang.System.arraycopy(chars, offset + position(), chars, offset, length);
            clear();
            position(length);
            return this;
        }

        public override CharBuffer slice() { 
            // The slice shares chars. Its index 0 is this buffer's position and its capacity is
            // remaining(), so writes show through both.
            CharBuffer result =new JsCharArrayBuffer(chars, offset + position(), remaining());
        
            return result;
        }

        /// <summary>
        /// Unlike slice, the copy spans the full capacity from the same offset, so its index i is
        /// the same char as this buffer's index i before alignWith(this) is applied.
        /// </summary>
        public override CharBuffer duplicate() { 
            CharBuffer result =new JsCharArrayBuffer(chars, offset, capacity());
            result.alignWith(this);
            return result;
        }

        /// <summary>
        /// Covers only position to limit and does not move position.
        /// </summary>
        public override String ToString() { 
            return new String(chars, offset + position(), remaining());
        }
        
        public override bool isDirect() { 
            return false;
        }
        
        public override bool isReadOnly() { 
            return false;
        }
        
        public override bool hasArray() { 
            return true;
        }
        
        /// <summary>
        /// Returns the whole backing array rather than just this buffer's window, so callers must
        /// add arrayOffset() to reach index 0.
        /// </summary>
        public override char[] array() { 
            return chars;
        }
        
        public override int arrayOffset() { 
            return offset;
        }

        /// <summary>
        /// start and end are relative to position. With position 2, start 1 and end 4 become 3 and
        /// 6, and the result spans the whole capacity over the same chars with limit 6 and position
        /// 3. Its remaining() is therefore 3, and writes show in both buffers.
        /// </summary>
        public override java.lang.CharSequence subSequence(int start, int end) { 
            start = start + position();
            end = end + position();
            assertArraySize(capacity(), start, end - start);
            CharBuffer result = new JsCharArrayBuffer(chars, offset, capacity());
            result.limit(end);
            result.position(start);
            return result;
        }

        /// <summary>
        /// The sequence buffer is given offset to offset + capacity, and its constructor trims the
        /// wrapped array to that range. Its index i is therefore this buffer's index i.
        /// </summary>
        public override CharBuffer asReadOnlyBuffer() { 
            CharBuffer result = new JsCharSequenceBuffer( new talvetro.jsharp.util.ArrayCharSequence(chars), offset, offset + capacity());
            result.alignWith(this);
            return result;
        }
    }
}

namespace java.nio
{
    ///<summary>
    ///A buffer for accessing char sequences.
    ///</summary>
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class JsCharSequenceBuffer : CharBuffer
        {
            /// <summary>
            /// Holds only this buffer's chars, because the constructor trims the sequence so that
            /// buffer index 0 is charAt(0).
            /// </summary>
            private java.lang.CharSequence sequence;

            /// <summary>
            /// Capacity is end - start. For a 10-char sequence, start 2 and end 5 give capacity 3
            /// and keep subSequence(2, 5). A range that already covers the whole sequence skips
            /// subSequence and keeps the sequence as given.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public JsCharSequenceBuffer(
                java.lang.CharSequence sequence, int start, int end): base(end - start) { 
                Buffer.assertArraySize(sequence.length(), start, end - start);
                if (start != 0 || end != sequence.length())  {
                    sequence = sequence.subSequence(start, end);
                }
                this.sequence = sequence;
            }

        /// <summary>
        /// Each write path and compact throws ReadOnlyBufferException without touching position.
        /// </summary>
        public override CharBuffer put(CharBuffer src) { 
            throw new ReadOnlyBufferException();
        }
        
        public override CharBuffer put(char b) { 
            throw new ReadOnlyBufferException();
        }
        
        public override CharBuffer put(int index, char b) { 
            throw new ReadOnlyBufferException();
        }

        public override CharBuffer put(String str, int start, int end) { 
            throw new ReadOnlyBufferException();
        }

        public override CharBuffer put(char[] src, int offset, int length) { 
            throw new ReadOnlyBufferException();
        }
        
        public override CharBuffer compact() { 
            throw new ReadOnlyBufferException();
        }
        
        /// <summary>
        /// Reads char by char through charAt from the old position and sets position only once,
        /// after the loop.
        /// </summary>
        public override CharBuffer get(char[] dst, int offset, int length) { 
            Buffer.assertArraySize(dst.Length, offset, length);
        
            assertUnderflow(length);
            int pos = position();
            for (int i = 0; i < length; i++) {
                dst[offset + i] = sequence.charAt(pos + i);
            }
            position(pos + length);
            return this;
        }
        
        public override char get() { 
            assertUnderflow();    
            int pos = position();
            position(pos + 1);
            return sequence.charAt(pos);
        }
        
        public override char get(int index) { 
            assertUnderflow(index);
            return sequence.charAt(index);
        }
        
        /// <summary>
        /// Passing position() and limit() makes the constructor trim the sequence. The slice's
        /// capacity is therefore remaining(), and its index 0 is this buffer's position.
        /// </summary>
        public override CharBuffer slice() { 
            CharBuffer result = new JsCharSequenceBuffer(
                sequence, position(), limit());

            return result;
        }

        /// <summary>
        /// 0 and capacity() cover the whole stored sequence, so the constructor keeps it without
        /// calling subSequence.
        /// </summary>
        public override CharBuffer duplicate() {
            CharBuffer result = new JsCharSequenceBuffer(sequence, 0, capacity());
            result.alignWith(this);
            return result;
        }

        public override String ToString() {
            return sequence.subSequence(position(), limit()).ToString();
        }

        public override bool isDirect() { 
            return false;
        }

        public override bool isReadOnly() {
            return true;
        }

        public override bool hasArray() {
            return false;
        }
        
        /// <summary>
        /// No backing char[] exists here, in line with hasArray() returning false.
        /// </summary>
        public override char[] array() { 
            throw new java.lang.UnsupportedOperationException();
        }
        
        public override int arrayOffset() {
            throw new java.lang.UnsupportedOperationException();
        }
    
        /// <summary>
        /// Follows the same index rule as the array buffer's subSequence: start and end are shifted
        /// by position, and the result spans the whole sequence with limit and position set to
        /// them.
        /// </summary>
        public override java.lang.CharSequence subSequence(int start, int end) { 
            start = start + position();
            end = end + position();
            assertArraySize(capacity(), start, end - start);
            CharBuffer result = new JsCharSequenceBuffer(sequence, 0, capacity());
            result.limit(end);
            result.position(start);
            return result;
        }
        
        /// <summary>
        /// A duplicate of this class is already read-only, so no further wrapper is built.
        /// </summary>
        public override CharBuffer asReadOnlyBuffer() { 
            return duplicate();
        }
        }
}

namespace java.nio
{
    ///<summary>
    ///A char buffer backed by a byte buffer.
    ///</summary>
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class JsCharByteBuffer : CharBuffer 
        {
            ///<summary> The underlying ByteBuffer. </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public ByteBuffer outer;

            /// <summary>
            /// Capacity is half of outer's remaining bytes, rounded down: 7 remaining bytes give 3
            /// chars, and the last byte is never used. outer.slice() makes byte 0 of the stored
            /// buffer outer's current position.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public JsCharByteBuffer(ByteBuffer outer): base (outer.remaining() / 2) { 
                this.outer = outer.slice();
                } 

            /// <summary>
            /// Keeps a slice of bytes offset to offset + length - 1 and then clears the argument
            /// again. Every caller here passes a JsCharByteBuffer's own outer, whose position and
            /// limit serve only as scratch since char access uses absolute byte indexes. Offset 4
            /// and length 6 keep bytes 4 to 9 and give capacity 3.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public JsCharByteBuffer(ByteBuffer outer,int offset,int length): base(length / 2) { 
                // Clearing first lets the new limit be set from capacity. Setting limit before
                // position keeps position within limit, which java.nio requires.
                outer.clear();
                outer.limit(offset + length);
                outer.position(offset);
                this.outer = outer.slice();
                outer.clear();
            }


        /// <summary>
        /// Rebuilds a view over all of outer, so char index i is byte 2i in both buffers before
        /// alignWith(this) is applied.
        /// </summary>
        public override CharBuffer duplicate() { 
            JsCharByteBuffer result = new JsCharByteBuffer(
                outer, 0, outer.capacity());
        
            result.alignWith(this);
            return result;
        }

        /// <summary>
        /// The byte range starts at position * 2 and spans remaining * 2. Position 3 with 4 chars
        /// remaining gives bytes 6 to 13 and a slice of capacity 4.
        /// </summary>
        public override CharBuffer slice() { 
            int pos = position();
            int length = remaining();
        
            JsCharByteBuffer result = new JsCharByteBuffer(outer, pos * 2, length * 2);
            return result;
        }

        public override CharBuffer asReadOnlyBuffer() { 
            return new JsReadOnlyCharByteBuffer(this);
        }

        /// <summary>
        /// Unlike the other two buffers, the result is a fresh slice whose index 0 is the start
        /// char, and start and end are checked against remaining(). With position 2, start 1 and
        /// end 3, it covers bytes 6 to 9, which is two chars.
        /// </summary>
        public override java.lang.CharSequence subSequence(int start, int end) { 
            assertArraySize(remaining(), start, end - start);
            JsCharByteBuffer result = new JsCharByteBuffer(
                outer, (position() + start) * 2, (end - start) * 2);
            return result;
        }

        /// <summary>
        /// Projects position and limit onto outer in bytes, lets outer.compact() move the bytes,
        /// then halves outer's resulting limit and position back into char indexes. For position 2
        /// and limit 5, outer gets position 4 and limit 10, so bytes 4 to 9 hold the three chars
        /// kept.
        /// </summary>
        public override CharBuffer compact() { 
            outer.clear();
            outer.limit(limit() * 2);
            outer.position(position() * 2);
            outer.compact();
            limit(outer.limit() / 2);
            position(outer.position() / 2);
            return this;
        }

        /// <summary>
        /// The relative get below moves position, so the old position is saved and restored, and
        /// the buffer's indexes end up unchanged.
        /// </summary>
        public override String ToString() {
            int pos = position();
            char[] contents =new char[remaining()];
            get(contents, 0, contents.Length);
            position(pos);
            return new String(contents);
        }

        public override bool hasArray() {
            return false;
        }
        
        public override char[] array() { 
            throw new java.lang.UnsupportedOperationException();
        }
    
        public override int arrayOffset() {
            throw new java.lang.UnsupportedOperationException();
        }

        /// <summary>
        /// Directness and read-only state are taken from outer rather than fixed by this class.
        /// </summary>
        public override bool isDirect() { 
            return outer.isDirect();
        }

        public override bool isReadOnly() {
            return outer.isReadOnly();
        }
 
        /// <summary>
        /// Char i sits at byte 2i and is read with outer's absolute getChar, so outer's own
        /// position is neither used nor moved.
        /// </summary>
        public override char get() { 
            int pos = position();
            char result = outer.getChar(pos * 2);
            position(pos + 1);
            return result;
        }
        
        public override char get(int index) { 
            return outer.getChar(index * 2);
        }

        /// <summary>
        /// Writes at byte 2 * position through absolute putChar, then advances this buffer's
        /// position by one char.
        /// </summary>
        public override CharBuffer put(char b) { 
            int pos = position();
            outer.putChar(pos * 2, b);
            position(pos + 1);
            return this;
        }

        public override CharBuffer put(int index, char b) { 
            outer.putChar(index * 2, b);
            return this;
        }

        public override CharBuffer get(char[] dst, int offset, int length) { 
            Buffer.assertArraySize(dst.Length, offset, length);
            // Both checks run before any char is read, so a short buffer copies nothing.
            assertUnderflow(length);
            // Each get() advances position by one, so after the loop position has moved by length.
            for (int i = 0; i < length; i++) {
                dst[offset + i] = get();
            }
            return this;
        }

        /// <summary>
        /// As in the bulk get, the checks run first, and each put(char) then advances position by
        /// one char.
        /// </summary>
        public override CharBuffer put(char[] src, int offset, int length) { 
            Buffer.assertArraySize(src.Length, offset, length);
            assertOverflow(length);
            for (int i = 0; i < length; i++) {
                put(src[offset + i]);
            }
            return this;
        }

        public override CharBuffer put(String str, int start, int end) { 
            // end is exclusive, as in put(String, int, int) of the array buffer.
            Buffer.assertArraySize(com.ms.vjsharp.lang.StringImpl.length(str), start, end - start);
            assertOverflow(end - start);
            for (int i = start; i < end; i++) {
                put(com.ms.vjsharp.lang.StringImpl.charAt(str, i));
            }
            return this;
        }

        /// <summary>
        /// An empty source returns before any array is made. Otherwise the source's remaining chars
        /// are drained into a temporary array, advancing src, and written through the bulk put.
        /// </summary>
        public override CharBuffer put(CharBuffer src) { 
            int length = src.remaining();

            assertOverflow(length);
            if (length == 0) {
                return this;
            }

            if (length < 0)
            {
                throw new java.lang.NegativeArraySizeException();
            }
            char[] contents = new char[length];

            src.get(contents, 0, length);
            return put(contents, 0, contents.Length);
        }
    }
}

namespace java.nio
{
    ///<summary>
    ///A char buffer backed by a read only byte buffer.
    ///</summary>
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class JsReadOnlyCharByteBuffer : JsCharByteBuffer 
        {
            /// <summary>
            /// Builds a view over all of source's bytes, 0 to capacity * 2, then applies
            /// alignWith(source). On the way, the base constructor clears source.outer's position
            /// and limit.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public JsReadOnlyCharByteBuffer(JsCharByteBuffer source): base(source.outer, 0, source.capacity() * 2){ 
                alignWith(source);
                } 

        /// <summary>
        /// base.slice() picks the byte range, and wrapping it rebuilds a read-only view with the
        /// same bytes and capacity.
        /// </summary>
        public override CharBuffer slice() { 
            return new JsReadOnlyCharByteBuffer((JsCharByteBuffer) (base.slice()));
        }

        public override CharBuffer duplicate() { 
            return new JsReadOnlyCharByteBuffer(this);
        }

        /// <summary>
        /// Every write and compact throws ReadOnlyBufferException, while reads are inherited
        /// unchanged.
        /// </summary>
        public override CharBuffer put(char b) { 
            throw new ReadOnlyBufferException();
        }

        public override CharBuffer put(int index, char b) { 
            throw new ReadOnlyBufferException();
        }

        public override CharBuffer put(char[] src, int offset, int length) { 
            throw new ReadOnlyBufferException();
        }

        public override CharBuffer put(String str, int start, int end) { 
            throw new ReadOnlyBufferException();
        }
        
        public override CharBuffer put(CharBuffer src) { 
            throw new ReadOnlyBufferException();
        }

        public override CharBuffer compact() { 
            throw new ReadOnlyBufferException();
        }

        
        }
}
