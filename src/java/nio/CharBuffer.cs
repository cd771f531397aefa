/*
 * Abstract base for char buffers. The static allocate and wrap methods pick the concrete buffer. A
 * char array becomes a JsCharArrayBuffer, while a CharSequence or string becomes a
 * JsCharSequenceBuffer; a string is first wrapped in a StringCharSequence. The array overloads of
 * get and put pass the full range to the abstract bulk versions. Hashing, equality and ordering
 * use only the remaining chars and read them with the absolute get(int), so no buffer's position
 * moves. length and charAt give the CharSequence view relative to the current position.
 */
using talvetro.jsharp;
using com.ms.vjsharp.cor;
using System;

namespace java.nio
{
    
    
    [JavaInterfaces("2;java/lang/Comparable;java/lang/CharSequence;")]
    public abstract class CharBuffer : Buffer, java.lang.Comparable, java.lang.CharSequence
    {
        
        public abstract CharBuffer get(char[] dst, int offset, int length);
        
        public abstract CharBuffer put(char[] src, int offset, int length);
        
        public abstract CharBuffer put(CharBuffer src);
        
        public abstract bool hasArray();
        
        public abstract char[] array();
        
        public abstract int arrayOffset();
        
        public abstract char get();
        
        public abstract CharBuffer put(char b);
        
        public abstract char get(int index);
        
        public abstract CharBuffer put(int index, char b);
        
        public abstract CharBuffer compact();
        
        public abstract bool isDirect();
        
        public abstract CharBuffer slice();
        
        public abstract CharBuffer duplicate();
        
        public abstract CharBuffer asReadOnlyBuffer();
        
        public abstract override string ToString();
        
        public abstract java.lang.CharSequence subSequence(int start, int end);
        
        public abstract CharBuffer put(string str, int start, int end);
        
        [JavaFlags(4)]
        public CharBuffer(int capacity) : 
                base(capacity)
        {
        }
        
        public static CharBuffer allocate(int capacity)
        {
            int capacity_unboxed = capacity;
            // A negative capacity would make the C# array creation fail with a .NET exception, so
            // it is rejected first with the Java exception type.
            if (capacity_unboxed < 0)
            {
                throw new java.lang.NegativeArraySizeException();
            }
            // An allocated char buffer always wraps a fresh zero-filled array.
            return CharBuffer.wrap(new char[capacity_unboxed]);
        }
        
        [JavaFlags(25)]
        public static CharBuffer wrap(char[] array)
        {
            return CharBuffer.wrap(array, 0, array.Length);
        }

        [JavaFlags(25)]
        public static CharBuffer wrap(char[] array, int offset, int length)
        {
            // The offset and length are validated against the array before any buffer object
            // exists, so a bad range creates nothing.
            Buffer.assertArraySize(array.Length, offset, length);
            return new JsCharArrayBuffer(array, offset, length);
        }

        [JavaFlags(25)]
        public static CharBuffer wrap(java.lang.CharSequence seq)
        {
            // The whole sequence is covered, with end exclusive: a sequence of length 5 gives
            // start 0 and end 5.
            return CharBuffer.wrap(seq, 0, seq.length());
        }

        /// <summary>
        /// start and end - start are checked against the sequence length before the buffer is
        /// created.
        /// </summary>
        [JavaFlags(25)]
        public static CharBuffer wrap(java.lang.CharSequence seq, int start, int end)
        {
            Buffer.assertArraySize(seq.length(), start, end - start);
            // The constructor takes end, not a length. For example, wrap(seq, 2, 5) checks length
            // 3 but passes 2 and 5 here.
            return new JsCharSequenceBuffer(seq, start, end);
        }

        [JavaFlags(25)]
        public static CharBuffer wrap(string str)
        {
            return CharBuffer.wrap(new talvetro.jsharp.util.StringCharSequence(str));
        }

        [JavaFlags(25)]
        public static CharBuffer wrap(string str, int start, int end)
        {
            // start and end go to the StringCharSequence rather than to wrap. The buffer therefore
            // spans 0 to that sequence's length().
            return CharBuffer.wrap(new talvetro.jsharp.util.StringCharSequence(str, start, end));
        }
        
        public virtual CharBuffer get(char[] dst)
        {
            return this.get(dst, 0, dst.Length);
        }
        
        [JavaFlags(17)]
        public CharBuffer put(char[] src)
        {
            return this.put(src, 0, src.Length);
        }
        
        /// <summary>
        /// Only the first four remaining chars are hashed, using 17 * 31 + c steps. Longer buffers
        /// that share a prefix collide.
        /// </summary>
        public override int GetHashCode()
        {
            int count = this.remaining();
            if (count > 4)
            {
                count = 4;
            }
            int pos = this.position();
            int hash = 17;
            int i = 0;
            for (; i < count; i = i + 1)
            {
                // The reads are absolute, so the position stays put. For "AB" the result is (31 *
                // 17 + 65) * 31 + 66 = 18418.
                hash = (31 * hash) + this.get(pos + i);
            }
            return hash;
        }
        
        public override bool Equals(object obj)
        {
            int equal;
            // A null or a non-CharBuffer argument yields false here, before compareTo can throw on
            // the cast.
            if (obj is CharBuffer)
            {
                if (this.compareTo(obj) != 0)
                {
                    equal = 0;
                }
                else
                {
                    equal = 1;
                }
            }
            else
            {
                equal = 0;
            }
            return equal != 0;
        }
        
        /// <summary>
        /// Chars are compared as unsigned UTF-16 code units, and on a tie the shorter buffer sorts
        /// first. Equals is defined through this method.
        /// </summary>
        public virtual int compareTo(object obj)
        {
            // A null argument passes the cast and then fails on o.remaining() with a
            // NullReferenceException.
            CharBuffer o = ((CharBuffer)(obj));
            int count;
            if (this.remaining() < o.remaining())
            {
                count = this.remaining();
            }
            else
            {
                count = o.remaining();
            }
            // Both positions are read once, and the loop uses absolute gets, so comparing leaves
            // either buffer where it was.
            int o1Position = this.position();
            int o2Position = o.position();
            int i = 0;
            for (; i < count; i = i + 1)
            {
                char v1 = this.get(o1Position + i);
                char v2 = o.get(o2Position + i);
                if (v1 < v2)
                {
                    return -1;
                }
                if (v1 > v2)
                {
                    return 1;
                }
            }
            int result;
            // This step is reached only when every compared char matched. For example, "ab"
            // against "abc" compares two chars, then 2 < 3 gives -1.
            if (this.remaining() < o.remaining())
            {
                result = -1;
            }
            else if (this.remaining() > o.remaining())
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Always returns native order.
        /// </summary>
        public virtual ByteOrder order()
        {
            return ByteOrder.nativeOrder();
        }
        
        /// <summary>
        /// The CharSequence length is the remaining count, not the capacity.
        /// </summary>
        [JavaFlags(17)]
        public int length()
        {
            return this.remaining();
        }
        
        [JavaFlags(17)]
        public CharBuffer put(string str)
        {
            // The abstract put takes an end index rather than a count, so passing the string's
            // length writes the whole string.
            return this.put(str, 0, com.ms.vjsharp.lang.StringImpl.length(str));
        }
        
        /// <summary>
        /// The index is taken relative to the current position, as CharSequence expects.
        /// </summary>
        [JavaFlags(17)]
        public char charAt(int index)
        {
            this.assertIndex(index);
            // The index is added to the position to make an absolute read. With position 3,
            // charAt(1) reads absolute index 4.
            return this.get(this.position() + index);
        }
    }
}
