using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class ImageStudyProxy
    {
        unsafe protected aim_lib.ImageStudy* m_imageStudy;
        public unsafe aim_lib.ImageStudy* getImageStudy()
        {
            aim_lib.ImageStudy* ret = this.m_imageStudy;
            return ret;
        }
        /// <summary>
        /// A null series throws NullReferenceException here, before any native call.
        /// </summary>
        public unsafe void setSeries(ImageSeriesProxy series)
        {
            m_imageStudy ->SetSeries(series.getImageSeries());
        }
    }

    public class DicomImageReferenceProxy : ImageReferenceProxy
    {
        /// <summary>
        /// Assumes m_imageReference points to a DICOMImageReference.
        /// </summary>
        public unsafe void setImageStudy(ImageStudyProxy study)
        {
            ((aim_lib.DICOMImageReference*)m_imageReference)->UseAsStudyHeader(study.getImageStudy());
        }
    }
}
