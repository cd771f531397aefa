/*
 * InvalidMarkException is an IllegalStateException with an optional message. Its MemberwiseClone
 * calls ObjectImpl.clone on this before returning the CLR's shallow copy.
 */
using System;

namespace java.nio
{
    public class InvalidMarkException : java.lang.IllegalStateException { 
        public InvalidMarkException() { 
        }

        public InvalidMarkException(String s) : base(s) { 
        }

        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public override object MemberwiseClone() { 
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
