using System;

namespace lornevia.data.media {
    /// <summary>
    /// Interface implemented by the drives
    /// capable to burn CDROM/DVD media discs.
    /// </summary>
    public interface DriveInfo {
        /// <summary>
        /// Gets the drive ID such as "cdwriter0"
        /// </summary>
        String driveId();
        /// <summary>
        /// Gets vendor ID such as "PIONEER"
        /// </summary>
        String vendorId();
        /// <summary>
        /// Gets product ID such as "DVD-RW_DVR-S201"
        /// </summary>
        String productId();
        /// <summary>
        /// Gets volume path names for which
        /// this drive will burn data. 
        /// Example: {"D", "E", "F"}
        /// </summary>
        String[] volumePathNames();
        /// <summary>
        /// Gets profiles supported for this drive.
        /// </summary>
        ProfileType[] supportedProfiles();
    }
}
