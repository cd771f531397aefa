using System;
using lornevia.data.dicom.channels;

namespace lornevia.data.media {
    /// <summary>
    /// Interface implemented by the drives capable to burn CDROM/DVD media discs.
    /// </summary>
    public interface Burner : IDisposable {
        /// <summary>
        /// Queries if the inserted disc is a blank media.
        /// </summary>
        /// <returns>true if the disc is new.</returns>
        bool isDiscBlank();
        /// <summary>
        /// Queries if the drive is empty.
        /// </summary>
        /// <returns>true if the drive is empty.</returns>
        bool isDriveEmpty();
        /// <summary>
        /// Retrieves the type of the inserted disc.
        /// </summary>
        /// <returns>one of the CDROM or DVD types or unknow.</returns>
        DiscType getDiscType();
        /// <summary>
        /// Retrieves the total capacity of the inserted disc.
        /// </summary>
        /// <returns>the capacity expressed in bytes.</returns>
        long getDiscCapacity();
        /// <summary>
        /// Requests for the disc to be ejected from the drive.
        /// </summary>
        void ejectMedia();
        /// <summary>
        /// Makes the disc drive to perform an erase procedure on the current
        /// disc.
        /// </summary>
        /// <param name="progress">is the interface of the object to
        /// notify erase gross progress events.</param>
        void eraseDisc(ProgressListener progress);
        /// <summary>
        /// Creates an instance of a media that manages a collection
        /// of files in the file system.
        /// </summary>
        /// <param name="mediaLabel">the volume label of the media.</param>
        /// <returns>the new media instance.</returns>
        MediaImage createMedia(String mediaLabel);
        /// <summary>
        /// Writes the media file system to the currently inserted disc.
        ///
        /// WARNING: This is a potentially destructive operation. Current
        /// disc media content can be irrecoverably overwritten.
        /// </summary>
        /// <param name="media">the media image to be burned.</param>
        /// <param name="progress">the progress listener.</param>
        void burn(MediaImage media, ProgressListener progress);
    }
}
