using talvetro.jsharp.util;
using com.ms.vjsharp.lang;
using java.lang;

namespace talvetro.jsharp.util
{
    /// <summary>
    /// A CharSequence over an immutable string; subsequences are new substrings, not views.
    /// </summary>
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

        /// <summary>
        /// Unlike the one-argument constructor, this does not check for null; Java substring rules
        /// apply, with end exclusive.
        /// </summary>
        public StringCharSequence(string @string, int begin, int end)
        {
            inner = StringImpl.substring(@string, begin, end);
        }

        public virtual char charAt(int i)
        {
            char __dummyPhiVar0 = StringImpl.charAt(this.inner, i);
            return __dummyPhiVar0;
        }

        public virtual int length()
        {
            int __dummyPhiVar0 = StringImpl.length(this.inner);
            return __dummyPhiVar0;
        }

        /// <summary>
        /// Indices are relative to this sequence and end is exclusive.
        /// </summary>
        public virtual CharSequence subSequence(int begin, int end)
        {
            CharSequence __dummyPhiVar0 = new StringCharSequence(
                        StringImpl.substring(this.inner, begin, end));
            return __dummyPhiVar0;
        }

        public override string ToString()
        {
            return this.inner;
        }

        /* throws CloneNotSupportedException */
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone((object)this);
            object __dummyPhiVar0 = base.MemberwiseClone();
            return __dummyPhiVar0;
        }

    } // StringCharSequence

} // talvetro.jsharp.util
