using System;

namespace lornevia.data.media {
    /// <summary>
    /// Interface of the class implementing optical media management
    /// </summary>
    public interface OpticalMedia : IDisposable {
        /// <summary>
        /// Gets at list all drives installed in this system.
        /// </summary>
        /// <returns>the optical media of all drives available in the
        /// this system. Empty array if no drive is supported.</returns>
        DriveInfo[] getDrives();
        /// <summary>
        /// Gets CDWriter for the specified drive path.
        /// </summary>
        /// <param name="drive">the drive information.</param>
        /// <returns>the device for the specifed volume path.</returns>
        /// <exception cref="lornevia.data.media.MediaException">
        /// wraps internally occuring exceptions.
        /// </exception>
        Burner getBurner(DriveInfo drive);
    }
}
