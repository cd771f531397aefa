using System;

namespace lornevia
{
	namespace toolkit
	{
		namespace utility
		{
            public partial class LocalMarshal
            {
                /// <summary>
                /// Reads primitives and data objects from a shared buffer.
                /// </summary>
                public partial class Reader : Buffer
                {
                    /**
                     * Creates an instance with no buffer.
                     * {@link #allocate*} must be invoked before reading from
                     * this marshal.
                     */
                    public Reader()
                    {
                        // A size of 0 marks that no allocate* call has been made yet, and
                        // allocateBuffer rejects it until one is.
                        size = 0;
                    }

                    /**
                     * Creates an instance with a buffer of a specified size.
                     */
                    public Reader(int size)
                    {
                        // The given size is taken as the byte count. padFirst stays null, so
                        // allocateBuffer adds no trailing padding for it, and a later allocate*
                        // call appends to this size instead of starting a new layout.
                        this.size = size;
                    }

                    /**
                     * Creates an instance using a buffer from an array.
                     */
                    public Reader(sbyte[] dataPointer)
                    {
                        // A null array throws here on Length, before any native buffer is
                        // requested.
                        this.size = dataPointer.Length;
                        // The native read buffer is sized from the array length. The array itself
                        // is not kept by this instance.
                        this.buffer = getReadBufferFromArray(dataPointer, size);
                    }

                    /**
                     * Creates an instance using a specified buffer.
                     */
                    public Reader(long buffer, int size)
                    {
                        // The address is wrapped into a read buffer handle, and size records the
                        // byte count passed in by the caller.
                        this.size = size;
                        this.buffer = wrapReadBuffer(buffer, size);
                    }

                    /**
                     * Creates an instance using a buffer from a Writer.
                     */
                    public Reader(Writer source)
                    {
                        // The buffer comes from the Writer's handle, so size stays 0. getAddress
                        // will not reallocate because buffer is already set, but an explicit
                        // allocateBuffer call throws "No elements allocated".
                        size = 0;
                        // This reads the source's buffer field directly, so a Writer that has been
                        // disposed passes a handle of 0.
                        this.buffer = getReadBufferFromWriteBuffer(source.buffer);
                    }

                    /**
                     * Allocates buffer of {@link #size}.
                     */
                    public virtual void allocateBuffer()
                    {
                        // Fails when no allocate* call has run, because a zero-byte buffer would
                        // hold nothing to read.
                        if (size == 0)
                        {
                            throw new java.lang.IllegalStateException("No elements allocated");
                        }
                        // Pads the total size up to the alignment of the first element's type
                        // before the buffer is sized, so that consecutive copies of this layout
                        // start aligned. With only one type, for example a single jint, the
                        // padding leaves the size unchanged.
                        if (padFirst != null)
                        {
                            padFirst.pad();
                        }
                        // Any earlier buffer is released first, so its contents are lost and its
                        // handle must not be used after this call.
                        if (buffer != 0L)
                        {
                            releaseReadBuffer(buffer);
                        }
                        buffer = getReadBuffer(size);
                    }

                    /// <summary>
                    /// Turns the laid-out element into an array of size copies. The last size
                    /// computed by the allocate* calls becomes the stride. A count of 0 leaves size
                    /// at 0, and then allocateBuffer throws. Each call multiplies again: calling it
                    /// with 3 and then 2 gives six copies.
                    /// </summary>
                    public virtual void resizeAsArray(int size)
                    {
                        // Requires a layout from allocate* first, because multiplying 0 would
                        // still give 0.
                        if (this.size == 0)
                        {
                            throw new java.lang.IllegalStateException("No elements allocated");
                        }
                        // Padding must come before the multiply so that every copy, not only the
                        // last one, ends on the first type's alignment.
                        if (padFirst != null)
                        {
                            padFirst.pad();
                        }
                        this.size *= size;
                    }

                    /**
                     * Returns the address of the buffer.
                     * The buffer will be allocated if it has not been.
                     */
                    public virtual long getAddress()
                    {
                        // Allocation is lazy, so the first call fixes the buffer size. allocate*
                        // calls made after that do not change the existing buffer.
                        if (buffer == 0L)
                        {
                            allocateBuffer();
                        }
                        return getReadBufferAddress(buffer);
                    }

                    /**
                     * Clears the buffer and resets the sizes.
                     */
                    public virtual void reset()
                    {
                        // The handle is released only when one is held, so calling reset twice
                        // does not release the same handle twice.
                        if (buffer != 0)
                        {
                            releaseReadBuffer(buffer);
                        }
                        buffer = 0L;
                        // Clearing padFirst together with size means the next allocate* call sees
                        // size 0 again and picks a new first type.
                        padFirst = null;
                        size = 0;
                    }

