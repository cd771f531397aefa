/*
 * Converts between media profile codes and named constants. Each static field pairs a name, which
 * ToString returns, with an int code, which toInt returns, and fromInt walks the 31 fields in a
 * fixed order, returning the first whose code equals its input. The codes are written in
 * hexadecimal and are all distinct, so fromInt(p.toInt()) returns p for every field. The order of
 * the checks in fromInt therefore only decides how many comparisons a lookup takes.
 */
namespace lornevia.data.media {
    using java.lang;
    using com.ms.vjsharp.lang;
    
    
    /// <summary>
    /// Fixed set of named media profiles with int codes; the constructor is private, so the static
    /// fields are the only instances.
    /// </summary>
    public class ProfileType {
        
        /// <summary>
        /// INVALID is both the code 0x0000 and the fallback of fromInt. It is checked first, so
        /// fromInt(0) returns it after one comparison.
        /// </summary>
        public readonly static ProfileType INVALID = new ProfileType("INVALID", 0x0000);
        
        public readonly static ProfileType NON_REMOVABLE_DISK = new ProfileType("NON_REMOVABLE_DISK", 0x0001);
        
        public readonly static ProfileType REMOVABLE_DISK = new ProfileType("REMOVABLE_DISK", 0x0002);
        
        public readonly static ProfileType MO_ERASABLE = new ProfileType("MO_ERASABLE", 0x0003);
        
        public readonly static ProfileType MO_WRITE_ONCE = new ProfileType("MO_WRITE_ONCE", 0x0004);

        public readonly static ProfileType AS_MO = new ProfileType("AS_MO", 0x0005);
        
        /// <summary>
        /// The codes skip values: 0x0006 and 0x0007 have no field, so fromInt of either returns
        /// INVALID.
        /// </summary>
        public readonly static ProfileType CDROM = new ProfileType("CDROM", 0x0008);
        
        public readonly static ProfileType CD_RECORDABLE = new ProfileType("CD_RECORDABLE", 0x0009);

        public readonly static ProfileType CD_REWRITABLE = new ProfileType("CD_REWRITABLE", 0x000A);
        
        public readonly static ProfileType DVDROM = new ProfileType("DVDROM", 0x0010);
        
        public readonly static ProfileType DVD_DASH_RECORDABLE = new ProfileType("DVD_DASH_RECORDABLE", 0x0011);
        
        public readonly static ProfileType DVD_RAM = new ProfileType("DVD_RAM", 0x0012);
        
        public readonly static ProfileType DVD_DASH_REWRITABLE = new ProfileType("DVD_DASH_REWRITABLE", 0x0013);
        
        public readonly static ProfileType DVD_DASH_RW_SEQUENTIAL = new ProfileType("DVD_DASH_RW_SEQUENTIAL", 0x0014);
        
        public readonly static ProfileType DVD_DASH_R_DUAL_SEQUENTIAL = new ProfileType("DVD_DASH_R_DUAL_SEQUENTIAL", 0x0015);
        
        public readonly static ProfileType DVD_DASH_R_DUAL_LAYER_JUMP = new ProfileType("DVD_DASH_R_DUAL_LAYER_JUMP", 0x0016);
        
        /// <summary>
        /// The DVD+ codes jump from 0x0016 to 0x001A and then to 0x002A, so fromInt(0x0017) through
        /// fromInt(0x0019) fall back to INVALID.
        /// </summary>
        public readonly static ProfileType DVD_PLUS_RW = new ProfileType("DVD_PLUS_RW", 0x001A);
        
        public readonly static ProfileType DVD_PLUS_R = new ProfileType("DVD_PLUS_R", 0x001B);
        
        public readonly static ProfileType DVD_PLUS_RW_DUAL = new ProfileType("DVD_PLUS_RW_DUAL", 0x002A);
        
        public readonly static ProfileType DVD_PLUS_R_DUAL = new ProfileType("DVD_PLUS_R_DUAL", 0x002B);

        public readonly static ProfileType BD_ROM = new ProfileType("BD_ROM", 0x0040);
        
        public readonly static ProfileType BD_R_SEQUENTIAL = new ProfileType("BD_R_SEQUENTIAL", 0x0041);
        
        public readonly static ProfileType BD_R_RANDOM_RECORDING = new ProfileType("BD_R_RANDOM_RECORDING", 0x0042);
        
        public readonly static ProfileType BD_REWRITABLE = new ProfileType("BD_REWRITABLE", 0x0043);
        
        /// <summary>
        /// HD DVD codes 0x0050 to 0x0052 are declared before the DDCD codes 0x0020 to 0x0022, so
        /// the fields are not in code order. With distinct codes this changes only how many checks
        /// fromInt makes, not what it returns.
        /// </summary>
        public readonly static ProfileType HD_DVD_ROM = new ProfileType("HD_DVD_ROM", 0x0050);
        
        public readonly static ProfileType HD_DVD_RECORDABLE = new ProfileType("HD_DVD_RECORDABLE", 0x0051);
        
        public readonly static ProfileType HD_DVD_RAM = new ProfileType("HD_DVD_RAM", 0x0052);
        
        public readonly static ProfileType DDCDROM = new ProfileType("DDCDROM", 0x0020);
        
        public readonly static ProfileType DDCD_RECORDABLE = new ProfileType("DDCD_RECORDABLE", 0x0021);
        
        public readonly static ProfileType DDCD_REWRITABLE = new ProfileType("DDCD_REWRITABLE", 0x0022);
        
        /// <summary>
        /// NON_STANDARD holds 0xFFFF, which is 65535 as an int. A code passed as -1, as a
        /// sign-extended 16-bit value would be, does not match it and yields INVALID.
        /// </summary>
        public readonly static ProfileType NON_STANDARD = new ProfileType("NON_STANDARD", 0xFFFF);
        
        private readonly string myName;
        
        /// <summary>
        /// Kept as a full int and compared with == in fromInt, so only the exact value matches; no
        /// masking to 16 bits takes place.
        /// </summary>
        private readonly int value;
        
        private ProfileType(string name, int value) {
            this.myName = name;
            this.value = value;
        }
        
        /// <summary>
        /// Returns the constant's name, such as CD_RECORDABLE, not its code; the code comes from
        /// toInt.
        /// </summary>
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
            // Each check reads a constant's private value field. DDCDROM at 0x0020 is reached only
            // after 27 failed comparisons, and NON_STANDARD after 30.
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
            // The DDCD checks follow the HD DVD ones because the chain keeps declaration order,
            // not code order.
            if ((value == DDCDROM.value)) {
                return DDCDROM;
            }
            if ((value == DDCD_RECORDABLE.value)) {
                return DDCD_RECORDABLE;
            }
            if ((value == DDCD_REWRITABLE.value)) {
                return DDCD_REWRITABLE;
            }
            // 0xFFFF is the last listed code, so an unknown code is compared against all 31
            // constants before the fallback.
            if ((value == NON_STANDARD.value)) {
                return NON_STANDARD;
            }
            // A new constant that lacks its own check above is never returned: its code lands here
            // and comes back as INVALID.
            return INVALID;
        }
        

        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            // A copy has the same name and code, and fromInt on that code returns the static
            // field, so the copy is never what fromInt gives back.
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
