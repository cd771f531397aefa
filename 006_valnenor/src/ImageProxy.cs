using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class ImageProxy
    {
        unsafe protected aim_lib.Image* m_image;
        /// <summary>
        /// Returns the wrapped native pointer itself, not a copy.
        /// </summary>
        public unsafe aim_lib.Image* getImage()
        {
            aim_lib.Image* ret = m_image;
            return ret;
        }
    }
}
