using System.Xml;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class ImageReferenceProxy
    {
        /// <summary>
        /// An ImageReference element of the AIM type the derived class names.
        /// </summary>
        protected XmlElement m_imageReference;
        public XmlElement getImageReference()
        {
            return this.m_imageReference;
        }
        protected ImageReferenceProxy(string referenceType)
        {
            m_imageReference = AimElement.add(new XmlDocument(), "ImageReference", referenceType);
        }
    };
}
