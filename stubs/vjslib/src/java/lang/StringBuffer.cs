// Stand-in for the J# runtime (vjslib): java.lang.StringBuffer on a System.Text.StringBuilder, appending every type as
// Java prints it ("true", "1.0", "null").
namespace java.lang
{
    using global::System.Text;

    public sealed class StringBuffer : CharSequence
    {
        private readonly StringBuilder sb;

        public StringBuffer()
        {
            sb = new StringBuilder(16);
        }

        public StringBuffer(int capacity)
        {
            if (capacity < 0)
            {
                throw new NegativeArraySizeException();
            }
            sb = new StringBuilder(capacity);
        }

        public StringBuffer(string str)
        {
            if (str == null)
            {
                throw new NullPointerException();
            }
            sb = new StringBuilder(str, str.Length + 16);
        }

        public StringBuffer append(string str)
        {
            sb.Append(str ?? "null");
            return this;
        }

        public StringBuffer append(object obj)
        {
            sb.Append(com.ms.vjsharp.lang.StringImpl.valueOf(obj));
            return this;
        }

        public StringBuffer append(StringBuffer other)
        {
            if (other == null)
            {
                sb.Append("null");
            }
            else
            {
                sb.Append(other.sb.ToString());
            }
            return this;
        }

        /// <summary>
        /// A null array appends nothing here, since StringBuilder.Append skips a null char array,
        /// unlike Java, which throws NullPointerException.
        /// </summary>
        public StringBuffer append(char[] str)
        {
            sb.Append(str);
            return this;
        }

        public StringBuffer append(char[] str, int offset, int len)
        {
            // A bad offset or length surfaces here as .NET's ArgumentOutOfRangeException from
            // StringBuilder, where Java throws an IndexOutOfBoundsException.
            sb.Append(str, offset, len);
            return this;
        }

        public StringBuffer append(bool b)
        {
            sb.Append(b ? "true" : "false");
            return this;
        }

        public StringBuffer append(char c)
        {
            sb.Append(c);
            return this;
        }

        public StringBuffer append(int i)
        {
            sb.Append(Integer.toString(i));
            return this;
        }

        public StringBuffer append(long l)
        {
            sb.Append(Long.toString(l));
            return this;
        }

        public StringBuffer append(float f)
        {
            sb.Append(Float.toString(f));
            return this;
        }

        public StringBuffer append(double d)
        {
            sb.Append(Double.toString(d));
            return this;
        }

        public StringBuffer insert(int offset, string str)
        {
            checkOffset(offset);
            sb.Insert(offset, str ?? "null");
            return this;
        }

        public StringBuffer insert(int offset, object obj)
        {
            return insert(offset, com.ms.vjsharp.lang.StringImpl.valueOf(obj));
        }

        public StringBuffer insert(int offset, char c)
        {
            checkOffset(offset);
            sb.Insert(offset, c);
            return this;
        }

        public StringBuffer insert(int offset, char[] str)
        {
            checkOffset(offset);
            // As with append, a null array inserts nothing here, where Java throws
            // NullPointerException.
            sb.Insert(offset, str);
            return this;
        }

        public StringBuffer insert(int offset, bool b)
        {
            return insert(offset, b ? "true" : "false");
        }

        public StringBuffer insert(int offset, int i)
        {
            return insert(offset, Integer.toString(i));
        }

        public StringBuffer insert(int offset, long l)
        {
            return insert(offset, Long.toString(l));
        }

        public StringBuffer insert(int offset, float f)
        {
            return insert(offset, Float.toString(f));
        }

        public StringBuffer insert(int offset, double d)
        {
            return insert(offset, Double.toString(d));
        }

        private void checkOffset(int offset)
        {
            if (offset < 0 || offset > sb.Length)
            {
                throw new StringIndexOutOfBoundsException("offset " + offset + ", length " + sb.Length);
            }
        }

        private void checkIndex(int index)
        {
            if (index < 0 || index >= sb.Length)
            {
                throw new StringIndexOutOfBoundsException("String index out of range: " + index);
            }
        }

        public int length()
        {
            return sb.Length;
        }

        public int capacity()
        {
            return sb.Capacity;
        }

        public void ensureCapacity(int minimumCapacity)
        {
            if (minimumCapacity > sb.Capacity)
            {
                // Capacity becomes exactly minimumCapacity, while Java grows to the larger of
                // minimumCapacity and twice the old capacity plus two, so capacity() can report
                // smaller values here.
                sb.Capacity = minimumCapacity;
            }
        }

        public void setLength(int newLength)
        {
            if (newLength < 0)
            {
                throw new StringIndexOutOfBoundsException("String index out of range: " + newLength);
            }
            if (newLength < sb.Length)
            {
                sb.Length = newLength;
            }
            else
            {
                sb.Append('\0', newLength - sb.Length);
            }
        }

        public char charAt(int index)
        {
            checkIndex(index);
            return sb[index];
        }

        public void setCharAt(int index, char ch)
        {
            checkIndex(index);
            sb[index] = ch;
        }

        public StringBuffer deleteCharAt(int index)
        {
            checkIndex(index);
            sb.Remove(index, 1);
            return this;
        }

        public StringBuffer delete(int start, int end)
        {
            if (end > sb.Length)
            {
                end = sb.Length;
            }
            if (start < 0 || start > end)
            {
                throw new StringIndexOutOfBoundsException("String index out of range: " + start);
            }
            sb.Remove(start, end - start);
            return this;
        }

        public StringBuffer replace(int start, int end, string str)
        {
            if (start < 0 || start > sb.Length || start > end)
            {
                throw new StringIndexOutOfBoundsException("String index out of range: " + start);
            }
            if (end > sb.Length)
            {
                end = sb.Length;
            }
            sb.Remove(start, end - start);
            // A null str inserts nothing here and leaves the range just deleted, while Java throws
            // NullPointerException and leaves the buffer unchanged.
            sb.Insert(start, str);
            return this;
        }

        public StringBuffer reverse()
        {
            char[] chars = sb.ToString().ToCharArray();
            global::System.Array.Reverse(chars);
            sb.Length = 0;
            sb.Append(chars);
            return this;
        }

        public string substring(int start)
        {
            return substring(start, sb.Length);
        }

        public string substring(int start, int end)
        {
            if (start < 0 || end > sb.Length || start > end)
            {
                throw new StringIndexOutOfBoundsException("String index out of range: " + (start < 0 ? start : end));
            }
            return sb.ToString(start, end - start);
        }

        public CharSequence subSequence(int start, int end)
        {
            // Java's StringBuffer.subSequence returns a String, but this stub returns a new
            // StringBuffer, so a caller that casts the result to String fails here.
            return new StringBuffer(substring(start, end));
        }

        public int indexOf(string str)
        {
            return com.ms.vjsharp.lang.StringImpl.indexOf(sb.ToString(), str);
        }

        public int indexOf(string str, int fromIndex)
        {
            return com.ms.vjsharp.lang.StringImpl.indexOf(sb.ToString(), str, fromIndex);
        }

        public int lastIndexOf(string str)
        {
            return com.ms.vjsharp.lang.StringImpl.lastIndexOf(sb.ToString(), str);
        }

        public void getChars(int srcBegin, int srcEnd, char[] dst, int dstBegin)
        {
            com.ms.vjsharp.lang.StringImpl.getChars(sb.ToString(), srcBegin, srcEnd, dst, dstBegin);
        }

        public string toString()
        {
            return sb.ToString();
        }

        public override string ToString()
        {
            return sb.ToString();
        }
    }
}
