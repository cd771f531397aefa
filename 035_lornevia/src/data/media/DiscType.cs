namespace lornevia.data.media {
    using java.lang;
    using com.ms.vjsharp.lang;
    
    
    /// <summary>
    /// Fixed set of named disc types with int values; the constructor is private.
    /// </summary>
    public class DiscType {
        
        public readonly static DiscType UNKNOWN;
        
        public readonly static DiscType CDROM;
        
        public readonly static DiscType CDR;
        
        public readonly static DiscType CDRW;
        
        public readonly static DiscType DVDROM;
        
        public readonly static DiscType DVDRAM;
        
        public readonly static DiscType DVDPLUSR;
        
        public readonly static DiscType DVDPLUSRW;
        
        public readonly static DiscType DVDPDUALLAYER;
        
        public readonly static DiscType DVDR;
        
        public readonly static DiscType DVDRW;
        
        public readonly static DiscType DVDDUALLAYER;
        
        public readonly static DiscType DISK;
        
        public readonly static DiscType DVDPLUSRWDUALLAYER;
        
        public readonly static DiscType HDDVDROM;
        
        public readonly static DiscType HDDVDR;
        
        public readonly static DiscType HDDVDRAM;
        
        public readonly static DiscType BDROM;
        
        public readonly static DiscType BDR;
        
        public readonly static DiscType BDRE;
        
        private readonly string myName;
        
        private readonly int value;
        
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
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
