/*
 * Abstract byte buffer that declares the storage-specific reads, writes and views as abstract
 * members and builds everything else on top of them. The factories pick an array-backed or a
 * native-backed subclass. Typed float and double access goes through the byte-array get and put
 * with System.BitConverter. Hashing, equality and ordering all read the remaining bytes by
 * absolute get(int), so they leave the position alone. The byte order starts as BIG_ENDIAN, and in
 * this type it is only stored and returned.
 */
using com.ms.vjsharp.cor;
using talvetro.jsharp;

namespace java.nio
{
    
    
    [JavaInterfaces("1;java/lang/Comparable;")]
    public abstract partial class ByteBuffer : Buffer, java.lang.Comparable
    {
        
        /// <summary>
        /// The constructor sets this to BIG_ENDIAN and order(ByteOrder) replaces it; the float and
        /// double methods below encode with System.BitConverter and do not read it.
        /// </summary>
        private ByteOrder byteOrder;
        
        public abstract sbyte[] array();
        
        public abstract bool hasArray();
        
        public abstract int arrayOffset();
        
        public abstract sbyte get();

        public abstract ByteBuffer get(sbyte[] dst, int offset, int length);
        
        [JavaFlags(1024)]
        public abstract ByteBuffer get(byte[] src, int offset, int length);

        public abstract sbyte get(int index);

        public abstract ByteBuffer put(ByteBuffer src);

        public abstract ByteBuffer put(sbyte[] src, int offset, int length);
        
        [JavaFlags(1024)]
        public abstract ByteBuffer put(byte[] src, int offset, int length);

        public abstract ByteBuffer put(sbyte b);

        public abstract ByteBuffer put(int index, sbyte b);

        public abstract bool isDirect();
        
        public abstract ByteBuffer compact();

        public abstract ByteBuffer duplicate();

        public abstract ByteBuffer slice();
        
        public abstract ByteBuffer asReadOnlyBuffer();

        /// <summary>
        /// Moves count bytes from absolute index src to absolute index dst within the same storage;
        /// the subclasses check both ranges against capacity, and the read-only array subclass
        /// throws ReadOnlyBufferException.
        /// </summary>
        [JavaFlags(1028)]
        public abstract ByteBuffer transfer(int src, int dst, int count);

        [JavaFlags(4)]
        public ByteBuffer(int capacity) : 
                base(capacity)
        {
            this.byteOrder = ByteOrder.BIG_ENDIAN;
        }
        
        /// <summary>
        /// A negative capacity is rejected with NegativeArraySizeException before any array is
        /// made; otherwise the buffer spans a fresh zero-filled array from offset 0, so its
        /// capacity equals the array length.
        /// </summary>
        public static ByteBuffer allocate(int capacity)
        {
            int capacity_unboxed = capacity;
            if (capacity_unboxed < 0)
            {
                throw new java.lang.NegativeArraySizeException();
            }
            return new JsArrayByteBuffer(new sbyte[capacity_unboxed], 0, capacity);
        }
        
        public static ByteBuffer wrap(sbyte[] array)
        {
            return ByteBuffer.wrap(array, 0, array.Length);
        }
        
        /// <summary>
        /// The buffer still starts at array index 0, with capacity offset + length and the position
        /// moved to offset, so bytes before offset stay reachable by absolute index; for example,
        /// wrap(a, 2, 3) gives capacity 5 and position 2. The array is shared, not copied.
        /// </summary>
        public static ByteBuffer wrap(sbyte[] array, int offset, int length)
        {
            JsArrayByteBuffer buffer = new JsArrayByteBuffer(array, 0, offset + length);
            buffer.position(offset);
            return buffer;
        }

        /// <summary>
        /// Direct buffers are backed by native memory through the JsNativeByteBuffer(int)
        /// constructor rather than by a managed array.
        /// </summary>
        public static ByteBuffer allocateDirect(int capacity)
        {
            return new JsNativeByteBuffer(capacity);
        }
        