                    /// <summary>
                    /// Disposing is the same as reset, so the instance can be used again after new
                    /// allocate* calls.
                    /// </summary>
                    public override void dispose()
                    {
                        reset();
                    }

                    /**
                     * Reads a jbyte from the buffer as a singed char.
                     */
                    public virtual sbyte getByte()
                    {
                        // Each call yields the next jbyte from the handle. The handle value itself
                        // is not advanced here.
                        return get_jbyte(buffer);
                    }

                    /**
                     * Fills the array with jbytes read from the buffer as
                     * singed chars.
                     */
                    public virtual void getByte(sbyte[] array)
                    {
                        // Makes one read per element. An empty array reads nothing, and a null
                        // array throws.
                        for (int i = 0; i < array.Length; i++)
                            array[i] = get_jbyte(buffer);
                    }

                    /**
                     * Allocates jbyte in the buffer for 1 element.
                     * Sets padFirst to pad for jbyte if this the first
                     * allocate*() call.
                     */
                    public virtual void allocateByte()
                    {
                        // Only the first allocate* call after construction or reset sets padFirst.
                        // A later call that happens to see size 0 replaces it as well.
                        if (size == 0)
                        {
                            padFirst = new PadByte(this);
                        }
                        // getPad_jbyte gives the offset for a jbyte at the current size, and one
                        // byteSize is added after it. A single-byte type is not expected to need
                        // padding.
                        size = getPad_jbyte(size) + byteSize;
                    }

                    /**
                     * Allocates jbyte in the buffer for an array.
                     * Sets padFirst to pad for jbyte if this the first
                     * allocate*() call.
                     */
                    public virtual void allocateByte(int count)
                    {
                        if (size == 0)
                        {
                            padFirst = new PadByte(this);
                        }
                        // A count of 0 still applies the padding, so the size can grow without
                        // adding any element. A negative count subtracts bytes.
                        size = getPad_jbyte(size) + byteSize * count;
                    }

                    /**
                     * Reads a jshort from the buffer.
                     */
                    public virtual short getShort()
                    {
                        return get_jshort(buffer);
                    }

                    /**
                     * Fills the array with jshorts read from the buffer.
                     */
                    public virtual void getShort(short[] array)
                    {
                        for (int i = 0; i < array.Length; i++)
                            array[i] = get_jshort(buffer);
                    }

                    /**
                     * Allocates jshort in the buffer for 1 element.
                     * Sets padFirst to pad for jshort if this the first
                     * allocate*() call.
                     */
                    public virtual void allocateShort()
                    {
                        // Records jshort as the type whose alignment closes the layout when
                        // allocateBuffer or resizeAsArray runs.
                        if (size == 0)
                        {
                            padFirst = new PadShort(this);
                        }
                        // The offset is first moved to where a jshort may start, then shortSize is
                        // added. For example, if getPad_jshort returns 2 for size 1 and shortSize
                        // is 2, the size becomes 4.
                        size = getPad_jshort(size) + shortSize;
                    }

                    /**
                     * Allocates jshort in the buffer for an array.
                     * Sets padFirst to pad for jshort if this the first
                     * allocate*() call.
                     */
                    public virtual void allocateShort(int count)
                    {
                        if (size == 0)
                        {
                            padFirst = new PadShort(this);
                        }
                        // Padding is applied once before the whole run, because the elements of an
                        // array of one type stay aligned back to back.
                        size = getPad_jshort(size) + shortSize * count;
                    }

                    /**
                     * Reads a jint from the buffer.
                     */
                    public virtual int getInt()
                    {
                        return get_jint(buffer);
                    }

                    /**
                     * Fills the array with jints read from the buffer.
                     */
                    public virtual void getInt(int[] array)
                    {
                        for (int i = 0; i < array.Length; i++)
                            array[i] = get_jint(buffer);
                    }

                    /**
                     * Allocates jint for an element. Sets padFirst if this is
                     * the first allocate*() call.
                     */
                    public virtual void allocateInt()
                    {
                        if (size == 0)
                        {
                            // Records jint as the first type, so its alignment governs the
                            // trailing padding.
                            padFirst = new PadInt(this);
                        }
                        // For example, if size is 2 after a jshort and getPad_jint returns 4,
                        // adding intSize 4 gives 8.
                        size = getPad_jint(size) + intSize;
                    }

