namespace lornevia.data.media {
    using java.lang;
    using com.ms.vjsharp.lang;
    
    
    /// <summary>
    /// Fixed set of named media profiles with int codes; the constructor is private, so the static
    /// fields are the only instances.
    /// </summary>
    public class ProfileType {
        
        public readonly static ProfileType INVALID;
        
        public readonly static ProfileType NON_REMOVABLE_DISK;
        
        public readonly static ProfileType REMOVABLE_DISK;
        
        public readonly static ProfileType MO_ERASABLE;
        
        public readonly static ProfileType MO_WRITE_ONCE;

        public readonly static ProfileType AS_MO;
        
        public readonly static ProfileType CDROM;
        
        public readonly static ProfileType CD_RECORDABLE;

        public readonly static ProfileType CD_REWRITABLE;
        
        public readonly static ProfileType DVDROM;
        
        public readonly static ProfileType DVD_DASH_RECORDABLE;
        
        public readonly static ProfileType DVD_RAM;
        
        public readonly static ProfileType DVD_DASH_REWRITABLE;
        
        public readonly static ProfileType DVD_DASH_RW_SEQUENTIAL;
        
        public readonly static ProfileType DVD_DASH_R_DUAL_SEQUENTIAL;
        
        public readonly static ProfileType DVD_DASH_R_DUAL_LAYER_JUMP;
        
        public readonly static ProfileType DVD_PLUS_RW;
        
        public readonly static ProfileType DVD_PLUS_R;
        
        public readonly static ProfileType DVD_PLUS_RW_DUAL;
        
        public readonly static ProfileType DVD_PLUS_R_DUAL;

        public readonly static ProfileType BD_ROM;
        
        public readonly static ProfileType BD_R_SEQUENTIAL;
        
        public readonly static ProfileType BD_R_RANDOM_RECORDING;
        
        public readonly static ProfileType BD_REWRITABLE;
        
        public readonly static ProfileType HD_DVD_ROM;
        
        public readonly static ProfileType HD_DVD_RECORDABLE;
        
        public readonly static ProfileType HD_DVD_RAM;
        
        public readonly static ProfileType DDCDROM;
        
        public readonly static ProfileType DDCD_RECORDABLE;
        
        public readonly static ProfileType DDCD_REWRITABLE;
        
        public readonly static ProfileType NON_STANDARD;
        
        private readonly string myName;
        
        private readonly int value;
        
        private ProfileType(string name, int value) {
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
        /// Checks each profile in declaration order and returns the first with an equal code, so if
        /// two profiles shared a code the earlier one would win. Unknown codes map to INVALID
        /// rather than null, so callers cannot tell an unknown code from a real INVALID code.
        /// </summary>
        public static ProfileType fromInt(int value) {
            if ((value == INVALID.value)) {
                return INVALID;
            }
            if ((value == NON_REMOVABLE_DISK.value)) {
                return NON_REMOVABLE_DISK;
            }
            if ((value == REMOVABLE_DISK.value)) {
                return REMOVABLE_DISK;
            }
            if ((value == MO_ERASABLE.value)) {
                return MO_ERASABLE;
            }
            if ((value == MO_WRITE_ONCE.value)) {
                return MO_WRITE_ONCE;
            }
            if ((value == AS_MO.value)) {
                return AS_MO;
            }
            if ((value == CDROM.value)) {
                return CDROM;
            }
            if ((value == CD_RECORDABLE.value)) {
                return CD_RECORDABLE;
            }
            if ((value == CD_REWRITABLE.value)) {
                return CD_REWRITABLE;
            }
            if ((value == DVDROM.value)) {
                return DVDROM;
            }
            if ((value == DVD_DASH_RECORDABLE.value)) {
                return DVD_DASH_RECORDABLE;
            }
            if ((value == DVD_RAM.value)) {
                return DVD_RAM;
            }
            if ((value == DVD_DASH_REWRITABLE.value)) {
                return DVD_DASH_REWRITABLE;
            }
            if ((value == DVD_DASH_RW_SEQUENTIAL.value)) {
                return DVD_DASH_RW_SEQUENTIAL;
            }
            if ((value == DVD_DASH_R_DUAL_SEQUENTIAL.value)) {
                return DVD_DASH_R_DUAL_SEQUENTIAL;
            }
            if ((value == DVD_DASH_R_DUAL_LAYER_JUMP.value)) {
                return DVD_DASH_R_DUAL_LAYER_JUMP;
            }
            if ((value == DVD_PLUS_RW.value)) {
                return DVD_PLUS_RW;
            }
            if ((value == DVD_PLUS_R.value)) {
                return DVD_PLUS_R;
            }
            if ((value == DVD_PLUS_RW_DUAL.value)) {
                return DVD_PLUS_RW_DUAL;
            }
            if ((value == DVD_PLUS_R_DUAL.value)) {
                return DVD_PLUS_R_DUAL;
            }
            if ((value == BD_ROM.value)) {
                return BD_ROM;
            }
            if ((value == BD_R_SEQUENTIAL.value)) {
                return BD_R_SEQUENTIAL;
            }
            if ((value == BD_R_RANDOM_RECORDING.value)) {
                return BD_R_RANDOM_RECORDING;
            }
            if ((value == BD_REWRITABLE.value)) {
                return BD_REWRITABLE;
            }
            if ((value == HD_DVD_ROM.value)) {
                return HD_DVD_ROM;
            }
            if ((value == HD_DVD_RECORDABLE.value)) {
                return HD_DVD_RECORDABLE;
            }
            if ((value == HD_DVD_RAM.value)) {
                return HD_DVD_RAM;
            }
            if ((value == DDCDROM.value)) {
                return DDCDROM;
            }
            if ((value == DDCD_RECORDABLE.value)) {
                return DDCD_RECORDABLE;
            }
            if ((value == DDCD_REWRITABLE.value)) {
                return DDCD_REWRITABLE;
            }
            if ((value == NON_STANDARD.value)) {
                return NON_STANDARD;
            }
            return INVALID;
        }
        

        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
