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
                /// Writes primitives and data types from a shared buffer.
                /// </summary>
                public class Writer : LocalMarshal.Buffer
                {
                    /**
                      * Creates an instance with an empty buffer.
                      */
                    public Writer()
                    {
                        // A write buffer is obtained right away with no size given, so values are
                        // appended to it with no allocate step.
                        buffer = getWriteBuffer();
                    }

                    /**
                      * Creates an instance using a native buffer.
                      * The pointer is native memory address as a long value.
                      */
                    public Writer(long buffer, int size)
                    {
                        // The caller's native address is wrapped together with its byte count. The
                        // Writer has no size field of its own.
                        this.buffer = wrapWriteBuffer(buffer, size);
                    }

                    /**
                     * Returns the address of the buffer.
                     */
                    public virtual long getAddress()
                    {
                        // Unlike the Reader, this never allocates. After dispose it
                        // passes a handle of 0.
                        return getWriteBufferAddress(buffer);
                    }

                    /**
                     * Clears the buffer.
                     */
                    public virtual void reset()
                    {
                        // The handle is released only when one is held, and a new empty write
                        // buffer is then obtained, so later puts keep working.
                        if (buffer != 0L)
                        {
                            releaseWriteBuffer(buffer);
                        }
                        buffer = getWriteBuffer();
                    }

                    /// <summary>
                    /// Releases the buffer like reset, but no new buffer is obtained, so any put
                    /// after this works on a handle of 0.
                    /// </summary>
                    public override void dispose()
                    {
                        if (buffer != 0L)
                        {
                            releaseWriteBuffer(buffer);
                        }
                        buffer = 0L;
                    }

                    /**
                     * Writes a singed char as a jbyte to the buffer.
                     */
                    public virtual void put(sbyte value)
                    {
                        // Values are appended in call order, and no alignment is added here, so
                        // the order must match the layout the native side expects.
                        put_jbyte(buffer, value);
                    }

                    /**
                     * Writes an array of singed chars as jbytes to the buffer.
                     */
                    public virtual void put(sbyte[] value)
                    {
                        // Makes one put per element in index order. An empty array writes nothing,
                        // and a null array throws.
                        for (int i = 0; i < value.Length; i++)
                            put_jbyte(buffer, value[i]);
                    }

                    /**
                     * Writes a short as a jshort to the buffer.
                     */
                    public virtual void put(short value)
                    {
                        put_jshort(buffer, value);
                    }

                    /**
                     * Writes an array of shorts as a jshorts to the buffer.
                     */
                    public virtual void put(short[] value)
                    {
                        for (int i = 0; i < value.Length; i++)
                            put_jshort(buffer, value[i]);
                    }

                    /**
                     * Writes an int as a jint to the buffer.
                     */
                    public virtual void put(int value)
                    {
                        put_jint(buffer, value);
                    }

                    /**
                     * Writes an array of ints as jints to the buffer.
                     */
                    public virtual void put(int[] value)
                    {
                        for (int i = 0; i < value.Length; i++)
                            put_jint(buffer, value[i]);
                    }

                    /**
                     * Writes a long as a jlong to the buffer.
                     * "jlong" can be a 32 or 64 bit value, depending on the
                     * platform. 64-bit values will be truncated to 32-bit
                     * values and lose resolution.
                     */
                    public virtual void put(long value)
                    {
                        // The width written follows the platform's jlong, so the same long value
                        // can take different space on different platforms.
                        put_jlong(buffer, value);
                    }

                    /**
                     * Writes an array of longs as a jlongs to the buffer.
                     * "jlong" can be a 32 or 64 bit value, depending on the
                     * platform. 64-bit values will be truncated to 32-bit
                     * values and lose resolution.
                     */
                    public virtual void put(long[] value)
                    {
                        for (int i = 0; i < value.Length; i++)
                            put_jlong(buffer, value[i]);
                    }

                    /**
                     * Writes a double as a jdouble to the buffer.
                     */
                    public virtual void put(double value)
                    {
                        put_jdouble(buffer, value);
                    }

                    /**
                     * Writes an array of doubles as jdoubles to the buffer.
                     */
                    public virtual void put(double[] value)
                    {
                        for (int i = 0; i < value.Length; i++)
                            put_jdouble(buffer, value[i]);
                    }

                    /**
                     * Writes a float as a jfloat to the buffer.
                     */
                    public virtual void put(float value)
                    {
                        put_jfloat(buffer, value);
                    }

                    /**
                     * Writes an array of floats as jfloats to the buffer.
                     */
                    public virtual void put(float[] value)
                    {
                        for (int i = 0; i < value.Length; i++)
                            put_jfloat(buffer, value[i]);
                    }

                    /**
                     * Writes a char as a jchar to the buffer.
                     */
                    public virtual void put(char value)
                    {
                        put_jchar(buffer, value);
                    }

                    /**
                     * Writes an array of chars as jchars to the buffer.
                     */
                    public virtual void put(char[] value)
                    {
                        for (int i = 0; i < value.Length; i++)
                            put_jchar(buffer, value[i]);
                    }

                    /**
                     * Writes a long as a pointer to the buffer.
                     * "pointer" can be a 32 or 64 bit value, depending on the
                     * platform. 64-bit values will be truncated to 32-bit
                     * values and lose resolution.
                     */
                    public virtual void putPointer(long value)
                    {
                        // Use this for addresses, not put(long), so the value is written with
                        // pointer width and not jlong width.
                        put_pointer(buffer, value);
                    }

                    /**
                     * Writes an array of longs as pointers to the buffer.
                     * "pointer" can be a 32 or 64 bit value, depending on the
                     * platform. 64-bit values will be truncated to 32-bit
                     * values and lose resolution.
                     */
                    public virtual void putPointer(long[] value)
                    {
                        for (int i = 0; i < value.Length; i++)
                            put_pointer(buffer, value[i]);
                    }

                    /**
                     * Writes a long as a long long to the buffer.
                     * A "long long" is always a 64-bit value on all platforms.
                     */
                    public virtual void putLongLong(long value)
                    {
                        // Always 64 bits, unlike put(long), whose width depends on jlong.
                        put_long_long(buffer, value);
                    }

                    /**
                     * Writes an array of longs as long longs to the buffer.
                     * A "long long" is always a 64-bit value on all platforms.
                     */
                    public virtual void putLongLong(long[] value)
                    {
                        for (int i = 0; i < value.Length; i++)
                            put_long_long(buffer, value[i]);
                    }
                }
            }
        }
    }
}
