/*
 * Maps each disc type to a fixed int code from 0 to 19, using twenty static instances. toInt gives
 * an instance's code and ToString gives its name, and fromInt turns a code back into the matching
 * static instance. Because no other code can call the constructor, these fields are the only
 * instances apart from copies made by MemberwiseClone. Callers can therefore compare the results
 * of fromInt by reference.
 */
namespace lornevia.data.media {
    using java.lang;
    using com.ms.vjsharp.lang;
    
    
    /// <summary>
    /// Fixed set of named disc types with int values; the constructor is private.
    /// </summary>
    public class DiscType {
        
        /// <summary>
        /// Code 0 is never tested by fromInt; UNKNOWN is reached only when no other code matches,
        /// which gives the same result for 0.
        /// </summary>
        public readonly static DiscType UNKNOWN = new DiscType("UNKNOWN", 0);
        
        public readonly static DiscType CDROM = new DiscType("CDROM", 1);
        
        public readonly static DiscType CDR = new DiscType("CDR", 2);
        
        public readonly static DiscType CDRW = new DiscType("CDRW", 3);
        
        public readonly static DiscType DVDROM = new DiscType("DVDROM", 4);
        
        public readonly static DiscType DVDRAM = new DiscType("DVDRAM", 5);
        
        public readonly static DiscType DVDPLUSR = new DiscType("DVDPLUSR", 6);
        
        public readonly static DiscType DVDPLUSRW = new DiscType("DVDPLUSRW", 7);
        
        public readonly static DiscType DVDPDUALLAYER = new DiscType("DVDPDUALLAYER", 8);
        
        public readonly static DiscType DVDR = new DiscType("DVDR", 9);
        
        public readonly static DiscType DVDRW = new DiscType("DVDRW", 10);
        
        public readonly static DiscType DVDDUALLAYER = new DiscType("DVDDUALLAYER", 11);
        
        public readonly static DiscType DISK = new DiscType("DISK", 12);
        
        public readonly static DiscType DVDPLUSRWDUALLAYER = new DiscType("DVDPLUSRWDUALLAYER", 13);
        
        public readonly static DiscType HDDVDROM = new DiscType("HDDVDROM", 14);
        
        public readonly static DiscType HDDVDR = new DiscType("HDDVDR", 15);
        
        public readonly static DiscType HDDVDRAM = new DiscType("HDDVDRAM", 16);
        
        public readonly static DiscType BDROM = new DiscType("BDROM", 17);
        
        public readonly static DiscType BDR = new DiscType("BDR", 18);
        
        public readonly static DiscType BDRE = new DiscType("BDRE", 19);
        
        /// <summary>
        /// The name passed to the constructor, which always equals the field's own identifier;
        /// ToString returns it unchanged.
        /// </summary>
        private readonly string myName;
        
        /// <summary>
        /// The code that fromInt compares against. Each of the twenty fields has a different value,
        /// so every code from 0 to 19 maps back to exactly one field, whatever the test order.
        /// </summary>
        private readonly int value;
        
        /// <summary>
        /// Private, so the set cannot grow from outside; a new type needs a new static field here
        /// and a matching test in fromInt.
        /// </summary>
        private DiscType(string name, int value) {
            this.myName = name;
            this.value = value;
        }
        
        public override string ToString() {
            return myName;
        }
        
        public virtual int toInt() {
            return value;
        }
        
        /// <summary>
        /// Checks in a different order from the field list; if values were shared, the first match
        /// in this order wins. Unmatched values and UNKNOWN's own value both return UNKNOWN.
        /// </summary>
        public static DiscType fromInt(int value) {
            // For example, fromInt(8) fails the tests for 2, 3, 9, 10, 6, 7, 5, 1 and 11, then
            // returns DVDPDUALLAYER on the tenth test. fromInt(42) or fromInt(-1) passes all
            // nineteen tests and returns UNKNOWN.
            if ((value == CDR.value)) {
                return CDR;
            }
            if ((value == CDRW.value)) {
                return CDRW;
            }
            if ((value == DVDR.value)) {
                return DVDR;
            }
            if ((value == DVDRW.value)) {
                return DVDRW;
            }
            if ((value == DVDPLUSR.value)) {
                return DVDPLUSR;
            }
            if ((value == DVDPLUSRW.value)) {
                return DVDPLUSRW;
            }
            if ((value == DVDRAM.value)) {
                return DVDRAM;
            }
            if ((value == CDROM.value)) {
                return CDROM;
            }
            if ((value == DVDDUALLAYER.value)) {
                return DVDDUALLAYER;
            }
            if ((value == DVDPDUALLAYER.value)) {
                return DVDPDUALLAYER;
            }
            if ((value == DVDROM.value)) {
                return DVDROM;
            }
            if ((value == DVDPLUSRWDUALLAYER.value)) {
                return DVDPLUSRWDUALLAYER;
            }
            if ((value == DISK.value)) {
                return DISK;
            }
            if ((value == HDDVDROM.value)) {
                return HDDVDROM;
            }
            if ((value == HDDVDR.value)) {
                return HDDVDR;
            }
            if ((value == HDDVDRAM.value)) {
                return HDDVDRAM;
            }
            if ((value == BDROM.value)) {
                return BDROM;
            }
            if ((value == BDR.value)) {
                return BDR;
            }
            if ((value == BDRE.value)) {
                return BDRE;
            }
            return UNKNOWN;
        }
        
        /// <summary>
        /// The copy returned is the shallow one from base.MemberwiseClone, and the result of
        /// ObjectImpl.clone is discarded. A copy has the same name and code but is a separate
        /// object, so a reference comparison with a static field fails, while fromInt(copy.toInt())
        /// still yields the static instance.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
