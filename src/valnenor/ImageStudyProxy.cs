/*
 * Holds an AIM ImageStudy element that takes one series, and a DICOM image reference that takes
 * one study; each setter wraps the child proxy's element in a one-item array for
 * AimElement.setCollection.
 */
using System.Xml;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class ImageStudyProxy
    {
        protected XmlElement m_imageStudy = AimElement.add(new XmlDocument(), "ImageStudy", null, "instanceUID");
        public XmlElement getImageStudy()
        {
            return this.m_imageStudy;
        }
        public void setInstanceUID(string instanceUID)
        {
            m_imageStudy.SetAttribute("instanceUID", instanceUID);
        }
        /// <summary>
        /// A null series throws NullReferenceException here, before anything is copied.
        /// </summary>
        public void setSeries(ImageSeriesProxy series)
        {
            AimElement.setCollection(m_imageStudy, "imageSeries", "ImageSeries", new XmlElement[] { series.getImageSeries() });
        }
    }

    /// <summary>
    /// Fixes the reference type to DICOMImageReference through the base constructor.
    /// </summary>
    public class DicomImageReferenceProxy : ImageReferenceProxy
    {
        public DicomImageReferenceProxy() : base("DICOMImageReference")
        {
        }
        public void setImageStudy(ImageStudyProxy study)
        {
            // A null study throws NullReferenceException before setCollection is reached.
            AimElement.setCollection(m_imageReference, "imageStudy", "ImageStudy", new XmlElement[] { study.getImageStudy() });
        }
    }
}
