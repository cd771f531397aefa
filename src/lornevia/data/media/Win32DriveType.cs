/*
 * Names drive types by the same numbers, 0 to 6, that the Win32 GetDriveType function returns.
 * Seven static instances hold the name and code; toInt and ToString read them, and fromInt maps a
 * code back to one of the seven. Because the constructor is public, an instance built elsewhere is
 * not one of the seven.
 */
namespace lornevia.data.media {
    using java.lang;
    using com.ms.vjsharp.lang;
    
    /// <summary>
    /// Named drive types with int values; the constructor is public, so extra instances can be
    /// created outside this set.
    /// </summary>
    public class Win32DriveType {
        
        public readonly static Win32DriveType DRIVE_UNKNOWN = new Win32DriveType("DRIVE_UNKNOWN", 0);

        public readonly static Win32DriveType DRIVE_NO_ROOT_DIR = new Win32DriveType("DRIVE_NO_ROOT_DIR", 1);

        public readonly static Win32DriveType DRIVE_REMOVABLE = new Win32DriveType("DRIVE_REMOVABLE", 2);

        public readonly static Win32DriveType DRIVE_FIXED = new Win32DriveType("DRIVE_FIXED", 3);

        public readonly static Win32DriveType DRIVE_REMOTE = new Win32DriveType("DRIVE_REMOTE", 4);

        public readonly static Win32DriveType DRIVE_CDROM = new Win32DriveType("DRIVE_CDROM", 5);

        public readonly static Win32DriveType DRIVE_RAMDISK = new Win32DriveType("DRIVE_RAMDISK", 6);
  
        
        private readonly string myName;
        
        private readonly int value;
        
        /// <summary>
        /// For example, new Win32DriveType("X", 3).toInt() gives 3, but fromInt(3) returns
        /// DRIVE_FIXED, not the new instance.
        /// </summary>
        public Win32DriveType(string myName, int value) {
            this.myName = myName;
            this.value = value;
        }
        
        public override string ToString() {
            return myName;
        }
        
        public virtual int toInt() {
            return value;
        }
        
        /// <summary>
        /// Matches only against the seven static fields; values of any other instance, and unknown
        /// values, give DRIVE_UNKNOWN.
        /// </summary>
        public static Win32DriveType fromInt(int value) {
            // The tests follow field order, and DRIVE_UNKNOWN matches 0 at the first test.
            // fromInt(5) returns DRIVE_CDROM at the sixth test, and fromInt(7) falls through all
            // seven tests to DRIVE_UNKNOWN.
            if ((value == DRIVE_UNKNOWN.value)) {
                return DRIVE_UNKNOWN;
            }
            if ((value == DRIVE_NO_ROOT_DIR.value)) {
                return DRIVE_NO_ROOT_DIR;
            }
            if ((value == DRIVE_REMOVABLE.value)) {
                return DRIVE_REMOVABLE;
            }
            if ((value == DRIVE_FIXED.value)) {
                return DRIVE_FIXED;
            }
            if ((value == DRIVE_REMOTE.value)) {
                return DRIVE_REMOTE;
            }
            if ((value == DRIVE_CDROM.value)) {
                return DRIVE_CDROM;
            }
            if ((value == DRIVE_RAMDISK.value)) {
                return DRIVE_RAMDISK;
            }
            return DRIVE_UNKNOWN;
        }
        
        /// <summary>
        /// Returns a shallow, separate copy from base.MemberwiseClone; the copy is not
        /// reference-equal to any static field.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
