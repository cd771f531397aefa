using System;

namespace java.nio
{
    ///<summary>
    ///<para>
    ///An unchecked exception which indicates that a content-mutation method such as {@code put()} or
    ///{@code compact()} was invoked on a read-only buffer.
    ///</para><para>
    ///This is an unchecked exception.
    ///</para>
    ///
    /// @since Android 1.0
    ///</summary>
    public class ReadOnlyBufferException : java.lang.UnsupportedOperationException { 
        ///<summary>
        ///<para> 
        ///Creates an instance of {@code ReadOnlyBufferException}.
        ///</para>
        ///
        /// @since Android 1.0
        ///</summary>
        public ReadOnlyBufferException() { 
        }

        ///<summary>
        ///<para> 
        ///Creates an instance of {@code ReadOnlyBufferException} with the specified detail
        ///message.
        ///</para>
        ///
        ///@param message
        ///The detail message for this exception.
        ///
        /// @since Android 1.0
        ///</summary>
        public ReadOnlyBufferException(String message) : base(message) { 
        }

        /// <summary>
        /// Handlers that catch UnsupportedOperationException also catch this type.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public override object MemberwiseClone() { 
            // Its result is ignored. The call is kept only so its checks run before
            // base.MemberwiseClone makes the copy.
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
