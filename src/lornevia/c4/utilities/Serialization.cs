using System;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;

namespace lornevia.c4.utilities
{
    /// <summary>
    /// Class that provides serialization and de-serialization of values to and
    /// from byte array.
    /// 
    /// Typical usage:
    ///
    ///   // Serialization
    ///   Serialization.Serializer serializer =
    ///           new Serialization.Serializer();
    ///   serializer.putInt(entityId);
    ///   
    ///   // after data has been saved in serializer
    ///   // retrieve the bytes from the serializer ...
    ///   byte[] data = serializer.bytes();
    ///   // ... and do something with the data
    ///   
    ///   // to deserialize the data, create a deserializer with the bytes
    ///   Serialization.Deserializer deserializer =
    ///           new Serialization.Deserializer(data);
    ///   int theEntityId = deserializer.getInt();
    /// </summary>
    public class Serialization
    {

        /// <summary>
        /// The text encoding name for string values. It must match on the writing and reading side
        /// or strings will not round-trip.
        /// </summary>
        private const String DEFAULT_TEXT_ENCODING = "UTF8";

        /// <summary>
        /// Only the nested Serializer and Deserializer are meant to be created.
        /// </summary>
        private Serialization()
        {
        }

        /// <summary>
        /// Writes values in order into a growing in-memory buffer. A Deserializer reads them back
        /// only if it reads the same types in the same order.
        /// </summary>
        [JavaFlags(41)]
        public class Serializer : Object
        {

            private Logger logger;
            private ByteArrayOutputStream @out;
            private DataOutputStream output;

            /// <summary>
            /// The DataOutputStream wraps the ByteArrayOutputStream, so every typed write lands in
            /// the buffer that bytes() copies.
            /// </summary>
            public Serializer() : base()
            {
                this.logger = new Logger((com.ms.vjsharp.lang.ObjectImpl.getClass(this)).getName());
                this.@out = new ByteArrayOutputStream();
                this.output = new DataOutputStream(@out);
            }

            public virtual void putBoolean(bool value)
            {
                output.writeBoolean(value);
            }

            public virtual void putByte(sbyte value)
            {
                output.writeByte(value);
            }

            public virtual void putChar(char value)
            {
                output.writeChar(value);
            }

            public virtual void putShort(short value)
            {
                output.writeShort(value);
            }

            public virtual void putInt(int value)
            {
                output.writeInt(value);
            }

            public virtual void putLong(long value)
            {
                output.writeLong(value);
            }

            public virtual void putFloat(float value)
            {
                output.writeFloat(value);
            }

            public virtual void putDouble(double value)
            {
                output.writeDouble(value);
            }

            /// <summary>
            /// A length then the bytes; a null array is written as length -1.
            /// </summary>
            public virtual void putBytes(sbyte[] value)
            {
                if (value == null)
                {
                    output.writeInt(-1);
                }
                else
                {
                    output.writeInt(value.Length);
                    output.write(value);
                }
            }

            /// <summary>
            /// The text in DEFAULT_TEXT_ENCODING (UTF-8), as a length and bytes; null stays null.
            /// </summary>
            public virtual void putString(String value)
            {
                putBytes(value == null ? null : (sbyte[])(object)System.Text.Encoding.UTF8.GetBytes(value));
            }

            /// <summary>
            /// The class name, then the bytes the value serializes itself to; Deserializer
            /// getSerializable builds the class by name and hands it those bytes.
            /// </summary>
            public virtual void putSerializable(lornevia.c4.Serializable value)
            {
                if (value == null)
                {
                    putString(null);
                }
                else
                {
                    putString(ObjectImpl.getClass(value).getName());
                    putBytes(value.serialize());
                }
            }

            public virtual sbyte[] bytes()
            {
                // toByteArray returns a copy of what has been written so far. Later writes do not
                // change an array that was already returned.
                return this.@out.toByteArray();
            }
        } //class Serializer

        /// <summary>
        /// Reads typed values from a fixed byte array in the order they were written. Reading past
        /// the end fails inside the DataInputStream.
        /// </summary>
        [JavaFlags(41)]
        public class Deserializer : Object
        {

            private Logger logger;
            private ByteArrayInputStream @in;
            private DataInputStream input;

            /// <summary>
            /// The array passed in is read in place through a ByteArrayInputStream. Changing it
            /// before the reads are done changes what is read.
            /// </summary>
            public Deserializer(sbyte[] bytes) : base()
            {
                this.logger = new Logger((com.ms.vjsharp.lang.ObjectImpl.getClass(this)).getName());
                this.@in = new ByteArrayInputStream(bytes);
                this.input = new DataInputStream(@in);
            }

            public virtual bool getBoolean()
            {
                return input.readBoolean();
            }

            public virtual sbyte getByte()
            {
                return input.readByte();
            }

            public virtual char getChar()
            {
                return input.readChar();
            }

            public virtual short getShort()
            {
                return input.readShort();
            }

            public virtual int getInt()
            {
                return input.readInt();
            }

            public virtual long getLong()
            {
                return input.readLong();
            }

            public virtual float getFloat()
            {
                return input.readFloat();
            }

            public virtual double getDouble()
            {
                return input.readDouble();
            }

            public virtual sbyte[] getBytes()
            {
                sbyte[] value = null;
                int length = input.readInt();
                if (length >= 0)
                {
                    value = new sbyte[length];
                    input.readFully(value);
                }
                return value;
            }

            public virtual String getString()
            {
                sbyte[] value = getBytes();
                return value == null ? null : System.Text.Encoding.UTF8.GetString((byte[])(object)value);
            }

            public virtual lornevia.c4.Serializable getSerializable()
            {
                lornevia.c4.Serializable value = null;
                String className = getString();
                if (className != null)
                {
                    value = (lornevia.c4.Serializable)java.lang.Class.forName(className).newInstance();
                    value.deserialize(getBytes());
                }
                return value;
            }
        } //class Deserializer
    } //class Serialization
} //namespace lornevia.c4.utilities
