using System;
using System.Runtime.InteropServices;

namespace lornevia.data.dicom
{
    public partial class DcmIO
    {
        static DcmIO()
        {
            // The shared critical section is set up once, before any DcmIO instance or static
            // member is used.
            sync = new object();
        }

        // Methods
        public static void init()
        {
        }

        public virtual unsafe long getPeer()
        {
            return peer;
        }

        public virtual void close()
        {
            this.dispose();
        }

        /// <summary>
        /// Finalization is suppressed before the native release so the finalizer does not free the
        /// native object a second time.
        /// </summary>
        public void ReleaseResources()
        {
            GC.SuppressFinalize(this);
            this.ReleaseNative();
        }

        // Nested Types
        public class DcmIOSource
        {
            // Methods
            public virtual int read(long buff, long len)
            {
                return -1;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool skip(long len)
            {
                return false;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool setPos(long pos)
            {
                return false;
            }

            public virtual long getPos()
            {
                return -1L;
            }

            public virtual long getLength()
            {
                return -1L;
            }

            public virtual long write(long buff, long len)
            {
                return -1L;
            }

            public virtual object getProperty(int id)
            {
                return null;
            }
        }

        public enum IOType
        {
            JOENIO_TYPE_FILE,
            JOENIO_TYPE_MEM,
            JOENIO_TYPE_CMS,
            JOENIO_TYPE_BLOCK,
            JOENIO_TYPE_SAVED,
            JOESTREAM_MEM_SHARED,
            JOENIO_TYPE_BASE64,
            Stream = JOENIO_TYPE_MEM,
            PIPE = JOENIO_TYPE_BLOCK,
        }

        public enum Port
        {
            DATA,
            LOCAL_CERT,
            PRIVATE_KEY,
            RECIPIENT_CERT,
            CONTENT_ALG,
            SERIALIZE,
            // The names the callers use: a stream's data comes in (or a filter's data goes out)
            // through DATA, and SERIALIZE writes a stream's content out to another.
            IN = DATA,
            OUT = DATA,
            Source = DATA,
            Target = SERIALIZE,
            CERTIFICATE = LOCAL_CERT,
            RECIPIENT_CERTIFICATE = RECIPIENT_CERT,
            CONTENT_ALGORITHM = CONTENT_ALG,
        }

        // Fields
        private long peer;
        private static object sync;
    }
}
