/*
 * Wraps an immutable string as a CharSequence and forwards index, length and substring work to the
 * StringImpl helpers, so index rules and exceptions are those of Java's String.
 */
using talvetro.jsharp.util;
using com.ms.vjsharp.lang;
using java.lang;

namespace talvetro.jsharp.util
{
    public class StringCharSequence : CharSequence
    {
        private string inner;

        /* throws NullPointerException */
        public StringCharSequence(string @string)
        {
            if (@string == null)
            {
                throw new NullPointerException();
            }
            inner = @string;
        }

        public StringCharSequence(string @string, int begin, int end)
        {
            // Keeps only the part from begin up to but excluding end, e.g. ("socket", 1, 4) stores
            // "ock".
            inner = StringImpl.substring(@string, begin, end);
        }

        public virtual char charAt(int i)
        {
            return StringImpl.charAt(this.inner, i);
        }

        public virtual int length()
        {
            return StringImpl.length(this.inner);
        }

        public virtual CharSequence subSequence(int begin, int end)
        {
            // Builds a new string for the subsequence, so the result shares nothing mutable with
            // this one.
            return new StringCharSequence(
                        StringImpl.substring(this.inner, begin, end));
        }

        public override string ToString()
        {
            // Returns the stored string itself, not a copy.
            return this.inner;
        }

        /* throws CloneNotSupportedException */
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone((object)this);
            return base.MemberwiseClone();
        }

    } // StringCharSequence

} // talvetro.jsharp.util
