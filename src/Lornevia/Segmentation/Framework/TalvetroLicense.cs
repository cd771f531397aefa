/*
 * Wraps a native license handle, created with each instance, behind managed properties. Reading
 * IsAcquired first requests the license by name and major/minor version through Acquire, then asks
 * the native side whether it is held. Release passes the same handle to the native release call.
 */
using System;

namespace Lornevia.Segmentation.Framework
{
    public unsafe class TalvetroLicense
    {
        /// <summary>
        /// Created once per instance by this field initializer and shared by Acquire, IsAcquired
        /// and Release.
        /// </summary>
        private IAGLicense.License *m_license =  (IAGLicense.License*)IAGLicense._create_licence();

        private String m_licName = "HEQVisualFieldAnalysis";

        private int m_major = 2;

        private int m_minor = 0;

        public TalvetroLicense(String registryKey, String name)
        {
            // Replaces the default license name, so Acquire requests the name given here.
            m_licName = name;
        }

        public unsafe void Release()
        {
            IAGLicense._release_license(m_license);
        }

        public unsafe bool IsAcquired
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get 
            {
                // Each read requests the license again before querying the handle.
                Acquire();
                return IAGLicense._is_acquired(m_license);
            }
        }

        public String Name
        {
            get 
            {
                return this.m_licName;
            }
        }

        public int Major
        {
            get
            {
                return this.m_major;
            }
        }

        public int Minor
        {
            get
            {
                return this.m_minor;
            }
        }

        private unsafe void Acquire()
        {
            // Converted to an ANSI string in unmanaged memory because the native call takes an
            // sbyte pointer.
            sbyte* name = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(m_licName).ToPointer();

            IAGLicense._acquire_license(m_license, name, m_major, m_minor);
        }
    }

}
