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

            public virtual sbyte[] bytes()
            {
                // toByteArray returns a copy of what has been written so far. Later writes do not
                // change an array that was already returned.
                sbyte[] thisToBytes = this.@out.toByteArray();
                return thisToBytes;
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
        } //class Deserializer
    } //class Serialization
} //namespace lornevia.c4.utilities