                    /**
                     * Allocates jint for an array. Sets padFirst if this is
                     * the first allocate*() call.
                     */
                    public virtual void allocateInt(int count)
                    {
                        if (size == 0)
                        {
                            padFirst = new PadInt(this);
                        }
                        // shortSize, intSize and the other size fields are multiplied by count
                        // with no bounds check, so a large count can overflow int.
                        size = getPad_jint(size) + intSize * count;
                    }

                    /**
                     * Reads a jlong from the buffer.
                     * "jlong" can be a 32 or 64 bit value, depending on the
                     * platform. 64-bit values will be truncated to 32-bit
                     * values and lose resolution.
                     */
                    public virtual long getLong()
                    {
                        return get_jlong(buffer);
                    }

                    /**
                     * Fills the array with jlongs read from the buffer.
                     * "jlong" can be a 32 or 64 bit value, depending on the
                     * platform. 64-bit values will be truncated to 32-bit
                     * values and lose resolution.
                     */
                    public virtual void getLong(long[] array)
                    {
                        for (int i = 0; i < array.Length; i++)
                            array[i] = get_jlong(buffer);
                    }

                    /**
                     * Allocates jlong for an element. Sets padFirst if this is
                     * the first allocate*() call.
                     * "jlong" can be a 32 or 64 bit value, depending on the
                     * platform. 64-bit values will be truncated to 32-bit
                     * values and lose resolution.
                     */
                    public virtual void allocateLong()
                    {
                        if (size == 0)
                        {
                            // Records jlong as the first type, so getPad_jlong is used for the
                            // trailing padding.
                            padFirst = new PadLong(this);
                        }
                        // The width of a jlong depends on the platform, so both getPad_jlong and
                        // longSize decide how much space is reserved here.
                        size = getPad_jlong(size) + longSize;
                    }

                    /**
                     * Allocates jlong for an array. Sets padFirst if this is
                     * the first allocate*() call.
                     * "jlong" can be a 32 or 64 bit value, depending on the
                     * platform. 64-bit values will be truncated to 32-bit
                     * values and lose resolution.
                     */
                    public virtual void allocateLong(int count)
                    {
                        if (size == 0)
                        {
                            padFirst = new PadLong(this);
                        }
                        size = getPad_jlong(size) + longSize * count;
                    }

                    /**
                     * Reads a long long from the buffer.
                     * A "long long" is always a 64-bit value on all platforms.
                     */
                    public virtual long getLongLong()
                    {
                        return get_long_long(buffer);
                    }

                    /**
                     * Fills the array with long longs read from the buffer.
                     * A "long long" is always a 64-bit value on all platforms.
                     */
                    public virtual void getLongLong(long[] array)
                    {
                        for (int i = 0; i < array.Length; i++)
                            array[i] = get_long_long(buffer);
                    }

                    /**
                     * Allocates longlong for an element. Sets padFirst if this is
                     * the first allocate*() call.
                     * A "long long" is always a 64-bit value on all platforms.
                     */
                    public virtual void allocateLongLong()
                    {
                        if (size == 0)
                        {
                            padFirst = new PadLongLong(this);
                        }
                        // The offset uses long-long alignment from getPad_long_long, and the bytes
                        // reserved are the full 64-bit width of a long long.
                        size = getPad_long_long(size) + sizeof(long);
                    }

                    /**
                     * Allocates longlong for an array. Sets padFirst if this is
                     * the first allocate*() call.
                     * A "long long" is always a 64-bit value on all platforms.
                     */
                    public virtual void allocateLongLong(int count)
                    {
                        if (size == 0)
                        {
                            padFirst = new PadLongLong(this);
                        }
                        // This reserves the full 64-bit width per element, whatever the
                        // platform's jlong width is.
                        size = getPad_long_long(size) + sizeof(long) * count;
                    }

                    /**
                     * Reads a jdouble from the buffer.
                     */
                    public virtual double getDouble()
                    {
                        return get_jdouble(buffer);
                    }

                    /**
                     * Fills the array with jdoubles read from the buffer.
                     */
                    public virtual void getDouble(double[] array)
                    {
                        for (int i = 0; i < array.Length; i++)
                            array[i] = get_jdouble(buffer);
                    }

                    /**
                     * Allocates jdouble for an element. Sets padFirst if this
                     * is the first allocate*() call.
                     */
                    public virtual void allocateDouble()
                    {
                        if (size == 0)
                        {
                            // Records jdouble as the first type for the trailing padding.
                            padFirst = new PadDouble(this);
                        }
                        // For example, if size is 4 after a jint and getPad_jdouble returns 8,
                        // adding doubleSize 8 gives 16.
                        size = getPad_jdouble(size) + doubleSize;
                    }