        /// <summary>
        /// Mixes at most the first four remaining bytes, read as signed values by absolute index so
        /// the position does not move; bytes further on do not change the hash. For remaining bytes
        /// 1 and 2 the hash is 31 * 17 + 1 = 528, then 31 * 528 + 2 = 16370; with nothing remaining
        /// it is 17.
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
                hash = (31 * hash) + this.get(pos + i);
            }
            return hash;
        }
        
        /// <summary>
        /// Two buffers are equal when compareTo reports 0, that is, when their remaining bytes
        /// match, whatever their positions, capacities or storage kinds; anything that is not a
        /// ByteBuffer is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            int equal;
            if (obj is ByteBuffer)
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
        /// Compares the remaining bytes of both buffers as signed values, one by one up to the
        /// shorter length, and returns -1 or 1 at the first difference; if all shared bytes match,
        /// the buffer with fewer remaining bytes is the smaller. For example, remaining 1, 2
        /// against 1, 2, 3 gives -1, and a byte of -1 sorts below 0. A non-ByteBuffer argument
        /// fails the cast.
        /// </summary>
        public virtual int compareTo(object ob)
        {
            ByteBuffer o = ((ByteBuffer)(ob));
            int count;
            if (this.remaining() < o.remaining())
            {
                count = this.remaining();
            }
            else
            {
                count = o.remaining();
            }
            int i = 0;
            for (; i < count; i = i + 1)
            {
                sbyte v1 = this.get(this.position() + i);
                sbyte v2 = o.get(o.position() + i);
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
        
        public virtual ByteBuffer get(sbyte[] dst)
        {
            return this.get(dst, 0, dst.Length);
        }
        
        [JavaFlags(0)]
        public virtual ByteBuffer get(byte[] dst)
        {
            return this.get(dst, 0, dst.Length);
        }
        
        /// <summary>
        /// Reads a short through getShort and reinterprets its 16 bits as a char, so a short of -1
        /// comes back as char 0xFFFF.
        /// </summary>
        public virtual char getChar()
        {
            return (char)(this.getShort());
        }
        
        public virtual char getChar(int index)
        {
            return (char)(this.getShort(index));
        }
        
        /// <summary>
        /// Takes four bytes through the relative get(byte[]) overload, which advances the position
        /// by 4, and decodes them with System.BitConverter in the machine's byte order.
        /// </summary>
        public virtual float getFloat()
        {
            byte[] temp;
            temp = new byte[4];
            this.get(temp);
            return System.BitConverter.ToSingle(temp, 0);
        }
        
        /// <summary>
        /// An absolute read built on the relative one: the position is saved, moved to index, used
        /// for the read and then restored, so a completed call leaves the position where it was.
        /// </summary>
        public virtual float getFloat(int index)
        {
            int saved = this.position();
            this.position(index);
            float value = this.getFloat();
            this.position(saved);
            return value;
        }
        
        public virtual double getDouble()
        {
            byte[] temp;
            temp = new byte[8];
            this.get(temp);
            return System.BitConverter.ToDouble(temp, 0);
        }
        
        public virtual double getDouble(int index)
        {
            int saved = this.position();
            this.position(index);
            double value = this.getDouble();
            this.position(saved);
            return value;
        }
        
        /// <summary>
        /// The char's 16 bits are passed to putShort unchanged as a short, so char 0xFFFF is
        /// written as short -1 and getChar turns it back into 0xFFFF.
        /// </summary>
        public virtual ByteBuffer putChar(char value)
        {
            return this.putShort((short)(value));
        }
        
        public virtual ByteBuffer put(sbyte[] src)
        {
            return this.put(src, 0, src.Length);
        }
        
        public virtual ByteBuffer put(byte[] src)
        {
            return this.put(src, 0, src.Length);
        }
        
        public virtual ByteBuffer putChar(int index, char value)
        {
            return this.putShort(index, (short)(value));
        }
        
        /// <summary>
        /// Checks for four bytes of room before encoding the value with
        /// System.BitConverter.GetBytes, which gives the machine's byte order, and writes the bytes
        /// through put(byte[]).
        /// </summary>
        public virtual ByteBuffer putFloat(float value)
        {
            this.assertOverflow(4);
            return this.put(System.BitConverter.GetBytes(value));
        }
        
        /// <summary>
        /// Uses the same save, move and restore of the position as getFloat(int), and returns this
        /// rather than the result of the relative write.
        /// </summary>
        public virtual ByteBuffer putFloat(int index, float value)
        {
            int saved = this.position();
            this.position(index);
            this.putFloat(value);
            this.position(saved);
            return this;
        }
        
        /// <summary>
        /// Works like putFloat but with an eight-byte room check and an eight-byte encoding.
        /// </summary>
        public virtual ByteBuffer putDouble(double value)
        {
            this.assertOverflow(8);
            return this.put(System.BitConverter.GetBytes(value));
        }
        
        public virtual ByteBuffer putDouble(int index, double value)
        {
            int saved = this.position();
            this.position(index);
            this.putDouble(value);
            this.position(saved);
            return this;
        }
        
        /// <summary>
        /// Buffers are writable by default; read-only subclasses such as JsReadOnlyArrayByteBuffer
        /// override this.
        /// </summary>
        public override bool isReadOnly()
        {
            return false;
        }
        
        [JavaFlags(17)]
        public ByteOrder order()
        {
            return this.byteOrder;
        }
        
        /// <summary>
        /// Stores the given order without checking it, null included, and returns this so calls can
        /// be chained.
        /// </summary>
        [JavaFlags(17)]
        public ByteBuffer order(ByteOrder order)
        {
            this.byteOrder = order;
            return this;
        }
        
        /// <summary>
        /// Builds a JsCharByteBuffer over this buffer, passing the buffer itself rather than a
        /// copy.
        /// </summary>
        public virtual CharBuffer asCharBuffer()
        {
            return new JsCharByteBuffer(this);
        }
    }
}
