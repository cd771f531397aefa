/*
 * Holds one AIM ImageSeries element and fills its image collection from ImageProxy objects, whose
 * elements are gathered and handed to AimElement.setCollection.
 */
using System;
using System.Xml;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class ImageSeriesProxy
    {
        protected XmlElement m_imageSeries = AimElement.add(new XmlDocument(), "ImageSeries", null, "instanceUID");
        /// <summary>
        /// setSeries copies this element into the study.
        /// </summary>
        public XmlElement getImageSeries()
        {
            return this.m_imageSeries;
        }
        public void setInstanceUID(string instanceUID)
        {
            m_imageSeries.SetAttribute("instanceUID", instanceUID);
        }
        public void setImageCollection(ImageProxy[] images)
        {
            // Array.ConvertAll calls getImage on each proxy in order, so a null array or null
            // entry throws before setCollection runs.
            AimElement.setCollection(m_imageSeries, "imageCollection", "Image", Array.ConvertAll(images, i => i.getImage()));
        }
    }
}
