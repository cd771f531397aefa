using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class ImageSeriesProxy
    {
        unsafe protected aim_lib.ImageSeries* m_imageSeries;
        /// <summary>
        /// setSeries passes this native pointer straight to the study.
        /// </summary>
        public unsafe aim_lib.ImageSeries* getImageSeries()
        {
            aim_lib.ImageSeries* ret = this.m_imageSeries;
            return ret;
        }
    }
}
