using System.Runtime.InteropServices;

namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// The native IAGLicense licence library (IAGLicense.dll) that TalvetroLicense calls: a licence handle and its
    /// create, acquire, query and release entry points.
    /// </summary>
    internal static unsafe class IAGLicense
    {
        public struct License
        {
        }

        [DllImport("IAGLicense.dll")]
        public static extern License* _create_licence();

        [DllImport("IAGLicense.dll")]
        public static extern void _acquire_license(License* license, sbyte* name, int major, int minor);

        [DllImport("IAGLicense.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool _is_acquired(License* license);

        [DllImport("IAGLicense.dll")]
        public static extern void _release_license(License* license);
    }
}
