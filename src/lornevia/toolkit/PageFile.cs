using System;
using java.io;
using lornevia.util;

namespace lornevia.toolkit
{
    public partial class PageFile
    {
        #region Public Methods Supported On All Platforms
        /// <summary>
        /// Creates a new mapping to a previously-unused name. Fails if <code>pagesize()</code>
        /// returns zero.
        /// </summary>
        /// <param name="name">the name of the file-mapping object.</param>
        /// <param name="size">the length in bytes of the region.</param>
        /// <returns>a pointer to the underlying CreateFileMapping() handle.</returns>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "PageFile_nicreatemapping", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern long nicreatemapping(String name, long size);

        /// <summary>
        /// Open a mapping to a previously-created name. Fails if <code>pagesize()</code> returns
        /// zero.
        /// </summary>
        /// <param name="name">the name of the file-mapping object.</param>
        /// <returns>a pointer to the underlying CreateFileMapping() handle.</returns>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "PageFile_niopenmapping", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern long niopenmapping(String name, int access);

        /// <summary>
        /// Close the HANDLE.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "PageFile_niclosehandle")]
        public static extern void niclosehandle(long handle);

        /// <summary>
        /// Produce a mapping of the underlying HANDLE at the specified offset. The offset must be
        /// wholly divisible by <code>PageFile.granularity()</code>.
        /// </summary>
        /// <param name="handle">the HANDLE.</param>
        /// <param name="offset">the mapping offset.</param>
        /// <param name="length">the mapping length.</param>
        /// <returns>the address of the mapped view in memory.</returns>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "PageFile_nimapview")]
        public static extern long nimapview(long handle, long offset, long length);

        /// <summary>
        /// Tear down the view at the given address.
        /// </summary>
        /// <param name="address">the view-mapped address.</param>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "PageFile_niunmapview")]
        public static extern void niunmapview(long address);

        /// <summary>
        /// Return a new unique, highly-likely-random UUID suitable as a file-mapping name.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "PageFile_niunique")]
        [return: System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.BStr)]
        public static extern String niunique();

        /// <summary>
        /// Return a string representing the last-thrown HRESULT exception.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "PageFile_nierror")]
        [return: System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.BStr)]
        public static extern String nierror();
        #endregion Public Methods Supported On All Platforms

        #region Public Methods Supported On Windows Platforms Only
        /// <summary>
        /// Return the page granularity of virtual memory.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "PageFile_nigranularity")]
        private static extern int nigranularity();

        /// <summary>
        /// Return the page size of virtual memory.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "PageFile_nipagesize")]
        private static extern int nipagesize();

        /// <summary>
        /// Return the addressing size of virtual memory.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "PageFile_niaddressing")]
        private static extern int niaddressing();

        /// <summary>
        /// Return the maximum usable size of virtual memory.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "PageFile_nivirtmax")]
        private static extern long nivirtmax();

        /// <summary>
        /// Return the maximum usable size of physical memory.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "PageFile_niphysmax")]
        private static extern long niphysmax();
        #endregion Public Methods Supported On Windows Platforms Only
        #region Public Final Methods
        /// <summary>
        /// The result can overflow if size is within page - 1 of Int64.MaxValue.
        /// </summary>
        private static long round(long size, int page)
        {
            // Rounds size up to a multiple of page, which must be a power of two because the mask
            // only works then. With page 4096, a size of 5000 becomes 8192 and a size of 4096
            // stays 4096.
            return (size + page - 1) & ~(page - 1);
        }

        private static long align(long offset, int page)
        {
            // Rounds offset down to a multiple of page, which must be a power of two. With page
            // 65536, an offset of 70000 becomes 65536, and the 4464 bytes left over are what
            // address() adds back through delta.
            return offset & ~(page - 1);
        }

        /// <summary>
        /// Return the addressing size.
        /// </summary>
        public static int addressing()
        {
            return PageFile.niaddressing();
        }

        /// <summary>
        /// Return the memory-page granularity.
        /// </summary>
        public static int granularity()
        {
            // Offsets passed to nimapview must be multiples of this value.
            return PageFile.nigranularity();
        }

        /// <summary>
        /// Return the memory page size.
        /// </summary>
        public static int pagesize()
        {
            return PageFile.nipagesize();
        }

        /// <summary>
        /// Return the maximum virtual address size for this platform.
        /// </summary>
        public static long virtualsize()
        {
            return PageFile.nivirtmax();
        }

        /// <summary>
        /// Return the maximum physical address size for this platform.
        /// </summary>
        public static long physicalsize()
        {
            return PageFile.niphysmax();
        }

        public class Access : IntEnum
        {
            private Access(String name, int value) : base(name, value) { } // Access
            public readonly static Access ReadOnly = new Access("ReadOnly", 0);
            public readonly static Access ReadWrite = new Access("ReadWrite", 1);
        } // class Access

        /// <summary>
        /// Owns one file-mapping handle. The handle is zero when there is no mapping or after
        /// dispose().
        /// </summary>
        public class Section
        {
            #region Fields
            private readonly Object @lock = new Object();
            private String m_name;
            private long m_length;

            // A handle to a Windows file-mapping object.
            public long handle = 0;
            #endregion Fields

            public virtual String name()
            {
                return m_name;
            }

            public virtual long length()
            {
                return m_length;
            }

            /// <summary>
            /// Each Mapping must be disposed on its own. Disposing the Section only closes the
            /// handle and does not unmap any views taken from it.
            /// </summary>
            public virtual PageFile.Mapping map(long offset, long length)
            {
                Mapping m = new Mapping(this, offset, length);
                return m;
            }

            public virtual void dispose()
            {
                // Under the lock the handle is closed at most once. Calling dispose() again, or
                // from a second thread, does nothing.
                Object lock_ = @lock;
                lock (lock_)
                {
                    if (handle != 0)
                    {
                        PageFile.niclosehandle(handle);
                        // Clearing the handle makes any later dispose() do nothing.
                        handle = 0;
                    }
                } // ! sync(lock)
            }
        } //class Section

        public partial class Mapping
        {
            #region Fields
            private readonly Object @lock = new Object();
            private String m_name;
            private long m_address;
            private long m_offset;
            private long m_length;

            // I'm not requiring this to be publicly interchangeable
            // with longs, since its sole purpose is to handle the offset
            // remapping for stingy OSes.
            private long delta;
            #endregion Fields

            public virtual String name()
            {
                return m_name;
            }

            public virtual long address()
            {
                // The view address plus delta gives the address the caller asked for when the
                // offset was rounded down to the granularity. Once the view is unmapped this is
                // just delta.
                return m_address + delta;
            }

            public virtual long offset()
            {
                return m_offset;
            }

            public virtual long length()
            {
                return m_length;
            }

            /// <summary>
            /// Close the mapping.
            /// </summary>
            public virtual void dispose()
            {
                Object lock_ = @lock;
                lock (lock_)
                {
                    // Under the lock the view is unmapped at most once, and m_address stays zero
                    // after that.
                    if (m_address != 0)
                    {
                        PageFile.niunmapview(m_address);
                        m_address = 0;
                    }
                } // ! sync(lock)
            }
        } // class Mapping
        #endregion Public Final Methods

    }
}
