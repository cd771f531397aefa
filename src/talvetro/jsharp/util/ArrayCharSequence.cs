/*
 * Presents a slice of a char array as a CharSequence without copying it, so later writes to the
 * array show through the view, and every subsequence shares the same array.
 */
using talvetro.jsharp.util;
using com.ms.vjsharp.lang;
using java.lang;

namespace talvetro.jsharp.util
{
    public class ArrayCharSequence : CharSequence
    {
        private char[] inner;
        private int offset;
        private int viewLength;

        /* throws NullPointerException */
        public ArrayCharSequence(char[] inner)
        {
            if (inner == null)
            {
                throw new NullPointerException();
            }
            this.inner = inner;
            this.offset = 0;
            this.viewLength = inner.Length;
        }

        /* throws NullPointerException, IllegalArgumentException, IndexOutOfBoundsException */
        public ArrayCharSequence(char[] inner, int offset, int length)
        {
            if (inner == null)
            {
                throw new NullPointerException();
            }
            // Checks run in order: null first, then a negative offset or length, then a view
            // reaching past the array's end. For example, offset 3 and length 5 on 6 chars gives
            // IndexOutOfBoundsException.
            if (offset < 0 || length < 0)
            {
                throw new IllegalArgumentException();
            }
            if (offset + length > inner.Length)
            {
                throw new IndexOutOfBoundsException();
            }
            this.inner = inner;
            this.offset = offset;
            viewLength = length;
        }

        public virtual char charAt(int i)
        {
            // i is relative to the view: with offset 2, charAt(0) reads inner[2].
            return this.inner[this.offset + i];
        }

        public virtual int length()
        {
            return this.viewLength;
        }

        public virtual CharSequence subSequence(int begin, int end)
        {
            // Offsets add up, and the constructor checks the new view. On a view at offset 2,
            // subSequence(1, 3) gives offset 3 and length 2; end before begin gives a negative
            // length and IllegalArgumentException.
            return new ArrayCharSequence(
                        this.inner, this.offset + begin, end - begin);
        }

        public override string ToString()
        {
            // Copies only the view's chars into a new string.
            return new string(this.inner, 
                        this.offset, this.viewLength);
        }

        /* throws CloneNotSupportedException */
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone((object)this);
            return base.MemberwiseClone();
        }

    } // ArrayCharSequence

} // talvetro.jsharp.util
