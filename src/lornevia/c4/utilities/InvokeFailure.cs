using System;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java;
using java.io;
using java.lang;
using java.lang.reflect;

namespace lornevia.c4.utilities
{
    /// <summary>
    /// A primitive that allows arbitary exceptions to be sent through the event
    /// system.  Note that exceptions of this type cannot be recreated.  Clients
    /// attempting to use the stored exception will have to redefine it to avoid
    /// ClassNotFound exceptions from trying to recreate the failure.
    /// </summary>
    [JavaInterfaces("2;java/io/Serializable;lornevia/c4/Serializable;")]
    public class InvokeFailure : java.io.Serializable, Serializable
    {
        private static Logger logger;
        private String exception;
        private String message;

        /// <summary>
        /// An empty failure used before deserialize() fills the fields. Both fields start as empty
        /// strings rather than null so serialize() has values to write.
        /// </summary>
        public InvokeFailure()
        {
            this.exception = "";
            this.message = "";
            log("error", "Empty InvokeFailure created.");
        }

        /// <summary>
        /// The messages of the inner exceptions are added to the outer one, one per line. For an
        /// outer "A" with inner "B" and then "C" the message is "A\r\n(1) B\r\n(2) C".
        /// </summary>
        public InvokeFailure(System.Exception exception) : base()
        {
            this.exception = ObjectImpl.getClass(exception).getName();
            this.message = exception.Message;
            int count = 1;
            for (System.Exception _ex = exception.InnerException;
                 _ex != null;
                 _ex = _ex.InnerException)
            {
                message = new StringBuffer().append(message).append("\r" + "\n").ToString();
                message = new StringBuffer().append(message).append("(").ToString();
                message = new StringBuffer().append(message).append(StringImpl.valueOf(count)).ToString();
                message = new StringBuffer().append(message).append(") ").ToString();
                message = new StringBuffer().append(message).append(_ex.Message).ToString();
                count++;
            }
            log("error", new StringBuffer().append("Invoke Failure of type ["
            ).append(this.exception).append("] with message ["
            ).append(this.message).append("] created.").ToString());
        }


        /// <summary>
        /// Rebuilds an exception by reflection from the stored class name, using a public
        /// constructor that takes one String. If the class cannot be loaded, has no such
        /// constructor, or its constructor throws, an IllegalStateException reading "name: message"
        /// is returned instead. This method never throws.
        /// </summary>
        public virtual System.Exception getException()
        {
            System.Exception ex = null;
            try
            {
                java.lang.Class cls = java.lang.Class.forName(this.exception);
                java.lang.Class[] reflectParams = new java.lang.Class[]{java.lang.Class.FromType(typeof(String))};
                Constructor cons = cls.getConstructor(reflectParams);
                Object[] initargs = new Object[]{this.message};
                ex = (System.Exception)cons.newInstance(initargs);
            }
            catch (System.Exception)
            {
                ex = new IllegalStateException(new StringBuffer().append(this.exception).append(": ").append(this.message).ToString());
            }
            return ex;
        }

        /// <summary>
        /// Serialize an InvokeFailure to sbyte[] representation.
        /// 
        /// @return the serialized form of this object
        /// </summary>
        public virtual sbyte[] serialize()
        {
            // The fields are written exception first, then message. deserialize() must read them
            // in the same order.
            Serialization.Serializer serializer =
                    new Serialization.Serializer();
            serializer.putString(this.exception);
            serializer.putString(this.message);

            return serializer.bytes();
        }

        /// <summary>
        /// De-serialize an InvokeFailure from sbyte[]
        /// representation.
        /// 
        /// @param bytes The serialized form of the object that is to be
        /// de-serialized
        /// </summary>
        public virtual void deserialize(sbyte[] bytes)
        {
            Serialization.Deserializer deserializer =
                    new Serialization.Deserializer(bytes);
            this.exception = deserializer.getString();
            this.message = deserializer.getString();
        }

        /// <summary>
        /// The logger is created lazily on first use and shared by all instances. The null check is
        /// not synchronized.
        /// </summary>
        private static void log(String level, String msg)
        {
            if (logger == null)
            {
                logger = new Logger((typeof(InvokeFailure)).FullName);
            }
            logger.log(level, msg);
        }
    } //class InvokeFailure
} //namespace lornevia.c4.utilities
