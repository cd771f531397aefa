using System;
using lornevia.data.dicom.channels;

namespace lornevia.data.media {
    /// <summary>
    /// Interface that presents file system to burn into CDROM or DVD.
    /// </summary>
    public interface MediaImage : IDisposable {
        /// <summary>
        /// Adds the specified DICOM file to this media file system.
        /// </summary>
        /// <param name="fileName">the complate path of the dicom file.</param>
        /// <exception cref=" lornevia.data.media.MediaException">
        /// wraps internally occuring exceptions.
        /// </exception>
        void addDicomFile(String fileName);

        /// <summary>
        /// Adds the specified DICOM file to this media file system.
        /// </summary>
        /// <param name="channel">the data input channel.</param>
        /// <exception cref="lornevia.data.media.MediaException">
        /// wraps internally occuring exceptions.
        /// </exception>
        void addDicomFile(DcmInputChannel channel);

        /// <summary>
        /// Adds the specified file to this media file system.
        /// </summary>
        /// <param name="srcfileName">the complate path of the source file.</param>
        /// <param name="destFileName">the name of the file to be written
        /// to the media.</param>
        /// <exception cref=" lornevia.data.media.MediaException">
        /// wraps internally occuring exceptions.
        /// </exception>
        void addFile(String srcfileName, String destFileName);
        /// <summary>
        /// Retrieves current size of this media file system.
        /// </summary>
        /// <returns>Size of the media in bytes.</returns>
        /// <exception cref=" lornevia.data.media.MediaException">
        /// wraps internally occuring exceptions.
        /// </exception>
        long getSize();
    }
}
