using System;
using lornevia.data;
using lornevia.util;
using lornevia.core;
using lornevia.toolkit;
using lornevia.data.dicom;
using lornevia.data.dicom.channels;
using lornevia.services;
using lornevia.services.messaging;
using lornevia.data.model;

namespace lornevia.data {
    /// <summary>
    /// Deferred retrieval capability for bulk element primivites.
    /// </summary>
    public interface ProgressiveBulk : EncodedBulk, BulkReferable {
        /// <summary>
        /// Resumes pending retrieval operations.
        /// </summary>
        void resume(ContextAspectFactory factory);
        /// <summary>
        /// Suspends pending retrieval operations.
        /// </summary>
        void suspend();
        /// <summary>
        /// Provider of logical content operations.
        /// </summary>
        interface Provider {
            /// <summary>
            /// Uri of the source of bulk data content.
            /// </summary>
            string uri();
            /// <summary>
            /// Name of the syntax of the source content.
            /// </summary>
            string syntax();
            /// <summary>
            /// Metadata of the source of the content.
            /// </summary>
            DataSet metadata();
            /// <summary>
            /// Queries if the underlying source stream is open.
            /// </summary>
            bool isOpen();
            /// <summary>
            /// Opens the content source channel.
            /// </summary>
            /// <param name="channel">the channel where the bulk content is to be read from.</param>
            void open(DcmInputChannel channel);
            /// <summary>
            /// Reads one byte from the content source.
            /// </summary>
            /// <returns>the byte just read.</returns>
            int read();
            /// <summary>
            /// Closes the stream associated to the content source channel.
            /// </summary>
            void close();
            /// <summary>
            /// Registers a change event listener.
            /// </summary>
            void notify(Listener listener);
            /// <summary>
            /// Queries if the content is fully mapped.
            /// </summary>
            bool isMapped();
            /// <summary>
            /// Releases memory associated to the content represetation.
            /// </summary>
            void release();
            /// <summary>
            /// Address of the storage impresetation.
            /// </summary>
            long address();
            /// <summary>
            /// Byte length and read cursor of the provider's own content. They are declared apart
            /// from the bulk's length() and position() below, so the two need not agree.
            /// </summary>
            int length();
            int position();
            /// <summary>
            /// Moves the cursor that the next read() starts from.
            /// </summary>
            void position(int value);
            /// <summary>
            /// Bytes still readable from the current cursor, as reported by the provider.
            /// </summary>
            int remaining();
            /// <summary>
            /// Listener of content events.
            /// </summary>
            interface Listener : java.util.EventListener {
                /// <summary>
                /// Notifies a content changed event.
                /// </summary>
                void contentChanged();
            }
        }
        /// <summary>
        /// Logics of render vector operations.
        /// </summary>
        interface Relay {
            /// <summary>
            /// Takes the node hosting the bulk together with the bulk itself, and reports the
            /// outcome as a bool.
            /// </summary>
            bool render(DataNode host, ProgressiveBulk bulk);
            /// <summary>
            /// Yields a channel of the DcmInputChannel type that Provider.open accepts, looked up
            /// by a uri string such as Provider.uri() returns.
            /// </summary>
            DcmInputChannel channel(string uri);
            Postmaster postmaster();
            /// <summary>
            /// Runs the Runnables handed to it, possibly on threads other than the caller's.
            /// </summary>
            java.util.concurrent.Executor executor();
        }
        /// <summary>
        /// Partial content provider of the content referenced in the bulk.
        /// </summary>
        int available();
        /// <summary>
        /// Number of bytes successfuly retrieved.
        /// </summary>
        int rendered();
        /// <summary>
        /// Proposed value for the length of the bulk in the source data.
        /// </summary>
        int length();
        /// <summary>
        /// Integer index into the bulk where the next read operation will be
        /// conducted on.
        /// </summary>
        int position();
        /// <summary>
        /// Requests for an asynchronously computed thumbnail image.
        /// </summary>
        AsyncResult thumbnail(ContextAspectFactory factory, int order);
        /// <summary>
        /// Release resources associated to the bulk content.
        /// </summary>
        void dispose();
    }
}
