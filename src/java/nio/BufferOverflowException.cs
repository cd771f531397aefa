/*
 * An unchecked exception type derived from java.lang.RuntimeException. It has a constructor
 * without a message and one that takes a message, and its MemberwiseClone override calls
 * ObjectImpl.clone on the instance before making the shallow copy.
 */
using talvetro.jsharp;
using com.ms.vjsharp.cor;

namespace java.nio
{
    
    
    public class BufferOverflowException : java.lang.RuntimeException
    {
        
        public BufferOverflowException() : 
                base()
        {
        }
        
        public BufferOverflowException(string message) : 
                base(message)
        {
        }
        
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public override object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