                    /**
                     * Allocates jdouble for an array. Sets padFirst if this is
                     * the first allocate*() call.
                     */
                    public virtual void allocateDouble(int count)
                    {
                        if (size == 0)
                        {
                            padFirst = new PadDouble(this);
                        }
                        size = getPad_jdouble(size) + doubleSize * count;
                    }

                    /**
                     * Reads a jfloat from the buffer.
                     */
                    public virtual float getFloat()
                    {
                        return get_jfloat(buffer);
                    }

                    /**
                     * Fills the array with jfloats read from the buffer.
                     */
                    public virtual void getFloat(float[] array)
                    {
                        for (int i = 0; i < array.Length; i++)
                            array[i] = get_jfloat(buffer);
                    }

                    /**
                     * Allocates jfloat for an element. Sets padFirst if this is
                     * the first allocate*() call.
                     */
                    public virtual void allocateFloat()
                    {
                        if (size == 0)
                        {
                            // Records jfloat as the first type for the trailing padding.
                            padFirst = new PadFloat(this);
                        }
                        size = getPad_jfloat(size) + floatSize;
                    }

                    /**
                     * Allocates jfloat for an array. Sets padFirst if this is
                     * the first allocate*() call.
                     */
                    public virtual void allocateFloat(int count)
                    {
                        if (size == 0)
                        {
                            padFirst = new PadFloat(this);
                        }
                        size = getPad_jfloat(size) + floatSize * count;
                    }

                    /**
                     * Reads a jchar from the buffer.
                     */
                    public virtual char getChar()
                    {
                        return get_jchar(buffer);
                    }

                    /**
                     * Fills the array with jchars read from the buffer.
                     */
                    public virtual void getChar(char[] array)
                    {
                        for (int i = 0; i < array.Length; i++)
                            array[i] = get_jchar(buffer);
                    }

                    /**
                     * Allocates jchar for an element. Sets padFirst if this is
                     * the first allocate*() call.
                     */
                    public virtual void allocateChar()
                    {
                        if (size == 0)
                        {
                            // Records jchar as the first type for the trailing padding.
                            padFirst = new PadChar(this);
                        }
                        // getPad_jchar aligns the offset for a jchar before charSize is added.
                        size = getPad_jchar(size) + charSize;
                    }

                    /**
                     * Allocates jchar for an array. Sets padFirst if this is
                     * the first allocate*() call.
                     */
                    public virtual void allocateChar(int count)
                    {
                        if (size == 0)
                        {
                            padFirst = new PadChar(this);
                        }
                        size = getPad_jchar(size) + charSize * count;
                    }

                    /**
                     * Reads a pointer from the buffer.
                     * On all platforms a "pointer" is a 32-bit value. 64-bit
                     * pointers are truncated to 32-bit values and lose
                     * resolution.
                     */
                    public virtual long getPointer()
                    {
                        return get_pointer(buffer);
                    }

                    /**
                     * Fills the array with pointers read from the buffer.
                     * On all platforms a "pointer" is a 32-bit value. 64-bit
                     * pointers are truncated to 32-bit values and lose
                     * resolution.
                     */
                    public virtual void getPointer(long[] array)
                    {
                        for (int i = 0; i < array.Length; i++)
                            array[i] = get_pointer(buffer);
                    }

                    /**
                     * Allocates pointer for an element. Sets padFirst if this
                     * is the first allocate*() call.
                     * On all platforms a "pointer" is a 32-bit value. 64-bit
                     * pointers are truncated to 32-bit values and lose
                     * resolution.
                     */
                    public virtual void allocatePointer()
                    {
                        if (size == 0)
                        {
                            // Records pointer as the first type for the trailing padding.
                            padFirst = new PadPointer(this);
                        }
                        // pointerSize, not longSize, is reserved here, so the space taken follows
                        // the platform's pointer width as this class defines it.
                        size = getPad_pointer(size) + pointerSize;
                    }

                    /**
                     * Allocates pointers for an array. Sets padFirst if this
                     * is the first allocate*() call.
                     * On all platforms a "pointer" is a 32-bit value. 64-bit
                     * pointers are truncated to 32-bit values and lose
                     * resolution.
                     */
                    public virtual void allocatePointer(int count)
                    {
                        if (size == 0)
                        {
                            padFirst = new PadPointer(this);
                        }
                        size = getPad_pointer(size) + pointerSize * count;
                    }

                    /// <summary>
                    /// Pads the reader's size to jbyte alignment. allocateByte installs it as
                    /// padFirst when jbyte is the first element.
                    /// </summary>
                    private sealed class PadByte : PadMethod
                    {
                        public void pad()
                        {
                            // Replaces the size with its padded value and appends nothing, so
                            // calling it again has no further effect.
                            reader.size = getPad_jbyte(reader.size);
                        }

