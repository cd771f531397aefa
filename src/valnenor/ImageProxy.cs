/*
 * Holds one AIM Image element, built at field initialization through AimElement.add, and sets its
 * two SOP UID attributes by direct SetAttribute calls.
 */
using System.Xml;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class ImageProxy
    {
        /// <summary>
        /// Each instance gets its own new XmlDocument as the element's owner.
        /// </summary>
        protected XmlElement m_image = AimElement.add(new XmlDocument(), "Image", null, "sopClassUID", "sopInstanceUID");
        /// <summary>
        /// Returns the wrapped element itself, not a copy.
        /// </summary>
        public XmlElement getImage()
        {
            return m_image;
        }
        public void setSopClassUID(string sopClassUID)
        {
            m_image.SetAttribute("sopClassUID", sopClassUID);
        }
        public void setSopInstanceUID(string sopInstanceUID)
        {
            m_image.SetAttribute("sopInstanceUID", sopInstanceUID);
        }
    }
}
