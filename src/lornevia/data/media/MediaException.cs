/*
 * Exception for media errors that carries a message, a cause, or both.
 */
namespace lornevia.data.media {
    using java.lang;
    using System = global::System;
    using com.ms.vjsharp.lang;
    
    
    public class MediaException : System.Exception {
        
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public MediaException(string message) 
                : base(message) {
        }
        
        /// <summary>
        /// The cause's ToString becomes the message, so a null ex throws NullReferenceException
        /// before the base constructor runs.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public MediaException(System.Exception ex) 
                : base(ex.ToString(), ex) {
        }
        
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public MediaException(string message, System.Exception ex) 
                : base(message, ex) {
        }
        
        /// <summary>
        /// Returns a new plain object on every call, so no two error codes are equal and none
        /// carries a value.
        /// </summary>
        public virtual object getErrorCode() {
            return new object();
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
