using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class ImageReferenceProxy
    {
        /// <summary>
        /// DicomImageReferenceProxy casts this to a DICOMImageReference, so there it must point to
        /// one.
        /// </summary>
        unsafe protected aim_lib.ImageReference* m_imageReference;
        public unsafe aim_lib.ImageReference* getImageReference()
        {
            aim_lib.ImageReference* ret = this.m_imageReference;
            return ret;
        }
        protected ImageReferenceProxy()
        {
        }
    };
}