                        public PadByte(LocalMarshal.Reader reader)
                        {
                            // The field is assigned before the null check, but a null reader still
                            // throws, so no instance is created with a null reader.
                            this.reader = reader;
                            if (reader == null)
                            {
                                throw new NullReferenceException();
                            }
                        }

                        private LocalMarshal.Reader reader;
                    }

                    /// <summary>
                    /// Pads the reader's size to jshort alignment when jshort was the first
                    /// element.
                    /// </summary>
                    private sealed class PadShort : PadMethod
                    {
                        public void pad()
                        {
                            reader.size = getPad_jshort(reader.size);
                        }

                        public PadShort(LocalMarshal.Reader reader)
                        {
                            this.reader = reader;
                            if (reader == null)
                            {
                                throw new NullReferenceException();
                            }
                        }

                        private LocalMarshal.Reader reader;
                    }

                    /// <summary>
                    /// Pads the reader's size to jint alignment when jint was the first element.
                    /// </summary>
                    private sealed class PadInt : PadMethod
                    {
                        public void pad()
                        {
                            reader.size = getPad_jint(reader.size);
                        }

                        public PadInt(LocalMarshal.Reader reader)
                        {
                            this.reader = reader;
                            if (reader == null)
                            {
                                throw new NullReferenceException();
                            }
                        }

                        private LocalMarshal.Reader reader;
                    }

                    /// <summary>
                    /// Pads the reader's size to jlong alignment when jlong was the first element.
                    /// </summary>
                    private sealed class PadLong : PadMethod
                    {
                        public void pad()
                        {
                            reader.size = getPad_jlong(reader.size);
                        }

                        public PadLong(LocalMarshal.Reader reader)
                        {
                            this.reader = reader;
                            if (reader == null)
                            {
                                throw new NullReferenceException();
                            }
                        }

                        private LocalMarshal.Reader reader;
                    }

                    /// <summary>
                    /// Pads the reader's size to long-long alignment when long long was the first
                    /// element.
                    /// </summary>
                    private sealed class PadLongLong : PadMethod
                    {
                        public void pad()
                        {
                            reader.size = getPad_long_long(reader.size);
                        }

                        public PadLongLong(LocalMarshal.Reader reader)
                        {
                            this.reader = reader;
                            if (reader == null)
                            {
                                throw new NullReferenceException();
                            }
                        }

                        private LocalMarshal.Reader reader;
                    }

                    /// <summary>
                    /// Pads the reader's size to jdouble alignment when jdouble was the first
                    /// element.
                    /// </summary>
                    private sealed class PadDouble : PadMethod
                    {
                        public void pad()
                        {
                            reader.size = getPad_jdouble(reader.size);
                        }

                        public PadDouble(LocalMarshal.Reader reader)
                        {
                            this.reader = reader;
                            if (reader == null)
                            {
                                throw new NullReferenceException();
                            }
                        }

                        private LocalMarshal.Reader reader;
                    }

                    /// <summary>
                    /// Pads the reader's size to jfloat alignment when jfloat was the first
                    /// element.
                    /// </summary>
                    private sealed class PadFloat : PadMethod
                    {
                        public void pad()
                        {
                            reader.size = getPad_jfloat(reader.size);
                        }

                        public PadFloat(LocalMarshal.Reader reader)
                        {
                            this.reader = reader;
                            if (reader == null)
                            {
                                throw new NullReferenceException();
                            }
                        }

                        private LocalMarshal.Reader reader;
                    }

                    /// <summary>
                    /// Pads the reader's size to jchar alignment when jchar was the first element.
                    /// </summary>
                    private sealed class PadChar : PadMethod
                    {
                        public void pad()
                        {
                            reader.size = getPad_jchar(reader.size);
                        }

                        public PadChar(LocalMarshal.Reader reader)
                        {
                            this.reader = reader;
                            if (reader == null)
                            {
                                throw new NullReferenceException();
                            }
                        }

                        private LocalMarshal.Reader reader;
                    }

                    /// <summary>
                    /// Pads the reader's size to pointer alignment when pointer was the first
                    /// element.
                    /// </summary>
                    private sealed class PadPointer : PadMethod
                    {
                        public void pad()
                        {
                            reader.size = getPad_pointer(reader.size);
                        }

                        public PadPointer(LocalMarshal.Reader reader)
                        {
                            this.reader = reader;
                            if (reader == null)
                            {
                                throw new NullReferenceException();
                            }
                        }

                        private LocalMarshal.Reader reader;
                    }
                }
            }
        }
    }
}
