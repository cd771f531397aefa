/*
 * Provides two shared ByteOrder instances behind a private constructor, and callers compare them
 * by reference. nativeOrder picks one of them from System.BitConverter.IsLittleEndian. ToString
 * reports any instance other than BIG_ENDIAN as LITTLE_ENDIAN.
 */
using talvetro.jsharp;
using com.ms.vjsharp.cor;

namespace java.nio
{
    
    
    public partial class ByteOrder
    {
        
        public static readonly ByteOrder BIG_ENDIAN = new ByteOrder();
        
        public static readonly ByteOrder LITTLE_ENDIAN = new ByteOrder();

        public static ByteOrder nativeOrder()
        {
            return System.BitConverter.IsLittleEndian ? ByteOrder.LITTLE_ENDIAN : ByteOrder.BIG_ENDIAN;
        }
        
        public override string ToString()
        {
            return (object)(this) == (object)(ByteOrder.BIG_ENDIAN) ? "BIG_ENDIAN" : "LITTLE_ENDIAN";
        }
        
        private ByteOrder()
        {
        }
        
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
